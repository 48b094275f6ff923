using System.Collections.Generic;
using System.Linq;
using Game.Puzzles.Babel;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class BabelTests : EngineTest
{
    // The canvas sits at (400, 300); the rings' centre is (200, 100) in it, (600, 400) on screen.
    private static readonly Vector2 Centre = new Vector2(600, 400);
    private readonly RectTransform canvas;

    public BabelTests()
    {
        canvas = (RectTransform)new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).transform;
        canvas.position = new Vector3(400, 300, 0);
    }

    private static RectTransform Rect(string name, Transform parent, float x = 0, float y = 0)
    {
        var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        rect.SetParent(parent, false);
        rect.anchoredPosition = new Vector2(x, y);
        return rect;
    }

    private static Vector2 At(float degrees, float radius = 100) =>
        Centre + new Vector2(Mathf.Cos(degrees * Mathf.Deg2Rad), Mathf.Sin(degrees * Mathf.Deg2Rad)) * radius;

    private static void Near(Vector3 expected, Vector3 actual) =>
        Assert.True((expected - actual).magnitude < 0.01f, $"expected {expected}, got {actual}");

    private static PointerEventData Pointer(Vector2 position, Vector2 delta = default) =>
        new PointerEventData { position = position, delta = delta };

    // Runes at 90, 210 and 330 degrees around the centre.
    private static List<RuneNode> Runes(Transform ring, float radius, params string[] ids) =>
        ids.Select((id, i) => Make<RuneNode>(id, n =>
        {
            n.runeID = id;
            n.transform.localPosition = At(90 + 120 * i, radius) - Centre;
        }, ring)).ToList();

    private static void AssertLine(Transform lines, int index, RuneNode from, RuneNode to, Color color)
    {
        Transform line = lines.GetChild(index);
        Assert.True(line.gameObject.activeSelf);
        Near((from.transform.position + to.transform.position) / 2, line.position);
        Assert.Equal(color, line.GetComponent<Image>().color);
    }

    private RotatableRing Ring(System.Action<RotatableRing> setup = null) => Make<RotatableRing>("Ring", r =>
    {
        ((RectTransform)r.transform).anchoredPosition = new Vector2(200, 100);
        r.onRotationChanged = new UnityEvent();
        setup?.Invoke(r);
    }, canvas);

    // Begin, one drag step per angle after the first, end: as the EventSystem sends them.
    private static void Turn(RotatableRing ring, params float[] angles)
    {
        Vector2 last = At(angles[0]);
        ring.OnBeginDrag(Pointer(last));
        foreach (float angle in angles.Skip(1))
        {
            ring.OnDrag(Pointer(At(angle), At(angle) - last));
            last = At(angle);
        }
        ring.OnEndDrag(Pointer(last));
    }

    [Fact]
    public void AlignedMiddleRunesShowColouredLinesAndThreeFullMatchesSolveThePuzzle()
    {
        RectTransform inner = Rect("Inner", canvas, 200, 100), middle = Rect("Middle", canvas, 200, 100);
        RectTransform outer = Rect("Outer", canvas, 200, 100), lines = Rect("Lines", canvas);
        Rect("Stale", lines);
        GameObject prefab = Engine.Prefab("Line");
        prefab.AddComponent<UILineConnector>();
        prefab.AddComponent<Image>();
        List<RuneNode> ins = Runes(inner, 100, "a", "b", "x");
        List<RuneNode> mids = Runes(middle, 200, "a", "b", "c");
        List<RuneNode> outs = Runes(outer, 300, "a", "b", "c");
        BabelPuzzleManager puzzle = Make<BabelPuzzleManager>("Babel", m =>
        {
            m.innerNodes = ins;
            m.middleNodes = mids;
            m.outerNodes = outs;
            m.linePrefab = prefab;
            m.lineContainer = lines;
            m.centerPosition = new Vector2(200, 100);
            m.angleTolerance = 5;
            m.defaultColor = Color.red;
            m.matchColor = Color.cyan;
        }, canvas);

        Engine.Frame();
        Assert.Equal(6, lines.childCount);
        Assert.DoesNotContain(lines.Cast<Transform>(), t => t.name == "Stale");
        AssertLine(lines, 0, ins[0], mids[0], Color.cyan);
        AssertLine(lines, 1, mids[0], outs[0], Color.cyan);
        AssertLine(lines, 2, ins[1], mids[1], Color.cyan);
        AssertLine(lines, 4, ins[2], mids[2], Color.red);
        AssertLine(lines, 5, mids[2], outs[2], Color.red);
        Assert.False(puzzle.isSolved);

        middle.localRotation = Quaternion.Euler(0, 0, 4);
        Engine.Frame();
        AssertLine(lines, 0, ins[0], mids[0], Color.cyan);
        AssertLine(lines, 1, mids[0], outs[0], Color.cyan);

        middle.localRotation = Quaternion.Euler(0, 0, 6);
        Engine.Frame();
        Assert.All(lines.Cast<Transform>(), t => Assert.False(t.gameObject.activeSelf));

        // Seen from the manager at (400, 300), the runes at 90 degrees are not in line.
        middle.localRotation = Quaternion.identity;
        puzzle.useTransformAsCenter = true;
        Engine.Frame();
        Assert.False(lines.GetChild(0).gameObject.activeSelf);
        puzzle.transform.position = Centre;
        Engine.Frame();
        AssertLine(lines, 0, ins[0], mids[0], Color.cyan);
        Assert.False(puzzle.isSolved);

        ins[2].runeID = "c";
        Engine.Frame();
        Assert.True(puzzle.isSolved);
        Assert.Contains("Babel Puzzle Solved!", logs);
        AssertLine(lines, 4, ins[2], mids[2], puzzle.solvedColor);
        Assert.All(lines.Cast<Transform>(), t => Assert.Equal(puzzle.solvedColor, t.GetComponent<Image>().color));

        Vector3 lineAt = lines.GetChild(0).position;
        middle.localRotation = Quaternion.Euler(0, 0, 30);
        ins[1].runeID = "z";
        Engine.Frames(2);
        Assert.All(lines.Cast<Transform>(), t => Assert.True(t.gameObject.activeSelf));
        Assert.Equal(lineAt, lines.GetChild(0).position);
        Assert.Equal(puzzle.solvedColor, lines.GetChild(2).GetComponent<Image>().color);
        Assert.Single(logs, "Babel Puzzle Solved!");
    }

    [Fact]
    public void DraggedRingTurnsWithThePointerThenSnapsWhileUprightRunesKeepTheirRotation()
    {
        int changes = 0;
        RotatableRing ring = Ring();
        ring.onRotationChanged.AddListener(() => changes++);
        RuneNode rune = Make<RuneNode>("Rune", n =>
        {
            n.keepUpright = true;
            n.transform.localPosition = new Vector3(100, 0, 0);
            n.transform.localRotation = Quaternion.Euler(0, 0, 20);
        }, ring.transform);
        RuneNode plain = Make<RuneNode>("Plain", null, ring.transform);

        Turn(ring, 0, 30, 50);
        Assert.Equal(2, changes);
        Assert.Equal(50f, ring.transform.localEulerAngles.z, 2);
        Near(At(50), rune.transform.position);

        Engine.Frame(0.02f);
        Assert.InRange(ring.transform.localEulerAngles.z, 50.5f, 59.5f);
        Engine.Frames(60, 0.02f);
        Assert.Equal(60f, ring.transform.localEulerAngles.z, 2);
        Near(At(60), rune.transform.position);
        Assert.Equal(20f, rune.transform.rotation.eulerAngles.z, 2);
        Assert.Equal(60f, plain.transform.rotation.eulerAngles.z, 2);
    }

    [Fact]
    public void LockedOrInertRingsIgnoreDragsAndCounterClockwiseOnlyRingsTurnOneWay()
    {
        int changes = 0;
        RotatableRing ring = Ring(r => r.allowCounterClockwiseOnly = true);
        ring.onRotationChanged.AddListener(() => changes++);

        Turn(ring, 0, -30);
        Assert.Equal(0f, ring.transform.localEulerAngles.z, 2);
        Turn(ring, 0, 30);
        Assert.Equal(30f, ring.transform.localEulerAngles.z, 2);

        changes = 0;
        ring.isLocked = true;
        Turn(ring, 30, 70);
        Engine.Frame();
        Assert.Equal(30f, ring.transform.localEulerAngles.z, 2);

        ring.isLocked = false;
        ring.isInteractable = false;
        Turn(ring, 0, 50);
        Assert.Equal(30f, ring.transform.localEulerAngles.z, 2);
        Assert.Equal(0, changes);
    }

    [Fact]
    public void DroppingALineWithTheKeywordRenamesTheRuneAndTheBubbleReturnsToItsList()
    {
        RectTransform list = Rect("History", canvas, -300, 0);
        RuneNode rune = Make<RuneNode>("Rune", n => { n.runeID = "unknown"; n.runeMeaning = "?"; }, canvas);
        var target = rune.gameObject.AddComponent<RuneDropTarget>();
        target.matchKeyword = "";
        target.targetRuneID = "tower";
        target.newMeaning = "A tower";

        void DragLine(string text)
        {
            var bubble = new GameObject("Bubble", typeof(RectTransform));
            bubble.transform.SetParent(list, false);
            var item = bubble.AddComponent<DraggableDialogueItem>();
            item.Setup("Ann", text);
            item.OnBeginDrag(Pointer(new Vector2(100, 300)));
            item.OnDrag(Pointer(new Vector2(400, 300), new Vector2(300, 0)));
            Assert.Same(canvas, bubble.transform.parent);
            target.OnDrop(Pointer(new Vector2(400, 300)));
            item.OnEndDrag(Pointer(new Vector2(400, 300)));
            Assert.Same(list, bubble.transform.parent);
        }

        DragLine("The tower fell at dawn");
        Assert.Equal("unknown", rune.runeID);

        target.matchKeyword = "tower";
        DragLine("Rain again today");
        Assert.Equal("unknown", rune.runeID);
        Assert.Equal("?", rune.runeMeaning);

        DragLine("The tower fell at dawn");
        Assert.Equal("tower", rune.runeID);
        Assert.Equal("A tower", rune.runeMeaning);
    }

    [Fact]
    public void HoveringARuneShowsItsHighlightAndMeaningAboveItUntilThePointerLeaves()
    {
        RectTransform panel = Rect("Panel", canvas);
        Text text = Make<Text>("Text", null, panel);
        Make<RuneTooltipUI>("Tooltip", t =>
        {
            t.tooltipPanel = panel.gameObject;
            t.tooltipText = text;
            t.panelRect = panel;
            t.offset = new Vector2(0, 40);
        }, canvas);
        RuneNode rune = Make<RuneNode>("Rune", n =>
        {
            n.runeMeaning = "Tower";
            n.highlightImage = Make<Image>("Glow", null, n.transform);
            n.transform.localPosition = new Vector3(100, 0, 0);
        }, canvas);
        GameObject glow = rune.highlightImage.gameObject;
        Assert.False(panel.gameObject.activeSelf);
        Assert.False(glow.activeSelf);

        rune.OnPointerEnter(Pointer(new Vector2(500, 300)));
        Assert.True(glow.activeSelf);
        Assert.True(panel.gameObject.activeSelf);
        Assert.Equal("Tower", text.text);
        Near(new Vector3(500, 340, 0), panel.position);

        rune.OnPointerExit(Pointer(new Vector2(0, 0)));
        Assert.False(glow.activeSelf);
        Assert.False(panel.gameObject.activeSelf);
    }

    [Fact]
    public void LineSpansTwoPointsFromTheFirstToTheSecond()
    {
        RectTransform box = Rect("Lines", canvas);
        box.localScale = new Vector3(2, 2, 1);
        UILineConnector line = Make<UILineConnector>("Line", l => l.gameObject.AddComponent<Image>(), box);
        var rect = (RectTransform)line.transform;
        Transform a = Rect("A", canvas, 10, 10), b = Rect("B", canvas, 40, 50);

        line.Setup(a, b, false);
        Near(new Vector3(425, 330, 0), rect.position);
        Assert.Equal(50f, rect.sizeDelta.x * rect.lossyScale.x, 2);
        Assert.Equal(line.lineWidth, rect.sizeDelta.y);
        Near(new Vector3(0.6f, 0.8f, 0), rect.rotation * new Vector3(1, 0, 0));
        Assert.Equal(line.defaultColor, line.GetComponent<Image>().color);

        line.Setup(b, a, true);
        Near(new Vector3(-0.6f, -0.8f, 0), rect.rotation * new Vector3(1, 0, 0));
        Assert.Equal(line.matchedColor, line.GetComponent<Image>().color);
    }
}
