/*
 * Renders a printable label. A prefab camera draws a QR code and four text lines into a
 * RenderTexture, and after rendering its pixels are read into a new Texture2D that is passed to a
 * callback. CreatProduct, CreatVRShare and CreatSceneShare differ only in the label texts they
 * write. The static Init keeps one live instance: the first call instantiates the prefab, whose
 * Awake sets Init and whose Start runs the capture. Later calls reuse Init, destroy the previous
 * QR texture, rewrite the fields and restart the capture. A null callback leaves everything
 * untouched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CreatPrint : MonoBehaviour
{
    public RawImage ShowImage;
    public Text BrandText;
    public Text SizeText;
    public Text PriceText;
    public Text NumberText;
    public Image Ico;

    /// <summary>
    /// The camera's target, taken in Awake and read by IGetRTexture.
    /// </summary>
    RenderTexture RTexture;
    /// <summary>
    /// Replaced on every call, so a capture invokes whichever callback was set last.
    /// </summary>
    UnityAction<Texture2D> CallBack;


    /// <summary>
    /// Set by the first instance's Awake.
    /// </summary>
    public static CreatPrint Init;

    /// <summary>
    /// 创建产品
    /// </summary>
    /// <param name="_Text">二维码文本</param>
    /// <param name="_Number">产品编号</param>
    /// <param name="_Brand">品牌</param>
    /// <param name="_Size">规格</param>
    /// <param name="_Price">价格</param>
    /// <param name="_callback">回调生成纹理</param>
    public static void CreatProduct(string _Text,string _Number,string _Brand, string _Size, string _Price, UnityAction<Texture2D> _callback)
    {
        if (_callback != null)
        {
            if (Init == null)
            {
                // Awake runs inside Instantiate, so this instance is already Init when the fields
                // below are set; its Start runs the capture later.
                GameObject CreatPrintGo = Instantiate(Resources.Load("CreatPrint")) as GameObject;
                CreatPrintGo.GetComponent<CreatPrint>().ShowImage.texture = QRTool.CreatQRTextureForString(_Text, true, true);
                CreatPrintGo.GetComponent<CreatPrint>().NumberText.text = "NO:" + _Number;
                CreatPrintGo.GetComponent<CreatPrint>().BrandText.text = "品牌:" + _Brand;
                CreatPrintGo.GetComponent<CreatPrint>().SizeText.text = "规格:" + _Size;
                // An empty price leaves "价格:" on its own; "99" gives "价格:99(元)".
                CreatPrintGo.GetComponent<CreatPrint>().PriceText.text = "价格:" + (_Price != string.Empty ? _Price + "(元)" : string.Empty);
                CreatPrintGo.GetComponent<CreatPrint>().CallBack = _callback;
            }
            else
            {
                // Each call creates a fresh QR texture, so the old one is destroyed before it is
                // replaced.
                Destroy(Init.ShowImage.texture);
                Init.ShowImage.texture = QRTool.CreatQRTextureForString(_Text, true, true);
                Init.NumberText.text = "NO:" + _Number;
                Init.BrandText.text = "品牌:" + _Brand;
                Init.SizeText.text = "规格:" + _Size;
                Init.PriceText.text = "价格:" + (_Price != string.Empty ? _Price + "(元)" : string.Empty);
                Init.CallBack = _callback;
                // Start has already run for this instance, so the capture is restarted here.
                Init.StartCoroutine("IGetRTexture");
            }
        }
    }
    /// <summary>
    /// 创建VR分享打印界面
    /// </summary>
    /// <param name="_Text"></param>
    /// <param name="_Id"></param>
    /// <param name="_SceneNumber"></param>
    /// <param name="_Brand"></param>
    /// <param name="_Style"></param>
    /// <param name="_Function"></param>
    /// <param name="_callback"></param>
    public static void CreatVRShare(string _Text, string _Id, string _SceneNumber, string _Brand, string _Style, string _Function, UnityAction<Texture2D> _callback)
    {
        if (_callback != null)
        {
            if (Init == null)
            {
                GameObject CreatPrintGo = Instantiate(Resources.Load("CreatPrint")) as GameObject;
                CreatPrintGo.GetComponent<CreatPrint>().ShowImage.texture = QRTool.CreatQRTextureForString(_Text, true, true);
                CreatPrintGo.GetComponent<CreatPrint>().NumberText.text = "VR分享:" + _Id;
                CreatPrintGo.GetComponent<CreatPrint>().BrandText.text = "场景编号:" + _SceneNumber;
                CreatPrintGo.GetComponent<CreatPrint>().SizeText.text = "品牌:" + _Brand;
                // An empty style omits the "风格" suffix; the function text is appended either way.
                CreatPrintGo.GetComponent<CreatPrint>().PriceText.text = "空间:" + (_Style != string.Empty ? _Style+"风格" : string.Empty)+ _Function;
                CreatPrintGo.GetComponent<CreatPrint>().CallBack = _callback;
            }
            else
            {
                Destroy(Init.ShowImage.texture);
                Init.ShowImage.texture = QRTool.CreatQRTextureForString(_Text, true, true);
                Init.NumberText.text = "VR分享:" + _Id;
                Init.BrandText.text = "场景编号:" + _SceneNumber;
                Init.SizeText.text = "品牌:" + _Brand;
                Init.PriceText.text = "空间:" + (_Style != string.Empty ? _Style + "风格" : string.Empty) + _Function;
                Init.CallBack = _callback;
                Init.StartCoroutine("IGetRTexture");
            }
        }
    }
    /// <summary>
    /// 创建场景分享打印窗口
    /// </summary>
    /// <param name="_Text"></param>
    /// <param name="_SceneNumber"></param>
    /// <param name="_Style"></param>
    /// <param name="_Function"></param>
    /// <param name="_callback"></param>
    public static void CreatSceneShare(string _Text, string _SceneNumber, string _Style, string _Function, UnityAction<Texture2D> _callback)
    {
        if (_callback != null)
        {
            if (Init == null)
            {
                GameObject CreatPrintGo = Instantiate(Resources.Load("CreatPrint")) as GameObject;
                CreatPrintGo.GetComponent<CreatPrint>().ShowImage.texture = QRTool.CreatQRTextureForString(_Text, true, true);
                CreatPrintGo.GetComponent<CreatPrint>().NumberText.text = "场景分享";
                CreatPrintGo.GetComponent<CreatPrint>().BrandText.text = "编号:" + _SceneNumber;
                CreatPrintGo.GetComponent<CreatPrint>().SizeText.text = "风格:" + _Style;
                CreatPrintGo.GetComponent<CreatPrint>().PriceText.text = "空间:" + _Function;
                CreatPrintGo.GetComponent<CreatPrint>().CallBack = _callback;
            }
            else
            {
                Destroy(Init.ShowImage.texture);
                Init.ShowImage.texture = QRTool.CreatQRTextureForString(_Text, true, true);
                Init.NumberText.text = "场景分享";
                Init.BrandText.text = "编号:" + _SceneNumber;
                Init.SizeText.text = "风格:" + _Style;
                Init.PriceText.text = "空间:" + _Function;
                Init.CallBack = _callback;
                Init.StartCoroutine("IGetRTexture");
            }
        }
    }


    private void Awake()
    {
        // Only the first instance registers itself, reads the camera target and sets up the logo.
        if (Init == null)
        {
            Init = this;
            RTexture = GetComponent<Camera>().targetTexture;
            string LogoPath = GlobalClass.GetBrand_FilePath() + "/Logo.png";
            if (System.IO.File.Exists(LogoPath))
            {
                // The brand's Logo.png is loaded through ImageTool with size 100 by 100, and its
                // parent is shown; when the file is absent the parent is hidden instead.
                Ico.sprite = ImageTool.LoadSpritSelfZoomByPath(LogoPath, 100, 100, true, true, false);
                Ico.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                Ico.transform.parent.gameObject.SetActive(false);
            }
        }
    }
        
    // Use this for initialization
    void Start()
    {
        StartCoroutine("IGetRTexture");
    }

    IEnumerator IGetRTexture()
    {
        //等待画面渲染结束
        yield return new WaitForEndOfFrame();
        // Waiting for the end of two frames lets the camera render the updated QR code and texts
        // before the pixels are read.
        yield return new WaitForEndOfFrame();

        // ReadPixels reads from the active render target, so RTexture is made active here and
        // reset to null afterwards.
        RenderTexture.active = RTexture;

        Texture2D tex = null;
        int h = RTexture.height;
        int w = RTexture.width;
        // RGB24 without mipmaps, sized to match the RenderTexture.
        tex = new Texture2D(w, h, TextureFormat.RGB24, false);// 先创建一个新的Texture2D对象  
        tex.ReadPixels(new Rect(0, 0, w, h), 0, 0); // 读取RenderTexture当前激活的渲染纹理中的像素，并写入Texture2D的像素  
        RenderTexture.active = null;
        tex.filterMode = FilterMode.Bilinear; //设置图片的过滤模式为双线性
        tex.Apply(); //设置好Texture2d后要一定记得使用Apply函数应用改变。
        // Each run hands over a new texture and keeps no reference to it, so the callback owns it.
        CallBack.Invoke(tex);
    }    
}
