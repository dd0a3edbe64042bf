// Stand-in for the Unity engine (UnityEngine): what draws, holding its state only. Nothing is
// rendered; Texture2D.EncodeToPNG writes a real PNG of its pixels.
using System.Collections.Generic;
using System.IO;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum TextureFormat { RGB24, RGBA32 }

    public class Texture2D : Texture
    {
        readonly byte[] pixels;
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = true)
        {
            this.width = width;
            this.height = height;
            // Three bytes per pixel whatever the format, so an RGBA32 texture keeps no alpha here,
            // unlike Unity; the mipChain argument is ignored.
            pixels = new byte[width * height * 3];
        }

        /// <summary>Copies from the active render texture, which holds black pixels: nothing is rendered here.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture rt = RenderTexture.active;
            for (int y = 0; y < (int)source.height && y + destY < height; y++)
                for (int x = 0; x < (int)source.width && x + destX < width; x++)
                {
                    Color32 c = rt != null ? rt.GetPixel((int)source.x + x, (int)source.y + y) : new Color32(0, 0, 0, 255);
                    int i = ((y + destY) * width + x + destX) * 3;
                    pixels[i] = c.r; pixels[i + 1] = c.g; pixels[i + 2] = c.b;
                }
        }
        /// <summary>
        /// Empty in this stub, where Unity uploads the pixel changes to the GPU; EncodeToPNG reads
        /// the pixel array directly.
        /// </summary>
        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var stream = new MemoryStream();
            new ImageWriter().WritePng(pixels, width, height, ColorComponents.RedGreenBlue, stream);
            return stream.ToArray();
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        internal Color32 GetPixel(int x, int y) => new Color32(0, 0, 0, 255);
    }

    public class Sprite : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTexture = source.mainTexture;
            foreach (var pair in source.offsets) offsets[pair.Key] = pair.Value;
        }
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        Material instance;
        /// <summary>As in Unity, the first read makes this renderer its own copy of the material.</summary>
        public Material material
        {
            get => instance ??= sharedMaterial == null ? new Material() : new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
            set => instance = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones = new Transform[0];
        public Transform rootBone;
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        /// <summary>A 1920 x 1080 pixel screen seen with a vertical field of view of 60 degrees; z is the depth.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float focal = 540 / (float)System.Math.Tan(System.Math.PI / 6);
            return new Vector3(960 + p.x * focal / p.z, 540 + p.y * focal / p.z, p.z);
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        /// <summary>The state last played (the stand-in's own, for the host).</summary>
        public string LastPlayed { get; private set; }
        public void Play(string stateName) => LastPlayed = stateName;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0;
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
    }
}
