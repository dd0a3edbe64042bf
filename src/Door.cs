/*
 * Animates a networked door around its local Z axis. Any client may call CmdInteract, which runs
 * on the server and flips the synced doorOpen flag. Each client's Update then eases the door
 * toward the open or closed angle every frame.
 */
using Mirror;
using UnityEngine;

public class Door : NetworkBehaviour
{
    [SyncVar(hook = nameof(HandleDoorUpdated))]
    public bool doorOpen = false ;
    public GameObject door;
    public float DoorCloseAngle = 0.0f;
    public float smooth = 2.0f;
    public float DoorOpenAngle = 110.0f;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }
    
    [Client]
    void Update()
    {
        if (doorOpen ==true)
        {
            // Only the Z angle changes; X and Y are taken from the door's current local rotation.
            Quaternion targetRotation = Quaternion.Euler(door.transform.localEulerAngles.x,door.transform.localEulerAngles.y,DoorOpenAngle);
            // Slerp by deltaTime*smooth covers a fixed share of the remaining angle per frame. For
            // example, 2 × 0.016 s ≈ 3% per frame, so the door slows as it nears the target.
            door.transform.localRotation = Quaternion.Slerp(door.transform.localRotation,targetRotation, Time.deltaTime * smooth);
        }
        if (doorOpen == false)
        {
            Quaternion targetRotation = Quaternion.Euler(door.transform.localEulerAngles.x,door.transform.localEulerAngles.y,DoorCloseAngle);
            door.transform.localRotation = Quaternion.Slerp(door.transform.localRotation,targetRotation, Time.deltaTime * smooth);
        }
    }

    [Command(requiresAuthority = false)]
    public void CmdInteract()
    {
        doorOpen = !doorOpen;
    }

    public void HandleDoorUpdated(bool oldValue, bool newValue)
    {
        doorOpen = newValue;
    }
}
