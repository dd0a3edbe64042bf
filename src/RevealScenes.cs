/*
 * Hands the view from the player's camera to a scene staged under this object and back, fading the
 * HUD and blending the backdrop and back light toward one colour; the blend runs until
 * DestroyScene removes this object.
 */
using UnityEngine;
using System.Collections;

public class RevealScenes : MonoBehaviour
{
    public PlayerController myPlayer;
    public GameObject backdrop;
    public GameObject backLight;

    public Color32 targetBackdropColor;

    void Start()
    {
        // Overrides any backdrop assigned in the Inspector with the child named Backdrop.
        backdrop = transform.Find("Backdrop").gameObject;
    }

    public void ReactivatePlayerCamera()
    {
        GameObject.Find("Ambient").GetComponent<Light>().enabled = true;
        GameObject.Find("SunLight").GetComponent<Light>().enabled = true;
        myPlayer.SetCamActiveState(true);
        myPlayer.gameHud.SetActive(true);
        myPlayer.hud.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
    }

    public void DisablePlayerCamera()
    {
        // Only the Light components are turned off, so the objects stay active and GameObject.Find
        // can locate them again when ReactivatePlayerCamera runs.
        GameObject.Find("Ambient").GetComponent<Light>().enabled = false;
        GameObject.Find("SunLight").GetComponent<Light>().enabled = false;
        myPlayer.SetCamActiveState(false);
        myPlayer.gameHud.SetActive(false);
        myPlayer.hud.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
    }

    public void FadeOutUI()
    {
        GameObject.Find("HUD/Fade").GetComponent<Animator>().Play("Fade Out");
        Debug.Log("Fading Out");
    }

    public void FadeInUI()
    {
        GameObject.Find("HUD/Fade").GetComponent<Animator>().Play("Fade In");
        Debug.Log("Fading In");
    }

    public void DestroyScene()
    {
        Destroy(gameObject);
    }

    public void LerpBackdrop()
    {
        Debug.Log("lerping");
        StartCoroutine(LerpBackdropColor(targetBackdropColor));
    }

    public IEnumerator LerpBackdropColor(Color32 color)
    {
        Renderer renderer = backdrop.GetComponent<Renderer>();
        Light backlightLight = backLight.GetComponent<Light>();

        while (true)
        {
            // Each frame moves the colour by a share of the remaining gap equal to the frame time:
            // at 0.02 s the material closes 2% of the gap and the light, scaled by 4, closes 8%.
            renderer.material.color = Color32.Lerp(renderer.material.color, color, Time.deltaTime * 1);
            backlightLight.color = Color32.Lerp(backlightLight.color, color, Time.deltaTime * 4);
            yield return new WaitForEndOfFrame();
        }
    }
}
