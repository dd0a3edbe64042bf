/*
 * For the player this client has authority over, casts a ray each frame from the camera up to
 * maxDist against interactableLayer. When the hit's root carries a Door, it shows an open or close
 * prompt over it and passes an E press to the door; otherwise it hides the prompt.
 */
using Mirror;
using TMPro;
using UnityEngine;

public class Interact : NetworkBehaviour
{
    public Transform camera;
    public float maxDist;
    public LayerMask interactableLayer;
    public Transform interactUI;

    public override void OnStartAuthority()
    {
        interactUI = GameObject.Find("HUD/GameHUD/Binds/Interact").transform;
    }

    // Update is called once per frame
    void Update()
    {
        // Copies owned by other clients stop here, so they never read interactUI, which is
        // assigned only in OnStartAuthority.
        if (!hasAuthority)
            return;
        RaycastHit hit;
        
        if (Physics.Raycast(camera.position, camera.forward, out hit, maxDist, interactableLayer))
        {
            // Searching the root lets a collider on any child of the door trigger the prompt.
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
                    hit.collider.gameObject.transform.root.GetComponent<Door>().CmdInteract();
                }
                // The prompt goes where the player's camera shows the collider's centre on the screen.
                interactUI.position = camera.GetComponent<Camera>().WorldToScreenPoint(hit.collider.bounds.center);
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
