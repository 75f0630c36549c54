// Stand-in for ZXing's Unity binding: BarcodeWriter/BarcodeReader on Color32 pixels (bottom row first, as Unity keeps them) over the ZXing.Net package.
using ZXing.Common;
using ZXing.Rendering;
using UnityEngine;

namespace ZXing
{
    public class BarcodeWriter : BarcodeWriter<Color32[]>
    {
        public BarcodeWriter() { Renderer = new Color32Renderer(); }

        sealed class Color32Renderer : IBarcodeRenderer<Color32[]>
        {
            public Color32[] Render(BitMatrix m, BarcodeFormat format, string content) => Render(m, format, content, null);
            public Color32[] Render(BitMatrix m, BarcodeFormat format, string content, EncodingOptions options)
            {
                var pixels = new Color32[m.Width * m.Height];
                for (var y = 0; y < m.Height; y++)
                    for (var x = 0; x < m.Width; x++)
                        pixels[(m.Height - 1 - y) * m.Width + x] = m[x, y] ? new Color32(0, 0, 0, 255) : new Color32(255, 255, 255, 255);
                return pixels;
            }
        }
    }

    public class BarcodeReader : BarcodeReaderGeneric
    {
        public Result Decode(Color32[] pixels, int width, int height)
        {
            var bytes = new byte[width * height * 4];
            for (var y = 0; y < height; y++)
                for (var x = 0; x < width; x++)
                {
                    var c = pixels[(height - 1 - y) * width + x];
                    var i = (y * width + x) * 4;
                    bytes[i] = c.r; bytes[i + 1] = c.g; bytes[i + 2] = c.b; bytes[i + 3] = c.a;
                }
            return Decode(new RGBLuminanceSource(bytes, width, height, RGBLuminanceSource.BitmapFormat.RGBA32));
        }
    }
}
