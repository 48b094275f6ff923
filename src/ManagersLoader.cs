/*
 * When either the GameManager or the PhoneCallManager singleton is missing, instantiates the
 * assigned managers prefab. It then destroys its own object whether or not anything was created,
 * so only the spawned managers remain.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ManagersLoader : MonoBehaviour
{
    [Tooltip("The Managers prefab to instantiate if not found")]
    public GameObject managersPrefab;

    private void Awake()
    {
        // Check if GameManager and PhoneCallManager exist
        if (GameManager.Instance == null || PhoneCallManager.Instance == null)
        {
            if (managersPrefab != null)
            {
                Debug.Log("ManagersLoader: Managers not found. Instantiating from prefab.");
                GameObject managers = Instantiate(managersPrefab);
                managers.name = "Managers";
            }
            else
            {
                Debug.LogError("ManagersLoader: Managers Prefab is not assigned!");
            }
        }
        
        // Destroy this loader, leaving the Managers object
        Destroy(gameObject);
    }
}
