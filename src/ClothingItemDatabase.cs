/*
 * Provides an asset that owns the master items array plus a default item for each clothing slot
 * and role-specific clothing arrays. Awake and OnEnable sort items into per-type lists by their
 * ClothingItemType. GetItem finds an item by its numeric id.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Adds a "Database" entry to the asset creation menu; new assets are named "Database" by default.
/// </summary>
[CreateAssetMenu(fileName = "Database", menuName = "Database")]
public class ClothingItemDatabase : ScriptableObject
{
    public ClothingItem defaultShirt;
    public ClothingItem defaultPants;
    public ClothingItem defaultShoe;
    public ClothingItem defaultHat;
    public ClothingItem defaultFaceware;
    public ClothingItem defaultFace;
    /// <summary>
    /// This is the master list; the per-type lists below are derived from it, and GetItem searches
    /// only this array.
    /// </summary>
    public ClothingItem[] items;

    public List<ClothingItem> shirts = new List<ClothingItem>();
    public List<ClothingItem> pants = new List<ClothingItem>();
    public List<ClothingItem> hats = new List<ClothingItem>();
    public List<ClothingItem> shoes = new List<ClothingItem>();
    public List<ClothingItem> faces;
    public List<ClothingItem> faceware = new List<ClothingItem>();
    public List<ClothingItem> backblings = new List<ClothingItem>();
    
    public ClothingItem[] mafiaClothing;
    public ClothingItem[] doctorClothing;
    public ClothingItem[] wizardClothing;


    /// <summary>
    /// Appends without clearing first. OnEnable clears and rebuilds the same lists, so whichever of
    /// the two runs last decides their contents.
    /// </summary>
    public void Awake()
    {
        Debug.Log("Awake");
        for (int x = 0; x < items.Length; x++)
        {

            // Each item goes into exactly one list according to its type; a type not matched here
            // is reachable only through items and GetItem.
            if(items[x].type == ClothingItemType.Shirt)
            {
                shirts.Add(items[x]);
            }
            else if(items[x].type == ClothingItemType.Pants)
            {
                pants.Add(items[x]);
            }
            else if(items[x].type == ClothingItemType.Shoes)
            {
                shoes.Add(items[x]);
            }
            else if(items[x].type == ClothingItemType.Faceware)
            {
                faceware.Add(items[x]);
            }
            else if(items[x].type == ClothingItemType.Hat)
            {
                hats.Add(items[x]);
            }
            else if(items[x].type == ClothingItemType.Face)
            {
                faces.Add(items[x]);
            }
            else if(items[x].type == ClothingItemType.Backbling)
            {
                backblings.Add(items[x]);
            }
            
        }
    }

    /// <summary>
    /// Scans items linearly and returns the first entry whose id matches, so duplicate ids resolve
    /// to the earliest entry. It returns null when nothing matches, for example an id of -1 with no
    /// such item.
    /// </summary>
    public ClothingItem GetItem(int id)
    {
        for (int x = 0; x < items.Length; x++)
        {
            if (items[x].id == id)
            {
                return items[x];
            }
        }
        return null;
    }

    public void OnEnable()
    {
        Debug.Log("Awake");
        // Clearing first stops repeated enables from adding the same items again.
        shirts.Clear();
        pants.Clear();
        shoes.Clear();
        hats.Clear();
        faceware.Clear();
        faces.Clear();
        backblings.Clear();
        for (int x = 0; x < items.Length; x++)
        {
            Debug.Log(items[x]);
            if(items[x].type == ClothingItemType.Shirt)
            {
                shirts.Add(items[x]);
            }
            else if(items[x].type == ClothingItemType.Pants)
            {
                pants.Add(items[x]);
            }
            else if(items[x].type == ClothingItemType.Shoes)
            {
                shoes.Add(items[x]);
            }
            else if(items[x].type == ClothingItemType.Faceware)
            {
                faceware.Add(items[x]);
            }
            else if(items[x].type == ClothingItemType.Face)
            {
                faces.Add(items[x]);
            }
            else if(items[x].type == ClothingItemType.Hat)
            {
                hats.Add(items[x]);
            }
            else if(items[x].type == ClothingItemType.Backbling)
            {
                backblings.Add(items[x]);
            }
        }
    }

}
