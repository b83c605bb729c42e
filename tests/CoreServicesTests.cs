/*
 * Tests the game's core services against a simulated Unity frame loop: object registers, pause and
 * focus handling, version reading, scene loading and session reset, the loading bar, state
 * machines, pooling, aliases, logging, text and path helpers, and priority ordering. Each test
 * first calls World.Start or World.Reset. It then builds components through Add, so that
 * serialized fields are filled before Awake. It advances time with UnityStandIn.RunFrame,
 * RunFrames, RunSeconds or RunUntil, and asserts on the services and on UnityStandIn.Exceptions.
 * Link writes private fields through reflection, CatchErrors gathers logged errors, ForgetVersions
 * clears cached version statics, and Run drives a coroutine on SceneService until it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIBEVAN;
using PRIBEVAN.Events;
using PRIBEVAN.Quality;
using PRIBEVAN.Scenes;
using PRIBEVAN.Sorting;
using PRIBEVAN.Storage;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Every fact is independent. Shared static state, such as the registers, the scene list and the
/// cached versions, is expected to be reset by World.Start or World.Reset, or by the helpers below.
/// </summary>
public class CoreServicesTests
{
    /// <summary>
    /// Test component that is both named and categorised. It is found through Game.Find by Name and
    /// through FindByCategory by Category.
    /// </summary>
    public class Crate : ManagedBehaviour, INamed, ICategory
    {
        /// <summary>
        /// Private serialized fields are filled by the JSON given to Add; the JSON keys must match
        /// these field names exactly.
        /// </summary>
        [SerializeField] string _name;
        [SerializeField] string _category;
        public string Name { get { return _name; } set { _name = value; } }
        public string Category { get { return _category; } }
        /// <summary>
        /// Adds a by-name registration on top of whatever the base registration does. A Crate with
        /// no name set is expected to be refused here, as the singleton test checks.
        /// </summary>
        protected override void OnRegister() { base.OnRegister(); Game.RegisterByName(this); }
    }

    /// <summary>Adds a component with its inspector values set before Awake, as a scene would.</summary>
    static T Add<T>(string name, string json = null, Action<T> before = null) where T : Component
    {
        var go = new GameObject(name);
        // The object stays inactive while the component is added, so Awake waits until
        // SetActive(true) below. Any values written before that point are already in place when
        // Awake runs.
        go.SetActive(false);
        var c = go.AddComponent<T>();
        // JsonUtility overwrites only the fields named in the JSON, and it can reach private
        // [SerializeField] fields as an inspector would.
        if (json != null) JsonUtility.FromJsonOverwrite(json, c);
        // The callback is where tests add sibling components or link private references that Awake
        // or Setup depend on.
        if (before != null) before(c);
        go.SetActive(true);
        return c;
    }

    [Fact]
    public void RegisteredObjectsAreFoundByTypeNameCategoryIdAndPredicate()
    {
        // Every component created below joins the registers of this freshly started world.
        World.Start();
        // AreaTrigger is given a BoxCollider and has Setup called while still inactive, so both
        // exist before its Awake.
        var area = Add<AreaTrigger>("HallObject", "{\"_name\":\"Hall\"}", a => { a.gameObject.AddComponent<BoxCollider>(); a.Setup(); });
        var crate = Add<Crate>("Crate", "{\"_name\":\"Box\",\"_category\":\"Props\"}");
        var player = Add<Player>("Player");
        // The serialized _type decides which camera slot, UICamera or WorldCamera, each GameCamera
        // fills.
        var ui = Add<GameCamera>("UI", "{\"_type\":\"UI\"}");
        var world = Add<GameCamera>("World", "{\"_type\":\"World\"}");
        // The test advances one frame before any lookup and expects every object to be registered
        // by then.
        UnityStandIn.RunFrame();

        // The exception texts are joined into the failure message, so a failing run shows what was
        // thrown.
        Assert.True(UnityStandIn.Exceptions.Count == 0, string.Join("\n", UnityStandIn.Exceptions));
        Assert.Same(area, Game.Area("Hall"));
        Assert.Same(crate, Game.Find<Crate>("Box"));
        Assert.Same(crate, Game.Instance.FindByCategory<Crate>("Props"));
        Assert.Same(player, Game.Player);
        Assert.Same(ui, Game.UICamera);
        Assert.Same(world, Game.WorldCamera);
        Assert.Same(area, Game.FindMatch<AreaTrigger>(a => a.Name == "Hall"));
        Assert.Contains(crate, Game.FindAll<ManagedBehaviour>());
        // The lookup by instance ID must return the same object that the name and predicate
        // lookups found.
        Assert.Same(area, Game.Instance.FindByInstanceID<AreaTrigger>(area.GetInstanceID()));
        Assert.True(Game.Instance.IsAlive<AreaTrigger>(area.GetInstanceID()));

        // Unity defers Destroy until the end of the frame, which is why the frame is run before
        // IsAlive is checked again.
        UnityEngine.Object.Destroy(area.gameObject);
        UnityStandIn.RunFrame();
        Assert.False(Game.Instance.IsAlive<AreaTrigger>(area.GetInstanceID()));
        Assert.Empty(UnityStandIn.Exceptions);
    }

    [Fact]
    public void SingletonAndNameRegistersKeepTheFirstAndRefuseAnEmptyName()
    {
        World.Start();
        var errors = CatchErrors();
        // P1 is added first, so it must be the Player that stays registered; P2 is expected only
        // to cause the logged error.
        var first = Add<Player>("P1");
        Add<Player>("P2");
        var box = Add<Crate>("A", "{\"_name\":\"Box\"}");
        // The second "Box" must not replace the first in the name register.
        Add<Crate>("B", "{\"_name\":\"Box\"}");
        // No JSON is given, so this Crate has no name.
        var unnamed = Add<Crate>("C");
        UnityStandIn.RunFrame();

        Assert.Same(first, Game.Find<Player>());
        Assert.Contains(errors, e => e.Contains("A Singleton is already registered"));
        Assert.Same(box, Game.Find<Crate>("Box"));
        // Calling RegisterByName directly on the unnamed Crate must return false.
        Assert.False(Game.RegisterByName(unnamed));
    }

    [Fact]
    public void PauseStopsTimeAndAudioAndResumeRestoresTheScaleItHad()
    {
        World.Start();
        // Fabric's EventManager is added so that Pause and Resume have a playing event to stop and
        // restart.
        var fabric = new GameObject("Fabric").AddComponent<Fabric.EventManager>();
        fabric.PostEvent("Music/Main");
        Assert.NotNull(Audio.AudioManager.Controller);
        // A non-default scale is set so the test can tell a restored scale from a reset to 1.
        Time.timeScale = 0.5f;

        Game.Pause();
        // The second Pause must not record the already-zero scale as the one to restore. Resume
        // must still bring back 0.5, not 0.
        Game.Pause();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(fabric.StandInIsPaused("Music/Main"));

        Game.Resume();
        Assert.Equal(0.5f, Time.timeScale);
        Assert.False(fabric.StandInIsPaused("Music/Main"));
    }

    [Fact]
    public void ApplicationPauseAndFocusPauseAndResume()
    {
        World.Start();
        // Pausing through the application message behaves like Game.Pause, and unpausing restores
        // the default scale of 1.
        UnityStandIn.SendApplicationPause(true);
        Assert.Equal(0f, Time.timeScale);
        UnityStandIn.SendApplicationPause(false);
        Assert.Equal(1f, Time.timeScale);
        // Losing focus is expected to pause the game as well, and regaining focus resumes it.
        UnityStandIn.SendApplicationFocus(false);
        Assert.True(Game.Instance.IsGamePaused());
        UnityStandIn.SendApplicationFocus(true);
        Assert.Equal(1f, Time.timeScale);
    }

    /// <summary>The versions are read once per run; a new run reads them afresh.</summary>
    static void ForgetVersions()
    {
        // Both cached version numbers are set to -1 and the version string to null. The next read
        // of each version then goes back to GameInfo instead of returning a value cached by an
        // earlier test.
        foreach (var f in new[] { "_cachedDataModelVersion", "_cachedGameVersion" })
            typeof(Game).GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, -1);
        typeof(Game).GetField("_gameVersionString", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
    }

    static List<string> CatchErrors()
    {
        var errors = new List<string>();
        // The handler is added and never removed, and it keeps only messages of LogType.Error.
        // Each test checks only that its expected text appears somewhere in the returned list.
        Application.logMessageReceived += (message, trace, type) => { if (type == LogType.Error) errors.Add(message); };
        return errors;
    }

    [Fact]
    public void VersionsAreReadFromGameInfo()
    {
        World.Start();
        ForgetVersions();
        // 42 and 3 are the values expected from the GameInfo asset that World.Start provides. The
        // string form must match the number.
        Assert.Equal(42, Game.GameVersion);
        Assert.Equal(3, Game.DataModelVersion);
        Assert.Equal("42", Game.GameVersionString);
    }

    [Fact]
    public void BrokenGameInfoGivesZeroAndMissingGameInfoThrows()
    {
        // World.Reset is used here rather than World.Start, and the versions are read directly
        // afterwards.
        World.Reset();
        ForgetVersions();
        var errors = CatchErrors();
        // A GameInfo text asset holding malformed JSON must give a version of 0 plus a logged
        // deserialise error, not an exception.
        Resources.AddStandInAsset("GameInfo", new TextAsset("{ broken"));
        Assert.Equal(0, Game.GameVersion);
        Assert.Contains(errors, e => e.Contains("failed to deserialise game info"));

        var empty = System.IO.Path.Combine(World.PersistentPath, "NoAssets");
        System.IO.Directory.CreateDirectory(empty);
        // UnityStandIn is pointed at a new, empty folder, so the next read finds no GameInfo. That
        // read is expected to log "No GameInfo" and then throw NullReferenceException.
        UnityStandIn.Reset(empty, World.PersistentPath);
        ForgetVersions();
        Assert.Throws<NullReferenceException>(() => Game.DataModelVersion);
        Assert.Contains(errors, e => e.Contains("No GameInfo"));
    }

    /// <summary>Starts the game with these scenes in the build; the service's static scene list
    /// forgets scenes of earlier worlds, as a new run would.</summary>
    static void StartWithScenes(params string[] buildScenes)
    {
        World.Start();
        // Clears the service's static scene list, so scenes marked loaded by earlier tests do not
        // count as loaded here.
        SceneService.MarkAllInvalidScenesAsUnloaded();
        // Only scenes added here can be loaded by name in the test that follows.
        foreach (var scene in buildScenes) SceneManager.AddBuildScene(scene);
    }

    /// <summary>
    /// Counts the reset and game-loaded callbacks so the session test can check each one fired.
    /// PostGameReset calls the base method before counting.
    /// </summary>
    public class ResetProbe : ManagedBehaviour
    {
        public int Pre, Post, Loaded;
        public override void PreGameReset() { Pre++; }
        public override void PostGameReset() { base.PostGameReset(); Post++; }
        protected override void OnGameLoaded() { Loaded++; }
    }

    [Fact]
    public void CloseGameSessionResetsBehavioursUnloadsScenesAndPrunesRegisters()
    {
        StartWithScenes("Art");
        // The coroutine runs on the SceneService object itself. RunUntil waits up to 100 frames
        // for both the service and Unity to report Art as loaded.
        SceneService.Instance.StartCoroutine(SceneService.LoadScene("Art"));
        Assert.True(UnityStandIn.RunUntil(() => SceneService.Instance.IsLoaded && SceneManager.GetSceneByName("Art").isLoaded, 100));
        var probe = Add<ResetProbe>("Probe");
        // DontDestroyOnLoad keeps the probe alive through the session close. "InMain" stays in the
        // main scene and is expected to be removed from the registers.
        UnityEngine.Object.DontDestroyOnLoad(probe.gameObject);
        var doomed = Add<ResetProbe>("InMain");
        UnityStandIn.RunFrame();
        // By the next frame, OnGameLoaded is expected to have run exactly once.
        Assert.Equal(1, probe.Loaded);
        Assert.Contains(doomed, Game.FindAll<ManagedBehaviour>());

        var canvas = new GameObject("Menu").AddComponent<Canvas>();
        // Menu is given the canvas through its private _targetCanvas field before Awake.
        var menu = Add<OverlayMainMenuCanvas>("Menu", null, m => Link(m, "_targetCanvas", canvas));
        UnityEngine.Object.DontDestroyOnLoad(menu.gameObject);

        Game.Instance.GoBackToMenuAndCloseSession();
        // The menu canvas's sorting order is expected to be 5 at once, before any frame runs.
        Assert.Equal(5, canvas.sortingOrder);
        // The reset continues over later frames; the test waits for PostGameReset and then checks
        // that PreGameReset also ran just once.
        Assert.True(UnityStandIn.RunUntil(() => probe.Post == 1, 100), string.Join("\n", UnityStandIn.Exceptions));
        Assert.Equal(1, probe.Pre);
        Assert.False(SceneService.IsSceneLoaded("Art"));
        Assert.False(SceneManager.GetSceneByName("Main").isLoaded);
        Assert.DoesNotContain(Game.FindAll<ManagedBehaviour>(), m => ReferenceEquals(m, doomed));

        // Broadcasting GameLoaded after the reset must reach the surviving probe again, so its
        // count goes from 1 to 2.
        MessageManager.BroadcastStatic<GameLoaded>();
        Assert.Equal(2, probe.Loaded);
        Assert.Empty(UnityStandIn.Exceptions);
    }

    /// <summary>Runs a coroutine on a service, as the game does, until it ends.</summary>
    static void Run(IEnumerator routine)
    {
        bool done = false;
        // Then wraps the routine so that the flag is set only after the whole routine has
        // finished, including any nested yields.
        SceneService.Instance.StartCoroutine(Then(routine, () => done = true));
        // 300 frames is the limit; a routine still running after that fails the test.
        Assert.True(UnityStandIn.RunUntil(() => done, 300));
    }

    /// <summary>
    /// Yielding an IEnumerator inside a Unity coroutine runs it to completion before the next line,
    /// so end() runs last.
    /// </summary>
    static IEnumerator Then(IEnumerator routine, Action end) { yield return routine; end(); }

    [Fact]
    public void SceneRootLoadsItsDependenciesThenRaisesLoadComplete()
    {
        StartWithScenes("Town", "Art", "Live2D");
        string completed = null;
        // SceneDependency lists the scenes that the root must load before it raises load complete.
        var root = Add<SceneRoot>("Town", "{\"_sceneName\":\"Town\",\"SceneDependency\":[\"Art\",\"Live2D\"]}");
        // The callback records the root's name and whether each dependency is loaded at that
        // moment. "Town:TrueTrue" means both Art and Live2D were loaded first.
        root.RegisterOnLoadComplete(name => completed = name + ":" + SceneManager.GetSceneByName("Art").isLoaded + SceneManager.GetSceneByName("Live2D").isLoaded);

        Assert.True(UnityStandIn.RunUntil(() => completed != null, 300));
        Assert.Equal("Town:TrueTrue", completed);
        // The root is also expected to register itself under its scene name as an
        // AbstractSceneRoot.
        Assert.Same(root, Game.Find<AbstractSceneRoot>("Town"));

        // a root with no dependencies completes as soon as it starts
        Add<SceneRoot>("Lobby", "{\"_sceneName\":\"Lobby\"}").RegisterOnLoadComplete(name => completed = name);
        // With no dependencies, a single frame is enough for the Lobby callback to overwrite
        // completed.
        UnityStandIn.RunFrame();
        Assert.Equal("Lobby", completed);
    }

    public class SceneRecorder : ISceneLoadBehaviour, ISceneLoadAllBehaviour
    {
        public List<string> Seen = new List<string>();
        /// <summary>
        /// Records, at the moment of the callback, whether the scene is already loaded in Unity.
        /// </summary>
        public IEnumerator OnSceneLoad(string scene) { Seen.Add(scene + ":" + SceneManager.GetSceneByName(scene).isLoaded); yield break; }
        public IEnumerator OnSceneLoadAll() { Seen.Add("all"); yield break; }
    }

    [Fact]
    public void SceneServiceLoadsEachSceneOnceAndUnloadsIt()
    {
        StartWithScenes("Art", "Live2D");
        var loaded = new List<string>();
        int all = 0;
        // The per-scene callback fires once for each scene, and the completion callback fires once
        // for the whole batch.
        Run(SceneService.LoadScenes(new[] { "Art", "Live2D" }, loaded.Add, () => all++));
        // Art is already loaded, so this call must not add it to the list a second time.
        Run(SceneService.LoadScene("Art", loaded.Add));
        Assert.Equal(new[] { "Art", "Live2D" }, loaded);
        Assert.Equal(1, all);
        Assert.True(SceneService.IsSceneLoaded("Art") && SceneManager.GetSceneByName("Art").isLoaded);

        Run(SceneService.UnloadScene("Art"));
        Assert.False(SceneService.IsSceneLoaded("Art") || SceneManager.GetSceneByName("Art").isLoaded);
        // After the unload, Art loads again. Only the new callbacks fire, so the list gains
        // "again:Art" and all goes from 1 to 11.
        Run(SceneService.LoadScenes(new[] { "Art" }, s => loaded.Add("again:" + s), () => all += 10));
        Assert.Equal(new[] { "Art", "Live2D", "again:Art" }, loaded); // earlier callbacks do not run again
        Assert.Equal(11, all);
        Run(SceneService.UnloadScene("Art"));

        var recorder = new SceneRecorder();
        // Scenes are handled in the given order, Live2D then Art. Each OnSceneLoad sees its scene
        // already loaded, and OnSceneLoadAll comes last.
        Run(SceneService.LoadScenesBehaviour(new[] { "Live2D", "Art" }, recorder, recorder));
        Assert.Equal(new[] { "Live2D:True", "Art:True", "all" }, recorder.Seen);
        // The progress counter is expected to end at 100 once every scene is loaded.
        Assert.Equal(100f, SceneService.CurrentPercentage);
        Assert.True(SceneService.Instance.IsLoaded);
    }

    static void Link(object target, string field, object value)
    {
        // Only instance fields are searched, with both public and non-public flags. A private
        // field declared on a base class of the runtime type is not found this way, so GetField
        // would return null for it.
        target.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(target, value);
    }

    [Fact]
    public void LoadingBarGoesFromZeroToOneAsTasksCompleteThenTheViewFinishes()
    {
        World.Start();
        var image = new GameObject("Bar").AddComponent<UnityEngine.UI.Image>();
        // The Image must exist before the ProgressBar wakes, so the object is disabled while
        // ProgressBar is added.
        image.gameObject.SetActive(false);
        var bar = image.gameObject.AddComponent<ProgressBar>();
        image.gameObject.SetActive(true);
        var text = new GameObject("Text").AddComponent<TMPro.TextMeshProUGUI>();
        text.text = "Loading";
        // The panel receives the text component through its private _textUI field before Awake.
        var panel = Add<LoadingPanel>("Panel", null, p => Link(p, "_textUI", text));
        var view = Add<LoadingBarView>("View", null, v => { Link(v, "_progressBar", bar); Link(v, "_panel", panel); });
        UnityStandIn.RunFrame();

        // The task weights are 1 and 3, so completing Rules alone should fill 1 / (1 + 3) = 0.25
        // of the bar.
        Assert.True(LoadingService.Start(new[] { new LoadTask("Rules", 1), new LoadTask("Scenes", 3) }, view));
        // With no task complete, the fill must still be 0 after 0.3 seconds.
        UnityStandIn.RunSeconds(0.3f);
        Assert.Equal(0f, image.fillAmount);
        LoadingService.Complete("Rules");
        UnityStandIn.RunSeconds(0.3f);
        Assert.Equal(0.25f, image.fillAmount);
        Assert.True(panel.TargetState);
        // While the panel is shown, the original text "Loading" is expected to read "Loading...".
        Assert.Equal("Loading...", text.text);
        LoadingService.Complete("Scenes");
        Assert.True(UnityStandIn.RunUntil(() => !LoadingService.Instance.IsRunning, 300));
        Assert.Equal(1f, image.fillAmount);
        // Once the sequence ends, the bar is full, and both the bar and the panel are set to
        // hidden.
        Assert.False(bar.TargetState || panel.TargetState);
        Assert.False(LoadingService.Instance.HasSequence);
        Assert.Empty(UnityStandIn.Exceptions);
    }

    [Fact]
    public void LoadingBarTakesItsTierFromTheFillAndRefusesValuesOutsideZeroToOne()
    {
        World.Start();
        var errors = CatchErrors();
        var meter = new GameObject("Max").AddComponent<UnityEngine.UI.Image>();
        var colors = new[] { Color.red, Color.yellow, Color.green, Color.blue };
        var bar = Add<LoadingBar>("Bar", null, b =>
        {
            b.gameObject.AddComponent<UnityEngine.UI.Image>();
            // Four sprites and four colours give four tiers. A fill of 0.6 is expected to show the
            // third colour, green, and a full bar the last colour, blue.
            b._meterMaxImages = new Sprite[4];
            b._meterColors = colors;
            Link(b, "_meterMax", meter);
        });
        var fill = bar.GetComponent<UnityEngine.UI.Image>();
        bool filled = false;
        bar.OnFilled = () => filled = true;
        bar.Enable();
        bar.SetProgress(0.6f);
        UnityStandIn.RunFrame();
        Assert.Equal(0.6f, fill.fillAmount);
        Assert.Equal(Color.green, fill.color);

        // A value above 1 is refused with a logged error, and the progress stays at 0.6.
        bar.SetProgress(1.5f);
        Assert.Equal(0.6f, bar.GetProgress());
        Assert.Contains(errors, e => e.Contains("between 0 and 1, but got: 1.5"));
        // Reaching 1 fires OnFilled, which the test sees after the next frame.
        bar.SetProgress(1f);
        UnityStandIn.RunFrame();
        Assert.True(filled);
        Assert.Equal(Color.blue, fill.color);
        Assert.Empty(UnityStandIn.Exceptions);
    }

    [Fact]
    public void EmptySequenceWaitsForTasksAndASecondStartIsRefused()
    {
        World.Start();
        var errors = CatchErrors();
        // A sequence with no tasks is accepted but does not run. It still blocks a second Start
        // until it has finished.
        Assert.True(LoadingService.Start(new LoadTask[0], null));
        UnityStandIn.RunFrames(5);
        Assert.False(LoadingService.Instance.IsRunning);
        Assert.False(LoadingService.Start(new[] { new LoadTask("Other", 1) }, null));
        Assert.Contains(errors, e => e.Contains("Loading sequence has already started"));

        // Adding a task to the waiting sequence makes it run.
        LoadingService.Add("Late", 1);
        Assert.True(LoadingService.Instance.IsRunning);
        // Completing a name that is not in the sequence only logs an error.
        LoadingService.Complete("Unknown");
        Assert.Contains(errors, e => e.Contains("No task exists with the name: Unknown"));
        LoadingService.Complete("Late");
        Assert.True(UnityStandIn.RunUntil(() => !LoadingService.Instance.IsRunning, 300));
        // Once the sequence has finished, a new Start is accepted again.
        Assert.True(LoadingService.Start(new[] { new LoadTask("Next", 1) }, null));
    }

    public enum Mode { Idle, Walk, Run }

    public class Walker : SimpleFSM<Mode>
    {
        public List<string> Calls = new List<string>();
        /// <summary>
        /// Any change is allowed except a change into Run, which is allowed only from Walk. From
        /// the starting state Idle, Run is refused, and setting Idle again adds no calls.
        /// </summary>
        protected override bool IsChangingState(Mode current, Mode next) { return next != Mode.Run || current == Mode.Walk; }
        protected override void Entered(Mode state) { Calls.Add("enter " + state); }
        protected override void Exited(Mode state) { Calls.Add("exit " + state); }
    }

    /// <summary>
    /// A singleton state machine reached through Director.Instance, with no transition rule of its
    /// own.
    /// </summary>
    public class Director : SimpleFSMSingleton<Director, Mode>
    {
        public List<string> Calls = new List<string>();
        protected override void Entered(Mode state) { Calls.Add("enter " + state); }
        protected override void Exited(Mode state) { Calls.Add("exit " + state); }
    }

    [Fact]
    public void FiniteStateMachinesChangeStateAndFireEnterAndExit()
    {
        World.Start();
        var walker = Add<Walker>("Walker");
        var events = new List<string>();
        walker.OnExited += s => events.Add("exited " + s);
        walker.OnEntered += s => events.Add("entered " + s);

        // These four assignments trace as follows: Idle to Run is refused, Idle to Idle does
        // nothing, Idle to Walk succeeds, and Walk to Run succeeds. That leaves exactly two exit
        // and enter pairs.
        walker.State = Mode.Run;
        walker.State = Mode.Idle;
        walker.SetState(Mode.Walk);
        walker.State = Mode.Run;
        Assert.Equal(new[] { "exit Idle", "enter Walk", "exit Walk", "enter Run" }, walker.Calls);
        Assert.Equal(new[] { "exited Idle", "entered Walk", "exited Walk", "entered Run" }, events);

        Add<Director>("Director");
        Mode entered = Mode.Idle;
        Director.Instance.OnEntered += s => entered = s;
        Director.Instance.SetState(Mode.Walk);
        Assert.Equal(Mode.Walk, entered);
        Assert.Equal(new[] { "exit Idle", "enter Walk" }, Director.Instance.Calls);
        // Equals with a Mode is expected to compare against the current state.
        Assert.True(Director.Instance.Equals(Mode.Walk));
    }

    /// <summary>
    /// Finds its states among the child objects that implement ISimpleState.
    /// </summary>
    public class Hsm : SimpleHSM<Mode> { }

    public class StateNode : MonoBehaviour, ISimpleState<Mode>, ISimpleStateTransition<Mode>
    {
        [SerializeField] Mode _id;
        public List<string> Calls = new List<string>();
        public Mode StateID { get { return _id; } }
        public void Enter(ISimpleState<Mode> last) { Calls.Add("enter from " + last.StateID); }
        public void Exit(ISimpleState<Mode> next) { Calls.Add("exit to " + next.StateID); }
        public void Entered() { Calls.Add("entered"); }
        public void UpdateState() { }
        public void Exited() { Calls.Add("exited"); }
        /// <summary>
        /// Matches this node when the given id equals its serialized _id.
        /// </summary>
        public bool Equals(Mode other) { return _id == other; }
    }

    [Fact]
    public void HierarchicalStateMachineRunsItsChildStatesAndRefusesAnUnknownOne()
    {
        World.Start();
        var errors = CatchErrors();
        var hsm = Add<Hsm>("Hsm");
        var idle = Add<StateNode>("Idle", "{\"_id\":\"Idle\"}");
        var walk = Add<StateNode>("Walk", "{\"_id\":\"Walk\"}");
        // Both nodes are made children of the machine after creation; the frame that follows lets
        // the machine see them.
        idle.transform.SetParent(hsm.transform);
        walk.transform.SetParent(hsm.transform);
        UnityStandIn.RunFrame();

        // The machine is expected to start in Idle. The old state gets Exit and then Exited, and
        // the new state gets Enter and then Entered, each naming the other state.
        hsm.SetState(Mode.Walk);
        Assert.Equal(new[] { "exit to Walk", "exited" }, idle.Calls);
        Assert.Equal(new[] { "enter from Idle", "entered" }, walk.Calls);
        // Run has no child node, so the change is refused with a logged error and the state stays
        // Walk.
        hsm.SetState(Mode.Run);
        Assert.Equal(Mode.Walk, hsm.CurrentStateID);
        Assert.Contains(errors, e => e.Contains("did not have a child state for type: Run"));
    }

    public class Bullet : IPooled
    {
        public int Initialises, Releases;
        /// <summary>
        /// Set by the pool: true while the object is handed out and false after Free.
        /// </summary>
        public bool Initialised { get; set; }
        public void OnInitialise() { Initialises++; }
        public void Release() { Releases++; }
    }

    [Fact]
    public void ObjectPoolHandsOutFreedObjectsFirstAndGrowsWhenEmpty()
    {
        // Asking for three objects from a pool built with 2 makes it grow by one, so three are
        // active and none are free.
        var pool = new ObjectPool<Bullet>(2);
        var a = pool.Get();
        var b = pool.Get();
        var c = pool.Get();
        Assert.Equal(3, pool.ActiveCount);
        Assert.Equal(0, pool.InactiveCount);
        Assert.True(a.Initialised);

        pool.Free(a);
        Assert.False(a.Initialised);
        // A freed object is handed out again before a new one is made, and initialising it again
        // brings its count to 2.
        Assert.Same(a, pool.Get());
        Assert.Equal(2, a.Initialises);
        pool.FreeAll();
        Assert.Equal(0, pool.ActiveCount);
        Assert.Equal(3, pool.InactiveCount);
        // FreeAll returns every active object, clears Initialised on each, and has called Release
        // on each at least once.
        Assert.True(new[] { a, b, c }.All(x => !x.Initialised && x.Releases >= 1));
    }

    [Fact]
    public void AliasesAreReadFromTheirListsAndAnUnknownOneIsNotFound()
    {
        World.Start();
        // Alias lookups go both ways. "INT" must find int, while an unknown alias gives false and
        // a null type.
        Assert.True(TypeAlias.TryGetType("INT", out var type));
        Assert.Equal(typeof(int), type);
        Assert.True(TypeAlias.TryGetAlias(typeof(string), out var alias));
        Assert.Equal("string", alias);
        Assert.False(TypeAlias.TryGetType("vector", out type));
        Assert.Null(type);

        Assert.True(NameAliases.TryGetAlias("GameEvent", out alias));
        Assert.Equal("Event", alias);
        Assert.True(NameAliases.TryGetName("Property", out var name));
        Assert.Equal("GameProperty", name);
        Assert.False(NameAliases.TryGetName("Nobody", out name));
        // A failed name lookup gives an empty string rather than null.
        Assert.Equal("", name);
    }

    [Fact]
    public void DefaultQualityIsTheFirstQualityRule()
    {
        World.Start();
        // High is expected among the quality rules, and Normal to be the default as the first
        // rule.
        Assert.True(GameRules<FrameworkRules>.Contains<IQualitySetting>("High"));
        Assert.Equal("Normal", QualitySettingService.Instance.DefaultQuality);
    }

    public class Job : IPriority, INamed
    {
        public int Priority { get; set; }
        public string Name { get; set; }
    }

    [Fact]
    public void LogReportsErrorsOnceAndFiltersByVerbosity()
    {
        World.Reset();
        var logs = new List<string>();
        Application.logMessageReceived += (message, trace, type) => logs.Add(type + " " + message);
        // A fresh id, so no earlier record of this error can suppress it.
        string id = Guid.NewGuid().ToString();
        // Three calls give two lines: the plain message, then a "[Multiple: id]" form. The third
        // call logs nothing.
        Log.ErrorOnce("Core", id, "disk full");
        Log.ErrorOnce("Core", id, "disk full");
        Log.ErrorOnce("Core", id, "disk full");
        Log.ErrorIf("Core", false, "hidden");
        // The Warn call, the false ErrorIf and the DEBUG InfoRelease all log nothing. Only "shown
        // info" and "plain" are added, for 4 lines in all.
        Log.Warn("Core", "debug-level warning");
        Log.InfoRelease(Log.LogVerbosity.DEBUG, "Core", "debug info");
        Log.InfoRelease(Log.LogVerbosity.INFO, "Core", "shown info");
        Log.Error("Core", "plain");
        Assert.Equal(4, logs.Count);
        Assert.EndsWith("CORE: disk full", logs[0]);
        Assert.EndsWith("[Multiple: " + id + "] disk full", logs[1]);
        Assert.StartsWith("Log ", logs[2]);
        Assert.EndsWith("CORE: shown info", logs[2]);
        Assert.StartsWith("Error ", logs[3]);
    }

    [Fact]
    public void TextPathAndFileHelpers()
    {
        World.Reset();
        // Non-ASCII text followed by 500 repeated characters must come back unchanged from
        // compress and decompress.
        var text = "Grüße, " + new string('a', 500);
        Assert.Equal(text, text.CompressUTF8().DecompressUTF8());
        // An empty string compresses to an empty string.
        Assert.Equal("", "".CompressUTF8());
        Assert.Equal("My Long Name", "MyLongName".AddSpacesBeforeCamel());
        // Underscores and spaces split words, and every word after the first gets a capital.
        Assert.Equal("my Name Here", "my_name here".DeCamel());
        // SplitSafe keeps the empty entry between two commas.
        Assert.Equal(new[] { "a", "", "b" }, "a,,b".SplitSafe(","));
        // The data path, the Resources folder and the file extension are all stripped.
        Assert.Equal("UI/icon", PathUtil.FileToResourcePath(Application.dataPath + "/Resources/UI/icon.png"));
        Assert.Equal("Assets/Scenes/Main", PathUtil.ConvertFilepath(Application.dataPath + "/Scenes/Main.unity", PathType.Asset));
        Assert.Equal(Application.dataPath + "/Art/a.png", FileSystemUtilities.AssetToFilePath("Assets/Art/a.png"));

        var folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "core-" + Guid.NewGuid().ToString("N"));
        System.IO.Directory.CreateDirectory(System.IO.Path.Combine(folder, "Test"));
        foreach (var file in new[] { "a.json", "b.txt", "Test/c.json" }) System.IO.File.WriteAllText(System.IO.Path.Combine(folder, file), "{}");
        // Without the recursive flag, only the top-level .json file is found, and it is joined
        // with a forward slash.
        Assert.Equal(new[] { folder + "/a.json" }, FileSystemUtilities.FindFilesInDirectories(folder, ".json"));
        // With the recursive flag, the .json file in Test is found as well, giving 2.
        Assert.Equal(2, FileSystemUtilities.FindFilesInDirectories(folder, ".json", true).Count);
    }

    [Fact]
    public void PriorityQueueAndComparersOrderHighestFirst()
    {
        var low = new Job { Priority = 1, Name = "b" };
        var high = new Job { Priority = 5, Name = "c" };
        var sameAsLow = new Job { Priority = 1, Name = "a" };
        var queue = new PriorityQueue<Job>(new[] { low, high });
        queue.Enqueue(sameAsLow);
        // Highest priority comes first. The two equal priorities keep their insertion order, so
        // low comes before sameAsLow.
        Assert.Equal(new[] { high, low, sameAsLow }, queue.ToArray());
        Assert.Same(high, queue.Dequeue());
        queue.Clear();
        // Dequeue on an empty queue returns null instead of throwing.
        Assert.Null(queue.Dequeue());
        Assert.True(PriorityQueue<Job>.IsNullOrEmpty(queue));

        var byName = new List<Job> { low, high, sameAsLow };
        // The sort orders by Name, giving a, b, c whatever the priorities.
        byName.Sort(new SortByName<Job>());
        Assert.Equal(new[] { "a", "b", "c" }, byName.Select(j => j.Name));
        var hits = new List<RaycastHit> { new RaycastHit(null, Vector3.zero, Vector3.up, 3f), new RaycastHit(null, Vector3.zero, Vector3.up, 1f) };
        // Hits are sorted by ascending distance, so the 1f hit comes before the 3f hit.
        hits.Sort(new SortRaycastHitByDistance());
        Assert.Equal(1f, hits[0].distance);
    }
}
