/// <summary>
/// Enums shared across the game's systems.
/// </summary>
public static class GlobalEnums
{
    public enum ItemType
    {
        None,
        Prop,
        Clue
    }

    /// <summary>
    /// Runs 0..n-1 with no gaps, as GameManager.AdvanceTime needs.
    /// </summary>
    public enum TimePeriod
    {
        Morning,
        Afternoon,
        Evening
    }

    /// <summary>
    /// Names match the scenes in the build, since they are loaded by name.
    /// </summary>
    public enum SceneName
    {
        HomeScene,
        MapScene,
        ExploreScene,
        NPCInteraction,
        ActionScene,
        HologramView,
        HologramView01,
        HologramView02
    }

    /// <summary>
    /// Names match the panel objects, which UIManager finds by name.
    /// </summary>
    public enum UIPanelName
    {
        HomeMainPanel,
        MainMenuPanel,
        PausePanel,
        SaveLoadPanel,
        TerminalPanel,
        MapPanel,
        HologramPanel,
        ReasoningPanel
    }
}
