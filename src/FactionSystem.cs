/*
 * Builds faction org charts from hard-coded data and tracks which character belongs to which
 * faction, department and position. FactionHierarchy fills its name, structure, features and
 * departments from its FactionType in the constructor, and offers lookups by department or
 * position name. FactionRole is a per-character record that formats itself, optionally adding a
 * position's description and duties taken from a hierarchy. FactionSystemSO is the asset that owns
 * the lists of roles, hierarchies and relationships. Its lookups match characterId and names by
 * exact string equality, and GetFactionHierarchy creates and stores a missing hierarchy on first
 * request.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 势力层级结构定义
/// </summary>
[System.Serializable]
public class FactionHierarchy
{
    /// <summary>
    /// These fields are set only in the constructor. factionName and the two descriptions stay null
    /// for a type that no case in InitializeData matches.
    /// </summary>
    public FactionType factionType;              // 势力类型
    public string factionName;                   // 势力名称
    public string structureDescription;          // 组织结构描述
    public string promotionMechanism;            // 晋升机制
    /// <summary>
    /// Citizen never assigns this list, so it stays the empty list from the initializer. Each other
    /// handled type replaces it with a fresh list.
    /// </summary>
    public List<FactionDepartment> departments = new List<FactionDepartment>();  // 部门列表
    public List<string> uniqueFeatures = new List<string>();  // 组织特色
    
    /// <summary>
    /// Construction is the only path that fills the data. Every new instance of the same type
    /// therefore gets its own copy of the same hard-coded lists rather than shared objects.
    /// </summary>
    public FactionHierarchy(FactionType type)
    {
        factionType = type;
        InitializeData();
    }
    
    /// <summary>
    /// 初始化势力数据
    /// </summary>
    private void InitializeData()
    {
        // Each case assigns the name, both descriptions and the features, and every case except
        // Citizen also assigns departments. A value no case matches leaves all fields at their
        // defaults.
        switch (factionType)
        {
            case FactionType.Citizen:
                factionName = "市民";
                structureDescription = "无固定组织结构，社会成员自发形成的群体";
                promotionMechanism = "无晋升机制";
                uniqueFeatures = new List<string>
                {
                    "多样性",
                    "自主性",
                    "松散结构"
                };
                break;
                
            // RehabCenter is the most detailed faction, with seven departments. Its position names
            // contain the keywords that FactionSystemSO.GetRehabCenterSpecificRole tests with
            // Contains, such as 校长, 教官, 招生, 心理, 行政, 舆情 and 保安.
            case FactionType.RehabCenter:
                factionName = "网戒中心/学校";
                structureDescription = "科层制的，像军事学校一样的严格的等级制度";
                promotionMechanism = "根据表现和认可学校价值观的程度进行提拔";
                uniqueFeatures = new List<string>
                {
                    "严格的等级制度",
                    "军事化管理",
                    "行为矫正系统",
                    "封闭式环境"
                };
                
                // GetPosition looks positions up by these exact names. A FactionRole.position must
                // therefore spell one of them identically for FactionRole.GetFullDescription to
                // find its description and responsibilities.
                departments = new List<FactionDepartment>
                {
                    new FactionDepartment
                    {
                        departmentName = "领导层",
                        description = "中心最高决策层",
                        functions = new List<string> { "战略决策", "资源分配", "人事任免" },
                        positions = new List<FactionPosition>
                        {
                            new FactionPosition
                            {
                                // Ranks in this faction run from 2 for the gate guard to 10 here,
                                // on the same 1-10 scale as FactionRole.rank, where 10 is highest.
                                positionName = "校长/中心负责人",
                                description = "总负责人，可能为最终BOSS",
                                rank = 10,
                                responsibilities = new List<string> { "总体管理", "战略决策", "对外关系" },
                                permissions = new List<string> { "最终决策权", "人事任免权", "预算审批权" }
                            }
                        }
                    },
                    new FactionDepartment
                    {
                        departmentName = "教官部",
                        description = "负责学员日常管理和训练",
                        functions = new List<string> { "学员管理", "日常训练", "纪律维护" },
                        positions = new List<FactionPosition>
                        {
                            new FactionPosition
                            {
                                // Positions that set no permissions, like this one, keep the empty
                                // permissions list from the FactionPosition initializer.
                                positionName = "高级教官",
                                description = "资深教官，负责重要学员管理",
                                rank = 7,
                                responsibilities = new List<string> { "重要学员管理", "新教官培训", "训练计划制定" }
                            },
                            new FactionPosition
                            {
                                positionName = "教官",
                                description = "认可学校价值观的更容易被提拔",
                                rank = 5,
                                responsibilities = new List<string> { "学员日常管理", "训练实施", "纪律执行" },
                                permissions = new List<string> { "学员奖惩权", "训练调整权" }
                            }
                        }
                    },
                    new FactionDepartment
                    {
                        departmentName = "招生部",
                        description = "负责学员招募工作",
                        functions = new List<string> { "学员招募", "家庭沟通", "入学手续" },
                        positions = new List<FactionPosition>
                        {
                            new FactionPosition
                            {
                                positionName = "招生主任",
                                description = "负责招生工作，有时由心理医生兼任",
                                rank = 6,
                                responsibilities = new List<string> { "招生策略制定", "团队管理", "重要家庭沟通" }
                            },
                            new FactionPosition
                            {
                                positionName = "招生专员",
                                description = "执行具体招生工作",
                                rank = 4,
                                responsibilities = new List<string> { "家庭拜访", "招生宣传", "入学手续办理" }
                            }
                        }
                    },
                    new FactionDepartment
                    {
                        departmentName = "心理医疗部",
                        description = "负责学员心理评估和治疗",
                        functions = new List<string> { "心理评估", "治疗方案制定", "家长沟通" },
                        positions = new List<FactionPosition>
                        {
                            new FactionPosition
                            {
                                positionName = "心理医生",
                                description = "代表学校和学生直接跟家长沟通和汇报",
                                rank = 6,
                                responsibilities = new List<string> { "心理评估", "治疗实施", "家长沟通" },
                                permissions = new List<string> { "治疗决定权", "特殊措施建议权" }
                            }
                        }
                    },
                    new FactionDepartment
                    {
                        departmentName = "行政人事部",
                        description = "负责行政和人事管理工作",
                        functions = new List<string> { "人员管理", "行政事务", "档案管理" },
                        positions = new List<FactionPosition>
                        {
                            new FactionPosition
                            {
                                positionName = "行政主管",
                                description = "负责行政事务管理",
                                rank = 5,
                                responsibilities = new List<string> { "行政协调", "文件管理", "后勤保障" }
                            }
                        }
                    },
                    new FactionDepartment
                    {
                        departmentName = "公共关系部",
                        description = "负责舆情管理和对外形象",
                        functions = new List<string> { "舆情监控", "对外宣传", "危机公关" },
                        positions = new List<FactionPosition>
                        {
                            new FactionPosition
                            {
                                positionName = "舆情主管",
                                description = "负责舆情监控和应对",
                                rank = 5,
                                responsibilities = new List<string> { "舆情分析", "公关策略", "媒体关系" }
                            }
                        }
                    },
                    new FactionDepartment
                    {
                        departmentName = "安保部",
                        description = "负责中心安全和秩序维护",
                        functions = new List<string> { "安全监控", "出入管理", "紧急应对" },
                        positions = new List<FactionPosition>
                        {
                            new FactionPosition
                            {
                                positionName = "保安队长",
                                description = "负责安保团队管理",
                                rank = 4,
                                responsibilities = new List<string> { "安保安排", "团队管理", "紧急响应" }
                            },
                            new FactionPosition
                            {
                                positionName = "保安/门卫",
                                description = "负责日常安保和出入检查",
                                rank = 2,
                                responsibilities = new List<string> { "门岗执勤", "巡逻检查", "出入登记" }
                            }
                        }
                    }
                };
                break;
                
            // VolunteerOrg has five departments with one position each. Their names contain the
            // keywords GetVolunteerOrgSpecificRole tests: 情报员, 法律顾问, 舆情专员, 行动员 and 武斗专员.
            case FactionType.VolunteerOrg:
                factionName = "志愿者组织";
                structureDescription = "松散的网络结构，一人可能身兼多职";
                promotionMechanism = "基于贡献和能力的非正式认可";
                uniqueFeatures = new List<string>
                {
                    "扁平化管理",
                    "灵活机动",
                    "多角色兼任",
                    "网络化协作"
                };
                
                departments = new List<FactionDepartment>
                {
                    new FactionDepartment
                    {
                        departmentName = "情报组",
                        description = "负责信息收集和分析",
                        functions = new List<string> { "信息搜集", "情报分析", "线索追踪" },
                        positions = new List<FactionPosition>
                        {
                            new FactionPosition
                            {
                                positionName = "情报员",
                                description = "刚接到求助信息时，搜集失踪案主的信息",
                                rank = 5,
                                responsibilities = new List<string> { "信息搜集", "线索分析", "风险评估" }
                            }
                        }
                    },
                    new FactionDepartment
                    {
                        departmentName = "法律组",
                        description = "负责法律支持和维权",
                        functions = new List<string> { "法律咨询", "维权支持", "线上线下法律援助" },
                        positions = new List<FactionPosition>
                        {
                            new FactionPosition
                            {
                                positionName = "法律顾问",
                                description = "负责线上线下、事中事后的法律支持，维护当事人权益",
                                rank = 6,
                                responsibilities = new List<string> { "法律咨询", "维权策略", "法律文件准备" }
                            }
                        }
                    },
                    new FactionDepartment
                    {
                        departmentName = "舆情组",
                        description = "负责舆论引导和曝光",
                        functions = new List<string> { "舆论引导", "信息曝光", "社会动员" },
                        positions = new List<FactionPosition>
                        {
                            new FactionPosition
                            {
                                positionName = "舆情专员",
                                description = "想办法把事情闹大，引起社会关注",
                                rank = 4,
                                responsibilities = new List<string> { "舆论引导", "媒体联络", "网络宣传" }
                            }
                        }
                    },
                    new FactionDepartment
                    {
                        departmentName = "行动组",
                        description = "负责实地调查和行动",
                        functions = new List<string> { "实地调查", "卧底侦查", "证据收集" },
                        positions = new List<FactionPosition>
                        {
                            new FactionPosition
                            {
                                positionName = "行动员",
                                description = "负责线上卧底、线下侦查",
                                rank = 5,
                                responsibilities = new List<string> { "卧底调查", "实地侦查", "证据收集" }
                            }
                        }
                    },
                    new FactionDepartment
                    {
                        departmentName = "武斗组",
                        description = "必要时采取强制行动",
                        functions = new List<string> { "武力支援", "强制解救", "威慑行动" },
                        positions = new List<FactionPosition>
                        {
                            new FactionPosition
                            {
                                positionName = "武斗专员",
                                description = "黑吃黑 灰色地带 逼不得已不会用上",
                                rank = 5,
                                responsibilities = new List<string> { "武力支援", "保护任务", "紧急解救" },
                                permissions = new List<string> { "紧急行动权", "自卫权" }
                            }
                        }
                    }
                };
                break;
                
            case FactionType.PublicSector:
                factionName = "公共势力";
                structureDescription = "政府及公共服务机构";
                promotionMechanism = "正规的公务员晋升制度，或拥有专业资质的职业人士，如律师、医生等";
                uniqueFeatures = new List<string>
                {
                    "正规程序",
                    "层级审批",
                    "公共服务",
                    "规则导向"
                };
                
                // PublicSector defines only the inspection group, so GetPosition for any other
                // public-sector post returns null.
                departments = new List<FactionDepartment>
                {
                    new FactionDepartment
                    {
                        departmentName = "巡视组",
                        description = "中央巡视组，负责监督检查",
                        functions = new List<string> { "监督检查", "问题调查", "情况汇报" },
                        positions = new List<FactionPosition>
                        {
                            new FactionPosition
                            {
                                positionName = "巡视组成员",
                                description = "中央巡视组成员",
                                rank = 8,
                                responsibilities = new List<string> { "监督检查", "问题调查", "撰写报告" },
                                permissions = new List<string> { "调查权", "建议权" }
                            }
                        }
                    }
                };
                break;
                
            case FactionType.LocalPower:
                factionName = "地方势力";
                structureDescription = "地方性组织或团体";
                promotionMechanism = "基于关系和能力的地方性晋升";
                uniqueFeatures = new List<string>
                {
                    "地方影响力",
                    "非正式网络",
                    "灰色地带",
                    "传统势力范围"
                };
                
                departments = new List<FactionDepartment>
                {
                    new FactionDepartment
                    {
                        departmentName = "地方团体",
                        description = "地方性组织和团体",
                        functions = new List<string> { "地方协调", "资源分配", "关系维护" },
                        positions = new List<FactionPosition>
                        {
                            new FactionPosition
                            {
                                positionName = "地方头目",
                                description = "地方势力的领导者",
                                rank = 6,
                                responsibilities = new List<string> { "团体管理", "资源分配", "对外关系" }
                            }
                        }
                    }
                };
                break;
                
            // Unknown still gets one placeholder department and position, so its full description
            // prints a department section.
            case FactionType.Unknown:
                factionName = "未知";
                structureDescription = "信息不足的神秘组织";
                promotionMechanism = "未知";
                uniqueFeatures = new List<string>
                {
                    "隐蔽行动",
                    "信息保密",
                    "身份不明",
                    "目的未知"
                };
                
                departments = new List<FactionDepartment>
                {
                    new FactionDepartment
                    {
                        departmentName = "未知部门",
                        description = "信息不足的神秘部门",
                        functions = new List<string> { "未知功能1", "未知功能2", "未知功能3" },
                        positions = new List<FactionPosition>
                        {
                            new FactionPosition
                            {
                                positionName = "未知成员",
                                description = "神秘组织的成员",
                                rank = 3,
                                responsibilities = new List<string> { "执行任务", "保持隐蔽", "传递信息" }
                            }
                        }
                    }
                };
                break;
        }
    }
    
    /// <summary>
    /// 根据部门名称获取部门
    /// </summary>
    public FactionDepartment GetDepartment(string departmentName)
    {
        // Uses an exact, case-sensitive name match and returns the first department with that
        // name. Returns null when none matches or the list is empty, as it is for Citizen.
        return departments.FirstOrDefault(d => d.departmentName == departmentName);
    }
    
    /// <summary>
    /// 根据职位名称获取职位
    /// </summary>
    public FactionPosition GetPosition(string positionName)
    {
        // Departments are searched in list order, and the first position whose name matches wins.
        // A name repeated in two departments therefore always resolves to the earlier one, and
        // null means no department holds it.
        foreach (var department in departments)
        {
            var position = department.positions.FirstOrDefault(p => p.positionName == positionName);
            if (position != null) return position;
        }
        return null;
    }
    
    /// <summary>
    /// 获取所有职位
    /// </summary>
    public List<FactionPosition> GetAllPositions()
    {
        // A new list is built on each call, so adding to or removing from it does not change the
        // hierarchy. The FactionPosition objects in it are the same ones the departments hold,
        // though.
        var allPositions = new List<FactionPosition>();
        foreach (var department in departments)
        {
            allPositions.AddRange(department.positions);
        }
        return allPositions;
    }
    
    /// <summary>
    /// 获取势力层级的完整描述
    /// </summary>
    public string GetFullDescription()
    {
        // The three header lines always print; a null field just adds nothing, because string
        // concatenation treats null as empty. For RehabCenter the text starts with 网戒中心/学校, then
        // the structure and promotion lines, then a blank line.
        string desc = factionName + "\n";
        desc += "结构: " + structureDescription + "\n";
        desc += "晋升机制: " + promotionMechanism + "\n\n";
        
        // The features and departments sections are left out entirely when empty, so Citizen
        // prints no departments.
        if (uniqueFeatures.Count > 0)
        {
            desc += "特色:\n";
            foreach (var feature in uniqueFeatures)
            {
                desc += "- " + feature + "\n";
            }
            desc += "\n";
        }
        
        if (departments.Count > 0)
        {
            desc += "部门结构:\n";
            foreach (var department in departments)
            {
                // Only department names, descriptions and functions are listed; positions and
                // their duties are not part of this text.
                desc += "\n" + department.departmentName + ": " + department.description + "\n";
                foreach (var function in department.functions)
                {
                    desc += "  - " + function + "\n";
                }
            }
        }
        
        return desc;
    }
}
/// <summary>
/// 势力角色定义
/// </summary>
[System.Serializable]
public class FactionRole
{
    /// <summary>
    /// FactionSystemSO finds this role by comparing characterId with exact string equality.
    /// </summary>
    [Header("角色ID")]
    public string characterId;
    
    [Header("所属势力")]
    public FactionType factionType;
    
    
    /// <summary>
    /// Department and position default to empty strings. An empty value makes GetFactionDescription
    /// fall back to the faction name alone, and makes GetFullDescription omit that line.
    /// </summary>
    [Header("部门")]
    public string department = "";
    
    [Header("职位")]
    public string position = "";
    
    /// <summary>
    /// The Range attribute only limits the inspector slider. SetFactionRole stores whatever rank it
    /// is given, unchecked.
    /// </summary>
    [Header("势力等级")]
    [Range(1, 10)]
    public int rank = 1;  // 1-10，10为最高级
    
    
    [Header("入职时间")]
    public string joinTime = "";
    
    [Header("是否核心成员")]
    public bool isCoreMember;
    
    [Header("权限列表")]
    public List<string> permissions = new List<string>();
    
    
    [Header("特殊职责")]
    public List<string> specialDuties = new List<string>();
    
    /// <summary>
    /// GetFullDescription prints this as loyalty/100. Roles created by SetFactionRole start at 50.
    /// </summary>
    [Header("忠诚度")]
    [Range(0, 100)]
    public int loyalty = 50;
    
    /// <summary>
    /// The hidden role text is printed only when this flag is true and hiddenRole is non-empty.
    /// </summary>
    [Header("隐藏身份")]
    public bool hasHiddenRole;
    public string hiddenRole = "";
    public FactionType hiddenFactionType;
    
    /// <summary>
    /// 获取势力关系描述
    /// </summary>
    public string GetFactionDescription()
    {
        // Citizen returns a fixed label regardless of department or position. Otherwise both must
        // be non-empty for the long form. For example, RehabCenter, 教官部 and 教官 with rank 5 give
        // "网戒中心/学校 - 教官部 - 教官 (等级5)", while an empty position gives just "网戒中心/学校".
        if (factionType == FactionType.Citizen)
            return "普通市民";
        
        if (string.IsNullOrEmpty(department) || string.IsNullOrEmpty(position))
            return GetFactionName();
        
        return $"{GetFactionName()} - {department} - {position} (等级{rank})";
    }
    
    /// <summary>
    /// 获取势力名称
    /// </summary>
    public string GetFactionName()
    {
        // These labels repeat the factionName strings set in FactionHierarchy.InitializeData, so
        // renaming one means changing both to keep them matching. Any value outside the six cases
        // gets 无势力.
        switch (factionType)
        {
            case FactionType.Citizen:
                return "市民";
            case FactionType.RehabCenter:
                return "网戒中心/学校";
            case FactionType.VolunteerOrg:
                return "志愿者组织";
            case FactionType.PublicSector:
                return "公共势力";
            case FactionType.LocalPower:
                return "地方势力";
            case FactionType.Unknown:
                return "未知";
            default:
                return "无势力";
        }
    }
    
    /// <summary>
    /// 检查是否有特定权限
    /// </summary>
    public bool HasPermission(string permission)
    {
        // Checks only this role's own list with an exact string match. The permissions of the
        // matching FactionPosition in a hierarchy are not consulted.
        return permissions.Contains(permission);
    }
    
    /// <summary>
    /// 获取角色完整描述（包含职位职责）
    /// </summary>
    public string GetFullDescription(FactionHierarchy hierarchy = null)
    {
        // Lines are appended in a fixed order: faction, optional department, optional position
        // with rank, optional duties joined by commas, loyalty, optional hidden role, then the
        // hierarchy details.
        string desc = $"势力: {GetFactionName()}\n";
        
        if (!string.IsNullOrEmpty(department))
            desc += $"部门: {department}\n";
        
        if (!string.IsNullOrEmpty(position))
            desc += $"职位: {position} (等级{rank})\n";
        
        if (specialDuties.Count > 0)
            desc += $"职责: {string.Join(", ", specialDuties)}\n";
        
        desc += $"忠诚度: {loyalty}/100\n";
        
        if (hasHiddenRole && !string.IsNullOrEmpty(hiddenRole))
            desc += $"隐藏身份: {hiddenRole}\n";
        
        if (hierarchy != null)
        {
            // The lookup is by position name across all departments of the hierarchy, not limited
            // to this role's department. An empty or unmatched position yields null, and the
            // detail block is skipped.
            var pos = hierarchy.GetPosition(position);
            if (pos != null)
            {
                desc += $"\n职位描述: {pos.description}\n";
                if (pos.responsibilities.Count > 0)
                {
                    desc += "主要责任:\n";
                    foreach (var resp in pos.responsibilities)
                    {
                        desc += $"- {resp}\n";
                    }
                }
            }
        }
        
        return desc;
    }
}
/// <summary>
/// 势力系统配置
/// </summary>
[CreateAssetMenu(fileName = "NewFactionSystem", menuName = "Character System/Faction System")]
public class FactionSystemSO : ScriptableObject
{
    /// <summary>
    /// SetFactionRole keeps one entry per characterId by updating an existing entry. If duplicates
    /// get in another way, GetFactionRole finds only the first, so later ones are never read or
    /// updated through it.
    /// </summary>
    [Header("角色势力关系")]
    public List<FactionRole> factionRoles = new List<FactionRole>();
    
    /// <summary>
    /// Filled in bulk by InitializeHierarchies, or one at a time by GetFactionHierarchy when a type
    /// is first requested.
    /// </summary>
    [Header("势力层级定义")]
    public List<FactionHierarchy> factionHierarchies = new List<FactionHierarchy>();
    
    [Header("势力间关系")]
    public List<FactionRelationship> factionRelationships = new List<FactionRelationship>();

    /// <summary>
    /// 初始化势力层级结构
    /// </summary>
    public void InitializeHierarchies()
    {
        // Clearing first discards every hierarchy already in the list, including inspector edits.
        // One fresh hierarchy is then rebuilt for each value Enum.GetValues returns.
        factionHierarchies.Clear();
        
        foreach (FactionType factionType in System.Enum.GetValues(typeof(FactionType)))
        {
            var hierarchy = new FactionHierarchy(factionType);
            factionHierarchies.Add(hierarchy);
        }
    }
    
    /// <summary>
    /// 获取势力角色信息
    /// </summary>
    public FactionRole GetFactionRole(string characterId)
    {
        // List.Find returns null when no characterId matches, and the methods below treat that as
        // a character with no faction.
        return factionRoles.Find(role => role.characterId == characterId);
    }
    
    /// <summary>
    /// 设置角色势力
    /// </summary>
    public void SetFactionRole(string characterId, FactionType factionType, 
        string department = "", string position = "", int rank = 1)
    {
        // An update reuses the existing object: only faction, department, position and rank are
        // replaced, so loyalty, permissions, duties and hidden-role fields keep their values. An
        // existing loyalty of 80 stays 80 after a faction change. A newly added role gets the
        // class defaults, such as loyalty 50 and empty lists.
        var existingRole = GetFactionRole(characterId);
        if (existingRole != null)
        {
            // 更新现有角色
            existingRole.factionType = factionType;
            existingRole.department = department;
            existingRole.position = position;
            existingRole.rank = rank;
        }
        else
        {
            // 添加新角色
            factionRoles.Add(new FactionRole
            {
                characterId = characterId,
                factionType = factionType,
                department = department,
                position = position,
                rank = rank
            });
        }
    }
    
    /// <summary>
    /// 获取势力层级
    /// </summary>
    public FactionHierarchy GetFactionHierarchy(FactionType factionType)
    {
        // A missing type is built on demand and appended to factionHierarchies. This getter
        // therefore changes the asset's list, and later calls return that same instance.
        var hierarchy = factionHierarchies.Find(h => h.factionType == factionType);
        if (hierarchy == null)
        {
            hierarchy = new FactionHierarchy(factionType);
            factionHierarchies.Add(hierarchy);
        }
        return hierarchy;
    }

    /// <summary>
    /// 获取网戒中心特定的角色
    /// </summary>
    public string GetRehabCenterSpecificRole(string characterId)
    {
        // Returns an empty string both for an unknown character and for one outside RehabCenter.
        // Otherwise position is matched by substring in a fixed order and the first hit wins: 高级教官
        // maps to 教官 and 招生主任 to 招生人员. A position matching none comes back unchanged. Contains is
        // called directly, so position must not be null.
        var role = GetFactionRole(characterId);
        if (role == null || role.factionType != FactionType.RehabCenter)
            return "";
        
        // 根据职位返回特定的网戒中心角色描述
        if (role.position.Contains("校长") || role.position.Contains("负责人"))
            return "校长/负责人";
        else if (role.position.Contains("教官"))
            return "教官";
        else if (role.position.Contains("招生"))
            return "招生人员";
        else if (role.position.Contains("心理") || role.position.Contains("医生"))
            return "心理医生";
        else if (role.position.Contains("行政") || role.position.Contains("人事"))
            return "行政人员";
        else if (role.position.Contains("舆情") || role.position.Contains("公关"))
            return "公关人员";
        else if (role.position.Contains("保安") || role.position.Contains("门卫"))
            return "保安/门卫";
        else
            return role.position;
    }
    
    /// <summary>
    /// 获取志愿者组织特定的角色
    /// </summary>
    public string GetVolunteerOrgSpecificRole(string characterId)
    {
        // Follows the same pattern for VolunteerOrg: 情报员 gives 情报人员 and 行动员 gives 行动人员. The 行动
        // test excludes positions containing 武斗, so one containing both reaches the 武斗专员 branch. A
        // position containing 情报, 法律 or 舆情 is matched before either.
        var role = GetFactionRole(characterId);
        if (role == null || role.factionType != FactionType.VolunteerOrg)
            return "";
        
        // 根据职位返回特定的志愿者组织角色描述
        if (role.position.Contains("情报"))
            return "情报人员";
        else if (role.position.Contains("法律"))
            return "法律顾问";
        else if (role.position.Contains("舆情"))
            return "舆情专员";
        else if (role.position.Contains("行动") && !role.position.Contains("武斗"))
            return "行动人员";
        else if (role.position.Contains("武斗"))
            return "武斗专员";
        else
            return role.position;
    }
    
    /// <summary>
    /// 检查角色是否属于特定势力
    /// </summary>
    public bool IsCharacterInFaction(string characterId, FactionType factionType)
    {
        // Returns false both when the character has no role and when it belongs to another
        // faction.
        var role = GetFactionRole(characterId);
        return role != null && role.factionType == factionType;
    }
    
    /// <summary>
    /// 获取属于特定势力的所有角色
    /// </summary>
    public List<string> GetCharactersInFaction(FactionType factionType)
    {
        // Results follow the order of factionRoles, and the list is empty when nobody matches.
        return factionRoles
            .Where(role => role.factionType == factionType)
            .Select(role => role.characterId)
            .ToList();
    }
    
    /// <summary>
    /// 获取属于特定势力部门的所有角色
    /// </summary>
    public List<string> GetCharactersInDepartment(FactionType factionType, string department)
    {
        // department is compared exactly, so passing an empty string matches only roles whose
        // department was never set.
        return factionRoles
            .Where(role => role.factionType == factionType && role.department == department)
            .Select(role => role.characterId)
            .ToList();
    }
    
    /// <summary>
    /// 获取角色的势力描述
    /// </summary>
    public string GetCharacterFactionDescription(string characterId)
    {
        // Picks the hierarchy from the role's own faction, creating and storing it if absent. The
        // role then formats itself with that hierarchy's position details.
        var role = GetFactionRole(characterId);
        if (role == null) return "无势力信息";
        
        var hierarchy = GetFactionHierarchy(role.factionType);
        return role.GetFullDescription(hierarchy);
    }
}
