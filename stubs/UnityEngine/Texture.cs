// Stand-in for Unity's textures and sprites: Texture2D keeps real pixels (PNG/JPG via Stb); render targets are blank.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public class Texture : Object
    {
        internal int w, h;
        public virtual int width => w;
        public virtual int height => h;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
    }

    public class Texture2D : Texture
    {
        Color32[] px;
        bool readable = true;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.format = format; Alloc(width, height); }

        void Alloc(int width, int height)
        {
            w = Math.Max(width, 0); h = Math.Max(height, 0);
            px = new Color32[w * h];
            if (format == TextureFormat.RGB24) for (int i = 0; i < px.Length; i++) px[i].a = 255;
        }
        internal static Texture2D Blank() => new Texture2D(2, 2) { name = "blank" };

        Color32[] Pixels => readable ? px : throw new UnityException("Texture '" + name + "' is not readable, the texture memory can not be accessed from scripts.");
        Color32 Fix(Color32 c) { if (format == TextureFormat.RGB24) c.a = 255; return c; }
        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp) { x = Mathf.Clamp(x, 0, w - 1); y = Mathf.Clamp(y, 0, h - 1); }
            else { x = (x % w + w) % w; y = (y % h + h) % h; }
            return y * w + x;
        }

        public Color GetPixel(int x, int y) => w == 0 || h == 0 ? default : Pixels[Index(x, y)];
        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * w - 0.5f, fy = v * h - 0.5f;
            int x = Mathf.FloorToInt(fx), y = Mathf.FloorToInt(fy);
            float tx = fx - x, ty = fy - y;
            return Color.Lerp(Color.Lerp(GetPixel(x, y), GetPixel(x + 1, y), tx), Color.Lerp(GetPixel(x, y + 1), GetPixel(x + 1, y + 1), tx), ty);
        }
        public Color[] GetPixels() => GetPixels(0, 0, w, h);
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var src = Pixels;
            if (x < 0 || y < 0 || x + blockWidth > w || y + blockHeight > h) throw new ArgumentException("Texture rectangle is out of bounds");
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = src[(y + j) * w + x + i];
            return r;
        }
        public Color32[] GetPixels32() => (Color32[])Pixels.Clone();

        public void SetPixel(int x, int y, Color color) { if (w > 0 && h > 0) Pixels[Index(x, y)] = Fix(color); }
        public void SetPixels(Color[] colors) => SetPixels(0, 0, w, h, colors);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            var dst = Pixels;
            if (x < 0 || y < 0 || x + blockWidth > w || y + blockHeight > h || colors.Length < blockWidth * blockHeight)
                throw new ArgumentException("Texture rectangle is out of bounds or the array is too small");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) dst[(y + j) * w + x + i] = Fix(colors[j * blockWidth + i]);
        }
        public void SetPixels32(Color32[] colors)
        {
            var dst = Pixels;
            if (colors.Length < dst.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < dst.Length; i++) dst[i] = Fix(colors[i]);
        }

        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { if (makeNoLongerReadable) readable = false; }

        /// <summary>Reads the screen (or the active render target), which the stand-in never draws: blank pixels.</summary>
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            var dst = Pixels;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                    if (destX + i < w && destY + j < h) dst[(destY + j) * w + destX + i] = Fix(default);
        }

        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            ImageResult img;
            try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img == null) return false;
            bool alpha = img.SourceComp == StbImageSharp.ColorComponents.RedGreenBlueAlpha || img.SourceComp == StbImageSharp.ColorComponents.GreyAlpha;
            format = alpha ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            Alloc(img.Width, img.Height);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int s = ((h - 1 - y) * w + x) * 4;
                    px[y * w + x] = new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]);
                }
            readable = !markNonReadable;
            return true;
        }

        byte[] Encode(bool png, int quality)
        {
            var src = Pixels;
            bool alpha = png && format != TextureFormat.RGB24;
            int n = alpha ? 4 : 3;
            var raw = new byte[w * h * n];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    var c = src[(h - 1 - y) * w + x];
                    int d = (y * w + x) * n;
                    raw[d] = c.r; raw[d + 1] = c.g; raw[d + 2] = c.b;
                    if (alpha) raw[d + 3] = c.a;
                }
            var ms = new MemoryStream();
            var comp = alpha ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue;
            if (png) new ImageWriter().WritePng(raw, w, h, comp, ms);
            else new ImageWriter().WriteJpg(raw, w, h, comp, ms, quality);
            return ms.ToArray();
        }
        public byte[] EncodeToPNG() => Encode(true, 0);
        public byte[] EncodeToJPG() => Encode(false, 75);
        public byte[] EncodeToJPG(int quality) => Encode(false, Mathf.Clamp(quality, 1, 100));
    }

    public static class ImageConversion
    {
        public static byte[] EncodeToJPG(Texture2D tex, int quality) => tex.EncodeToJPG(quality);
    }

    /// <summary>A render target: the stand-in draws nothing into it.</summary>
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { w = width; h = height; }
        public static RenderTexture active { get; set; }
    }

    public class Sprite : Object
    {
        Texture2D tex;
        Rect area;
        public Texture2D texture => tex;
        public Rect rect => area;

        Sprite() { }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { tex = texture, area = rect };
        internal static Sprite Blank() { var t = Texture2D.Blank(); return Create(t, new Rect(0, 0, t.width, t.height), Vector2.zero); }
    }
}
