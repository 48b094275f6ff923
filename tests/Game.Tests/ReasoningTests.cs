/*
 * Exercises the reasoning puzzle system through ordered scripts. Helper factories build clue,
 * item, combination and puzzle assets, which tests drive through ReasoningManager directly, a flow
 * node, the ReasoningPanelUI buttons, and the list, arc, card, flow handler and debugger
 * components. Object creation, frame stepping, input and the captured log lines come from the
 * EngineTest base (Make, Engine, logs). Within a test, each assertion depends on the list, slot,
 * stock and flag state left by the steps before it.
 */
using System.Collections.Generic;
using System.Linq;
using Fungus;
using Game.UI.Effects;
using Game.UI.Layout;
using Game.UI.Reasoning;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ReasoningTests : EngineTest
{
    /// <summary>
    /// Builds a clue whose id is "id_" plus the name and whose description is the name plus "
    /// text". By default it is consumable, stocked once and investigable. The panel test relies on
    /// that description when it expects "R text" after investigating A yields R.
    /// </summary>
    private static ClueDataSO Clue(string name, bool consumable = true, int stock = 1, bool investigate = true)
    {
        var c = ScriptableObject.CreateInstance<ClueDataSO>();
        c.clueId = "id_" + name;
        c.clueName = name;
        c.description = name + " text";
        c.isConsumable = consumable;
        c.initialStock = stock;
        c.canInvestigate = investigate;
        return c;
    }

    /// <summary>
    /// Items default to non-consumable, so they stay listed after use unless a test passes
    /// consumable: true, as the key does.
    /// </summary>
    private static InventoryDataSO Item(string name, bool consumable = false)
    {
        var i = ScriptableObject.CreateInstance<InventoryDataSO>();
        i.itemId = "id_" + name;
        i.itemName = name;
        i.isConsumable = consumable;
        return i;
    }

    /// <summary>
    /// Sorts the mixed argument list by type into clue inputs and item inputs; an argument of any
    /// other type is dropped. The output goes through "as" casts, so a clue output leaves
    /// outputItem null, an item output leaves output null, and a null output leaves both null.
    /// </summary>
    private static ReasoningCombination Combo(object output, params object[] inputs) => new ReasoningCombination
    {
        inputs = inputs.OfType<ClueDataSO>().ToList(),
        inputItems = inputs.OfType<InventoryDataSO>().ToList(),
        output = output as ClueDataSO,
        outputItem = output as InventoryDataSO,
    };

    /// <summary>
    /// The title "Case" is the text the debugger test expects after "Current Puzzle:". Tests that
    /// never expect a solve pass a null final conclusion.
    /// </summary>
    private static ReasoningPuzzleSO Puzzle(int slots, ClueDataSO final, List<ClueDataSO> start, params ReasoningCombination[] combos)
    {
        var p = ScriptableObject.CreateInstance<ReasoningPuzzleSO>();
        p.title = "Case";
        p.slotCount = slots;
        p.finalConclusion = final;
        p.startingNodes = start;
        p.combinations = combos.ToList();
        return p;
    }

    /// <summary>
    /// Each call makes a separate manager object. The flow node and flow handler tests never hand
    /// it over, so those components reach the manager on their own.
    /// </summary>
    private static ReasoningManager Manager() => new GameObject("Reasoning").AddComponent<ReasoningManager>();

    private static T Child<T>(Transform parent, string name) where T : Component
    {
        // The RectTransform is created with the object so UI components and anchoredPosition reads
        // work. SetParent with false keeps the local values instead of the world position.
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    private static void Near(float x, float y, Transform t)
    {
        // The cast needs t to carry a RectTransform, as every Child object does. Both axes are
        // compared to two decimal places.
        Vector2 p = ((RectTransform)t).anchoredPosition;
        Assert.Equal(x, p.x, 2);
        Assert.Equal(y, p.y, 2);
    }

    [Fact]
    public void FlowNodeStartsItsPuzzleAndGoesOnOnceWhenTheConclusionIsMade()
    {
        var graph = ScriptableObject.CreateInstance<GameFlowGraph>();
        var node = graph.AddNode<ReasoningFlowNode>();
        var next = graph.AddNode<ReasoningFlowNode>();
        node.GetOutputPort("onSuccess").Connect(next.GetInputPort("input"));
        ClueDataSO a = Clue("A"), b = Clue("B", consumable: false), final = Clue("Final");
        node.puzzleData = Puzzle(3, final, new List<ClueDataSO> { a, b }, Combo(final, a, b));
        var done = new List<GameFlowNode>();

        // Executing before any ReasoningManager exists returns null and adds nothing to done.
        Assert.Null(node.Execute(done.Add));
        ReasoningManager rm = Manager();
        Assert.Null(rm.currentPuzzle);
        // The second node has no puzzle, so executing it starts nothing and adds nothing to done.
        next.Execute(done.Add);
        Assert.Null(rm.currentPuzzle);

        // Executing while a manager exists ties the node's onSuccess target to solving; the puzzle
        // itself is then started explicitly on the manager.
        node.Execute(done.Add);
        rm.StartPuzzle(node.puzzleData);
        Assert.Same(node.puzzleData, rm.currentPuzzle);
        Assert.Equal(new[] { a, b }, rm.GetAvailableNodes());
        // A with B matches the only combination, whose output is the final conclusion. A is
        // consumable and leaves the list, B is not and stays, and the callback receives the node
        // wired to onSuccess.
        rm.AddNodeToSlot(a);
        rm.AddNodeToSlot(b);
        Assert.DoesNotContain(a, rm.GetAvailableNodes());
        Assert.Equal(new GameFlowNode[] { next }, done);

        // Solving again still adds the final clue, but done keeps a single entry, so the node
        // continues only once.
        rm.AddNodeToAvailable(a);
        rm.AddNodeToSlot(a);
        rm.AddNodeToSlot(b);
        Assert.Contains(final, rm.GetAvailableNodes());
        Assert.Single(done);
    }

    [Fact]
    public void SlottedEntriesThatMatchACombinationUseUpStockAndGiveItsOutput()
    {
        // A GameManager must exist for the combination's trigger flag to be stored and read back.
        GameManager gm = new GameObject("GM").AddComponent<GameManager>();
        ReasoningManager rm = Manager();
        ClueDataSO a = Clue("A", stock: 2), b = Clue("B", consumable: false), d = Clue("D"), mid = Clue("Mid"), final = Clue("Final");
        InventoryDataSO key = Item("Key", consumable: true), note = Item("Note");
        // The first combination takes clue A plus the key item, yields both Mid and the Note item,
        // and sets a flag. The second takes B with Mid and yields the final conclusion.
        ReasoningCombination first = Combo(mid, a, key);
        first.outputItem = note;
        first.triggerFlag = "door_open";
        rm.StartPuzzle(Puzzle(2, final, new List<ClueDataSO> { a, b, d }, first, Combo(final, b, mid)));
        rm.AddInventoryToAvailable(key);
        int solved = 0;
        rm.OnPuzzleSolved += () => solved++;

        // Mid is not available yet, so slotting it does nothing. B and D then fill both slots, and
        // A is refused with the "Slots full!" log.
        rm.AddNodeToSlot(mid);
        rm.AddNodeToSlot(b);
        rm.AddNodeToSlot(d);
        rm.AddNodeToSlot(a);
        Assert.Equal(new object[] { b, d }, rm.GetActiveSlots());
        Assert.Contains("Slots full!", logs);
        rm.RemoveNodeFromSlot(b);
        rm.RemoveNodeFromSlot(d);

        // Slot order does not matter: key then A matches the first combination. A had stock 2 and
        // stays listed with one left, the consumable key leaves the inventory and Note replaces
        // it, Mid is appended last, and the slots are cleared.
        rm.AddNodeToSlot(key);
        rm.AddNodeToSlot(a);
        Assert.Empty(rm.GetActiveSlots());
        Assert.Equal(new[] { a, b, d, mid }, rm.GetAvailableNodes());
        Assert.Equal(new[] { note }, rm.GetAvailableInventory());
        Assert.True(gm.GetGameFlag("door_open"));
        // Mid is not the final conclusion, so OnPuzzleSolved has not fired.
        Assert.Equal(0, solved);

        // Mid is consumed and the non-consumable B stays. The final conclusion is appended and
        // fires OnPuzzleSolved exactly once.
        rm.AddNodeToSlot(mid);
        rm.AddNodeToSlot(b);
        Assert.Equal(new[] { a, b, d, final }, rm.GetAvailableNodes());
        Assert.Equal(1, solved);

        // A's second use empties its stock of 2, so it leaves the list and a new Mid is appended.
        // The event count stays at 1 because only Mid was produced.
        rm.AddInventoryToAvailable(key);
        rm.AddNodeToSlot(a);
        rm.AddNodeToSlot(key);
        Assert.Equal(new[] { b, d, final, mid }, rm.GetAvailableNodes());
        Assert.Equal(1, solved);

        // Used up and added again, each starts its stock afresh.
        rm.AddNodeToAvailable(a);
        rm.AddInventoryToAvailable(key);
        rm.AddInventoryToAvailable(key);
        rm.AddNodeToSlot(a);
        rm.AddNodeToSlot(key);
        Assert.Contains(a, rm.GetAvailableNodes());
        Assert.Contains(key, rm.GetAvailableInventory());
    }

    [Fact]
    public void InvestigatingRunsTheCombinationMadeOfThatEntryAlone()
    {
        // This puzzle has no final conclusion; only single-entry combinations answer an
        // investigation.
        ReasoningManager rm = Manager();
        ClueDataSO x = Clue("X"), y = Clue("Y"), fromX = Clue("FromX"), fromLens = Clue("FromLens");
        InventoryDataSO lens = Item("Lens");
        rm.StartPuzzle(Puzzle(3, null, new List<ClueDataSO> { x, y },
            Combo(Clue("Both"), x, y), Combo(Clue("YLens"), y, lens), Combo(fromX, x), Combo(fromLens, lens)));

        // Y appears only in two-entry combinations, so investigating it returns null and leaves Y
        // listed.
        Assert.Null(rm.TryInvestigate(y));
        // X yields FromX and, being consumable, leaves the list. The lens item yields FromLens
        // even though it was never added to the available inventory.
        Assert.Same(fromX, rm.TryInvestigate(x));
        Assert.Same(fromLens, rm.TryInvestigate(lens));
        Assert.Equal(new[] { y, fromX, fromLens }, rm.GetAvailableNodes());
    }

    private static ReasoningSlotUI Slot(Transform root, int i) => root.GetChild(i).GetComponent<ReasoningSlotUI>();

    /// <summary>
    /// Builds a slot prefab whose Button and "Highlight" selection image are the parts the panel
    /// test presses and inspects.
    /// </summary>
    private static GameObject SlotPrefab(string name)
    {
        GameObject prefab = Engine.Prefab(name);
        prefab.AddComponent(typeof(RectTransform));
        ReasoningSlotUI slot = prefab.AddComponent<ReasoningSlotUI>();
        slot.button = prefab.AddComponent<Button>();
        slot.selectionImage = Child<Image>(prefab.transform, "Highlight");
        return prefab;
    }

    [Fact]
    public void PanelListsSelectsInvestigatesCombinesAndMatchesThroughItsButtons()
    {
        ReasoningManager rm = Manager();
        // A and B are non-consumable, so they stay listed through every combination. B also cannot
        // be investigated, which produces the no-more-information message below.
        ClueDataSO a = Clue("A", consumable: false), b = Clue("B", consumable: false, investigate: false);
        ClueDataSO r = Clue("R"), m = Clue("M"), final = Clue("F");
        InventoryDataSO k = Item("K"), l = Item("L");
        // R comes from A alone, M from B with item L, and the final conclusion from R, B and M
        // together.
        rm.StartPuzzle(Puzzle(3, final, new List<ClueDataSO> { a, b }, Combo(r, a), Combo(m, b, l), Combo(final, r, b, m)));
        rm.AddInventoryToAvailable(k);
        rm.AddInventoryToAvailable(l);

        Canvas canvas = new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>();
        canvas.scaleFactor = 2;
        Transform ui = canvas.transform;
        VerticalListLayout clues = Make<VerticalListLayout>("Clues", v => v.autoDistribute = false, ui);
        VerticalListLayout items = Make<VerticalListLayout>("Items", v => v.autoDistribute = false, ui);
        DraggableLockBar bar = Make<DraggableLockBar>("LockBar", null, ui);
        Button action = Child<Button>(ui, "Action"), match = Child<Button>(ui, "Match"), close = Child<Button>(ui, "Close");
        Text text = Child<Text>(ui, "ResultText");
        GameObject result = text.gameObject;
        result.SetActive(false);
        ReasoningPanelUI panel = Make<ReasoningPanelUI>("ReasoningPanel", p =>
        {
            p.clueListRoot = clues.transform;
            p.inventoryListRoot = items.transform;
            p.clueSlotPrefab = SlotPrefab("Clue");
            p.inventorySlotPrefab = SlotPrefab("Inventory");
            p.actionButton = action;
            p.lockBar = bar;
            p.matchButtonRoot = match.gameObject;
            p.matchButton = match;
            p.resultPanel = result;
            p.resultText = text;
            p.resultCloseButton = close;
        }, ui);

        // One row is made per entry, named after the prefab and the entry, in list order: clues
        // under one root, items under the other.
        Assert.Equal(new[] { "Clue_A", "Clue_B" }, clues.transform.Cast<Transform>().Select(t => t.name));
        Assert.Equal(new[] { "Inventory_K", "Inventory_L" }, items.transform.Cast<Transform>().Select(t => t.name));
        // With nothing selected, the action button stays hidden.
        Assert.False(action.gameObject.activeSelf);
        Engine.Frame();
        // Before the lock bar is dragged, matching finds nothing and shows the failure text in the
        // result panel. Close then hides that panel.
        match.onClick.Invoke();
        Assert.True(result.activeSelf);
        Assert.Equal("不成功：证据之间没有任何关系。", text.text);
        close.onClick.Invoke();
        Assert.False(result.activeSelf);
        // After a 220 downward drag and one frame, matching succeeds and M is appended as the
        // third clue row.
        bar.OnDrag(new PointerEventData { delta = new Vector2(0, -220) });
        Engine.Frame();
        match.onClick.Invoke();
        Assert.Equal("匹配成功！", text.text);
        Assert.Equal("Clue_M", clues.transform.GetChild(2).name);
        close.onClick.Invoke();
        // A further 200 downward drag hides the match button's root object.
        bar.OnDrag(new PointerEventData { delta = new Vector2(0, -200) });
        Engine.Frame();
        Assert.False(match.gameObject.activeSelf);

        // One click on A selects it, lights only its highlight and shows the action button. A
        // second click on the already selected row investigates it directly.
        Slot(clues.transform, 0).button.onClick.Invoke();
        Assert.True(Slot(clues.transform, 0).selectionImage.gameObject.activeSelf);
        Assert.False(Slot(clues.transform, 1).selectionImage.gameObject.activeSelf);
        Assert.True(action.gameObject.activeSelf);
        Slot(clues.transform, 0).button.onClick.Invoke();
        // The result text is R's description, and R is appended as row 3 after A, B and M. The
        // selection is cleared, so the action button hides again.
        Assert.True(result.activeSelf);
        Assert.Equal("R text", text.text);
        Assert.Equal("Clue_R", clues.transform.GetChild(3).name);
        Assert.False(action.gameObject.activeSelf);
        close.onClick.Invoke();

        // B cannot be investigated, so the action reports a fixed message. B stays selected, as
        // the three-way match below shows.
        Slot(clues.transform, 1).button.onClick.Invoke();
        action.onClick.Invoke();
        Assert.Equal("没有更多信息了。", text.text);
        close.onClick.Invoke();
        // Selecting M alongside B hides the action button, yet onClick.Invoke still runs its
        // listeners. B with M matches no combination, so the no-link message appears.
        Slot(clues.transform, 2).button.onClick.Invoke();
        Assert.False(action.gameObject.activeSelf);
        action.onClick.Invoke();
        Assert.Equal("这些线索之间没有联系。", text.text);
        close.onClick.Invoke();

        // Adding R completes R, B and M, which matches the final combination at once: R and M are
        // consumed, B stays, F is appended and the result panel opens.
        Slot(clues.transform, 3).button.onClick.Invoke();
        Assert.Equal(new[] { "Clue_A", "Clue_B", "Clue_F" }, clues.transform.Cast<Transform>().Select(t => t.name));
        Assert.True(result.activeSelf);
        // Close first hides the result panel. Pressed again with no result showing, it closes the
        // whole panel.
        close.onClick.Invoke();
        Assert.True(panel.gameObject.activeSelf);
        close.onClick.Invoke();
        Assert.False(panel.gameObject.activeSelf);
    }

    [Fact]
    public void ListsLayOutScrollAndCascadeTheirChildren()
    {
        // With autoDistribute on, the three active rows share the 1000 container. The spare 1000 −
        // 3×100 = 700 splits into four gaps of 175, giving rows at −175, −450 and −725, each 275
        // apart; the inactive row 1 takes no space.
        VerticalListLayout list = Make<VerticalListLayout>("List", v => { v.containerHeight = 1000; v.itemHeight = 100; });
        for (int i = 0; i < 4; i++) Child<Image>(list.transform, "Row" + i);
        list.transform.GetChild(1).gameObject.SetActive(false);
        list.RebuildLayout();
        Near(0, -175, list.transform.GetChild(0));
        Near(0, -450, list.transform.GetChild(2));
        Near(0, -725, list.transform.GetChild(3));
        // Indices count active rows only, so the row at −450 (child 2) is index 1. −700, just
        // above the third row at −725, already gives index 2.
        Assert.Equal(1, list.GetItemIndexAtPosition(-450));
        Assert.Equal(2, list.GetItemIndexAtPosition(-700));

        list.autoDistribute = false;
        // The scroller is only 220 high against 100-high rows; the test sees the scroll index
        // range from 0 to 1.
        LayoutScroller scroller = Make<LayoutScroller>("Scroller", s => { s.targetLayout = list; ((RectTransform)s.transform).sizeDelta = new Vector2(0, 220); });
        // One downward wheel step raises the index to 1 and moves the second active row (child 2)
        // to the top.
        Engine.Scroll(-1);
        Engine.Frame();
        Assert.Equal(1f, list.ScrollIndex, 3);
        Near(0, 0, list.transform.GetChild(2));
        // With looping on, stepping past 1 wraps to 0 and stepping back from 0 wraps to 1. With
        // looping off, five steps down stay clamped at 1.
        Engine.Scroll(-1);
        Engine.Frame();
        Assert.Equal(0f, list.ScrollIndex, 3);
        Engine.Scroll(1);
        Engine.Frame();
        Assert.Equal(1f, list.ScrollIndex, 3);
        scroller.loopScroll = false;
        Engine.Scroll(-5);
        Engine.Frame();
        Assert.Equal(1f, list.ScrollIndex, 3);

        // Time scale is zero while the cascade runs, yet it still finishes, so its timing does not
        // use scaled time. The scale is restored to 1 afterwards.
        Time.timeScale = 0;
        CascadeAnimation cascade = Make<CascadeAnimation>("Cascade", c => { Child<Image>(c.transform, "A"); Child<Image>(c.transform, "B"); c.animationDuration = 0.2f; });
        Transform first = cascade.transform.GetChild(0), second = cascade.transform.GetChild(1);
        // Children start at zero scale. After one frame the first has begun to fade in while the
        // second has not, so entries are staggered; four more frames complete both.
        Assert.Equal(Vector3.zero, second.localScale);
        Engine.Frame();
        Assert.True(first.GetComponent<CanvasGroup>().alpha > 0);
        Assert.Equal(0f, second.GetComponent<CanvasGroup>().alpha);
        Engine.Frames(4);
        Assert.Equal(1f, second.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(Vector3.one, second.localScale);
        Time.timeScale = 1;

        // Cards sit on a circle of radius 100, 90° apart, going clockwise from the top: (0,100),
        // (100,0), (0,−100).
        CurvedLayoutGroup arc = Make<CurvedLayoutGroup>("Arc", g => { g.radius = 100; g.angleSpacing = 90; g.enableScroll = true; g.maxVisibleItems = 1; });
        for (int i = 0; i < 3; i++) Child<Image>(arc.transform, "Card" + i);
        Engine.Frame();
        Near(0, 100, arc.transform.GetChild(0));
        Near(100, 0, arc.transform.GetChild(1));
        Near(0, -100, arc.transform.GetChild(2));
        // One wheel step down brings card 1 to the top. Three more steps only reach card 2, the
        // last, so the arc does not scroll past its end.
        Engine.Scroll(-1);
        Engine.Frame();
        Near(0, 100, arc.transform.GetChild(1));
        Engine.Scroll(-3);
        Engine.Frame();
        Near(0, 100, arc.transform.GetChild(2));
    }

    [Fact]
    public void NodeCardShowsItsClueAndHandsItToTheCallbackOnClick()
    {
        ReasoningNodeUI card = Make<ReasoningNodeUI>("Card", n =>
        {
            n.titleText = Child<Text>(n.transform, "Title");
            n.iconImage = Child<Image>(n.transform, "Icon");
            n.backgroundImage = Child<Image>(n.transform, "Background");
        });
        ClueDataSO doubt = Clue("Doubt"), fact = Clue("Fact");
        doubt.reasoningType = ReasoningType.Doubt;
        // A Doubt clue with a sprite checks the icon and the red background; a Conclusion clue
        // checks the green one.
        doubt.clueImage = new Sprite();
        fact.reasoningType = ReasoningType.Conclusion;
        var clicked = new List<ClueDataSO>();

        card.Setup(doubt, clicked.Add);
        Assert.Equal("Doubt", card.titleText.text);
        Assert.Same(doubt.clueImage, card.iconImage.sprite);
        Assert.Equal(new Color(0.8f, 0.3f, 0.3f), card.backgroundImage.color);
        // Each click passes the clue from the latest Setup to that Setup's callback, so the list
        // collects doubt, then fact.
        card.OnPointerClick(new PointerEventData());
        card.Setup(fact, clicked.Add);
        Assert.Equal(new Color(0.3f, 0.8f, 0.4f), card.backgroundImage.color);
        card.OnPointerClick(new PointerEventData());
        Assert.Equal(new[] { doubt, fact }, clicked);
    }

    /// <summary>
    /// A Fungus command that logs a marker and calls Continue, so the test can see when the block
    /// runs and the block can finish.
    /// </summary>
    private class LogCommand : Command
    {
        public override void OnEnter()
        {
            Debug.Log("SMS shown");
            Continue();
        }
    }

    [Fact]
    public void AnonymousCallAddsTheAlarmClueThenRunsTheSmsBlockAndThePanelOpens()
    {
        ReasoningManager rm = Manager();
        var flowchart = new GameObject("Flowchart").AddComponent<Flowchart>();
        Block block = flowchart.gameObject.AddComponent<Block>();
        block.blockName = "OnReceiveSMS";
        block.commandList.Add(flowchart.gameObject.AddComponent<LogCommand>());
        GameObject reasoningPanel = new GameObject("Panel");
        reasoningPanel.SetActive(false);
        // The reasoning panel is registered under ReasoningPanel so that OpenReasoningPanel can
        // find and activate it.
        Make<UIManager>("UI", u => u.panels.Add(new UIManager.UIPanel { name = GlobalEnums.UIPanelName.ReasoningPanel, panelObject = reasoningPanel }));
        ClueDataSO alarm = Clue("Alarm");
        GameFlowHandler handler = Make<GameFlowHandler>("Handler", h => h.alarmCallClue = alarm);

        // The call adds the alarm clue at once. The OnReceiveSMS block runs only after more than
        // 2.0 s and no later than 2.5 s of frames.
        handler.ReceiveAnonymousCall();
        Assert.Equal(new[] { alarm }, rm.GetAvailableNodes());
        Engine.Frames(4, 0.5f);
        Assert.DoesNotContain("SMS shown", logs);
        Engine.Frame(0.5f);
        Assert.Contains("SMS shown", logs);

        handler.OpenReasoningPanel();
        Assert.True(reasoningPanel.activeSelf);
    }

    [Fact]
    public void DebuggerReportsOnStartWhenAskedAndWhenItsKeyGoesDown()
    {
        // The flag met_b and the puzzle's clue and item give each section of the report something
        // to print.
        GameManager gm = new GameObject("GM").AddComponent<GameManager>();
        gm.SetGameFlag("met_b", true);
        ReasoningManager rm = Manager();
        rm.StartPuzzle(Puzzle(3, null, new List<ClueDataSO> { Clue("Alarm") }));
        rm.AddInventoryToAvailable(Item("Phone"));
        // Quiet skips the start report. Loud makes one on its first frame, and no second report
        // follows on the next frame.
        Make<GameFlowDebugger>("Quiet", d => d.checkOnStart = false);
        GameFlowDebugger loud = Make<GameFlowDebugger>("Loud");
        List<string> Reports() => logs.Where(l => l.StartsWith("=== GAME FLOW DEBUG REPORT")).ToList();

        Engine.Frame();
        string report = Assert.Single(Reports());
        // No UIManager was created, so the report marks it MISSING.
        foreach (string part in new[] { "ReasoningManager: OK", "UIManager: MISSING", "Current Puzzle: Case", " - Alarm (ID: id_Alarm)", " - Phone (ID: id_Phone)", " - met_b: True" })
            Assert.Contains(part, report);
        Engine.Frame();
        Assert.Single(Reports());
        // With Loud destroyed, the single extra report after the back-quote key comes from Quiet.
        Object.Destroy(loud);
        Engine.PressKey(KeyCode.BackQuote);
        Engine.Frame();
        Assert.Equal(2, Reports().Count);
    }
}
