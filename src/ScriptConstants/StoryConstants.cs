/*
 * Holds the string keys for the story, grouped by chapter in nested static classes: phase markers,
 * character ids, a message node, progress flags, items, clues, locations and reasoning entries.
 * Every member is a const string, so its text is copied into each compiled assembly that
 * references it. Changing a value therefore needs those assemblies rebuilt. Any data that stores
 * the literal text also stops matching once the value changes.
 */
namespace ScriptConstants
{
    public static class StoryConstants
    {
        // 第一章：地下诊所·失踪者(prompt内容文件夹编号)
        public static class Chapter1
        {
            // 阶段标记
            public const string Phase_Contact = "Ch1_Phase_Contact";       // 第一阶段：取得联系
            /// <summary>
            /// Phase keys carry the Ch1_Phase_ prefix in mixed case, while the ids further down are
            /// lowercase with a category prefix. Keeping to that scheme lets the kind of key be
            /// read from its text.
            /// </summary>
            public const string Phase_Investigate = "Ch1_Phase_Investigate";  // 第二阶段：地下调查
            public const string Phase_Rescue = "Ch1_Phase_Rescue";        // 第三阶段：被困内部救人

            // -------------------------- 角色ID --------------------------
            public const string Char_Protagonist_A = "char_protagonist_a"; // 玩家/女大学生
            /// <summary>
            /// Character ids start with char_; the letter suffix repeats the letter used in the
            /// constant name.
            /// </summary>
            public const string Char_Missing_B = "char_missing_b";         // 消失的男生
            public const string Char_Graduate_C = "char_graduate_c";       // 表面同学/杀人凶手
            public const string Char_Father_B = "char_father_b";           // 男生爸爸
            public const string Char_Mother_B = "char_mother_b";           // 男生妈妈
            public const string Char_Police_Officer = "char_police_officer"; // 守卫民警
            public const string Char_Instructor_D = "char_instructor_d";   // 领路老师
            public const string Char_Principal_E = "char_principal_e";     // 私立学校校长
            public const string Char_Psychologist_F = "char_psychologist_f"; // 私立学校心理老师

            // -------------------------- 剧情节点ID --------------------------
            public const string Msg_C_Contact_1 = "msg_c_contact_1";       // C第1次发消息

            // -------------------------- 流程状态ID --------------------------
            public const string C_Contacted = "Ch1_C_Contacted";           // 玩家已联系C
            /// <summary>
            /// Progress flags use the Ch1_ prefix, not a category prefix. They are separate strings
            /// from the clue and reasoning ids, so setting a flag and recording a clue are tracked
            /// under different keys.
            /// </summary>
            public const string B_Missing_Confirmed = "Ch1_B_Missing_Confirmed"; // 确认B失踪
            public const string Items_Received = "Ch1_Items_Received";     // 玩家已收到3样物品
            public const string Police_Reported = "Ch1_Police_Reported";   // 玩家已报警
            public const string Parents_Contacted = "Ch1_Parents_Contacted"; // 玩家已联系B父母
            public const string Location_Locked = "Ch1_Location_Locked";   // 地点已锁定：淮音六号·深夜
            public const string Evidence_Found = "Ch1_Evidence_Found";     // 玩家已拿到C证据
            public const string Institution_Sealed = "Ch1_Institution_Sealed"; // 私立学校已被查抄
            public const string B_Rescued = "Ch1_B_Rescued";               // B已被救出

            // -------------------------- 物品ID --------------------------
            public const string Item_HelpLetter = "item_help_letter";     // 求助信（悲剧版）
            /// <summary>
            /// Item_AuthLetter and Clue_AuthLetter name the same letter, once as an item and once
            /// as a clue. Their values differ (item_auth_letter vs clue_auth_letter), so the two
            /// keys never collide.
            /// </summary>
            public const string Item_AuthLetter = "item_auth_letter";     // 授权书（B签的，困住他的证据）
            public const string Item_SuicideNote = "item_suicide_note";   // 遗书（C第一版）
            public const string Item_AbuseEvidence = "item_abuse_evidence"; // 滥用证据
            // -------------------------- 证据ID --------------------------
            public const string Clue_AuthLetter = "clue_auth_letter";     // 线索：授权书笔迹（B签的，证明B本人行为）
            public const string Clue_SuicideNote = "clue_suicide_note";    // 线索：遗书伪造痕迹
            public const string Clue_HomeCCTV = "clue_home_cctv";         // 线索：C家监控原视频
            public const string Clue_ParentsTestimony = "clue_parents_testimony"; // 线索：B父母证词
            public const string Clue_BusinessIllegal = "clue_business_illegal";   // 线索：智元业务存在非法医学模拟人
            public const string Clue_ViolenceEvidence = "clue_violence_evidence"; // 线索：校长暴力证据

            // -------------------------- 地点ID --------------------------
            public const string Loc_HuaiYin_No6 = "loc_huaiyin_no6";       // 淮音文化创意产业园六号
            /// <summary>
            /// Location ids start with loc_ and are shared by any code that refers to the same
            /// place.
            /// </summary>
            public const string Loc_HuaiYin_Shahu = "loc_huaiyin_shahu";    // 淮音市沙湖文化区

            // -------------------------- 推理ID --------------------------
            public const string Doubt_BMissing = "doubt_b_missing";        // 怀疑：B是不是出事了
            /// <summary>
            /// Keys here must be matched as whole strings, because the prefixes are not uniform:
            /// Conclusion_LockLocation uses conclusion_ where the others use concl_.
            /// </summary>
            public const string Conclusion_PoliceReport = "concl_police_report"; // 结论：先报警/救援
            public const string Conclusion_TruthOfMissing = "concl_truth_missing"; // 结论：B是被困，不是自愿
            public const string Conclusion_IdentifyCulprit = "concl_identify_culprit"; // 结论：锁定真正主谋
            public const string Conclusion_LockInstitution = "concl_lock_inst";    // 结论：锁定「私立学校」
            public const string Conclusion_LockLocation = "conclusion_lock_location";  // 结论：地点锁定
            public const string Conclusion_Sealed = "concl_sealed";        // 结论：学校被查抄
            
        }
        public static class Chapter2
        {
            /// <summary>
            /// Chapter 2 and 3 values carry no chapter tag, unlike Chapter1's Ch1_ flags. Any new
            /// key must differ in text from every key in the other chapters.
            /// </summary>
            public const string Clue_B_Call = "clue_b_call";
            public const string Clue_SafeHouse_Loc = "clue_safehouse_loc";
            public const string Clue_New_Victim = "clue_new_victim"; // 新受害者
            public const string Char_Volunteer_D = "char_volunteer_d";
        }
        public static class Chapter3
        {
            /// <summary>
            /// Chapter3 reuses the clue_ prefix, so a clue id is not unique to its chapter by
            /// prefix alone.
            /// </summary>
            public const string Clue_Invitation = "clue_invitation";
            public const string Clue_Inside_Map = "clue_inside_map";
        }
    }
}
