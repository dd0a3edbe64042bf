/*
 * Scrolls a cloud object from start to end and hands off to a follower so the sky never empties.
 * Once the lead cloud has covered half the start-to-end distance, a follower spawns at startPos.
 * When the lead gets within 1 unit of endPos, it is destroyed and the follower takes its place.
 */
using System.Collections.Generic;
using UnityEngine;


public class CloudsLoop : MonoBehaviour
{
    public Vector3 startPos;
    public Vector3 endPos;
    public float speed;
    public GameObject clouds;
    public GameObject cloud;
    public GameObject nextCloud;

    /// <summary>
    /// Only index 0 is ever used; it holds the current lead cloud.
    /// </summary>
    List<GameObject> cloudslist = new List<GameObject>();
    /// <summary>
    /// True while no follower has been spawned for the current lead, so only one follower exists at
    /// a time.
    /// </summary>
    bool canAdd = true;
    // Start is called before the first frame update
    void Start()
    {
        // The first cloud starts partway along: with startPos.x of 19, it appears at x 10.
        cloudslist.Add(Instantiate(clouds, new Vector3(startPos.x / 1.9f, startPos.y, startPos.z), Quaternion.identity));
    }

    

    void Update()
    {
        
        // MoveTowards stops being applied inside 1 unit, which matches the handoff threshold
        // below.
        if(Vector3.Distance(cloudslist[0].transform.position, endPos) > 1f)
        {
            cloudslist[0].transform.position = Vector3.MoveTowards(cloudslist[0].transform.position, endPos, Time.deltaTime * speed);
        }

        // With start and end 20 apart, the follower spawns once the lead is within 10 of endPos.
        if (Vector3.Distance(cloudslist[0].transform.position, endPos) <= Vector3.Distance(startPos, endPos) / 2 && canAdd)
        {
            nextCloud = Instantiate(clouds, new Vector3(startPos.x, startPos.y, startPos.z), Quaternion.identity);
            canAdd = false;
        }
        
        // Handoff: the follower becomes the lead, and resetting canAdd lets the next follower
        // spawn at the halfway point.
        if(nextCloud != null && Vector3.Distance(cloudslist[0].transform.position, endPos) <= 1f)
        {
            Destroy(cloudslist[0]);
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
