/*
 * Saves the contents of a RenderTexture as a PNG when F12 is pressed, overwriting one fixed file
 * each time.
 */
using System.IO;
using UnityEngine;

public class ScreenShot : MonoBehaviour
{
    public RenderTexture rt;
    
    void Start()
    {
        
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.F12))
        {
            SaveTexture();
        }
    }
    
    public void SaveTexture()
    {
        Texture2D tex = toTexture2D(rt);
        var bytes = tex.EncodeToPNG();
        Destroy(tex);
        Directory.CreateDirectory("C:/Mafia/ScreenShots");
        File.WriteAllBytes("C:/Mafia/ScreenShots/SavedScreen.png", bytes);
    }

    private Texture2D toTexture2D(RenderTexture rTex)
    {
        Texture2D tex = new Texture2D(rTex.width, rTex.height, TextureFormat.RGB24, false);
        // ReadPixels copies from the active RenderTexture, so rTex must be made active first; it
        // is left active afterwards.
        RenderTexture.active = rTex;
        tex.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
        tex.Apply();

        return tex;
    }
}
