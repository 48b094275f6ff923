/*
 * Builds small flow graphs in code, boots the managers into a scene and steps engine frames to
 * check how the flow manager walks nodes: linear chains, condition branches, scene loads with
 * delays, and waits on phone calls. Nodes link from their exit or named output ports to the next
 * node's entry port. SetFlagNode steps mark how far the flow got, and tests read them back through
 * the game manager's flags. Each test builds its graph, calls Boot once and then starts the flow
 * with StartFlow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Cond = FlowConditionNode.ConditionType;
using Op = FlowConditionNode.CompareOp;

public class FlowTests : EngineTest
{
    private readonly GameFlowGraph graph = ScriptableObject.CreateInstance<GameFlowGraph>();
    private readonly StartNode start;
    private GameManager gm;
    private GameFlowManager flow;

    /// <summary>
    /// Every graph begins at a StartNode made with the test instance; xUnit creates a new instance
    /// per test, so graphs are never shared.
    /// </summary>
    public FlowTests() => start = graph.AddNode<StartNode>();

    private void Boot()
    {
        // ClueManager is created under the managers object inside the setup callback, so it exists
        // before GameManager is activated.
        gm = Make<GameManager>("Managers", g => Make<ClueManager>("ClueManager", null, g.transform));
        new GameObject("SceneLoader").AddComponent<SceneLoader>();
        new GameObject("PhoneCallManager").AddComponent<PhoneCallManager>();
        flow = Make<GameFlowManager>("GameFlow", f => f.flowGraph = graph);
        // One frame lets the new components finish starting up before a test starts the flow.
        Engine.Frame();
    }

    private T Node<T>(Action<T> setup = null) where T : GameFlowBaseNode
    {
        T node = graph.AddNode<T>();
        setup?.Invoke(node);
        return node;
    }

    private SetFlagNode Flag(string name) => Node<SetFlagNode>(n => n.flagName = name);

    private static void Link(XNode.Node from, string port, XNode.Node to) =>
        from.GetOutputPort(port).Connect(to.GetInputPort("entry"));

    private static void Chain(params GameFlowBaseNode[] nodes)
    {
        for (int i = 0; i + 1 < nodes.Length; i++) Link(nodes[i], "exit", nodes[i + 1]);
    }

    private static float RunUntil(Func<bool> done)
    {
        // Steps a quarter second per frame for at most 100 frames, which is 25 seconds of game
        // time, and returns the time at which the condition first held so callers can measure
        // delays.
        for (int i = 0; i < 100 && !done(); i++) Engine.Frame(0.25f);
        Assert.True(done());
        return Time.time;
    }

    private bool Flagged(string name) => gm.GetGameFlag(name);

    private static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void LinearStoryRunsFromStartToTheEnding()
    {
        var chapter = ScriptableObject.CreateInstance<ChapterDataSO>();
        chapter.timeDisplay = "2022年 第3天";
        // The empty flag name only logs an error and the flow moves on; the ending stops the flow,
        // so after_end is never set.
        Chain(start, Node<ChapterNode>(n => n.chapterData = chapter), Flag(""), Flag("met_B"),
            Node<TimeNode>(n => n.targetTime = GlobalEnums.TimePeriod.Evening),
            Node<TimeNode>(n => n.action = TimeNode.TimeAction.AdvanceTime),
            Node<EndingNode>(n => { n.endingID = "truth"; n.endingDescription = "B lives"; }),
            Flag("after_end"));
        Boot();
        string shown = null;
        gm.OnDateStringUpdated += s => shown = s;

        flow.StartFlow();
        Engine.Frame();

        Assert.Same(chapter, gm.currentChapter);
        Assert.Equal("2022年 第3天", shown);
        Assert.Equal(shown, gm.overrideDateString);
        Assert.Contains("GameFlow: Cannot set flag - GameManager missing or flag name empty", logs);
        Assert.True(Flagged("met_B"));
        // Setting Evening and then advancing time leaves the game in the morning of day 2.
        Assert.Equal(2, gm.currentDay);
        Assert.Equal(GlobalEnums.TimePeriod.Morning, gm.currentTime);
        Assert.Contains("GAME OVER - Ending: truth (B lives)", logs);
        Assert.False(Flagged("after_end"));
        Assert.DoesNotContain("Game Flow Reached End (No more nodes).", logs);
    }

    [Fact]
    public void ConditionGoesDownPassOrFailByFlagVariableAndClue()
    {
        var cond = Node<FlowConditionNode>();
        Link(start, "exit", cond);
        Link(cond, "pass", Flag("pass"));
        Link(cond, "fail", Flag("fail"));
        Boot();
        string Outcome(Action<FlowConditionNode> set)
        {
            set(cond);
            // Clearing both result flags and restarting lets one graph cover every case; the node
            // keeps earlier settings, so each case changes only what differs.
            gm.gameFlags.Remove("pass");
            gm.gameFlags.Remove("fail");
            flow.StartFlow();
            Engine.Frame();
            return Flagged("pass") ? "pass" : Flagged("fail") ? "fail" : null;
        }

        Assert.Equal("fail", Outcome(c => { c.type = Cond.GameFlag; c.key = "door_open"; }));
        // A missing flag counts as false, so expecting false takes the pass branch.
        Assert.Equal("pass", Outcome(c => c.expectedFlagValue = false));
        gm.SetGameFlag("door_open", true);
        Assert.Equal("fail", Outcome(c => { }));
        Assert.Equal("pass", Outcome(c => c.expectedFlagValue = true));

        gm.SetGameVariable("trust", 5);
        Assert.Equal("pass", Outcome(c => { c.type = Cond.GameVariable; c.key = "trust"; c.comparisonValue = 5; }));
        // With trust at 5: Greater than 5 fails, Less than 5 fails, Less than 6 passes, Greater
        // than 4 passes, then Equal to 4 fails.
        Assert.Equal("fail", Outcome(c => c.operation = Op.Greater));
        Assert.Equal("fail", Outcome(c => c.operation = Op.Less));
        Assert.Equal("pass", Outcome(c => c.comparisonValue = 6));
        Assert.Equal("pass", Outcome(c => { c.operation = Op.Greater; c.comparisonValue = 4; }));
        Assert.Equal("fail", Outcome(c => c.operation = Op.Equal));

        Assert.Equal("fail", Outcome(c => { c.type = Cond.HasClue; c.key = "knife"; }));
        var knife = ScriptableObject.CreateInstance<ClueDataSO>();
        knife.clueId = "knife";
        gm.clueManager.AddClue(knife);
        Assert.Equal("pass", Outcome(c => { }));
    }

    [Fact]
    public void SceneStepsWaitForTheirSceneAndDelay()
    {
        Chain(start, Node<SceneLoadNode>(n => { n.sceneName = GlobalEnums.SceneName.MapScene; n.delayAfterLoad = 1f; }),
            Flag("arrived"),
            Node<WaitForSceneNode>(n => { n.targetScene = GlobalEnums.SceneName.MapScene; n.delayAfterLoad = 0.5f; }),
            Flag("settled"),
            Node<WaitForSceneNode>(n => { n.targetScene = GlobalEnums.SceneName.ExploreScene; n.delayAfterLoad = 0f; }),
            Flag("explored"),
            Node<SceneLoadNode>(n => { n.sceneName = GlobalEnums.SceneName.HomeScene; n.waitForLoad = false; }),
            Flag("leaving"));
        Boot();

        flow.StartFlow();
        Assert.Contains("开始加载场景: MapScene", logs);
        float loaded = RunUntil(() => Scene == "MapScene");
        Assert.False(Flagged("arrived"));
        float arrived = RunUntil(() => Flagged("arrived"));
        // The flag after the load appears exactly delayAfterLoad, 1 second, after the scene became
        // active, and the wait node then adds its own 0.5 seconds; quarter-second frames keep both
        // exact to three places.
        Assert.Equal(1f, arrived - loaded, 3);
        Assert.False(Flagged("settled"));
        float settled = RunUntil(() => Flagged("settled"));
        Assert.Equal(0.5f, settled - arrived, 3);

        Engine.Frames(4);
        SceneManager.LoadScene("HomeScene");
        Engine.Frames(4);
        Assert.Equal("HomeScene", Scene);
        // The wait for ExploreScene ignores other scene loads, so loading HomeScene leaves the
        // flow waiting.
        Assert.False(Flagged("explored"));

        SceneManager.LoadScene("ExploreScene");
        RunUntil(() => Flagged("explored"));
        // With waitForLoad false the flow reaches leaving at once while the old scene is still
        // active; HomeScene becomes active only later.
        Assert.True(Flagged("leaving"));
        Assert.Equal("ExploreScene", Scene);
        RunUntil(() => Scene == "HomeScene");
    }

    [Fact]
    public void PhoneStepsGoOnOnlyForTheCalledCharacter()
    {
        var branch = Node<PhoneCallBranchNode>(n => n.branches = new List<string> { "bob", "carol" });
        Chain(start, Node<WaitForPhoneCallNode>(n => n.targetCharacterID = "alice"), branch);
        Link(branch, "branches 0", Flag("bob"));
        Link(branch, "branches 1", Flag("carol"));
        Boot();
        PhoneCallManager phone = PhoneCallManager.Instance;
        const string branchWaits = "GameFlow: Waiting for phone call branch...";

        flow.StartFlow();
        // Neither Alice with a capital letter nor bob matches the awaited id, so matching is case
        // sensitive and nothing advances.
        phone.ReportPlayerCall("Alice");
        phone.ReportPlayerCall("bob");
        Engine.Frame();
        Assert.DoesNotContain(branchWaits, logs);

        phone.ReportPlayerCall("alice");
        // The matching call advances the flow into the branch node synchronously, with no frame
        // stepped.
        Assert.Contains(branchWaits, logs);
        // A repeat call to alice and a call to a name not in branches pick no branch.
        phone.ReportPlayerCall("alice");
        phone.ReportPlayerCall("dave");
        Engine.Frame();
        Assert.False(Flagged("bob") || Flagged("carol"));

        phone.ReportPlayerCall("carol");
        // Calling carol follows branch port 1 at once.
        Assert.True(Flagged("carol"));
        Assert.False(Flagged("bob"));
    }
}
