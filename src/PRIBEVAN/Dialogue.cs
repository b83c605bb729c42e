/*
 * Runs a dialogue file as a coroutine. Run parses the file into titled nodes and starts at one of
 * them. Each node then goes one of two ways. A tagged node goes to the tag routine from the
 * DialogueService settings. Any other node has its body run line by line: said lines, commands and
 * custom macros go to the DialogueImplementation on the same GameObject, and answers are
 * collected. The chosen answer or the single link picks the next node, until no next node remains.
 * Variables are read and written through GlobalProperties and the implementation. A finished run
 * records statistics and raises the complete events. Run must not be called while IsRunning, and
 * SetCurrentOption only takes effect while answers are being offered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;

namespace PRIBEVAN
{
    /// <summary>
    /// Runs a dialogue file, one node at a time, through the DialogueImplementation beside it.
    /// The file is a list of nodes in this form:
    /// <code>
    /// title: Start
    /// tags: intro
    /// colorID: 1
    /// ---
    /// Bob: Hello %name, you have $coins coins. #line:greeting
    /// &lt;&lt;set $coins to $coins + 1&gt;&gt;
    /// &lt;&lt;if $coins &gt; 3&gt;&gt;
    /// Bob: That is plenty.
    /// &lt;&lt;endif&gt;&gt;
    /// [[Yes please|Accept]]
    /// [[No thanks|Refuse]]
    /// ===
    /// </code>
    /// Header lines come before "---" and a node ends at "===". In the body, "Name: text" is a line
    /// said by Name (the speaker part is optional), "$x" in it the game property x, "[[Label|Target]]"
    /// an answer, "[[Target]]" a jump when it is the node's only link (an answer labelled Target
    /// otherwise), and "&lt;&lt;…&gt;&gt;" a command: set, if / elseif / else / endif, stop, or anything the
    /// implementation runs (custom macros, wait, tell). A trailing "#line:key" names the line's
    /// localisation key. Lines starting with "//" are comments.
    /// </summary>
    public class Dialogue : MonoBehaviour
    {
        #region Nested types

        /// <summary>
        /// Node colours, numbered as the "colorID" header writes them.
        /// </summary>
        public enum NodeColor
        {
            None = 0,
            Blue = 1,
            Green = 2,
            Yellow = 3,
            Orange = 4,
            Red = 5,
            Purple = 6,
        }

        /// <summary>
        /// The colours that count in the statistics (every colour but None).
        /// </summary>
        public enum ValidNodeColor
        {
            Blue = 1,
            Green = 2,
            Yellow = 3,
            Orange = 4,
            Red = 5,
            Purple = 6,
        }

        /// <summary>
        /// A parsed node. Run parses the file again and builds new nodes, so Visits counts entries
        /// since the last Run, not over the whole game.
        /// </summary>
        public class Node
        {
            public string title;
            /// <summary>Space-separated tags, as written in the "tags" header.</summary>
            public string tag;
            /// <summary>The node's body as written between "---" and "===".</summary>
            public string text;
            public NodeColor color;

            public int Visits { get; internal set; }

            public override string ToString() { return title; }
        }

        /// <summary>
        /// An answer found in a body. text is its label and is null for a bare [[Target]] until
        /// RunDialogue fills it in. key is its localisation key, and target is the title of the
        /// node it leads to.
        /// </summary>
        public class Option
        {
            public string text;
            public string key;
            public string target;

            public override string ToString() { return text + " -> " + target; }
        }

        #endregion

        #region Events

        /// <summary>
        /// OnChatStart fires once per run before the first node, OnChatOptions before each offering
        /// of answers, and OnOptionlessChat before each said line. OnNodeVisited gets each entered
        /// node's title. Both complete events get the starting node's title.
        /// </summary>
        public UnityEvent OnChatStart = new UnityEvent();
        public UnityEvent OnChatOptions = new UnityEvent();
        public UnityEvent OnOptionlessChat = new UnityEvent();
        public UnityEvent<string> OnNodeVisited = new UnityEvent<string>();
        public UnityEvent<string> OnChatComplete = new UnityEvent<string>();
        public UnityEvent<string> OnDialogueComplete = new UnityEvent<string>();

        #endregion

        /// <summary>
        /// Awake sets this field, and only the instance it holds clears it. Destroying a second
        /// runner therefore does not drop the first.
        /// </summary>
        private static Dialogue _instance;

        /// <summary>
        /// The runner in the scene, found on first use if its Awake has not run yet.
        /// </summary>
        public static Dialogue Instance
        {
            get
            {
                // Unity's == also treats a destroyed runner as null, so a stale reference is
                // looked up again instead of being returned.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<Dialogue>();
                }
                return _instance;
            }
        }

        private DialogueImplementation _implementation;

        /// <summary>
        /// Looked up on the same GameObject once and then cached. Run refuses to start while it is
        /// null.
        /// </summary>
        public DialogueImplementation implementation
        {
            get
            {
                if (_implementation == null)
                {
                    _implementation = GetComponent<DialogueImplementation>();
                }
                return _implementation;
            }
        }

        /// <summary>True from Run until the dialogue has completed.</summary>
        public bool IsRunning { get; private set; }

        /// <summary>Set by the controller while a dialogue is on its way to Run.</summary>
        public bool IsProcessing { get; set; }

        /// <summary>
        /// Empty until the first Run. It is kept after a run ends, so log prefixes and statistics
        /// can still name the file.
        /// </summary>
        public string Filename { get; private set; } = string.Empty;
        public string StartingNode { get; private set; } = string.Empty;

        /// <summary>
        /// Starts as an empty node, so GetDialogueLogPrefix has a title to print before any run.
        /// </summary>
        public Node currentNode = new Node { title = string.Empty, tag = string.Empty, text = string.Empty };

        /// <summary>
        /// Nodes of the file last passed to Run, keyed by exact title. Each Run clears and refills
        /// it.
        /// </summary>
        private readonly Dictionary<string, Node> _nodes = new Dictionary<string, Node>();
        private readonly List<string> _visitedNodes = new List<string>();
        /// <summary>
        /// One entry per finished run. Nothing here clears it, and TryGetStatistics sums over it.
        /// </summary>
        private readonly List<DialogueTreeStatistics> _completedTrees = new List<DialogueTreeStatistics>();
        /// <summary>
        /// The answers now waiting for a choice. It is null outside an offering, which makes
        /// SetCurrentOption reject every index.
        /// </summary>
        private List<Option> _offeredOptions;
        /// <summary>
        /// -1 means no choice yet. The offering loop repeats until this is 0 or more.
        /// </summary>
        private int _chosenOption = -1;
        /// <summary>
        /// 1-based number of the body line being run, used in log prefixes. EnterNode resets it to
        /// 0.
        /// </summary>
        private int _lineNumber;

        /// <summary>
        /// The match is lazy, so "[[Yes|A]] [[No|B]]" gives two matches rather than one spanning
        /// both.
        /// </summary>
        private static readonly Regex OptionPattern = new Regex(@"\[\[(.*?)\]\]");
        /// <summary>
        /// A $ followed by an identifier: in "$coins." only "coins" is captured, and the dot stays
        /// as text.
        /// </summary>
        private static readonly Regex VariablePattern = new Regex(@"\$([A-Za-z_][A-Za-z0-9_]*)");
        /// <summary>
        /// If any of these appears before the first colon, that colon does not separate a speaker.
        /// "Well, Bob: hi" is therefore said with no speaker.
        /// </summary>
        private static readonly char[] SpeakerStops = { '.', ',', '!', '?', '"', '%', '$', '[', '<' };
        /// <summary>
        /// Matches only at the very end of the line: "Hi #line:greet" gives the key "greet" and
        /// leaves "Hi" as the text.
        /// </summary>
        private static readonly Regex LineKeyPattern = new Regex(@"\s*#line:(\S+)\s*$");

        private void Awake()
        {
            _instance = this;
        }

        private void OnDestroy()
        {
            if (ReferenceEquals(_instance, this))
            {
                _instance = null;
            }
        }

        /// <summary>
        /// The node with that title in the loaded file, or null.
        /// </summary>
        public Node this[string title]
        {
            // A null or unknown title is logged with the prefix of the current position, and null
            // is returned.
            get
            {
                Node node;
                if (title != null && _nodes.TryGetValue(title, out node))
                {
                    return node;
                }
                Log.Error("Dialogue", GetDialogueLogPrefix() + "No node named '" + title + "'");
                return null;
            }
        }

        /// <summary>
        /// Titles of the nodes visited by the last run, in order, once per visit.
        /// </summary>
        public List<string> GetVisitedNodeNames()
        {
            // Returns a copy, so callers cannot change the runner's record.
            return new List<string>(_visitedNodes);
        }

        public string GetDialogueLogPrefix()
        {
            return "[" + Filename + ":" + (currentNode != null ? currentNode.title : string.Empty) + ":" + _lineNumber + "] ";
        }

        #region Run

        /// <summary>
        /// Reads the file and runs it from the node startNode, beginning at its startLine-th body
        /// line (0 is the top). An empty file or an unknown node logs an error and runs nothing.
        /// </summary>
        public void Run(TextAsset file, string startNode, int startLine)
        {
            // Every refusal below also clears IsProcessing, so a controller waiting for the start
            // is released.
            if (IsRunning)
            {
                Log.Error("Dialogue", GetDialogueLogPrefix() + "A dialogue is already running, '" + startNode + "' was not started");
                IsProcessing = false;
                return;
            }

            if (implementation == null)
            {
                Log.Error("Dialogue", "No DialogueImplementation beside the dialogue runner, '" + startNode + "' was not started");
                IsProcessing = false;
                return;
            }

            if (file == null)
            {
                Log.Error("Dialogue", "No dialogue file given for '" + startNode + "'");
                IsProcessing = false;
                return;
            }

            // Filename is set before parsing so that parse errors can name the file. The previous
            // file's nodes are dropped, so their titles can no longer be reached.
            Filename = file.name;
            _nodes.Clear();
            Parse(file.text);

            if (_nodes.Count == 0)
            {
                Log.Error("Dialogue", "Dialogue file '" + Filename + "' holds no nodes");
                IsProcessing = false;
                return;
            }

            Node start;
            // Titles are matched exactly, case included.
            if (string.IsNullOrEmpty(startNode) || !_nodes.TryGetValue(startNode, out start))
            {
                Log.Error("Dialogue", "Dialogue file '" + Filename + "' has no node named '" + startNode + "'");
                IsProcessing = false;
                return;
            }

            // Run state is reset only after the start node is known to exist. A negative startLine
            // is treated as 0.
            StartingNode = startNode;
            _visitedNodes.Clear();
            currentNode = start;
            _lineNumber = 0;
            IsRunning = true;
            IsProcessing = false;
            StartCoroutine(RunDialogue(start, Math.Max(0, startLine)));
        }

        /// <summary>
        /// Loops over nodes until one leaves no next node: a stop, no link or answers, an empty tag
        /// link, or an unknown target. firstLine applies only to the first node.
        /// </summary>
        private IEnumerator RunDialogue(Node start, int startLine)
        {
            OnChatStart.Invoke();

            Node node = start;
            int firstLine = startLine;
            while (node != null)
            {
                EnterNode(node);

                string next = null;
                bool stop = false;
                List<Option> options = new List<Option>();

                bool tagged = false;
                // Tagged nodes are offered to the tag settings first. A node with no tags, or with
                // no service or settings present, runs as a body.
                if (!string.IsNullOrEmpty(node.tag))
                {
                    var tagSettings = TagSettings;
                    if (tagSettings != null)
                    {
                        IEnumerator check = tagSettings.CheckValidTags(node.tag);
                        // The check is stepped by hand because C# allows no yield return inside a
                        // try that has a catch. An exception from the routine must end the check
                        // rather than the dialogue. Each step is yielded outside the try, so the
                        // coroutine still waits on it.
                        while (true)
                        {
                            object step;
                            try
                            {
                                if (!check.MoveNext())
                                {
                                    // The result is read only after the check has run to its end.
                                    tagged = tagSettings.HasValidTags();
                                    break;
                                }
                                step = check.Current;
                            }
                            catch (Exception)
                            {
                                // No tag routine has been added at all.
                                tagged = false;
                                break;
                            }
                            yield return step;
                        }
                    }
                }

                if (tagged)
                {
                    // The node's tag routine shows it; the dialogue then follows the node's link.
                    yield return TagSettings.Run(node);
                    // An empty link from the tag routine ends the dialogue after this node.
                    next = TagSettings.ExtractNextNodeInfo(node.text);
                    if (string.IsNullOrEmpty(next))
                    {
                        next = null;
                    }
                }
                else
                {
                    var result = new NodeResult();
                    // RunBody fills options and result while it runs, so they are read only after
                    // it has finished.
                    yield return RunBody(node, firstLine, options, result);
                    stop = result.Stop;

                    if (!stop && next == null && options.Count > 0)
                    {
                        // A single bare link is a jump: a body whose only link is [[Accept]] moves
                        // straight to Accept without offering anything.
                        if (options.Count == 1 && options[0].text == null)
                        {
                            next = options[0].target;
                        }
                        else
                        {
                            // With several links, or a labelled one, each bare link becomes an
                            // answer labelled with its target. [[Accept]] beside [[No|Refuse]] is
                            // shown as "Accept".
                            foreach (var option in options)
                            {
                                if (option.text == null)
                                {
                                    option.text = option.target;
                                }
                            }

                            // _offeredOptions is set before RunOptions, so SetCurrentOption,
                            // called while RunOptions waits, can check the index. The answers are
                            // offered again until a valid choice is made.
                            while (true)
                            {
                                _offeredOptions = options;
                                _chosenOption = -1;
                                OnChatOptions.Invoke();
                                yield return implementation.RunOptions(options);
                                if (_chosenOption >= 0)
                                {
                                    break;
                                }
                            }

                            // _offeredOptions is cleared after the choice, so a later
                            // SetCurrentOption outside an offering is rejected.
                            next = options[_chosenOption].target;
                            _offeredOptions = null;
                        }
                    }
                }

                // Every node after the first starts at its top line.
                firstLine = 0;
                node = null;
                if (!stop && next != null)
                {
                    // An unknown target is logged and ends the run instead of throwing.
                    if (!_nodes.TryGetValue(next, out node))
                    {
                        Log.Error("Dialogue", GetDialogueLogPrefix() + "No node named '" + next + "', the dialogue ends here");
                        node = null;
                    }
                }
            }

            Complete();
        }

        /// <summary>
        /// Every entry is recorded. A node revisited through a loop appears again in the visited
        /// list, and its Visits grows each time.
        /// </summary>
        private void EnterNode(Node node)
        {
            currentNode = node;
            _lineNumber = 0;
            node.Visits++;
            _visitedNodes.Add(node.title);
            OnNodeVisited.Invoke(node.title);
        }

        /// <summary>
        /// Records the run's statistics and clears IsRunning before the complete events, so a
        /// listener that throws cannot leave the runner stuck.
        /// </summary>
        private void Complete()
        {
            // Statistics are recorded for every run that reaches here, including runs ended by
            // stop or by an unknown target.
            var statistics = new DialogueTreeStatistics();
            statistics.GetStatsFromVisitedNodes(_completedTrees.Count);
            _completedTrees.Add(statistics);

            IsRunning = false;
            OnChatComplete.Invoke(StartingNode);
            OnDialogueComplete.Invoke(StartingNode);
        }

        /// <summary>
        /// Null when there is no DialogueService or it has no settings; every node then runs as a
        /// body.
        /// </summary>
        private DialogueCoroutineSettings TagSettings
        {
            get
            {
                var service = DialogueService.Instance;
                return service != null && service.Settings != null ? service.Settings.CoroutineSettings : null;
            }
        }

        /// <summary>
        /// Gives the body coroutine something to write its outcome to, because an iterator method
        /// cannot have out or ref parameters.
        /// </summary>
        private class NodeResult
        {
            public bool Stop;
        }

        /// <summary>
        /// Runs the body's lines and commands, collecting the answers it offers.
        /// </summary>
        private IEnumerator RunBody(Node node, int firstLine, List<Option> options, NodeResult result)
        {
            // Splits on \n only, because Parse has already turned \r\n and \r into \n.
            string[] lines = (node.text ?? string.Empty).Split('\n');
            // One entry per open <<if>>: whether its branch is running, and whether one already ran.
            var conditions = new Stack<bool[]>();
            // Counts the said lines and answers actually reached, meaning those at or after
            // firstLine and in a running branch. It is the number at the end of generated keys.
            int spoken = 0;

            for (int i = 0; i < lines.Length; i++)
            {
                // 1-based for logs. By contrast, i is 0-based, is what firstLine is compared with,
                // and counts blank and comment lines too.
                _lineNumber = i + 1;
                string line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith("//"))
                {
                    continue;
                }

                // Read before the line is handled, so an <<if>> line is itself judged by the
                // branch around it.
                bool active = IsActive(conditions);

                if (line.StartsWith("<<") && line.EndsWith(">>"))
                {
                    string command = line.Substring(2, line.Length - 4).Trim();
                    string word = FirstWord(command);

                    // Branch lines are handled even before firstLine and inside skipped branches.
                    // This keeps the stack balanced, so a run that starts mid-node still knows
                    // which branch it is in.
                    if (IsWord(word, "if"))
                    {
                        // Each entry is {branch running, some branch already ran, enclosing branch
                        // running}. An if inside a skipped branch is pushed as {false, false,
                        // false}, so neither it nor its elseif or else ever runs.
                        bool taken = active && EvaluateCondition(RestAfter(command, word));
                        conditions.Push(new[] { taken, taken, active });
                        continue;
                    }
                    if (IsWord(word, "elseif"))
                    {
                        if (conditions.Count == 0) { Log.Error("Dialogue", GetDialogueLogPrefix() + "<<elseif>> without <<if>>"); continue; }
                        var top = conditions.Peek();
                        // Trace for <<if $a>> false, <<elseif $b>> true, then <<else>>. The if
                        // pushes {false, false, true}. The elseif sets top[0] to true and top[1]
                        // to true. The else then sets top[0] to false, so only the elseif branch
                        // runs.
                        top[0] = top[2] && !top[1] && EvaluateCondition(RestAfter(command, word));
                        top[1] |= top[0];
                        continue;
                    }
                    if (IsWord(word, "else"))
                    {
                        if (conditions.Count == 0) { Log.Error("Dialogue", GetDialogueLogPrefix() + "<<else>> without <<if>>"); continue; }
                        var top = conditions.Peek();
                        // Runs only when the enclosing branch runs and no earlier branch of this
                        // if did.
                        top[0] = top[2] && !top[1];
                        top[1] = true;
                        continue;
                    }
                    if (IsWord(word, "endif"))
                    {
                        if (conditions.Count == 0) { Log.Error("Dialogue", GetDialogueLogPrefix() + "<<endif>> without <<if>>"); continue; }
                        // Popping makes the enclosing branch's state apply again to the following
                        // lines.
                        conditions.Pop();
                        continue;
                    }

                    // Commands before firstLine are skipped rather than replayed, so a set there
                    // is not applied again when a run starts mid-node.
                    if (!active || i < firstLine)
                    {
                        continue;
                    }

                    if (IsWord(word, "set"))
                    {
                        SetVariable(RestAfter(command, word));
                    }
                    else if (IsWord(word, "stop"))
                    {
                        // stop ends the node without offering its collected answers. Through
                        // result.Stop it also ends the whole dialogue.
                        result.Stop = true;
                        yield break;
                    }
                    else if (implementation.IsCustomMacro(word))
                    {
                        // The whole line goes to the macro, brackets included, with only {$name}
                        // replaced. The body waits for the macro to finish.
                        yield return implementation.RunCustomMacro(ReplaceVariablesInMacro(line));
                    }
                    else
                    {
                        // Any other command goes to the implementation without its brackets, and
                        // the body waits for it.
                        yield return implementation.RunCommand(command);
                    }
                    continue;
                }

                if (!active || i < firstLine)
                {
                    continue;
                }

                // Answers, possibly several on one line.
                var matches = OptionPattern.Matches(line);
                if (matches.Count > 0)
                {
                    // A #line key at the end of the line is shared by every answer on it. Without
                    // one, each answer gets its own generated key.
                    string optionKey = TakeLineKey(ref line);
                    foreach (System.Text.RegularExpressions.Match match in matches)
                    {
                        string inner = match.Groups[1].Value;
                        int bar = inner.IndexOf('|');
                        var option = new Option();
                        if (bar >= 0)
                        {
                            // Only the label has variables replaced; the target is used as
                            // written.
                            option.text = ReplaceVariables(inner.Substring(0, bar).Trim());
                            option.target = inner.Substring(bar + 1).Trim();
                        }
                        else
                        {
                            // A bare link leaves text null, which RunDialogue reads either as a
                            // jump or as an answer to label.
                            option.target = inner.Trim();
                        }
                        spoken++;
                        option.key = optionKey ?? MakeKey(node, spoken);
                        options.Add(option);
                    }
                    continue;
                }

                // A said line.
                string key = TakeLineKey(ref line);
                spoken++;
                // A said line without #line gets a generated key from the running count.
                key = key ?? MakeKey(node, spoken);

                string speaker = string.Empty;
                string text = line;
                int colon = line.IndexOf(':');
                // A speaker needs a colon after at least one character, followed by a space or
                // ending the line, with no SpeakerStops before it. "Bob: Hi" gives Bob and "Hi".
                // "It is 10:30" stays whole because '3' follows the colon.
                if (colon > 0 && (colon == line.Length - 1 || line[colon + 1] == ' ') && line.IndexOfAny(SpeakerStops, 0, colon) < 0)
                {
                    speaker = line.Substring(0, colon).Trim();
                    text = line.Substring(colon + 1).Trim();
                }

                // The implementation's Parse runs before variables are replaced, so it still sees
                // $names as written.
                text = ReplaceVariables(implementation.Parse(speaker, text));
                OnOptionlessChat.Invoke();
                yield return implementation.Say(speaker, text, key);
            }

            // An unclosed <<if>> is only logged, and the node's answers are still used.
            if (conditions.Count > 0)
            {
                Log.Error("Dialogue", GetDialogueLogPrefix() + "<<if>> without <<endif>> in node '" + node.title + "'");
            }
        }

        private string MakeKey(Node node, int index)
        {
            // The third counted line of node Start in file Intro gets "Intro_Start_3".
            return Filename + "_" + node.title + "_" + index;
        }

        /// <summary>
        /// Takes the line by ref so the key can be cut off it, and returns null when there is no
        /// key.
        /// </summary>
        private static string TakeLineKey(ref string line)
        {
            var match = LineKeyPattern.Match(line);
            if (!match.Success)
            {
                return null;
            }
            line = line.Substring(0, match.Index).Trim();
            return match.Groups[1].Value;
        }

        private static bool IsActive(Stack<bool[]> conditions)
        {
            // Outside any <<if>>, every line runs.
            return conditions.Count == 0 || conditions.Peek()[0];
        }

        private static string FirstWord(string command)
        {
            int space = command.IndexOf(' ');
            // "if $x > 3" gives "if"; a command with no space is its own first word.
            return space < 0 ? command : command.Substring(0, space);
        }

        private static string RestAfter(string command, string word)
        {
            // "set $x to 1" with word "set" gives "$x to 1". A command that is only the word gives
            // an empty string.
            return command.Length > word.Length ? command.Substring(word.Length).Trim() : string.Empty;
        }

        private static bool IsWord(string word, string expected)
        {
            // Command words are matched without regard to case, so <<IF ...>> and <<Set ...>>
            // work.
            return string.Equals(word, expected, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region Options

        /// <summary>
        /// Marks the index as the current choice without following it.
        /// </summary>
        public void SetCurrentOptionImmediate(int index)
        {
            // Stores the index as given. The offering loop in RunDialogue ends as soon as it is 0
            // or more.
            _chosenOption = index;
        }

        /// <summary>
        /// Takes the index-th offered answer as the choice. An index outside the answers offered is
        /// logged and leaves no choice made, so the answers are offered again.
        /// </summary>
        public IEnumerator SetCurrentOption(int index)
        {
            if (_offeredOptions == null || index < 0 || index >= _offeredOptions.Count)
            {
                Log.Error("Dialogue", GetDialogueLogPrefix() + "Answer " + index + " is not one of the " + (_offeredOptions == null ? 0 : _offeredOptions.Count) + " answers offered");
                _chosenOption = -1;
                yield break;
            }

            // Nothing is followed here; RunDialogue reads the index once RunOptions returns.
            _chosenOption = index;
        }

        #endregion

        #region Variables

        /// <summary>
        /// "$x to value", "$x = value", "$x to $x + n", "$x += n", "$x -= n". Adding to or taking
        /// from the same variable goes through AddToVar / SubtrackFromVar; anything else is set.
        /// </summary>
        private void SetVariable(string expression)
        {
            // Words are split on spaces, so "$coins to $coins + 1" gives five parts and "$coins +=
            // 2" gives three.
            string[] parts = expression.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 3 || !parts[0].StartsWith("$"))
            {
                Log.Error("Dialogue", GetDialogueLogPrefix() + "Could not read <<set " + expression + ">>");
                return;
            }

            string name = DialogueUtils.ParseVariableName(parts[0]);
            // Lowercased, so "TO" also works.
            string op = parts[1].ToLowerInvariant();

            if (op == "+=" || op == "-=")
            {
                // The rest is one amount expression, so "$x += 2 + 3" adds 5.
                ChangeVariable(name, op == "+=", string.Join(" ", parts, 2, parts.Length - 2));
                return;
            }

            if (op != "to" && op != "=")
            {
                Log.Error("Dialogue", GetDialogueLogPrefix() + "Unknown operator '" + parts[1] + "' in <<set " + expression + ">>");
                return;
            }

            // "$x to $x + 5" / "$x to $x - 5"
            if (parts.Length == 5 && (parts[3] == "+" || parts[3] == "-") && parts[2].StartsWith("$") &&
                DialogueUtils.ParseVariableName(parts[2]) == name)
            {
                // Only + or - on the same variable takes this path. "$x to $x * 2" and "$x to $y +
                // 1" are evaluated and set instead.
                ChangeVariable(name, parts[3] == "+", parts[4]);
                return;
            }

            object value;
            Type type;
            if (!Evaluate(string.Join(" ", parts, 2, parts.Length - 2), out value, out type))
            {
                Log.Error("Dialogue", GetDialogueLogPrefix() + "Could not read the value of <<set " + expression + ">>");
                return;
            }

            // The value is converted to the property's type before SetVar, so writing 5 for a
            // float property stores a float.
            ConvertToProperty(name, ref value, ref type);
            implementation.SetVar(name, value, type);
        }

        private void ChangeVariable(string name, bool add, string amountText)
        {
            object value;
            Type type;
            // The amount is evaluated and converted like a set value, then handed to AddToVar or
            // SubtrackFromVar rather than computed here.
            if (!Evaluate(amountText, out value, out type))
            {
                Log.Error("Dialogue", GetDialogueLogPrefix() + "Could not read '" + amountText + "' for $" + name);
                return;
            }

            ConvertToProperty(name, ref value, ref type);
            if (add)
            {
                implementation.AddToVar(name, value, type);
            }
            else
            {
                implementation.SubtrackFromVar(name, value, type);
            }
        }

        /// <summary>
        /// A value written for an existing property takes that property's type where it converts
        /// (5 for a float property is 5f).
        /// </summary>
        private static void ConvertToProperty(string name, ref object value, ref Type type)
        {
            GameProperty property;
            // Nothing changes for an unknown property, a property with no type, or a value already
            // of that type.
            if (!GlobalProperties.TryGetGameProperty(name, out property) || property == null || property.Type == null || property.Type == type)
            {
                return;
            }

            var target = property.Type;
            // Only these four types are converted; values for properties of any other type pass
            // through as written.
            if (target == typeof(int) || target == typeof(float) || target == typeof(bool) || target == typeof(string))
            {
                try
                {
                    value = Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                    type = target;
                }
                catch (Exception)
                {
                    // Left as written; SetVar reports the mismatch.
                }
            }
        }

        /// <summary>
        /// A literal (number, true / false, "quoted" or bare text), a $variable, or two of these
        /// joined by + - * /.
        /// </summary>
        private bool Evaluate(string expression, out object value, out Type type)
        {
            expression = expression.Trim();
            string[] parts = expression.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Exactly two space-separated operands with one operator are understood. "$x+1" is a
            // single operand, and "1 + 2 + 3" falls through to become the text "1 + 2 + 3".
            if (parts.Length == 3 && parts[1].Length == 1 && "+-*/".IndexOf(parts[1][0]) >= 0)
            {
                object left, right;
                Type leftType, rightType;
                if (Operand(parts[0], out left, out leftType) && Operand(parts[2], out right, out rightType))
                {
                    return Arithmetic(left, leftType, parts[1][0], right, rightType, out value, out type);
                }
            }

            // When either operand can't be read, the whole expression is read again as one
            // operand.
            return Operand(expression, out value, out type);
        }

        private bool Operand(string text, out object value, out Type type)
        {
            text = text.Trim();
            if (text.StartsWith("$"))
            {
                string name = DialogueUtils.ParseVariableName(text);
                // An unknown or unset variable makes the operand fail.
                value = ReadVariable(name, out type);
                return value != null;
            }

            if (text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\""))
            {
                // The quotes are removed: "\"hi\"" gives the text hi.
                value = text.Substring(1, text.Length - 2);
                type = typeof(string);
                return true;
            }

            int intValue;
            float floatValue;
            bool boolValue;
            // Tried in this order: "true" is a bool, "5" an int, "2.5" a float, and anything else,
            // such as "abc", is kept as text. The invariant culture means a decimal point is
            // always a dot.
            if (bool.TryParse(text, out boolValue))
            {
                value = boolValue;
                type = typeof(bool);
            }
            else if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue))
            {
                value = intValue;
                type = typeof(int);
            }
            else if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
            {
                value = floatValue;
                type = typeof(float);
            }
            else
            {
                value = text;
                type = typeof(string);
            }
            return true;
        }

        private static bool Arithmetic(object left, Type leftType, char op, object right, Type rightType, out object value, out Type type)
        {
            if (leftType == typeof(string) || rightType == typeof(string))
            {
                // A string on either side allows only +, which joins the two: "a" + 5 gives "a5".
                // Any other operator fails.
                value = op == '+' ? Convert.ToString(left, CultureInfo.InvariantCulture) + Convert.ToString(right, CultureInfo.InvariantCulture) : null;
                type = typeof(string);
                return value != null;
            }

            if (leftType == typeof(int) && rightType == typeof(int))
            {
                // Two ints stay an int: 7 / 2 gives 3. Dividing by 0 fails instead of throwing.
                int a = (int)left, b = (int)right;
                type = typeof(int);
                switch (op)
                {
                    case '+': value = a + b; return true;
                    case '-': value = a - b; return true;
                    case '*': value = a * b; return true;
                    default:
                        if (b == 0) { value = null; return false; }
                        value = a / b; return true;
                }
            }

            if ((leftType == typeof(int) || leftType == typeof(float)) && (rightType == typeof(int) || rightType == typeof(float)))
            {
                // An int mixed with a float gives a float: 7 / 2.0 gives 3.5.
                float a = Convert.ToSingle(left), b = Convert.ToSingle(right);
                type = typeof(float);
                switch (op)
                {
                    case '+': value = a + b; return true;
                    case '-': value = a - b; return true;
                    case '*': value = a * b; return true;
                    default: value = a / b; return true;
                }
            }

            // Bools, and any other pairing, cannot be combined.
            value = null;
            type = null;
            return false;
        }

        /// <summary>
        /// The game property's value through the implementation, or null when there is none.
        /// </summary>
        private object ReadVariable(string name, out Type type)
        {
            GameProperty property;
            type = null;
            // An unset property counts as missing. A condition on it logs an error, and $name in
            // text stays as written.
            if (string.IsNullOrEmpty(name) || !GlobalProperties.TryGetGameProperty(name, out property) || property == null || !property.IsSet())
            {
                return null;
            }

            type = property.Type;
            // The four plain types are read through the implementation; any other type uses the
            // property's own Value.
            if (type == typeof(int)) return implementation.GetVar<int>(name);
            if (type == typeof(float)) return implementation.GetVar<float>(name);
            if (type == typeof(bool)) return implementation.GetVar<bool>(name);
            if (type == typeof(string)) return implementation.GetVar<string>(name);
            return property.Value;
        }

        /// <summary>
        /// "$x" in text becomes the property's value; an unknown $name is left as written.
        /// </summary>
        private string ReplaceVariables(string text)
        {
            // Returns early when there is no $, so the regex is skipped for most lines.
            if (string.IsNullOrEmpty(text) || text.IndexOf('$') < 0)
            {
                return text;
            }

            // With coins at 4, "You have $coins coins" becomes "You have 4 coins".
            return VariablePattern.Replace(text, match =>
            {
                Type type;
                object value = ReadVariable(match.Groups[1].Value, out type);
                return value == null ? match.Value : Convert.ToString(value, CultureInfo.InvariantCulture);
            });
        }

        /// <summary>
        /// Macro arguments keep their "$name" (the implementation strips it and the executor reads
        /// the name), so only "{$name}" is replaced by its value there.
        /// </summary>
        private string ReplaceVariablesInMacro(string line)
        {
            // "<<give {$coins} $item>>" becomes "<<give 4 $item>>" when coins is 4.
            return Regex.Replace(line, @"\{\$([A-Za-z_][A-Za-z0-9_]*)\}", match =>
            {
                Type type;
                object value = ReadVariable(match.Groups[1].Value, out type);
                return value == null ? match.Value : Convert.ToString(value, CultureInfo.InvariantCulture);
            });
        }

        /// <summary>
        /// "$x", "$x op value" with op one of == != &lt; &gt; &lt;= &gt;= (or is, eq, neq, lt, gt,
        /// lte, gte), "!$x" / "not $x".
        /// </summary>
        private bool EvaluateCondition(string condition)
        {
            condition = condition.Trim();
            bool negate = false;
            // A leading "!" or "not " flips the result of the rest.
            if (condition.StartsWith("!"))
            {
                negate = true;
                condition = condition.Substring(1).Trim();
            }
            else if (condition.StartsWith("not ", StringComparison.OrdinalIgnoreCase))
            {
                negate = true;
                condition = condition.Substring(4).Trim();
            }

            string varName, op, valueText;
            // A condition that can't be split into parts is false, even when negated.
            if (!DialogueUtils.GetConditionParts(condition, out varName, out op, out valueText))
            {
                return false;
            }

            Type leftType;
            object left = ReadVariable(varName, out leftType);
            if (left == null)
            {
                Log.Error("Dialogue", GetDialogueLogPrefix() + "Unknown variable '$" + varName + "' in condition '" + condition + "'");
                // An unknown left variable gives the negation flag: "$x" is false and "!$x" is
                // true.
                return negate;
            }

            object right;
            Type rightType;
            if (!Operand(valueText, out right, out rightType))
            {
                // A right side that can't be read is treated like an unknown left variable.
                return negate;
            }

            // The operator is lowercased, so "EQ" and "Is" work.
            bool result = Compare(left, leftType, op.ToLowerInvariant(), right, rightType);
            return negate ? !result : result;
        }

        private bool Compare(object left, Type leftType, string op, object right, Type rightType)
        {
            int order;
            // Numbers compare as floats, so 3 equals 3.0. Bools order false before true.
            // Everything else compares as text without regard to case, so "Bob" equals "bob".
            bool numeric = (leftType == typeof(int) || leftType == typeof(float)) && (rightType == typeof(int) || rightType == typeof(float));
            if (numeric)
            {
                order = Convert.ToSingle(left).CompareTo(Convert.ToSingle(right));
            }
            else if (leftType == typeof(bool) && rightType == typeof(bool))
            {
                order = ((bool)left).CompareTo((bool)right);
            }
            else
            {
                order = string.Compare(Convert.ToString(left, CultureInfo.InvariantCulture), Convert.ToString(right, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
            }

            switch (op)
            {
                case "==": case "is": case "eq": return order == 0;
                case "!=": case "neq": return order != 0;
                case "<": case "lt": return order < 0;
                case ">": case "gt": return order > 0;
                case "<=": case "lte": return order <= 0;
                case ">=": case "gte": return order >= 0;
                default:
                    Log.Error("Dialogue", GetDialogueLogPrefix() + "Unknown comparison '" + op + "'");
                    return false;
            }
        }

        #endregion

        #region Statistics

        /// <summary>
        /// Sums the colour counts of every completed run whose file or starting node is keyStore
        /// (every run when keyStore is empty). False when no such run has completed.
        /// </summary>
        public bool TryGetStatistics(string keyStore, out Dictionary<string, int> overallValues, out int treesCompletedCount)
        {
            // Two matching runs with Blue 2 and Blue 3 give Blue 5 and a count of 2.
            overallValues = new Dictionary<string, int>();
            treesCompletedCount = 0;

            foreach (var tree in _completedTrees)
            {
                // The filter is compared exactly with both the file name and the starting node.
                if (!string.IsNullOrEmpty(keyStore) && tree.File != keyStore && tree.StartNode != keyStore)
                {
                    continue;
                }

                treesCompletedCount++;
                foreach (var amount in tree.Amounts)
                {
                    int sum;
                    overallValues.TryGetValue(amount.Key, out sum);
                    overallValues[amount.Key] = sum + amount.Value;
                }
            }

            return treesCompletedCount > 0;
        }

        #endregion

        #region Parsing

        private void Parse(string source)
        {
            // Line endings are unified first, so files saved with \r\n or \r parse the same.
            string[] lines = (source ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            Node node = null;
            bool inBody = false;
            var body = new StringBuilder();

            foreach (string raw in lines)
            {
                string trimmed = raw.Trim();

                // Body lines are kept as written, indentation included, until a line that trims to
                // "===".
                if (inBody)
                {
                    if (trimmed == "===")
                    {
                        // Trailing newlines are trimmed, so the last body line is not followed by
                        // an empty one.
                        node.text = body.ToString().TrimEnd('\n');
                        AddNode(node);
                        node = null;
                        inBody = false;
                        body.Length = 0;
                    }
                    else
                    {
                        body.Append(raw).Append('\n');
                    }
                    continue;
                }

                // Blank lines outside bodies are skipped and never start a node.
                if (trimmed.Length == 0)
                {
                    continue;
                }

                if (node == null)
                {
                    // The first non-blank header line starts a node. A repeated header overwrites
                    // the earlier value.
                    node = new Node { title = string.Empty, tag = string.Empty, text = string.Empty, color = NodeColor.None };
                }

                if (trimmed == "---")
                {
                    inBody = true;
                    continue;
                }

                int colon = trimmed.IndexOf(':');
                // A header line needs a colon after at least one character.
                if (colon <= 0)
                {
                    Log.Error("Dialogue", "Dialogue file '" + Filename + "': unreadable header line '" + trimmed + "'");
                    continue;
                }

                // Header names ignore case; unknown headers are ignored without a message.
                string header = trimmed.Substring(0, colon).Trim().ToLowerInvariant();
                string value = trimmed.Substring(colon + 1).Trim();
                switch (header)
                {
                    case "title":
                        node.title = value;
                        break;
                    case "tags":
                        node.tag = value;
                        break;
                    case "colorid":
                        int colour;
                        // A colorID that is not a number from 0 to 6 leaves the colour as None.
                        if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out colour) && Enum.IsDefined(typeof(NodeColor), colour))
                        {
                            node.color = (NodeColor)colour;
                        }
                        break;
                }
            }

            // Header lines after the last node that never reach "---" add no node.
            if (node != null && inBody)
            {
                // The last node may leave out its closing "===".
                node.text = body.ToString().TrimEnd('\n');
                AddNode(node);
            }
        }

        private void AddNode(Node node)
        {
            // A node without a title is logged and dropped.
            if (string.IsNullOrEmpty(node.title))
            {
                Log.Error("Dialogue", "Dialogue file '" + Filename + "' has a node with no title");
                return;
            }

            // For a repeated title the first node is kept and later ones are dropped.
            if (_nodes.ContainsKey(node.title))
            {
                Log.Error("Dialogue", "Dialogue file '" + Filename + "' has two nodes named '" + node.title + "'; the first is kept");
                return;
            }

            _nodes.Add(node.title, node);
        }

        #endregion
    }
}
