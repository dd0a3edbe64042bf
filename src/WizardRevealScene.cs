/*
 * Dresses two cutscene figures from the local player's saved clothing. The player figure always
 * receives the origin IDs; rolePlayer gets role 1 for Mafia, 2 for Doctor, or the same origin IDs
 * with role -1 for Villager.
 */
using Mirror;
using UnityEngine;

public class WizardRevealScene : MonoBehaviour
{
    public ClothingItemDatabase database;
    public PlayerController myPlayer;
    public GameObject player, rolePlayer;
    /// <summary>
    /// Set in the inspector; Start reads this field, not myPlayer's playerRole.
    /// </summary>
    public PlayerRole role;
    public int ShirtID, HatID, PantsID, ShoesID, FacewareID;
    private void Start()
    {
        AssignIngameClothing icm = myPlayer.GetComponent<AssignIngameClothing>();
        player.GetComponent<ClothingCutsceneAssigner>().role = -1;
        player.GetComponent<ClothingCutsceneAssigner>().shirtID = icm.originShirtID;
        player.GetComponent<ClothingCutsceneAssigner>().hatID = icm.originHatID;
        player.GetComponent<ClothingCutsceneAssigner>().shoeID = icm.originShoeID;
        player.GetComponent<ClothingCutsceneAssigner>().pantsID = icm.originPantsID;
        player.GetComponent<ClothingCutsceneAssigner>().facewareID = icm.originFacewareID;
        player.GetComponent<ClothingCutsceneAssigner>().faceID = icm.originFaceID;
        // Separate ifs rather than else-if; a role matching none of the three leaves rolePlayer's
        // assigner as it was configured.
        if (role == PlayerRole.Mafia)
        {
            rolePlayer.GetComponent<ClothingCutsceneAssigner>().role = 1;
        }
        if(role == PlayerRole.Doctor)
        {
            rolePlayer.GetComponent<ClothingCutsceneAssigner>().role = 2;
        }
        // Only the villager case gives rolePlayer the player's own outfit, so both figures then
        // match.
        if(role == PlayerRole.Villager)
        {
            rolePlayer.GetComponent<ClothingCutsceneAssigner>().role = -1;
            rolePlayer.GetComponent<ClothingCutsceneAssigner>().shirtID = icm.originShirtID;
            rolePlayer.GetComponent<ClothingCutsceneAssigner>().hatID = icm.originHatID;
            rolePlayer.GetComponent<ClothingCutsceneAssigner>().shoeID = icm.originShoeID;
            rolePlayer.GetComponent<ClothingCutsceneAssigner>().pantsID = icm.originPantsID;
            rolePlayer.GetComponent<ClothingCutsceneAssigner>().facewareID = icm.originFacewareID;
            rolePlayer.GetComponent<ClothingCutsceneAssigner>().faceID = icm.originFaceID;
        }
    }
}
