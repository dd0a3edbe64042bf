/*
 * Switches a locker menu between a landing panel and seven category panels. Each category handler
 * shows its own panel and hides the other six along with the landing panel; OnBackPressed hides
 * all seven and shows the landing panel. The handlers keep no state, so they may be called in any
 * order, but each touches all eight fields, so every panel must be assigned.
 */
using UnityEngine;

public class LockerPanel : MonoBehaviour
{
    /// <summary>
    /// Adding a category means a new field here plus a SetActive line for it in every handler, or
    /// the new panel stays visible when switching away.
    /// </summary>
    public GameObject landingPanel,
        shirtPanel,
        pantsPanel,
        shoesPanel,
        hatPanel,
        facePanel,
        facewarePanel,
        backblingPanel;

    public void OnShirtPressed()
    {
        // Each category handler sets all eight panels explicitly, so the result does not depend on
        // which panel was open before.
        shirtPanel.SetActive(true);
        pantsPanel.SetActive(false);
        shoesPanel.SetActive(false);
        hatPanel.SetActive(false);
        facePanel.SetActive(false);
        facewarePanel.SetActive(false);
        backblingPanel.SetActive(false);

        // Hiding the landing panel on every category press means exactly one of the eight is
        // active after any handler runs.
        landingPanel.SetActive(false);
    }

    public void OnPantsPressed()
    {
        shirtPanel.SetActive(false);
        pantsPanel.SetActive(true);
        shoesPanel.SetActive(false);
        hatPanel.SetActive(false);
        facePanel.SetActive(false);
        facewarePanel.SetActive(false);
        backblingPanel.SetActive(false);

        landingPanel.SetActive(false);
    }

    public void OnShoesPressed()
    {
        shirtPanel.SetActive(false);
        pantsPanel.SetActive(false);
        shoesPanel.SetActive(true);
        hatPanel.SetActive(false);
        facePanel.SetActive(false);
        facewarePanel.SetActive(false);
        backblingPanel.SetActive(false);

        landingPanel.SetActive(false);
    }

    public void OnHatPressed()
    {
        shirtPanel.SetActive(false);
        pantsPanel.SetActive(false);
        shoesPanel.SetActive(false);
        hatPanel.SetActive(true);
        facePanel.SetActive(false);
        facewarePanel.SetActive(false);
        backblingPanel.SetActive(false);

        landingPanel.SetActive(false);
    }

    public void OnFacePressed()
    {
        shirtPanel.SetActive(false);
        pantsPanel.SetActive(false);
        shoesPanel.SetActive(false);
        hatPanel.SetActive(false);
        facePanel.SetActive(true);
        facewarePanel.SetActive(false);
        backblingPanel.SetActive(false);

        landingPanel.SetActive(false);
    }

    public void OnFacewarePressed()
    {
        shirtPanel.SetActive(false);
        pantsPanel.SetActive(false);
        shoesPanel.SetActive(false);
        hatPanel.SetActive(false);
        facePanel.SetActive(false);
        facewarePanel.SetActive(true);
        backblingPanel.SetActive(false);
 
        landingPanel.SetActive(false);
    }

    public void OnBackblingPressed()
    {
        shirtPanel.SetActive(false);
        pantsPanel.SetActive(false);
        shoesPanel.SetActive(false);
        hatPanel.SetActive(false);
        facePanel.SetActive(false);
        facewarePanel.SetActive(false);
        backblingPanel.SetActive(true);

        landingPanel.SetActive(false);
    }

    /// <summary>
    /// The only handler that turns the landing panel back on.
    /// </summary>
    public void OnBackPressed()
    {
        shirtPanel.SetActive(false);
        pantsPanel.SetActive(false);
        shoesPanel.SetActive(false);
        hatPanel.SetActive(false);
        facePanel.SetActive(false);
        facewarePanel.SetActive(false);
        backblingPanel.SetActive(false);

        landingPanel.SetActive(true);
    }
}
