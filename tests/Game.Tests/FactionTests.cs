/*
 * Exercises the faction data objects: the hierarchy presets built for each faction type, character
 * roles and their text descriptions, character-to-faction relationships with unlock conditions and
 * hidden infos, and the network of power levels, connections and objectives. Two smaller data
 * types, personality sliders and character portraits, are checked at the end. Each test creates
 * its ScriptableObject instances with CreateInstance and calls them directly, without stepping any
 * frames.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class FactionTests : EngineTest
{
    [Fact]
    public void FactionSystemBuildsOnePresetPerFaction()
    {
        var system = ScriptableObject.CreateInstance<FactionSystemSO>();
        system.InitializeHierarchies();
        // Comparing against every FactionType value in declaration order means
        // InitializeHierarchies makes exactly one hierarchy per enum value, in enum order,
        // including None.
        Assert.Equal(Enum.GetValues(typeof(FactionType)).Cast<FactionType>(), system.factionHierarchies.Select(h => h.factionType));

        FactionHierarchy none = system.GetFactionHierarchy(FactionType.None);
        // The None preset has no name and empty department and feature lists, so callers get empty
        // collections rather than null.
        Assert.Null(none.factionName);
        Assert.Empty(none.departments);
        Assert.Empty(none.uniqueFeatures);

        FactionHierarchy citizen = system.GetFactionHierarchy(FactionType.Citizen);
        // Citizen has no positions, and looking up an unknown position name gives null instead of
        // throwing.
        Assert.Empty(citizen.GetAllPositions());
        Assert.Null(citizen.GetPosition("教官"));
        // The expected text shows the layout: name, structure and promotion lines, a blank line,
        // the feature header with one dash line per feature, and a trailing blank line; Citizen
        // gets no department section.
        Assert.Equal("市民\n结构: 无固定组织结构，社会成员自发形成的群体\n晋升机制: 无晋升机制\n\n特色:\n- 多样性\n- 自主性\n- 松散结构\n\n",
            citizen.GetFullDescription());

        FactionHierarchy rehab = system.GetFactionHierarchy(FactionType.RehabCenter);
        // The rehab preset holds 7 departments and 10 positions in all.
        Assert.Equal(7, rehab.departments.Count);
        Assert.Equal(10, rehab.GetAllPositions().Count);
        Assert.Equal(7, rehab.GetPosition("高级教官").rank);
        Assert.Equal("负责学员招募工作", rehab.GetDepartment("招生部").description);
        // Department lookup needs the whole name; a prefix of 招生部 gives null.
        Assert.Null(rehab.GetDepartment("招生"));
        Assert.Contains("\n\n特色:\n- 严格的等级制度\n", rehab.GetFullDescription());
        // The feature section comes before the department section, which lists each department as
        // name and description followed by its functions indented with a dash.
        Assert.Contains("部门结构:\n\n领导层: 中心最高决策层\n  - 战略决策\n", rehab.GetFullDescription());
        // The count still equals the number of enum values after all the lookups, so
        // GetFactionHierarchy reads the existing list and adds nothing.
        Assert.Equal(7, system.factionHierarchies.Count);
    }

    [Fact]
    public void FactionRolesAreSetGroupedAndDescribed()
    {
        var system = ScriptableObject.CreateInstance<FactionSystemSO>();
        // Setting wang a second time updates the existing role: the count stays at 3, the loyalty
        // of 90 set between the two calls survives into the description below, and position and
        // rank take the new values.
        system.SetFactionRole("wang", FactionType.RehabCenter, "教官部", "教官", 5);
        system.SetFactionRole("li", FactionType.RehabCenter, "招生部", "招生主任", 6);
        system.SetFactionRole("zhao", FactionType.VolunteerOrg, "行动组", "行动员", 5);
        system.GetFactionRole("wang").loyalty = 90;
        system.SetFactionRole("wang", FactionType.RehabCenter, "教官部", "高级教官", 7);

        Assert.Equal(3, system.factionRoles.Count);
        // The faction-specific label helpers return an empty string for a character in the other
        // faction or with no role at all.
        Assert.Equal("", system.GetRehabCenterSpecificRole("zhao"));
        Assert.Equal("", system.GetVolunteerOrgSpecificRole("wang"));
        Assert.Equal("", system.GetRehabCenterSpecificRole("nobody"));
        Assert.True(system.IsCharacterInFaction("zhao", FactionType.VolunteerOrg));
        Assert.False(system.IsCharacterInFaction("wang", FactionType.VolunteerOrg));
        // A character with no role is not reported as belonging to None either, so membership
        // needs a stored role.
        Assert.False(system.IsCharacterInFaction("nobody", FactionType.None));
        // Results keep the order the roles were added, filtered by faction and then by department.
        Assert.Equal(new[] { "wang", "li" }, system.GetCharactersInFaction(FactionType.RehabCenter));
        Assert.Equal(new[] { "li" }, system.GetCharactersInDepartment(FactionType.RehabCenter, "招生部"));

        Assert.Equal("无势力信息", system.GetCharacterFactionDescription("nobody"));
        // When the position name matches a preset position, its description and responsibilities
        // are appended after the loyalty line.
        Assert.Equal("势力: 网戒中心/学校\n部门: 教官部\n职位: 高级教官 (等级7)\n忠诚度: 90/100\n\n" +
                     "职位描述: 资深教官，负责重要学员管理\n主要责任:\n- 重要学员管理\n- 新教官培训\n- 训练计划制定\n",
            system.GetCharacterFactionDescription("wang"));
        // Renaming li's position to a name absent from the preset drops that appended block, and
        // setting hasHiddenRole adds the hidden identity line; loyalty shows its starting value of
        // 50.
        FactionRole li = system.GetFactionRole("li");
        li.hasHiddenRole = true;
        li.hiddenRole = "心理医生";
        li.position = "临时工";
        Assert.Equal("势力: 网戒中心/学校\n部门: 招生部\n职位: 临时工 (等级6)\n忠诚度: 50/100\n隐藏身份: 心理医生\n",
            system.GetCharacterFactionDescription("li"));
    }

    [Fact]
    public void EveryPresetPositionMapsToItsRoleLabel()
    {
        var system = ScriptableObject.CreateInstance<FactionSystemSO>();
        // Label reassigns the same character x on each call, relying on SetFactionRole replacing
        // the role, then reads the label for that faction.
        string Label(FactionType faction, string position)
        {
            system.SetFactionRole("x", faction, "", position);
            return faction == FactionType.RehabCenter ? system.GetRehabCenterSpecificRole("x") : system.GetVolunteerOrgSpecificRole("x");
        }
        string Labels(FactionType faction) =>
            string.Join(",", system.GetFactionHierarchy(faction).GetAllPositions().Select(p => Label(faction, p.positionName)));

        // Positions map many-to-one onto labels: two instructor positions share one label, as do
        // the two recruiting and the two guard entries.
        Assert.Equal("校长/负责人,教官,教官,招生人员,招生人员,心理医生,行政人员,公关人员,保安/门卫,保安/门卫", Labels(FactionType.RehabCenter));
        Assert.Equal("情报人员,法律顾问,舆情专员,行动人员,武斗专员", Labels(FactionType.VolunteerOrg));
        // The unlisted name 武斗行动员 still maps to 武斗专员, while the other unknown names come back
        // unchanged.
        Assert.Equal("武斗专员", Label(FactionType.VolunteerOrg, "武斗行动员"));
        Assert.Equal("厨师", Label(FactionType.RehabCenter, "厨师"));
        Assert.Equal("司机", Label(FactionType.VolunteerOrg, "司机"));
    }

    [Fact]
    public void CharacterFactionRelationshipUnlocksInfosAndPermissionsOnce()
    {
        var relations = ScriptableObject.CreateInstance<FactionRelationshipSystemSO>();
        // A relationship value of 10 falls into the neutral band.
        CharacterFactionRelationship r = relations.CreateOrUpdateFactionRelationship("zhao", FactionType.VolunteerOrg, 10);
        Assert.Equal("中立", r.status);
        r.reputationValue = 25;
        // Two conditions whose type strings differ in letter case both unlock later, while the
        // unrecognised type luck never unlocks, even with a required value of 0.
        r.unlockConditions.Add(new FactionUnlockCondition { conditionId = "trust", conditionType = "Relationship", requiredValue = 50, unlockedPermissions = { "safehouse" } });
        r.unlockConditions.Add(new FactionUnlockCondition { conditionId = "fame", conditionType = "reputation", requiredValue = 30, unlockedPermissions = { "safehouse", "archive" } });
        r.unlockConditions.Add(new FactionUnlockCondition { conditionId = "odd", conditionType = "luck", requiredValue = 0 });
        r.hiddenInfos.Add(new FactionHiddenInfo { infoId = "base", requiredConditionId = "trust" });
        r.hiddenInfos.Add(new FactionHiddenInfo { infoId = "leader", requiredConditionId = "fame" });
        // An info with no required condition stays hidden until it is unlocked explicitly.
        r.hiddenInfos.Add(new FactionHiddenInfo { infoId = "diary" });
        // At relationship 10 and reputation 25 the character can neither join nor hold any
        // permission level.
        Assert.False(relations.CanJoinFaction("zhao", FactionType.VolunteerOrg));
        Assert.Equal(0, relations.GetPermissionLevel("zhao", FactionType.VolunteerOrg));

        // 10 + 45 = 55 passes the trust threshold of 50, but reputation 25 stays under 30, so only
        // base and safehouse unlock; the reason text does not change the result.
        relations.ModifyFactionRelationship("zhao", FactionType.VolunteerOrg, 45, "rescued");
        Assert.Equal(55, r.relationshipValue);
        Assert.Equal("友好", r.status);
        Assert.Equal(new[] { "base" }, r.GetAccessibleHiddenInfos().Select(i => i.infoId));
        Assert.Equal(new[] { "safehouse" }, r.specialPermissions);
        Assert.True(relations.CanJoinFaction("zhao", FactionType.VolunteerOrg));
        Assert.Equal(2, relations.GetPermissionLevel("zhao", FactionType.VolunteerOrg));

        r.reputationValue = 90;
        // 55 + 100 is clamped to 100; reputation 90 now meets the fame condition, which adds
        // archive while safehouse is not listed a second time.
        relations.ModifyFactionRelationship("zhao", FactionType.VolunteerOrg, 100);
        Assert.Equal(100, r.relationshipValue);
        Assert.Equal("亲密盟友", r.status);
        Assert.Equal(new[] { "safehouse", "archive" }, r.specialPermissions);
        Assert.True(r.HasPermission("archive"));
        Assert.False(r.unlockConditions[2].isUnlocked);
        Assert.Equal(5, relations.GetPermissionLevel("zhao", FactionType.VolunteerOrg));

        // An explicit unlock by id succeeds once; a repeat, an unknown id or a faction the
        // character has no relationship with returns false.
        Assert.True(relations.UnlockFactionHiddenInfo("zhao", FactionType.VolunteerOrg, "diary"));
        Assert.False(relations.UnlockFactionHiddenInfo("zhao", FactionType.VolunteerOrg, "diary"));
        Assert.False(relations.UnlockFactionHiddenInfo("zhao", FactionType.VolunteerOrg, "missing"));
        Assert.False(relations.UnlockFactionHiddenInfo("zhao", FactionType.RehabCenter, "diary"));
        // All three infos are now accessible: two through their conditions and diary through the
        // explicit unlock.
        Assert.Equal(3, r.GetAccessibleHiddenInfos().Count);

        // With relationship still at 100, dropping reputation to 10 blocks joining, so joining
        // depends on reputation as well; a faction with no relationship gives level 0.
        r.reputationValue = 10;
        Assert.False(relations.CanJoinFaction("zhao", FactionType.VolunteerOrg));
        Assert.Equal(0, relations.GetPermissionLevel("zhao", FactionType.RehabCenter));
    }

    [Fact]
    public void RelationshipsStartClampOverrideByChapterAndPairFactions()
    {
        var relations = ScriptableObject.CreateInstance<FactionRelationshipSystemSO>();
        // Modifying a pair with no relationship creates one starting from 0, so -85 lands in the
        // hatred band, and the next -30 would reach -115 but is clamped to -100.
        relations.ModifyFactionRelationship("zhao", FactionType.RehabCenter, -85);
        CharacterFactionRelationship rehab = relations.GetCharacterFactionRelationship("zhao", FactionType.RehabCenter);
        Assert.Equal("仇恨", rehab.status);
        relations.ModifyFactionRelationship("zhao", FactionType.RehabCenter, -30);
        Assert.Equal(-100, rehab.relationshipValue);
        // CreateOrUpdate overwrites the value on the existing object, so the rehab reference sees
        // -40 and its status is recomputed.
        relations.CreateOrUpdateFactionRelationship("zhao", FactionType.RehabCenter, -40);
        Assert.Equal("不友好", rehab.status);

        var chapterTwo = new CharacterFactionRelationship { characterId = "zhao", factionType = FactionType.RehabCenter, relationshipValue = 20 };
        relations.chapterFactionRelationships.Add(new ChapterFactionRelationship { chapter = 2, characterId = "zhao", factionType = FactionType.RehabCenter, relationship = chapterTwo });
        // A chapter argument routes the change to the matching chapter entry: 20 + 10 = 30 there,
        // while the base relationship stays at -40.
        relations.ModifyFactionRelationship("zhao", FactionType.RehabCenter, 10, "", 2);
        Assert.Equal(30, chapterTwo.relationshipValue);
        Assert.Equal(-40, rehab.relationshipValue);
        // Chapter 1 has no entry, so the lookup returns the base object.
        Assert.Same(rehab, relations.GetCharacterFactionRelationship("zhao", FactionType.RehabCenter, 1));

        relations.CreateOrUpdateFactionRelationship("zhao", FactionType.None, 50);
        relations.CreateOrUpdateFactionRelationship("zhao", FactionType.LocalPower, 5);
        // For chapter 2 the RehabCenter value comes from the chapter entry, the None relationship
        // is left out and LocalPower falls back to its base value of 5.
        Assert.Equal(new[] { chapterTwo.relationshipValue, 5 }, relations.GetAllFactionRelationshipsForCharacter("zhao", 2).Select(r => r.relationshipValue));

        relations.AddFactionToFactionRelationship(FactionType.RehabCenter, FactionType.VolunteerOrg, -70);
        relations.AddFactionToFactionRelationship(FactionType.VolunteerOrg, FactionType.RehabCenter, -90);
        // Faction pairs are unordered: the reversed call updates the single existing entry, and
        // its value becomes the latest, -90.
        Assert.Single(relations.factionToFactionRelationships);
        Assert.Equal(-90, relations.GetFactionToFactionRelationship(FactionType.VolunteerOrg, FactionType.RehabCenter).relationshipValue);
        Assert.Null(relations.GetFactionToFactionRelationship(FactionType.RehabCenter, FactionType.LocalPower));
    }

    [Fact]
    public void FactionNetworkRatesPowerLinksObjectivesAndConflicts()
    {
        var network = ScriptableObject.CreateInstance<FactionNetworkSO>();
        // The preset creates six power entries; asking for Unknown, which has none, appends a
        // default entry with power 50 and raises the count to 7.
        network.InitializePowerLevels();
        Assert.Equal(6, network.powerLevels.Count);
        Assert.Equal(new[] { 50, 40, 65, 57, 80, 50 }, network.powerLevels.Select(p => p.overallPower));
        Assert.Equal(50, network.GetPowerLevel(FactionType.Unknown).overallPower);
        Assert.Equal(7, network.powerLevels.Count);

        // The reversed call updates the same connection, replacing its type and strength, while
        // its id keeps the order RehabCenter_VolunteerOrg.
        network.UpdateConnection(FactionType.RehabCenter, FactionType.VolunteerOrg, "竞争", 70);
        network.UpdateConnection(FactionType.VolunteerOrg, FactionType.RehabCenter, "对抗", 85);
        InterFactionConnection fight = network.GetConnection(FactionType.VolunteerOrg, FactionType.RehabCenter);
        Assert.Single(network.connections);
        Assert.Equal("RehabCenter_VolunteerOrg", fight.connectionId);
        Assert.Equal("对抗", fight.connectionType);
        fight.relationshipValue = -60;
        fight.conflictPoints.AddRange(new[] { "学员去留", "舆论" });
        network.UpdateConnection(FactionType.LocalPower, FactionType.RehabCenter, "合作", 40);
        network.GetConnection(FactionType.RehabCenter, FactionType.LocalPower).relationshipValue = -10;
        network.GetConnection(FactionType.RehabCenter, FactionType.LocalPower).conflictPoints.Add("舆论");
        network.UpdateConnection(FactionType.PublicSector, FactionType.RehabCenter, "监督", 30);
        network.GetConnection(FactionType.RehabCenter, FactionType.PublicSector).conflictPoints.Add("巡视");
        // Links set to -60 and -10 contribute their points, with 舆论 from both listed once; the
        // PublicSector link, whose value was left unchanged, contributes nothing, so PublicSector
        // has no conflicts.
        Assert.Equal(new[] { "学员去留", "舆论" }, network.GetPotentialConflicts(FactionType.RehabCenter));
        Assert.Empty(network.GetPotentialConflicts(FactionType.PublicSector));

        network.AddObjective(FactionType.VolunteerOrg, "救出学员", 5);
        network.AddObjective(FactionType.RehabCenter, "压下舆论", 3);
        // Objective ids join the faction name, _obj_ and a count that runs across all factions, so
        // the second objective added is RehabCenter_obj_2.
        Assert.Equal("RehabCenter_obj_2", network.GetObjectives(FactionType.RehabCenter).Single().objectiveId);
        FactionObjective rescue = network.GetObjectives(FactionType.VolunteerOrg).Single();
        // The Select is lazy, so each progress update runs while Assert.Equal enumerates it and
        // the status is read right after; 1.5 reads as done and -1 as not started, and the value
        // left behind is clamped to 0.
        var statuses = new[] { 1.5f, 0.7f, 0.4f, 0.1f, -1f }.Select(p => { network.UpdateObjectiveProgress("VolunteerOrg_obj_1", p); return rescue.GetStatus(); });
        Assert.Equal(new[] { "已完成", "接近完成", "进行中", "刚开始", "未开始" }, statuses);
        Assert.Equal(0f, rescue.progress);

        string analysis = network.GetNetworkAnalysis();
        // Power is listed from highest to lowest, starting at 80.
        Assert.StartsWith("势力网络分析报告\n==================\n\n势力实力评估:\n公共势力: 80/100\n网戒中心: 65/100\n志愿者组织: 57/100\n", analysis);
        // Only the connection with strength 85 appears under important links, leaving out those at
        // 40 and 30, and each end of a connection lists its conflict points.
        Assert.EndsWith("\n重要关系网络:\n网戒中心 <-> 志愿者组织: 对抗 (强度: 85)\n\n潜在冲突点:\n" +
                        "网戒中心: 学员去留, 舆论\n志愿者组织: 学员去留, 舆论\n地方势力: 舆论\n", analysis);
    }

    [Fact]
    public void DepartmentPositionAndRelationshipTexts()
    {
        var rehab = new FactionHierarchy(FactionType.RehabCenter);
        Assert.Equal("安保部\n负责中心安全和秩序维护\n\n职能:\n- 安全监控\n- 出入管理\n- 紧急应对", rehab.GetDepartment("安保部").GetDepartmentDescription());
        Assert.Equal("保安/门卫 (等级2)\n描述: 负责日常安保和出入检查", rehab.GetPosition("保安/门卫").GetPositionDescription());
        // With no description and no functions, the layout still emits the blank lines and the
        // functions header.
        Assert.Equal("空\n\n\n职能:", new FactionDepartment { departmentName = "空" }.GetDepartmentDescription());

        // Each pair straddles a boundary: -80 or below, -79 to -50, -49 to -20, -19 to 19, 20 to
        // 49, 50 to 79 and 80 or above fall into the seven bands in that order.
        var bands = new[] { -80, -79, -50, -49, -20, -19, 19, 20, 49, 50, 79, 80 }
            .Select(v => new FactionRelationship { relationshipValue = v }.GetRelationshipDescription());
        Assert.Equal(new[] { "敌对", "紧张", "紧张", "不友好", "不友好", "中立", "中立", "友善", "友善", "友好", "友好", "盟友" }, bands);
    }

    [Fact]
    public void PersonalityWeighsTraitsFromItsSliders()
    {
        var personality = ScriptableObject.CreateInstance<PersonalitySO>();
        PersonalityData data = personality.personalityData;
        data.intuitionVsReason = 70;
        data.curiosityVsSkepticism = 30;
        data.worryVsComposure = 51;
        // Setting a slider does not change its weight until CalculateTraitWeights runs; until then
        // Intuitive reads 0.5.
        Assert.Equal(0.5f, data.GetTraitWeight(PersonalityTrait.Intuitive));
        data.CalculateTraitWeights();

        // Intuitive at 70 and curiosity at 30 give strong Intuitive and Skeptical; worry at 51
        // counts only with the lower 0.5 threshold, so the default threshold lies above 0.51.
        Assert.True(data.HasStrongTrait(PersonalityTrait.Intuitive));
        Assert.True(data.HasStrongTrait(PersonalityTrait.Skeptical));
        Assert.False(data.HasStrongTrait(PersonalityTrait.Open));
        Assert.False(data.HasStrongTrait(PersonalityTrait.Worrisome));
        Assert.True(data.HasStrongTrait(PersonalityTrait.Worrisome, 0.5f));
        // One label per slider: openness, left at its default, reads as balanced, and 51 on worry
        // already reads as worrisome.
        Assert.Equal("直觉型 / 多疑型 / 平衡型 / 易担忧型", data.GetPersonalitySummary());
        // With Intuitive at 0.7, a multiplier of 2 gives 1.4; Reason, the opposite pole, gives 0.3
        // with the default multiplier.
        Assert.Equal(1.4f, personality.GetInfluenceFactor(PersonalityTrait.Intuitive, 2f), 4);
        Assert.Equal(0.3f, personality.GetInfluenceFactor(PersonalityTrait.Reason), 4);
        // A trait missing from the weight dictionary yields a neutral factor of 1 whatever the
        // multiplier.
        data.traitWeights.Remove(PersonalityTrait.Open);
        Assert.Equal(1f, personality.GetInfluenceFactor(PersonalityTrait.Open, 2f));

        // Fifty random draws check that each slider stays within 0 to 100 and that randomizing
        // also recomputes the weights, as slider/100 for one pole and its complement for Cautious.
        for (int i = 0; i < 50; i++)
        {
            data.RandomizePersonality();
            int[] sliders = { data.intuitionVsReason, data.curiosityVsSkepticism, data.opennessVsCaution, data.worryVsComposure };
            Assert.All(sliders, v => Assert.InRange(v, 0, 100));
            Assert.Equal(sliders.Select(v => v / 100f), new[] { PersonalityTrait.Intuitive, PersonalityTrait.Curious, PersonalityTrait.Open, PersonalityTrait.Worrisome }.Select(data.GetTraitWeight));
            Assert.Equal(1f - data.opennessVsCaution / 100f, data.GetTraitWeight(PersonalityTrait.Cautious));
        }
    }

    [Fact]
    public void CharacterDataAnswersAvailabilityPortraitsAndSummary()
    {
        var character = ScriptableObject.CreateInstance<CharacterDataSO>();
        character.characterName = "父亲";
        character.description = "沉默寡言";
        character.availableEvening = false;
        // Period names are matched without regard to case, and a name matching no period, such as
        // midnight, counts as available.
        Assert.False(character.IsAvailable("Evening"));
        Assert.True(character.IsAvailable("MORNING"));
        Assert.True(character.IsAvailable("midnight"));

        character.defaultPortrait = new Sprite();
        character.happyPortrait = new Sprite();
        character.normalPortrait = new Sprite();
        // Portrait lookup also ignores case; a mood with no matching field falls back to the
        // default sprite, and normal also yields the default sprite.
        Assert.Same(character.happyPortrait, character.GetPortrait("Happy"));
        Assert.Same(character.defaultPortrait, character.GetPortrait("sad"));
        Assert.Same(character.defaultPortrait, character.GetPortrait("normal"));
        Assert.Equal("Character: 父亲\nDescription: 沉默寡言", character.GetCharacterSummary());
    }
}
