/*
 * Sways the object it sits on in a slow figure-eight around the local pose Start records. Each
 * Update runs Headbob twice against shared target fields, easing position toward the first result
 * and rotation toward the second.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    public float amplitude = 10f;
    public float period = 5f;
    private Vector3 startPos;
    private Vector3 startRot;
    private float movementCounter;
    private float camMovementCounter;
    private Vector3 TargetCamPosition;
    private Vector3 TargetCamRot;

    protected void Start()
    {
        startPos = this.transform.localPosition;
        startRot = this.transform.localRotation.eulerAngles;
    }

    protected void Update()
    {
        this.Headbob(this.movementCounter, 0.1f, 0.1f);
        this.movementCounter += Time.deltaTime * 0.5f;
        this.transform.localPosition = Vector3.Lerp(this.transform.localPosition, this.TargetCamPosition, Time.deltaTime * 1f);

        // This call overwrites TargetCamPosition, so the position lerp above must stay before it.
        this.Headbob(this.camMovementCounter, 4f, 4f);
        this.camMovementCounter += Time.deltaTime * 0.2f;
        this.transform.localRotation = Quaternion.Slerp(this.transform.localRotation, Quaternion.Euler(this.TargetCamRot), Time.deltaTime * 1f);
    }

    private void Headbob(float p_z, float p_x_intensity, float p_y_intensity)
    {
        // Cos(p) on x and Sin(2p) on y trace a figure-eight; at p = 0 the offset is (intensity,
        // 0).
        this.TargetCamPosition = startPos + new Vector3(Mathf.Cos(p_z) * p_x_intensity, Mathf.Sin(p_z * 2f) * p_y_intensity, 0f);
        this.TargetCamRot = startRot + new Vector3(Mathf.Cos(p_z) * p_x_intensity, Mathf.Sin(p_z * 2f) * p_y_intensity, 0f);
    }
}
