/*
 * Resume action that clears the linked player's pause flag.
 */
using UnityEngine;

public class PauseMenuHandler : MonoBehaviour
{
    public PlayerController myPlayer;

    public void OnResume() {
        myPlayer.isPaused = false;
    }    
}
