/*
 * Exercises messaging, global and internal properties, rule sets, game events, notifications and
 * gameplay steps. Start restarts the world, clears the shared Errors list and subscribes Record
 * once, so each test counts only the errors it logs itself. Add builds a component on an inactive
 * object, applies JSON inspector values and then activates it. LinkCommands and reflection fill in
 * the references JSON cannot carry. Receiver implements every message interface and records one
 * tagged string per delivery, which Names and Clear use to see which objects a dispatch reached.
 * Delayed work runs by stepping frames and seconds through UnityStandIn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Model;
using Partner;
using PRIBEVAN;
using PRIBEVAN.Commands;
using PRIBEVAN.Events;
using PRIBEVAN.Notifications;
using PRIBEVAN.Storage;
using UnityEngine;
using Xunit;

/// <summary>Messages, game properties, rule sets, game events, notifications, gameplay.</summary>
public class EventsAndPropertiesTests
{
    /// <summary>A receiver of every kind of message, recording what reached it.</summary>
    public class Receiver : ManagedBehaviour, IMessageReceiver<ExampleSimpleMessage>, IMessagePacketReceiver<EnteredRange>,
        ITestFloatMessage, IEventFired, IGoalCompleted
    {
        /// <summary>
        /// Each entry is prefixed with its kind, so an assert can tell which interface a delivery
        /// came through.
        /// </summary>
        public readonly List<string> Got = new List<string>();
        public void OnMessage(ExampleSimpleMessage type) { Got.Add("id:" + type); }
        public void OnMessagePacket(EnteredRange data) { Got.Add("packet:" + data.EnteringObject.name); }
        public void TestFloat(float value) { Got.Add("float:" + value); }
        public void EventFired(string message) { Got.Add("event:" + message); }
        public void GoalCompleted(string goalName) { Got.Add("goal:" + goalName); }
    }

    /// <summary>A component that names another object to dispatch from.</summary>
    public class Pointer : MonoBehaviour, IDispatchTarget
    {
        public GameObject Target;
        /// <summary>
        /// This is the object DispatchTargetted sends to when SpecificGameObject is named, as the
        /// Pointer check on Sibling shows.
        /// </summary>
        public GameObject GetDispatchTarget() { return Target; }
    }

    /// <summary>
    /// Static and shared by every test; Start empties it so counts start at zero.
    /// </summary>
    static readonly List<string> Errors = new List<string>();

    static void Start()
    {
        World.Start();
        Errors.Clear();
        // Removing before adding keeps a single subscription however many tests call Start, so
        // each error is recorded once.
        Application.logMessageReceived -= Record;
        Application.logMessageReceived += Record;
    }

    static void Record(string condition, string stackTrace, LogType type)
    {
        // Only errors are kept; warnings and plain logs are ignored.
        if (type == LogType.Error) Errors.Add(condition);
    }

    /// <summary>Adds a component with its inspector values set before Awake, as a scene would.</summary>
    static T Add<T>(string name, string json = null, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent);
        // AddComponent on an inactive object defers Awake, so the JSON values are already in place
        // when activation runs it.
        go.SetActive(false);
        var c = go.AddComponent<T>();
        if (json != null) JsonUtility.FromJsonOverwrite(json, c);
        go.SetActive(true);
        return c;
    }

    /// <summary>Links a handler's command list, as the inspector does (JSON cannot carry component references).</summary>
    static void LinkCommands(AbstractHandler handler, params CommandBehaviour[] commands)
    {
        // The field is looked up on AbstractHandler itself, because GetField does not return a
        // base type's private fields through a derived type.
        typeof(AbstractHandler).GetField("Command", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(handler, commands.ToList());
    }

    /// <summary>A gameplay step used as a command: counts the times it ran to completion.</summary>
    static GoalCompletedNotifier Counter(GameObject on, List<string> runs, string label)
    {
        var step = on.AddComponent<GoalCompletedNotifier>();
        // Every OnFinished call adds the label whatever its flag, so the list shows one entry per
        // finished run.
        step.OnFinished += done => runs.Add(label);
        return step;
    }

    static T Prop<T>(string name) { return GlobalProperties.Get<T>(name); }

    /// <summary>
    /// Keeps array order and lists only the receivers that got at least one message.
    /// </summary>
    static List<string> Names(params Receiver[] receivers) { return receivers.Where(r => r.Got.Count > 0).Select(r => r.name).ToList(); }

    static void Clear(params Receiver[] receivers) { foreach (var r in receivers) r.Got.Clear(); }

    // ---------------------------------------------------------------- messages

    [Fact]
    public void MessagesReachTheReceiversEachDispatchModeNamesAndNoOthers()
    {
        Start();
        var root = Add<Receiver>("Root");
        // Root carries the SceneRoot that DispatchMode.Root looks for; without one, a dispatch
        // logs the missing-SceneRoot error tested below.
        root.gameObject.AddComponent<PRIBEVAN.Scenes.SceneRoot>();
        var parent = Add<Receiver>("Parent", null, root.transform);
        var self = Add<Receiver>("Self", null, parent.transform);
        var child = Add<Receiver>("Child", null, self.transform);
        var sibling = Add<Receiver>("Sibling", null, parent.transform);
        var other = Add<Receiver>("Other");
        // Other holds the Player, World a default GameCamera and UI a GameCamera with a different
        // serialized _type; the targetting loop expects Player, WorldCamera and UICamera to pick
        // these in turn.
        other.gameObject.AddComponent<Player>();
        var world = Add<Receiver>("World");
        world.gameObject.AddComponent<GameCamera>();
        var ui = Add<Receiver>("UI");
        JsonUtility.FromJsonOverwrite("{\"_type\":1}", ui.gameObject.AddComponent<GameCamera>());
        // Bare has no Receiver, so sending to it must not throw and must show up nowhere.
        var bare = new GameObject("Bare");
        var all = new[] { root, parent, self, child, sibling, other, world, ui };
        UnityStandIn.RunFrame();

        // Every mode is sent from Self. ParentAndChildren reaches Parent and all its descendants,
        // including Sibling. Broadcast also reaches Other and the cameras, which sit outside the
        // Root hierarchy.
        var expected = new Dictionary<DispatchMode, string[]>
        {
            { DispatchMode.Self, new[] { "Self" } },
            { DispatchMode.SelfAndChildren, new[] { "Self", "Child" } },
            { DispatchMode.Parent, new[] { "Parent" } },
            { DispatchMode.ParentAndChildren, new[] { "Parent", "Self", "Child", "Sibling" } },
            { DispatchMode.Root, new[] { "Root" } },
            { DispatchMode.Broadcast, new[] { "Root", "Parent", "Self", "Child", "Sibling", "Other", "World", "UI" } },
        };
        foreach (var pair in expected)
        {
            Clear(all);
            self.gameObject.Dispatch<EventFired>(pair.Key, "Ping");
            // Only the set of receivers is checked, not the delivery order, so both sides are
            // sorted; each receiver reached must hold exactly one Ping.
            Assert.Equal(pair.Value.OrderBy(n => n), Names(all).OrderBy(n => n));
            Assert.All(all.Where(r => r.Got.Count > 0), r => Assert.Equal(new[] { "event:Ping" }, r.Got));
        }

        foreach (var target in new[] { DispatchTargetting.Player, DispatchTargetting.WorldCamera, DispatchTargetting.UICamera })
        {
            Clear(all);
            self.DispatchTargetted<EventFired>(DispatchMode.Self, target, "Ping");
            // Self sends each time, yet the message lands only on the object the targetting picks.
            Assert.Equal(new[] { target == DispatchTargetting.Player ? "Other" : target == DispatchTargetting.UICamera ? "UI" : "World" }, Names(all));
        }
        Clear(all);
        var pointer = bare.AddComponent<Pointer>();
        pointer.Target = sibling.gameObject;
        // The Pointer on Bare names Sibling, so the message goes to Sibling and not to Bare.
        pointer.DispatchTargetted<EventFired>(DispatchMode.Self, DispatchTargetting.SpecificGameObject, "Ping");
        Assert.Equal(new[] { "Sibling" }, Names(all));

        // a group added under another group takes more objects later and receives its messages
        child.AddToDispatchGroup("C_Level");
        // The second name makes C_Squad a group under C_Level, as the Parent assert confirms.
        self.AddToDispatchGroup("C_Level", "C_Squad");
        sibling.AddToDispatchGroup("C_Level", "C_Squad");
        Clear(all);
        // Only Self and Sibling were put in C_Squad; Child joined only C_Level, so the squad
        // dispatch misses it.
        root.DispatchToGroup<EventFired>("C_Squad", "Ping");
        Assert.Equal(new[] { "Self", "Sibling" }, Names(all));
        Assert.Same(MessageManager.Instance["C_Level"], MessageManager.Instance["C_Squad"].Parent);
        // Creating C_Squad this way logs exactly one error naming it. The error is cleared so the
        // final Empty check sees only later errors.
        Assert.Single(Errors, e => e.Contains("named 'C_Squad'"));
        Errors.Clear();

        Clear(all);
        // The per-receiver lists below check each helper. Jump reaches everyone and Run reaches
        // only Child, since Bare has no receiver. The packet names Bare as the entering object,
        // the float reaches Sibling, and DeliverTo reaches Other.
        Message.Broadcast(ExampleSimpleMessage.Jump);
        Message.DispatchToMany(new[] { bare, child.gameObject }, ExampleSimpleMessage.Run);
        Message.DispatchPacketTo(self.gameObject, new EnteredRange(bare, null));
        Message.Custom<TestFloatMessage>().DispatchTo(new[] { bare, sibling.gameObject }, 2f);
        Message.DeliverTo<ExampleSimpleMessage>(other, ExampleSimpleMessage.Squat);

        Assert.Equal(new[] { "id:Jump" }, root.Got);
        Assert.Equal(new[] { "id:Jump" }, parent.Got);
        Assert.Equal(new[] { "id:Jump", "packet:Bare" }, self.Got);
        Assert.Equal(new[] { "id:Jump", "id:Run" }, child.Got);
        Assert.Equal(new[] { "id:Jump", "float:2" }, sibling.Got);
        Assert.Equal(new[] { "id:Jump", "id:Squat" }, other.Got);
        Assert.Equal(new[] { "id:Jump" }, ui.Got);
        Assert.Empty(UnityStandIn.Exceptions);
        Assert.Empty(Errors);
    }

    [Fact]
    public void DispatchToAMissingParentGroupOrSceneRootSendsNothingAndLogs()
    {
        Start();
        var top = Add<Receiver>("Top");
        UnityStandIn.RunFrame();

        // Top has no parent, no SceneRoot and no group, so each of the four calls sends nothing
        // and logs one error.
        top.gameObject.Dispatch<EventFired>(DispatchMode.Parent, "Ping");
        top.gameObject.Dispatch<EventFired>(DispatchMode.ParentAndChildren, "Ping");
        top.gameObject.Dispatch<EventFired>(DispatchMode.Root, "Ping");
        top.gameObject.DispatchToGroup<EventFired>("NoSuchGroup", "Ping");

        Assert.Empty(top.Got);
        Assert.Equal(4, Errors.Count);
        Assert.Contains(Errors, e => e.Contains("does not have a 'SceneRoot' parent"));
        Assert.Contains(Errors, e => e.Contains("Group does not exist for: NoSuchGroup"));
    }

    // ---------------------------------------------------------------- properties

    [Fact]
    public void PropertiesSetGetAddToggleAndTellListenersOnlyOnChange()
    {
        Start();
        var changes = new List<string>();
        // The listener runs only when the stored value changes: the repeated Set of 4 is silent,
        // and Add 3 takes 4 to 7.
        GlobalProperties.Register("C_Score", p => changes.Add(p.Name + "=" + p.Value));

        GlobalProperties.Set("C_Score", 4);
        GlobalProperties.Set("C_Score", 4);
        GlobalProperties.Add("C_Score", 3);
        // Add sums numbers and appends strings: C_Ratio ends at 1 after adding 0.8, and C_Title
        // becomes "Sir Kay", so it started as "Sir".
        GlobalProperties.Add("C_Ratio", 0.8f);
        GlobalProperties.Add("C_Title", " Kay");
        GlobalProperties.Toggle("C_Flag");
        // Setting an unknown name creates the property, as Has then shows.
        GlobalProperties.Set("C_New", 2.5f);

        Assert.Equal(new[] { "C_Score=4", "C_Score=7" }, changes);
        Assert.Equal(7, Prop<int>("C_Score"));
        Assert.Equal(1f, Prop<float>("C_Ratio"));
        Assert.Equal("Sir Kay", Prop<string>("C_Title"));
        Assert.True(Prop<bool>("C_Flag"));
        Assert.True(GlobalProperties.Has("C_New"));
        Assert.Equal(2.5f, Prop<float>("C_New"));
        // Get with a default returns that default for a missing name.
        Assert.Equal(9, GlobalProperties.Get("C_Missing", 9));
        Assert.Empty(Errors);
    }

    [Fact]
    public void TypeMismatchAndReadOnlyAreRefusedUnlessForced()
    {
        Start();
        int told = 0;
        GlobalProperties.Register("C_Locked", p => told++);

        // A string for an int property, a float added to an int, and an unforced Set on C_Locked
        // are each refused. Each logs one error and leaves both the value and the listener
        // untouched.
        GlobalProperties.Set("C_Score", "many");
        GlobalProperties.Add("C_Score", 1.5f);
        GlobalProperties.Set("C_Locked", 5);
        Assert.Equal(0, Prop<int>("C_Score"));
        Assert.Equal(1, Prop<int>("C_Locked"));
        Assert.Equal(0, told);
        Assert.Equal(3, Errors.Count);

        // an explicit force of false still respects the lock
        GlobalProperties.Set("C_Locked", 5, false);
        GlobalProperties.Set(new GameProperty("C_Locked", 6), false);
        GlobalProperties.Add(new GameProperty("C_Locked", 6), false);
        Assert.Equal(1, Prop<int>("C_Locked"));
        Assert.Equal(0, told);

        // Forcing with true overrides the lock and, since the value really changes, calls the
        // listener once.
        GlobalProperties.Set("C_Locked", 5, true);
        Assert.Equal(5, Prop<int>("C_Locked"));
        Assert.Equal(1, told);
    }

    [Fact]
    public void EvaluateAppliesEachOperatorAndParseReadsPercentages()
    {
        Start();
        GlobalProperties.Set("C_Score", 5);
        // Each row compares C_Score (5) against 4, 5 and 6 with the property on the left; for
        // example, LessThan is true only against 6, because 5 < 6.
        var results = new Dictionary<ConditionalOperator, bool[]>
        {
            // against 4, 5 and 6
            { ConditionalOperator.Equal, new[] { false, true, false } },
            { ConditionalOperator.Unequal, new[] { true, false, true } },
            { ConditionalOperator.LessThan, new[] { false, false, true } },
            { ConditionalOperator.LessThanOrEqual, new[] { false, true, true } },
            { ConditionalOperator.MoreThan, new[] { true, false, false } },
            { ConditionalOperator.MoreThanOrEqual, new[] { true, true, false } },
        };
        foreach (var pair in results)
            for (int i = 0; i < 3; i++)
                Assert.Equal(pair.Value[i], GlobalProperties.Evaluate("C_Score", new GamePropertyCondition("C_Score", pair.Key, 4 + i)));

        // C_Title compares greater than "ab" and C_Flag equals false. LessThan on a bool gives
        // false, and comparing the int C_Score with a string gives false rather than an error.
        Assert.True(GlobalProperties.Evaluate("C_Title", new GamePropertyCondition("C_Title", ConditionalOperator.MoreThan, "ab")));
        Assert.True(GlobalProperties.Evaluate("C_Flag", new GamePropertyCondition("C_Flag", ConditionalOperator.Equal, false)));
        Assert.False(GlobalProperties.Evaluate("C_Flag", new GamePropertyCondition("C_Flag", ConditionalOperator.LessThan, false)));
        Assert.False(GlobalProperties.Evaluate("C_Score", new GamePropertyCondition("C_Score", ConditionalOperator.Equal, "five")));

        // "50%" parses as the float 0.5. Parse returns C_Ratio's own property object because
        // C_Ratio is a float, but returns null for the int C_Score.
        Assert.True(GameProperty.TryParseValue("50%", out Type type, out object value));
        Assert.Equal(typeof(float), type);
        Assert.Equal(0.5f, value);
        Assert.Same(GlobalProperties.Instance.GetGameProperty("C_Ratio"), GlobalProperties.Parse("C_Ratio", "50%"));
        Assert.Null(GlobalProperties.Parse("C_Score", "50%"));
    }

    [Fact]
    public void AddInternalAddsTheValueToAnInternalProperty()
    {
        Start();
        // AddInternal sums into an internal property, 2 then 3 giving 5. A new name is created as
        // internal and stays out of GlobalProperties.
        InternalProperties.AddInternal("Visits", 2);
        InternalProperties.AddInternal("Visits", 3);
        InternalProperties.AddInternal("C_Seen", 1);

        Assert.Equal(5, InternalProperties.Get<int>("Visits"));
        Assert.Equal(PropertyAccess.Internal, InternalProperties.Instance.GetGameProperty("C_Seen").Access);
        Assert.False(GlobalProperties.Has("C_Seen"));
    }

    [Fact]
    public void ScriptablePropertyDerivesItsValueFromItsConditions()
    {
        // C_Rich is false at the start, true with C_Score at 12 and false again at 3. It follows
        // C_Score with no call on C_Rich itself.
        Start();
        Assert.False(Prop<bool>("C_Rich"));
        GlobalProperties.Set("C_Score", 12);
        Assert.True(Prop<bool>("C_Rich"));
        GlobalProperties.Set("C_Score", 3);
        Assert.False(Prop<bool>("C_Rich"));
        Assert.Empty(Errors);
    }

    // ---------------------------------------------------------------- rule sets

    [Fact]
    public void RulesLoadAtTheStartAndPropertiesSaveToThePersistentPathAndLoadBack()
    {
        Start();
        // The rule sets are loaded by Start: C_Reward resolves to a plain GameEvent and C_Observed
        // to a PlayAudioEvent.
        var reward = GameRules<FrameworkRules>.Get<IGameEvent>("C_Reward");
        Assert.IsType<GameEvent>(reward);
        Assert.Equal("C_Reward", reward.Name);
        Assert.IsType<PlayAudioEvent>(GameRules<FrameworkRules>.Get<IGameEvent>("C_Observed"));
        Assert.IsType<TimedNotification>(Notification.GetConfig("C_Toast"));
        Assert.Contains("C_Once", GameRules<FrameworkRules>.Instance.GetKeys<IGameEvent>());
        // GetMany skips a name it cannot find, keeps the order of the rest, and logs that name
        // once.
        Assert.Equal(new[] { "C_Child", "C_Later" }, GameRules<FrameworkRules>.GetMany<IGameEvent>(new[] { "C_Child", "C_Nope", "C_Later" }).Select(e => e.Name));
        Assert.Single(Errors, e => e.Contains("C_Nope"));
        Assert.Equal(0, Prop<int>("C_Score"));

        GlobalProperties.Set("C_Score", 42);
        // Saving writes the values under the persistent path. C_Score is then changed to 7, so the
        // load can be seen to bring back 42.
        Assert.True(GlobalProperties.Instance.SaveAllRules());
        string saved = Path.Combine(World.PersistentPath, "GlobalProperties", "GamePropertyRules.json");
        Assert.True(File.Exists(saved));

        GlobalProperties.Set("C_Score", 7);
        // Loading with the dataset definition read back restores 42. LoadAllRules with no argument
        // then returns C_Score to its starting 0.
        Assert.True(GlobalProperties.Instance.TryLoadRuleCollectionDatasetDefinition<GlobalProperties>(out RuleDatasetDefinition dataset));
        Assert.True(GlobalProperties.Instance.LoadAllRules(dataset));
        Assert.Equal(42, Prop<int>("C_Score"));
        Assert.Equal("Sir", Prop<string>("C_Title"));

        Assert.True(GlobalProperties.Instance.LoadAllRules());
        Assert.Equal(0, Prop<int>("C_Score"));

        // names asked for after the cache was dropped come from the reload
        GlobalProperties.Instance.Clear();
        Assert.Contains("C_Score", GlobalProperties.Instance.GetLoadedNames(typeof(GameProperty)));
    }

    [Fact]
    public void RulesRefuseToSaveToResourcesAtRuntimeAndSkipDontSaveRules()
    {
        Start();
        var toResources = new RuleDatasetDefinition();
        // A definition with only the rule type and Save mode set is refused at runtime: it returns
        // false and logs exactly one error.
        toResources.Definitions[typeof(GameProperty)] = new RuleDefinition { RuleType = typeof(GameProperty), DataModelMode = DataModelMode.Save };
        Assert.False(GlobalProperties.Instance.SaveAllRules(toResources));
        Assert.Single(Errors);

        // The save succeeds yet writes no file whose name contains "Rules".
        Assert.True(FrameworkRules.Instance.SaveAllRules());
        Assert.Empty(Directory.GetFileSystemEntries(World.PersistentPath, "*Rules*", SearchOption.AllDirectories));
        // An unknown name gives null, but passing true makes Get return an object anyway.
        Assert.Null(GameRules<FrameworkRules>.Get<IGameEvent>("C_Nope"));
        Assert.NotNull(GameRules<FrameworkRules>.Get<IGameEvent>("C_Nope", true));
    }

    // ---------------------------------------------------------------- game events

    [Fact]
    public void FiredEventChangesPropertiesRunsGoalsFiresChildrenThenDelayedChildAndTellsObserversAndHandlers()
    {
        Start();
        // The invoker's message setting comes from JSON, and the notifier is passed to Fire as the
        // invoker.
        var invoker = Add<GoalCompletedNotifier>("Invoker", "{\"_dispatchMessage\":{\"DispatchTo\":1}}");
        var observer = Add<Receiver>("Observer");
        var handler = Add<EventFiredHandler>("Handler", "{\"_eventName\":\"C_Reward\"}");
        var commandRuns = new List<string>();
        LinkCommands(handler, Counter(handler.gameObject, commandRuns, "command"));
        var observed = new List<string>();
        // Three listener shapes on one event (no argument, the name, the event typed as
        // IAudioEvent) all run in the order they were added.
        GameEventService.AddListener("C_Observed", () => observed.Add("plain"));
        GameEventService.AddListener("C_Observed", name => observed.Add(name));
        GameEventService.AddListener<IAudioEvent>("C_Observed", e => observed.Add(e.Name));
        UnityStandIn.RunFrame();

        GameEventService.Fire("C_Observed", invoker);

        // One Fire changes the four properties and runs the C_Reward handler's command. The
        // observer gets the goal message, then C_Child, C_Reward and C_Observed itself, in that
        // order.
        Assert.Equal(new[] { "plain", "C_Observed", "C_Observed" }, observed);
        Assert.Equal("Lord", Prop<string>("C_Title"));
        Assert.Equal(15, Prop<int>("C_Score"));
        Assert.Equal(1f, Prop<float>("C_Ratio"));
        Assert.True(Prop<bool>("C_Flag"));
        Assert.Equal(new[] { "command" }, commandRuns);
        Assert.Equal(new[] { "goal:GoalCompletedNotifier", "event:C_Child", "event:C_Reward", "event:C_Observed" }, observer.Got);

        // The delayed child has not run after 0.45 seconds but has after 0.55; it adds 100 to
        // C_Score, taking 15 to 115, and fires C_Later.
        UnityStandIn.RunSeconds(0.45f);
        Assert.Equal(15, Prop<int>("C_Score"));
        UnityStandIn.RunSeconds(0.1f);
        Assert.Equal(115, Prop<int>("C_Score"));
        Assert.Contains("event:C_Later", observer.Got);
        Assert.Empty(UnityStandIn.Exceptions);
    }

    [Fact]
    public void OneShotAndRestrictionsRefuseAndAnUnknownNameIsRefused()
    {
        Start();
        // After its one firing, C_Once cannot fire again, so the second Fire leaves C_Score at 1.
        GameEventService.Fire("C_Once", null);
        Assert.False(GameEventService.CanFire("C_Once"));
        GameEventService.Fire("C_Once", null);
        Assert.Equal(1, Prop<int>("C_Score"));

        // C_Gated is blocked while C_Flag is false; once C_Flag is toggled true, the next Fire
        // adds 1.
        Assert.False(GameEventService.CanFire("C_Gated"));
        GameEventService.Fire("C_Gated", null);
        Assert.Equal(1, Prop<int>("C_Score"));
        GlobalProperties.Toggle("C_Flag");
        GameEventService.Fire("C_Gated", null);
        Assert.Equal(2, Prop<int>("C_Score"));

        Assert.False(GameEventService.Exists("C_Nope"));
        Assert.False(GameEventService.CanFire("C_Nope"));
        // An unknown name neither exists nor can fire, and firing it logs one error instead of
        // throwing.
        GameEventService.Fire("C_Nope", null);
        Assert.Single(Errors, e => e.Contains("No game event of name: 'C_Nope'"));
        Assert.Empty(UnityStandIn.Exceptions);
    }

    [Fact]
    public void ADelayedEventThatNeedsNoInvokerFiresAfterItsDelay()
    {
        Start();
        // C_Timed needs no invoker; its effect lands between 0.4 and 0.6 seconds and sets C_Score
        // to 10.
        GameEventService.Fire("C_Timed", null);
        UnityStandIn.RunSeconds(0.4f);
        Assert.Equal(0, Prop<int>("C_Score"));
        UnityStandIn.RunSeconds(0.2f);
        Assert.Equal(10, Prop<int>("C_Score"));
    }

    [Fact]
    public void FireAsapQueuesUntilTheEventCanFireAndTypeTriggersFireOneShotsWhenTheirConditionPasses()
    {
        Start();
        var fired = new List<string>();
        // FireASAP returns false when it cannot fire at once. Two requests made while blocked
        // still give a single firing on the frame after C_Flag allows it.
        Assert.False(GameEventService.FireASAP("C_Gated", null, fired.Add));
        Assert.False(GameEventService.FireASAP("C_Gated", null, fired.Add));
        UnityStandIn.RunFrames(5);
        Assert.Empty(fired);

        GlobalProperties.Toggle("C_Flag");
        UnityStandIn.RunFrame();
        Assert.Equal(new[] { "C_Gated" }, fired);
        Assert.Equal(1, Prop<int>("C_Score"));

        // The title stays "Sir" until C_Score is set to 3; within 0.6 seconds a trigger then sets
        // it to "Auto". After the title is reset, it stays "Sir", so the trigger does not fire
        // twice.
        UnityStandIn.RunSeconds(1f);
        Assert.Equal("Sir", Prop<string>("C_Title"));
        GlobalProperties.Set("C_Score", 3);
        UnityStandIn.RunSeconds(0.6f);
        Assert.Equal("Auto", Prop<string>("C_Title"));
        GlobalProperties.Set("C_Title", "Sir");
        UnityStandIn.RunSeconds(1f);
        Assert.Equal("Sir", Prop<string>("C_Title"));
        Assert.Empty(UnityStandIn.Exceptions);
    }

    // ---------------------------------------------------------------- property handlers

    [Fact]
    public void PropertyChangedHandlerRunsOnAChangeThatPassesItsConditionOrOnEveryChangeWithout()
    {
        Start();
        // The condition on C_Score comes from JSON and compares against 10; from the runs, 12 and
        // 20 pass and 5 does not.
        var handler = Add<PropertyChangedHandler>("Handler",
            "{\"_name\":\"C_Score\",\"_condition\":6,\"_is\":{\"Type\":0,\"IntVar\":10}}");
        var runs = new List<string>();
        LinkCommands(handler, Counter(handler.gameObject, runs, "command"));
        handler.PropertyChanged.AddListener(p => runs.Add("event:" + p.Value));
        // With no condition, this handler reports every C_Flag change.
        var any = Add<PropertyChangedHandler>("Any", "{\"_name\":\"C_Flag\"}");
        var flags = new List<string>();
        any.PropertyChanged.AddListener(p => flags.Add(p.Value.ToString()));
        UnityStandIn.RunFrame();

        GlobalProperties.Set("C_Score", 5);
        GlobalProperties.Set("C_Score", 12);
        // The repeated 12 is no change, and the C_Title change does not concern a C_Score handler,
        // so neither adds a run.
        GlobalProperties.Set("C_Score", 12);
        GlobalProperties.Set("C_Title", "Dame");
        GlobalProperties.Set("C_Score", 20);
        GlobalProperties.Toggle("C_Flag");
        GlobalProperties.Toggle("C_Flag");

        Assert.Equal(new[] { "command", "event:12", "command", "event:20" }, runs);
        Assert.Equal(new[] { "False", "True", "False" }, flags); // the first matches the state at the start
    }

    // ---------------------------------------------------------------- notifications

    static ModalPanel Panel()
    {
        // Built inactive so the JSON name and transition setting are set before Awake; Queue
        // targets the panel by the name C_Panel.
        var go = new GameObject("Panel");
        go.SetActive(false);
        go.AddComponent<CanvasGroup>();
        var panel = go.AddComponent<ModalPanel>();
        JsonUtility.FromJsonOverwrite("{\"_name\":\"C_Panel\",\"_transitionType\":2}", panel);
        go.SetActive(true);
        return panel;
    }

    [Fact]
    public void NotificationsQueuedOnOnePanelShowOneAfterTheOther()
    {
        Start();
        var panel = Panel();
        var seen = new List<string>();
        // The listener reads NextNotification when it fires, which gives the content "First" or
        // "Second".
        panel.AddNotificationAppearedListener(c => seen.Add("appeared:" + panel.NextNotification.ContentRuleName));
        panel.AddNotificationCompletedListener(c => seen.Add("completed:" + c.Name));
        UnityStandIn.RunFrame();

        Notification.Queue("C_Panel", "C_Toast", "First");
        // The executor runs as a coroutine on the tokens command name, config and content; it
        // queues "Second" and keeps IsActive true while waiting.
        Game.Instance.StartCoroutine(new WaitForNotificationExecutor("notify", 3).Execute(new[] { "notify", "C_Toast", "Second" }));
        // The repeated "First" goes in after "Second", yet only four callbacks happen in total, so
        // it never shows a second time.
        Notification.Queue("C_Panel", "C_Toast", "First");
        // Queue takes "C_Toast", but IsQueued and the completed name use "C_ToastNotification".
        Assert.True(Notification.IsQueued("C_Panel", "C_ToastNotification", "Second"));

        // First has appeared by 0.3 seconds. By 0.85, First has completed and Second has appeared,
        // and Second has completed by 1.4.
        UnityStandIn.RunSeconds(0.3f);
        Assert.Equal(new[] { "appeared:First" }, seen);
        Assert.True(panel.HasActivateNotification);
        Assert.True(WaitForNotificationExecutor.IsActive); // the dialogue waits while its notification is queued
        UnityStandIn.RunSeconds(0.55f);
        Assert.Equal(new[] { "appeared:First", "completed:C_ToastNotification", "appeared:Second" }, seen);
        UnityStandIn.RunSeconds(0.55f);
        Assert.Equal(4, seen.Count);
        Assert.False(panel.HasActivateNotification);
        Assert.False(Notification.IsQueued("C_Panel", "C_ToastNotification", "Second"));
        Assert.False(WaitForNotificationExecutor.IsActive);
        Assert.Empty(UnityStandIn.Exceptions);
    }

    [Fact]
    public void TryCancelEndsTheShowingNotificationAndAnUnknownPanelOrConfigIsDropped()
    {
        Start();
        var panel = Panel();
        var seen = new List<string>();
        panel.AddNotificationCompletedListener(c => seen.Add("completed"));
        UnityStandIn.RunFrame();
        // With nothing showing, TryCancel returns false and does not call its callback.
        Assert.False(panel.TryCancel(panel, t => seen.Add("cancelled")));

        Notification.Queue("C_Panel", "C_Toast", "First");
        // An unknown config or panel is not queued, and errors naming it are logged, checked at
        // the end.
        Notification.Queue("C_Panel", "C_Nothing", "Lost");
        Notification.Queue("NoPanel", "C_Toast", "Lost");
        UnityStandIn.RunSeconds(0.3f);
        // Cancelling the shown notification fires the completed listener and then the cancel
        // callback, and nothing shows after it.
        Assert.True(panel.TryCancel(panel, t => seen.Add("cancelled")));
        UnityStandIn.RunFrame();

        Assert.Equal(new[] { "completed", "cancelled" }, seen);
        Assert.False(panel.HasActivateNotification);
        UnityStandIn.RunSeconds(0.3f);
        Assert.Equal(2, seen.Count);
        Assert.Equal(3, Errors.Count(e => e.Contains("NoPanel") || e.Contains("C_NothingNotification")));
    }

    // ---------------------------------------------------------------- gameplay

    [Fact]
    public void GameplayRunsPausesResumesCancelsAndCompletes()
    {
        Start();
        var step = Add<GoalCompletedNotifier>("Step", "{\"_duration\":0.5}");
        var finished = new List<bool>();
        step.OnFinished += finished.Add;
        UnityStandIn.RunFrame();

        step.Run();
        Assert.Equal(GoalState.Running, step.State);
        // The step stays Paused for a full second. After resuming it is still Running at 0.3
        // seconds and done by 0.6, so paused time does not count toward its 0.5 duration.
        step.PauseCoroutine();
        step.Paused();
        UnityStandIn.RunSeconds(1f);
        Assert.Equal(GoalState.Paused, step.State);
        step.ResumeCoroutine();
        UnityStandIn.RunSeconds(0.3f);
        Assert.Equal(GoalState.Running, step.State);
        UnityStandIn.RunSeconds(0.3f);
        Assert.Equal(GoalState.Inactive, step.State);
        Assert.Equal(new[] { true }, finished);

        step.Run();
        // Cancel ends the run without calling OnFinished, so the list still holds one entry.
        step.Cancel();
        UnityStandIn.RunSeconds(1f);
        Assert.Equal(GoalState.Inactive, step.State);
        Assert.Equal(new[] { true }, finished);
    }

    [Fact]
    public void GameplayNotifierSendsItsMessageToTheTargetOfEachMode()
    {
        Start();
        var player = Add<Receiver>("Player");
        player.gameObject.AddComponent<Player>();
        var camera = Add<Receiver>("Camera");
        camera.gameObject.AddComponent<GameCamera>();
        var tagged = new GameObject("Tagged") { tag = "C_Guard" }.AddComponent<Receiver>();
        var target = Add<Receiver>("Target");
        var all = new[] { player, camera, tagged, target };
        UnityStandIn.RunFrame();

        // Each JSON dispatch setting is paired with the receivers it must reach; a DispatchTo of 0
        // reaches none.
        var sent = new Dictionary<string, string[]>
        {
            { "{\"DispatchTo\":1}", new[] { "Player", "Camera", "Tagged", "Target" } },
            { "{\"DispatchTo\":2,\"DispatchOnTag\":\"C_Guard\"}", new[] { "Tagged" } },
            { "{\"DispatchTo\":4}", new[] { "Target" } },
            { "{\"DispatchTo\":5}", new[] { "Player" } },
            { "{\"DispatchTo\":6}", new[] { "Camera" } },
            { "{\"DispatchTo\":0}", new string[0] },
        };
        foreach (var pair in sent)
        {
            Clear(all);
            var step = Add<GoalCompletedNotifier>("Step", "{\"_dispatchMessage\":" + pair.Key + "}");
            var modes = typeof(GameplayNotifier).GetField("_dispatchMessage", BindingFlags.Instance | BindingFlags.NonPublic);
            ((GameplayNotifier.DispatchModeParams)modes.GetValue(step)).DispatchOnObject = target.gameObject;
            UnityStandIn.RunFrame();
            step.Run();
            Assert.Equal(pair.Value.OrderBy(n => n), Names(all).OrderBy(n => n));
            Assert.All(all.Where(r => r.Got.Count > 0), r => Assert.Equal(new[] { "goal:GoalCompletedNotifier" }, r.Got));
        }
        Assert.Empty(Errors);
    }

    [Fact]
    public void GameplayNotifierWithoutItsTargetLogsAndSendsNothing()
    {
        Start();
        var receiver = Add<Receiver>("Receiver");
        UnityStandIn.RunFrame();
        // In each of these settings the notifier finds no target, so each Run logs one error and
        // the receiver gets nothing.
        foreach (string mode in new[] { "{\"DispatchTo\":2,\"DispatchOnTag\":\"Untagged\"}", "{\"DispatchTo\":3}", "{\"DispatchTo\":4}", "{\"DispatchTo\":7}" })
        {
            var step = Add<GoalCompletedNotifier>("Step", "{\"_dispatchMessage\":" + mode + "}");
            UnityStandIn.RunFrame();
            step.Run();
        }

        Assert.Empty(receiver.Got);
        Assert.Equal(4, Errors.Count);
    }
}
