/*
 * Runs a camera overlay in one of two modes: capturing a face photo and returning it as a texture,
 * or posting a captured frame for face login. Show and ShowLogin instantiate a prefab from
 * Resources, store the caller's callback and start the panel slide-in. When that tween ends,
 * Launch opens the camera and binds it to CameraPicture. In login mode Launch then starts
 * FaceLogin, because LoginCallBack is set; in capture mode the Cut, Reset and Ok buttons drive the
 * flow. Both modes finish in Close, which stops the camera and coroutines and destroys the overlay
 * after sliding it away.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class FaceController : MonoBehaviour
{
    /// <summary>
    /// 摄像头显示框(垂直)
    /// </summary>
    public RectTransform VerticalPanel;
    /// <summary>
    /// 摄像头显示框(水平)
    /// </summary>
    public RectTransform HorizontalPanel;
    /// <summary>
    /// 拉取摄像头组件
    /// </summary>
    WebCamTexture CameraTexture;
    /// <summary>
    /// 显示拉取摄像头图像框体
    /// </summary>
    public RawImage CameraPicture;
    /// <summary>
    /// 拍照按钮
    /// </summary>
    GameObject CutBtn;
    /// <summary>
    /// 确定按钮
    /// </summary>
    GameObject OKBtn;
    /// <summary>
    /// 重新拍照按钮
    /// </summary>
    GameObject ResetBtn;
    /// <summary>
    /// 主摄像头渲染毁掉之前渲染框角度
    /// </summary>
    Quaternion baseRotation;
    /// <summary>
    /// 主摄像头渲染成功后的图像
    /// </summary>
    public Texture2D CutTexture;
    /// <summary>
    /// 当前显示界面
    /// </summary>
    RectTransform ShowPanel;
    /// <summary>
    /// 回调函数
    /// </summary>
    public UnityEngine.Events.UnityAction<Texture2D> CallBack;
    /// <summary>
    /// 回调函数 (人脸登录)
    /// </summary>
    public UnityEngine.Events.UnityAction<WWW> LoginCallBack;
    public AudioSource AudioPlayer;
    /// <summary>
    /// 人脸登陆音效
    /// </summary>
    public AudioClip IdentifyAudio;
    /// <summary>
    /// 人脸登陆成功音效
    /// </summary>
    public AudioClip SuccessfulAudio;
    string PhoneNumber;
    /// <summary>
    /// Capture mode: Ok later calls this callback with the cropped photo. LoginCallBack is left
    /// unset, so Launch does not start FaceLogin.
    /// </summary>
    public static void Show(UnityEngine.Events.UnityAction<Texture2D> _callBack)
    {
        GameObject go = Instantiate(Resources.Load("GetFaceCanvas")) as GameObject;
        go.GetComponent<FaceController>().CallBack = _callBack;
        go.GetComponent<FaceController>().GetStart();
    }
    /// <summary>
    /// Login mode: setting LoginCallBack is what makes Launch start FaceLogin after the first
    /// camera frame. The phone number is sent as the tel field of the request.
    /// </summary>
    public static void ShowLogin(UnityEngine.Events.UnityAction<WWW> _loginCallBack, string phonenumber)
    {
        GameObject LoginCanvasInstantiate = Instantiate(Resources.Load("FaceLoginCanvas")) as GameObject;
        LoginCanvasInstantiate.GetComponent<FaceController>().LoginCallBack = _loginCallBack;
        LoginCanvasInstantiate.GetComponent<FaceController>().PhoneNumber = phonenumber;
        LoginCanvasInstantiate.GetComponent<FaceController>().LoginStart();
    }
    /// <summary>
    /// 设置开启或是关闭音乐
    /// </summary>
    /// <param name="Tog"></param>
    public void AudioSwitch(Toggle Tog)
    {
        if (Tog.isOn)
        {
            Tog.transform.Find("Background").gameObject.SetActive(true);
            Tog.transform.Find("Checkmark").gameObject.SetActive(false);
            AudioPlayer.enabled = true;
            AudioPlayer.UnPause();
        }
        else
        {
            Tog.transform.Find("Background").gameObject.SetActive(false);
            Tog.transform.Find("Checkmark").gameObject.SetActive(true);
            AudioPlayer.Pause();
            AudioPlayer.enabled = false;
        }
    }
    /// <summary>
    /// 人脸登录开始
    /// </summary>
    void LoginStart()
    {
        ShowPanel = VerticalPanel;
        ShowPanel.gameObject.SetActive(true);
        // CameraPicture and baseRotation are read only after the panel has slid to Y 0.
        // baseRotation must be taken before the camera plays, because Update multiplies the video
        // rotation onto it.
        ShowPanel.DOAnchorPosY(0, 0.5f).OnComplete(() =>
        {
            CameraPicture = ShowPanel.Find("Mask/CameraImage").GetComponent<RawImage>();
            baseRotation = CameraPicture.GetComponent<RectTransform>().rotation;
            StartCoroutine(Launch());
        });
    }
    /// <summary>
    /// 人脸登录网络访问 -测试用
    /// </summary>
    /// <returns></returns>
    IEnumerator FaceLogin()
    {
        //播放等待音效
        AudioPlayer.clip = IdentifyAudio;
        AudioPlayer.loop = true;
        AudioPlayer.Play();

        //2秒后开始网络访问
        yield return new WaitForSeconds(2f);
        // The form carries an action name, the device id, the phone number, a device type, and the
        // current frame under file. That frame is cropped and transposed by GetCameraPixels, then
        // JPEG-encoded at quality 100 and Base64-encoded.
        WWWForm Message = new WWWForm();
        Message.AddField("a", "AipFaceSeaImg");
        string Id = string.Empty;
        if (Id == string.Empty)
        {
            Id = GlobalClass.GetDeviceId();
        }
        Message.AddField("uuid", Id);
        Message.AddField("tel", PhoneNumber);
        string DeviceType = "ios";
        DeviceType = "android";
        Message.AddField("type", DeviceType);
        Message.AddField("file", System.Convert.ToBase64String(GetCameraPixels().EncodeToJPG(100)));
        WWW NetWorkObject = new WWW(GlobalClass.NetworkApi, Message);
        yield return NetWorkObject;
        if (NetWorkObject.error == null || NetWorkObject.error == "")
        {
            #region 人脸登录流程是否成功判断

            Debug.Log(NetWorkObject.text);
            // The reply is split on '*', and the first part is the status. For example, "2*text"
            // gives results[0] "2" and results[1] "text", which case 2 shows in a message box.
            string[] results = NetWorkObject.text.Split('*');
            switch (results[0])
            {
                case "1":                                             //人脸识别完成根据返回结果查询密码
                    AudioPlayer.clip = SuccessfulAudio;
                    AudioPlayer.loop = false;
                    AudioPlayer.Play();
                    // The success clip plays for 1.73 seconds; then the WWW is passed to the
                    // callback and the overlay closes.
                    yield return new WaitForSeconds(1.73f);
                    if (LoginCallBack != null)
                    {
                        LoginCallBack(NetWorkObject);
                    }
                    Close();
                    break;
                case "2":
                    UguiMessageBox.Show("提示", results[1]);
                    Close();
                    break;
                case "-1":
                    // Status -1 reruns FaceLogin from the start: the wait clip restarts, two
                    // seconds pass and a fresh frame is posted. This repeats as long as the server
                    // answers -1.
                    yield return StartCoroutine(FaceLogin());
                    break;
                default:
                    break;

            }
            #endregion
        }
        else
        {
            if (LoginCallBack != null)
            {
                LoginCallBack(NetWorkObject);
            }
            Close();
        }
    }
    /// <summary>
    /// 人脸录入开始
    /// </summary>
    void GetStart()
    {
        ShowPanel = VerticalPanel;
        ShowPanel.gameObject.SetActive(true);
        ShowPanel.DOAnchorPosY(0, 0.5f).OnComplete(() =>
        {
            // Capture mode starts with only Cut visible; Reset and Ok appear after a photo is
            // taken.
            CutBtn = ShowPanel.Find("Bottom/Cut").gameObject;
            ResetBtn = ShowPanel.Find("Bottom/Reset").gameObject;
            OKBtn = ShowPanel.Find("Bottom/Ok").gameObject;
            CameraPicture = ShowPanel.Find("Mask/CameraImage").GetComponent<RawImage>();
            ResetBtn.SetActive(false);
            OKBtn.SetActive(false);
            baseRotation = CameraPicture.GetComponent<RectTransform>().rotation;
            StartCoroutine(Launch());
        });
    }
    /// <summary>
    /// 拉伸摄像头
    /// </summary>
    /// <returns></returns>
    IEnumerator Launch()
    {
        // With more than one camera, the first front-facing one is chosen. With one camera, or
        // with none facing front, deviceName stays empty.
        WebCamDevice[] devices = WebCamTexture.devices;
        string deviceName = string.Empty;
        if (devices.Length > 1)
        {
            foreach (WebCamDevice Device in devices)
            {
                if (Device.isFrontFacing)
                {
                    deviceName = Device.name;
                    break;
                }
            }
        }
        // The texture is created once per overlay and asks for 640x480 at 23 fps. The device may
        // deliver another size, which is why GetCameraPixels reads the actual width and height.
        if (CameraTexture == null)
        {
            CameraTexture = new WebCamTexture(deviceName, 640, 480, 23);
        }
        CameraTexture.Play();
        float x = 1;
        // x always takes the opposite sign of y. An unmirrored feed gets scale (-1, 1), a
        // horizontal flip; a vertically mirrored feed gets (1, -1), which undoes that mirror.
        float y = CameraTexture.videoVerticallyMirrored ? -1f : 1f;
        x = -y;
        CameraPicture.GetComponent<RectTransform>().localScale = new Vector3(x, y, 1);
        // Polls each frame until the camera delivers its first image. Only then is the texture
        // bound and, in login mode, FaceLogin started, so the capture is not read from an empty
        // feed.
        while (true)
        {
            if (CameraTexture.didUpdateThisFrame)
            {
                if (CameraPicture.texture == null)
                {
                    CameraPicture.texture = CameraTexture;
                    if (LoginCallBack != null)
                    {
                        StartCoroutine(FaceLogin());
                    }
                }
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// The device-reported angle is applied on top of the stored base rotation each frame, so it
    /// replaces the previous frame's angle instead of accumulating.
    /// </summary>
    void Update()
    {
        if (CameraTexture != null && CameraTexture.isPlaying)
        {
            CameraPicture.GetComponent<RectTransform>().rotation = baseRotation * Quaternion.AngleAxis(CameraTexture.videoRotationAngle, Vector3.forward);
        }
    }
    /// <summary>
    /// 重拍
    /// </summary>
    public void Reset()
    {
        OKBtn.SetActive(false);
        ResetBtn.SetActive(false);
        CutBtn.SetActive(true);
        // Dropping the captured texture and resuming the paused feed returns to the live preview.
        // UnloadUnusedAssets then lets the discarded Texture2D be released.
        CutTexture = null;
        CameraTexture.Play();
        Resources.UnloadUnusedAssets();
    }
    /// <summary>
    /// 关闭
    /// </summary>
    public void Close()
    {
        // Stopping every coroutine on this object first means a pending FaceLogin wait cannot fire
        // after closing. The panel then slides to Y 768 over half a second and is destroyed when
        // the tween ends.
        CameraTexture.Stop();
        StopAllCoroutines();
        CutTexture = null;
        ShowPanel.DOAnchorPosY(768, 0.5f).OnComplete(() =>
        {
            Destroy(this.gameObject);
            Resources.UnloadUnusedAssets();
        });
    }
    /// <summary>
    /// 拍照
    /// </summary>
    public void Cut()
    {
        Debug.Log("CameraSize:" + CameraTexture.width + ":" + CameraTexture.height);
        // The frame is copied first; then the feed is paused, so the preview holds still while Ok
        // and Reset are offered.
        CutTexture = GetCameraPixels();
        CameraTexture.Pause();
        OKBtn.SetActive(true);
        ResetBtn.SetActive(true);
        CutBtn.SetActive(false);
    }
    /// <summary>
    /// 确认
    /// </summary>
    public void Ok()
    {
        // Close clears only this object's field, so the caller keeps the texture reference it was
        // given.
        if (CallBack != null)
        {
            CallBack(CutTexture);
        }
        Close();
    }
    /// <summary>
    /// 截图摄像机渲染
    /// </summary>
    /// <returns></returns>
    Texture2D GetCameraPixels()
    {
        //默认采集正方形区域
        //裁剪坐标
        int width = CameraTexture.width;
        int height = CameraTexture.height;

        // Keeps the largest centred square. For a 640x480 frame, startW = (640-480)/2 = 80 and
        // cutSize = 480, so columns 80 to 559 are kept. A portrait frame is trimmed through startH
        // instead.
        int cutSize = 0;
        int startW = 0;
        int startH = 0;
        if (width > height)
        {
            startW = (width - height) / 2;
            cutSize = height;
        }
        else
        {
            startH = (height - width) / 2;
            cutSize = width;
        }
        //创建图片
        Texture2D tex = new Texture2D(cutSize, cutSize, TextureFormat.RGB24, false);
        tex.SetPixels(CameraTexture.GetPixels(startW, startH, cutSize, cutSize));
        tex.filterMode = FilterMode.Trilinear;
        tex.Apply();
        //水平旋转
        int newWidth = tex.width;
        int newHeight = tex.height;
        // The crop is square, so newWidth equals newHeight; call it n.
        Texture2D rotatedTexture = new Texture2D(newHeight, newWidth, tex.format, false);
        for (int i = 0; i < newHeight; ++i)
        {
            for (int j = 0; j < newWidth; ++j)
            {
                // With k = n - j - 1 covering every column, destination pixel (i, k) takes source
                // pixel (k, i), which transposes the square across its diagonal. For n = 480, the
                // source pixel at x 479, y 0 lands at x 0, y 479.
                rotatedTexture.SetPixel(i, newWidth - j - 1, tex.GetPixel(newWidth - j - 1, i));
            }
        }
        rotatedTexture.Apply();
        return rotatedTexture;
    }
}
