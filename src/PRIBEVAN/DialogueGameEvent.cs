/*
 * Dialogue events carry a resource path and a sequence name. When processed they load that text
 * asset, and when invoked they hand themselves to DialogueService. The service keeps them in a
 * priority queue and, from Update, starts one through its controller whenever no dialogue is
 * running and every registered restriction allows it. DialogueImplementation is a scene component
 * that reveals lines character by character in the active panel and waits for skip input. It also
 * collects option choices, runs macro and built-in commands, and reads or writes global
 * properties. DialogueUtils splits variable references and conditional expressions into their
 * parts.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using RTLTMPro;
using PRIBEVAN.Events;
using PRIBEVAN.Sorting;

namespace PRIBEVAN
{
    public class DialogueGameEvent : ObserveableGameEvent<IDialogueGameEvent>, IDialogueGameEvent
    {
        #region Properties

        /// <summary>
        /// Deserialization fails if File is absent or null in the JSON, but an empty string passes
        /// and is handled in OnPreProcess.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public string File { get; set; }

        [JsonProperty(Required = Required.Always)]
        public string Sequence { get; set; }

        public int DialogueDelay { get; set; }

        /// <summary>
        /// Filled by OnProcess from Resources and excluded from JSON, so it never comes from the
        /// event data.
        /// </summary>
        [JsonIgnore]
        public TextAsset Text { get; private set; }

        #endregion

        protected override void OnPreProcess()
        {
            {
                // Normalises empty names to Undefined, so the Resources lookup and the log
                // messages receive that value rather than null or empty.
                if (string.IsNullOrEmpty(File))
                {
                    File = Undefined;
                }

                if (string.IsNullOrEmpty(Sequence))
                {
                    Sequence = Undefined;
                }
            }
        }

        /// <summary>
        /// Fails when either name is empty. Otherwise it defers to the service, which refuses while
        /// a dialogue is running or while any registered restriction returns false.
        /// </summary>
        public override bool CanInvoke()
        {
            if (string.IsNullOrEmpty(File))
            {
                Log.Error("Dialogue", "Dialogue file is not specified in the DialogueGameEvent: '" + Name + "'");
                return false;
            }
            if (string.IsNullOrEmpty(Sequence))
            {
                Log.Error("Dialogue", "Dialogue sequence is not specified in the DialogueGameEvent: '" + Name + "'");
                return false;
            }

            return DialogueService.Instance.CanRunImmediately();
        }

        protected override void OnProcess()
        {
            // Resources.Load takes a path relative to a Resources folder without extension. A
            // missing asset yields null, which is logged here and makes InvokeInternal return
            // false.
            Text = Resources.Load<TextAsset>(File);
            Log.ErrorIf("Dialogue", Text == null, "Dialogue resource does not exist in file: '" + File + "' in event: '" + Name + "'");
        }


        protected override bool InvokeInternal()
        {
            if (Text == null)
            {
                Log.Error("DialogueGameEvent", "Did not have '" + File + "' dialogue asset available.");
                return false;
            }

            // Run only queues the event, and DialogueService.Update starts it later, so true means
            // accepted, not shown. An event already waiting in the queue is not added twice.
            DialogueService.Instance.Run(this);
            return true;
        }
    }

    /// <summary>
    /// Shows dialogue lines in the panel found through Game, collects option choices and runs
    /// commands. OnAwake reads a Dialogue component from the same GameObject, and OnRegister
    /// registers this component with Game.
    /// </summary>
    public class DialogueImplementation : ManagedBehaviour
    {
        /// <summary>
        /// Seconds per revealed character before the player presses to speed up. For example, 0.03
        /// reveals about 33 characters per second, and the sped-up 0.015 reveals about 67.
        /// </summary>
        [SerializeField] private float _initialTextDelayPerCharacter = 0.03f;
        private float _spedUpTextDelayPerCharacter = 0.015f;

        [FormerlySerializedAs("currentOption")]
        [HideInInspector][SerializeField] int _currentOption = 0;

        /// <summary>
        /// Game lookup name of the panel; when empty, FindPanel returns the default
        /// AbstractDialoguePanel registered in Game.
        /// </summary>
        [SerializeField] string        _activePanelName;
        /// <summary>
        /// When true, the first skip press during the reveal shows the whole line at once instead
        /// of switching to the faster per-character delay.
        /// </summary>
        bool                           _showAllTextInstantlyOnDialoguePress;
        Dialogue                       _dialogue;

        /// <summary>
        /// Raw line and key are kept so UpdateText can rebuild the displayed string when the
        /// language changes mid-line.
        /// </summary>
        string _rawText;
        string _key;

        DialogueDisplayMode            displayMode;
        Notifications.AbstractModalPanel _tutorialNotificationPanel;

        public const int MaxDialogueOptions = 3;

        public DialogueDisplayMode DisplayMode { get { return displayMode; } internal set { displayMode = value; } }

        /// <summary>
        /// Resolved through Game on every access, so Text, WaitingText and DialogueAnswers always
        /// follow the panel chosen by ChangeDialoguePanel.
        /// </summary>
        public AbstractDialoguePanel Panel => FindPanel(_activePanelName);
        private TextMeshProUGUI Text => Panel.Text;
        
        private TextMeshProUGUI WaitingText => Panel.WaitingText;
        private DialogueAnswers DialogueAnswers => Panel.DialogueAnswers;

        public IDialogueGameEvent LastDialogueGameEventRun { get; private set; }
        public Dialogue Dialogue => _dialogue;

        public void SetTextDelaySettings(float initialDelay, float spedUpDelay, bool showAllTextOnPress) {
            _initialTextDelayPerCharacter   = initialDelay;
            _spedUpTextDelayPerCharacter    = spedUpDelay;
            _showAllTextInstantlyOnDialoguePress = showAllTextOnPress;
        }

        protected override void OnAwake()
        {
            _dialogue = GetComponent<Dialogue>();
            base.OnAwake();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Both OnStart and OnGameLoaded subscribe, and UnityEvent accepts duplicate listeners,
            // so removing first keeps a single subscription.
            LocalisationService.Instance.OnLanguageUpdated.RemoveListener(OnLanguageChanged);
            LocalisationService.Instance.OnLanguageUpdated.AddListener(OnLanguageChanged);

        }

        protected override void OnGameLoaded()
        {
            // Hides any answer buttons left over from an earlier session.
            DialogueAnswers.DisableAllAnswers();

            LocalisationService.Instance.OnLanguageUpdated.RemoveListener(OnLanguageChanged);
            LocalisationService.Instance.OnLanguageUpdated.AddListener(OnLanguageChanged);
        }

        private void OnDestroy()
        {
            LocalisationService.Instance.OnLanguageUpdated.RemoveListener(OnLanguageChanged);
        }

        /// <summary>
        /// Only Arabic is treated as right-to-left; any other language clears the flag, so
        /// switching away from Arabic undoes it.
        /// </summary>
        protected void CheckArabicLanguage() {
            if (LocalisationService.GetLanguage().Equals("Arabic", System.StringComparison.InvariantCultureIgnoreCase)) {
                Text.isRightToLeftText = true;
            } else {
                Text.isRightToLeftText = false;
            }
        }

        protected override void OnRegister()
        {
            Game.Register<DialogueImplementation>(this);
        }

        protected override void OnReset()
        {
           DialogueAnswers.DisableAllAnswers();
        }

        /// <summary>
        /// Changes the dialogue panel used for controlling the visibility of dialogue UI and player input
        /// </summary>
        /// <param name="panelName">name of the Game binding of the panel to use</param>
        /// <returns>Returns false if the specified panel does not exist in the Game lookup</returns>
        public bool ChangeDialoguePanel(string panelName)
        {
            if (Game.Find<AbstractDialoguePanel>(panelName) != null) {
                _activePanelName = panelName;
                // The newly chosen panel's text component may not have its direction set yet, so
                // it is updated right after the switch.
                CheckArabicLanguage();
            } else {
                Log.Error("Dialogue", "Did not find a panel named '" + panelName + "'", gameObject);
                return false;
            }
            return true;
        }

        AbstractDialoguePanel FindPanel(string panelName)
        {
            if (string.IsNullOrEmpty(panelName))
            {
                return Game.Find<AbstractDialoguePanel>();
            }

            return Game.Find<AbstractDialoguePanel>(panelName);
        }

        public string Parse(string characterName, string line)
        {
            return line;
        }

        /// <summary>
        /// Stores the line and its key, clears the text, then dispatches on the display mode.
        /// WaitForInput reveals the line over time and waits for a press. DisplayAndClose shows the
        /// line at once and returns without waiting. With no text component on the panel, the
        /// coroutine ends without showing anything.
        /// </summary>
        public IEnumerator Say(string characterName, string text, string key) {
            if (Text == null)
                yield break;

            _rawText = text;
            _key = key;

            // Clears the previous line so it does not linger while the new one is prepared.
            Text.text = "";

            switch (DisplayMode) {
                case DialogueDisplayMode.WaitForInput:
                    yield return StartCoroutine(WaitForInput());
                    break;
                case DialogueDisplayMode.DisplayAndClose:
                    UpdateText();
                    break;
                default:
                    Log.Error("Dialogue", "Text mode is not implemented");
                    break;
            }
            
        }

        /// <summary>
        /// Reveals the line with a typewriter effect, then waits for the press that ends it. Frame
        /// time is accumulated and converted into whole characters, and the remainder carries over.
        /// For example, at 0.03 s per character a 0.07 s frame shows two more characters and
        /// carries 0.01 s into the next frame.
        /// </summary>
        IEnumerator WaitForInput() {
            float timePerChar = _initialTextDelayPerCharacter;
            bool hasPressedToSkip = false;

            float accumulatedDeltaTime = 0.0f;
            int charactersToShow = 0;
                        
            UpdateText();
            // Set right after UpdateText so no characters are visible on the first frame.
            Text.maxVisibleCharacters = charactersToShow;
            while (charactersToShow < Text.text.Length) {
                yield return null;

                // Only the first press during the reveal counts; later presses do not change the
                // speed again.
                if (!hasPressedToSkip && CanSkipText()) {
                    hasPressedToSkip = true;
                    if (_showAllTextInstantlyOnDialoguePress) {
                        //Skip text, all of it.
                        break;
                    }
                    timePerChar = _spedUpTextDelayPerCharacter;
                }


                accumulatedDeltaTime += Time.deltaTime;
                // A long frame can add several characters at once; charactersToShow may then
                // exceed the text length, which ends the outer loop.
                while (accumulatedDeltaTime > timePerChar) {
                    accumulatedDeltaTime -= timePerChar;
                    charactersToShow++;
                }

                Text.maxVisibleCharacters = charactersToShow;

            }

            // Shows the full line whether the loop finished normally or broke out on a skip press.
            Text.maxVisibleCharacters = Text.text.Length;

            // Down-events are true only on the frame of the press, so this lasts until the frame
            // after it. That keeps the press that skipped the reveal from also closing the line.
            while (CanSkipText()) {
                yield return null;
            }

            // After SkipAfter, the line closes by itself after that many seconds and both fields
            // reset, so auto-advance applies to one line only. Otherwise a new press is required.
            if (_isSkipping)
            {
                yield return new WaitForSeconds(_skipAfter);
                _isSkipping = false;
                _skipAfter = 0;
            }
            else
            {
                while (!CanSkipText())
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// Rebuilds the current line in the new language and shows it in full, because the partial
        /// reveal count no longer matches the new text.
        /// </summary>
        void OnLanguageChanged()
        {
            CheckArabicLanguage();
            UpdateText();
            Text.maxVisibleCharacters = Text.text.Length;
        }

        void UpdateText()
        {
            // The service's controller turns the stored raw text and key into the displayed
            // string.
            Text.text = DialogueService.Instance.GetGameData(_rawText, _key);
        }

        public bool CanSkipTextDisplay() {
            return true;
        }

        /// <summary>
        /// Input is ignored while the tutorial notification panel shows a notification, so a click
        /// meant for it does not advance the dialogue. Space and the left mouse button count;
        /// CheckDialogInputButton, when set on the service, adds one more source.
        /// </summary>
        public bool HasSkipTextDisplayInput() {
            if (IsTutorialNotificationShowing())
            {
                return false;
            }

            if (DialogueService.Instance.CheckDialogInputButton == null) {
                return Input.GetKeyDown( KeyCode.Space )
                        || Input.GetMouseButtonDown( 0 );
            } else {
                return DialogueService.Instance.CheckDialogInputButton()
                        || Input.GetKeyDown( KeyCode.Space )
                        || Input.GetMouseButtonDown( 0 )
                        ;
            }
        }

        public bool IsTutorialNotificationShowing() {
            if (!HasTutorialNotificationPanel())
            {
                return false;
            }

            return _tutorialNotificationPanel.HasActivateNotification;
        }

        /// <summary>
        /// Caches the panel once found; while none is found, the lookup is retried on each call.
        /// </summary>
        bool HasTutorialNotificationPanel() {
            if (_tutorialNotificationPanel == null) {
                _tutorialNotificationPanel = Game.Find<Notifications.AbstractModalPanel>("UpperPanel");
            }
            return _tutorialNotificationPanel != null;
        }

            #region Skip Logic

        /// <summary>
        /// Seconds to wait before a line closes without input; SkipAfter sets it and the next
        /// WaitForInput consumes and resets it.
        /// </summary>
        private float _skipAfter;
        private bool _isSkipping;
            
        /// <summary>
        /// Values below one second are ignored; for example, SkipAfter(0.5f) leaves the next line
        /// waiting for input.
        /// </summary>
        public void SkipAfter(float amount)
        {
            if (amount < 1f)
            {
                return;
            }

            _skipAfter = amount;
            _isSkipping = true;
        }

        #endregion

        public bool CanSkipText() {
            return CanSkipTextDisplay() && HasSkipTextDisplayInput();
        }

        /// <summary>
        /// Only the upper bound is checked, so with MaxDialogueOptions at 3 the indices 0 to 2 are
        /// accepted here and 3 is logged.
        /// </summary>
        public void SelectOption(int index) {
            if (index < MaxDialogueOptions) {
                _currentOption = index;
            }
            else {
                Log.Error("Dialogue", "Could not select dialogue option '" + index + "', index was out of bounds! Maximum number of dialogue options is: " + MaxDialogueOptions);
            }
        }

        /// <summary>
        /// Set the choice directly without a bounds check; a call made while RunOptions waits ends
        /// that wait.
        /// </summary>
        public void SelectOption00()
        {
            _currentOption = 0;
        }

        public void SelectOption01() {
            _currentOption = 1;
        }

        public void SelectOption02() {
            _currentOption = 2;
        }

        public void SelectOption03() {
            _currentOption = 3;
        }

        /// <summary>
        /// Resets the Dialogue's option to 0, waits one frame and shows the answers. It then polls
        /// until a SelectOption call changes _currentOption from -1. Finally it hides the answers
        /// and waits for the Dialogue's handling of the chosen option.
        /// </summary>
        public IEnumerator RunOptions( List<Dialogue.Option> options ) {
            _dialogue.SetCurrentOptionImmediate( 0 );
            yield return null;
            DialogueAnswers.SetActiveAnswers(options);
            // Set after the answers are shown, so a selection made before this line would be
            // overwritten.
            _currentOption = -1;

            while ( _currentOption == -1 ) {
                yield return null;
            }
            DialogueAnswers.DisableAllAnswers();
            yield return StartCoroutine(_dialogue.SetCurrentOption( _currentOption ) );
        }

        public bool IsCustomMacro( string macroCommandName ) {
            return DialogueService.Instance.Settings.MacroSettings.Exists( macroCommandName );
        }

        public MacroExecutor GetMacroExecutor( string macroCommandName ) {
            return DialogueService.Instance.Settings.MacroSettings.GetMacroExecutor<MacroExecutor>( macroCommandName );
        }

        public string GetDialogueLogPrefix() {
            return Dialogue.GetDialogueLogPrefix();
        }

        Coroutine              _waitingDotsCoroutine;

        public void StartDisplayWaitingDots() {
            // The handle is kept so StopDisplayWaitingDots can stop this coroutine.
            _waitingDotsCoroutine = StartCoroutine( DisplayWaitingDots() );
        }

        public void StopDisplayWaitingDots() {
            StopCoroutine( _waitingDotsCoroutine );
            if ( WaitingText != null )
                WaitingText.text = ""; //cleanup
        }

        /// <summary>
        /// Cycles the waiting text through one, two and three dots every 0.25 seconds until
        /// stopped. With no waiting text on the panel, it ends at once.
        /// </summary>
        public IEnumerator DisplayWaitingDots()
        {
            if ( WaitingText == null )
                yield break;

            // A single WaitForSeconds instance is reused on every iteration rather than allocating
            // one per loop.
            WaitForSeconds waitSeconds = new WaitForSeconds(0.25f);
            int extraDots = 1;
            

            while ( true ) {
                WaitingText.text = new string('.', extraDots);
                yield return waitSeconds;
                extraDots++;
                if ( extraDots > 3 )
                    extraDots = 1;
            }
        }

        /// <summary>
        /// Accepts a macro with or without its &lt;&lt; &gt;&gt; wrapper. For example,
        /// '&lt;&lt;fade $speed 2&gt;&gt;' is trimmed to 'fade $speed 2', split into 'fade',
        /// '$speed' and '2', and the arguments lose their leading '$' to give 'speed'. The first
        /// token must name a registered macro, and the executor checks the token count before
        /// running.
        /// </summary>
        public IEnumerator RunCustomMacro(string text)
        {
            text = text.Trim();
            if (text.StartsWith("<<"))
            {
                // Removes two characters from each end, so text starting with '<<' is expected to
                // end with '>>' as well.
                text = text.Substring(2, text.Length - 4).Trim();
            }

            string[] tokens = text.Split(' ');
            if (tokens.Length == 0)
            {
                Log.Error("Dialogue", Dialogue.GetDialogueLogPrefix() + "Empty Macro '" + text + "'");
                yield break;
            }

            if (!IsCustomMacro(tokens[0]))
            {
                Log.Error("Dialogue", Dialogue.GetDialogueLogPrefix() + "No Custom Macro exists '" + tokens[0] + "'");
                yield break;
            }

            for (int iterator = 1; iterator < tokens.Length; iterator++)
            {
                // A '$' prefix marks a variable name; the executor receives the bare name.
                if (tokens[iterator][0] == '$')
                {
                    tokens[iterator] = tokens[iterator].Substring(1);
                }
            }

            var executor = GetMacroExecutor(tokens[0]);
            // Waiting executors show the animated dots for as long as Execute runs.
            bool isWaitingExecutor = executor is WaitForExecutor;
            if (executor.IsVerified(tokens))
            {
                if (isWaitingExecutor)
                    StartDisplayWaitingDots();

                // Yields what Execute returns, so the calling coroutine pauses on it as Unity does
                // for any yielded value.
                yield return executor.Execute(tokens);

                if (isWaitingExecutor)
                    StopDisplayWaitingDots();
            }
            else
            {
                Log.Error("Dialogue", "Macro could not run because of tokens did not have the correct length '" + (executor.MinNumOfParams + " - " + executor.MaxNumOfParams) + "'  has '" + string.Join(" ", tokens));
            }
        }

        /// <summary>
        /// Dispatches a command line by its first token. A registered macro runs as in
        /// RunCustomMacro, 'wait' pauses, and 'tell' sends a message to a named GameObject.
        /// Anything else is logged along with the list of valid macro keys. Unlike RunCustomMacro,
        /// it takes the line without the &lt;&lt; &gt;&gt; wrapper and without trimming.
        /// </summary>
        public IEnumerator RunCommand( string line ) {
            string[] tokens = line.Split(' ');
            if (tokens.Length != 0) {
                if (IsCustomMacro(tokens[0])) {

                    var executor = GetMacroExecutor(tokens[0]);
                    var isWaitingExecutor = executor is WaitForExecutor;

                    for (int i = 1; i < tokens.Length; i++) {
                        if (tokens[i][0] == '$') {
                            tokens[i] = tokens[i].Substring(1);
                        }
                    }

                    if (executor.IsVerified(tokens)) {

                        if (isWaitingExecutor)
                            StartDisplayWaitingDots();

                        yield return executor.Execute(tokens);

                        // The dots are stopped only when a coroutine handle exists.
                        if (isWaitingExecutor && _waitingDotsCoroutine != null)
                            StopDisplayWaitingDots();
                    } else {
                        Log.Error("Dialogue", "Macro could not run because of tokens did not have the correct length '" + (executor.MinNumOfParams + " - " + executor.MaxNumOfParams) + "'  has '" + string.Join( " ", tokens ) );
                    }
                }
                //Built In Wait
                else if (string.Equals(tokens[0], "wait", System.StringComparison.OrdinalIgnoreCase))
                {
                    // Starts at -1 so that a failed parse keeps a negative value and reaches the
                    // error branch.
                    float wait = -1f;
                    try {
                        // Parses with the invariant culture. Both Convert attempts fail silently,
                        // and the value then stays -1, which is reported below.
                        wait = (float) System.Convert.ToDouble(tokens[1], System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch {
                        //intentionally left blank
                    }

                    // The second attempt runs only if the first gave zero or less. 'wait 1.5'
                    // gives 1.5 from the first attempt, while 'wait abc' stays -1 and is logged.
                    // 'wait 0' parses to 0 and still passes the check below, waiting zero seconds.
                    if (wait <= 0) {
                        try {
                            wait = System.Convert.ToSingle(tokens[1], System.Globalization.CultureInfo.InvariantCulture);
                        }
                        catch {
                            //intentionally left blank
                        }
                    }

                    if (wait >= 0) {
                        Log.Warn(Log.LogVerbosity.TRACE, "Dialogue:Experimental", "Waiting for: " + wait);
                        yield return new WaitForSeconds(wait);
                    }
                    else {
                        Log.Error("Dialogue:Experimental" , "Failed to Wait, tokens format could not be parsed for: " + tokens[1]);
                    }
                }
                //<<tell dialogue2 to sendNotification foo bar>>
                //<<tell dialogue2 sendNotification foo bar>>
                else if (string.Equals(tokens[0], "tell", System.StringComparison.OrdinalIgnoreCase)) {
                    Log.Error("Dialogue:Experimental", "Sending Message to Object without verification, did it get there?");
                    // GameObject.Find matches active objects by name; when nothing matches, the
                    // command does nothing further.
                    GameObject receiver = GameObject.Find(tokens[1]);

                    if (receiver != null)
                    {
                        // Both forms shown above are accepted: with 'to' the method name is the
                        // fourth token, otherwise the third. The token after it, if present,
                        // becomes the single string argument. For example, 'tell dialogue2 to
                        // sendNotification foo bar' calls sendNotification with 'foo', and 'bar'
                        // is dropped.
                        int onIndex = 2;
                        if (string.Equals(tokens[2], "to", System.StringComparison.OrdinalIgnoreCase))
                        {
                            onIndex = 3;
                        }

                        string sendString = "";
                        if (tokens.Length > (onIndex + 1))
                        {
                            sendString = tokens[onIndex+1];
                        }

                        // DontRequireReceiver keeps Unity from logging an error when no component
                        // on the receiver has that method.
                        receiver.SendMessage(tokens[onIndex], sendString, SendMessageOptions.DontRequireReceiver);
                    }
                }

                else {
                    Log.Error("Dialogue", "Macro of type '" + tokens[0] + "' does not exist. Valid keys are: " + string.Join( ", ", DialogueService.Instance.Settings.MacroSettings.Keys ) +  "\nFound in line: '" + line + "'", gameObject );
                }
            }
        }

        /// <summary>
        /// Counts frame time until the delay passes, waits one more frame if the Dialogue is still
        /// running, then starts the named sequence at index 0. It also records the event that
        /// caused the run. A null or empty sequence skips the run and leaves
        /// LastDialogueGameEventRun unchanged.
        /// </summary>
        public IEnumerator RunDialogue(string sequence, TextAsset file, float delay = 0.0f, IDialogueGameEvent dialogueGameEvent = null) {
            if ( delay != 0f ) {
                // Any non-zero delay is reported remotely as an error, but the run still proceeds.
                Log.Remote( Log.RemoteMessageType.Error, file.name + "@" + sequence + " is delayed but what is ensuring delayed dialogue events run in the correct order?" );
            }

            float timer = 0f;
            while ( timer < delay ) {
                timer += Time.deltaTime;
                yield return null;
            }

            // Waits a single frame here, not until the running dialogue ends.
            if ( _dialogue.IsRunning ) {
                yield return null;
            }

            if ( sequence != "" && sequence != null ) {
                LastDialogueGameEventRun = dialogueGameEvent;
                _dialogue.Run( file, sequence, 0 );
            }
        }

        private bool IsString( string strA, string strB ) {
            return string.Compare( strA, strB, System.StringComparison.InvariantCultureIgnoreCase ) == 0;
        }

        /// <summary>
        /// Unboxes the value as the given type and forwards it to the generic SetVar. The box must
        /// hold exactly that type: a boxed int passed with typeof(float) throws
        /// InvalidCastException.
        /// </summary>
        public void SetVar(string name, object value, System.Type type) 
        {
            if (type == typeof(int))
            {
                SetVar<int>(name, (int)value);
            }
            else if (type == typeof(float))
            {
                SetVar<float>(name, (float) value);
            }
            else if (type == typeof(bool))
            {
                SetVar<bool>(name, (bool) value);
            }
            else if (type == typeof(string))
            {
                SetVar<string>(name, (string) value);
            }
            else
            {
                Log.Error("Dialogue", "Unsupported type: " + type);
            }
        }

        /// <summary>
        /// A null value fires a game event under that name instead of setting anything. Otherwise
        /// the name must be a known global property. Enum properties are converted from a string,
        /// case-insensitively after RemoveWhitespace, or from an int through its member name. Other
        /// property types are set directly.
        /// </summary>
        public void SetVar<T>(string name, T value)
        {
            if (value == null)
            {
                GameEventService.Fire(name, this);
            }
            else if (GlobalProperties.Contains(name))
            {
                System.Type type = GlobalProperties.Instance[name].Type;
                if (type.IsEnum)
                {
                    System.Type sourceType = typeof(T);
                    try
                    {
                        if (sourceType == typeof(string))
                        {
                            object enumValue = System.Enum.Parse(type, ((string) (object) value).RemoveWhitespace(), true);
                            GlobalProperties.Instance[name].Set(enumValue);
                        }
                        else if (sourceType == typeof(int))
                        {
                            // GetName returns null for an int with no matching member, and
                            // Enum.Parse then throws; the catch below logs that case.
                            string enumName = System.Enum.GetName(type, value);
                            object enumValue = System.Enum.Parse(type, enumName, true);
                            GlobalProperties.Instance[name].Set(enumValue);
                        }
                        else
                        {
                            Log.Error("Dialogue", "Variable '" + name + "' of type: '" + sourceType + "' can't be parsed from a '" + typeof(T) + "'!");
                        }
                    }
                    catch (System.Exception e)
                    {
                        Log.Error("Dialogue", "Variable '" + name + "' of type: '" + sourceType + "' using value: '" + value + "'. Exception was:" + e.Message + "\n" + e.StackTrace);
                    }
                }
                else
                {
                    GlobalProperties.Set(name, value);
                }
            }
            else
            {
                Log.Error("Dialogue", "Variable '" + name + "' of type: '" + typeof(T) + "' is not a known Property. Can't set the value! See the closest property name in the next error message");
            }
        }

        public T GetVar<T>(string name, T defaultValue = default(T))
        {
            return GlobalProperties.Get(name, defaultValue);
        }

        /// <summary>
        /// Uses the same unboxing dispatch as SetVar, forwarding to the generic AddToVar.
        /// </summary>
        public void AddToVar(string name, object value, System.Type type)
        {
            if (type == typeof(int))
            {
                AddToVar(name, (int)value);
            }
            else if (type == typeof(float))
            {
                AddToVar(name, (float)value);
            }
            else if (type == typeof(bool))
            {
                AddToVar(name, (bool)value);
            }
            else if (type == typeof(string))
            {
                AddToVar(name, (string)value);
            }
            else
            {
                Log.Error("Dialogue", "Unsupported type: " + type);
            }
        }

        /// <summary>
        /// Ints and floats are negated before adding, so a value of 3 reaches AddToVar as -3. Bool
        /// and string values are passed through unchanged.
        /// </summary>
        public void SubtrackFromVar(string name, object value, System.Type type) {
            if (type == typeof(int)) {
                AddToVar(name, -(int) value);
            }
            else if (type == typeof(float)) {
                AddToVar(name, -(float) value);
            }
            else if (type == typeof(bool)) {
                AddToVar(name, (bool) value);
            }
            else if (type == typeof(string)) {
                AddToVar(name, (string) value);
            }
            else {
                Log.Error("Dialogue", "Unsupported type: " + type);
            }
        }

        public void AddToVar<T>(string name, T value)
        {
            // The meaning of adding for each type is decided by GlobalProperties.Add.
            GlobalProperties.Add(name, value);
        }
    }

    /// <summary>
    /// Queues dialogue events by priority and starts them one at a time through a
    /// YarnDialogueAdapter controller created in OnAwake. Most members forward to that controller.
    /// Restrictions are delegates that must all return true before a queued dialogue may start.
    /// </summary>
    public class DialogueService : Service<DialogueService>
    {
        private AbstractDialogueController _controller;
        private DialogueCoroutineSettings _tagsHandler;
        public List<ValidRestriction> restrictions;
        /// <summary>
        /// Optional extra input check that HasSkipTextDisplayInput consults alongside Space and the
        /// left mouse button.
        /// </summary>
        public System.Func<bool> CheckDialogInputButton = null;

        public AbstractDialogueController Controller => _controller;

        public DialogueSettings Settings { get; set; } = null;

        public string GetDebugPosition()
        {
            return _controller.GetDebugPosition();
        }

        public string GetDebugState()
        {
            return _controller.GetDebugState();
        }

        public bool TryGetStatistics( string keystore, out Dictionary<string, int> overallValues, out int treesCompletedCount )
        {
            return _controller.TryGetStatistics( keystore, out overallValues, out treesCompletedCount );
        }

        protected override void OnAwake()
        {
            _controller = new YarnDialogueAdapter(this);
            restrictions = new List<ValidRestriction>();
            Settings = new DialogueSettings();
        }

        public void SelectedOption( int optionIndex ) {
            _controller.SelectedOption( optionIndex );
        }

        public bool IsActive() {
            // Counts as active while a dialogue runs or while any event is still queued.
            return _controller.IsDialogueRunning() || Dialogues.Count > 0;
        }

        public string GetGameData(string rawText, string key = null)
        {
            return _controller.GetGameData(rawText, key);
        }

        public void Run(IDialogueGameEvent dialogue)
        {
            // Ignores an event that is already waiting; once an event has been dequeued, it can be
            // queued again.
            if (Dialogues.Contains(dialogue))
            {
                return;
            }

            Dialogues.Enqueue(dialogue);
        }

        PriorityQueue<IDialogueGameEvent>   _dialogues;
        IDialogueGameEvent                  _currentDialogue;

        public int QueuedDialogues => Dialogues.Count;

        PriorityQueue<IDialogueGameEvent> Dialogues 
        { 
            // Created on first access, so callers never see a null queue, whatever the order of
            // calls.
            get
            {
                if (_dialogues == null)
                {
                    _dialogues = new PriorityQueue<IDialogueGameEvent>();
                }
                return _dialogues;
            } 
        }

        float _counter = 0f;
        /// <summary>
        /// Seconds Update waits before it first dispatches; a subclass may override this.
        /// </summary>
        protected virtual float DialogueInterval { get { return 0.25f; } }

        private void Update()
        {
            if (!Game.IsReady() || !IsLoaded) {
                return;
            }
            
            // _counter is not reset once it reaches the interval, so the wait applies once after
            // start. From then on, Update checks the queue every frame.
            if (_counter < DialogueInterval) {
                _counter += Time.deltaTime;
                return;
            }

            if (Dialogues.Count > 0) {
                // The event stays in the queue while a dialogue runs or a restriction refuses.
                if (!CanRunImmediately())
                {
                    return;
                }

                // Dequeue order is decided by PriorityQueue, and at most one dialogue starts per
                // frame.
                _currentDialogue = Dialogues.Dequeue();

                Log.InfoRelease(Log.LogVerbosity.INFO, "Events", "Running dialogue event: " + _currentDialogue.Name);
                _controller.Run(_currentDialogue);
            }
        }

        public delegate bool ValidRestriction();
        
        /// <summary>
        /// Returns false as soon as a dialogue is running or a restriction returns false, and later
        /// restrictions are then not invoked. With no restrictions, only the running check applies.
        /// </summary>
        public bool CanRunImmediately()
        {
            if (_controller.IsDialogueRunning())
            {
                return false;
            }

            foreach (ValidRestriction restriction in restrictions)
            {
                if (!restriction.Invoke())
                {
                    return false;
                }
            }
            return true;
        }

        public override void PreGameReset()
        {
            base.PreGameReset();
            // Drops queued events, stops and releases the controller, then removes every listener
            // registered through the pass-through methods below.
            Dialogues.Clear();
            _controller.Stop();
            _controller.Release();
            DeregisterAll();
        }

        protected override void OnDestroy(){
            _controller.Release();
            base.OnDestroy();
        }

        #region Pass-Thru Functions
        /// <summary>
        /// Each of these forwards to the controller, so the listeners live there, and
        /// DeregisterAll, called in PreGameReset, clears them.
        /// </summary>
        public void RegisterForChatOptions(UnityEngine.Events.UnityAction onChatOptionsAction) {
            _controller.RegisterForChatOptions(onChatOptionsAction);
        }
        public void DeregisterForChatOptions(UnityEngine.Events.UnityAction onChatOptionsAction) {
            _controller.DeregisterForChatOptions(onChatOptionsAction);
        }

        public void RegisterForOptionlessChat( UnityEngine.Events.UnityAction onOptionlessChatAction ) {
            _controller.RegisterForOptionlessChat( onOptionlessChatAction );
        }

        public void DeregisterForOptionlessChat( UnityEngine.Events.UnityAction onOptionlessChatAction ) {
            _controller.DeregisterForOptionlessChat( onOptionlessChatAction );
        }

        public void RegisterForStart(UnityEngine.Events.UnityAction onStartAction) {
            _controller.RegisterForStart(onStartAction);
        }

        public void DeregisterForStart( UnityEngine.Events.UnityAction onStartAction ) {
            _controller.DeregisterForStart( onStartAction );
        }

        public void RegisterForVisited(UnityEngine.Events.UnityAction<string> onVisitedAction) {
            _controller.RegisterForVisited(onVisitedAction);
        }

        public void DeregisterForVisited( UnityEngine.Events.UnityAction<string> onVisitedAction ) {
            _controller.DeregisterForVisited( onVisitedAction );
        }

        public void RegisterForComplete(UnityEngine.Events.UnityAction<string> onCompleteAction) {
            _controller.RegisterForComplete(onCompleteAction);
        }

        public void DeregisterForComplete( UnityEngine.Events.UnityAction<string> onCompleteAction ) {
            _controller.DeregisterForComplete( onCompleteAction );
        }

        public void RegisterForDialogueComplete(UnityEngine.Events.UnityAction<string> onDialogueCompleteEvent) {
            _controller.RegisterForDialogueComplete(onDialogueCompleteEvent);
        }

        public void DeregisterForDialogueComplete( UnityEngine.Events.UnityAction<string> onDialogueCompleteEvent ) {
            _controller.DeregisterForDialogueComplete( onDialogueCompleteEvent );
        }

        public void DeregisterAll() {
            _controller.DeregisterAll();
        }
        #endregion
    }

    #region Util

    public static class DialogueUtils {
        /// <summary>
        /// Returns the text after the first '$': '$gold' gives 'gold' and 'a$b' gives 'b'. Without
        /// a '$', IndexOf gives -1, the start becomes 0 and the whole string is returned. A
        /// trailing '$' logs an error instead.
        /// </summary>
        public static string ParseVariableName(string variable) {
            int signIndex = variable.IndexOf('$');
            int varStartIndex = signIndex + 1;

            if ( signIndex != -1 && varStartIndex == variable.Length ) {
                Log.Error("Dialogue", "Invalid variable name, no Name after special character '$' in string: " + variable);
                return string.Empty;
            }
            return variable.Substring(varStartIndex); //cut off the '$' when using variables
        }

        /// <summary>
        /// Splits a condition on spaces. '$gold &gt;= 10' gives gold, '&gt;=' and '10'; '$gold 10'
        /// defaults the operator to '=='; '$flag' alone becomes flag == true. Any other number of
        /// parts logs an error, sets an empty name and operator with the value TRUE, and returns
        /// false.
        /// </summary>
        public static bool GetConditionParts(string conditionalText, out string varName, out string op, out string value) {
            string[] parts = conditionalText.Split(' ');

            int pLen = parts.Length;

            if (pLen == 3) {
                varName = ParseVariableName(parts[0]);
                op = parts[1];
                value = parts[2];
            } else if (pLen == 2) {
                varName = ParseVariableName(parts[0]);
                op = "==";
                value = parts[1];
            } else if ( pLen == 1 ) { //<<if $Val>>
                varName = ParseVariableName(parts[0]);
                op = "==";
                value = "true";
                return true;
            }
            else {
                Log.Error("Dialogue", "Invalid conditional: '" + conditionalText + "' unexpected number of parts: " + pLen);
                varName = string.Empty;
                op = string.Empty;
                value = "TRUE";
                return false;
            }

            return true;
        }
    }
    #endregion
}
