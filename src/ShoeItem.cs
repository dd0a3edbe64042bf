/*
 * Shoe clothing asset, made from the Clothing/Shoes menu; adds no members.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Clothing/Shoes")]
public class ShoeItem : ClothingItem
{
    
}
