/*
 * Clothing item asset type for hats, adding no fields.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Clothing/Hat")]
public class HatItem : ClothingItem
{

}
