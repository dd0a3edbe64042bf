/*
 * Checks the hosted lobby from the menu. It covers the player list and Discord presence as raw TCP
 * clients join and leave, that only the leader's start command leaves the menu, and that the
 * join-by-code button locks while a connection attempt runs. It also checks that starting the game
 * spawns each connection at its own house spawn point. Extra players are plain TcpClient
 * connections that Keep registers, so Restart closes them.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LobbyTests : GameTest
{
    /// <summary>
    /// The running network manager cast to the game's room manager; the cast throws if a different
    /// manager type is active.
    /// </summary>
    static NetworkManagerMafia Room => (NetworkManagerMafia)NetworkManager.singleton;

    TcpClient Connect()
    {
        // Counts room players before connecting and waits for one more, so the returned client is
        // known to have a room player on the server.
        int before = Room.RoomPlayers.Count;
        TcpClient client = Keep(new TcpClient("127.0.0.1", NetworkManager.port));
        RunUntil(() => Room.RoomPlayers.Count > before, "the connection's room player");
        return client;
    }

    void HostLobby()
    {
        StartMenu();
        Click("Canvas/MainMenu/Play");
        Click("Canvas/PlayPanel/LandingPage/Host");
        Host.Frame();
    }

    [Fact]
    public void J3_HostALobbyListsPlayersAndOnlyTheLeaderStarts()
    {
        HostLobby();
        Assert.False(Shown("Canvas/PlayPanel/LandingPage"));
        Assert.Equal("GUEST_PLAYER", Text("Canvas/Lobby/Player1"));
        Assert.Equal("Waiting For Player...", Text("Canvas/Lobby/Player2"));
        Assert.True(Get<UnityEngine.UI.Button>("Canvas/Lobby/Start").interactable);
        Assert.Equal("Waiting for players (1/10)", Presence.State);

        TcpClient client = Connect();
        Host.Frame();
        Assert.Equal("Waiting for players (2/10)", Presence.State);
        Assert.Equal("Loading...", Text("Canvas/Lobby/Player2"));
        // The second room player is not the leader, so its start command must leave the scene at
        // MainMenu.
        Room.RoomPlayers[1].CmdStartGame();
        Host.Frame();
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

        // The host's view as a non-leader's: its button locks and does nothing.
        Room.RoomPlayers[0].IsLeader = false;
        client.Close();
        RunUntil(() => Room.RoomPlayers.Count == 1, "the client to leave");
        Host.Frame();
        Assert.Equal("Waiting for players (1/10)", Presence.State);
        Assert.Equal("Waiting For Player...", Text("Canvas/Lobby/Player2"));
        // A false return from Screen.Click means the locked Start button did not act; the direct
        // command afterwards checks that the server also refuses, 0.1 s later.
        Assert.False(Screen.Click("Canvas/Lobby/Start"));
        Room.RoomPlayers[0].CmdStartGame();
        Host.Run(0.1f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void J4_JoinALobbyLocksJoinUntilConnectedOrFailed()
    {
        // A plain TCP listener holds the game's port for the join to reach, and finally stops it
        // even when an assertion fails.
        var listener = new TcpListener(IPAddress.Loopback, NetworkManager.port);
        listener.Start();
        try
        {
            StartMenu();
            Click("Canvas/MainMenu/Play");
            Click("Canvas/PlayPanel/LandingPage/Join");
            Click("Canvas/PlayPanel/JoinPanel/ByCode");
            var join = Get<UnityEngine.UI.Button>("Canvas/PlayPanel/JoinPanel/CodePanel/Join");

            // With an empty address the button is interactable before the click, the click itself
            // returns false, and the button unlocks again once the attempt ends without a
            // connection.
            Screen.Type("Canvas/PlayPanel/JoinPanel/CodePanel/Address", "");
            Assert.True(join.interactable);
            Assert.False(Screen.Click("Canvas/PlayPanel/JoinPanel/CodePanel/Join"));
            RunUntil(() => join.interactable, "the failed join to unlock the button");
            Assert.False(NetworkClient.isConnected);

            Screen.Type("Canvas/PlayPanel/JoinPanel/CodePanel/Address", "127.0.0.1");
            Assert.False(Screen.Click("Canvas/PlayPanel/JoinPanel/CodePanel/Join"));
            RunUntil(() => join.interactable, "the join to succeed");
            Assert.True(NetworkClient.isConnected);
            // As a client the presence shows 0 of 10 room players with the main-menu details.
            Assert.Equal(("Waiting for players (0/10)", "Chilling in the Main Menu"), (Presence.State, Presence.Details));
            Assert.False(Shown("Canvas/PlayPanel/LandingPage"));
        }
        finally { listener.Stop(); }
    }

    [Fact]
    public void J5_StartTheGameSpawnsEveryConnectionAtAHouse()
    {
        HostLobby();
        Connect();
        // The non-public name command is invoked by reflection on the second room player, so its
        // game player must carry the name Bob.
        typeof(NetworkRoomPlayerMafia).GetMethod("CmdSetDisplayName", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(Room.RoomPlayers[1], new object[] { "Bob" });
        Click("Canvas/Lobby/Start");
        RunUntil(() => Host.AllLive<PlayerController>().Count == 2, "the players");
        Host.Frame();

        Assert.Equal("Scene_Map_Village", SceneManager.GetActiveScene().name);
        Assert.Equal(new[] { "GUEST_PLAYER", "Bob" }, Room.GamePlayers.Select(g => g.displayName));
        // Players are ordered by connection id so that index i pairs with the server's connection
        // under key i and with spawn point Spawn(i + 1); e.g. the host's player stands at
        // House/Spawn1.
        PlayerController[] players = Host.AllLive<PlayerController>().OrderBy(p => p.connectionToClient.connectionId).ToArray();
        for (int i = 0; i < 2; i++)
        {
            Assert.Same(NetworkServer.connections[i], players[i].connectionToClient);
            Assert.Equal(Screen.Find("House/Spawn" + (i + 1)).transform.position, players[i].transform.position);
        }
        // Only the host's own player has authority on this side; the remote one does not.
        Assert.True(players[0].hasAuthority);
        Assert.False(players[1].hasAuthority);
        Assert.Equal("Map: Village", Presence.State);
        Assert.Equal("In a match", Presence.Details);
    }
}
