using Mirror;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows a prompt over the door the local player is looking at and lets E toggle it through a door
/// command.
/// </summary>
public class Interact : NetworkBehaviour
{
    public Transform camera;
    public float maxDist;
    public LayerMask interactableLayer;
    public Transform interactUI;

    /// <summary>
    /// Only the owning client binds the shared HUD prompt. Other players' copies never touch it.
    /// </summary>
    public override void OnStartAuthority()
    {
        interactUI = GameObject.Find("HUD/GameHUD/Binds/Interact").transform;
    }

    // Update is called once per frame
    void Update()
    {
        // Without authority interactUI is never bound, so remote copies must stop here.
        if (!hasAuthority)
            return;
        RaycastHit hit;
        
        if (Physics.Raycast(camera.position, camera.forward, out hit, maxDist, interactableLayer))
        {
            // The Door is looked up on the root of the hit object, so any child collider of a door
            // counts.
            if (hit.collider.gameObject.transform.root.GetComponent<Door>())
            {
                if (!hit.collider.gameObject.transform.root.GetComponent<Door>().doorOpen)
                {
                    interactUI.GetComponent<TextMeshProUGUI>().text = "Press 'E' to Open Door";
                }
                else
                {
                    interactUI.GetComponent<TextMeshProUGUI>().text = "Press 'E' to Close Door";
                }
                if (Input.GetKeyDown("e"))
                {
                    // The door state is changed by the command, so the prompt text may lag one
                    // round trip behind the key press.
                    hit.collider.gameObject.transform.root.GetComponent<Door>().CmdInteract();
                }
                interactUI.position = hit.collider.bounds.center;
                // The prompt is placed at the collider's world centre, and its local offset is
                // then multiplied by the HUD canvas scale factor. For example, at a scale factor
                // of 2 an offset of (50, 20) becomes (100, 40), with z set to 0.
                float hudscale = GameObject.Find("HUD").GetComponent<Canvas>().scaleFactor;
                interactUI.localPosition = new Vector3(interactUI.localPosition.x * hudscale, interactUI.localPosition.y * hudscale, 0);
                interactUI.gameObject.SetActive(true);
            }
            else
            {
                interactUI.gameObject.SetActive(false);
            }
        }
        else
        {
            interactUI.gameObject.SetActive(false);
        }
    }
}
