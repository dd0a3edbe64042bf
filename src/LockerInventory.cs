/*
 * Serializable record of the item ID equipped in each clothing slot plus the list of owned item
 * IDs, converted to and from JSON with JsonUtility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class LockerInventory
{
    public int shirtID;
    public int pantsID;
    public int shoeID;
    public int hatID;
    public int facewareID;
    public int backblingID;
    public int faceID;
    public List<int> myItemsIDs = new List<int> { };
    public LockerInventory()
    {
        shirtID = 8;
        pantsID = 7;
        shoeID = 0;
        // A value of -1 means nothing is equipped in that slot. The default equips shirt 8, pants
        // 7, shoe 0 and face 14, and each of these also appears in myItemsIDs.
        hatID = -1;
        facewareID = -1;
        faceID = 14;
        myItemsIDs = (new[] {4,0,20,12,7,8,14}).ToList();
        backblingID = -1;
    }

    

    public LockerInventory(int _shirt, int _pants, int _shoes, int _hat, int _faceware, int _face, int _backbling, List<int> _MyItemIDs)
    {
        shirtID = _shirt;
        pantsID = _pants;
        shoeID = _shoes;
        hatID = _hat;
        facewareID = _faceware;
        faceID = _face;
        // The caller's list is stored by reference, so later changes to it show up here.
        myItemsIDs = _MyItemIDs;
        backblingID = _backbling;
    }
}
