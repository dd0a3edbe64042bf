/*
 * Per-player network object for the game scene. It registers itself in the manager's GamePlayers
 * list while its client runs, and carries a server-set display name that is synced to clients.
 */
using Mirror;
using UnityEngine;

public class NetworkGamePlayer : NetworkBehaviour
{
    
    [SyncVar] public PlayerController player;
    [SyncVar] public string displayName = "Loading...";
    
    private NetworkManagerMafia room;
    private bool isLeader;

    public bool IsLeader
    {
        set { isLeader = value; }
    }
    
    private NetworkManagerMafia Room 
    {
        get
        {
            if (room != null) { return room; }
            // Looked up on first use and cached, so the singleton cast runs only once.
            return room = NetworkManager.singleton as NetworkManagerMafia;
        }
    }
    
    public override void OnStartClient()
    {
        DontDestroyOnLoad(gameObject);
        
        Room.GamePlayers.Add(this);
    }

    public override void OnStopClient()
    {
        Room.GamePlayers.Remove(this);
    }

    [Server]
    public void SetDisplayName(string displayName)
    {
        this.displayName = displayName;
    }
}
