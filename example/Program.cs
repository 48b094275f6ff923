using UnityEngine;

// The start: does Unity's part for the game's scripts.
public static class Program
{
    public static void Main()
    {
        var managers = new GameObject("Managers");
        managers.AddComponent<GameManager>();
        Engine.Frame();
        Debug.Log("Managers started: " + (GameManager.Instance != null));
    }
}
