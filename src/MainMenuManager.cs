/*
 * Drives the main menu. Each button handler shows one panel, hides the others and, when
 * DiscordScript is enabled, sets a matching status line with an elapsed timer before calling
 * UpdateRPC. HostLobby starts a Mirror host and hides the landing panel. Its isHosting flag lets
 * Update watch RoomPlayers and refresh the player-count status whenever that count changes. The
 * Discord reference is looked up once in Start and shared by every handler.
 */
using UnityEngine;

public class MainMenuManager : MonoBehaviour
{
    [SerializeField] NetworkManagerMafia networkManager = null;
    public GameObject settingsPanel, profilePanel, shopPanel, playPanel, lockerPanel;
    public GameObject mainMenuPanel, landingPagePanel, loadingScreenPanel;
    public DiscordScript Discord;
    /// <summary>
    /// Last player count written to the status; Update compares against it so that only changes are
    /// pushed.
    /// </summary>
    public int numberOfPlayers;
    public bool isHosting;

    public void Start()
    {
        // Every handler reads Discord.EnabledDiscord, so a DiscordScript has to exist in the scene
        // when Start runs.
        Discord = FindObjectOfType<DiscordScript>();
        numberOfPlayers = networkManager.RoomPlayers.Count;
    }

    public void Update()
    {
        // Active only after HostLobby sets isHosting. For example, Count going from 1 to 2
        // rewrites the status once as (2/10).
        if (numberOfPlayers != networkManager.RoomPlayers.Count && isHosting && Discord.EnabledDiscord)
        {
            numberOfPlayers = networkManager.RoomPlayers.Count;
            Discord.State = "Waiting for players (" + networkManager.RoomPlayers.Count + "/10)";
            Discord.Details = "Chilling in the Main Menu";
            Discord.TimestampsType = DiscordScript.StampType.Elapsed;
            Discord.UpdateRPC();
        }
    }

    /// <summary>
    /// Each panel handler turns on one of the five sub-panels and turns off the other four plus
    /// mainMenuPanel, so only one screen is visible at a time.
    /// </summary>
    public void onPlayPressed()
    {
        playPanel.SetActive(true);
        profilePanel.SetActive(false);
        shopPanel.SetActive(false);
        settingsPanel.SetActive(false);
        mainMenuPanel.SetActive(false);
        lockerPanel.SetActive(false);
        if (Discord.EnabledDiscord)
        {
            Discord.State = "Searching for a game";
            Discord.Details = "Chilling in the Main Menu";
            Discord.TimestampsType = DiscordScript.StampType.Elapsed;
            Discord.UpdateRPC();
        }
    }

    /// <summary>
    /// Reverses the panel handlers: all five sub-panels go off and mainMenuPanel comes back on.
    /// </summary>
    public void OnBackPressed()
    {
        playPanel.SetActive(false);
        profilePanel.SetActive(false);
        shopPanel.SetActive(false);
        settingsPanel.SetActive(false);
        mainMenuPanel.SetActive(true);
        lockerPanel.SetActive(false);
        if (Discord.EnabledDiscord)
        {
            Discord.State = "Main Menu";
            Discord.Details = "Chilling in the Main Menu";
            Discord.TimestampsType = DiscordScript.StampType.Elapsed;
            Discord.UpdateRPC();
        }
    }

    public void onProfilePressed()
    {
        playPanel.SetActive(false);
        profilePanel.SetActive(true);
        shopPanel.SetActive(false);
        settingsPanel.SetActive(false);
        lockerPanel.SetActive(false);
        mainMenuPanel.SetActive(false);
        if (Discord.EnabledDiscord)
        {
            Discord.State = "Checking the profile";
            Discord.Details = "Chilling in the Main Menu";
            Discord.TimestampsType = DiscordScript.StampType.Elapsed;
            Discord.UpdateRPC();
        }
    }

    public void onSettingsPressed()
    {
        playPanel.SetActive(false);
        profilePanel.SetActive(false);
        shopPanel.SetActive(false);
        settingsPanel.SetActive(true);
        lockerPanel.SetActive(false);
        mainMenuPanel.SetActive(false);
        if (Discord.EnabledDiscord)
        {
            Discord.State = "Changing some settings";
            Discord.Details = "Chilling in the Main Menu";
            Discord.TimestampsType = DiscordScript.StampType.Elapsed;
            Discord.UpdateRPC();
        }
    }

    public void onShopPressed()
    {
        playPanel.SetActive(false);
        profilePanel.SetActive(false);
        shopPanel.SetActive(true);
        settingsPanel.SetActive(false);
        lockerPanel.SetActive(false);
        mainMenuPanel.SetActive(false);
        if (Discord.EnabledDiscord)
        {
            Discord.State = "Checking the shop out";
            Discord.Details = "Chilling in the Main Menu";
            Discord.TimestampsType = DiscordScript.StampType.Elapsed;
            Discord.UpdateRPC();
        }
    }

    public void OnLockerPressed()
    {
        playPanel.SetActive(false);
        profilePanel.SetActive(false);
        shopPanel.SetActive(false);
        settingsPanel.SetActive(false);
        lockerPanel.SetActive(true);
        mainMenuPanel.SetActive(false);
        if (Discord.EnabledDiscord)
        {
            Discord.State = "Picking his outfit for the day.";
            Discord.Details = "Chilling in the Main Menu";
            Discord.TimestampsType = DiscordScript.StampType.Elapsed;
            Discord.UpdateRPC();
        }
    }

    public void onQuitPressed()
    {
        // Application.Quit is ignored while running inside the Unity editor.
        Application.Quit();
    }

    public void HostLobby()
    {
        // Set before StartHost so that Update's player-count polling is enabled for this host
        // session.
        isHosting = true;
        networkManager.StartHost();
        landingPagePanel.SetActive(false);
        if (Discord.EnabledDiscord)
        {
            // Uses the count right after StartHost; later changes are picked up by Update.
            Discord.State = "Waiting for players (" + networkManager.RoomPlayers.Count + "/10)";
            Discord.Details = "Chilling in the Main Menu";
            Discord.TimestampsType = DiscordScript.StampType.Elapsed;
            Discord.UpdateRPC();
        }
    }
}
