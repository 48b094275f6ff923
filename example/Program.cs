/*
 * Plays a short story in the console, with Engine supplying the frames and the mouse click. Main
 * registers its log and writer listeners and fills an inactive Managers object. It gives the
 * GameFlowManager a graph from BuildStory, whose dialogue comes from BuildDialogue, switches the
 * managers on and starts the flow. It then alternates one frame with one line of input until a log
 * message marks the end. The loop learns the flow's state only from the starts of log messages and
 * from the buttons under the menu dialog, and spoken lines reach the console through the writer's
 * End signal.
 */
using System;
using DialogueEditor;
using Fungus;
using ScriptConstants;
using UnityEngine;
using UnityEngine.UI;

// The start: does Unity's part for the game's scripts. It makes the Managers object and the
// dialogs a scene would hold, authors a short story graph as the editor would, starts the flow
// and runs frames, turning lines of standard input into the player's actions.
public static class Program
{
    private static bool ended;
    /// <summary>
    /// True between the flow's "waiting for player to call" and "player called" log messages; it
    /// only decides what an end of input does.
    /// </summary>
    private static bool waitingForCall;
    private static SayDialog say;

    public static void Main()
    {
        ended = waitingForCall = false;
        Application.logMessageReceived += (message, stack, type) =>
        {
            if (message.StartsWith("GAME OVER") || message.StartsWith("Game Flow Reached End")) ended = true;
            if (message.StartsWith("GameFlow: Waiting for player to call")) waitingForCall = true;
            if (message.StartsWith("GameFlow: Player called")) waitingForCall = false;
        };

        // The dialogs of the scene; what they show is printed, as nothing is drawn.
        say = new GameObject("SayDialog").AddComponent<SayDialog>();
        MenuDialog menu = new GameObject("MenuDialog").AddComponent<MenuDialog>();
        WriterSignals.OnWriterState += ShowLine;

        var managers = new GameObject("Managers");
        // Kept inactive while it is filled, so no manager is woken before its children are
        // parented and flowGraph is set; switching it on below wakes the whole tree with
        // everything in place.
        managers.SetActive(false);
        managers.AddComponent<GameManager>();
        managers.AddComponent<PhoneCallManager>();
        GameFlowManager flow = managers.AddComponent<GameFlowManager>();
        foreach (Type type in new[] { typeof(InventorySystem), typeof(ClueManager), typeof(CharacterManager), typeof(SaveLoadManager) })
        {
            var child = new GameObject(type.Name);
            child.transform.SetParent(managers.transform);
            child.AddComponent(type);
        }
        // awaitedCall is kept so that, at end of input, the loop can make the very call the flow
        // is waiting for.
        flow.flowGraph = BuildStory(out WaitForPhoneCallNode awaitedCall);
        managers.SetActive(true);
        Engine.Frame();

        Console.WriteLine("(Enter: go on; a number: pick an option; call <id>: phone someone)");
        flow.StartFlow();
        bool optionsShown = false;
        while (!ended)
        {
            Engine.Frame();
            Button[] options = menu.GetComponentsInChildren<Button>();
            if (ended) break;
            // Lists the options only when buttons appear after a frame with none, since
            // optionsShown stays true while any remain; a menu that stays up for five frames is
            // printed once.
            if (options.Length > 0 && !optionsShown)
            {
                for (int i = 0; i < options.Length; i++) Console.WriteLine($"  {i + 1}) {options[i].name}");
            }
            optionsShown = options.Length > 0;

            string input = Console.ReadLine();
            if (input == null)
            {
                // End of input: the first option, the awaited call, else go on.
                if (options.Length > 0) options[0].onClick.Invoke();
                else if (waitingForCall) PhoneCallManager.Instance.ReportPlayerCall(awaitedCall.targetCharacterID);
                else Engine.Click();
                continue;
            }
            input = input.Trim();
            // Input is trimmed first, so a bare "call" falls through to a click; "call  7 "
            // becomes "call  7", and Substring(5) then Trim gives "7".
            if (input.StartsWith("call ")) PhoneCallManager.Instance.ReportPlayerCall(input.Substring(5).Trim());
            else if (int.TryParse(input, out int pick) && pick >= 1 && pick <= options.Length) options[pick - 1].onClick.Invoke();
            else Engine.Click();
        }
        WriterSignals.OnWriterState -= ShowLine;
    }

    /// <summary>
    /// Say.OnEnter sets NameText before SayDialog.Say sets StoryText, and the Writer raises End at
    /// once after that, so both fields belong to the current line.
    /// </summary>
    private static void ShowLine(Writer writer, WriterState state)
    {
        if (state == WriterState.End) Console.WriteLine($"  {say.NameText}: {say.StoryText}");
    }

    // Start → Chapter → Dialogue → wait for a call → condition on a flag → Ending.
    private static GameFlowGraph BuildStory(out WaitForPhoneCallNode awaitedCall)
    {
        var graph = ScriptableObject.CreateInstance<GameFlowGraph>();
        var start = graph.AddNode<StartNode>();
        var chapter = graph.AddNode<ChapterNode>();
        chapter.chapterName = "Chapter 1";
        chapter.chapterData = ScriptableObject.CreateInstance<ChapterDataSO>();
        chapter.chapterData.timeDisplay = GameManager.DefaultYearPrefix + "1" + GameManager.DefaultYearSuffix;
        var dialogue = graph.AddNode<DialogueFlowNode>();
        dialogue.graphAsset = BuildDialogue();
        awaitedCall = graph.AddNode<WaitForPhoneCallNode>();
        awaitedCall.targetCharacterID = StoryConstants.Chapter1.Char_Father_B;
        var condition = graph.AddNode<FlowConditionNode>();
        condition.type = FlowConditionNode.ConditionType.GameFlag;
        condition.key = StoryConstants.Chapter1.Police_Reported;
        var reported = graph.AddNode<EndingNode>();
        reported.endingID = "Ch1_Police";
        reported.endingDescription = "The police take over the search.";
        var alone = graph.AddNode<EndingNode>();
        alone.endingID = "Ch1_Alone";
        alone.endingDescription = "B's father and A search on their own.";

        Link(start, "exit", chapter);
        Link(chapter, "exit", dialogue);
        Link(dialogue, "exit", awaitedCall);
        Link(awaitedCall, "exit", condition);
        Link(condition, "pass", reported);
        Link(condition, "fail", alone);
        return graph;
    }

    private static DialogueGraph BuildDialogue()
    {
        var graph = ScriptableObject.CreateInstance<DialogueGraph>();
        graph.name = "Missing";
        // Added first on purpose: DialogueGraph.Next starts at nodes[0], so this line opens the
        // dialogue.
        DialogueNode first = Line(graph, "C", "B hasn't come back since Friday.");
        DialogueNode second = Line(graph, "C", "His phone is off. Will you help me find him?");
        var choice = graph.AddNode<OptionNode>();
        choice.optionList.Add("I'll call his father.");
        choice.optionList.Add("Let's wait one more day.");
        DialogueNode help = Line(graph, "A", "I'll ring his father right away.");
        DialogueNode wait = Line(graph, "A", "Let's wait. ...No, I'd better call his father.");
        Link(first, "after", second);
        Link(second, "after", choice);
        // Port names follow DialogueGraph.Next, which asks for "optionList " plus the chosen
        // index.
        Link(choice, "optionList 0", help);
        Link(choice, "optionList 1", wait);
        return graph;
    }

    private static DialogueNode Line(DialogueGraph graph, string speaker, string text)
    {
        var line = graph.AddNode<DialogueNode>();
        line.characterName = speaker;
        line.context = text;
        return line;
    }

    private static void Link(XNode.Node from, string port, XNode.Node to)
    {
        // DialogueNode takes its input on the field named before, while nodes deriving from
        // GameFlowBaseNode are entered through "entry".
        from.GetOutputPort(port).Connect(to.GetInputPort(to is GameFlowBaseNode ? "entry" : "before"));
    }
}
