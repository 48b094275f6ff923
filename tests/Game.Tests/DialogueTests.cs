using System.Linq;
using System.Reflection;
using DialogueEditor;
using Fungus;
using Game.Puzzles.Babel;
using Game.UI.Dialogue;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DialogueTests : EngineTest
{
    private class Mark : Command
    {
        public int runs;
        public override void OnEnter() { runs++; Continue(); }
    }

    private readonly Sprite portrait = new Sprite();

    private static DialogueNode Line(DialogueGraph graph, string who, string text, XNode.NodePort from = null, Sprite sprite = null)
    {
        var line = graph.AddNode<DialogueNode>();
        line.characterName = who;
        line.context = text;
        line.sprite = sprite;
        from?.Connect(line.GetInputPort("before"));
        return line;
    }

    // Ann: Hello -> [Yes | No]; Yes -> Ann: Good, No -> Ann: Bad.
    private DialogueGraph Talk()
    {
        var graph = ScriptableObject.CreateInstance<DialogueGraph>();
        graph.name = "Talk";
        var hello = Line(graph, "Ann", "Hello", null, portrait);
        var choice = graph.AddNode<OptionNode>();
        choice.optionList.AddRange(new[] { "Yes", "No" });
        hello.GetOutputPort("after").Connect(choice.GetInputPort("before"));
        Line(graph, "Ann", "Good", choice.GetOutputPort("optionList 0"));
        Line(graph, "Ann", "Bad", choice.GetOutputPort("optionList 1"));
        return graph;
    }

    private static SayDialog Dialogs(out MenuDialog menu, Transform parent = null)
    {
        var go = new GameObject("SayDialog", typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.AddComponent<Writer>();
        var say = go.AddComponent<SayDialog>();
        say.characterImage = Make<Image>("Portrait", null, go.transform);
        menu = new GameObject("MenuDialog").AddComponent<MenuDialog>();
        return say;
    }

    private static string[] Options(MenuDialog menu) => menu.GetComponentsInChildren<Button>().Select(b => b.name).ToArray();

    private static void Choose(MenuDialog menu, string option) =>
        menu.GetComponentsInChildren<Button>().First(b => b.name == option).onClick.Invoke();

    private static void ClickOn() { Engine.Click(); Engine.Frame(); }

    private static Flowchart Chart(params (string name, Command[] commands)[] blocks)
    {
        var flowchart = new GameObject("Flowchart").AddComponent<Flowchart>();
        foreach (var (name, commands) in blocks)
        {
            var block = flowchart.gameObject.AddComponent<Block>();
            block.blockName = name;
            block.commandList.AddRange(commands);
        }
        return flowchart;
    }

    private static T Cmd<T>(System.Action<T> setup = null) where T : Command
    {
        var command = new GameObject(typeof(T).Name).AddComponent<T>();
        setup?.Invoke(command);
        return command;
    }

    private static void Link(GameFlowBaseNode from, GameFlowBaseNode to) =>
        from.GetOutputPort("exit").Connect(to.GetInputPort("entry"));

    [Fact]
    public void DialogueFlowNodePlaysACopyOfItsGraphAndTheChosenBranchThenTheFlowGoesOn()
    {
        SayDialog say = Dialogs(out MenuDialog menu);
        DialogueGraph asset = Talk();
        var flow = ScriptableObject.CreateInstance<GameFlowGraph>();
        var start = flow.AddNode<StartNode>();
        var dialogue = flow.AddNode<DialogueFlowNode>();
        dialogue.graphAsset = asset;
        var ending = flow.AddNode<EndingNode>();
        ending.endingID = "E1";
        Link(start, dialogue);
        Link(dialogue, ending);

        Make<GameFlowManager>("Flow", m => m.flowGraph = flow).StartFlow();
        Assert.Equal(("Ann", "Hello"), (say.NameText, say.StoryText));
        Assert.Same(portrait, say.characterImage.sprite);
        Engine.Frames(2);
        Assert.Empty(Options(menu));

        ClickOn();
        Assert.Equal(new[] { "Yes", "No" }, Options(menu));
        Choose(menu, "No");
        Assert.Equal("Bad", say.StoryText);
        Assert.False(menu.gameObject.activeSelf);
        Assert.DoesNotContain(logs, l => l.StartsWith("GAME OVER"));

        ClickOn();
        Assert.Contains("GAME OVER - Ending: E1 ()", logs);
        Assert.Null(asset.dialogueInfo.name);
        Assert.Empty(asset.optionInfo);

        dialogue.graphAsset = null;
        logs.Clear();
        GameFlowManager.Instance.StartFlow();
        Assert.Contains("DialogueFlowNode: No Graph Asset assigned!", logs);
        Assert.Contains("GAME OVER - Ending: E1 ()", logs);
    }

    [Fact]
    public void RunDialogueGraphPlaysInABlockAndTheBlockGoesOnAtTheGraphsEnd()
    {
        SayDialog say = Dialogs(out MenuDialog menu);
        var talk = Cmd<RunDialogueGraph>(c => c.graphAsset = Talk());
        var empty = Cmd<RunDialogueGraph>();
        Mark after = Cmd<Mark>(), afterEmpty = Cmd<Mark>();
        Flowchart chart = Chart(("Talk", new Command[] { talk, after }), ("Empty", new Command[] { empty, afterEmpty }));
        Assert.Equal("Talk", talk.GetSummary());
        Assert.Equal("Error: No graph selected", empty.GetSummary());

        chart.ExecuteBlock("Empty");
        Assert.Equal(1, afterEmpty.runs);

        chart.ExecuteBlock("Talk");
        Assert.Equal(("Ann", "Hello"), (say.NameText, say.StoryText));
        ClickOn();
        Choose(menu, "Yes");
        Assert.Equal("Good", say.StoryText);
        Assert.Equal(0, after.runs);
        ClickOn();
        Assert.Equal(1, after.runs);
    }

    private static GameObject Bubble(string name, params string[] texts)
    {
        GameObject prefab = Engine.Prefab(name);
        foreach (string text in texts)
        {
            var child = new GameObject(text);
            child.transform.SetParent(prefab.transform);
            child.AddComponent<Text>();
        }
        return prefab;
    }

    [Fact]
    public void ChatHistoryRecordsFinishedLinesAndChoicesBeforeTheSayDialog()
    {
        Transform history = new GameObject("History").transform;
        SayDialog say = Dialogs(out MenuDialog menu, history);
        var chat = say.gameObject.AddComponent<ChatDialogueHelper>();
        chat.historyContent = history;
        chat.isRightUIList = true;
        chat.chatBubblePrefab = Bubble("Bubble", "NameText", "StoryText");
        SayDialog other = Dialogs(out _);

        var graph = ScriptableObject.CreateInstance<DialogueGraph>();
        DialogueNode hi = Line(graph, "Bob", "Hi", Line(graph, "Ann", "Hello").GetOutputPort("after"));
        var choice = graph.AddNode<OptionNode>();
        choice.optionList.Add("Yes");
        hi.GetOutputPort("after").Connect(choice.GetInputPort("before"));
        Chart(("Talk", new Command[] { Cmd<RunDialogueGraph>(c => c.graphAsset = graph) })).ExecuteBlock("Talk");
        Assert.Equal("Hello", say.StoryText);
        Assert.Equal(1, history.childCount);

        other.Say("Noise", true, false, false, true, false, null, null);
        Assert.Equal(1, history.childCount);

        ClickOn();
        Assert.Equal("Hi", say.StoryText);
        Assert.Equal(2, history.childCount);
        Transform first = history.GetChild(0);
        Assert.Equal(new[] { "Ann", "Hello" }, first.GetComponentsInChildren<Text>().Select(t => t.text));
        var item = first.GetComponent<DraggableDialogueItem>();
        Assert.Equal(("Ann", "Hello"), (item.speakerName, item.dialogueText));

        ClickOn();
        chat.chatBubblePrefab = Bubble("Plain", "Label");
        Choose(menu, "Yes");
        Assert.Equal(4, history.childCount);
        Assert.Equal("Bob: Hi", history.GetChild(1).GetComponentInChildren<Text>().text);
        Transform mine = history.GetChild(2);
        Assert.Equal("Me: Yes", mine.GetComponentInChildren<Text>().text);
        Assert.Equal("Me", mine.GetComponent<DraggableDialogueItem>().speakerName);
        Assert.Same(say.transform, history.GetChild(3));

        chat.ClearHistory();
        Assert.Equal(1, history.childCount);
        Assert.Same(say.transform, history.GetChild(0));
    }

    private static CharacterBasedDialog.CharacterStyledSay StyledSay(Character who, string text) =>
        Cmd<CharacterBasedDialog.CharacterStyledSay>(c =>
        {
            typeof(Say).GetField("character", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(c, who);
            c.SetStandardText(text);
        });

    [Fact]
    public void CharacterStyledSayUsesTheStyledDialogElseSaysPlainly()
    {
        SayDialog plain = Dialogs(out _);
        Character hero = new GameObject("Hero").AddComponent<Character>(), rat = new GameObject("Rat").AddComponent<Character>();
        hero.SetStandardText("Hero");
        GameObject prefab = Engine.Prefab("HeroDialog");
        prefab.AddComponent<Writer>();
        prefab.AddComponent<SayDialog>();

        Chart(("Plain", new Command[] { StyledSay(hero, "Before") })).ExecuteBlock("Plain");
        Assert.Equal(("Hero", "Before"), (plain.NameText, plain.StoryText));

        new GameObject("Styles").AddComponent<CharacterBasedDialog>().characterStyles = new[]
        {
            new CharacterBasedDialog.CharacterStyle { character = hero, dialogPrefab = prefab },
        };
        Chart(("Styled", new Command[] { StyledSay(hero, "Styled"), StyledSay(rat, "Squeak") })).ExecuteBlock("Styled");
        var styled = GameObject.Find("HeroDialog(Clone)").GetComponent<SayDialog>();
        Assert.Equal(("Hero", "Styled"), (styled.NameText, styled.StoryText));
        Assert.Equal("Before", plain.StoryText);

        ClickOn();
        Assert.Equal("Squeak", plain.StoryText);
        Assert.Equal("Styled", styled.StoryText);
    }

    [Fact]
    public void SmartCharacterAdapterGivesTheNamedFungusCharacterItsName()
    {
        Character detective = new GameObject("Detective").AddComponent<Character>(), other = new GameObject("Other").AddComponent<Character>();
        detective.SetStandardText("???");
        var data = ScriptableObject.CreateInstance<CharacterDataSO>();
        data.characterName = "Lin";
        var adapter = new GameObject("Adapter").AddComponent<SmartCharacterAdapter>();
        adapter.characterData = data;

        foreach (string name in new[] { "Nobody", "" })
        {
            adapter.fungusCharacterName = name;
            adapter.SyncDataToFungus();
            Assert.Equal("???", detective.NameText);
        }
        adapter.fungusCharacterName = "Detective";
        adapter.SyncDataToFungus();
        Assert.Equal("Lin", detective.NameText);
        Assert.Null(other.NameText);
    }

    [Fact]
    public void GameFlowHandlerRunsItsFlowchartBlocks()
    {
        Mark sms = Cmd<Mark>(), decision = Cmd<Mark>();
        Flowchart chart = Chart(("OnReceiveSMS", new Command[] { sms }), ("FinalTrustDecision", new Command[] { decision }));
        var handler = new GameObject("Handler").AddComponent<GameFlowHandler>();

        handler.ReceiveSMS();
        Assert.Equal((1, 0), (sms.runs, decision.runs));
        handler.OnSuicideMatchSuccess();
        Assert.Equal((1, 1), (sms.runs, decision.runs));

        chart.GetComponentsInChildren<Block>().ToList().ForEach(b => b.blockName += "?");
        handler.ReceiveSMS();
        handler.OnSuicideMatchSuccess();
        Assert.Equal((1, 1), (sms.runs, decision.runs));
        Assert.Contains("[GameFlow] Flowchart block 'FinalTrustDecision' not found!", logs);
    }
}
