/*
 * Builds a lineup of costumed figures for the local player and every other player, all
 * instantiated from one prefab under parentObj. Start picks the branch by the local player's role:
 * a Mafia player gets the VengefulObj path, others VillagerObj. Both paths fill players from
 * InGameManager, place the local figure at slot 0, then step through the others, copying each
 * one's origin clothing IDs onto the figure's ClothingCutsceneAssigner before calling
 * ManualInstantiateClothing. The currentInd field carries the slot index across these steps, and
 * positions are spaced along x and z by slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mirror;
using TMPro;

public class RoleRevealScene : MonoBehaviour
{
    /// <summary>
    /// Per-slot offsets: slot k sits at parentObj plus x_Space * k on x and y_Space * k on z;
    /// y_Space moves along z, not y, and every figure shares the parent's y.
    /// </summary>
    public float x_Space, y_Space;
    /// <summary>
    /// Filled at Start with every manager player except myPlayer, appended after whatever the list
    /// already holds, so inspector entries would also be spawned.
    /// </summary>
    public List<PlayerController> players;
    public PlayerController myPlayer;
    public GameObject prefab;
    public Transform parentObj;
    /// <summary>
    /// Slot counter shared by the spawn methods; it is zero when the local figure is placed and set
    /// to 1 just after.
    /// </summary>
    int currentInd;
    /// <summary>
    /// Slots wrap modulo this value: with 10, currentInd 10 maps back to slot 0, the local player's
    /// spot.
    /// </summary>
    public int playerCount = 10;
    // Start is called before the first frame update
    void Start()
    {
        // A mafia player's own figure wears the mafia set; anyone else's wears their own outfit.
        // Either way the lineup holds one figure of the player.
        if (myPlayer.playerRole == PlayerRole.Mafia)
        {
            VengefulObj();
        }
        else VillagerObj();
    }
    /// <summary>
    /// Used for non-mafia local players: every figure, the local one included, wears that player's
    /// own origin outfit.
    /// </summary>
    private void VillagerObj()
    {
        // Requires an InGameManager in the scene; FindObjectOfType returns null otherwise and the
        // players loop below throws.
        InGameManager manager = FindObjectOfType<InGameManager>();
        //get other players
        for (int i = 0; i < manager.players.Count; i++)
            if (manager.players[i] != myPlayer) players.Add(manager.players[i]);

        //Spawn self
        GameObject myChar = Instantiate(prefab, new Vector3(parentObj.position.x + x_Space * (currentInd % playerCount), parentObj.position.y, parentObj.position.z + y_Space * (currentInd % playerCount)), Quaternion.identity, parentObj);
        // The local figure was just placed at slot 0 since currentInd is still zero; its six IDs
        // are copied from myPlayer before ManualInstantiateClothing runs.
        myChar.GetComponent<ClothingCutsceneAssigner>().role = -1;
        myChar.GetComponent<ClothingCutsceneAssigner>().shirtID = myPlayer.GetComponent<AssignIngameClothing>().originShirtID;
        myChar.GetComponent<ClothingCutsceneAssigner>().hatID = myPlayer.GetComponent<AssignIngameClothing>().originHatID;
        myChar.GetComponent<ClothingCutsceneAssigner>().shoeID = myPlayer.GetComponent<AssignIngameClothing>().originShoeID;
        myChar.GetComponent<ClothingCutsceneAssigner>().pantsID = myPlayer.GetComponent<AssignIngameClothing>().originPantsID;
        myChar.GetComponent<ClothingCutsceneAssigner>().facewareID = myPlayer.GetComponent<AssignIngameClothing>().originFacewareID;
        myChar.GetComponent<ClothingCutsceneAssigner>().faceID = myPlayer.GetComponent<AssignIngameClothing>().originFaceID;
        myChar.GetComponent<ClothingCutsceneAssigner>().ManualInstantiateClothing();
        // Other players start at slot 1, beside the local figure.
        currentInd = 1;
        for (int i = 0; i < players.Count; i++)
        {
            
            // Both branches spawn identically; only the odd branch advances currentInd, so players
            // pair up per slot. With five others: i 0 and 1 share slot 1, i 2 and 3 slot 2, i 4
            // slot 3.
            if (i % 2 == 0)
            {
                GameObject player = Instantiate(prefab, new Vector3(parentObj.position.x + x_Space * (currentInd % playerCount), parentObj.position.y, parentObj.position.z + y_Space * (currentInd % playerCount)), Quaternion.identity, parentObj);
                player.GetComponent<ClothingCutsceneAssigner>().role = -1;
                player.GetComponent<ClothingCutsceneAssigner>().shirtID = players[i].GetComponent<AssignIngameClothing>().originShirtID;
                player.GetComponent<ClothingCutsceneAssigner>().hatID = players[i].GetComponent<AssignIngameClothing>().originHatID;
                player.GetComponent<ClothingCutsceneAssigner>().shoeID = players[i].GetComponent<AssignIngameClothing>().originShoeID;
                player.GetComponent<ClothingCutsceneAssigner>().pantsID = players[i].GetComponent<AssignIngameClothing>().originPantsID;
                player.GetComponent<ClothingCutsceneAssigner>().facewareID = players[i].GetComponent<AssignIngameClothing>().originFacewareID;
                player.GetComponent<ClothingCutsceneAssigner>().faceID = players[i].GetComponent<AssignIngameClothing>().originFaceID;
                player.GetComponent<ClothingCutsceneAssigner>().ManualInstantiateClothing();
            }
            else
            {
                GameObject player = Instantiate(prefab, new Vector3(parentObj.position.x + x_Space * (currentInd % playerCount), parentObj.position.y, parentObj.position.z + y_Space * (currentInd % playerCount)), Quaternion.identity, parentObj);
                player.GetComponent<ClothingCutsceneAssigner>().role = -1;
                player.GetComponent<ClothingCutsceneAssigner>().shirtID = players[i].GetComponent<AssignIngameClothing>().originShirtID;
                player.GetComponent<ClothingCutsceneAssigner>().hatID = players[i].GetComponent<AssignIngameClothing>().originHatID;
                player.GetComponent<ClothingCutsceneAssigner>().shoeID = players[i].GetComponent<AssignIngameClothing>().originShoeID;
                player.GetComponent<ClothingCutsceneAssigner>().pantsID = players[i].GetComponent<AssignIngameClothing>().originPantsID;
                player.GetComponent<ClothingCutsceneAssigner>().facewareID = players[i].GetComponent<AssignIngameClothing>().originFacewareID;
                player.GetComponent<ClothingCutsceneAssigner>().faceID = players[i].GetComponent<AssignIngameClothing>().originFaceID;
                player.GetComponent<ClothingCutsceneAssigner>().ManualInstantiateClothing();
                // Advancing only after the second of each pair is what puts two figures on one
                // position.
                currentInd++;
            }
        }
    }
    /// <summary>
    /// Spawns only the local figure in the mafia set, without reading the manager's player list,
    /// and leaves currentInd at 1; no other players are spawned.
    /// </summary>
    private void MafiaObj()
    {
        InGameManager manager = FindObjectOfType<InGameManager>();
        GameObject myChar = Instantiate(prefab, new Vector3(parentObj.position.x + x_Space * (currentInd % playerCount), parentObj.position.y, parentObj.position.z + y_Space * (currentInd % playerCount)), Quaternion.identity, parentObj);
        myChar.GetComponent<ClothingCutsceneAssigner>().role = -1;
        myChar.GetComponent<ClothingCutsceneAssigner>().ManualInstantiateClothing();
        // The mafia set comes from the database on myPlayer's AssignIngameClothing; each entry's
        // id is passed to AssignClothing in array order.
        for (int i = 0; i < myPlayer.GetComponent<AssignIngameClothing>().database.mafiaClothing.Length; i++)
        {
            myChar.GetComponent<ClothingCutsceneAssigner>().AssignClothing(myPlayer.GetComponent<AssignIngameClothing>().database.mafiaClothing[i].id);
        }
        currentInd = 1;
    }
    /// <summary>
    /// Taken when the local player is Mafia: the local figure wears the mafia set, everyone else
    /// their origin outfit, laid out as in VillagerObj.
    /// </summary>
    private void VengefulObj()
    {
        InGameManager manager = FindObjectOfType<InGameManager>();
        for (int i = 0; i < manager.players.Count; i++)
            if (manager.players[i] != myPlayer) players.Add(manager.players[i]);

        // No clothing IDs are set on this figure; ManualInstantiateClothing runs with role -1
        // first, then the mafia items are applied one by one.
        GameObject myChar = Instantiate(prefab, new Vector3(parentObj.position.x + x_Space * (currentInd % playerCount), parentObj.position.y, parentObj.position.z + y_Space * (currentInd % playerCount)), Quaternion.identity, parentObj);
        myChar.GetComponent<ClothingCutsceneAssigner>().role = -1;
        myChar.GetComponent<ClothingCutsceneAssigner>().ManualInstantiateClothing();
        for (int i = 0; i < myPlayer.GetComponent<AssignIngameClothing>().database.mafiaClothing.Length; i++)
        {
            myChar.GetComponent<ClothingCutsceneAssigner>().AssignClothing(myPlayer.GetComponent<AssignIngameClothing>().database.mafiaClothing[i].id);
        }
        // From here the layout matches VillagerObj: others start at slot 1 and pair up two per
        // slot.
        currentInd = 1;
        for (int i = 0; i < players.Count; i++)
        {

            if (i % 2 == 0)
            {
                GameObject player = Instantiate(prefab, new Vector3(parentObj.position.x + x_Space * (currentInd % playerCount), parentObj.position.y, parentObj.position.z + y_Space * (currentInd % playerCount)), Quaternion.identity, parentObj);
                player.GetComponent<ClothingCutsceneAssigner>().role = -1;
                player.GetComponent<ClothingCutsceneAssigner>().shirtID = players[i].GetComponent<AssignIngameClothing>().originShirtID;
                player.GetComponent<ClothingCutsceneAssigner>().hatID = players[i].GetComponent<AssignIngameClothing>().originHatID;
                player.GetComponent<ClothingCutsceneAssigner>().shoeID = players[i].GetComponent<AssignIngameClothing>().originShoeID;
                player.GetComponent<ClothingCutsceneAssigner>().pantsID = players[i].GetComponent<AssignIngameClothing>().originPantsID;
                player.GetComponent<ClothingCutsceneAssigner>().facewareID = players[i].GetComponent<AssignIngameClothing>().originFacewareID;
                player.GetComponent<ClothingCutsceneAssigner>().faceID = players[i].GetComponent<AssignIngameClothing>().originFaceID;
                player.GetComponent<ClothingCutsceneAssigner>().ManualInstantiateClothing();
            }
            else
            {
                GameObject player = Instantiate(prefab, new Vector3(parentObj.position.x + x_Space * (currentInd % playerCount), parentObj.position.y, parentObj.position.z + y_Space * (currentInd % playerCount)), Quaternion.identity, parentObj);
                player.GetComponent<ClothingCutsceneAssigner>().role = -1;
                player.GetComponent<ClothingCutsceneAssigner>().shirtID = players[i].GetComponent<AssignIngameClothing>().originShirtID;
                player.GetComponent<ClothingCutsceneAssigner>().hatID = players[i].GetComponent<AssignIngameClothing>().originHatID;
                player.GetComponent<ClothingCutsceneAssigner>().shoeID = players[i].GetComponent<AssignIngameClothing>().originShoeID;
                player.GetComponent<ClothingCutsceneAssigner>().pantsID = players[i].GetComponent<AssignIngameClothing>().originPantsID;
                player.GetComponent<ClothingCutsceneAssigner>().facewareID = players[i].GetComponent<AssignIngameClothing>().originFacewareID;
                player.GetComponent<ClothingCutsceneAssigner>().faceID = players[i].GetComponent<AssignIngameClothing>().originFaceID;
                player.GetComponent<ClothingCutsceneAssigner>().ManualInstantiateClothing();
                currentInd++;
            }
        }
    }
}
