/*
 * Pants clothing asset, made from the Clothing/Pants menu; adds no members.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Clothing/Pants")]
public class PantsItem : ClothingItem
{
}
