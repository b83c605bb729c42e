// Stand-in for UnityEngine.Networking.DownloadHandler and
// DownloadHandlerAssetBundle (the Unity engine is not available here). The body is received on
// the request's background task; isDone turns true on the frame the request completes. The
// asset-bundle handler reads the body as a zip (see AssetBundle.cs) and, when it was given a
// valid hash, keeps it in the Caching folder under that hash (the CRC is not checked).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler : IDisposable
    {
        internal DownloadHandler() { }

        internal byte[] received;

        public bool isDone { get; internal set; }
        public string error { get; internal set; }

        /// <summary>On the background task: takes the body; returns an error text when the data
        /// cannot be used.</summary>
        internal virtual string Receive(byte[] body, string requestUrl)
        {
            received = body;
            return null;
        }

        public virtual void Dispose() { received = null; }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        readonly string url;
        internal readonly Hash128 hash;
        readonly uint crc;
        string bundleName;
        List<KeyValuePair<string, byte[]>> entries;
        AssetBundle bundle;

        public DownloadHandlerAssetBundle(string url, uint crc) { this.url = url; this.crc = crc; }
        public DownloadHandlerAssetBundle(string url, Hash128 hash, uint crc) { this.url = url; this.hash = hash; this.crc = crc; }

        /// <summary>The cache file for this bundle, or null when it is not to be cached.</summary>
        internal string CacheFile(string requestUrl)
        {
            if (!hash.isValid) return null;
            return Caching.DataFile(url ?? requestUrl, hash);
        }

        internal override string Receive(byte[] body, string requestUrl)
        {
            bundleName = Caching.BundleName(url ?? requestUrl);
            try { entries = AssetBundle.ReadEntries(body); }
            catch (Exception) { entries = null; return "Failed to decompress data for the AssetBundle '" + (url ?? requestUrl) + "'."; }
            return null;
        }

        /// <summary>The loaded bundle once the request is done without error; the same object each time.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && isDone && entries != null && string.IsNullOrEmpty(error))
                {
                    bundle = AssetBundle.Create(bundleName, entries);
                    entries = null;
                }
                return bundle;
            }
        }

        public static AssetBundle GetContent(UnityWebRequest www)
        {
            if (www == null) throw new ArgumentNullException("www");
            var handler = www.downloadHandler as DownloadHandlerAssetBundle;
            if (handler == null) throw new InvalidOperationException("The request has no DownloadHandlerAssetBundle.");
            return handler.assetBundle;
        }

        public override void Dispose() { base.Dispose(); entries = null; }
    }
}
