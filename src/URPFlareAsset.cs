/*
 * Data-only ScriptableObject, created from the asset menu, that holds a flare texture, two fade
 * toggles, a list of sprite blocks and a texture model setting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "FlareAsset", menuName = "Create FlareAsset split by model")]
[Serializable]
public class URPFlareAsset : ScriptableObject
{
    [SerializeField] public Texture2D flareSprite;
    [SerializeField] public bool fadeWithScale;
    [SerializeField] public bool fadeWithAlpha;
    [SerializeField] public List<SpriteData> spriteBlocks;
    [SerializeField] public FlareTexModel flareTexModel;
}
