/*
 * Keeps a registry of character assets by id and a mutable relationship state for each, holding
 * affection, trust, suspicion and revealed secrets. Start fills the registry from
 * Resources/Characters and then from the inspector array. Each first registration creates a
 * default state of 0/50/0. The Modify and Add methods clamp values and raise change events, while
 * SetCharacterValue and the reset methods change state silently. Save and Load copy the dictionary
 * itself but not the CharacterState objects in it, and the getters return fresh-state defaults for
 * unknown ids.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 角色管理器
/// 跟踪玩家与角色之间的关系状态
/// </summary>
public class CharacterManager : MonoBehaviour
{
    [Header("角色数据库")]
    public CharacterDataSO[] characterDatabase;

    /// <summary>
    /// Later registrations overwrite earlier ones with the same id.
    /// </summary>
    private Dictionary<string, CharacterDataSO> characters = new Dictionary<string, CharacterDataSO>();
    /// <summary>
    /// Shares ids with characters, but after LoadCharacterStates it holds exactly the loaded ids,
    /// which may differ from the registry.
    /// </summary>
    private Dictionary<string, CharacterState> characterStates = new Dictionary<string, CharacterState>();

    // 事件
    public delegate void CharacterValueChangedEvent(string characterId, int newValue);
    /// <summary>
    /// Each event receives the value after clamping, not the requested change.
    /// </summary>
    public event CharacterValueChangedEvent OnAffectionChanged;
    public event CharacterValueChangedEvent OnTrustChanged;
    public event CharacterValueChangedEvent OnSuspicionChanged;

    public delegate void SecretRevealedEvent(string characterId, string secret);
    public event SecretRevealedEvent OnSecretRevealed;

    /// <summary>
    /// The registry stays empty until this Start runs, so lookups made earlier in the frame order
    /// find no characters.
    /// </summary>
    private void Start()
    {
        InitializeCharacterDatabase();
    }

    private void InitializeCharacterDatabase()
    {
        // 优先从 Resources 文件夹加载所有角色数据
        CharacterDataSO[] resourceCharacters = Resources.LoadAll<CharacterDataSO>("Characters");
        foreach (var character in resourceCharacters)
        {
            RegisterCharacter(character);
        }

        // 同时也注册手动分配的（如果存在）
        if (characterDatabase != null)
        {
            // The inspector array is registered second, so an asset here replaces a Resources
            // asset with the same id. The existing state is kept.
            foreach (var character in characterDatabase)
            {
                RegisterCharacter(character);
            }
        }
    }

    private void RegisterCharacter(CharacterDataSO character)
    {
        // A null asset or one with an empty id is skipped entirely, so it gets neither a registry
        // entry nor a state.
        if (character == null || string.IsNullOrEmpty(character.characterId)) return;

        characters[character.characterId] = character;

        // A state is only created the first time an id is seen, so registering a duplicate never
        // resets accumulated values.
        if (!characterStates.ContainsKey(character.characterId))
        {
            characterStates[character.characterId] = new CharacterState
            {
                characterId = character.characterId,
                affection = 0,
                trust = 50,
                suspicion = 0
            };
        }
    }

    /// <summary>
    /// Unknown ids return null rather than throwing.
    /// </summary>
    public CharacterDataSO GetCharacter(string characterId)
    {
        if (!characters.ContainsKey(characterId)) return null;
        return characters[characterId];
    }

    public CharacterState GetCharacterState(string characterId)
    {
        if (!characterStates.ContainsKey(characterId)) return null;
        return characterStates[characterId];
    }

    public List<string> GetAllCharacterIds()
    {
        return new List<string>(characters.Keys);
    }

    public bool CharacterExists(string characterId)
    {
        return characters.ContainsKey(characterId);
    }

    /// <summary>
    /// These defaults match a fresh state, so an unknown id and an untouched character read the
    /// same: 0 affection, 50 trust, 0 suspicion.
    /// </summary>
    public int GetAffection(string characterId)
    {
        if (!characterStates.ContainsKey(characterId)) return 0;
        return characterStates[characterId].affection;
    }

    public int GetTrust(string characterId)
    {
        if (!characterStates.ContainsKey(characterId)) return 50;
        return characterStates[characterId].trust;
    }

    public int GetSuspicion(string characterId)
    {
        if (!characterStates.ContainsKey(characterId)) return 0;
        return characterStates[characterId].suspicion;
    }

    /// <summary>
    /// For trust 90 and a change of +25, the sum 115 is clamped to 100 and the event reports 100.
    /// An unknown id does nothing and raises no event.
    /// </summary>
    public void ModifyTrust(string characterId, int change)
    {
        if (characterStates.ContainsKey(characterId))
        {
            characterStates[characterId].trust = Mathf.Clamp(
                characterStates[characterId].trust + change, 0, 100
            );
            Debug.Log($"角色 {characterId} 信任度变化: {change}, 当前: {characterStates[characterId].trust}");
            OnTrustChanged?.Invoke(characterId, characterStates[characterId].trust);
        }
    }

    /// <summary>
    /// Affection uses the wider range -100 to 100. For example, -90 with a change of -30 clamps to
    /// -100.
    /// </summary>
    public void ModifyAffection(string characterId, int change)
    {
        if (characterStates.ContainsKey(characterId))
        {
            characterStates[characterId].affection = Mathf.Clamp(
                characterStates[characterId].affection + change, -100, 100
            );
            Debug.Log($"角色 {characterId} 好感度变化: {change}, 当前: {characterStates[characterId].affection}");
            OnAffectionChanged?.Invoke(characterId, characterStates[characterId].affection);
        }
    }

    /// <summary>
    /// A negative amount lowers suspicion, with a floor of 0. For example, 10 with -25 gives 0.
    /// </summary>
    public void AddSuspicion(string characterId, int amount)
    {
        if (characterStates.ContainsKey(characterId))
        {
            characterStates[characterId].suspicion = Mathf.Clamp(
                characterStates[characterId].suspicion + amount, 0, 100
            );
            Debug.Log($"角色 {characterId} 怀疑度增加: {amount}, 当前: {characterStates[characterId].suspicion}");
            OnSuspicionChanged?.Invoke(characterId, characterStates[characterId].suspicion);
        }
    }

    /// <summary>
    /// Any negative argument means "leave unchanged", so this method cannot set affection to a
    /// negative value. It raises no events and ignores unknown ids.
    /// </summary>
    public void SetCharacterValue(string characterId, int affection = -1, int trust = -1, int suspicion = -1)
    {
        if (!characterStates.ContainsKey(characterId)) return;
        var state = characterStates[characterId];
        if (affection >= 0) state.affection = Mathf.Clamp(affection, -100, 100);
        if (trust >= 0) state.trust = Mathf.Clamp(trust, 0, 100);
        if (suspicion >= 0) state.suspicion = Mathf.Clamp(suspicion, 0, 100);
    }

    /// <summary>
    /// Uses the asset's single secret string. The event fires only on the first reveal, because
    /// repeats are filtered by the Contains check.
    /// </summary>
    public void RevealSecret(string characterId)
    {
        var character = GetCharacter(characterId);
        if (character != null && !string.IsNullOrEmpty(character.secret))
        {
            var state = GetCharacterState(characterId);
            if (state != null && !state.revealedSecrets.Contains(character.secret))
            {
                state.revealedSecrets.Add(character.secret);
                Debug.Log($"揭示秘密: {character.characterName} 的秘密 - {character.secret}");
                OnSecretRevealed?.Invoke(characterId, character.secret);
            }
        }
    }

    /// <summary>
    /// Records an arbitrary secret text without checking it against the asset and without raising
    /// OnSecretRevealed.
    /// </summary>
    public void AddRevealedSecret(string characterId, string secret)
    {
        if (!characterStates.ContainsKey(characterId)) return;
        var state = characterStates[characterId];
        if (!state.revealedSecrets.Contains(secret))
        {
            state.revealedSecrets.Add(secret);
        }
    }

    public bool IsSecretRevealed(string characterId, string secret)
    {
        if (!characterStates.ContainsKey(characterId)) return false;
        return characterStates[characterId].revealedSecrets.Contains(secret);
    }

    /// <summary>
    /// Returns a copy, so callers cannot alter the stored list through it.
    /// </summary>
    public List<string> GetRevealedSecrets(string characterId)
    {
        if (!characterStates.ContainsKey(characterId)) return new List<string>();
        return new List<string>(characterStates[characterId].revealedSecrets);
    }

    /// <summary>
    /// Resets only ids that already have a state; the registry and event subscribers are untouched.
    /// </summary>
    public void ResetAllCharacterStates()
    {
        foreach (var state in characterStates.Values)
        {
            state.affection = 0;
            state.trust = 50;
            state.suspicion = 0;
            state.revealedSecrets.Clear();
        }
        Debug.Log("所有角色状态已重置");
    }

    public void ResetCharacterState(string characterId)
    {
        if (characterStates.ContainsKey(characterId))
        {
            characterStates[characterId].affection = 0;
            characterStates[characterId].trust = 50;
            characterStates[characterId].suspicion = 0;
            characterStates[characterId].revealedSecrets.Clear();
            Debug.Log($"角色 {characterId} 状态已重置");
        }
    }

    /// <summary>
    /// Only the dictionary is new; its values are the live CharacterState objects, so later changes
    /// also appear in the returned copy unless the caller uses Clone.
    /// </summary>
    public Dictionary<string, CharacterState> SaveCharacterStates()
    {
        return new Dictionary<string, CharacterState>(characterStates);
    }

    public void LoadCharacterStates(Dictionary<string, CharacterState> savedStates)
    {
        if (savedStates != null)
        {
            // Replaces every state with the loaded set. Registered ids missing from it then read
            // as defaults and ignore modifiers. A null argument keeps the current states.
            characterStates = new Dictionary<string, CharacterState>(savedStates);
            Debug.Log("角色状态已加载");
        }
    }

    /// <summary>
    /// Zero changes are skipped per kind. Suspicion is only applied when the change is positive,
    /// while affection and trust also apply negative changes.
    /// </summary>
    public void BatchModifyValues(List<string> characterIds, int affectionChange = 0, int trustChange = 0, int suspicionChange = 0)
    {
        foreach (string characterId in characterIds)
        {
            if (affectionChange != 0) ModifyAffection(characterId, affectionChange);
            if (trustChange != 0) ModifyTrust(characterId, trustChange);
            if (suspicionChange > 0) AddSuspicion(characterId, suspicionChange);
        }
    }

    /// <summary>
    /// Scans registered assets, not states, and returns them in dictionary order; assets with a
    /// null chapter list are skipped.
    /// </summary>
    public List<CharacterDataSO> GetCharactersInChapter(int chapterId)
    {
        List<CharacterDataSO> chapterCharacters = new List<CharacterDataSO>();
        foreach (var character in characters.Values)
        {
            if (character.involvedChapters != null && character.involvedChapters.Contains(chapterId))
            {
                chapterCharacters.Add(character);
            }
        }
        return chapterCharacters;
    }
}

/// <summary>
/// 角色状态 - 存储动态的角色关系数据
/// </summary>
[System.Serializable]
public class CharacterState
{
    public string characterId;
    public int affection;      // -100 to 100 (厌恶到挚爱)
    public int trust;          // 0 to 100   (怀疑到信任)
    public int suspicion;      // 0 to 100   (无嫌疑到高度可疑)
    public List<string> revealedSecrets = new List<string>();

    public CharacterState() { }

    /// <summary>
    /// The default arguments match the values RegisterCharacter gives a new character.
    /// </summary>
    public CharacterState(string characterId, int affection = 0, int trust = 50, int suspicion = 0)
    {
        this.characterId = characterId;
        this.affection = affection;
        this.trust = trust;
        this.suspicion = suspicion;
    }

    public string GetSummary()
    {
        return $"角色: {characterId}, 好感: {affection}, 信任: {trust}, 怀疑: {suspicion}, 已揭示秘密: {revealedSecrets.Count}个";
    }

    /// <summary>
    /// Bands are tested from the top down and each lower bound is inclusive. Affection 45 lands in
    /// the &gt;=40 band, and -30 fails the -20 test and lands in the &gt;=-40 band.
    /// </summary>
    public string GetAffectionLevel()
    {
        if (affection >= 80) return "深爱";
        if (affection >= 60) return "喜欢";
        if (affection >= 40) return "友好";
        if (affection >= 20) return "有好感";
        if (affection >= 0) return "中立";
        if (affection >= -20) return "轻微反感";
        if (affection >= -40) return "反感";
        if (affection >= -60) return "讨厌";
        return "憎恨";
    }

    /// <summary>
    /// The registration default of 50 falls in the &gt;=40 band.
    /// </summary>
    public string GetTrustLevel()
    {
        if (trust >= 80) return "完全信任";
        if (trust >= 60) return "高度信任";
        if (trust >= 40) return "一般信任";
        if (trust >= 20) return "轻微信任";
        return "不信任";
    }

    public string GetSuspicionLevel()
    {
        if (suspicion >= 80) return "高度怀疑";
        if (suspicion >= 60) return "怀疑";
        if (suspicion >= 40) return "留意";
        if (suspicion >= 20) return "略微可疑";
        return "无嫌疑";
    }

    /// <summary>
    /// Copies the secrets list as well, so the clone stays independent of later reveals, unlike the
    /// shared objects from SaveCharacterStates.
    /// </summary>
    public CharacterState Clone()
    {
        return new CharacterState
        {
            characterId = this.characterId,
            affection = this.affection,
            trust = this.trust,
            suspicion = this.suspicion,
            revealedSecrets = new List<string>(this.revealedSecrets)
        };
    }

    public override string ToString()
    {
        return GetSummary();
    }
}
