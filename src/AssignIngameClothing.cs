/*
 * Keeps a networked player's worn clothing in sync through Mirror. The owning client loads its
 * saved locker, sends those choices to the server as origin ids, and then asks for each item
 * through CmdAssignClothing. The server uses each item's type to pick the synced slot field it
 * writes. Each slot's hook then runs on clients: it destroys the old mesh and creates the new one
 * on the body skeleton under "Mesh". Keys switch to preset outfits from the database, clearing all
 * slots first, and a fourth key restores the saved origin outfit.
 */
using UnityEngine;
using Mirror;

public class AssignIngameClothing : NetworkBehaviour
{

    public ClothingItemDatabase database;
    public int role = -1;

    /// <summary>
    /// Origin ids hold the player's own locker choice per slot, with -1 meaning empty. They are
    /// written only by CmdSetOriginId, and SetOriginClothing reads them back to restore the outfit.
    /// </summary>
    [SyncVar] public int originShirtID = -1;
    [SyncVar] public int originPantsID = -1;
    [SyncVar] public int originHatID = -1;
    [SyncVar] public int originFacewareID = -1;
    [SyncVar] public int originShoeID = -1;
    [SyncVar] public int originFaceID = -1;
    [SyncVar] public int originBackblingID = -1;
    /// <summary>
    /// Live slot ids, with -1 meaning nothing worn. When the server changes one, its hook runs on
    /// clients and rebuilds that slot's mesh, so server code only needs to write the id.
    /// </summary>
    [SyncVar(hook = nameof(OnShirtChange))] public int shirtID = -1;
    [SyncVar(hook = nameof(OnPantsChange))] public int pantsID = -1;
    [SyncVar(hook = nameof(OnHatChange))] public int hatID = -1;
    [SyncVar(hook = nameof(OnFacewareChanged))] public int facewareID = -1;
    [SyncVar(hook = nameof(OnShoeChange))] public int shoeID = -1;
    [SyncVar(hook = nameof(OnFaceChanged))] public int faceID = -1;
    [SyncVar(hook = nameof(OnBackblingChanged))] public int backblingID = -1;
    [SyncVar] public GameObject playerModel;
    /// <summary>
    /// The spawned instance for each slot is kept so the hook can destroy the previous one before
    /// creating its replacement; otherwise meshes would pile up on the model.
    /// </summary>
    public GameObject faceObject, hatObject, faceWareObject, shirtObject, pantsObject, shoesObject, backblingObject;
    public enum Faces
    {
        Normal,
        Angry,
        Sleepy
    }
    public Faces face;
    /// <summary>
    /// Runs on the owning client only. Origin ids are sent before any assignment because
    /// CmdAssignClothing reads them when it is given -1.
    /// </summary>
    public override void OnStartAuthority()
    {
        if (!hasAuthority)
        {
            return;
        }
        // The locker is stored in Data.myLocker as well as used here, so other code can read the
        // loaded choices.
        Data.myLocker = Data.LoadLocker();
        CmdSetOriginId(Data.myLocker);
        CmdAssignClothing(Data.myLocker.shirtID);
        CmdAssignClothing(Data.myLocker.pantsID);
        CmdAssignClothing(Data.myLocker.shoeID);
        CmdAssignClothing(Data.myLocker.hatID);
        CmdAssignClothing(Data.myLocker.facewareID);
        CmdAssignClothing(Data.myLocker.backblingID);
        // The face goes through its own command because CmdAssignClothing's Face case stores
        // nothing.
        CmdAssignFace(Data.myLocker.faceID);
    }
    void Update()
    {
        // Only the owner reads these keys; the outfit change then reaches every client through the
        // commands and synced ids.
        if (!hasAuthority)
        {
            return;
        }
        if (Input.GetKeyDown("o"))
        {
            SetMafiaClothing();
        }
        if (Input.GetKeyDown("p"))
        {
            SetDoctorClothing();
        }
        if (Input.GetKeyDown("l"))
        {
            SetWizardClothing();
        }
        if (Input.GetKeyDown("i"))
        {
            SetOriginClothing();
        }
    }

    [Command]
    public void CmdSetOriginId(LockerInventory locker)
    {
        originShirtID = locker.shirtID;
        originPantsID = locker.pantsID;
        originShoeID = locker.shoeID;
        originHatID = locker.hatID;
        originFacewareID = locker.facewareID;
        originFaceID = locker.faceID;
        originBackblingID = locker.backblingID;
    }
    /// <summary>
    /// Each preset works the same way: clear every slot, then send each database entry. Entries are
    /// sorted by type on the server, so if a preset held two hats the later one would win.
    /// </summary>
    public void SetMafiaClothing()
    {
        CmdClearClothing();

        for (int i = 0; i < database.mafiaClothing.Length; i++)
        {
            CmdAssignClothing(database.mafiaClothing[i].id);
        }
    }
    public void SetDoctorClothing()
    {
        CmdClearClothing();

        for (int i = 0; i < database.doctorClothing.Length; i++)
        {
            CmdAssignClothing(database.doctorClothing[i].id);
        }
    }
    public void SetWizardClothing()
    {
        CmdClearClothing();

        for (int i = 0; i < database.wizardClothing.Length; i++)
        {
            CmdAssignClothing(database.wizardClothing[i].id);
        }
    }
    /// <summary>
    /// Uses the origin ids as this client last received them from the server. A slot whose origin
    /// is -1 takes the -1 path in CmdAssignClothing and stays empty.
    /// </summary>
    public void SetOriginClothing()
    {
        CmdClearClothing();

        CmdAssignClothing(originShirtID);
        CmdAssignClothing(originPantsID);
        CmdAssignClothing(originShoeID);
        CmdAssignClothing(originHatID);
        CmdAssignClothing(originFacewareID);
        CmdAssignClothing(originBackblingID);
        CmdAssignFace(originFaceID);
    }

    [Command]
    public void CmdClearClothing()
    {
        shirtID = -1;
        pantsID = -1;
        shoeID = -1;
        hatID = -1;
        facewareID = -1;
        backblingID = -1;
    }

    [Command]
    public void CmdAssignClothing(int id)
    {
        ClothingItem item;
        if (id > -1)
        {
            item = database.GetItem(id);
        }
        else
        {
            // An id of -1 does not say which slot it belongs to, so every slot whose origin is
            // also -1 is cleared. Example: a locker with no hat but a shirt sends hatID -1 here;
            // hatID becomes -1 while shirtID keeps its value.
            if (originShirtID == -1)
            {
                shirtID = -1;
            }
            if (originPantsID == -1)
            {
                pantsID = -1;
            }
            if (originShoeID == -1)
            {
                shoeID = -1;
            }
            if (originHatID == -1)
            {
                hatID = -1;
            }
            if (originFacewareID == -1)
            {
                facewareID = -1;
            }
            if (originBackblingID == -1)
            {
                backblingID = -1;
            }
            return;
        }

        switch (item.type)
        {
            case ClothingItemType.Shirt:
                shirtID = id;
                break;
            case ClothingItemType.Pants:
                pantsID = id;
                break;
            case ClothingItemType.Hat:
                hatID = id;
                break;
            case ClothingItemType.Shoes:
                shoeID = id;
                break;
            case ClothingItemType.Faceware:
                facewareID = id;
                break;
            // Face items are ignored here; faces are set through CmdAssignFace and faceID.
            case ClothingItemType.Face:
                break;
            case ClothingItemType.Backbling:
                backblingID = id;
                break;
        }
    }
    [ClientRpc]
    public void RpcAssignClothing(int id)
    {
        if (!hasAuthority)
        {
            return;
        }
        ClothingItem item;
        if (id > -1)
        {
            item = database.GetItem(id);
        }
        else return;
        switch (item.type)
        {
            case ClothingItemType.Shirt:
                if (item.id != shirtID)
                {
                    if (shirtObject != null)
                    {
                        Destroy(shirtObject);
                    }
                    shirtID = item.id;
                }

                break;
            case ClothingItemType.Pants:
                if (item.id != pantsID)
                {
                    if (pantsObject != null)
                    {
                        Destroy(pantsObject);
                    }
                    pantsID = item.id;

                }
                break;
            case ClothingItemType.Hat:
                if (item.id != hatID)
                {
                    if (hatObject != null)
                    {
                        Destroy(hatObject);
                    }

                    hatID = item.id;
                }
                else
                {
                    Destroy(hatObject);
                }
                break;
            case ClothingItemType.Shoes:
                if (shoesObject != null)
                {
                    Destroy(shoesObject);
                }
                shoeID = item.id;
                break;
            case ClothingItemType.Faceware:
                if (item.id != facewareID)
                {
                    if (faceWareObject != null)
                    {
                        Destroy(faceWareObject);
                    }
                }
                else
                {
                    Destroy(faceWareObject);
                }
                break;
            case ClothingItemType.Face:
                break;
        }
    }

    /// <summary>
    /// Instances the clothing prefab under "Mesh", then gives its SkinnedMeshRenderer the body
    /// renderer's bone array and the Root/Hips root bone so it deforms with the player's skeleton.
    /// Bones are matched by index, so the prefab must be skinned to the same bone order as
    /// "Mesh/Mesh", and it needs a SkinnedMeshRenderer or the bones line throws.
    /// </summary>
    private GameObject InstanciateClotingItems(ClothingItem item, GameObject target)
    {
        if (playerModel == null)
            Debug.Log("ITEM NULL");
        GameObject o = Instantiate(item.clothingObject, transform.Find("Mesh"));
        SkinnedMeshRenderer smr = o.GetComponent<SkinnedMeshRenderer>();
        smr.bones = transform.Find("Mesh").Find("Mesh").GetComponent<SkinnedMeshRenderer>().bones;
        smr.rootBone = transform.Find("Mesh").Find("Root/Hips");
        return o;
    }
    [Command]
    public void CmdAssignFace(int id)
    {
        // Writing faceID triggers OnFaceChanged on clients, which is what actually changes the
        // face texture.
        faceID = id;
        RpcAssignFace(id);
    }
    [ClientRpc]
    public void RpcAssignFace(int id)
    {
    }

    /// <summary>
    /// Hook for pantsID, run on clients after the server changes the value. For -1 it only removes
    /// the current mesh. For any other id it destroys the old instance before creating the new one,
    /// so each slot holds at most one object.
    /// </summary>
    public void OnPantsChange(int oldId, int newId)
    {
        Debug.Log(newId);
        ClothingItem newItem;
        if (newId > -1)
        {
            newItem = database.GetItem(newId);
        }
        else
        {
            if (pantsObject != null)
            {
                Destroy(pantsObject);
            }
            return;
        }
        if (pantsObject != null)
        {
            Destroy(pantsObject);
        }

        pantsObject = InstanciateClotingItems(newItem, pantsObject);
        pantsID = newItem.id;
        // The layer is set for the whole "Mesh" hierarchy after every new instance, so fresh
        // clothing gets the same layer as the body: 10 on the owning client and 6 on other
        // clients.
        if (hasAuthority)
        {
            PlayerController.SetLayerRecursively(transform.Find("Mesh").gameObject, 10);
        }
        else
        {
            PlayerController.SetLayerRecursively(transform.Find("Mesh").gameObject, 6);
        }
    }
    /// <summary>
    /// Same pattern as OnPantsChange, applied to the shirt slot and shirtObject.
    /// </summary>
    public void OnShirtChange(int oldId, int newId)
    {
        Debug.Log(newId);
        ClothingItem newItem;
        if (newId > -1)
        {
            newItem = database.GetItem(newId);
        }
        else
        {
            if (shirtObject != null)
            {
                Destroy(shirtObject);
            }
            return;
        }
        Debug.Log("Item");
        if (shirtObject != null)
        {
            Destroy(shirtObject);
        }

        shirtObject = InstanciateClotingItems(newItem, shirtObject);
        shirtID = newItem.id;
        if (hasAuthority)
        {
            PlayerController.SetLayerRecursively(transform.Find("Mesh").gameObject, 10);
        }
        else
        {
            PlayerController.SetLayerRecursively(transform.Find("Mesh").gameObject, 6);
        }
    }
    /// <summary>
    /// Same pattern for the hat slot; a -1 from CmdClearClothing lands in the first branch and just
    /// removes hatObject.
    /// </summary>
    public void OnHatChange(int oldId, int newId)
    {
        Debug.Log(newId);
        ClothingItem newItem;
        if (newId > -1)
        {
            newItem = database.GetItem(newId);
        }
        else
        {
            if (hatObject != null)
            {
                Destroy(hatObject);
            }
            return;
        }
        if (hatObject != null)
        {
            Destroy(hatObject);
        }

        hatObject = InstanciateClotingItems(newItem, hatObject);
        hatID = newItem.id;
        if (hasAuthority)
        {
            PlayerController.SetLayerRecursively(transform.Find("Mesh").gameObject, 10);
        }
        else
        {
            PlayerController.SetLayerRecursively(transform.Find("Mesh").gameObject, 6);
        }
    }
    /// <summary>
    /// Same pattern for shoes, tracking the instance in shoesObject.
    /// </summary>
    public void OnShoeChange(int oldId, int newId)
    {
        Debug.Log(newId);
        ClothingItem newItem;
        if (newId > -1)
        {
            newItem = database.GetItem(newId);
        }
        else
        {
            if (shoesObject != null)
            {
                Destroy(shoesObject);
            }
            return;
        }
        if (shoesObject != null)
        {
            Destroy(shoesObject);
        }

        shoesObject = InstanciateClotingItems(newItem, shoesObject);
        shoeID = newItem.id;
        if (hasAuthority)
        {
            PlayerController.SetLayerRecursively(transform.Find("Mesh").gameObject, 10);
        }
        else
        {
            PlayerController.SetLayerRecursively(transform.Find("Mesh").gameObject, 6);
        }
    }
    /// <summary>
    /// Same pattern for faceware, tracking the instance in faceWareObject.
    /// </summary>
    public void OnFacewareChanged(int oldId, int newId)
    {
        Debug.Log(newId);
        ClothingItem newItem;
        if (newId > -1)
        {
            newItem = database.GetItem(newId);
        }
        else
        {
            if (faceWareObject != null)
            {
                Destroy(faceWareObject);
            }
            return;
        }
        if (faceWareObject != null)
        {
            Destroy(faceWareObject);
        }

        faceWareObject = InstanciateClotingItems(newItem, faceWareObject);
        facewareID = newItem.id;
        if (hasAuthority)
        {
            PlayerController.SetLayerRecursively(transform.Find("Mesh").gameObject, 10);
        }
        else
        {
            PlayerController.SetLayerRecursively(transform.Find("Mesh").gameObject, 6);
        }
    }
    /// <summary>
    /// Same pattern for the backbling slot, with backblingObject holding the instance.
    /// </summary>
    public void OnBackblingChanged(int oldId, int newId)
    {
        Debug.Log(newId);
        ClothingItem newItem;
        if (newId > -1)
        {
            newItem = database.GetItem(newId);
        }
        else
        {
            if (backblingObject != null)
            {
                Destroy(backblingObject);
            }
            return;
        }
        if (backblingObject != null)
        {
            Destroy(backblingObject);
        }

        backblingObject = InstanciateClotingItems(newItem, backblingObject);
        backblingID = newItem.id;
        if (hasAuthority)
        {
            PlayerController.SetLayerRecursively(transform.Find("Mesh").gameObject, 10);
        }
        else
        {
            PlayerController.SetLayerRecursively(transform.Find("Mesh").gameObject, 6);
        }
    }
    /// <summary>
    /// Unlike the clothing hooks, this does not check for -1 and passes every new value straight to
    /// AssignFace.
    /// </summary>
    public void OnFaceChanged(int oldId, int newId)
    {
        Debug.Log(newId);
        AssignFace(newId);
    }
    /// <summary>
    /// The database entry is cast to FaceItem, so the id must refer to a face entry or the cast
    /// throws. Setting the texture through .material gives this renderer its own material copy, so
    /// other players' faces are not changed.
    /// </summary>
    private void AssignFace(int id)
    {
        FaceItem item = (FaceItem)database.GetItem(id);
        transform.Find("Mesh").Find("Face").GetComponent<SkinnedMeshRenderer>().material.mainTexture = item.faceTexture;
    }
}
