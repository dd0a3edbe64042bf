/*
 * Registers each assigned spawn point with PlayerSpawnSystem on Awake and removes the same points
 * on destroy, so spawn availability follows this object's lifetime.
 */
using UnityEngine;

public class HouseSpawn : MonoBehaviour
{
    [SerializeField] public Transform[] spawnPoints;
    public void Awake()
    {
        foreach (Transform spawnPoint in spawnPoints)
        {
            PlayerSpawnSystem.AddSpawnPoint(spawnPoint);
        }
    }

    public void OnDestroy()
    {
        foreach (Transform spawnPoint in spawnPoints)
        {
            PlayerSpawnSystem.RemoveSpawnPoint(spawnPoint);
        }
    }
}
