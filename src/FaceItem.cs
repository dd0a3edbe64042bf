/*
 * Clothing item carrying the texture applied to the character's face.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Face/FaceItem")]
public class FaceItem : ClothingItem
{
	public Texture faceTexture;
}
