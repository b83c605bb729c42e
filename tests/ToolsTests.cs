/*
 * Checks the editor helpers and utility code against the scripted world. The
 * AssetPostProcessManager tests share one Instance across tests, so each attaches a listener
 * through Listen and clears OnPostProcessed in finally, keeping its handler out of the other
 * tests. The remaining tests each build their own objects and check the results they are expected
 * to produce.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PRIBEVAN;
using Unitycoding;
using UnityEngine;
using Xunit;

public class ToolsTests
{
    sealed class LogCapture : IDisposable
    {
        public readonly List<string> Lines = new List<string>();
        public LogCapture() { Application.logMessageReceived += OnLog; }
        void OnLog(string text, string stack, LogType type) { Lines.Add(text); }
        public void Dispose() { Application.logMessageReceived -= OnLog; }
    }

    /// <summary>A processor of the test's own, for JSON files under a Dialogues folder only, ahead of the plain JSON one.</summary>
    public class DialogueJsonProcessor : BaseFileTypePostProcessor
    {
        /// <summary>
        /// This list is static, so it keeps paths across tests, and the priority test clears it
        /// before use.
        /// </summary>
        public static readonly List<string> Seen = new List<string>();
        public override string Criteria { get { return "/Dialogues/"; } }
        public override string Extension { get { return ".json"; } }
        /// <summary>
        /// For paths under Dialogues, this priority is expected to win over the plain JSON
        /// processor. Returning true reports the file as handled.
        /// </summary>
        public override int Priority { get { return 1; } }
        public override bool OnAddOrUpdate(string path) { Seen.Add(path); return true; }
    }

    static List<string> Listen(AssetPostProcessManager manager)
    {
        var events = new List<string>();
        // Assigning with = replaces any earlier handler. Each event is recorded as the operation
        // followed by the file name and extension.
        manager.OnPostProcessed = (path, op) => events.Add(op + " " + path.Filename + "." + path.Extension);
        return events;
    }

    [Fact]
    public void PostProcessManagerRoutesEachFileTypeToItsProcessorAndRaisesOnPostProcessed()
    {
        World.Start();
        var manager = AssetPostProcessManager.Instance;
        var events = Listen(manager);
        try
        {
            foreach (string path in new[] { "Assets/Art/logo.png", "Assets/Scenes/Main.unity", "Assets/Text/notes.txt", "Assets/Data/Settings.asset",
                "Assets/Meshes/run.mgc", "Assets/Data/blob.bytes", "Assets/Data/table.csv", "Assets/Data/rules.json" })
                Assert.True(manager.OnAddOrUpdate(path), path);
            Assert.True(manager.OnDelete("Assets/Art/logo.png"));
            // A move is reported once, under the new file name, as "Moved table2.csv".
            Assert.True(manager.OnMove("Assets/Data/table.csv", "Assets/Old/table2.csv"));

            Assert.Equal(new[] { "AddedOrUpdated logo.png", "AddedOrUpdated Main.unity", "AddedOrUpdated notes.txt", "AddedOrUpdated Settings.asset",
                "AddedOrUpdated run.mgc", "AddedOrUpdated blob.bytes", "AddedOrUpdated table.csv", "AddedOrUpdated rules.json",
                "Deleted logo.png", "Moved table2.csv" }, events);
        }
        finally { manager.OnPostProcessed = null; }
    }

    [Fact]
    public void PostProcessManagerSkipsUnmatchedPathsIgnoredUpdatesAndUnheardResults()
    {
        var manager = AssetPostProcessManager.Instance;
        // With no listener attached, a path that is otherwise handled returns false.
        Assert.False(manager.OnAddOrUpdate("Assets/Art/logo.png"));
        var events = Listen(manager);
        try
        {
            Assert.False(manager.OnAddOrUpdate("Assets/Docs/readme.md"));
            Assert.False(manager.OnDelete("Assets/Docs/LICENSE"));
            // The ignore applies to one update only: the first add of icon.png returns false and
            // the next returns true and raises the event.
            manager.IgnoreNextFileUpdate("Assets/Art/icon.png");
            Assert.False(manager.OnAddOrUpdate("Assets/Art/icon.png"));
            Assert.True(manager.OnAddOrUpdate("Assets/Art/icon.png"));
            Assert.Equal(new[] { "AddedOrUpdated icon.png" }, events);
        }
        finally { manager.OnPostProcessed = null; }
    }

    [Fact]
    public void PostProcessManagerPicksTheHighestPriorityProcessorWhosePatternMatches()
    {
        var manager = AssetPostProcessManager.Instance;
        DialogueJsonProcessor.Seen.Clear();
        var events = Listen(manager);
        try
        {
            // Both JSON files are handled, but only the Dialogues path reaches
            // DialogueJsonProcessor. The other one goes to the plain JSON processor.
            Assert.True(manager.OnAddOrUpdate("Assets/Dialogues/intro.json"));
            Assert.True(manager.OnAddOrUpdate("Assets/Rules/intro.json"));
            Assert.Equal(new[] { "Assets/Dialogues/intro.json" }, DialogueJsonProcessor.Seen);
            Assert.Equal(2, events.Count);
        }
        finally { manager.OnPostProcessed = null; }
    }

    [Fact]
    public void BatchedEditorActionQueuesEachActionOnce()
    {
        World.Start();
        using var logs = new LogCapture();
        // The same MeshFrame instance is added twice, so exactly one "already queued" message is
        // expected, ending with the frame ID. The ID comes from the file name without its
        // extension.
        var batch = new BatchedEditorAction("MeshFrame", (action, rest) => { }, BatchedEditorAction.ProcessingType.Timesliced);
        var run = new MeshFramePostProcessor.MeshFrame("Assets/Meshes/Run/run01.mgc");
        batch.AddEditorAction(run);
        batch.AddEditorAction(new MeshFramePostProcessor.MeshFrame("Assets/Meshes/Jump/jump01.mgc"));
        batch.AddEditorAction(run);

        Assert.Equal("run01", run.ID);
        Assert.Single(logs.Lines, l => l.Contains("already queued"));
        Assert.EndsWith("already queued: run01", logs.Lines.Single(l => l.Contains("already queued")));
    }

    /// <summary>
    /// The holder sits at (10,0,0) with scale (1,2,3). The sphere centre (0,1,0) scaled on y
    /// becomes (10,2,0) in world space. Its radius of 0.5 times the largest scale, 3, gives a size
    /// of 1.5. The box is drawn at scale (1,2,3) under a matrix that maps its centre (1,0,0) to
    /// (11,0,0). Gizmos.matrix must be back to identity afterwards.
    /// </summary>
    [Fact]
    public void GizmoManagerDrawsCollidersAtTheirScaledSizeAndResetsTheMatrix()
    {
        World.Start();
        var holder = new GameObject("Trigger");
        holder.transform.position = new Vector3(10, 0, 0);
        holder.transform.localScale = new Vector3(1, 2, 3);
        var sphere = holder.AddComponent<SphereCollider>();
        sphere.radius = 0.5f;
        sphere.center = new Vector3(0, 1, 0);
        var box = holder.AddComponent<BoxCollider>();
        box.size = new Vector3(1, 1, 1);
        box.center = new Vector3(1, 0, 0);

        GizmoManager.DrawSphereColliderGizmo(sphere, Color.green);
        GizmoManager.DrawBoxColliderGizmo(box, Color.red);

        var drawn = Gizmos.StandInDrawn;
        Assert.Equal(new Vector3(10, 2, 0), drawn[0].center);
        Assert.Equal(1.5f, drawn[0].size.x);
        Assert.Equal(Color.green, drawn[0].color);
        Assert.Equal(new Vector3(1, 2, 3), drawn[1].size);
        Assert.Equal(new Vector3(11, 0, 0), drawn[1].matrix.MultiplyPoint(drawn[1].center));
        Assert.Equal(Matrix4x4.identity, Gizmos.matrix);
    }

    [Fact]
    public void TriggerIconsComeFromTheSettingsAssetWithTheDefaultAsFallback()
    {
        World.Start();
        Texture2D area = TriggerEditorUtility.GetIcon(TriggerSettings.TriggerTypes.Area, TriggerSettings.DefaultTrigger);
        Assert.Equal("DefaultAreaTrigger", area.name);
        // A second request returns the same texture instance, so the icon is cached after the
        // first load.
        Assert.Same(area, TriggerEditorUtility.GetIcon(TriggerSettings.TriggerTypes.Area, TriggerSettings.DefaultTrigger));
        Assert.Equal("DefaultTrigger", TriggerEditorUtility.GetIcon(null, TriggerSettings.DefaultTrigger).name);
        // A type name missing from the settings returns null. A null type and a missing texture
        // path both fall back to the default.
        Assert.Null(TriggerEditorUtility.GetIcon("Door", TriggerSettings.DefaultTrigger));
        Assert.Equal("DefaultTrigger", TriggerEditorUtility.GetTextureFromCacheOrLoad("Gizmos/Missing", TriggerSettings.DefaultTrigger).name);
    }

    [Fact]
    public void EditorUtilCombinesAndTestsStaticFlags()
    {
        var lightAndNav = EditorUtil.CreateMask(StaticFlag.Lightmap, StaticFlag.Navigation);
        Assert.Equal(StaticFlag.Lightmap | StaticFlag.Navigation, lightAndNav);
        // Any None argument is expected to make the whole mask None.
        Assert.Equal(StaticFlag.None, EditorUtil.CreateMask(StaticFlag.None, StaticFlag.Batching));
        // IsFlagged(a, b) checks whether a contains b's flags, so swapping the arguments changes
        // the result.
        Assert.True(EditorUtil.IsFlagged(lightAndNav, StaticFlag.Navigation));
        Assert.False(EditorUtil.IsFlagged(StaticFlag.Navigation, lightAndNav));
        Assert.True(EditorUtil.IsUnflagged(StaticFlag.Navigation, lightAndNav));
        Assert.False(EditorUtil.IsUnflagged(lightAndNav, StaticFlag.Navigation));
        Assert.Equal(StaticFlag.Lightmap, EditorUtil.ClearFlag(lightAndNav, StaticFlag.Navigation));
        Assert.Equal(lightAndNav | StaticFlag.Occluder, EditorUtil.SetFlag(lightAndNav, StaticFlag.Occluder));
        using var logs = new LogCapture();
        // Outside the editor, HasFlagsSet returns true and logs a warning saying so.
        Assert.True(EditorUtil.HasFlagsSet(new GameObject("Static"), StaticFlag.Batching));
        Assert.Contains(logs.Lines, l => l.Contains("outside of the unity editor"));
    }

    /// <summary>A handler of the test's own: CallbackHandler is a base whose subclasses call Execute.</summary>
    public class Door : CallbackHandler
    {
        /// <summary>
        /// Callbacks names the events the handler offers, and Raise exposes the protected Execute
        /// to the test.
        /// </summary>
        public override string[] Callbacks { get { return new[] { "OnOpen", "OnClose" }; } }
        public void Raise(string eventID, CallbackEventData data) { Execute(eventID, data); }
    }

    [Fact]
    public void CallbackListenersRunForTheirEventWithTheDataUntilRemoved()
    {
        World.Start();
        var door = new GameObject("Door").AddComponent<Door>();
        var heard = new List<string>();
        var data = new CallbackEventData();
        UnityEngine.Events.UnityAction<CallbackEventData> first = d => heard.Add("first" + (d == data));
        // Raising before any listener is registered does nothing. Afterwards the first listener
        // receives the same data object. Once it is removed, only the second listener runs. The
        // OnClose listener never runs because OnClose is never raised.
        door.Raise("OnOpen", data);
        door.RegisterListener("OnOpen", first);
        door.RegisterListener("OnOpen", d => heard.Add("second"));
        door.RegisterListener("OnClose", d => heard.Add("close"));

        door.Raise("OnOpen", data);
        door.RemoveListener("OnOpen", first);
        door.Raise("OnOpen", data);

        Assert.Equal(new[] { "firstTrue", "second", "second" }, heard);
    }

    [Fact]
    public void PacketWriterFramesAMessageThatTheReadersReadBack()
    {
        World.Start();
        var writer = new PacketWriter();
        var stream = new MemoryStream();
        writer.BeginMessage(RemoteMessage.Hello);
        writer.Write(new byte[300]);
        writer.EndMessage(stream);
        writer.BeginMessage(RemoteMessage.WebCamStream);
        writer.Write("Remote Front");
        writer.Write(640u);
        writer.Write(-90);
        writer.Write(true);
        writer.EndMessage(stream);

        stream.Position = 0;
        var reader = new BinaryReader(stream);
        // Each frame is one message id byte, then a four-byte length, then the payload, which the
        // test reads back as five bytes followed by the 300 payload bytes.
        Assert.Equal(new byte[] { 1, 0x2C, 0x01, 0, 0 }, reader.ReadBytes(5));
        reader.ReadBytes(300);
        Assert.Equal((byte)RemoteMessage.WebCamStream, reader.ReadByte());
        // The length counts payload bytes only: a 4-byte string prefix, the 12 bytes of "Remote
        // Front", a 4-byte uint, a 4-byte int and a 1-byte bool, 25 in all.
        Assert.Equal(4u + 12 + 4 + 4 + 1, reader.ReadUInt32());
        Assert.Equal("Remote Front", reader.ReadCustomString());
        Assert.Equal(640u, reader.ReadUInt32());
        Assert.Equal(-90, reader.ReadInt32());
        Assert.True(reader.ReadBoolean());
        Assert.Equal(stream.Length, stream.Position);
    }

    [Fact]
    public void NonAsciiStringInAFrameReadsBackWhole()
    {
        var writer = new PacketWriter();
        var stream = new MemoryStream();
        writer.BeginMessage(RemoteMessage.WebCamDeviceList);
        writer.Write("Cámara frontal 前");
        writer.Write(7);
        writer.EndMessage(stream);

        // Position 1 skips the id byte. The length counts the string's UTF-8 bytes, not its
        // characters, so the non-ASCII text is read back whole.
        stream.Position = 1;
        var reader = new BinaryReader(stream);
        Assert.Equal(4u + (uint)Encoding.UTF8.GetByteCount("Cámara frontal 前") + 4, reader.ReadUInt32());
        Assert.Equal("Cámara frontal 前", reader.ReadCustomString());
        Assert.Equal(7, reader.ReadInt32());
    }

    public class RemoteTarget : MonoBehaviour
    {
        public readonly List<string> Calls = new List<string>();
        /// <summary>
        /// Rename is private but carries the attribute, so it can be called remotely. Hidden is
        /// public but lacks the attribute, so it cannot.
        /// </summary>
        [RemoteCall] string Rename(string name, int times) { Calls.Add(name + times); return name.ToUpper(); }
        [RemoteCall] void Poke(Component by) { Calls.Add("poked by " + by.name); }
        public void Hidden(string name, int times) { Calls.Add("hidden"); }
    }

    [Fact]
    public void RemoteCallInvokesOnlyAttributedMethodsWhoseArgumentsFit()
    {
        World.Start();
        var target = new GameObject("Remote").AddComponent<RemoteTarget>();

        // Only an exact match of argument count and types invokes the method, and a failed match
        // returns null. A Transform fits Poke's Component parameter. A null GameObject also
        // returns null.
        Assert.Equal("DOOR", RemoteCallAttribute.CallMethod(target.gameObject, "Rename", new object[] { "door", 2 }));
        Assert.Null(RemoteCallAttribute.CallMethod(target.gameObject, "Rename", new object[] { 2, "door" }));
        Assert.Null(RemoteCallAttribute.CallMethod(target.gameObject, "Rename", new object[] { "door" }));
        Assert.Null(RemoteCallAttribute.CallMethod(target.gameObject, "Hidden", new object[] { "door", 2 }));
        RemoteCallAttribute.CallMethod(target.gameObject, "Poke", new object[] { target.transform });
        Assert.Null(RemoteCallAttribute.CallMethod(null, "Rename", new object[] { "door", 2 }));

        Assert.Equal(new[] { "door2", "poked by Remote" }, target.Calls);
    }

    [Fact]
    public void WebCamStreamerStartsAndStopsStreamsOnTheDevicesCameras()
    {
        World.Start();
        WebCamTexture.StandInSetDevices("Front", "Back");
        var streamer = new WebCamStreamer();
        // The device objects reflect streaming state live, so this array shows every later start
        // and stop.
        RemoteWebCamDevice[] cameras = streamer.Devices;
        Assert.Equal(new[] { "Front", "Back" }, cameras.Select(d => d.name));

        Assert.True(streamer.StartStream("Back", 320, 240, 30));
        // An unknown device name cannot start a stream. OnDisconnect stops every stream that is
        // still running.
        Assert.False(streamer.StartStream("Side", 320, 240, 30));
        Assert.Equal(new[] { false, true }, cameras.Select(d => d.IsStreaming));
        streamer.StartStream("Front", 640, 480, 15);
        streamer.StopStream("Back");
        Assert.Equal(new[] { true, false }, cameras.Select(d => d.IsStreaming));
        streamer.OnDisconnect();
        Assert.Equal(new[] { false, false }, cameras.Select(d => d.IsStreaming));
    }

    [Fact]
    public void TweenDemosMoveTheirTransformsOverFrames()
    {
        World.Start();
        new GameObject("Broken").AddComponent<Basics>(); // its cubes left empty: safe mode kills its tweens
        var basics = new GameObject("Basics");
        basics.SetActive(false);
        var demo = basics.AddComponent<Basics>();
        demo.cubeA = new GameObject("CubeA").transform;
        demo.cubeB = new GameObject("CubeB").transform;
        demo.cubeB.position = new Vector3(0, 0, 5);
        basics.SetActive(true);
        var sequences = new GameObject("Sequences").AddComponent<Sequences>();
        sequences.target = new GameObject("Target").transform;

        // One frame starts the tweens, and 60 frames at 1/60 second make about one second.
        // AssertNear allows a distance of 0.02.
        UnityStandIn.RunFrames(1 + 60);
        AssertNear(new Vector3(-2, 2, 0), demo.cubeA.position);
        AssertNear(new Vector3(-2, 2, 5), demo.cubeB.position);
        AssertNear(new Vector3(3, 2, 0), sequences.target.position);
        Assert.Equal(135f, sequences.target.eulerAngles.y, 1);

        UnityStandIn.RunFrames(60);
        AssertNear(Vector3.zero, demo.cubeA.position);
        AssertNear(new Vector3(4, 2, 0), sequences.target.position);
        Assert.Equal(0.2f, sequences.target.localScale.y, 2);

        // Six more seconds plus ten frames of slack let the sequence finish back at the origin
        // with a scale of 1.
        UnityStandIn.RunFrames(6 * 60 + 10);
        AssertNear(Vector3.zero, sequences.target.position);
        Assert.Equal(1f, sequences.target.localScale.y, 2);
        Assert.Empty(UnityStandIn.Exceptions);
    }

    static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 0.02f, "expected " + expected + " got " + actual);
    }

    [Fact]
    public void SimpleJsonParseReturnsTheNodeTree()
    {
        var node = SimpleJSON.JSON.Parse("{\"name\":\"Fox\",\"lives\":3,\"tags\":[\"red\",{\"deep\":true}]}");
        Assert.Equal("Fox", node["name"].Value);
        Assert.Equal(3, node["lives"].AsInt);
        Assert.Equal(2, node["tags"].Count);
        Assert.True(node["tags"][1]["deep"].AsBool);
        // The indexer returns null for a key the object does not contain.
        Assert.Null(node["missing"]);
    }
}
