/*
 * Clothing item asset type for faceware, adding no fields.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Clothing/FaceWare")]
public class Faceware : ClothingItem
{

}
