/*
 * Holds inspector references for the lobby screen: its panel, its start button, and ten player
 * name and ready text slots.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LobbyUI : MonoBehaviour
{
    [Header("UI")]
    [SerializeField] public GameObject lobbyUI = null;
    [SerializeField] public Button startGameButton = null ;
    [SerializeField] public TextMeshProUGUI[] playerNameTexts = new TextMeshProUGUI[10];
    [SerializeField] public TextMeshProUGUI[] playerReadyTexts = new TextMeshProUGUI[10];
}
