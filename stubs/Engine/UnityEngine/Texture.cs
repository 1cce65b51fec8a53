// Stand-in for the engine's textures, sprites and text assets (pixels held in memory; PNG/JPG through StbImageSharp).
using System;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5 }

    public enum FilterMode { Point, Bilinear }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    /// <summary>
    /// Pixels are kept row by row with row 0 at the bottom, as the engine addresses them.
    /// </summary>
    public class Texture2D : Texture
    {
        internal Color32[] pixels;
        // Counts uploads; there is no graphics card to send the pixels to.
        public uint updateCount;

        public Texture2D(int width, int height) { Reinitialize(width, height); }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        internal void Reinitialize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color32[w * h];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        public Color[] GetPixels() => Array.ConvertAll(pixels, c => (Color)c);
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != pixels.Length) throw new ArgumentException("SetPixels32 called with invalid number of pixels in the array");
            Array.Copy(colors, pixels, pixels.Length);
        }

        public void Apply() { updateCount++; }

        /// <summary>Copies a block of RenderTexture.active into this texture at (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture src = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j;
                    // Without an active render texture the source is the screen, which nothing draws into.
                    Color32 c = src != null && sx >= 0 && sy >= 0 && sx < src.width && sy < src.height ? src.pixels[sy * src.width + sx] : default;
                    int dx = destX + i, dy = destY + j;
                    if (dx >= 0 && dy >= 0 && dx < width && dy < height) pixels[dy * width + dx] = c;
                }
        }
    }

    public static class ImageConversion
    {
        /// <summary>Decodes PNG or JPG data and resizes the texture to the image.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            tex.Reinitialize(img.Width, img.Height);
            // Decoded rows run top to bottom; the texture's row 0 is the bottom one.
            for (int y = 0; y < img.Height; y++)
                for (int x = 0; x < img.Width; x++)
                {
                    int s = ((img.Height - 1 - y) * img.Width + x) * 4;
                    tex.pixels[y * img.Width + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
                }
            return true;
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            byte[] rgba = new byte[tex.width * tex.height * 4];
            for (int y = 0; y < tex.height; y++)
                for (int x = 0; x < tex.width; x++)
                {
                    Color32 c = tex.pixels[(tex.height - 1 - y) * tex.width + x];
                    int d = (y * tex.width + x) * 4;
                    rgba[d] = c.r; rgba[d + 1] = c.g; rgba[d + 2] = c.b; rgba[d + 3] = c.a;
                }
            using var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(rgba, tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }
    }

    /// <summary>A render target: its pixels stay as cleared, since nothing draws.</summary>
    public class RenderTexture : Texture
    {
        internal Color32[] pixels;

        public static RenderTexture active;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            // Nothing draws, so the rect and pivot are not kept.
            return new Sprite { texture = texture, pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }
}
