/*
 * Timeline track type that adds nothing to TrackAsset's own behaviour.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Timeline;

public class SubtitleTrack : TrackAsset
{
}
