using System.Collections;
using UnityEngine;

/// <summary>
/// The player camera's landing dip: LandingBob lowers the camera and brings it back to where it was.
/// </summary>
public class CameraHeadBob : MonoBehaviour
{
    public float landingDip = 0.15f;
    public float landingTime = 0.25f;

    public IEnumerator LandingBob()
    {
        Vector3 startPos = transform.localPosition;
        for (float t = 0; t < landingTime; t += Time.deltaTime)
        {
            transform.localPosition = startPos - new Vector3(0, landingDip * Mathf.Sin(t / landingTime * Mathf.PI), 0);
            yield return null;
        }
        transform.localPosition = startPos;
    }
}
