/*
 * Writes a status report of the game's singleton managers, reasoning state and game flags to the
 * Unity console. It runs once at start, on each press of the debug key, or from the component's
 * context menu. Each section reads its manager only after its Instance has passed a null check,
 * and the whole report goes out as a single log entry.
 */
using UnityEngine;
using System.Text;

public class GameFlowDebugger : MonoBehaviour
{
    [Header("Debug Controls")]
    public bool checkOnStart = true;
    /// <summary>
    /// Checked every frame in Update with GetKeyDown, so holding the key reports only once per
    /// press.
    /// </summary>
    public KeyCode debugKey = KeyCode.BackQuote;

    void Start()
    {
        if (checkOnStart)
        {
            CheckGameStatus();
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(debugKey))
        {
            CheckGameStatus();
        }
    }

    [ContextMenu("Check Status")]
    public void CheckGameStatus()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("=== GAME FLOW DEBUG REPORT ===");

        // 1. Check Managers
        sb.AppendLine("[Managers]");
        sb.AppendLine($"GameManager: {(GameManager.Instance != null ? "OK" : "MISSING")}");
        sb.AppendLine($"ReasoningManager: {(ReasoningManager.Instance != null ? "OK" : "MISSING")}");
        sb.AppendLine($"UIManager: {(UIManager.Instance != null ? "OK" : "MISSING")}");

        // 2. Check Reasoning State
        if (ReasoningManager.Instance != null)
        {
            sb.AppendLine("\n[Reasoning System]");
            // Reads currentPuzzle.title only when a puzzle is set; otherwise prints NONE.
            sb.AppendLine($"Current Puzzle: {(ReasoningManager.Instance.currentPuzzle != null ? ReasoningManager.Instance.currentPuzzle.title : "NONE")}");

            sb.AppendLine("Available Clues:");
            var clues = ReasoningManager.Instance.GetAvailableNodes();
            foreach (var c in clues)
            {
                sb.AppendLine($" - {c.clueName} (ID: {c.clueId})");
            }

            sb.AppendLine("Available Inventory:");
            var items = ReasoningManager.Instance.GetAvailableInventory();
            foreach (var item in items)
            {
                sb.AppendLine($" - {item.itemName} (ID: {item.itemId})");
            }
        }

        // 3. Check Flags
        if (GameManager.Instance != null)
        {
            sb.AppendLine("\n[Game Flags]");
            // Flags are listed as key: value pairs; the section header appears even when gameFlags
            // is null.
            if (GameManager.Instance.gameFlags != null)
            {
                foreach (var flag in GameManager.Instance.gameFlags)
                {
                    sb.AppendLine($" - {flag.Key}: {flag.Value}");
                }
            }
        }

        // 4. Check UI
        if (UIManager.Instance != null)
        {
            // Only the section header is written for the UI state.
            sb.AppendLine("\n[UI State]");
        }

        Debug.Log(sb.ToString());
    }
}
