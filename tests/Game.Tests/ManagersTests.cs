/*
 * Checks how the shared managers start from a prefab: a loader spawns them once, the game manager
 * picks up its child systems, extra copies destroy themselves, and the same managers survive a
 * scene load.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ManagersTests : EngineTest
{
    private static GameObject ManagersPrefab()
    {
        GameObject prefab = Engine.Prefab("Managers");
        prefab.AddComponent<GameManager>();
        prefab.AddComponent<PhoneCallManager>();
        foreach (Type type in new[] { typeof(InventorySystem), typeof(ClueManager), typeof(CharacterManager), typeof(SaveLoadManager) })
        {
            var child = new GameObject(type.Name);
            child.transform.SetParent(prefab.transform);
            child.AddComponent(type);
        }
        return prefab;
    }

    [Fact]
    public void LoaderBootstrapsTheManagersOnce()
    {
        GameObject prefab = ManagersPrefab();
        ManagersLoader first = Make<ManagersLoader>("Loader", l => l.managersPrefab = prefab);

        // The loader destroys itself after spawning the managers, so Unity's overloaded equality
        // reports it as null.
        Assert.True(first == null);
        GameObject managers = GameObject.Find("Managers");
        Assert.NotNull(managers);
        GameManager gm = GameManager.Instance;
        Assert.Same(managers, gm.gameObject);
        Assert.NotNull(gm.inventorySystem);
        Assert.NotNull(gm.clueManager);
        Assert.NotNull(gm.characterManager);
        Assert.NotNull(gm.saveLoadManager);

        // A second loader sees the existing managers and spawns no new copy.
        Make<ManagersLoader>("Loader", l => l.managersPrefab = prefab);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<GameManager>());

        // A second copy of the managers destroys itself and the first stays.
        GameObject copy = UnityEngine.Object.Instantiate(prefab);
        Assert.True(copy == null);
        Assert.Same(gm, GameManager.Instance);

        // After the scene change the same instance is still live, so the managers carry over
        // between scenes.
        SceneManager.LoadScene("MapScene");
        Engine.Frame();
        Assert.Equal("MapScene", SceneManager.GetActiveScene().name);
        Assert.Same(gm, GameManager.Instance);
        Assert.True(GameManager.Instance != null);
    }
}
