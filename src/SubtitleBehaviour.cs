/*
 * Empty component: declares no fields or methods of its own.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Timeline;

public class SubtitleBehaviour : MonoBehaviour
{
}
