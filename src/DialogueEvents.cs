/// <summary>
/// 全局对话相关事件管理器，用于解耦
/// </summary>
public static class DialogueEvents
{
    public delegate void ClueFoundHandler(ClueDataSO clue);
    public static event ClueFoundHandler OnClueFound;

    public static void TriggerOnClueFound(ClueDataSO clue)
    {
        // clue.clueName is read before any handler runs, so a null clue throws here.
        UnityEngine.Debug.Log($"[DialogueEvents] TriggerOnClueFound: {clue.clueName}");
        // With no subscribers, only the log line happens.
        OnClueFound?.Invoke(clue);
    }
}
