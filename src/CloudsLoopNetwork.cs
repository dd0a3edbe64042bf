/*
 * Runs the same scrolling cloud loop as the local version, but on the server through Mirror.
 * Clouds are created with Instantiate and then NetworkServer.Spawn so that clients receive them.
 * The first cloud starts at x 0 and followers at startPos.x divided by 1.9. The lead is removed
 * with NetworkServer.Destroy when the follower takes over.
 */
using Mirror;
using System.Collections.Generic;
using UnityEngine;

public class CloudsLoopNetwork : NetworkBehaviour
{
    public Vector3 startPos;
    public Vector3 endPos;
    public float speed;
    public GameObject clouds;
    public GameObject cloud;
    public GameObject nextCloud;

    [SyncVar]
    List<GameObject> cloudslist = new List<GameObject>();
    [SyncVar]
    bool canAdd = true;

    /// <summary>
    /// Runs only on the server; the spawned cloud becomes cloudslist[0], which Update reads every
    /// frame.
    /// </summary>
    public override void OnStartServer()
    {
        GameObject firstCloud = Instantiate(clouds, new Vector3(0, startPos.y, startPos.z), Quaternion.identity);
        NetworkServer.Spawn(firstCloud);
        cloudslist.Add(firstCloud);
    }

    /// <summary>
    /// Mirror's Server attribute stops this body from running on clients, so only the server moves
    /// the clouds.
    /// </summary>
    [Server]
    void Update()
    {
        if(Vector3.Distance(cloudslist[0].transform.position, endPos) > 1f)
        {
            cloudslist[0].transform.position = Vector3.MoveTowards(cloudslist[0].transform.position, endPos, Time.deltaTime * speed);
        }

        // The follower spawns once the lead is within half the start-to-end distance of endPos;
        // canAdd keeps it to one follower.
        if (Vector3.Distance(cloudslist[0].transform.position, endPos) <= Vector3.Distance(startPos, endPos) / 2 && canAdd)
        {
            nextCloud = Instantiate(clouds, new Vector3(startPos.x / 1.9f, startPos.y, startPos.z), Quaternion.identity);
            NetworkServer.Spawn(nextCloud);
            canAdd = false;
        }
        
        // Destroying the lead through NetworkServer removes it on clients too, and the follower
        // then takes index 0.
        if(nextCloud != null && Vector3.Distance(cloudslist[0].transform.position, endPos) <= 1f)
        {
            NetworkServer.Destroy(cloudslist[0]);
            canAdd = true;
            cloudslist[0] = nextCloud;
        }

        if(nextCloud != null && Vector3.Distance(nextCloud.transform.position, endPos) > 1f)
        {
            if(nextCloud)
            {
                nextCloud.transform.position = Vector3.MoveTowards(nextCloud.transform.position, endPos, Time.deltaTime * speed);
            }
        }

        if(nextCloud != null && Vector3.Distance(nextCloud.transform.position, endPos) <= 0.1f)
        {
            Destroy(nextCloud);
            canAdd = true;
        }

    }
}
