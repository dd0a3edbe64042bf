/*
 * Shirt clothing asset, made from the Clothing/Shirt menu; adds no members.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Clothing/Shirt")]
public class ShirtItem : ClothingItem
{
    
}
