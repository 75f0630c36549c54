/*
 * Scans QR codes from the device camera and acts on the result. StartScanQR loads the product list
 * once and starts Launch, which waits for the first camera frame and then starts a background
 * thread running DecodeQR. Each frame, Update copies the camera pixels into Picturecolor for that
 * thread, shows the feed and animates the scan line. The thread writes ResultText, and once it is
 * non-empty Update starts ScanQRComplete. That coroutine stops scanning and then either opens the
 * text as a URL or loads the linked product, locally or by download, into the light panel.
 */
using UnityEngine;
using System.Collections;
using ZXing;
using System.Xml;
using System.Threading;
using UnityEngine.UI;
using DG.Tweening;
using MN;
using System;

public class ScanQRcode : MonoBehaviour
{
    [NonSerialized]
    public Quaternion baseRotation;
    private WebCamTexture CameraTexture;
    private BarcodeReader QR;
    private Thread qrThread;
    /// <summary>
    /// 摄像头展示图
    /// </summary>
    public RawImage DisplayPicture;
    /// <summary>
    /// 摄像头图像信息
    /// </summary>
    private Color32[] Picturecolor;
    private sbyte[] picData;
    [NonSerialized]
    public volatile bool ScanQRState;
    /// <summary>
    /// 扫描场景的QR
    /// </summary>
    public static ScanQRcode UserQR;
    /// <summary>
    /// 图片解析的字符串
    /// </summary>
    [NonSerialized]
    public string ResultText;
    /// <summary>
    /// W and H hold the camera size recorded in Launch, which is passed to the decoder with each
    /// pixel array.
    /// </summary>
    private int W, H, x, y, z;

    public RectTransform Line;
    /// <summary>
    /// 扫描线的速度
    /// </summary>
    public float LineSpeed;
    /// <summary>
    /// 扫描线移动的高度
    /// </summary>
    public float LineMoveHeight;

    private void Awake()
    {
        UserQR = this;
    }

    void Start()
    {
        baseRotation = DisplayPicture.GetComponent<RectTransform>().rotation;
        Line.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        StopScanQR();
        DisplayPicture.texture = null;
    }

    /// <summary>
    /// 点击扫描二维码按钮
    /// </summary>
    public void StartScanQR()
    {
        if (DisplayPicture != null)
        {
            // The product list is read once from the child nodes of the note element in
            // products_content.xml and reused by ScanQRComplete.
            if (GlobeClass.ProductNodes == null)
            {
                XmlDocument xml = new XmlDocument();
                xml.Load(GlobeClass.GetXml_Path() + "/products_content.xml");
                XmlNodeList XmlList = xml.SelectSingleNode("note").ChildNodes;
                GlobeClass.ProductNodes = XmlList;
            }
            StartCoroutine(this.Launch());
        }

    }

    /// <summary>
    /// 检测摄像头是否成功
    /// </summary>
    /// <returns></returns>
    private IEnumerator Launch()
    {
        // The texture is kept between scans until StopScanQR clears it; 600 by 600 is only the
        // requested size.
        if (CameraTexture == null)
        {
            CameraTexture = new WebCamTexture(600, 600);
            CameraTexture.anisoLevel = 16;
        }
        CameraTexture.Play();

        // A vertically mirrored feed is flipped back by negating the display's Y scale.
        float f = CameraTexture.videoVerticallyMirrored ? -1 : 1;
        DisplayPicture.GetComponent<RectTransform>().localScale = new Vector3(1, f, 1);

        while (true)
        {
            if (CameraTexture.didUpdateThisFrame)
            {
                // The size is read only after a frame has arrived, so W and H match the pixels
                // that Update will copy.
                if (!ScanQRState)
                {
                    W = CameraTexture.width;
                    H = CameraTexture.height;
                    //初始化代表扫描到解析中
                    ScanQRState = true;
                    Line.gameObject.SetActive(true);
                    qrThread = new System.Threading.Thread(DecodeQR);
                    qrThread.Start();
                    break;
                }
            }
            yield return 0;
        }
    }

    /// <summary>
    /// 线程解析摄像头的图片
    /// </summary>
    private void DecodeQR()
    {
        // Runs off the main thread until StopScanQR clears ScanQRState or a non-empty result is
        // found, each pass reading the pixel array that Update replaces every frame.
        while (ScanQRState)
        {
            if (Picturecolor != null)
            {
                try
                {
                    if (QR == null)
                        QR = new BarcodeReader { AutoRotate = false, TryHarder = false };
                    // When nothing is decoded, the Text access throws, and the empty catch lets
                    // the loop retry with the next frame's pixels.
                    ResultText = QR.Decode(Picturecolor, W, H).Text;
                    if (!string.IsNullOrEmpty(ResultText))
                        break;
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// 每一帧刷新图片
    /// </summary>
    private void Update()
    {
        if (ScanQRState)
        {
            Picturecolor = CameraTexture.GetPixels32();
            DisplayPicture.texture = CameraTexture;
            // Rotating by the camera's reported angle keeps the feed upright on rotated devices.
            DisplayPicture.GetComponent<RectTransform>().rotation = baseRotation * Quaternion.AngleAxis(CameraTexture.videoRotationAngle, Vector3.forward);
            //扫描线移动
            Line.anchoredPosition = new Vector2(0, Line.anchoredPosition.y - Time.deltaTime * LineSpeed);
            // The line moves down LineSpeed units per second and jumps back to 0 below
            // LineMoveHeight; with LineSpeed 300 at 60 frames per second it steps 5 units a frame.
            if (Line.anchoredPosition.y < LineMoveHeight)
            {
                Line.anchoredPosition = new Vector2(0, 0);
            }
            //如果扫描成功
            if (!string.IsNullOrEmpty(ResultText))
            {
                // This starts only once per result, because the coroutine runs StopScanQR
                // synchronously before its first yield, which clears ResultText and the state
                // flag.
                StartCoroutine(this.ScanQRComplete(ResultText));
            }
        }
        else
        {
            Line.anchoredPosition = new Vector2(0, 0);
        }
    }

    /// <summary>
    /// 停止扫描
    /// </summary>
    public void StopScanQR()
    {
        if (ScanQRState)
        {
            // Clearing the flag ends the decode loop, and nulling the texture makes the next
            // Launch create a fresh one.
            ScanQRState = false;
            ResultText = string.Empty;
            CameraTexture.Stop();
            CameraTexture = null;
            DisplayPicture.texture = null;
            Line.gameObject.SetActive(false);
            Picturecolor = null;
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// 判断二维码内容是否为产品链接
    /// </summary>
    private static bool IsProductLink(string text)
    {
        Uri uri;
        // Only absolute http links to one fixed host, compared case-insensitively, count as
        // product links; https links and other hosts go to OpenURL.
        return Uri.TryCreate(text, UriKind.Absolute, out uri)
            && uri.Scheme == Uri.UriSchemeHttp
            && string.Equals(uri.Host, "app.norledex.com", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// 扫描二维码完成，加载产品
    /// </summary>
    private IEnumerator ScanQRComplete(string text)
    {
        StopScanQR();
        yield return 0;
        //如果是产品二维码链接
        if (IsProductLink(text))
        {
            string product_id = GlobeClass.GetUrlParameter(text, "id");
            if (product_id != string.Empty)
            {
                string filePath = string.Empty;

                // A local entry is matched by its cid attribute against the id parameter, both
                // trimmed, and its file attribute gives a path under the product folder.
                foreach (XmlNode node in GlobeClass.ProductNodes)
                {
                    if (node.Attributes["cid"].Value.Trim() == product_id.Trim())
                    {
                        filePath = "file://" + GlobeClass.GetProduct_Path() + "/" + node.Attributes["file"].Value;
                        break;
                    }
                }
                if (filePath == string.Empty)
                {
                    UguiWaitingBox.Show("下载中...");
                    // Without a local match, the scanned URL is requested with an extra query
                    // parameter, and its response text is used as the file path to load.
                    using (WWW LoadTexture = new WWW(text + "&type=norledex"))
                    {
                        yield return LoadTexture;
                        if (string.IsNullOrEmpty(LoadTexture.error))
                        {
                            filePath = LoadTexture.text;
                        }
                        else
                        {
                            UguiWaitingBox.Close();
                            UguiMessageBox.Show("提示", "下载文件失败，文件可能不存在");
                        }
                    }
                }
                else
                {
                    UguiWaitingBox.Show("加载中...");
                }
                if (filePath != string.Empty)
                {
                    using (WWW LoadTexture = new WWW(filePath))
                    {
                        yield return LoadTexture;
                        UguiWaitingBox.Close();
                        if (string.IsNullOrEmpty(LoadTexture.error))
                        {
                            GameObject go = Instantiate(Resources.Load("LightMode")) as GameObject;
                            // The shared counter suffix keeps names unique when the same product
                            // is placed twice.
                            go.name = product_id + "*" + ProductDrag.gi;
                            ProductDrag.gi++;
                            go.transform.SetParent(ProductController.Init.LightPanel, false);
                            go.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                            go.transform.localScale = new Vector3(1, 1, 1);
                            // The loaded bytes are converted to a MySaveFile: its Image bytes
                            // become the sprite texture, and its Xml is passed to
                            // GlobeClass.CreatLights.
                            MySaveFile msf = PressData.ByteToStruct(LoadTexture.bytes);
                            Texture2D temp = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                            temp.LoadImage(msf.Image);
                            temp.Apply();
                            GlobeClass.CreatLights(go, msf.Xml, true);
                            go.GetComponent<Image>().sprite = Sprite.Create(temp, new Rect(Vector2.zero, new Vector2(temp.width, temp.height)), new Vector2(0.5f, 0.5f));
                            // Displayed at half the image's pixel size, so an 800 by 600 image
                            // gives a 400 by 300 rect.
                            go.GetComponent<RectTransform>().sizeDelta = new Vector2(temp.width / 2f, temp.height / 2f);
                            go.GetComponent<Image>().color = MainController.Init.AmbientColor;
                            MainController.Init.SetMode(go);
                            Resources.UnloadUnusedAssets();
                            if (filePath.Substring(0, 7) == "file://")
                            {
                                LishiController.Init.AddOldLight(product_id);
                            }
                            MainController.Init.QRClose();
                        }
                        else
                        {
                            UguiMessageBox.Show("提示", "产品加载失败");
                        }
                    }
                }
                else
                {
                    UguiWaitingBox.Close();
                    UguiMessageBox.Show("提示", "找不到对应产品 ");
                }

            }



        }
        else
        {
            // Any other text is handed to the system to open as a URL.
            Application.OpenURL(text);
        }



    }
}
