/*
 * Drives the customisation screen. It cycles through each category's list in the database, shows
 * the chosen item's name, puts the item on the preview character through the ClothingAssiner, and
 * writes the choice into Data.myLocker, saving after every change. Start runs LoadLocker, which
 * waits one frame and then until DBManager.inv exists before putting on every locker slot that is
 * not -1. Hat and faceware indices include -1 as a step meaning nothing is selected; the other
 * categories wrap between 0 and the last index. The Clear methods remove an item from both the
 * preview and the locker.
 */
using Mirror;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CustomizeClothing : MonoBehaviour
{

	public ClothingItemDatabase database;

	public ClothingAssiner assiner;
	public TextMeshProUGUI shirtNameUI;
	public TextMeshProUGUI pantsNameUI;
	public TextMeshProUGUI shoeNameUI;
	public TextMeshProUGUI hatNameUI;
	public TextMeshProUGUI facewareNameUI;
	public TextMeshProUGUI faceNameUI;

	/// <summary>
	/// These are positions in the database lists and start at 0. The hat and faceware indices range
	/// from -1 to Count-1; the others range from 0 to Count-1.
	/// </summary>
	public int currentShirtInd;
	public int currentPantsInd;
	public int currentShoesInd;
	public int currentHatInd;
	public int currentFacewareInd;
	public int currentFaceInd;
	public int currentBackblingInd;

	private void Start()
	{
		StartCoroutine(LoadLocker());
	}

	public IEnumerator LoadLocker()
    {
		// This yield waits one frame before the wait on DBManager.inv begins.
		yield return null;
		yield return new WaitUntil(() => DBManager.inv != null);

        // In the locker, -1 marks an empty slot, so only filled slots are put on the preview
        // character.
        if (Data.myLocker.shirtID != -1)
        {
            assiner.AssignClothing(database.GetItem(Data.myLocker.shirtID));
        }
		if (Data.myLocker.pantsID != -1)
        {
            assiner.AssignClothing(database.GetItem(Data.myLocker.pantsID));
        }
		if (Data.myLocker.shoeID != -1)
        {
            assiner.AssignClothing(database.GetItem(Data.myLocker.shoeID));
        }
		if (Data.myLocker.hatID != -1)
        {
            assiner.AssignClothing(database.GetItem(Data.myLocker.hatID));
		}
		if (Data.myLocker.facewareID != -1)
        {
            assiner.AssignClothing(database.GetItem(Data.myLocker.facewareID));
        }
		if (Data.myLocker.faceID != -1)
        {
            // The cast throws if the stored face id resolves to an item that is not a FaceItem.
            assiner.AssignFace((FaceItem)database.GetItem(Data.myLocker.faceID));
        }
		if (Data.myLocker.backblingID != -1)
        {
            assiner.AssignClothing(database.GetItem(Data.myLocker.backblingID));
		}
	}

	/// <summary>
	/// The index wraps around the list. With three shirts, moving forward from 2 gives 0 and moving
	/// back from 0 gives 2. The list must hold at least one item, or the indexer throws.
	/// </summary>
	public void ChangeShirtInd(bool isPositive)
	{
		if (isPositive)
		{
			if (currentShirtInd == database.shirts.Count - 1)
			{
				currentShirtInd = 0;
			}
			else
			{
				currentShirtInd++;
			}
		}
		else
		{
			if (currentShirtInd == 0)
			{
				currentShirtInd = database.shirts.Count - 1;
			}
			else
			{
				currentShirtInd--;
			}
		}
		SetItem(database.shirts[currentShirtInd]);
		Debug.Log(currentShirtInd);
	}

    public void ChangePantsInd(bool isPositive)
    {
        if (isPositive)
        {
            if (currentPantsInd == database.pants.Count - 1)
            {
                currentPantsInd = 0;
            }
            else
            {
                currentPantsInd++;
            }
        }
        else
        {
            if (currentPantsInd == 0)
            {
                currentPantsInd = database.pants.Count - 1;
            }
            else
            {
                currentPantsInd--;
            }
        }
        SetItem(database.pants[currentPantsInd]);
        Debug.Log(currentPantsInd);
    }

    public void ChangeShoesInd(bool isPositive)
    {
        if (isPositive)
        {
            if (currentShoesInd == database.shoes.Count - 1)
            {
                currentShoesInd = 0;
            }
            else
            {
                currentShoesInd++;
            }
        }
        else
        {
            if (currentShoesInd == 0)
            {
                currentShoesInd = database.shoes.Count - 1;
            }
            else
            {
                currentShoesInd--;
            }
        }
        SetItem(database.shoes[currentShoesInd]);
        Debug.Log(currentShoesInd);
    }

    /// <summary>
    /// The extra -1 step sits between the last hat and the first. With two hats, moving forward
    /// from 1 gives -1 and then 0, and moving back from -1 gives 1.
    /// </summary>
    public void ChangeHatInd(bool isPositive)
    {
        if (isPositive)
        {
            if (currentHatInd == database.hats.Count - 1)
            {
                currentHatInd = -1;
            }
            else
            {
                currentHatInd++;
            }
        }
        else
        {
            if (currentHatInd == -1)
            {
                currentHatInd = database.hats.Count - 1;
            }
            else
            {
                currentHatInd--;
            }
        }
		// At -1 the method only logs the index and changes neither the preview nor the locker.
		if (currentHatInd > -1)
        {
			SetItem(database.hats[currentHatInd]);
		}
		else
        {
			Debug.Log(currentHatInd);
		}
	}

    /// <summary>
    /// Uses the same -1 to Count-1 cycle as ChangeHatInd, applied to the faceware list.
    /// </summary>
    public void ChangeFacewareInd(bool isPositive)
    {
		if (isPositive)
		{
			if (currentFacewareInd == database.faceware.Count - 1)
			{
				currentFacewareInd = -1;
			}
			else
			{
				currentFacewareInd++;
			}
		}
		else
		{
			if (currentFacewareInd == -1)
			{
				currentFacewareInd = database.faceware.Count - 1;
			}
			else
			{
				currentFacewareInd--;
			}
		}
		if (currentFacewareInd > -1)
		{
			SetItem(database.faceware[currentFacewareInd]);
		}
		else
		{
			Debug.Log(currentFacewareInd);
		}
	}

	/// <summary>
	/// Wraps like the shirt cycle with no -1 step. Every entry in faces must be a FaceItem, or the
	/// cast below throws.
	/// </summary>
	public void ChangeFaceInd(bool isPositive)
    {
        if (isPositive)
        {
            if (currentFaceInd == database.faces.Count - 1)
            {
                currentFaceInd = 0;
            }
            else
            {
                currentFaceInd++;
            }
        }
        else
        {
            if (currentFaceInd == 0)
            {
                currentFaceInd = database.faces.Count - 1;
            }
            else
            {
                currentFaceInd--;
            }
        }
        SetFace((FaceItem)database.faces[currentFaceInd]);
        Debug.Log(currentFaceInd);
    }

	/// <summary>
	/// The slot, name label and locker field are all chosen by item.type. Backbling has no name
	/// label. The locker is saved once after the switch, even for a type with no case.
	/// </summary>
	public void SetItem(ClothingItem item)
    {
		switch (item.type)
		{
			case (ClothingItemType.Shirt):
				{
					assiner.originShirtID = item.id;
					shirtNameUI.text = item.displayName;
					assiner.AssignClothing(item);
					Data.myLocker.shirtID = item.id;
					break;
				}
			case (ClothingItemType.Pants):
                {
					assiner.originPantsID = item.id;
                    pantsNameUI.text = item.displayName;
					Data.myLocker.pantsID = item.id;
					assiner.AssignClothing(item);
					break;
                }
			case (ClothingItemType.Shoes):
                {
					assiner.originShoeID = item.id;
                    shoeNameUI.text = item.displayName;
					Data.myLocker.shoeID = item.id;
					assiner.AssignClothing(item);
					break;
                }
			case (ClothingItemType.Faceware):
                {
                    facewareNameUI.text = item.displayName;
                    assiner.originFacewareID = item.id;
					Data.myLocker.facewareID = item.id;
					assiner.AssignClothing(item);
					break;
                }
			case (ClothingItemType.Hat):
                {
                    hatNameUI.text = item.displayName;
					assiner.originHatID = item.id;
					Data.myLocker.hatID = item.id;
					assiner.AssignClothing(item);
					break;
                }
			case (ClothingItemType.Backbling):
                {
					assiner.originBackblingID = item.id;
					Data.myLocker.backblingID = item.id;
					assiner.AssignClothing(item);
					break;
                }

		}
		Data.SaveLocker(Data.myLocker);
    }

	/// <summary>
	/// The face is changed only through its texture on the assiner and stored as faceID in the
	/// locker.
	/// </summary>
	public void SetFace(FaceItem face)
    {
		faceNameUI.text = face.displayName;
		Data.myLocker.faceID = face.id;
		assiner.AssignFace(face);
		Data.SaveLocker(Data.myLocker);
	}

	/// <summary>
	/// Destroys the worn hat and sets its id to -1 in both the assiner and the locker, so a later
	/// LoadLocker skips this slot.
	/// </summary>
	public void ClearHatItem()
    {
		Destroy(assiner.hatObject);
		assiner.hatID = -1;
		Data.myLocker.hatID = -1;
		Data.SaveLocker(Data.myLocker);
	}

	public void ClearFacewareItem()
    {
		Destroy(assiner.faceWareObject);
		assiner.facewareID = -1;
		Data.myLocker.facewareID = -1;
		Data.SaveLocker(Data.myLocker);
	}

    /// <summary>
    /// Clears the backbling the same way ClearHatItem clears the hat.
    /// </summary>
    public void ClearBackblingItem()
    {
        Destroy(assiner.backblingObject);
        assiner.backblingID = -1;
        Data.myLocker.backblingID = -1;
        Data.SaveLocker(Data.myLocker);
    }


}
