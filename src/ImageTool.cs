/*
 * Loads image files from disk into Unity textures and sprites, resamples textures to new sizes on
 * the CPU, and derives size factors from Screen.width against a 1024-pixel reference width. The
 * file loaders pick RGB24, or ARGB32 with alpha for .png files, decode the bytes with LoadImage,
 * and catch every exception, logging its message and returning null. Every sprite created here
 * covers the whole texture with its pivot at the bottom-left corner. All resizing goes through the
 * pixel-by-pixel ZoomTextureByTexture, which needs a readable source texture, so the loaders that
 * resize keep the decoded texture readable and apply markNonReadable only to the resized copy.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ImageTool
{

    /// <summary>
    /// 根据指定路径创建精灵
    /// </summary>
    /// <param name="filePath">文件全路径</param>
    /// <param name="markNonReadable">是否支持读写</param>
    /// <returns></returns> 
    public static Sprite LoadSpritByPath(string filePath, bool markNonReadable = true)
    {
        // Any failure, such as a missing file or bad path, is logged by message only and becomes a
        // null sprite, so callers must check for null.
        try
        {
            //设置纹理格式
            TextureFormat format = TextureFormat.RGB24;
            FileInfo fileInfo = new FileInfo(filePath);
            // The extension check ignores case: photo.PNG gets ARGB32 with alpha, while .jpg or
            // any other extension falls back to RGB24 without alpha.
            if (fileInfo.Extension.ToLower() == ".png")
            {
                //设置纹理格式支持Alpha
                format = TextureFormat.ARGB32;
            }

            // The 1x1 size is only a placeholder; LoadImage resizes the texture to the decoded
            // image's dimensions.
            Texture2D tempTex = new Texture2D(1, 1, format, false);
            // With markNonReadable true, the default, the CPU copy of the pixels is dropped after
            // upload, so this texture cannot be passed to the CPU-sampling resize helpers below.
            tempTex.LoadImage(File.ReadAllBytes(filePath), markNonReadable);
            tempTex.filterMode = FilterMode.Trilinear;
            tempTex.wrapMode = TextureWrapMode.Clamp;
            // Clamp keeps edge pixels from wrapping across the sprite border.
            return Sprite.Create(tempTex, new Rect(0, 0, tempTex.width, tempTex.height), new Vector2(0, 0));
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
            return null;
        }
    }

    /// <summary>
    /// 根据指定路径生成 Texture2D
    /// </summary>
    /// <param name="filePath">文件全路径</param>
    /// <param name="textureFormat">格式</param>
    /// <param name="mips">多级纹理贴图 是否开启</param>
    /// <param name="mipMapBias">多级纹理贴图 偏移值</param>
    /// <param name="markNonReadable">可读</param>
    /// <returns></returns>
    public static Texture2D LoadTexture2DByPath(string filePath,
        TextureFormat textureFormat,
        bool mips, float mipMapBias, bool markNonReadable = true)
    {
        // Here the caller chooses the texture format, and mip levels are only allocated when mips
        // is true.
        try
        {
            Texture2D tempTex = new Texture2D(1, 1, textureFormat, mips);
            // LoadImage is called without markNonReadable, so the texture stays readable until the
            // Apply below, which updates mips when requested and only then drops the CPU copy if
            // markNonReadable is set.
            tempTex.LoadImage(File.ReadAllBytes(filePath));
            if (mips)
            {
                // The bias only has an effect when mip levels exist; negative values favour
                // sharper levels, positive ones blurrier.
                tempTex.mipMapBias = mipMapBias;
            }
            tempTex.filterMode = FilterMode.Trilinear;
            tempTex.Apply(mips, markNonReadable);
            return tempTex;
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
            return null;
        }
    }
    /// <summary>
    /// 根据指定路径生成 Texture2D
    /// </summary>
    /// <param name="filePath">文件路径</param>
    /// <param name="markNonReadable">可读</param>
    /// <returns></returns>
    public static Texture2D LoadTexture2DByPath(string filePath, bool markNonReadable = true)
    {
        try
        {
            //设置纹理格式
            TextureFormat format = TextureFormat.RGB24;
            FileInfo fileInfo = new FileInfo(filePath);
            if (fileInfo.Extension.ToLower() == ".png")
            {
                //设置纹理格式支持Alpha
                format = TextureFormat.ARGB32;
            }
            Texture2D tempTex = new Texture2D(1, 1, format, false);
            // Readability is left to the Apply call below, which uploads without mipmaps and then
            // applies markNonReadable.
            tempTex.LoadImage(File.ReadAllBytes(filePath));
            tempTex.filterMode = FilterMode.Trilinear;
            tempTex.Apply(false, markNonReadable);
            return tempTex;
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
            return null;
        }
    }

    /// <summary>
    /// 根据指定路径创建精灵
    /// </summary>
    /// <param name="filePath">文件全路径</param>
    /// <param name="markNonReadable">是否支持读写</param>
    /// <returns></returns>
    public static Sprite LoadSpritByPath(string filePath, int width, int height, bool markNonReadable = true)
    {
        try
        {
            //设置纹理格式
            TextureFormat format = TextureFormat.RGB24;
            FileInfo fileInfo = new FileInfo(filePath);
            if (fileInfo.Extension.ToLower() == ".png")
            {
                //设置纹理格式支持Alpha
                format = TextureFormat.ARGB32;
            }
            byte[] fileBytes = File.ReadAllBytes(filePath);

            Texture2D tempTex = new Texture2D(1, 1, format, false);
            // The decoded texture must stay readable because ZoomTextureByTexture samples it on
            // the CPU; markNonReadable is applied only to the resized copy.
            tempTex.LoadImage(fileBytes);
            tempTex.Apply();
            tempTex = ZoomTextureByTexture(tempTex, width, height, false, markNonReadable);
            // The sprite is always exactly width by height, whatever the file's aspect ratio.
            return Sprite.Create(tempTex, new Rect(0, 0, tempTex.width, tempTex.height), new Vector2(0, 0));
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
            return null;
        }
    }
    /// <summary>
    /// 请注意 图片大小请写 32 的倍数
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <param name="markNonReadable"></param>
    /// <param name="KeepProportion"></param>
    /// <param name="Enlarge"></param>
    /// <returns></returns>
    public static Sprite LoadSpritSelfZoomByPath(string filePath, int width, int height,
        bool markNonReadable = true,
        bool KeepProportion = true, bool Enlarge = false)
    {
        try
        {
            // Requested sizes refer to a 1024-pixel-wide layout and scale with the screen: at
            // Screen.width 1536 the factor is 1.5, so 200x100 becomes 300x150.
            float Factor = ScreenScale();
            width = Mathf.FloorToInt(width * Factor);
            height = Mathf.FloorToInt(height * Factor);

            //设置纹理格式
            TextureFormat format = TextureFormat.RGB24;
            FileInfo fileInfo = new FileInfo(filePath);
            if (fileInfo.Extension.ToLower() == ".png")
            {
                //设置纹理格式支持Alpha
                format = TextureFormat.ARGB32;
            }
            byte[] fileBytes = File.ReadAllBytes(filePath);

            Texture2D tempTex = new Texture2D(1, 1, format, false);
            tempTex.LoadImage(fileBytes);
            tempTex.Apply();
            if (KeepProportion)
            {

                // Factor is reused as the larger of the two shrink ratios so the image fits inside
                // the box: a 900x300 file in a 300x150 box gives ratios 2 and 3, factor 3, and a
                // 300x100 result.
                float h = (float)tempTex.height / (float)height;
                float w = (float)tempTex.width / (float)width;
                Factor = Mathf.Max(h, w);
                width = Mathf.FloorToInt(tempTex.width / Factor);
                height = Mathf.FloorToInt(tempTex.height / Factor);
            }
            // Shrinking happens only when both sides are smaller than the texture; if either side
            // would grow, the texture is resampled only when Enlarge is true, and an exact match
            // or a refused enlargement keeps the loaded size.
            if (width < tempTex.width && height < tempTex.height)
            {
                tempTex = ZoomTextureByTexture(tempTex, width, height, false, markNonReadable);
            }
            else if (width > tempTex.width || height > tempTex.height)
            {
                if (Enlarge)
                {
                    tempTex = ZoomTextureByTexture(tempTex, width, height, false, markNonReadable);
                }
            }

            return Sprite.Create(tempTex, new Rect(0, 0, tempTex.width, tempTex.height), new Vector2(0, 0));
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
            return null;
        }
    }

    /// <summary>
    /// Same screen scaling, fitting and shrink-or-enlarge rules as the file overload; when a resize
    /// happens the sprite wraps a new texture and Tex is left as it is, otherwise the sprite wraps
    /// Tex itself, which must be readable for any resize.
    /// </summary>
    public static Sprite LoadSpritSelfZoomByPath(Texture2D Tex, int width, int height,
        bool markNonReadable = true,
        bool KeepProportion = true, bool Enlarge = false)
    {
        try
        {
            float Factor = ScreenScale();
            width = Mathf.FloorToInt(width * Factor);
            height = Mathf.FloorToInt(height * Factor);
            if (KeepProportion)
            {

                float h = (float)Tex.height / (float)height;
                float w = (float)Tex.width / (float)width;
                Factor = Mathf.Max(h, w);
                width = Mathf.FloorToInt(Tex.width / Factor);
                height = Mathf.FloorToInt(Tex.height / Factor);
            }
            if (width < Tex.width && height < Tex.height)
            {
                Tex = ZoomTextureByTexture(Tex, width, height, false, markNonReadable);
            }
            else if (width > Tex.width || height > Tex.height)
            {
                if (Enlarge)
                {
                    Tex = ZoomTextureByTexture(Tex, width, height, false, markNonReadable);
                }
            }
            return Sprite.Create(Tex, new Rect(0, 0, Tex.width, Tex.height), new Vector2(0, 0));
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
            return null;
        }
    }
    public static Sprite CreatSprite(Texture2D tex)
    {
        // A null texture yields a null sprite instead of an exception.
        if (tex!=null)
        {
            return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0, 0));
        }
       return null;
    }

    public static Sprite CreatSprite(byte[] Bytes, TextureFormat TFormat )
    {
        Texture2D tex = new Texture2D(1, 1, TFormat, false);
        // The bytes are decoded with markNonReadable true, so this sprite's texture cannot later
        // go through the CPU-sampling resize helpers; exceptions are not caught here.
        tex.LoadImage(Bytes,true);

        return CreatSprite(tex);
    }

    /// <summary>
    /// 设置纹理参数
    /// </summary>
    /// <param name="tex">纹理</param>
    /// <returns></returns>
    public static Texture2D ApplyTextureByTexture(Texture2D tex)
    {
        // The same instance is changed and returned; anisotropic level 16 keeps textures sharper
        // when seen at steep angles.
        tex.filterMode = FilterMode.Trilinear;
        tex.anisoLevel = 16;
        return tex;
    }

    /// <summary>
    /// 设置纹理参数 多级纹理
    /// </summary>
    /// <param name="tex"></param>
    /// <returns></returns>
    public static Texture2D ApplyTextureOfMips(Texture2D tex)
    {
        int w = tex.width;
        int h = tex.height;
        // A new texture is needed because mipmap storage is fixed when a Texture2D is created; the
        // copy keeps the source's format and name.
        Texture2D newTex2d = new Texture2D(w, h, tex.format, true);
        newTex2d.name = tex.name;
        newTex2d.anisoLevel = 16;
        newTex2d.filterMode = FilterMode.Trilinear;
        newTex2d.mipMapBias = -1f;
        // GetPixels requires a readable source; Apply then uploads level 0 and builds the
        // remaining mip levels, which the -1 bias makes the sampler favour at sharper levels.
        Color[] colors = tex.GetPixels(0, 0, w, h);
        newTex2d.SetPixels(colors);
        newTex2d.Apply();
        return newTex2d;
    }

    /// <summary>
    /// 缩放图片
    /// </summary>
    /// <param name="tex">原图</param>
    /// <param name="width">缩放宽度</param>
    /// <param name="height">缩放高度</param>
    /// <returns></returns>
    public static Texture2D ZoomTextureByTexture(Texture2D tex, int width, int height, bool Mips = false, bool markNonReadable = true)
    {
        Texture2D texNew = new Texture2D(width, height, tex.format, Mips);

        for (int i = 0; i < texNew.height; i++)
            for (int j = 0; j < texNew.width; j++)
            {
                // Each destination pixel samples the source bilinearly at normalized j/width,
                // i/height; for a 100-pixel-wide result u steps 0, 0.01 … 0.99 from the left edge
                // without reaching 1.
                Color newColor = tex.GetPixelBilinear((float)j / (float)texNew.width, (float)i / (float)texNew.height);
                texNew.SetPixel(j, i, newColor);
            }
        // Pixels are set one at a time on the CPU, so the cost grows with width times height;
        // Apply uploads them, builds mips if Mips is true and drops the CPU copy when
        // markNonReadable is true.
        texNew.Apply(Mips, markNonReadable);

        return texNew;
    }
    /// <summary>
    /// 缩放图片 根据比例缩放 保证不失真
    /// </summary>
    /// <param name="tex"></param>
    /// <returns></returns>
    public static Texture2D ZoomTextureByTexture(Texture2D tex, int w, int h)
    {
        int width = tex.width;
        int height = tex.height;

        // Fits the texture inside w by h keeping its aspect ratio, in either direction: 800x400
        // into 200x200 gives factor 4 and 200x100, while 100x50 into 200x200 gives factor 0.5 and
        // 200x100.
        float Factor = Mathf.Max((float)width / (float)w, (float)height / (float)h);

        width = Mathf.FloorToInt(tex.width / Factor);
        height = Mathf.FloorToInt(tex.height / Factor);

        // The resized copy stays readable because markNonReadable is false here; the extra Apply
        // uploads it again without changing pixels.
        Texture2D texNew = ZoomTextureByTexture(tex, width, height, false, false);
        texNew.Apply();
        return texNew;
    }


    /// <summary>
    /// 缩放拼花 图片
    /// </summary>
    /// <param name="Tex"></param>
    /// <returns></returns>
    public static Texture2D ZoomPinHuaTexture(Texture2D Tex)
    {
        // At Screen.width 800 PinhuaScale returns 0.5, so a 512x512 texture becomes 256x256 with
        // mipmaps; above 1024 the factor is 1 and the texture is resampled at its own size.
        int width = Mathf.FloorToInt(Tex.width * PinhuaScale());
        int height = Mathf.FloorToInt(Tex.height * PinhuaScale());
        return ZoomTextureByTexture(Tex, width, height, true);
    }

    /// <summary>
    /// 屏幕比例
    /// </summary>
    /// <returns></returns>
    public static float ScreenScale()
    {
        // Screen.width 1920 gives 1.875 and 768 gives 0.75.
        return Screen.width / 1024f;
    }
    /// <summary>
    /// 分辨率 拼花 自适配比例
    /// </summary>
    /// <returns></returns>
    public static float PinhuaScale()
    {
        float Scale = Screen.width / 1024f;
        // Screens up to 1024 pixels wide get half size; wider screens keep full size.
        if (Scale <= 1)
        {
            return 1 / 2f;
        }
        else
        {
            return 1f;
        }

    }
    /// <summary>
    /// 分辨率 异性图片 自适配比例
    /// </summary>
    /// <returns></returns>
    public static float IrregularScale()
    {
        float Scale = Screen.width / 1024f;
        // Screens up to 1024 pixels wide get the larger factor 2, wider screens 1.5.
        if (Scale <= 1)
        {
            return 1 * 2f;
        }
        else
        {
            return 1 * 1.5f;
        }

    }


}
