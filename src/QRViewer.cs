/*
 * Shows a camera viewer that reads a QR code and hands its text to a caller. The panel slides in,
 * then the webcam starts. Once the first camera frame arrives, a worker thread is started to
 * decode. Update copies the pixels of each frame into a shared array, and the worker keeps
 * decoding that array. When text appears, the main thread waits one second, passes the text to the
 * callback, stops the camera and slides the panel out before destroying it.
 */
using DG.Tweening;
using System.Collections;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class QRViewer : MonoBehaviour
{
    public RectTransform Windows;//视区
    private WebCamTexture CameraTexture;//摄像机帖图
    private Thread qrThread;

    public RawImage DisplayPicture;//显示扫描到的画面
    Color32[] Picturecolor;//扫描到的图像
    sbyte[] picData;//图片数据

    [System.NonSerialized] public string CameraResultText = string.Empty;//摄像头二维码数据
    [System.NonSerialized] public string InputResultText = string.Empty;//输入二维码数据

    private int frameWidth;
    private int frameHeight;
    [System.NonSerialized] public Quaternion baseRotation;

    private ZXing.BarcodeReader QR = null;// 二维码扫描API

    [System.NonSerialized] public volatile bool ScanQRState = false;//扫描状态
    [System.NonSerialized] public bool StartInput = false;//输入开关
    private bool stopRequested = false;
    private bool IsWrite;
    private float FrameTime;
    private string inputTemp = string.Empty;

    private UnityAction<string> CallBack;
    /// <summary>
    /// Loads the "QRViewerCanvas" prefab from Resources and expects a QRViewer on its root. The
    /// callback is set right after Instantiate, so it is in place before Start runs.
    /// </summary>
    public static void Show(UnityAction<string> _callback)
    {
        GameObject go = Instantiate(Resources.Load("QRViewerCanvas")) as GameObject;
        go.name = "QRViewerCanvas";
        go.GetComponent<QRViewer>().CallBack = _callback;
    }

    void Start()
    {
        baseRotation = DisplayPicture.GetComponent<RectTransform>().rotation;
        StartCoroutine(IStart());
    }
    IEnumerator IStart()
    {
        yield return null;
        // Scanning starts only after the 0.3 second slide to y = 0 has finished.
        Windows.DOAnchorPosY(0, 0.3f).OnComplete(() =>
        {
            StartScanQR();
        });
    }
    public void StartScanQR()//正式开始扫描二维码
    {
        if (DisplayPicture != null)//显示的帖图在的情况下
        {
            StartCoroutine(Launch());//开始扫描

        }
    }
    /// <summary>
    /// Checks once per frame until the camera delivers a frame. Then it records the frame size,
    /// starts one decode thread and exits. Setting stopRequested ends the check early.
    /// </summary>
    IEnumerator Launch()
    {
        stopRequested = false;
        WebCamDevice[] devices = WebCamTexture.devices;
        if (devices.Length > 0)//检测到摄像机存在的情况下
        {

            if (CameraTexture == null)
            {
                CameraTexture = new WebCamTexture(600, 600);//设置扫描画布的大小；
                CameraTexture.requestedFPS = 30;//设置扫描速度
            }
            CameraTexture.Play();//开始扫描

            // Flips the image vertically when the camera reports vertically mirrored video.
            float scaleY = CameraTexture.videoVerticallyMirrored ? -1f : 1f;
            DisplayPicture.GetComponent<RectTransform>().localScale = new Vector3(1f, scaleY, 1f);
            while (!stopRequested)
            {
                // Requiring ScanQRState to be false means a second thread is never started while
                // one is already decoding.
                if (CameraTexture.didUpdateThisFrame && !ScanQRState)
                {
                    frameWidth = CameraTexture.width;
                    frameHeight = CameraTexture.height;
                    ScanQRState = true;//开始扫描二维码
                    if (DisplayPicture.texture == null)
                        DisplayPicture.texture = CameraTexture;
                    qrThread = new Thread(DecodeQR);
                    qrThread.Start();
                    break;
                }
                yield return null;
            }
        }
    }
    /// <summary>
    /// Runs on the worker thread and keeps decoding the latest snapshot until text is found or
    /// ScanQRState is cleared. When a frame holds no readable code, reading .Text throws, and the
    /// empty catch swallows it so the loop goes on.
    /// </summary>
    void DecodeQR()
    {
            while (ScanQRState)
        {
            if (Picturecolor != null)
            {
                try
                {
                    if (QR == null)
                    {
                        QR = new ZXing.BarcodeReader();
                        QR.AutoRotate = false;
                        QR.Options.TryHarder = false;
                    }
                    //识别扫描到的数据
                    CameraResultText = QR.Decode(Picturecolor, frameWidth, frameHeight).Text;
                    if (!string.IsNullOrEmpty(CameraResultText))
                        break;
                }
                catch { }
            }
        }
    }

    void Update()
    {
        if (ScanQRState)//当在扫描的情况下
        {
            // The pixels are read here on the main thread, because WebCamTexture is a Unity
            // object.
            Picturecolor = CameraTexture.GetPixels32();
            DisplayPicture.GetComponent<RectTransform>().rotation = baseRotation * Quaternion.AngleAxis(CameraTexture.videoRotationAngle, Vector3.forward);
            if (!string.IsNullOrEmpty(CameraResultText))
            {
                Invoke("QROK", 1);
                // Clearing the flag stops the worker loop and the pixel copies, so QROK is
                // scheduled only once.
                ScanQRState = false;
            }
        }
    }

    void QROK()
    {
        CallBack?.Invoke(CameraResultText);
        Close();
    }

    /// <summary>
    /// Runs from both Close and OnDestroy. The texture is set to null, so the next call to Launch
    /// creates a new one.
    /// </summary>
    void StopScanQR()//退出二维码扫描
    {
        stopRequested = true;
        StartInput = false;
        ScanQRState = false;
        CameraResultText = string.Empty;
        InputResultText = string.Empty;
        if (CameraTexture != null)
        {
            CameraTexture.Stop();
            CameraTexture = null;
        }
        DisplayPicture.texture = null;
        Picturecolor = null;
        Resources.UnloadUnusedAssets();
    }

    public void Close()
    {
        StopScanQR();
        StartCoroutine(IClose());
    }
    IEnumerator IClose()
    {
        yield return null;
        // Slides the panel to y = 700, then destroys it, which calls OnDestroy.
        Windows.DOAnchorPosY(700, 0.3f).OnComplete(() => { Destroy(gameObject); });
    }

    void OnDestroy()
    {
        StopScanQR();
    }
}
