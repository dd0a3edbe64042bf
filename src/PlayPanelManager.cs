/*
 * Switches visibility between the landing page, the join panel, and the join panel's two modes
 * (list or code).
 */
using UnityEngine;

public class PlayPanelManager : MonoBehaviour
{
    public GameObject joinListPanel, joinCodePanel,landingPagePanel,joinPanel;

    public void OnBackPressed()
    {
        landingPagePanel.SetActive(true);
        joinPanel.SetActive(false);
    }
    
    public void OnJoinPressed()
    {
        landingPagePanel.SetActive(false);
        joinPanel.SetActive(true);
    }

    public void onJoinByListPressed()
    {
        // The two join modes are exclusive: turning one on turns the other off.
        joinListPanel.SetActive(true);
        joinCodePanel.SetActive(false);
    }

    public void onJoinByCodePressed()
    {
        joinCodePanel.SetActive(true);
        joinListPanel.SetActive(false);
    }
}
