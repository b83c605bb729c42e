/*
 * Runs one whole dialogue through the game-event service and checks what reaches the screen and
 * the game state. BuildScene creates a panel, an answers box with four answer slots and a runner,
 * and wires their private fields by reflection. It then registers a '%' data replacer that turns
 * the key "name" into "Ada". The test fires the dialogue event and presses the input button frame
 * by frame through a flag that CheckDialogInputButton reads. It picks an answer, then checks the
 * shown text, the properties set, the macro calls, the start and complete events, the visited
 * nodes and the statistics. Last, it destroys the panel and checks that a second run leaves the
 * panel's object hidden.
 */
using System.Collections.Generic;
using System.Reflection;
using PRIBEVAN;
using TMPro;
using UnityEngine;
using Xunit;

public class DialogueTests
{
    /// <summary>
    /// Sets a private instance field the way the inspector would. GetField returns null for a
    /// missing field, so a renamed field makes SetValue throw and fails the test at setup.
    /// </summary>
    static void Link(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>The scene a dialogue runs in: a panel with text and answers, and the runner.</summary>
    static DialogueAnswers BuildScene(out TextMeshProUGUI text)
    {
        // An out parameter cannot be used inside a lambda, so the objects built in World.Start's
        // callback go through these locals first.
        TextMeshProUGUI shown = null;
        DialogueAnswers built = null;
        World.Start(null, () => built = BuildSceneObjects(out shown));
        text = shown;
        var settings = DialogueService.Instance.Settings;
        // The replacer answers "name" with "Ada" and returns any other key unchanged, which is why
        // the first line reads "Hello Ada".
        settings.GameDataSettings.AddDataReplacer('%', new DataReplacer(key => key == "name" ? "Ada" : key, (key, value) => value));
        return built;
    }

    static DialogueAnswers BuildSceneObjects(out TextMeshProUGUI text)
    {
        var panelObject = new GameObject("DialoguePanel");
        panelObject.AddComponent<CanvasGroup>();
        text = panelObject.AddComponent<TextMeshProUGUI>();
        var answersObject = new GameObject("Answers");
        // The object stays inactive while its slots and fields are linked and is activated only
        // afterwards, so the components' Awake already sees the linked references.
        answersObject.SetActive(false);
        var answers = answersObject.AddComponent<DialogueAnswers>();
        // Slot 0 becomes the single answer and slots 1 to 3 the multiple answers; each slot gets
        // its own text box.
        var slots = new DialogueAnswer[4];
        for (int i = 0; i < slots.Length; i++)
        {
            var slot = new GameObject("Answer" + i);
            slot.transform.SetParent(answersObject.transform);
            slots[i] = slot.AddComponent<DialogueAnswer>();
            Link(slots[i], "_textBox", slot.AddComponent<TextMeshProUGUI>());
        }
        Link(answers, "_canvasGroup", answersObject.AddComponent<CanvasGroup>());
        Link(answers, "_singleAnswer", slots[0]);
        Link(answers, "_multipleAnswers", new[] { slots[1], slots[2], slots[3] });
        answersObject.SetActive(true);
        var panel = panelObject.AddComponent<DialoguePanel>();
        // JSON sets the panel's serialized _name, while the references JSON cannot carry are
        // linked by reflection below.
        JsonUtility.FromJsonOverwrite("{\"_name\":\"Dialogue\"}", panel);
        Link(panel, "_uiText", text);
        Link(panel, "_dialogueAnswers", answers);
        var runner = new GameObject("Runner");
        runner.AddComponent<Dialogue>();
        runner.AddComponent<DialogueImplementation>().SetTextDelaySettings(0.03f, 0.015f, true);
        return answers;
    }

    [Fact]
    public void FiredDialogueShowsLinesSetsPropertiesRunsMacroAndFollowsTheChosenAnswer()
    {
        TextMeshProUGUI text;
        DialogueAnswers answers = BuildScene(out text);
        var cheered = new List<string>();
        DialogueService.Instance.Settings.MacroSettings.AddMacroExecutor(new MacroExecutor("cheer", tokens => cheered.Add(tokens[1]), 2));
        var events = new List<string>();
        DialogueService.Instance.RegisterForStart(() => events.Add("start"));
        DialogueService.Instance.RegisterForComplete(node => events.Add("complete " + node));
        DialogueService.Instance.RegisterForDialogueComplete(node => events.Add("dialogue complete " + node));
        bool press = false;
        // The input check reads this flag, so the test presses by setting it true for exactly one
        // frame.
        DialogueService.Instance.CheckDialogInputButton = () => press;

        GameEventService.Fire("E_ExampleDialogue", null);
        // RunUntil reports whether the condition held within its limit of 600; the extra 200
        // frames let the line finish before the exact compare.
        Assert.True(UnityStandIn.RunUntil(() => text.text.Contains("welcome aboard"), 600));
        UnityStandIn.RunFrames(200);
        Assert.Equal("Hello Ada, welcome aboard.", text.text);

        // A press shows the rest of the line at once, the next press moves on.
        for (int i = 0; i < 40 && !cheered.Contains("Guide"); i++)
        {
            press = true; UnityStandIn.RunFrame();
            press = false; UnityStandIn.RunFrames(20);
        }
        // The dialogue's lines have set Gold by now, and the cheer macro has recorded "Guide" as
        // its second token.
        Assert.Equal(15, GlobalProperties.Get<int>("Gold"));
        Assert.Contains("Guide", cheered);
        // Each pass presses for one frame and then waits 20. The loop ends on the dialogue's
        // completion and is capped at 60 presses, so a stuck dialogue fails the asserts instead of
        // hanging.
        for (int i = 0; i < 60 && !events.Contains("dialogue complete Start"); i++)
        {
            // Choosing index 1 while the question shows sends the run to Hills and not Harbour, as
            // the visited-node asserts check.
            if (text.text.Contains("Where shall we go")) answers.SelectAnswer(1);
            press = true; UnityStandIn.RunFrame();
            press = false; UnityStandIn.RunFrames(20);
        }
        // Start comes once, then the node's completion, then the whole dialogue's completion, both
        // naming the Start node.
        Assert.Equal(new[] { "start", "complete Start", "dialogue complete Start" }, events);
        Assert.Contains("Hills", Dialogue.Instance.GetVisitedNodeNames());
        Assert.DoesNotContain("Harbour", Dialogue.Instance.GetVisitedNodeNames());

        // The run's statistics count the visited nodes by colour.
        Dictionary<string, int> amounts;
        int trees;
        Assert.True(Dialogue.Instance.TryGetStatistics("Example", out amounts, out trees));
        Assert.Equal(1, trees);
        Assert.Equal(1, amounts["Blue"]);
        Assert.Equal(1, amounts["Green"]);
        Assert.Empty(UnityStandIn.Exceptions);

        // a destroyed panel is no longer shown when the next dialogue starts
        var panelObject = text.gameObject;
        // Destroy takes effect at the end of the frame, so a frame runs before the object is
        // hidden and the event fires again.
        Object.Destroy(Game.Find<AbstractDialoguePanel>());
        UnityStandIn.RunFrame();
        panelObject.SetActive(false);
        GameEventService.Fire("E_ExampleDialogue", null);
        // The first run left three events, so a count of 4 means the second run has started; the
        // panel's object must still be inactive.
        Assert.True(UnityStandIn.RunUntil(() => events.Count == 4, 600));
        Assert.False(panelObject.activeSelf);
        Assert.Empty(UnityStandIn.Exceptions);
    }
}
