/*
 * Holds a clothing item database reference and a serializable container of inventory slots, each
 * slot pairing a numeric ID with a ClothingItem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClothingInventory : MonoBehaviour
{
    public ClothingItemDatabase database;
    public InventoryClass Container;


    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void AddItem(int IID, int amount, int clip)
    {
        
    }

    private void OnAfterDeserialize()
    {
    }

    
    private void OnBeforeSerialize()
    {
        
    }

    private void OnApplicationQuit() {
        
    }

}

/// <summary>
/// Wraps the slot list in one serializable object.
/// </summary>
[System.Serializable]
public class InventoryClass
{
    public List<inventorySlot> Items = new List<inventorySlot>();
}

[System.Serializable]
public class inventorySlot
{
    public ClothingItem Item;
    public int SlotID;
    /// <summary>
    /// An ID of -1 marks an empty slot; the parameterless constructor sets this together with a
    /// null Item.
    /// </summary>
    public int ID = -1;
    public inventorySlot(int _id, ClothingItem _item)
    {
        ID = _id;
        Item = _item;
    }

    public inventorySlot()
    {
        ID = -1;
        Item = null;
    }
    /// <summary>
    /// Overwrites both ID and Item but leaves SlotID unchanged.
    /// </summary>
    public void UpdateSlot(int _id, ClothingItem _item)
    {
        ID = _id;
        Item = _item;
    }
}
