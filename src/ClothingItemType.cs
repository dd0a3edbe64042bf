public enum ClothingItemType
{
    Shirt,
    Pants,
    Shoes,
    Hat,
    Faceware,
    Face,
    Backbling
}
