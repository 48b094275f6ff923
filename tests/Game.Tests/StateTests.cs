/*
 * Tests for the game's state-keeping managers, run in the EngineTest harness. They cover flags,
 * variables, time and scene tracking, condition checks, clues, inventory, character relations,
 * save and load, chapter endings, dialogue events and task nodes. Managers builds the game's
 * manager hierarchy and runs one frame before a test uses it. Asset creates ScriptableObjects and
 * can register them under a resource path, so managers can find them by id. Tests that look things
 * up by id create their assets before calling Managers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StateTests : EngineTest
{
    // The game's arrangement: a root "Managers" with GameManager, its sub-managers as children.
    private static GameManager Managers(Action<GameManager> setup = null)
    {
        var root = new GameObject("Managers");
        // The root starts inactive so that every child and its sub-manager exists and is parented
        // before any component on the root or the children receives Unity's activation callbacks
        // at the SetActive(true) below.
        root.SetActive(false);
        GameManager gm = root.AddComponent<GameManager>();
        foreach (Type type in new[] { typeof(InventorySystem), typeof(ClueManager), typeof(CharacterManager), typeof(SaveSystem) })
        {
            var child = new GameObject(type.Name);
            child.transform.SetParent(root.transform);
            // AddComponent(Type) is the non-generic overload, which lets the four sub-manager
            // types be added from one loop.
            child.AddComponent(type);
        }
        root.SetActive(true);
        // The setup callback runs after activation but before the frame below, so tests can fill
        // fields such as a database array on the new components in that window.
        setup?.Invoke(gm);
        Engine.Frame();
        return gm;
    }

    private static T Asset<T>(string resourcePath, Action<T> setup) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        setup(asset);
        // With a null path the asset is only held in memory, so managers can reach it only through
        // a direct reference or a database list, as the clue and character tests do.
        if (resourcePath != null) Engine.AddResource(resourcePath, asset);
        return asset;
    }

    /// <summary>
    /// Each clue uses its id as its name; clues go under "Clues" unless another path, or null, is
    /// given.
    /// </summary>
    private static ClueDataSO Clue(string id, string path = "Clues") => Asset<ClueDataSO>(path, c => { c.clueId = id; c.clueName = id; });
    private static InventoryDataSO Item(string id, bool consumable = false) =>
        Asset<InventoryDataSO>("Items", i => { i.itemId = id; i.itemName = id; i.isConsumable = consumable; });
    /// <summary>
    /// The chapter numbers become involvedChapters, which the chapter queries in the character test
    /// read, and the secret text is the id followed by " secret".
    /// </summary>
    private static CharacterDataSO Character(string id, string path, params int[] chapters) =>
        Asset<CharacterDataSO>(path, c => { c.characterId = id; c.characterName = id; c.secret = id + " secret"; c.involvedChapters = chapters.ToList(); });

    /// <summary>
    /// With the defaults a condition asks for presence or truth (boolValue true), and integer
    /// conditions compare with Equal against 0 unless i and op are given.
    /// </summary>
    private static DialogueCondition Cond(ConditionType type, string name = null, bool b = true, int i = 0,
        ComparisonOperator op = ComparisonOperator.Equal, string s = null) =>
        new DialogueCondition { type = type, variableName = name, boolValue = b, intValue = i, comparison = op, stringValue = s };

    [Fact]
    public void GameManagerKeepsFlagsVariablesTimeDateAndScene()
    {
        GameManager gm = Managers();
        // An unset flag reads false and an unset variable reads 0, rather than failing.
        Assert.False(gm.GetGameFlag("Door"));
        Assert.Equal(0, gm.GetGameVariable("Coins"));
        gm.SetGameFlag("Door", true);
        gm.SetGameVariable("Coins", 5);
        // A second set overwrites the first, so Coins ends at 7, not 12.
        gm.SetGameVariable("Coins", 7);
        Assert.True(gm.GetGameFlag("Door"));
        Assert.Equal(7, gm.GetGameVariable("Coins"));

        var times = new List<(int, GlobalEnums.TimePeriod)>();
        var dates = new List<string>();
        gm.OnTimeUpdated += (day, time) => times.Add((day, time));
        gm.OnDateStringUpdated += dates.Add;
        // SetTime fires OnTimeUpdated once with day 1. Two advances then go Afternoon to Evening
        // and Evening to the next day's Morning, which moves the day from 1 to 2.
        gm.SetTime(GlobalEnums.TimePeriod.Afternoon);
        gm.AdvanceTime();
        gm.AdvanceTime();
        Assert.Equal(new[] { (1, GlobalEnums.TimePeriod.Afternoon), (1, GlobalEnums.TimePeriod.Evening), (2, GlobalEnums.TimePeriod.Morning) }, times);
        Assert.Equal("Morning", gm.GetTimePeriodString());
        // The date string is handed straight to OnDateStringUpdated, with one event per call.
        gm.SetDateString("2022年 第3天");
        Assert.Equal(new[] { "2022年 第3天" }, dates);

        // The current scene updates only after a frame. A scene name that is not in the SceneName
        // enum leaves the last known scene, MapScene, in place.
        SceneManager.LoadScene("MapScene");
        Engine.Frame();
        Assert.Equal(GlobalEnums.SceneName.MapScene, gm.GetCurrentScene());
        SceneManager.LoadScene("NotAGameScene");
        Engine.Frame();
        Assert.Equal(GlobalEnums.SceneName.MapScene, gm.GetCurrentScene());
    }

    [Fact]
    public void GameStateManagerTracksStateAndResets()
    {
        GameStateManager state = Make<GameStateManager>("GameState");
        Assert.Same(state, GameStateManager.Instance);
        // CheckFlag compares the flag with the expected value, so an unset flag passes a check for
        // false.
        Assert.True(state.CheckFlag("Met", false));
        state.SetFlag("Met", true);
        Assert.True(state.CheckFlag("Met", true));
        Assert.False(state.CheckFlag("Met", false));
        state.SetVariable("Score", 4);
        Assert.Equal(4, state.GetVariable("Score"));
        Assert.Equal(0, state.GetVariable("Missing"));
        state.AddQuestProgress();
        state.AddQuestProgress(2);
        Assert.Equal(3, state.currentQuestProgress);
        state.UnlockMapArea("Park");
        // A repeated unlock is stored once, so the list holds a single "Park".
        state.UnlockMapArea("Park");
        Assert.Equal(new[] { "Park" }, state.unlockedMapAreas);
        Assert.True(state.IsMapAreaUnlocked("Park"));
        state.SetCurrentScene(GlobalEnums.SceneName.MapScene);
        state.isPaused = true;

        // The reset clears flags, variables, quest progress and unlocked areas, returns the scene
        // to HomeScene and unpauses.
        state.ResetGameState();
        Assert.False(state.GetFlag("Met"));
        Assert.Equal(0, state.GetVariable("Score"));
        Assert.Equal(0, state.currentQuestProgress);
        Assert.False(state.IsMapAreaUnlocked("Park"));
        Assert.Equal(GlobalEnums.SceneName.HomeScene, state.GetCurrentScene());
        Assert.False(state.isPaused);
    }

    [Fact]
    public void ConditionsMustAllHoldAgainstTheGameState()
    {
        Item("key");
        Clue("letter");
        Character("anna", "Characters");
        GameManager gm = Managers();
        gm.inventorySystem.AddItemById("key");
        gm.clueManager.AddClueById("letter");
        // Anna's affection is set to 30, and the operator table below tests against that value.
        gm.characterManager.ModifyAffection("anna", 30);
        GameStateManager state = Make<GameStateManager>("GameState");
        state.SetFlag("Met", true);
        ConditionEvaluator evaluator = Make<ConditionEvaluator>("Conditions", e =>
        {
            e.gameStateManager = state;
            e.clueManager = gm.clueManager;
            e.characterManager = gm.characterManager;
            e.currentDay = 3;
            e.timeOfDay = "Evening";
        });
        // Local helper that turns the condition arguments into the list that CheckConditions
        // takes.
        bool Check(params DialogueCondition[] conditions) => evaluator.CheckConditions(conditions.ToList());

        // An empty list holds, since every condition must hold and there are none.
        Assert.True(Check());
        // A condition with b false asks for absence, so the unset flag "Other" passes.
        Assert.True(Check(Cond(ConditionType.Flag, "Met"), Cond(ConditionType.Flag, "Other", false)));
        Assert.False(Check(Cond(ConditionType.Flag, "Met", false)));
        Assert.True(Check(Cond(ConditionType.Item, "key"), Cond(ConditionType.Item, "rope", false)));
        Assert.False(Check(Cond(ConditionType.Item, "rope")));
        Assert.True(Check(Cond(ConditionType.Clue, "letter"), Cond(ConditionType.Clue, "photo", false)));
        Assert.False(Check(Cond(ConditionType.Clue, "photo")));
        // One failing condition makes the whole list fail, even when the others hold.
        Assert.False(Check(Cond(ConditionType.Flag, "Met"), Cond(ConditionType.Clue, "photo")));

        // Each operator is checked once where it holds and once just past its edge against
        // affection 30. For example, Greater 29 holds because 30 > 29, but Greater 30 fails.
        var operators = new (ComparisonOperator op, int value, bool holds)[]
        {
            (ComparisonOperator.Equal, 30, true), (ComparisonOperator.Equal, 31, false),
            (ComparisonOperator.NotEqual, 31, true), (ComparisonOperator.NotEqual, 30, false),
            (ComparisonOperator.Greater, 29, true), (ComparisonOperator.Greater, 30, false),
            (ComparisonOperator.GreaterOrEqual, 30, true), (ComparisonOperator.GreaterOrEqual, 31, false),
            (ComparisonOperator.Less, 31, true), (ComparisonOperator.Less, 30, false),
            (ComparisonOperator.LessOrEqual, 30, true), (ComparisonOperator.LessOrEqual, 29, false),
        };
        foreach (var (op, value, holds) in operators)
            Assert.True(holds == Check(Cond(ConditionType.Affection, "anna", i: value, op: op)), $"{op} {value}");

        // Trust was never changed, so it sits at the default 50 that the character test also
        // expects.
        Assert.True(Check(Cond(ConditionType.Trust, "anna", i: 50)));
        Assert.False(Check(Cond(ConditionType.Trust, "anna", i: 50, op: ComparisonOperator.Greater)));
        Assert.True(Check(Cond(ConditionType.Day, i: 3, op: ComparisonOperator.GreaterOrEqual)));
        Assert.False(Check(Cond(ConditionType.Day, i: 3, op: ComparisonOperator.Less)));
        Assert.True(Check(Cond(ConditionType.TimeOfDay, s: "Evening")));
        // The time-of-day match is case-sensitive against the evaluator's timeOfDay string.
        Assert.False(Check(Cond(ConditionType.TimeOfDay, s: "evening")));

        // With the inventory object destroyed, even a negated item condition fails. Setting
        // clueManager to null does the same for clue conditions, so a missing source counts as
        // failure, not as absence.
        UnityEngine.Object.Destroy(gm.inventorySystem.gameObject);
        Assert.False(Check(Cond(ConditionType.Item, "rope", false)));
        evaluator.clueManager = null;
        Assert.False(Check(Cond(ConditionType.Clue, "photo", false)));
    }

    [Fact]
    public void CluesComeFromResourcesAndListAndCombinationsAddTheirResult()
    {
        ClueDataSO note = Clue("note");
        // Key and answer are never registered as resources; key is reachable only through the
        // clueDatabase set in the setup callback.
        ClueDataSO key = Clue("key", null);
        ClueDataSO answer = Clue("answer", null);
        note.isCombinable = true;
        note.combinations = new[] { new ClueCombination { requiredClues = new List<ClueDataSO> { note, key }, resultClue = answer } };
        GameManager gm = Managers(m => m.clueManager.clueDatabase = new[] { key });
        ClueManager clues = gm.clueManager;

        clues.AddClueById("note");
        // An unknown id is ignored without adding anything.
        clues.AddClueById("nothing");
        Assert.True(clues.HasClue("note"));
        Assert.Same(note, clues.GetClue("note").clueData);
        Assert.Null(clues.GetClue("key"));
        // The combination needs both note and key, and key has not been found yet, so no answer is
        // produced and nothing is saved to slot 0.
        clues.CheckClueCombinations();
        Assert.False(clues.HasClue("answer"));
        Assert.False(SaveSystem.Instance.HasSave(0));

        clues.AddClueById("key");
        // Adding note again does not duplicate it, so only note and key are counted.
        clues.AddClue(note);
        Assert.Equal(2, clues.GetAllFoundClues().Count);
        // Now that both required clues are held, the result clue is added and the game is saved to
        // slot 0, under persistentDataPath/Saves/game_save_0.save.
        clues.CheckClueCombinations();
        Assert.True(clues.HasClue("answer"));
        Assert.True(SaveSystem.Instance.HasSave(0));
        string saved = File.ReadAllText(Path.Combine(Application.persistentDataPath, "Saves", "game_save_0.save"));
        Assert.Contains("\"answer\"", saved);
    }

    [Fact]
    public void InventoryAddsUsesAndRemovesItemsWithinItsSlots()
    {
        InventoryDataSO key = Item("key");
        InventoryDataSO potion = Item("potion", true);
        InventorySystem inventory = Managers().inventorySystem;
        // Three slots: key plus two potion entries fill them, so the later AddItem(key) is
        // refused.
        inventory.maxInventorySlots = 3;

        Assert.True(inventory.AddItemById("key"));
        // Sword has no registered asset, so adding it by id fails.
        Assert.False(inventory.AddItemById("sword"));
        Assert.True(inventory.AddItemById("potion"));
        Assert.True(inventory.AddItem(potion));
        Assert.False(inventory.AddItem(key));
        Assert.Equal(3, inventory.GetAllItems().Count);
        Assert.True(inventory.HasItem(potion));
        Assert.False(inventory.HasItem("sword"));

        // The consumable potion is used up one entry at a time: after the first use one entry is
        // left, and after the second none.
        inventory.UseItem(potion);
        Assert.True(inventory.HasItem("potion"));
        inventory.UseItem(potion);
        Assert.False(inventory.HasItem("potion"));
        // Using a non-consumable item keeps it.
        inventory.UseItem(key);
        Assert.True(inventory.HasItem("key"));
        Assert.True(inventory.RemoveItem(key));
        // Removing an item that is already gone returns false.
        Assert.False(inventory.RemoveItem(key));
        Assert.False(inventory.HasItem(key));
    }

    [Fact]
    public void CharactersKeepClampedRelationsAndSecrets()
    {
        Character("anna", "Characters", 1, 2);
        // Ben is known only through the characterDatabase, while anna comes from resources.
        CharacterDataSO ben = Character("ben", null, 2);
        CharacterManager characters = Managers(m => m.characterManager.characterDatabase = new[] { ben }).characterManager;
        var changes = new List<string>();
        characters.OnAffectionChanged += (id, v) => changes.Add($"a {id} {v}");
        characters.OnTrustChanged += (id, v) => changes.Add($"t {id} {v}");
        characters.OnSuspicionChanged += (id, v) => changes.Add($"s {id} {v}");
        characters.OnSecretRevealed += (id, secret) => changes.Add($"secret {id} {secret}");

        // Trust starts at 50 for a character that has not been touched yet.
        Assert.Equal(50, characters.GetTrust("ben"));
        // Affection is clamped to -100..100, so +150 gives 100 and -250 then gives -100. Trust and
        // suspicion are clamped to 0..100: 50+60 is stored as 100, then -200 gives 0. Events
        // report the clamped values.
        characters.ModifyAffection("anna", 150);
        characters.ModifyAffection("anna", -250);
        characters.ModifyTrust("anna", 60);
        characters.ModifyTrust("anna", -200);
        characters.AddSuspicion("anna", 120);
        characters.AddSuspicion("anna", -150);
        // An unknown character raises no event, and a second reveal of the same secret raises none
        // either.
        characters.ModifyAffection("nobody", 5);
        characters.RevealSecret("anna");
        characters.RevealSecret("anna");
        Assert.Equal(new[] { "a anna 100", "a anna -100", "t anna 100", "t anna 0", "s anna 100", "s anna 0", "secret anna anna secret" }, changes);
        Assert.True(characters.IsSecretRevealed("anna", "anna secret"));

        // The arguments change affection, trust and suspicion in that order. Anna: -100+10 = -90,
        // trust 0-10 clamped to 0. Ben: affection 10, trust 50-10 = 40, suspicion 5.
        characters.BatchModifyValues(new List<string> { "anna", "ben" }, 10, -10, 5);
        Assert.Equal(new[] { -90, 10 }, new[] { characters.GetAffection("anna"), characters.GetAffection("ben") });
        Assert.Equal(new[] { 0, 40 }, new[] { characters.GetTrust("anna"), characters.GetTrust("ben") });
        Assert.Equal(5, characters.GetSuspicion("ben"));
        // Anna is in chapters 1 and 2 and ben only in 2, so chapter 1 lists anna alone and chapter
        // 2 lists both.
        Assert.Equal(new[] { "anna" }, characters.GetCharactersInChapter(1).Select(c => c.characterId));
        Assert.Equal(2, characters.GetCharactersInChapter(2).Count);

        // Resetting one character restores 0/50/0 and clears its revealed secrets. Other
        // characters are untouched until ResetAllCharacterStates.
        characters.ResetCharacterState("anna");
        Assert.Equal((0, 50, 0), (characters.GetAffection("anna"), characters.GetTrust("anna"), characters.GetSuspicion("anna")));
        Assert.Empty(characters.GetRevealedSecrets("anna"));
        Assert.Equal(10, characters.GetAffection("ben"));
        characters.ResetAllCharacterStates();
        Assert.Equal((0, 50, 0), (characters.GetAffection("ben"), characters.GetTrust("ben"), characters.GetSuspicion("ben")));

        // The constructor takes id, affection, trust and suspicion. Each value maps to a text
        // label through thresholds, which these points exercise; the one-argument form checks the
        // label for affection -61.
        var state = new CharacterState("x", 45, 19, 60);
        Assert.Equal(("友好", "不信任", "怀疑"), (state.GetAffectionLevel(), state.GetTrustLevel(), state.GetSuspicionLevel()));
        state = new CharacterState("x", -10, 80, 20);
        Assert.Equal(("轻微反感", "完全信任", "略微可疑"), (state.GetAffectionLevel(), state.GetTrustLevel(), state.GetSuspicionLevel()));
        Assert.Equal("憎恨", new CharacterState("x", -61).GetAffectionLevel());
    }

    [Fact]
    public void SavedGameLoadsBackIntoAFreshGame()
    {
        // A fresh temporary folder per run keeps save files from other runs out of the slot
        // checks.
        string dir = Path.Combine(Path.GetTempPath(), "state-save-" + Guid.NewGuid().ToString("N"));
        Engine.persistentDataPath = dir;
        GameManager Build()
        {
            Item("key");
            Clue("letter");
            Character("anna", "Characters");
            return Managers();
        }
        GameManager gm = Build();
        gm.SetGameFlag("Met", true);
        gm.SetGameVariable("Coins", 7);
        gm.characterManager.ModifyAffection("anna", 25);
        gm.inventorySystem.AddItemById("key");
        gm.clueManager.AddClueById("letter");
        SceneManager.LoadScene("MapScene");
        Engine.Frame();

        SaveSystem saves = SaveSystem.Instance;
        saves.SaveGame(2);
        Assert.True(File.Exists(Path.Combine(dir, "Saves", "game_save_2.save")));
        Assert.True(saves.HasSave(2));
        Assert.False(saves.HasSave(3));
        // Loading a slot with no save returns false.
        Assert.False(saves.LoadGame(3));
        saves.autoSaveSlot = 5;
        // AutoSave writes to autoSaveSlot, so the file lands in slot 5.
        saves.AutoSave();
        Assert.True(File.Exists(Path.Combine(dir, "Saves", "game_save_5.save")));

        Engine.Reset();
        // The path is set again after Reset so the new game reads the same folder as the first
        // one.
        Engine.persistentDataPath = dir;
        // Build creates new assets and managers, so the flag starts unset until the load.
        gm = Build();
        Assert.False(gm.GetGameFlag("Met"));
        Assert.True(SaveSystem.Instance.LoadGame(2));
        // The checks run after this frame, so a scene change started by the load has taken effect
        // when the active scene name is read.
        Engine.Frame();
        Assert.True(gm.GetGameFlag("Met"));
        Assert.Equal(7, gm.GetGameVariable("Coins"));
        Assert.Equal(25, gm.characterManager.GetAffection("anna"));
        Assert.True(gm.inventorySystem.HasItem("key"));
        Assert.True(gm.clueManager.HasClue("letter"));
        Assert.Equal("MapScene", SceneManager.GetActiveScene().name);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void ChapterEndingsFollowTheFlagsRecordTheEndingAndAutosave()
    {
        GameManager gm = Managers();
        int saves = 0;
        SaveSystem.Instance.OnSaveCompleted += () => saves++;
        // The ending node's outputs ending1 to ending4 are wired to four target nodes, so
        // targets[n-1] is the node that Execute returns for ending n.
        var graph = ScriptableObject.CreateInstance<GameFlowGraph>();
        ChapterEndingNode ending = graph.AddNode<ChapterEndingNode>();
        var targets = new List<ChapterEndingNode>();
        for (int n = 1; n <= 4; n++)
        {
            ChapterEndingNode target = graph.AddNode<ChapterEndingNode>();
            ending.GetOutputPort($"ending{n}").Connect(target.GetInputPort("input"));
            targets.Add(target);
        }

        // Each case lists a chapter, the flags set and the ending number expected. Chapter 1
        // checks sealing and contact, with participation next and ending 4 when nothing is set. In
        // chapter 2, rescue and help without participation give ending 4.
        var cases = new (int chapter, string[] flags, int expected)[]
        {
            (1, new[] { "Ch1_Institution_Sealed", "Ch1_C_Contacted" }, 2),
            (1, new[] { "Ch1_Institution_Sealed" }, 1),
            (1, new[] { "PlayerParticipated" }, 3),
            (1, new string[0], 4),
            (2, new[] { "RescueSuccess", "HelpedByC" }, 4),
            (2, new[] { "PlayerParticipated", "RescueSuccess", "HelpedByC" }, 2),
            (2, new[] { "PlayerParticipated", "RescueSuccess" }, 1),
            (2, new[] { "PlayerParticipated", "HelpedByC" }, 3),
        };
        for (int i = 0; i < cases.Length; i++)
        {
            var (chapter, flags, expected) = cases[i];
            // Flags are cleared so each case starts from only its own flags, including the
            // completion flag set by the previous case.
            gm.gameFlags.Clear();
            foreach (string flag in flags) gm.SetGameFlag(flag, true);
            ending.chapterId = chapter;

            // Besides choosing the branch, Execute records the ending in a variable, sets the
            // chapter's completed flag and saves once, so the save count rises by one per case.
            Assert.Same(targets[expected - 1], ending.Execute());
            Assert.Equal(expected, gm.GetGameVariable($"Chapter{chapter}_Ending"));
            Assert.True(gm.GetGameFlag($"Chapter{chapter}_Completed"));
            Assert.Equal(i + 1, saves);
        }
    }

    [Fact]
    public void ClueFoundEventReachesListeners()
    {
        ClueDataSO clue = Clue("note", null);
        var heard = new List<ClueDataSO>();
        DialogueEvents.ClueFoundHandler listener = heard.Add;
        DialogueEvents.OnClueFound += listener;
        try
        {
            DialogueEvents.TriggerOnClueFound(clue);
        }
        finally
        {
            // The listener is removed in finally, so it hears only the first trigger and the list
            // holds exactly one clue.
            DialogueEvents.OnClueFound -= listener;
        }
        DialogueEvents.TriggerOnClueFound(clue);
        Assert.Equal(new[] { clue }, heard);
    }

    [Fact]
    public void TaskChainRunsAndFollowsExit()
    {
        var graph = ScriptableObject.CreateInstance<TaskGraph>();
        SimpleTaskNode first = graph.AddNode<SimpleTaskNode>();
        SimpleTaskNode second = graph.AddNode<SimpleTaskNode>();
        first.taskDescription = "Find the key";
        first.isCritical = true;
        // Only first's exit is connected, so second has no next node.
        first.GetOutputPort("exit").Connect(second.GetInputPort("entry"));

        Assert.True(first.Execute());
        // Execute logs the description and critical flag, and the harness collects that line in
        // logs.
        Assert.Contains("Processing Task: Find the key (Critical: True)", logs);
        Assert.Same(second, first.GetNextNode());
        Assert.Null(second.GetNextNode());
    }
}
