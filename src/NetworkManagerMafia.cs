using System;
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Gives each connection a room player in the menu, and on StartGame a game player that keeps the
/// lobby name, then changes to the game scene, where each ready connection gets its player spawned.
/// </summary>
public class NetworkManagerMafia : NetworkManager
{
    [SerializeField] private int minPlayers = 2;
    [SerializeField] private string menuScene = "MainMenu";
    [SerializeField] private string gameScene = "Scene_Map_Village";

    [Header("Room")]
    [SerializeField] private NetworkRoomPlayerMafia roomPlayerPrefab = null;

    [Header("Game")]
    [SerializeField] private NetworkGamePlayer gamePlayerPrefab = null;

    public static event Action OnClientConnected;
    public static event Action OnClientDisconnected;
    public static event Action<NetworkConnection> OnServerReadied;

    public List<NetworkRoomPlayerMafia> RoomPlayers { get; } = new List<NetworkRoomPlayerMafia>();
    public List<NetworkGamePlayer> GamePlayers { get; } = new List<NetworkGamePlayer>();

    public override void OnClientConnect()
    {
        base.OnClientConnect();
        OnClientConnected?.Invoke();
    }

    public override void OnClientDisconnect()
    {
        base.OnClientDisconnect();
        OnClientDisconnected?.Invoke();
    }

    public override void OnServerAddPlayer(NetworkConnection conn)
    {
        if (SceneManager.GetActiveScene().name == menuScene)
        {
            NetworkRoomPlayerMafia roomPlayerInstance = Instantiate(roomPlayerPrefab);
            roomPlayerInstance.IsLeader = RoomPlayers.Count == 0;
            NetworkServer.AddPlayerForConnection(conn, roomPlayerInstance.gameObject);
        }
    }

    public void StartGame()
    {
        if (SceneManager.GetActiveScene().name == menuScene && RoomPlayers.Count >= minPlayers)
        {
            ServerChangeScene(gameScene);
        }
    }

    /// <summary>
    /// From the menu to the game, each room player is replaced by a game player with its name and
    /// leadership before the scene changes.
    /// </summary>
    public override void ServerChangeScene(string newSceneName)
    {
        if (SceneManager.GetActiveScene().name == menuScene && newSceneName == gameScene)
        {
            foreach (NetworkRoomPlayerMafia roomPlayer in RoomPlayers.ToArray())
            {
                NetworkConnection conn = roomPlayer.connectionToClient;
                NetworkGamePlayer gamePlayerInstance = Instantiate(gamePlayerPrefab);
                gamePlayerInstance.SetDisplayName(roomPlayer.DisplayName);
                gamePlayerInstance.IsLeader = roomPlayer.IsLeader;
                NetworkServer.ReplacePlayerForConnection(conn, gamePlayerInstance.gameObject);
            }
        }

        base.ServerChangeScene(newSceneName);
    }

    public override void OnServerReady(NetworkConnection conn)
    {
        base.OnServerReady(conn);
        OnServerReadied?.Invoke(conn);
    }
}
