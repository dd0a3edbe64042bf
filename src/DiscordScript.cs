using DiscordRPC;
using UnityEngine;

/// <summary>
/// Keeps the player's Discord rich presence. One instance lives from the menu scene on across scene
/// loads; the menus and the game set State, Details and TimestampsType, then call UpdateRPC.
/// </summary>
public class DiscordScript : MonoBehaviour
{
    public enum StampType { None, Elapsed }

    public string applicationId;
    public bool EnabledDiscord = true;
    public string State;
    public string Details;
    public StampType TimestampsType;
    public DiscordRpcClient client;

    private void Awake()
    {
        // The menu scene holding this object can be loaded again; the first instance stays.
        DiscordScript existing = FindObjectOfType<DiscordScript>();
        if (existing != null && existing != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);

        client = new DiscordRpcClient(applicationId);
        if (EnabledDiscord)
        {
            // Connects on the package's background thread, retrying while Discord isn't running.
            client.Initialize();
        }
    }

    public void UpdateRPC()
    {
        client.SetPresence(new RichPresence
        {
            Details = Details,
            State = State,
            Timestamps = TimestampsType == StampType.Elapsed ? Timestamps.Now : null
        });
    }

    private void OnApplicationQuit()
    {
        if (client != null)
            client.Dispose();
    }
}
