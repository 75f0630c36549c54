// PLAIN STAND-INS (by the project's rule; nothing here is a real service):
// - face matching: the stored and the posted image are both scaled down to 16x16 grey and compared
//   pixel by pixel; they match when the mean absolute difference is at most FaceThreshold;
// - speech recogniser: POST /recognize answers that it heard nothing (empty result, no error code);
// - SMS gateway: there is none; each code is written to stdout and to <data dir>/outbox.txt;
// - captcha: the digits are drawn with a built-in 5x7 font into a PNG;
// - payment: the pay link answers the order's pay data, and no order is ever marked paid.
using StbImageSharp;
using StbImageWriteSharp;

static class StandIns
{
    public const double FaceThreshold = 12;

    public static double[] Grey16(byte[] img)
    {
        var r = ImageResult.FromMemory(img, StbImageSharp.ColorComponents.Grey);
        var g = new double[256];
        for (int y = 0; y < 16; y++)
            for (int x = 0; x < 16; x++)
            {
                int x0 = x * r.Width / 16, x1 = Math.Max(x0 + 1, (x + 1) * r.Width / 16);
                int y0 = y * r.Height / 16, y1 = Math.Max(y0 + 1, (y + 1) * r.Height / 16);
                double s = 0; int n = 0;
                for (int yy = y0; yy < y1 && yy < r.Height; yy++)
                    for (int xx = x0; xx < x1 && xx < r.Width; xx++) { s += r.Data[yy * r.Width + xx]; n++; }
                g[y * 16 + x] = n == 0 ? 0 : s / n;
            }
        return g;
    }

    public static bool FaceMatch(byte[] stored, byte[] posted)
    {
        var a = Grey16(stored); var b = Grey16(posted);
        return a.Zip(b, (p, q) => Math.Abs(p - q)).Average() <= FaceThreshold;
    }

    public static bool IsImage(byte[] b)
    {
        try { return b.Length > 0 && ImageInfo.FromStream(new MemoryStream(b)) != null; } catch { return false; }
    }

    // A PNG at most maxW wide (or the image as is when it cannot be decoded).
    public static byte[] Thumb(byte[] img, int maxW)
    {
        try
        {
            var r = ImageResult.FromMemory(img, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            int w = Math.Min(maxW, r.Width), h = Math.Max(1, r.Height * w / r.Width);
            var px = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    Array.Copy(r.Data, ((y * r.Height / h) * r.Width + x * r.Width / w) * 4, px, (y * w + x) * 4, 4);
            return Png(px, w, h);
        }
        catch { return img; }
    }

    public static byte[] Png(byte[] rgba, int w, int h)
    {
        using var ms = new MemoryStream();
        new ImageWriter().WritePng(rgba, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
        return ms.ToArray();
    }

    // 5x7 digit glyphs, one byte a row, low 5 bits used.
    static readonly byte[][] Font = {
        new byte[]{0x0E,0x11,0x13,0x15,0x19,0x11,0x0E}, new byte[]{0x04,0x0C,0x04,0x04,0x04,0x04,0x0E},
        new byte[]{0x0E,0x11,0x01,0x02,0x04,0x08,0x1F}, new byte[]{0x1F,0x02,0x04,0x02,0x01,0x11,0x0E},
        new byte[]{0x02,0x06,0x0A,0x12,0x1F,0x02,0x02}, new byte[]{0x1F,0x10,0x1E,0x01,0x01,0x11,0x0E},
        new byte[]{0x06,0x08,0x10,0x1E,0x11,0x11,0x0E}, new byte[]{0x1F,0x01,0x02,0x04,0x08,0x08,0x08},
        new byte[]{0x0E,0x11,0x11,0x0E,0x11,0x11,0x0E}, new byte[]{0x0E,0x11,0x11,0x0F,0x01,0x02,0x0C} };

    public static byte[] Captcha(string digits)
    {
        const int sc = 4, cw = 5 * sc + 6, w = 10, h = 7 * sc + 12;
        int W = digits.Length * cw + w;
        var px = new byte[W * h * 4];
        var rnd = Random.Shared;
        for (int i = 0; i < W * h; i++)
        {
            byte v = (byte)(225 + rnd.Next(30));
            px[i * 4] = v; px[i * 4 + 1] = v; px[i * 4 + 2] = (byte)(v - 10); px[i * 4 + 3] = 255;
        }
        for (int d = 0; d < digits.Length; d++)
        {
            var g = Font[digits[d] - '0']; int ox = 5 + d * cw, oy = 6 + rnd.Next(-2, 3);
            byte cr = (byte)rnd.Next(0, 90), cg = (byte)rnd.Next(0, 90), cb = (byte)rnd.Next(60, 140);
            for (int row = 0; row < 7; row++)
                for (int col = 0; col < 5; col++)
                    if ((g[row] >> (4 - col) & 1) == 1)
                        for (int yy = 0; yy < sc; yy++)
                            for (int xx = 0; xx < sc; xx++)
                            {
                                int p = ((oy + row * sc + yy) * W + ox + col * sc + xx) * 4;
                                px[p] = cr; px[p + 1] = cg; px[p + 2] = cb;
                            }
        }
        return Png(px, W, h);
    }

    static readonly object OutboxLock = new();
    public static void SendSms(string dataDir, string to, string code)
    {
        var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {to} {code}";
        lock (OutboxLock) File.AppendAllText(Path.Combine(dataDir, "outbox.txt"), line + "\n");
        Console.WriteLine("SMS " + line);
    }

    public static string HeardNothing() =>
        "{\"request_id\":\"" + Guid.NewGuid().ToString("N") + "\",\"result\":\"\",\"status\":\"0\",\"error_code\":\"\",\"error_message\":\"\"}";
}
