/*
 * Creates a NetworkManager from the assigned prefab when none exists, then removes itself.
 */
using UnityEngine;


public class SpawnScriptManager : MonoBehaviour
{
    public GameObject networkManager;

    private void Awake()
    {
        if (FindObjectsOfType<NetworkManager>().Length == 0)
        {
            Instantiate(networkManager);
        }

        Destroy(this.gameObject);
    }
}
