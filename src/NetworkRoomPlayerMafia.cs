/*
 * Each copy of this lobby player adds itself to the network manager's RoomPlayers list when it
 * starts on a client and removes itself when it stops. The copy the local client owns sends the
 * saved profile's username to the server, shows the lobby panel and wires the start button to
 * CmdStartGame. DisplayName is set on the server and synced back, and every name change, join or
 * leave runs UpdateDisplay, which lets only the owned copy redraw the name slots and the button.
 */
using Mirror;
using UnityEngine;

/// <summary>
/// Lobby player: its owner shows the lobby view with every room player's name, and the leader's
/// start button asks the server to start the game.
/// </summary>
public class NetworkRoomPlayerMafia : NetworkBehaviour
{
    [SyncVar(hook = nameof(HandleDisplayNameChanged))]
    public string DisplayName = "Loading...";

    private bool isLeader;
    private LobbyUI lobby;
    private NetworkManagerMafia room;

    public bool IsLeader
    {
        get { return isLeader; }
        set { isLeader = value; }
    }

    private NetworkManagerMafia Room
    {
        get
        {
            if (room != null) { return room; }
            return room = NetworkManager.singleton as NetworkManagerMafia;
        }
    }

    private LobbyUI Lobby
    {
        get
        {
            if (lobby != null) { return lobby; }
            return lobby = FindObjectOfType<LobbyUI>();
        }
    }

    public override void OnStartAuthority()
    {
        CmdSetDisplayName(Data.myProfile.username);
        Lobby.lobbyUI.SetActive(true);
        Lobby.startGameButton.onClick.AddListener(CmdStartGame);
        UpdateDisplay();
    }

    public override void OnStartClient()
    {
        Room.RoomPlayers.Add(this);
        UpdateDisplay();
    }

    public override void OnStopClient()
    {
        Room.RoomPlayers.Remove(this);
        UpdateDisplay();
    }

    public void HandleDisplayNameChanged(string oldValue, string newValue)
    {
        UpdateDisplay();
    }

    /// <summary>
    /// Only the local player's copy writes the lobby view; the others ask it to.
    /// </summary>
    private void UpdateDisplay()
    {
        // A copy the local client does not own hands the redraw to the first owned copy in
        // RoomPlayers; if none has started yet, nothing is drawn.
        if (!hasAuthority)
        {
            foreach (NetworkRoomPlayerMafia player in Room.RoomPlayers)
            {
                if (player.hasAuthority)
                {
                    player.UpdateDisplay();
                    break;
                }
            }
            return;
        }

        for (int i = 0; i < Lobby.playerNameTexts.Length; i++)
        {
            // With 3 room players and 5 text slots, slots 0 to 2 show names in list order and
            // slots 3 and 4 show the waiting text; players beyond the slot count are not shown.
            Lobby.playerNameTexts[i].text = i < Room.RoomPlayers.Count ? Room.RoomPlayers[i].DisplayName : "Waiting For Player...";
        }
        Lobby.startGameButton.interactable = isLeader;
    }

    [Command]
    private void CmdSetDisplayName(string displayName)
    {
        DisplayName = displayName;
    }

    [Command]
    public void CmdStartGame()
    {
        // This reads the server copy's isLeader, a plain field with no sync, so only a value set
        // on the server counts here.
        if (!isLeader) { return; }
        Room.StartGame();
    }
}
