/*
 * Dresses a character by spawning clothing prefabs as its children and binding their meshes to its
 * skeleton, with one object and one id per slot. AssignClothing picks the slot from the item's
 * type, removes whatever that slot holds, creates the new object through InstanciateClotingItems
 * and records the item's id. InstanciateClotingItems parents the instance to this transform and
 * copies the bone array of the child "Mesh" renderer and the "Root/Hips" root bone onto it.
 * AssignFace swaps only the face texture. CustomizeClothing calls these methods when the player
 * picks items.
 */
using Mirror;
using UnityEngine;

public class ClothingAssiner : MonoBehaviour
{
	public ClothingItemDatabase database;
	public Faces face;
	public enum Faces { Normal, Angry, Sleepy }
	public int role = -1;
	/// <summary>
	/// CustomizeClothing.SetItem writes the chosen item's id into these origin fields; the methods
	/// of this class do not read them.
	/// </summary>
	public int originShirtID = -1;
	public int originPantsID = -1;
	public int originHatID = -1;
	public int originFacewareID = -1;
	public int originShoeID = -1;
	public int originBackblingID = -1;
	/// <summary>
	/// Ids of the items now worn, with -1 meaning the slot is empty; CustomizeClothing's Clear
	/// methods also reset the hat, faceware and backbling ids to -1.
	/// </summary>
	public int shirtID = -1;
	public int pantsID = -1;
	public int hatID = -1;
	public int facewareID = -1;
	public int shoeID = -1;
	public int backblingID = -1;
	public GameObject faceObject;
	public GameObject hatObject;
	public GameObject faceWareObject;
	public GameObject shirtObject;
	public GameObject pantsObject;
	public GameObject shoesObject;
	public GameObject backblingObject;


	private void OnEnable()
	{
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

    /// <summary>
    /// Only the shirt and pants slots skip an item whose id matches the one already worn; every
    /// other slot destroys and respawns even for the same id. A type with no case here changes
    /// nothing.
    /// </summary>
    public void AssignClothing(ClothingItem item)
	{

		switch (item.type)
		{

			case ClothingItemType.Shirt:
				if (item.id != shirtID)
				{
					if (shirtObject != null)
					{
                        Destroy(shirtObject);
					}

					shirtObject = InstanciateClotingItems(item, shirtObject);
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

                    pantsObject = InstanciateClotingItems(item, pantsObject);
                    pantsID = item.id;
                }
                break;

			case ClothingItemType.Hat:
				if (hatObject != null)
				{
					Destroy(hatObject);
				}

				hatObject = InstanciateClotingItems(item, hatObject);
				hatID = item.id;
				break;

            case ClothingItemType.Shoes:
                if (shoesObject != null)
                {
                    Destroy(shoesObject);
                }

                shoesObject = InstanciateClotingItems(item, shoesObject);
                shoeID = item.id;
                break;

			case ClothingItemType.Faceware:
				if (faceWareObject != null)
				{
					Destroy(faceWareObject);
				}

				faceWareObject = InstanciateClotingItems(item, faceWareObject);
				facewareID = item.id;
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
	/// The prefab's root must have a SkinnedMeshRenderer, and the character must have children
	/// "Mesh" and "Root/Hips". Sharing the body's bone array makes the clothing deform with the
	/// character's rig instead of staying in its bind pose.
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

    public void AssignFace(FaceItem face)
    {
		// Reading Renderer.material gives this renderer its own material instance, so the texture
		// change affects only this character.
		transform.Find("Face").GetComponent<SkinnedMeshRenderer>().material.mainTexture = face.faceTexture;
    }

}
