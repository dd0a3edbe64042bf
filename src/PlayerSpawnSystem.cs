/*
 * Places one player object per readied connection, on the server only. Spawn points collect in a
 * static list shared by every instance, the server-readied event calls SpawnPlayer, and each call
 * takes the next point in list order. Each point is used once; when they run out, an error is
 * logged and that connection gets no player.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;

/// <summary>
/// Spawns each ready connection's player at the next house spawn point; HouseSpawn registers the
/// points.
/// </summary>
public class PlayerSpawnSystem : NetworkBehaviour
{
    [SerializeField] private GameObject playerPrefab = null;

    private static List<Transform> spawnPoints = new List<Transform>();

    /// <summary>
    /// Per instance while spawnPoints is static, so a new spawn system starts again from point 0.
    /// </summary>
    private int nextIndex = 0;

    public static void AddSpawnPoint(Transform transform)
    {
        spawnPoints.Add(transform);
    }

    public static void RemoveSpawnPoint(Transform transform)
    {
        spawnPoints.Remove(transform);
    }

    public override void OnStartServer()
    {
        NetworkManagerMafia.OnServerReadied += SpawnPlayer;
    }

    private void OnDestroy()
    {
        NetworkManagerMafia.OnServerReadied -= SpawnPlayer;
    }

    [Server]
    public void SpawnPlayer(NetworkConnection conn)
    {
        if (nextIndex >= spawnPoints.Count)
        {
            Debug.LogError("Missing spawn point for player " + nextIndex);
            return;
        }
        Transform spawnPoint = spawnPoints[nextIndex];
        GameObject playerInstance = Instantiate(playerPrefab, spawnPoint.position, spawnPoint.rotation);
        NetworkServer.Spawn(playerInstance, conn);
        nextIndex++;
    }
}
