/*
 * Turns a string into a QR code image. Every overload runs the same ZXing pass: it writes a
 * 256×256 Color32 array into a new ARGB32 texture. The overloads differ in margin,
 * error-correction level and point filtering, and in whether they resample through
 * ApplyTextureByScale or crop through CutBG. Some return a Texture2D and some return a Sprite
 * pivoted at its lower-left corner. No state is kept between calls, and every call creates new
 * textures.
 */
using UnityEngine;
using ZXing;
using ZXing.QrCode;
public class QRTool : MonoBehaviour
{
    /// <summary>
    /// Encodes at 256×256, then resamples to _Width×_Height and wraps the whole resized texture in
    /// a sprite. IsError selects level Q instead of L, which tolerates more damage but holds less
    /// data.
    /// </summary>
    public static Sprite CreatQRSpritForString(string Text, int _Width, int _Height, int _Margin, bool IsError = false)
    {
        // The texture size must match options.Width and options.Height below, because SetPixels32
        // has to receive exactly 256 × 256 = 65536 entries to fill it.
        Texture2D temp = new Texture2D(256, 256, TextureFormat.ARGB32, false);
        var writer = new BarcodeWriter();
        writer.Format = BarcodeFormat.QR_CODE;
        var options = new QrCodeEncodingOptions();
        options.CharacterSet = "UTF-8";//设置字符集编码
        //编码设置有变化,添加这三行规范
        options.Height = 256;
        options.Width = 256;
        options.Margin = _Margin;//设置二维码周边空白宽度
        options.ErrorCorrection = IsError ? ZXing.QrCode.Internal.ErrorCorrectionLevel.Q : ZXing.QrCode.Internal.ErrorCorrectionLevel.L;//设置二维码的容错率
        writer.Options = options;
        Color32[] pixelData = writer.Write(Text);
        temp.SetPixels32(pixelData);
        temp.Apply();
        // The resized copy replaces temp. Filtering is never set on this 256×256 source because it
        // is only read by bilinear sampling; ApplyTextureByScale sets point filtering on its own
        // new texture.
        temp = ApplyTextureByScale(temp, _Width, _Height);
        return Sprite.Create(temp, new Rect(0, 0, temp.width, temp.height), Vector2.zero);
    }
    public static Sprite CreatQRSpritForString(string Text, bool IsError = false)
    {
        Texture2D temp = new Texture2D(256, 256, TextureFormat.ARGB32, false);
        var writer = new BarcodeWriter();
        writer.Format = BarcodeFormat.QR_CODE;
        var options = new QrCodeEncodingOptions();
        options.CharacterSet = "UTF-8";//设置字符集编码
        //编码设置有变化,添加这三行规范
        options.Height = 256;
        options.Width = 256;
        options.Margin = 0;//设置二维码周边空白宽度
        options.ErrorCorrection = IsError ? ZXing.QrCode.Internal.ErrorCorrectionLevel.Q : ZXing.QrCode.Internal.ErrorCorrectionLevel.L;//设置二维码的容错率
        writer.Options = options;
        Color32[] pixelData = writer.Write(Text);
        temp.SetPixels32(pixelData);
        // Point filtering keeps module edges hard when the sprite is drawn at a size other than
        // 256 pixels.
        temp.filterMode = FilterMode.Point;
        temp.Apply();
        return Sprite.Create(temp, new Rect(0, 0, temp.width, temp.height), Vector2.zero);
    }

    public static Texture2D CreatQRTextureForString(string Text, bool IsError = false)
    {
        Texture2D temp = new Texture2D(256, 256, TextureFormat.ARGB32, false);
        var writer = new BarcodeWriter();
        writer.Format = BarcodeFormat.QR_CODE;
        var options = new QrCodeEncodingOptions();
        options.CharacterSet = "UTF-8";//设置字符集编码
        //编码设置有变化,添加这三行规范
        options.Height = 256;
        options.Width = 256;
        options.Margin = 0;//设置二维码周边空白宽度
        options.ErrorCorrection = IsError ? ZXing.QrCode.Internal.ErrorCorrectionLevel.Q : ZXing.QrCode.Internal.ErrorCorrectionLevel.L;//设置二维码的容错率
        writer.Options = options;
        Color32[] pixelData = writer.Write(Text);
        temp.SetPixels32(pixelData);
        temp.filterMode = FilterMode.Point;
        temp.Apply();
        return temp;
    }

    /// <summary>
    /// Margin is left unset here, so the library's default quiet zone is kept before resampling to
    /// _Width×_Height.
    /// </summary>
    public static Texture2D CreatQRTextureForString(string Text, int _Width, int _Height, bool IsError = false)
    {
        Texture2D temp = new Texture2D(256, 256, TextureFormat.ARGB32, false);
        var writer = new BarcodeWriter();
        writer.Format = BarcodeFormat.QR_CODE;
        var options = new QrCodeEncodingOptions();
        options.CharacterSet = "UTF-8";//设置字符集编码
        //编码设置有变化,添加这三行规范
        options.Height = 256;
        options.Width = 256;
        options.ErrorCorrection = IsError ? ZXing.QrCode.Internal.ErrorCorrectionLevel.Q : ZXing.QrCode.Internal.ErrorCorrectionLevel.L;//设置二维码的容错率
        writer.Options = options;
        Color32[] pixelData = writer.Write(Text);
        temp.SetPixels32(pixelData);
        temp.Apply();
        temp = ApplyTextureByScale(temp, _Width, _Height);
        return temp;
    }

    /// <summary>
    /// Encodes with the given margin without setting ErrorCorrection, and returns a sprite over the
    /// 256×256 texture.
    /// </summary>
    public static Sprite CreatQRSpritForString(string Text, int _Width, int _Height, int _Margin)
    {
        Texture2D temp = new Texture2D(256, 256, TextureFormat.ARGB32, false);
        var writer = new BarcodeWriter();
        writer.Format = BarcodeFormat.QR_CODE;
        var options = new QrCodeEncodingOptions();
        options.CharacterSet = "UTF-8";//设置字符集编码
        //编码设置有变化,添加这三行规范
        options.Height = 256;
        options.Width = 256;
        options.Margin = _Margin;//设置二维码周边空白宽度
        writer.Options = options;
        Color32[] pixelData = writer.Write(Text);
        temp.filterMode = FilterMode.Point;
        temp.SetPixels32(pixelData);
        temp.Apply();
        return Sprite.Create(temp, new Rect(0, 0, temp.width, temp.height), Vector2.zero);
    }

    /// <summary>
    /// The Point filter set on temp does not carry over, because ApplyTextureByScale builds a new
    /// texture and sets its own filter.
    /// </summary>
    public static Texture2D CreatQRTextureForString(string Text, int _Width, int _Height)
    {
        Texture2D temp = new Texture2D(256, 256, TextureFormat.ARGB32, false);
        var writer = new BarcodeWriter();
        writer.Format = BarcodeFormat.QR_CODE;
        var options = new QrCodeEncodingOptions();
        options.CharacterSet = "UTF-8";//设置字符集编码
        //编码设置有变化,添加这三行规范
        options.Height = 256;
        options.Width = 256;
        writer.Options = options;
        Color32[] pixelData = writer.Write(Text);
        temp.filterMode = FilterMode.Point;
        temp.SetPixels32(pixelData);
        temp.Apply();
        temp = ApplyTextureByScale(temp, _Width, _Height);
        return temp;
    }

    public static Texture2D CreatQRTextureForString(string Text, int _Margin)
    {
        Texture2D temp = new Texture2D(256, 256, TextureFormat.ARGB32, false);
        var writer = new BarcodeWriter();
        writer.Format = BarcodeFormat.QR_CODE;
        var options = new QrCodeEncodingOptions();
        options.CharacterSet = "UTF-8";//设置字符集编码
        //编码设置有变化,添加这三行规范
        options.Height = 256;
        options.Width = 256;
        options.Margin = _Margin;//设置二维码周边空白宽度
        writer.Options = options;
        Color32[] pixelData = writer.Write(Text);
        temp.filterMode = FilterMode.Point;
        temp.SetPixels32(pixelData);
        temp.Apply();
        return temp;
    }
    //裁剪去除二维码的白色边框
    public static Texture2D CreatQRTextureForString(string Text, bool _CutBG, bool IsError)
    {
        // Margin 0 already drops the quiet zone. _CutBG additionally crops to the outermost dark
        // pixels through CutBG, which returns a smaller texture that can no longer be read on the
        // CPU.
        Texture2D temp = new Texture2D(256, 256, TextureFormat.ARGB32, false);
        var writer = new BarcodeWriter();
        writer.Format = BarcodeFormat.QR_CODE;
        var options = new QrCodeEncodingOptions();
        options.CharacterSet = "UTF-8";//设置字符集编码
        //编码设置有变化,添加这三行规范
        options.Height = 256;
        options.Width = 256;
        options.Margin = 0;//设置二维码周边空白宽度
        options.ErrorCorrection = IsError ? ZXing.QrCode.Internal.ErrorCorrectionLevel.Q : ZXing.QrCode.Internal.ErrorCorrectionLevel.L;//设置二维码的容错率
        writer.Options = options;
        Color32[] pixelData = writer.Write(Text);
        temp.SetPixels32(pixelData);
        temp.wrapMode = TextureWrapMode.Repeat;
        temp.filterMode = FilterMode.Point;
        temp.Apply();
        if (_CutBG)
        {
            return CutBG(temp);
        }
        else
        {
            return temp;
        }
    }
    /// <summary>
    /// Finds a crop box from dark pixels. The first scan walks columns left to right and each
    /// column bottom to top, so left is the first column with a dark pixel and top is that pixel's
    /// row (the lowest y in Unity's bottom-up coordinates). The second scan mirrors this from the
    /// right, top down. Example: hits at (10,12) and (245,243) give a 236×232 crop starting at
    /// (10,12).
    /// </summary>
    public static Texture2D CutBG(Texture2D texture)
    {
        Texture2D MyNewTexture;
        int width = texture.width;
        int height = texture.height;
        int left = -1;
        int right = -1;
        int top = -1;
        int bottom = -1;
        for (int i = 0; i < width; i++)
        {
            for (int k = 0; k < height; k++)
            {
                Color32 c = texture.GetPixel(i, k);
                // Luma with 0.299/0.587/0.114 weights on 0–255 channels. Any value of 128 or less
                // counts as dark, so black gives 0 and white gives about 255.
                int Gray = Mathf.FloorToInt(c.r * 0.299f + c.g * 0.587f + c.b * 0.114f);
                // The left == -1 test keeps the first hit. The break only leaves the inner loop,
                // so later columns are still scanned but can no longer change left or top.
                if (Gray <= 128 && left == -1)
                {
                    left = i;
                    top = k;
                    break;
                }
            }
        }

        for (int i = width - 1; i >= 0; i--)
        {
            for (int k = height - 1; k >= 0; k--)
            {
                Color32 c = texture.GetPixel(i, k);
                int Gray = Mathf.FloorToInt(c.r * 0.299f + c.g * 0.587f + c.b * 0.114f);
                if (Gray <= 128 && right == -1)
                {
                    right = i;
                    bottom = k;
                    break;
                }
            }
        }

        int w = right - left + 1;
        int h = bottom - top + 1;
        MyNewTexture = new Texture2D(w, h, TextureFormat.ARGB32, false);
        MyNewTexture.SetPixels(texture.GetPixels(left, top, w, h));
        MyNewTexture.filterMode = FilterMode.Point;
        // Apply(false, true) skips mipmaps and discards the CPU-side copy, so GetPixel or
        // GetPixels cannot be used on the returned texture.
        MyNewTexture.Apply(false, true);
        return MyNewTexture;
    }
    /// <summary>
    /// Resamples by bilinear lookup at normalized coordinates j/width and i/height, so the source
    /// must still be readable. Example: when scaling 256 to 512, output column 256 samples u = 0.5,
    /// near source column 128. Because j stays below width, u never reaches 1.
    /// </summary>
    private static Texture2D ApplyTextureByScale(Texture2D tex, int width, int height)
    {
        Texture2D newTexture = new Texture2D(width, height, tex.format, false);
        for (int i = 0; i < newTexture.height; i++)
        {
            for (int j = 0; j < newTexture.width; j++)
            {
                Color newColor = tex.GetPixelBilinear((float)j / (float)newTexture.width, (float)i / (float)newTexture.height);
                newTexture.SetPixel(j, i, newColor);
            }
        }
        newTexture.filterMode = FilterMode.Point;
        newTexture.Apply();
        return newTexture;
    }
}
