/*
 * Checks the achievement managers and the input layer against a scripted engine world. Each test
 * resets the world with World.Start, builds only the components it needs on new GameObjects,
 * advances time with UnityStandIn, and reads results back from the save file, SteamUserStats,
 * Rewired or the scene. Private serialized fields are filled either with
 * JsonUtility.FromJsonOverwrite or with SetField. The owning object stays inactive until that
 * wiring is done, so its activation callbacks run with the fields already filled.
 * StartAchievements sets up the achievement tests, and StartInput and MakePromptButton set up the
 * input tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using _jalbeRen.ConsoleManagers;
using _jalbeRen.TACoreUtils.Achievements;
using _jalbeRen.TACoreUtils.ConsoleManagers;
using _jalbeRen.TACoreUtils.FileUtils;
using _jalbeRen.TACoreUtils.InputManager;
using _jalbeRen.TACoreUtils.UI;
using Rewired;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InputAndAchievementsTests
{
    /// <summary>
    /// The pad families are told apart by these joystick GUIDs. Tests pass them to
    /// ReInput.StandInAddJoystick and to the glyph maps, and the expected pad type follows
    /// whichever GUID was added.
    /// </summary>
    static readonly Guid XboxGuid = new Guid("d74a350e-fe8b-4e9e-bbcd-efff16d34115");
    static readonly Guid PsGuid = new Guid("c3ad3cad-c7cf-4ca8-8c2e-e3df8d9960bb");
    static readonly Guid SwitchGuid = new Guid("3eb01142-da0e-4a86-8ae8-a15c2b1f2a04");

    /// <summary>
    /// Searches the runtime type and then each base type in turn, because GetField with these flags
    /// does not return private fields declared on a base class. If no type in the chain declares
    /// the name, f stays null and SetValue throws a NullReferenceException, which fails the test.
    /// </summary>
    static void SetField(object target, string name, object value)
    {
        Type t = target.GetType();
        FieldInfo f = null;
        for (; f == null && t != null; t = t.BaseType) f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        f.SetValue(target, value);
    }

    /// <summary>
    /// Records the text of every message logged while it is alive and drops stack traces and log
    /// types. Tests hold it in a using declaration so the handler is removed when the test ends and
    /// does not collect later tests' logs.
    /// </summary>
    sealed class LogCapture : IDisposable
    {
        public readonly List<string> Lines = new List<string>();
        public LogCapture() { Application.logMessageReceived += OnLog; }
        void OnLog(string text, string stack, LogType type) { Lines.Add(text); }
        public void Dispose() { Application.logMessageReceived -= OnLog; }
    }

    /// <summary>The achievement scene: Steam (running or not), the managers with every stat's goal.</summary>
    static (TAStatsManagerBase stats, TAAchievementsManager achievements) StartAchievements(bool steamRunning, uint goal = 3, string persistentPath = null)
    {
        // A non-null persistentPath starts over an existing save folder, which acts as a restart.
        // SavedStatsAreReplayedToSteamAtTheNextStart relies on this to read back the stats it
        // wrote.
        World.Start(persistentPath);
        // This decides whether Steam reports itself as initialized. The not-running test flips it
        // to true later to make Steam come up mid-run.
        SteamManager.StandInSetInitialized(steamRunning);
        new GameObject("SteamManager").AddComponent<SteamManager>();
        // Defines one Steam achievement per Achievements enum name, so that Steam names such as
        // "Trust" match the enum names the managers use as keys.
        SteamUserStats.StandInDefineAchievements(Enum.GetNames(typeof(Achievements)));
        var achievements = new GameObject("Achievements").AddComponent<TAAchievementsManager>();
        var stats = new GameObject("Stats").AddComponent<TAStatsManagerBase>();
        // Every achievement gets the same goal. For example, goal 3 produces
        // {"Achievement":"Trust","GoalQuantity":3} for each enum name, and the entries are joined
        // with commas into the m_statsGoals array.
        string goals = string.Join(",", Enum.GetNames(typeof(Achievements)).Select(n => "{\"Achievement\":\"" + n + "\",\"GoalQuantity\":" + goal + "}"));
        JsonUtility.FromJsonOverwrite("{\"m_statsGoals\":[" + goals + "]}", stats);
        // OnInitialize runs only after the goals have been written in. The two frames then let the
        // managers finish their startup before the test acts on them.
        stats.OnInitialize();
        UnityStandIn.RunFrames(2);
        return (stats, achievements);
    }

    /// <summary>
    /// With goal 3, two updates of 2 would add up to 4. The test still expects 3 in both the save
    /// file and Steam, so a stat is expected to stop at its goal. Trust unlocks by reaching its
    /// goal and Hope is unlocked directly, so the listener records Trust first and Hope second.
    /// Each banner stays up about four seconds, and the queue shows Trust, then Hope, then hides.
    /// </summary>
    [Fact]
    public void StatReachingItsGoalIsSavedPushedToSteamAndUnlocksTheAchievementWithABanner()
    {
        var (stats, achievements) = StartAchievements(true);
        // The banner is kept inactive while its canvas and text are wired in, so it starts with
        // both references set.
        var displayObject = new GameObject("Banner");
        displayObject.SetActive(false);
        var display = displayObject.AddComponent<TAAchievementDisplay>();
        var canvas = displayObject.AddComponent<Canvas>();
        var text = displayObject.AddComponent<Text>();
        SetField(display, "displayCanvas", canvas);
        SetField(display, "displayText", text);
        displayObject.SetActive(true);
        var unlocked = new List<int>();
        // The Add method group records achievement ids in the order the manager announces them.
        achievements.onUnlockAchievement += unlocked.Add;

        stats.UpdateStat(Achievements.Trust, 2);
        stats.UpdateStat(Achievements.Trust, 2);
        achievements.UnlockAchievement((int)Achievements.Hope);
        UnityStandIn.RunFrame();

        Assert.Equal("3", TAFileUtils.Instance.GetString("Trust_STAT", null));
        Assert.True(SteamUserStats.GetStat("Trust_STAT", out int steamStat));
        Assert.Equal(3, steamStat);
        Assert.True(SteamUserStats.StandInIsStored("Trust"));
        Assert.Equal(new[] { (int)Achievements.Trust, (int)Achievements.Hope }, unlocked);
        Assert.True(canvas.enabled);
        Assert.Equal("Achievement ID: Trust unlocked", text.text);
        // At 4.1 seconds the first banner's time has just run out, and the queued Hope banner
        // replaces it. After four more seconds the queue is empty and the canvas is off.
        UnityStandIn.RunSeconds(4.1f);
        Assert.Equal("Achievement ID: Hope unlocked", text.text);
        UnityStandIn.RunSeconds(4f);
        Assert.False(canvas.enabled);
        Assert.Equal("", text.text);
        Assert.Empty(UnityStandIn.Exceptions);
    }

    /// <summary>
    /// With goal 5, an update to 4 is saved and pushed to Steam but leaves the achievement locked.
    /// SetStat to 5 then unlocks it once. The later SetStat to 1 is ignored, so the saved value
    /// stays "5".
    /// </summary>
    [Fact]
    public void StatBelowItsGoalIsKeptWithoutUnlockAndOnceAtItsGoalNoLaterValueChangesIt()
    {
        var (stats, achievements) = StartAchievements(true, goal: 5);
        var unlocked = new List<int>();
        achievements.onUnlockAchievement += unlocked.Add;

        stats.UpdateStat(Achievements.Hope, 4);
        Assert.Equal("4", TAFileUtils.Instance.GetString("Hope_STAT", null));
        SteamUserStats.GetStat("Hope_STAT", out int below);
        Assert.Equal(4, below);
        SteamUserStats.GetAchievement("Hope", out bool achievedBelow);
        Assert.False(achievedBelow);
        Assert.Empty(unlocked);

        stats.SetStat(Achievements.Hope, 5);
        stats.SetStat(Achievements.Hope, 1);
        Assert.Equal("5", TAFileUtils.Instance.GetString("Hope_STAT", null));
        SteamUserStats.GetAchievement("Hope", out bool achievedAtGoal);
        Assert.True(achievedAtGoal);
        Assert.Equal(new[] { (int)Achievements.Hope }, unlocked);
    }

    [Fact]
    public void AchievementUnlockedTwiceIsSetInSteamOnceButAnnouncedBothTimes()
    {
        var (_, achievements) = StartAchievements(true);
        var unlocked = new List<int>();
        achievements.onUnlockAchievement += unlocked.Add;

        // Clearing the achievement in Steam between the two unlocks shows that the second unlock
        // does not set it again, while the listener is still called both times.
        achievements.UnlockAchievement((int)Achievements.Fancy);
        SteamUserStats.ClearAchievement("Fancy");
        achievements.UnlockAchievement((int)Achievements.Fancy);

        SteamUserStats.GetAchievement("Fancy", out bool achieved);
        Assert.False(achieved);
        Assert.Equal(new[] { 36, 36 }, unlocked);
    }

    [Fact]
    public void SavedStatsAreReplayedToSteamAtTheNextStart()
    {
        // Solve reaches its goal of 3 and is saved, and the save is awaited before the restart.
        // After restarting over the same folder, the stats manager is expected to push the stored
        // 3 to Steam and unlock Solve again.
        var (stats, _) = StartAchievements(true);
        stats.UpdateStat(Achievements.Solve, 3);
        TAFileUtils.Instance.Save();
        Assert.True(World.RunWhileFilesWork(TAFileUtils.Instance.SaveController.AllSavesFinished));

        StartAchievements(true, persistentPath: World.PersistentPath);

        Assert.True(SteamUserStats.GetStat("Solve_STAT", out int solve));
        Assert.Equal(3, solve);
        SteamUserStats.GetAchievement("Solve", out bool achieved);
        Assert.True(achieved);
    }

    /// <summary>
    /// While Steam is down, five frames pass without any stats request. After Steam comes up,
    /// Assert.Single checks that stats are received exactly once within three frames, not once per
    /// frame.
    /// </summary>
    [Fact]
    public void WithSteamNotRunningStatsAreRequestedOnlyOnceSteamIsUp()
    {
        using var logs = new LogCapture();
        StartAchievements(false);
        UnityStandIn.RunFrames(5);
        Assert.DoesNotContain(logs.Lines, l => l.StartsWith("Received stats"));

        SteamManager.StandInSetInitialized(true);
        UnityStandIn.RunFrames(3);
        Assert.Single(logs.Lines, l => l.StartsWith("Received stats"));
    }

    [Fact]
    public void DummyAchievementBackendOnlyLogs()
    {
        // World.Reset leaves the scene without the Steam setup. Zero defined achievements
        // afterwards shows that the dummy backend only logs and never reaches Steam.
        World.Reset();
        using var logs = new LogCapture();
        var dummy = new TADummyAchievementManager();
        dummy.OnInitialize();
        dummy.UnlockAchievement(7);
        Assert.Equal(new[] { "Achievements Initialized", "Achievement 7 unlocked" }, logs.Lines);
        Assert.Equal(0u, SteamUserStats.GetNumAchievements());
    }

    /// <summary>
    /// The pads are registered before the input manager component exists. A pad added later is
    /// picked up on a following frame, as the no-controller test shows.
    /// </summary>
    static TAInputManager StartInput(params Guid[] pads)
    {
        World.Start();
        foreach (Guid pad in pads) ReInput.StandInAddJoystick(pad, "Pad");
        return new GameObject("TA Input Manager").AddComponent<TAInputManager>();
    }

    /// <summary>
    /// Button state is read from Rewired player 0. GetButtonDown is true only on the frame the
    /// press is first seen and false on the next one. Releasing the button makes GetButtonUp and
    /// GetAnyButtonUp true on that frame. An XboxGuid pad reports the XB controller type.
    /// </summary>
    [Fact]
    public void InputManagerAnswersButtonsAxesAndConnectionFromTheRewiredPlayer()
    {
        var input = StartInput(XboxGuid);
        Player player = ReInput.players.GetPlayer(0);
        player.StandInSetButton("Jump", true);
        player.StandInSetAxis("MoveX", -0.75f);
        UnityStandIn.RunFrame();

        Assert.True(input.GetButton("Jump"));
        Assert.True(input.GetButtonDown("Jump"));
        Assert.True(input.IsAnyButtonDown());
        Assert.Equal(-0.75f, input.GetAxis("MoveX"));
        Assert.Equal(-0.75f, input.GetAxisRaw(0, "MoveX"));
        Assert.True(input.IsControllerConnected(1));
        Assert.Equal(ButtonInfo.TYPES.XB, input.CheckControllerType());

        UnityStandIn.RunFrame();
        Assert.False(input.GetButtonDown("Jump"));
        player.StandInSetButton("Jump", false);
        UnityStandIn.RunFrame();
        Assert.True(input.GetButtonUp("Jump"));
        Assert.True(input.GetAnyButtonUp());
        Assert.False(input.GetButton("Jump"));
    }

    /// <summary>
    /// The sequence press, release, press over three frames counts as a double press, but the first
    /// press alone does not. The expected 0.5 seconds after 30 held frames implies a frame step of
    /// 1/60 second.
    /// </summary>
    [Fact]
    public void DoublePressAndHeldTimeFollowThePresses()
    {
        var input = StartInput(XboxGuid);
        Player player = ReInput.players.GetPlayer(0);
        player.StandInSetButton("Dash", true);
        UnityStandIn.RunFrame();
        Assert.False(input.GetDoublePress("Dash"));
        player.StandInSetButton("Dash", false);
        UnityStandIn.RunFrame();
        player.StandInSetButton("Dash", true);
        UnityStandIn.RunFrame();
        Assert.True(input.GetDoublePress("Dash"));

        UnityStandIn.RunFrames(30);
        Assert.Equal(0.5f, input.GetButtonTimedPress("Dash"), 3);
    }

    /// <summary>
    /// Builds one prompt object with a SpriteRenderer per type, in the order PC, XB, PS, NX. The
    /// prompts array shares that order, so prompts[2] is the PS prompt. An empty action means no
    /// action glyph is requested.
    /// </summary>
    static (TASpriteButtonController button, GameObject[] prompts) MakePromptButton(string action = "")
    {
        var types = new[] { ButtonInfo.TYPES.PC, ButtonInfo.TYPES.XB, ButtonInfo.TYPES.PS, ButtonInfo.TYPES.NX };
        var prompts = types.Select(t => { var g = new GameObject(t.ToString()); g.AddComponent<SpriteRenderer>(); return g; }).ToArray();
        var buttonObject = new GameObject("Prompt");
        buttonObject.SetActive(false);
        var button = buttonObject.AddComponent<TASpriteButtonController>();
        button.showGlyphHelpForAction = action;
        SetField(button, "m_buttonSpriteInfo", types.Select((t, i) => new ButtonInfo { m_type = t, m_spriteGO = prompts[i] }).ToArray());
        buttonObject.SetActive(true);
        return (button, prompts);
    }

    /// <summary>
    /// Joins the names of the active prompts with commas. For example, "PC" means only the PC
    /// prompt is showing.
    /// </summary>
    static string Shown(GameObject[] prompts) { return string.Join(",", prompts.Where(p => p.activeSelf).Select(p => p.name)); }

    /// <summary>
    /// With no pad connected, GetJoysticType still reports XBOX, yet the prompts show PC. After a
    /// Switch pad is added and one frame passes, both the type and the visible prompt follow it to
    /// NX.
    /// </summary>
    [Fact]
    public void WithNoControllerPromptsShowPCUntilAPadConnectsThenTheyFollowItsType()
    {
        var input = StartInput();
        var (_, prompts) = MakePromptButton();
        UnityStandIn.RunFrame();
        Assert.False(input.IsControllerConnected(1));
        Assert.Equal(TAInputManager.GAMEDPAD_TYPE.XBOX, input.GetJoysticType());
        Assert.Equal("PC", Shown(prompts));

        ReInput.StandInAddJoystick(SwitchGuid, "Switch Pro");
        UnityStandIn.RunFrame();
        Assert.Equal(TAInputManager.GAMEDPAD_TYPE.NX, input.GetJoysticType());
        Assert.Equal("NX", Shown(prompts));
    }

    [Fact]
    public void PromptShowsThePadTypeAndTheGlyphOfTheActionsElementForThatHardware()
    {
        var input = StartInput(PsGuid);
        // Jump is mapped to element id 6 on the joystick map. The glyph table must therefore have
        // an entry for element 6 under the connected pad's controller.
        var jump = ReInput.StandInDefineAction("Jump");
        ReInput.StandInDefineMap(ControllerType.Joystick, "Default", "Default", new ActionElementMap(jump.id, 6));
        var glyphs = new GameObject("Glyphs").AddComponent<TAControllerGlpyhs>();
        JsonUtility.FromJsonOverwrite("{\"controllers\":[{\"name\":\"Xbox\",\"glyphs\":[{\"elementIdentifierId\":6}]},{\"name\":\"DualShock\",\"glyphs\":[{\"elementIdentifierId\":5},{\"elementIdentifierId\":6}]}]}", glyphs);
        // controllers is non-public, so reflection reads it. Each entry then gets a
        // HardwareJoystickMap carrying its pad's GUID, which is what ties an entry to the
        // connected pad.
        var entries = (Array)typeof(TAControllerGlpyhs).GetField("controllers", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(glyphs);
        var sprites = new List<Sprite>();
        // Sprites are created in the order of the glyphs: the Xbox element 6 becomes sprites[0],
        // the DualShock element 5 becomes sprites[1], and the DualShock element 6 becomes
        // sprites[2].
        foreach (var (entry, guid) in new[] { (entries.GetValue(0), XboxGuid), (entries.GetValue(1), PsGuid) })
        {
            var map = ScriptableObject.CreateInstance<Rewired.Data.Mapping.HardwareJoystickMap>();
            map.Guid = guid;
            SetField(entry, "joystick", map);
            foreach (object glyph in (Array)entry.GetType().GetField("glyphs").GetValue(entry))
            {
                var sprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
                sprites.Add(sprite);
                SetField(glyph, "glyph", sprite);
            }
        }

        var (_, prompts) = MakePromptButton("Jump");
        UnityStandIn.RunFrame();

        // The PS pad's Jump glyph is element 6 in the DualShock entry, which is sprites[2], and it
        // is expected on prompts[2], the PS prompt.
        Assert.Equal(TAInputManager.GAMEDPAD_TYPE.PS, input.GetJoysticType());
        Assert.Equal("PS", Shown(prompts));
        Assert.Same(sprites[2], prompts[2].GetComponent<SpriteRenderer>().sprite);
    }

    /// <summary>
    /// The left motor curve rises linearly from 0 to 1 over 1/6 second (slope 6), and
    /// m_multiplierForce halves it. At 1/60 second per frame, frame 1 gives 0.1 × 0.5 = 0.05 and
    /// frame 4 gives 0.4 × 0.5 = 0.2. The right motor's curve has no keys and evaluates to 0.
    /// </summary>
    [Fact]
    public void VibrationSendsItsCurveToTheMotorsOverFramesThenTheSteadyLevel()
    {
        StartInput();
        Joystick pad = ReInput.StandInAddJoystick(XboxGuid, "Pad");
        var vibration = new GameObject("Vibration").AddComponent<TAinputVibration>();
        JsonUtility.FromJsonOverwrite("{\"m_multiplierForce\":0.5}", vibration);
        var rise = new AnimationCurve(new Keyframe(0f, 0f, 6f, 6f), new Keyframe(1f / 6f, 1f, 6f, 6f));
        SetField(vibration, "VibrationEffects", new[] { new TAinputVibration.VibrationEffect { vibrationType = TAinputVibration.VIBRATION_TYPE.Jump, leftMotor = rise, rightMotor = new AnimationCurve(), leftTrigger = new AnimationCurve(), rightTrigger = new AnimationCurve() } });

        vibration.SetVibration(TAinputVibration.VIBRATION_TYPE.Jump, 0);
        var left = new List<float>();
        for (int i = 0; i < 4; i++) { UnityStandIn.RunFrame(); left.Add(pad.StandInGetVibration(0)); }
        Assert.Equal(new[] { 0.05f, 0.1f, 0.15f, 0.2f }, left.Select(v => (float)Math.Round(v, 3)));
        Assert.Equal(0f, pad.StandInGetVibration(1));

        // Ten more frames reach 14/60 second, past the curve's end, so the motor is expected back
        // at 0. The constant level of 0.4 is then also halved to 0.2.
        UnityStandIn.RunFrames(10);
        Assert.Equal(0f, pad.StandInGetVibration(0));
        vibration.SetConstantVibration(0.4f, 0f, 0f, 0f, 0);
        UnityStandIn.RunFrame();
        Assert.Equal(0.2f, pad.StandInGetVibration(0), 3);
    }

    /// <summary>
    /// The holder stays inactive until m_inputPrefab is set, so its activation spawns from a filled
    /// field. Exactly one copy is expected, named as the prefab rather than with a clone suffix and
    /// placed at the origin even though the prefab sits at (1,2,3). The prefab's own transform is
    /// excluded from the search.
    /// </summary>
    [Fact]
    public void SteamManagerSpawnsItsInputPrefabsAtTheOriginUnderTheirOwnNames()
    {
        World.Start();
        var prefab = new GameObject("Rewired Input Manager");
        prefab.transform.position = new Vector3(1, 2, 3);
        var holder = new GameObject("Steam");
        holder.SetActive(false);
        SetField(holder.AddComponent<TASteamManager>(), "m_inputPrefab", prefab);
        holder.SetActive(true);

        var spawned = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == "Rewired Input Manager" && t != prefab.transform).ToList();
        Assert.Single(spawned);
        Assert.Equal(Vector3.zero, spawned[0].position);

        // GetSystemLanguage is expected to return the engine's system language with an empty
        // region string.
        var platform = new GameObject("Platform").AddComponent<PlatformManager>();
        Assert.Equal(Application.systemLanguage, platform.GetSystemLanguage(out string region));
        Assert.Equal("", region);
    }
}
