// Stand-in for Steamworks.NET (the Steam client is not available here): the API entry points,
// the callback registry, and the ids and result codes the callers use. Callbacks are queued by
// the calls that would reach Steam and raised by SteamAPI.RunCallbacks. All state is cleared on
// UnityStandIn.Reset.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public enum EResult { k_EResultNone = 0, k_EResultOK = 1, k_EResultFail = 2, k_EResultInvalidParam = 8 }

    public static class SteamAPI
    {
        static readonly List<Action> queue = new List<Action>();

        static SteamAPI() { UnityStandIn.WorldReset += () => { queue.Clear(); }; }

        /// <summary>Raises the queued callbacks, in the order they were queued, to every registered Callback of their type.</summary>
        public static void RunCallbacks()
        {
            var pending = queue.ToArray();
            queue.Clear();
            foreach (Action raise in pending) raise();
        }

        internal static void Queue<T>(T result) where T : struct { queue.Add(() => CallbackRegistry<T>.Raise(result)); }

    }

    static class CallbackRegistry<T> where T : struct
    {
        internal static readonly List<Callback<T>> registered = new List<Callback<T>>();
        static CallbackRegistry() { UnityStandIn.WorldReset += () => registered.Clear(); }
        internal static void Raise(T result)
        {
            foreach (Callback<T> cb in registered.ToArray())
                try { cb.Dispatch(result); }
                catch (Exception e) { Debug.LogException(e); }
        }
    }

    public sealed class Callback<T> where T : struct
    {
        public delegate void DispatchDelegate(T param);

        readonly DispatchDelegate func;

        Callback(DispatchDelegate func) { this.func = func; }

        public static Callback<T> Create(DispatchDelegate func)
        {
            var cb = new Callback<T>(func);
            CallbackRegistry<T>.registered.Add(cb);
            return cb;
        }

        internal void Dispatch(T result) { if (func != null) func(result); }
    }

    public struct AppId_t : IEquatable<AppId_t>
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
        public bool Equals(AppId_t other) { return m_AppId == other.m_AppId; }
        public override bool Equals(object other) { return other is AppId_t && Equals((AppId_t)other); }
        public override int GetHashCode() { return m_AppId.GetHashCode(); }
        public override string ToString() { return m_AppId.ToString(); }
    }

    /// <summary>A game id; for a plain Steam app it is the app id in the low 24 bits.</summary>
    public struct CGameID : IEquatable<CGameID>
    {
        public ulong m_GameID;
        public CGameID(AppId_t appId) { m_GameID = appId.m_AppId & 0xFFFFFFUL; }
        public static explicit operator ulong(CGameID that) { return that.m_GameID; }
        public bool Equals(CGameID other) { return m_GameID == other.m_GameID; }
        public override bool Equals(object other) { return other is CGameID && Equals((CGameID)other); }
        public override int GetHashCode() { return m_GameID.GetHashCode(); }
        public override string ToString() { return m_GameID.ToString(); }
    }

    public struct CSteamID : IEquatable<CSteamID>
    {
        public ulong m_SteamID;
        public CSteamID(ulong steamId) { m_SteamID = steamId; }
        public bool Equals(CSteamID other) { return m_SteamID == other.m_SteamID; }
        public override bool Equals(object other) { return other is CSteamID && Equals((CSteamID)other); }
        public override int GetHashCode() { return m_SteamID.GetHashCode(); }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    public static class SteamUser
    {
        /// <summary>The id of the first individual account in the public universe.</summary>
        public const ulong StandInDefaultSteamID = 76561197960265729UL;
        /// <summary>Stand-in: the logged-in user's id.</summary>
        public static ulong StandInSteamID = StandInDefaultSteamID;
        static SteamUser() { UnityStandIn.WorldReset += () => StandInSteamID = StandInDefaultSteamID; }
        public static CSteamID GetSteamID() { return new CSteamID(StandInSteamID); }
    }

    public static class SteamUtils
    {
        /// <summary>Valve's public test app (Spacewar).</summary>
        public const uint StandInDefaultAppID = 480;
        /// <summary>Stand-in: the running app's id.</summary>
        public static uint StandInAppID = StandInDefaultAppID;
        static SteamUtils() { UnityStandIn.WorldReset += () => StandInAppID = StandInDefaultAppID; }
        public static AppId_t GetAppID() { return new AppId_t(StandInAppID); }
    }
}
