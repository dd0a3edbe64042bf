/*
 * Joins a lobby as a client using the address typed into the menu, and keeps a DiscordScript
 * status showing the lobby's player count. JoinLobby starts the client and locks the join button.
 * The static NetworkManagerMafia connect and disconnect events unlock it, and a successful connect
 * also hides the landing panel. After joining, Update polls RoomPlayers each frame and refreshes
 * the status only when the count changes.
 */
using UnityEngine;
using Mirror;
using TMPro;
using UnityEngine.UI;

public class JoinLobbyMenu : MonoBehaviour
{
    [SerializeField] private NetworkManagerMafia networkManager = null;

    [Header("UI")] [SerializeField] private GameObject landingPagePanel = null;
    [SerializeField] private TMP_InputField ipAddressInputField = null;
    [SerializeField] private Button joinButton = null;
    
    private DiscordScript Discord;
    public int numberOfPlayers;
    public bool isInLobby;

    public void Start()
    {
        // Looked up once here; the EnabledDiscord reads in Update and JoinLobby need a
        // DiscordScript in the scene.
        Discord = FindObjectOfType<DiscordScript>();
        numberOfPlayers = networkManager.RoomPlayers.Count;
    }
    
    public void Update()
    {
        // numberOfPlayers holds the last count shown, so UpdateRPC runs once per change. For
        // example, a change from 1 to 2 players shows "Waiting for players (2/10)".
        if (numberOfPlayers != networkManager.RoomPlayers.Count && isInLobby && Discord.EnabledDiscord)
        {
            numberOfPlayers = networkManager.RoomPlayers.Count;
            Discord.State = "Waiting for players (" + networkManager.RoomPlayers.Count + "/10)";
            Discord.Details = "Chilling in the Main Menu";
            Discord.TimestampsType = DiscordScript.StampType.Elapsed;
            Discord.UpdateRPC();
        }
    }

    private void OnEnable()
    {
        NetworkManagerMafia.OnClientConnected += HandleClientConnected;
        NetworkManagerMafia.OnClientDisconnected += HandleClientDisconnected;
    }
    
    private void OnDisable()
    {
        // Static events would keep calling this object after it is disabled, so the handlers are
        // removed here.
        NetworkManagerMafia.OnClientConnected -= HandleClientConnected;
        NetworkManagerMafia.OnClientDisconnected -= HandleClientDisconnected;
    }
    
    public void JoinLobby()
    {
        string ipAddress = ipAddressInputField.text;
        networkManager.networkAddress = ipAddress;
        networkManager.StartClient();
        joinButton.interactable = false;
        isInLobby = true;
        if (Discord.EnabledDiscord)
        {
            Discord.State = "Waiting for players (" + networkManager.RoomPlayers.Count + "/10)";
            Discord.Details = "Chilling in the Main Menu";
            Discord.TimestampsType = DiscordScript.StampType.Elapsed;
            Discord.UpdateRPC();
        }
    }

    private void HandleClientConnected()
    {
        joinButton.interactable = true;
        
        landingPagePanel.SetActive(false);
    }

    private void HandleClientDisconnected()
    {
        joinButton.interactable = true;
    }
}
