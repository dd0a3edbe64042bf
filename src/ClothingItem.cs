/*
 * Asset describing one wearable item: display data, price, spawnable prefab, id and slot type.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Clothing/Item")]
public class ClothingItem : ScriptableObject
{
	public Sprite sprite;
	public string displayName;
	[TextArea(5, 50)]
	public string desc;
	public int price;
	public GameObject clothingObject;
	public int id;
	public ClothingItemType type;
	public bool unequipable = false;
}
