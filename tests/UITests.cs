/*
 * Tests the game's UI components in a freshly reset world: each test calls World.Start, builds
 * GameObjects by hand, writes their private serialized fields through Link or JsonUtility, then
 * advances time with UnityStandIn and checks visible state and recorded callbacks. The helpers
 * Panel, ErrorPrefab and ResolutionPanel build objects while inactive and activate them only after
 * wiring, so the components' startup code finds every field set. ModalService, Screen,
 * DebugFunctions and the save controller are shared statics that World.Start resets, which is why
 * the assembly turns off parallel test runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PRIBEVAN;
using UnityEngine;
using UnityEngine.UI;
using Lantaro.MyChild;
using TMPro;
using _jalbeRen.TACoreUtils.FileUtils;
using Xunit;

public class UITests
{
    /// <summary>
    /// Builds a panel whose four callbacks append "enabling", "enabled", "disabling" or "disabled"
    /// to calls. Activation plus one frame must add nothing to calls, since the theory below
    /// asserts the list is still empty after a delayed disable.
    /// </summary>
    static NamedPanel Panel(string name, UIBehaviourType type, float speed, List<string> calls)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.AddComponent<CanvasGroup>();
        var panel = go.AddComponent<NamedPanel>();
        // For name "P_Hide", type Hide and speed 2 this writes
        // {"_name":"P_Hide","_transitionType":"Hide","_transitionSpeed":2,...}; the callback
        // entries are given as empty objects, and the listeners are attached only after this
        // overwrite.
        JsonUtility.FromJsonOverwrite("{\"_name\":\"" + name + "\",\"_transitionType\":\"" + type + "\",\"_transitionSpeed\":" + speed +
            ",\"OnEnablingCallback\":{},\"OnEnabledCallback\":{},\"OnDisablingCallback\":{},\"OnDisabledCallback\":{}}", panel);
        panel.OnEnablingCallback.AddListener(() => calls.Add("enabling"));
        panel.OnEnabledCallback.AddListener(() => calls.Add("enabled"));
        panel.OnDisablingCallback.AddListener(() => calls.Add("disabling"));
        panel.OnDisabledCallback.AddListener(() => calls.Add("disabled"));
        go.SetActive(true);
        UnityStandIn.RunFrame();
        return panel;
    }

    /// <summary>
    /// activeWhenOff says whether the GameObject stays active once disabled and blocksOff whether
    /// the CanvasGroup still blocks raycasts; Immediate is the only row that keeps blocking, while
    /// Hide and FadeInstantBlock keep the object active.
    /// </summary>
    [Theory]
    [InlineData(UIBehaviourType.Immediate, 0f, false, true)]
    [InlineData(UIBehaviourType.FadeOverTime, 2f, false, false)]
    [InlineData(UIBehaviourType.FadeOverTime, 0f, false, false)]
    [InlineData(UIBehaviourType.Hide, 2f, true, false)]
    [InlineData(UIBehaviourType.Hide, 0f, true, false)]
    [InlineData(UIBehaviourType.FadeInstantBlock, 2f, true, false)]
    [InlineData(UIBehaviourType.FadeInstantBlock, 0f, true, false)]
    public void PanelTransitionsEnableAndDisable(UIBehaviourType type, float speed, bool activeWhenOff, bool blocksOff)
    {
        World.Start();
        var calls = new List<string>();
        var panel = Panel("P_" + type, type, speed, calls);
        // The panel registers itself under its _name, so Game.Find returns this same instance.
        Assert.Same(panel, Game.Find<AbstractNamedPanel>("P_" + type));
        var group = panel.GetComponent<CanvasGroup>();

        // A 0.5 s delay: at 0.4 s nothing has fired, and after a further 0.15 s (0.55 s in all)
        // "disabling" has been raised.
        panel.SetEnabled(false, 0.5f);
        UnityStandIn.RunSeconds(0.4f);
        Assert.Empty(calls);
        UnityStandIn.RunSeconds(0.15f);
        Assert.Equal("disabling", calls[0]);
        // Every row with a positive speed, Hide and FadeInstantBlock included, must be part-way
        // through its fade five frames later, with "disabled" not yet raised.
        if (speed > 0f)
        {
            UnityStandIn.RunFrames(5);
            Assert.InRange(group.alpha, 0.01f, 0.99f);
            Assert.Single(calls);
        }
        // Sixty frames are enough for any speed used here to finish the transition.
        UnityStandIn.RunFrames(60);
        Assert.Equal(new[] { "disabling", "disabled" }, calls);
        Assert.Equal(activeWhenOff, panel.gameObject.activeSelf);
        Assert.Equal(0f, group.alpha);
        Assert.False(group.interactable);
        Assert.Equal(blocksOff, group.blocksRaycasts);

        calls.Clear();
        // From the disabled state the toggle enables with no delay.
        panel.ToggleEnabled();
        UnityStandIn.RunFrames(60);
        Assert.Equal(new[] { "enabling", "enabled" }, calls);
        Assert.True(panel.gameObject.activeSelf);
        Assert.Equal(1f, group.alpha);
        Assert.True(group.interactable);
        Assert.True(group.blocksRaycasts);

        panel.DisableInstant(); // nothing left enabling to cancel it back
        UnityStandIn.RunFrame();
        Assert.Equal(0f, group.alpha);
        Assert.False(group.interactable);
        // UnityStandIn.Exceptions collects what was thrown during the frames run; it must stay
        // empty.
        Assert.Empty(UnityStandIn.Exceptions);
    }

    [Fact]
    public void SecondEnableWhileEnablingAndDelayedRequestOvertakenByImmediateOne()
    {
        World.Start();
        var calls = new List<string>();
        var fading = Panel("G_Fade", UIBehaviourType.FadeOverTime, 1f, calls);
        // Starts from the disabled state and clears calls, so only the enable pair is counted.
        fading.DisableInstant();
        calls.Clear();
        fading.Enable();
        UnityStandIn.RunFrames(10);
        float alpha = fading.CanvasGroup.alpha;
        // A second Enable during the fade continues from the current alpha instead of restarting
        // at zero, and raises no second "enabling".
        fading.Enable();
        UnityStandIn.RunFrames(1);
        Assert.True(fading.CanvasGroup.alpha > alpha);
        UnityStandIn.RunFrames(60);
        Assert.Equal(new[] { "enabling", "enabled" }, calls);

        calls.Clear();
        var hidden = Panel("G_Hide", UIBehaviourType.Hide, 0f, calls);
        hidden.SetEnabled(false, 0.5f);
        // The immediate request raises both callbacks at once with speed 0, and the pending
        // delayed one never fires: a second later there are still only two calls.
        hidden.SetEnabled(false);
        Assert.Equal(new[] { "disabling", "disabled" }, calls);
        UnityStandIn.RunSeconds(1f);
        Assert.Equal(2, calls.Count);
        hidden.SetEnabled(true, 0.5f);
        UnityStandIn.RunSeconds(1f);
        Assert.Equal(new[] { "disabling", "disabled", "enabling", "enabled" }, calls);

        // Log messages are captured only while Back is activated, where NavigationButton checks
        // its linked Button for a click listener; the listener is added first.
        var logs = new List<string>();
        Application.LogCallback record = (message, trace, type) => logs.Add(message);
        Application.logMessageReceived += record;
        var back = new GameObject("Back");
        back.SetActive(false);
        back.AddComponent<Button>().onClick.AddListener(() => calls.Add("clicked"));
        var button = back.AddComponent<NavigationButton>();
        Link(button, "_button", button.GetComponent<Button>());
        back.SetActive(true);
        Application.logMessageReceived -= record;
        Assert.DoesNotContain(logs, m => m.Contains("Button does not have an onclick action assigned"));
        // SetInteractable forwards the flag to the linked Button.
        button.SetInteractable(false);
        Assert.False(button.GetComponent<Button>().interactable);
    }

    /// <summary>
    /// Writes a private instance field by reflection. GetField on the runtime type does not return
    /// private fields declared on a base class, which is why the overlay test looks them up on
    /// BaseType; a wrong name gives a null FieldInfo and a NullReferenceException.
    /// </summary>
    static void Link(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// The tests find the code text and the Ok button through GetComponentInChildren, so Code is
    /// the only text and Ok the only Button in this hierarchy.
    /// </summary>
    static GameObject ErrorPrefab(string name)
    {
        var root = new GameObject(name);
        var display = root.AddComponent<ModalErrorDisplay>();
        var header = new GameObject("Header");
        header.transform.SetParent(root.transform);
        var text = new GameObject("Code").AddComponent<TextMeshProUGUI>();
        text.transform.SetParent(root.transform);
        new GameObject("Ok").AddComponent<Button>().transform.SetParent(root.transform);
        Link(display, "_errorCodeHeaderGameobject", header);
        Link(display, "_errorCodeText", text);
        return root;
    }

    [Fact]
    public void ModalScreensShowUnderTheSpawnCanvasAndHide()
    {
        World.Start();
        var modals = ModalService.Instance;
        var canvas = new GameObject("ModalCanvas").transform;
        var error = ErrorPrefab("Error");
        var noInternet = ErrorPrefab("NoInternet");
        var downloading = new GameObject("Downloading");
        var download = downloading.AddComponent<DownloadDisplay>();
        download.slider = new GameObject("Slider").AddComponent<Slider>();
        download.slider.transform.SetParent(downloading.transform);
        download.numSliders = new GameObject("Count").AddComponent<TextMeshProUGUI>();
        download.numSliders.transform.SetParent(downloading.transform);
        Link(modals, "_spawnCanvas", canvas);
        Link(modals, "_genericErrorPrefab", error);
        Link(modals, "_noGenericInternetPrefab", noInternet);
        Link(modals, "downloadingPrefab", downloading);

        int clicked = 0;
        modals.ShowGenericErrorScreen("E42", () => clicked++);
        // Shown screens are instantiated as children of the linked _spawnCanvas.
        var shown = canvas.GetChild(0);
        Assert.Equal("E42", shown.GetComponentInChildren<TextMeshProUGUI>().text);
        // OnSubmit fires the Button's onClick as a keyboard submit would; the frame run afterwards
        // lets the closed screen's destruction finish before childCount is checked.
        shown.GetComponentInChildren<Button>().OnSubmit(null);
        UnityStandIn.RunFrame();
        Assert.Equal(1, clicked);
        Assert.Equal(0, canvas.childCount);
        modals.ShowGenericErrorScreen("E1", () => modals.ShowGenericErrorScreen("E2")); // a retry that fails again
        canvas.GetChild(0).GetComponentInChildren<Button>().OnSubmit(null);
        UnityStandIn.RunFrame();
        // After the retry, the only child left is the new E2 screen.
        Assert.Equal("E2", canvas.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text);
        modals.HideGenericError();
        UnityStandIn.RunFrame();

        // The exception text is replaced by a readable message before display.
        modals.ShowNoGenericInternetScreen("java.net.UnknownHostException: host");
        Assert.True(modals.IsShowingAnyScreen());
        Assert.Equal("Cannot resolve destination host.", canvas.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text);
        modals.ClearErrorMessage();
        modals.ShowNoGenericInternetScreen();
        UnityStandIn.RunFrame();
        // Showing again without a message still leaves one screen under the canvas, with its
        // header hidden.
        Assert.Equal(1, canvas.childCount);
        Assert.False(canvas.GetChild(0).Find("Header").gameObject.activeSelf);
        modals.HideNoInternetScreen();

        modals.ShowDownloadingScreen();
        AssetBundleService.Instance.DownloadFilesMax = 3;
        AssetBundleService.Instance.DownloadFilesCurrent = 2;
        AssetBundleService.Instance.CurrentDownloadProgress = 0.4f;
        // These reads follow the three property sets with no frame run in between.
        Assert.Equal("2/3", modals.ActiveDownloadDisplay.numSliders.text);
        Assert.Equal(0.4f, modals.ActiveDownloadDisplay.slider.value);
        Assert.Same(canvas, modals.ActiveDownloadDisplay.transform.parent);
        modals.HideDownloadingScreen();
        UnityStandIn.RunFrame();
        Assert.False(modals.IsShowingAnyScreen());
        Assert.Equal(0, canvas.childCount);
        Assert.Empty(UnityStandIn.Exceptions);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void UpdateScreenShowsItsPrefabAndCallsBackOnceOnHide(bool mandatory)
    {
        World.Start();
        var modals = ModalService.Instance;
        var canvas = new GameObject("ModalCanvas").transform;
        Link(modals, "_spawnCanvas", canvas);
        Link(modals, "_mandatoryUpdateAvailablePrefab", new GameObject("Mandatory"));
        Link(modals, "_updateAvailablePrefab", new GameObject("Optional"));
        int closed = 0;
        modals.ShowUpdateScreen(mandatory, () => closed++);
        // Unity names an instantiated copy after its prefab with "(Clone)" appended.
        Assert.Equal((mandatory ? "Mandatory" : "Optional") + "(Clone)", canvas.GetChild(0).name);
        modals.HideUpdateScreen();
        // The second hide must not call the callback again: closed stays at 1.
        modals.HideUpdateScreen();
        UnityStandIn.RunFrame();
        Assert.Equal(1, closed);
        Assert.Equal(0, canvas.childCount);
    }

    [Fact]
    public void OverlayRaisesAndRestoresSortingOrderAndAlignFollowsCanvasScale()
    {
        World.Start();
        var go = new GameObject("MainMenu");
        go.SetActive(false);
        var canvas = go.AddComponent<Canvas>();
        canvas.sortingOrder = 1;
        var overlay = go.AddComponent<OverlayMainMenuCanvas>();
        Link(overlay, "_targetCanvas", canvas);
        JsonUtility.FromJsonOverwrite("{\"_overlaySortOrder\":9}", overlay);
        go.SetActive(true);
        var events = new List<string>();
        foreach (var name in new[] { "OnShowEvent", "OnHideEvent" })
            ((UnityEngine.Events.UnityEvent)typeof(OverlayMainMenuCanvas).BaseType.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(overlay)).AddListener(() => events.Add(name));

        // Going back to the menu raises the canvas to _overlaySortOrder (9); hiding puts back the
        // earlier value of 1.
        Game.Instance.GoBackToMenu();
        Assert.Equal(9, canvas.sortingOrder);
        OverlayMainMenuCanvas.Instance.HideOverlay();
        Assert.Equal(1, canvas.sortingOrder);
        Assert.Equal(new[] { "OnShowEvent", "OnHideEvent" }, events);

        var align = new GameObject("Align");
        align.SetActive(false);
        Link(align.AddComponent<AlignToCanvas>(), "_canvas", go.transform);
        align.SetActive(true);
        go.transform.localScale = new Vector3(2f, 2f, 2f);
        // AlignToCanvas copies the canvas scale on its first frame and afterwards only when the
        // screen resolution changes, so the 0.5 scale is picked up only after SetResolution.
        UnityStandIn.RunFrame();
        Assert.Equal(new Vector3(2f, 2f, 2f), align.transform.localScale);
        go.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        UnityStandIn.RunFrames(2);
        Assert.Equal(new Vector3(2f, 2f, 2f), align.transform.localScale);
        Screen.SetResolution(1280, 720, true);
        UnityStandIn.RunFrame();
        Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), align.transform.localScale);
    }

    /// <summary>
    /// Offers six display modes, adds an EventSystem so button selection works, links nine
    /// GameObjects and both texts, then activates the manager; on start it picks 1920 x 1080 @
    /// 144Hz in exclusive full screen.
    /// </summary>
    static TAPCResolutionManager ResolutionPanel()
    {
        Screen.SetStandInResolutions(Mode(1280, 720, 60), Mode(1280, 720, 144), Mode(1280, 1024, 60), Mode(1600, 900, 60), Mode(1920, 1080, 60), Mode(1920, 1080, 144));
        new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
        var go = new GameObject("Resolution");
        go.SetActive(false);
        var manager = go.AddComponent<TAPCResolutionManager>();
        foreach (var name in new[] { "m_canvas", "m_upResolution", "m_Resolution", "m_downResolution", "m_upRefresh", "m_Refresh", "m_downRefresh", "m_WindowedText", "m_FullScreenText" })
            Link(manager, name, new GameObject(name));
        Link(manager, "m_ResolutionText", new GameObject("ResolutionText").AddComponent<TextMeshProUGUI>());
        Link(manager, "m_RefreshText", new GameObject("RefreshText").AddComponent<TextMeshProUGUI>());
        go.SetActive(true);
        UnityStandIn.RunFrame();
        return manager;
    }

    static Resolution Mode(int w, int h, int hz) { return new Resolution { width = w, height = h, refreshRate = hz }; }

    /// <summary>
    /// Reads one of the manager's private GameObject fields.
    /// </summary>
    static GameObject Field(TAPCResolutionManager manager, string name)
    {
        return (GameObject)typeof(TAPCResolutionManager).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager);
    }

    [Fact]
    public void ResolutionStepsAppliesSavesAndIsAppliedAgainOnTheNextStart()
    {
        World.Start();
        var manager = ResolutionPanel();
        Assert.Equal("1920 x 1080 @ 144Hz", Screen.currentResolution.ToString());
        Assert.Equal(FullScreenMode.ExclusiveFullScreen, Screen.fullScreenMode);

        manager.OpenPanel();
        // Selecting the down-resolution button steps one size down, 1920 x 1080 to 1600 x 900, and
        // selection returns to m_Resolution within half a second.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(Field(manager, "m_downResolution"));
        UnityStandIn.RunSeconds(0.5f);
        Assert.Same(Field(manager, "m_Resolution"), UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);
        Assert.Equal("1600/900", ((TextMeshProUGUI)typeof(TAPCResolutionManager).GetField("m_ResolutionText", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager)).text);
        // One more step down ends on 1280 x 720, and one step up in refresh picks its 144 Hz mode.
        manager.DownResolutionText();
        manager.UpRefreshText();
        manager.AplyResolution();
        manager.ClosePanel();
        Assert.Equal("1280 x 720 @ 144Hz", Screen.currentResolution.ToString());
        // The save must finish before restarting with the same persistent folder, or the restart
        // would load the old choice.
        Assert.True(World.RunWhileFilesWork(TAFileUtils.Instance.SaveController.AllSavesFinished));

        // A restart over the same folder: building the panel again applies the saved mode.
        World.Start(World.PersistentPath);
        ResolutionPanel();
        Assert.Equal("1280 x 720 @ 144Hz", Screen.currentResolution.ToString());
        Assert.Equal(FullScreenMode.ExclusiveFullScreen, Screen.fullScreenMode);
    }

    [Fact]
    public void WindowedResolutionIsAppliedSavedAndRestoredWindowed()
    {
        World.Start();
        var manager = ResolutionPanel();
        manager.DownResolutionText();
        // SetWindowed applies the chosen size (1600 x 900 after one step down) as a window and
        // swaps which label is shown.
        manager.SetWindowed();
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
        Assert.Equal(1600, Screen.width);
        Assert.True(Field(manager, "m_WindowedText").activeSelf);
        Assert.False(Field(manager, "m_FullScreenText").activeSelf);
        Assert.True(World.RunWhileFilesWork(TAFileUtils.Instance.SaveController.AllSavesFinished));

        World.Start(World.PersistentPath);
        ResolutionPanel();
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
        Assert.Equal(900, Screen.height);
    }

    /// <summary>
    /// Counts calls so each test can see which delegate a button ran.
    /// </summary>
    class Target { public int Runs; public void Run() { Runs++; } }

    [Fact]
    public void DebugFunctionsGUIDrawsAButtonPerFunctionAndClickRunsIt()
    {
        World.Start();
        new GameObject("Debug").AddComponent<DebugFunctionsGUI>();
        var a = new Target();
        var b = new Target();
        DebugFunctions.Add("A", a.Run);
        DebugFunctions.Add("A", b.Run);
        DebugFunctions.Add("B", b.Run);
        DebugFunctions.Add("Static", Static);
        // The second "A" is not listed, and neither is the static function; clicking "A" below
        // runs only a.
        Assert.Equal(new[] { "A", "B" }, DebugFunctions.Functions.Select(f => f.identifier));

        // Clicks are registered and take effect when RunOnGUI draws the buttons.
        GUI.Click("A");
        GUI.Click("B");
        UnityStandIn.RunOnGUI();
        Assert.Equal(1, a.Runs);
        Assert.Equal(1, b.Runs);

        DebugFunctions.Remove("B");
        // With "B" removed no button carries that label, so the click runs nothing.
        GUI.Click("B");
        UnityStandIn.RunOnGUI();
        Assert.Equal(1, b.Runs);
        Assert.Equal(new[] { "A" }, DebugFunctions.Functions.Select(f => f.identifier));
    }

    static void Static() { }
}
