/// <summary>
/// How a flare texture is split into its sprite blocks, held by URPFlareAsset.
/// </summary>
public enum FlareTexModel
{
}
