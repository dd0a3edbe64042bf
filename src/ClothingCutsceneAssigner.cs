/*
 * Rebuilds a character's outfit from item ids each time the component is enabled, looking the
 * items up in the database of a ClothingInventory on the same object. OnEnable destroys every slot
 * object. Role 0, 1 or 2 then dresses the character in the database's wizard, mafia or doctor
 * list, role -1 uses the stored per-slot ids and face through InstantiateClothing, and any other
 * role leaves it bare. AssignClothing resolves an id to an item and replaces the object in that
 * item's slot through InstanciateClotingItems, which binds the new object to the skeleton. Hat and
 * faceware act as toggles, so every rebuild first resets their current ids.
 */
using Mirror;
using System;
using UnityEngine;

public class ClothingCutsceneAssigner : MonoBehaviour
{
	public enum Faces { Normal, Angry, Sleepy }
	public Faces face;

	public int role = -1;
	public int originShirtID = -1;
	public int originPantsID = -1;
	public int originHatID = -1;
	public int originFacewareID = -1;
	public int originShoeID = -1;
	public int originBackblingID = -1;

	/// <summary>
	/// These are the ids the outfit should use. An id of -1 leaves its slot empty, because
	/// AssignClothing returns at once for -1.
	/// </summary>
	public int shirtID = -1;
	public int pantsID = -1;
	public int hatID = -1;
	public int facewareID = -1;
	public int shoeID = -1;
	public int faceID = -1;

	/// <summary>
	/// These are the ids of the items actually spawned, written by AssignClothing.
	/// </summary>
	public int currentShirtID = -1;
	public int currentPantsID = -1;
	public int currentHatID = -1;
	public int currentFacewareID = -1;
	public int currentShoeID = -1;
	public int currentBackblingID = -1;

    /// <summary>
    /// AssignClothing overwrites this field with the backbling it spawns, so the field serves as
    /// both the requested and the worn backbling id.
    /// </summary>
    public int backblingID;
    public GameObject faceObject;
	public GameObject hatObject;
	public GameObject faceWareObject;
	public GameObject shirtObject;
	public GameObject pantsObject;
	public GameObject shoesObject;
	public GameObject backblingObject;

    private void OnEnable()
    {
        Debug.Log("awake");
		if (role == 0)
        {
			Destroy(hatObject);
			Destroy(shirtObject);
			Destroy(pantsObject);
			Destroy(shoesObject);
			Destroy(faceWareObject);
			Destroy(backblingObject);
			// The reset is needed because of the toggle in AssignClothing. For example, if
			// currentHatID were still 5 and the new outfit held hat 5, the hat would be destroyed
			// and the id set to -1 instead of the hat being spawned.
			currentHatID = currentFacewareID = -1;
			// Each item in the role's list goes through AssignClothing. A later item of the same
			// type replaces an earlier one.
			foreach (ClothingItem wizard in GetComponent<ClothingInventory>().database.wizardClothing)
            {
				AssignClothing(wizard.id);
            }
			return;
        }
		else if (role == 1)
        {
            Destroy(hatObject);
            Destroy(shirtObject);
            Destroy(pantsObject);
            Destroy(shoesObject);
            Destroy(faceWareObject);
            Destroy(backblingObject);
            currentHatID = currentFacewareID = -1;
            foreach (ClothingItem mafia in GetComponent<ClothingInventory>().database.mafiaClothing)
            {
                AssignClothing(mafia.id);
            }
            return;
        }
        else if (role == 2)
        {
            Destroy(hatObject);
            Destroy(shirtObject);
            Destroy(pantsObject);
            Destroy(shoesObject);
            Destroy(faceWareObject);
            Destroy(backblingObject);
            currentHatID = currentFacewareID = -1;
            foreach (ClothingItem doctor in GetComponent<ClothingInventory>().database.doctorClothing)
            {
                AssignClothing(doctor.id);
            }
            return;
        }
        else if (role == -1)
        {
            Destroy(hatObject);
            Destroy(shirtObject);
            Destroy(pantsObject);
            Destroy(shoesObject);
            Destroy(faceWareObject);
            Destroy(backblingObject);
            currentHatID = currentFacewareID = -1;
            InstantiateClothing();
            return;
		}


	}

	/// <summary>
	/// Does the same work as the role -1 branch of OnEnable, so the stored ids can be applied again
	/// without disabling and enabling the component.
	/// </summary>
	public void ManualInstantiateClothing()
    {
        Destroy(hatObject);
        Destroy(shirtObject);
        Destroy(pantsObject);
        Destroy(shoesObject);
        Destroy(faceWareObject);
        Destroy(backblingObject);
        currentHatID = currentFacewareID = -1;
        InstantiateClothing();
    }
    /// <summary>
    /// Ids of -1 are skipped. The face is applied last and is looked up by faceID without a -1
    /// check.
    /// </summary>
    public void InstantiateClothing()
    {
        AssignClothing(shirtID);
        AssignClothing(hatID);
        AssignClothing(pantsID);
        AssignClothing(shoeID);
        AssignClothing(facewareID);
        AssignClothing(backblingID);
		AssignFace(faceID);
    }

	private void Update()
	{
		if (Input.GetKeyDown("m"))
		{
		}

		if (Input.GetKeyDown("d"))
		{
		}

		if (Input.GetKeyDown("w"))
		{
		}
	}

	public void AssignClothing(int id)
	{
		ClothingItem item;

        if (id != -1)
        {

            // The item is used exactly as GetItem returns it; its type alone selects the slot
            // below.
            item = GetComponent<ClothingInventory>().database.GetItem(id);
            Debug.Log(item);
        }
        else
        {
            return;
        }
		switch (item.type)
		{

			case ClothingItemType.Shirt:
				if (shirtObject != null)
				{
					Destroy(shirtObject);
				}

				shirtObject = InstanciateClotingItems(item, shirtObject);
                currentShirtID = item.id;
				break;

			case ClothingItemType.Pants:
				if (pantsObject != null)
				{
					Destroy(pantsObject);
				}

				pantsObject = InstanciateClotingItems(item, pantsObject);
                currentPantsID = item.id;
                break;

			case ClothingItemType.Hat:
				// Giving the id that is already worn takes the hat off and sets currentHatID to
				// -1; any other id replaces the hat.
				if (item.id != currentHatID)
				{
					if (hatObject != null)
					{
						Destroy(hatObject);
					}

					hatObject = InstanciateClotingItems(item, hatObject);
                    currentHatID = item.id;
                }
				else
				{
                    currentHatID = -1;
                    Destroy(hatObject);

				}
				break;
			case ClothingItemType.Shoes:
				if (shoesObject != null)
				{
					Destroy(shoesObject);
				}

				shoesObject = InstanciateClotingItems(item, shoesObject);
                currentShoeID = item.id;
                break;

			case ClothingItemType.Faceware:
				// Faceware uses the same toggle as hats: the worn id removes the object, and any
				// other id replaces it.
				if (item.id != currentFacewareID)
				{
					if (faceWareObject != null)
					{
						Destroy(faceWareObject);
					}

					faceWareObject = InstanciateClotingItems(item, faceWareObject);
                    currentFacewareID = item.id;
                }
                else
                {
                    currentFacewareID = -1;
                    Destroy(faceWareObject);

                }
                break;

            case ClothingItemType.Backbling:
                if (backblingObject != null)
                {
                    Destroy(backblingObject);
                }

                backblingObject = InstanciateClotingItems(item, backblingObject);
                backblingID = item.id;
                break;

		}
	}

	/// <summary>
	/// Does the same work as ClothingAssiner's method of the same name: it needs a
	/// SkinnedMeshRenderer on the prefab root and "Mesh" and "Root/Hips" children on this object.
	/// </summary>
	GameObject InstanciateClotingItems(ClothingItem item, GameObject target)
	{
		if (target != null)
		{
			Destroy(target);
		}
		GameObject clothing;
		clothing = Instantiate(item.clothingObject, transform);

		SkinnedMeshRenderer thisRenderer = clothing.GetComponent<SkinnedMeshRenderer>();
		thisRenderer.bones = transform.Find("Mesh").GetComponent<SkinnedMeshRenderer>().bones;
		thisRenderer.rootBone = transform.Find("Root/Hips");
		return clothing;
	}

	void AssignFace(int id)
	{
		// The explicit cast throws InvalidCastException when the item with this id is not a
		// FaceItem.
		FaceItem face = (FaceItem)GetComponent<ClothingInventory>().database.GetItem(id);
		transform.Find("Face").GetComponent<SkinnedMeshRenderer>().material.mainTexture = face.faceTexture;
	}

    /// <summary>
    /// Returns true only when obj is a ClothingCutsceneAssigner, base.Equals accepts it, and both
    /// objects have the same face value.
    /// </summary>
    public override bool Equals(object obj)
    {
		var controller = obj as ClothingCutsceneAssigner;
		return controller != null &&
			base.Equals(obj) &&
			face == controller.face;
    }
}
