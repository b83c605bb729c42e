using System.Collections.Generic;
using System.Linq;
using Audio;
using Fabric;
using PRIBEVAN;
using PRIBEVAN.Commands;
using UnityEngine;
using Xunit;

public class AudioTests : System.IDisposable
{
    /// <summary>An invoker of game events that names a target (what OnTarget plays on).</summary>
    public class Invoker : ManagedBehaviour, ITargetComponent
    {
        public Behaviour Target;
        public Behaviour TargetComponent => Target;
    }

    readonly List<string> errors = new List<string>();
    EventManager fabric;
    FabricAudioController audio;

    public AudioTests() { Application.logMessageReceived += OnLog; }
    public void Dispose() { Application.logMessageReceived -= OnLog; }
    void OnLog(string message, string stackTrace, LogType type) { if (type == LogType.Error) errors.Add(message); }

    /// <summary>Starts the game with Fabric's objects in the scene and a fresh audio controller.</summary>
    void Start()
    {
        World.Start();
        errors.Clear();
        AudioManager.Instance.Shutdown();
        var fabricObject = new GameObject("Fabric");
        fabricObject.AddComponent<FabricManager>();
        fabric = fabricObject.AddComponent<EventManager>();
        fabric._eventList.AddRange(new[] { "DoorOpen", "MainTheme", "BattleTheme" });
        audio = AudioManager.GetController<FabricAudioController>();
    }

    ActiveEvent Active(string name) => fabric._activeEvents.FirstOrDefault(e => e._eventName == name);

    [Fact]
    public void LabelsPlayStopAndFadeTheirMappedFabricEvents()
    {
        Start();
        var door = new GameObject("Door");
        audio.PlayAudioEvent("SFX/Door");
        audio.PlayAudioEventOnObject("SFX/Step", door);
        audio.PlayStingerEvent("Win");
        audio.PlayMotionEvent("Jump");
        audio.FadeInAudioEvent("Ambience/Wind");
        Assert.Equal(new[] { "DoorOpen", "FootStep", "WinStinger", "JumpGrunt", "WindLoop" }, fabric._activeEvents.Select(e => e._eventName));
        Assert.Same(door, Active("FootStep")._parentGameObject);
        Assert.True(Active("WindLoop").StandInFadingIn);

        audio.StopAudioEvent("SFX/Door");
        audio.FadeOutAudioEvent("SFX/Step");
        Assert.Null(Active("DoorOpen"));
        Assert.True(Active("FootStep").StandInFadingOut);

        audio.StopAll();
        Assert.Empty(fabric._activeEvents);
        Assert.Empty(errors);
    }

    [Fact]
    public void NewMusicFadesOutThePlayingMusicButTheSameTrackKeepsPlaying()
    {
        Start();
        audio.PlayMusicEvent("Main");
        audio.PlayMusicEvent("Music/Main", false);
        Assert.False(Active("MainTheme").StandInFadingOut);
        audio.PlayMusicEvent("Main", true); // a restart of the same track
        UnityStandIn.RunSeconds(1.5f);
        Assert.True(audio.IsMusicPlaying("Main") && !fabric.StandInIsPaused("MainTheme"));

        audio.PlayMusicEvent("Battle");
        Assert.True(Active("MainTheme").StandInFadingOut);
        UnityStandIn.RunSeconds(1.5f);
        Assert.Null(Active("MainTheme"));
        Assert.True(audio.IsMusicPlaying("Battle"));

        audio.PlayAudioEvent("Music/Main");
        Assert.Null(Active("MainTheme"));
        Assert.Contains(errors, e => e.Contains("Please play music via the Music macro commands"));
    }

    [Fact]
    public void UnmappedOrMalformedLabelsPostNothing()
    {
        Start();
        audio.PlayAudioEvent("SFX/Dor");
        audio.PlayMusicEvent("Missing");
        audio.PlayStingerEvent("Stinger/Win");
        audio.PlayMotionEvent("Cough");
        audio.PlayMotionEvent("Fly");
        Assert.Empty(fabric._activeEvents);
        Assert.Contains(errors, e => e.Contains("SFX/Dor doesn't exists. Closest match is SFX/Door"));
        Assert.Contains(errors, e => e.Contains("Unexpected syntax for stinger"));
    }

    [Fact]
    public void GamePausePausesEveryActiveEventAndResumeRestoresThem()
    {
        Start();
        audio.PlayAudioEvent("SFX/Door");
        audio.PlayMusicEvent("Main");
        Game.Pause();
        Assert.Empty(fabric._activeEvents);
        Assert.True(fabric.StandInIsPaused("DoorOpen") && fabric.StandInIsPaused("MainTheme"));
        Game.Resume();
        Assert.Equal(new[] { "DoorOpen", "MainTheme" }, fabric._activeEvents.Select(e => e._eventName).OrderBy(n => n));
    }

    [Fact]
    public void InterruptableDelayedStopStopsAfterItsDelayUnlessPlayedAgain()
    {
        Start();
        var handler = new GameObject("Audio").AddComponent<AudioCommand>();
        JsonUtility.FromJsonOverwrite("{\"_audioName\":\"SFX/Door\",\"_delay\":0.5,\"_runCommand\":\"Audio/StopDelayInterruptable\"}", handler);
        audio.PlayAudioEvent("SFX/Door");
        handler.Run();
        UnityStandIn.RunSeconds(0.25f);
        audio.PlayAudioEvent("SFX/Door");
        UnityStandIn.RunSeconds(1f);
        Assert.NotNull(Active("DoorOpen"));

        handler.Run();
        UnityStandIn.RunSeconds(0.6f);
        Assert.Null(Active("DoorOpen"));
    }

    [Fact]
    public void AudioTriggerPlaysOnEnableAndOnGameLoaded()
    {
        Start();
        var onEnable = new GameObject("OnEnable");
        onEnable.SetActive(false);
        JsonUtility.FromJsonOverwrite("{\"_eventName\":\"SFX/Door\",\"_playOnEnable\":true}", onEnable.AddComponent<AudioTrigger>());
        var onLoad = new GameObject("OnLoad").AddComponent<AudioTrigger>();
        JsonUtility.FromJsonOverwrite("{\"_eventName\":\"SFX/Step\",\"_playOnLoad\":true}", onLoad);
        var speaker = new GameObject("Speaker");
        onLoad._playOnObject = speaker;
        Assert.Empty(fabric._activeEvents);

        onEnable.SetActive(true);
        UnityStandIn.RunFrames(3);
        Assert.Same(onEnable, Active("DoorOpen")._parentGameObject);
        Assert.Same(speaker, Active("FootStep")._parentGameObject);
    }

    [Fact]
    public void AudioGameEventsPlayForEachModeAndStop()
    {
        Start();
        var player = new GameObject("Player").AddComponent<PRIBEVAN.Player>();
        var invoker = new GameObject("Invoker").AddComponent<Invoker>();
        invoker.Target = new GameObject("Target").AddComponent<Invoker>();
        UnityStandIn.RunFrames(2);
        foreach (var name in new[] { "H_PlayGlobal", "H_PlayOnPlayer", "H_PlayOnTarget", "H_PlayOnInvoker", "H_PlayUnset", "H_StopUnset" })
            GameEventService.Fire(name, invoker);
        Assert.Equal(new[] { "-", "Player", "Target", "Invoker" },
            fabric._activeEvents.Select(e => e._parentGameObject == null ? "-" : e._parentGameObject.name));
        Assert.All(new[] { "H_PlayUnset", "H_StopUnset" }, n => Assert.False(((PRIBEVAN.Events.GameEvent)GameRules<FrameworkRules>.Get<IGameEvent>(n)).HasFired));

        GameEventService.Fire("H_Stop", invoker);
        Assert.Empty(fabric._activeEvents);
    }

    [Fact]
    public void ExportersListTheMappedEventsAndRevertAMap()
    {
        Start();
        var exporter = new GameObject("Exporter").AddComponent<FabricAudioExporter>();
        Assert.Empty(exporter.GetAudioEventNames());
        Assert.True(exporter.Load());
        Assert.Equal("SFX/Door", exporter.GetAudioEventNames()[0]);
        Assert.Equal(new[] { "DoorOpen", "MainTheme", "BattleTheme" }, exporter.OriginalEventList);
        Assert.Equal(exporter.GetAudioEventNames().OrderBy(n => n, System.StringComparer.Ordinal), audio.GetAudioEvents());

        exporter.RevertEventMap(new List<FabricAudioEventMapping>
        {
            AudioModule.CreateMapping<FabricAudioEventMapping>("MusicBoxMusic"),
            AudioModule.CreateMapping<FabricAudioEventMapping>("WindAmbience"),
            AudioModule.CreateMapping<FabricAudioEventMapping>("DoorSFX"),
            AudioModule.CreateMapping<FabricAudioEventMapping>("Step"),
        });
        Assert.Equal(new[] { "Ambience/Wind", "Music/MusicBox", "SFX/Door", "SFX/Step" }, exporter.GetAudioEventNames());
        Assert.Equal("MusicBoxMusic", exporter.Data[1].AudioEvent);

        Assert.Empty(AudioModule.LoadEventMappings<FabricAudioEventMapping>("Audio/Missing"));
        Assert.Empty(AudioModule.LoadEventMappings<FabricAudioEventMapping>("Audio/AudioEventNames.json"));
        Assert.EndsWith("Assets/Modules/AudioModule/Resources/Audio/AudioEventNames.json", AudioModule.GetModuleFilepath("Audio/AudioEventNames", "json"));
    }
}
