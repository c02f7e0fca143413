// Stand-in for Unity's rendering types: Renderer, LineRenderer, Material, Texture, Texture2D,
// TextureFormat, Sprite and CanvasGroup. Plain: they hold their values; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32, RGBA32 }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;

        /// <summary>
        /// This stub ignores the texture format and mip chain arguments and keeps one colour per
        /// pixel; Unity's Texture2D uses both to pick its storage.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat = TextureFormat.RGBA32, bool mipChain = false)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        // Unity uploads the pixels to the graphics card here; there is none.
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        /// <summary>
        /// The pivot is dropped here. Unity's Sprite.Create keeps it as the sprite's pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public class Material : Object
    {
        public Texture mainTexture;
        public Vector2 mainTextureOffset;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public Material() { }

        public Material(Material source)
        {
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            floats = new Dictionary<string, float>(source.floats);
        }

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0;
    }

    // Each renderer has a material of its own.
    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class LineRenderer : Renderer
    {
        readonly Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class CanvasGroup : Component
    {
        float value = 1;
        public float alpha { get => value; set => this.value = Math.Clamp(value, 0, 1); }
    }
}
