/*
 * Blends the scene between day and night by shifting the skybox material's texture offset,
 * rotating a group of sky objects and fading the scene light. The synced setDay flag is the
 * switch. On the server, Update compares it with the local isAlreadyDay and isAlreadyNight flags
 * and fires the matching ClientRpc once per change. Each Rpc stops any running transition and
 * starts ChangeValue, which animates all three values until the offset reaches its target.
 */
using System.Collections;
using Mirror;
using UnityEngine;

public class SkyboxManager : NetworkBehaviour
{
    [SyncVar]
    public bool setDay;
    
    private bool isAlreadyDay;
    private bool isAlreadyNight;
    public Material skyboxMat;
    public Transform skyboxoObjs;
    
    public float startBlend, endBlend, smoothTime = 8.0f;
    public Vector2 blend;
    public Vector3 startRot, endRot, endToStartRot;
    public Light sceneLight;
    public Color32 daySceneLightColor, nightSceneLightColor;
    
    [SerializeField] private bool isDone = true;

    void Start()
    {
        // Applies the current state instantly, with no transition. Day uses offset x 1 and
        // startRot; night uses x 1.5 and endRot.
        if (setDay)
        {
            isAlreadyNight = false;
            isAlreadyDay = true;
            sceneLight.color = daySceneLightColor;
            skyboxoObjs.rotation = Quaternion.Euler(startRot);
            skyboxMat.SetTextureOffset("_MainTex", new Vector2(1, 0));
        }
        else
        {
            isAlreadyNight = true;
            isAlreadyDay = false;
            sceneLight.color = nightSceneLightColor;
            skyboxoObjs.rotation = Quaternion.Euler(endRot);
            skyboxMat.SetTextureOffset("_MainTex", new Vector2(1.5f, 0));
        }
    }

    [Server] void Update()
    {
        if (!setDay && !isAlreadyNight) RpcTimeToNight();
        if (setDay && !isAlreadyDay) RpcTimeToDay();
        blend = skyboxMat.GetTextureOffset("_MainTex");
    }

    void CmdSetNight()
    {
        RpcTimeToNight();
    }

    [ClientRpc] public void RpcTimeToNight()
    {
        isAlreadyNight = true;
        isAlreadyDay = false;
        // StopCoroutine by name only stops coroutines that were started by name. That is also why
        // the arguments are packed into a single object array.
        StopCoroutine("ChangeValue");
        isDone = true;
        object[] parms = { blend.x, endBlend, startRot, endRot, nightSceneLightColor };
        StartCoroutine("ChangeValue", parms);
        isDone = false;
    }

    void CmdSetDay()
    {
        RpcTimeToDay();
    }

    [ClientRpc] public void RpcTimeToDay()
    {
        isAlreadyNight = false;
        isAlreadyDay = true;
        StopCoroutine("ChangeValue");
        isDone = true;
        object[] parms = { blend.x, startBlend, endToStartRot, startRot, daySceneLightColor };
        StartCoroutine("ChangeValue", parms);
        isDone = false;
    }

    void OnApplicationQuit()
    {
        // Changes to a shared material asset persist in the editor after play mode, so the offset
        // is put back to its day value.
        skyboxMat.SetTextureOffset("_MainTex", new Vector2(1, 0));
    }

    IEnumerator ChangeValue(object[] parms)
    {
        var start = (float)parms[0];
        var end = (float)parms[1];
        var rotStart = (Vector3)parms[2];
        var rotEnd = (Vector3)parms[3];
        var TargetColor = (Color32)parms[4];
        skyboxMat.SetTextureOffset("_MainTex", new Vector2(start, 0));
        skyboxoObjs.rotation = Quaternion.Euler(rotStart);

        if (TargetColor.Equals(daySceneLightColor))
        {
            Debug.Log("Day is arising");
            // The light starts from the opposite colour, so each transition fades across the full
            // range.
            sceneLight.color = nightSceneLightColor;
        }else if (TargetColor.Equals(nightSceneLightColor))
        {
            Debug.Log("Good Night");
            sceneLight.color = daySceneLightColor;
        }
        
        while (Vector2.Distance(skyboxMat.GetTextureOffset("_MainTex"), new Vector2(end, 0)) > .0001f)
        {
            // At smoothTime 8 and a 0.016 s frame, each step closes about 13% of the remaining
            // gap. The loop therefore ends on the 0.0001 threshold and is snapped to the exact end
            // afterwards.
            skyboxMat.SetTextureOffset("_MainTex",
                Vector2.Lerp(skyboxMat.GetTextureOffset("_MainTex"), new Vector2(end, 0),
                    Time.deltaTime * smoothTime));
            skyboxoObjs.rotation = Quaternion.LerpUnclamped(skyboxoObjs.rotation, Quaternion.Euler(rotEnd),
                Time.deltaTime * smoothTime);
            sceneLight.color = Color32.Lerp(sceneLight.color, TargetColor, Time.deltaTime * smoothTime * 9.3f);
            yield return new WaitForEndOfFrame();
        }

        skyboxMat.SetTextureOffset("_MainTex", new Vector2(end, 0));
        skyboxoObjs.rotation = Quaternion.Euler(rotEnd);
        sceneLight.color = TargetColor;
        isDone = true;
    }
}
