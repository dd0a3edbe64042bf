/// <summary>
/// One sprite block of a flare texture, held by URPFlareAsset.
/// </summary>
[System.Serializable]
public class SpriteData
{
}
