/*
 * Runs the main DIY screen. It sets up the UI on start, holds the background image, tracks the
 * selected product object and which side panel is open, and handles leaving the screen. Product
 * objects are wired through SetMode, so clicking, long-pressing or deleting one opens the
 * brightness panel, opens the colour panel or asks for deletion. QR codes that contain
 * GlobalClass.NetworkUrl load a product, either from the local product dictionary or from a path
 * the server returns, and place it on the light panel. Any other code is offered as a link. Share
 * hides the UI, captures the screen to a JPG and hands it to ShareController.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 主控制器
/// </summary>
public class MainController : MonoBehaviour {
    /// <summary>
    /// windowsUI面板
    /// </summary>
    public GameObject WindowsUI;

    /// <summary>
    /// 该对象当前显示
    /// </summary>
    public RectTransform ShowPanel;

    /// <summary>
    /// 主画布组件
    /// </summary>
    public Canvas MainCanvas;

    /// <summary>
    /// Side panels such as the product and history panels register themselves here while open.
    /// Show, SceneKu and the like slide the current panel out before opening another one.
    /// </summary>
    public RectTransform ListBackGroudPanel;

    public RectTransform ListPanel;

    /// <summary>
    /// 调节面板
    /// </summary>
    public GameObject AdjustPanel;

    /// <summary>
    /// 调节颜色面板
    /// </summary>
    public GameObject AdjustColorPanel;

    /// <summary>
    /// 当前选中的产品
    /// </summary>
    [NonSerialized]
    public ModeBase SelectMode;

    public Transform ModePanel;

    /// <summary>
    /// 背景图片
    /// </summary>
    public RawImage BackGroud;

    /// <summary>
    /// 按钮面板整体
    /// </summary>
    public RectTransform ButtonList;

    public GameObject LishiWindows;

    /// <summary>
    /// EventSystem对象
    /// </summary>
    public GameObject EventSystemObject;

    /// <summary>
    /// The shown code never reads or writes this flag.
    /// </summary>
    public static bool IsLoadModeAdditive;

    /// <summary>
    /// 当前场景Id
    /// </summary>
    public static string SceneId;

    /// <summary>
    /// 是否需要显示按钮面板
    /// </summary>
    public Toggle ButtonToggle;

    /// <summary>
    /// Only the first instance to wake is stored, and other scripts reach this controller through
    /// it.
    /// </summary>
    public static MainController Init;

    public Color AmbientColor = Color.white;

    /// <summary>
    /// Awake runs before Start, so Init is ready before InitializeUI calls any handler.
    /// </summary>
    void Awake() {
        if (Init == null) {
            Init = this;
        }
    }

    /// <summary>
    /// Setup runs as a coroutine, so part of it can wait a frame.
    /// </summary>
    void Start() {
        StartCoroutine(InitializeUI());
    }

    private IEnumerator InitializeUI() {
        // Hides the floating UI, hides the previous scene's objects, and restores the last
        // background, since DefaultBackGroud is static and outlives a reload of this scene.
        FloatingController.Hide();

        HideSceneGameObject();

        if (DefaultBackGroud != null) {
            SetBackGround(DefaultBackGroud);
        }

        // Starts the ambient intensity at 0.5.
        AmbientController.Init.SetAmbientIntensity(0.5f, true);
        yield return null;

        // Runs one frame after start, then sizes the button bar to match its inner "List", which
        // leaves the bar expanded at first.
        ButtonList.sizeDelta = ButtonList.Find("List").GetComponent<RectTransform>().sizeDelta;
    }

    #region 设置背景

    /// <summary>
    /// 设置背景图片
    /// </summary>
    /// <param name="Texture">图片</param>
    public void SetBackGround(Texture2D Texture) {
        // The AspectRatioFitter keeps the image's own proportions. For example, a 1920x1080
        // texture gives 1.78, and a 1080x1920 one gives 0.5625.
        BackGroud.texture = Texture;
        BackGroud.GetComponent<AspectRatioFitter>().aspectRatio = (float)Texture.width / (float)Texture.height;
        // Stored in a static field, so the next InitializeUI can show the same background again.
        DefaultBackGroud = Texture;

        GlobalClass.OpenSceneName = Texture.name;
    }

    #endregion

    #region 用作获取场景

    /// <summary>
    /// 场景库
    /// </summary>
    public void SceneKu() {
        // If a panel is open, it slides out and ShowPanel is cleared before the scene picker
        // opens. Otherwise the picker opens at once.
        if (ShowPanel != null) {
            ShowPanel.DOAnchorPosX(ShowPanel.sizeDelta.x, 0.2f, true).OnComplete(() => {
                ShowPanel.gameObject.SetActive(false);
                ShowPanel = null;

                // The picker calls back with the scene id and its texture. The id is added to the
                // history, becomes the current SceneId, and the texture becomes the background.
                SceneViewer.Show((string id, Texture2D Texture) => {
                    LishiController.Init.AddOldScene(id);
                    SceneId = id;
                    SetBackGround(Texture);
                });
            });
        }
        else {
            SceneViewer.Show((string id, Texture2D Texture) => {
                LishiController.Init.AddOldScene(id);
                SceneId = id;
                SetBackGround(Texture);
            });
        }
    }

    /// <summary>
    /// 用于隐藏上一个场景的物体
    /// </summary>
    private void HideSceneGameObject() {
        // The scene named by GlobalClass.HideSceneName may still be loaded beside this one. When
        // it is, its root objects are switched off rather than unloaded, so BackPeideng can switch
        // them back on.
        Scene scene = SceneManager.GetSceneByName(GlobalClass.HideSceneName);

        if (scene.IsValid()) {
            GameObject[] gameObjects = scene.GetRootGameObjects();

            for (int i = 0; i < gameObjects.Length; i++) {
                gameObjects[i].SetActive(false);
            }
        }

        // Turning the object off and on again runs OnDisable and then OnEnable on its components.
        EventSystemObject.SetActive(false);
        EventSystemObject.SetActive(true);

        // Makes "DIY" the active scene.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName("DIY"));
    }

    #endregion
    #region 设置事件
    /// <summary>
    /// Each call adds another handler for each event, so calling this twice on the same object runs
    /// each handler twice.
    /// </summary>
    public void SetMode(GameObject go) {
        go.GetComponent<ModeBase>().Click += ShowAdjustPanel;
        go.GetComponent<ModeBase>().DeleteEvent += DeleteModeBase;
        go.GetComponent<ModeBase>().LongClick += ShowAdjustColor;
    }
    #endregion

    #region 用于显示调节器
    /// <summary>
    /// 显示颜色调节器
    /// </summary>
    /// <param name="Mode">得到产品数据</param>
    public void ShowAdjustColor(GameObject Mode) {
        // Only one product is selected at a time: the previous one is deselected first.
        if (SelectMode != null) {
            SelectMode.Selected(false);
        }

        // The new product becomes SelectMode, but unlike ShowAdjustPanel this method does not call
        // Selected(true) on it.
        SelectMode = Mode.GetComponent<ModeBase>();

        //显示调节颜色面板
        AdjustColorPanel.SetActive(true);
        AdjustColorPanel.GetComponent<AdjustColorController>().ShowAjustPanel();
        //产品部分关闭
        ProductController.Init.Close();
        // Opening an adjuster closes the product and history panels and unchecks the button-menu
        // toggle.
        LishiController.Init.Close();
        ButtonToggle.isOn = false;
    }

    public void DeleteModeBase(GameObject go) {
        // The product is destroyed and the brightness panel closed only if the user confirms.
        // Cancel leaves everything as it was.
        UguiMessageBox.Show("提示", "您确定要删除当前产品吗？",
            UguiMessageButtonStyle.OkAndCanel,
            (UguiMessageButton Ubtn) => {
                if (Ubtn == UguiMessageButton.Ok) {
                    Destroy(go);
                    AdjustPanel.GetComponent<AdjustController>().CloseAdjustPanel();
                }
            });
    }

    /// <summary>
    /// On a click, the previous selection is cleared, the clicked product is marked selected, and
    /// the brightness adjuster opens.
    /// </summary>
    public void ShowAdjustPanel(GameObject Mode) {
        if (SelectMode != null) {
            SelectMode.Selected(false);
        }

        SelectMode = Mode.GetComponent<ModeBase>();
        SelectMode.Selected(true);
        //显示调节亮度面板
        AdjustPanel.GetComponent<AdjustController>().ShowAjustPanel();
        //产品部分关闭
        ProductController.Init.Close();
        LishiController.Init.Close();
        ButtonToggle.isOn = false;
    }
    #endregion

    /// <summary>
    /// SelectMode keeps its reference after this. Only its selected state and the brightness panel
    /// are reset.
    /// </summary>
    public void ClearSelectMode() {
        if (SelectMode != null) {
            SelectMode.Selected(false);
            AdjustPanel.GetComponent<AdjustController>().CloseAdjustPanel();
        }
    }

    #region 显示或隐藏按钮菜单
    /// <summary>
    /// The toggle is locked until the 0.3 second resize ends, so a second tap cannot start an
    /// opposite tween midway.
    /// </summary>
    public void ShowOrHideButton(Toggle tog) {
        tog.interactable = false;
        tog.transform.Find("Background").gameObject.SetActive(!tog.isOn);
        tog.transform.Find("Checkmark").gameObject.SetActive(tog.isOn);
        if (tog.isOn) {
            // When on, the bar widens to the width of its inner "List" and then the product panel
            // is shown. When off, the bar shrinks to zero width.
            ButtonList.DOSizeDelta(new Vector2(ButtonList.Find("List").GetComponent<RectTransform>().sizeDelta.x, ButtonList.sizeDelta.y), 0.3f, true).OnComplete(() => {
                tog.interactable = true;
                ProductController.Init.Show();
            });
        }
        else {
            ButtonList.DOSizeDelta(new Vector2(0f, ButtonList.sizeDelta.y), 0.3f, true).OnComplete(() => {
                tog.interactable = true;
            });
        }
    }
    #endregion

    #region 辅助对象
    #region 返回户型
    /// <summary>
    /// Leaves the DIY screen. If the hidden scene is still loaded, DIY is unloaded and that scene's
    /// objects are switched back on; otherwise the "PeiDeng" scene is loaded from scratch.
    /// </summary>
    public void BackPeideng() {
        //清空方案的路径
        PlanController.ReductionPlanPath = string.Empty;

        Scene scene = SceneManager.GetSceneByName(GlobalClass.HideSceneName);

        if (scene.IsValid()) {
            Scene diyScene = SceneManager.GetSceneByName("DIY");
            // This screen's EventSystem object is destroyed here, along with the DIY unload.
            Destroy(EventSystemObject);
            SceneManager.UnloadSceneAsync(diyScene);
            SceneManager.SetActiveScene(scene);

            GameObject[] gameObjects = scene.GetRootGameObjects();

            for (int i = 0; i < gameObjects.Length; i++) {
                gameObjects[i].SetActive(true);
            }

            FloatingController.Show();
            Resources.UnloadUnusedAssets();
        }
        else {
            SceneManager.LoadScene("PeiDeng");
        }
    }
    #endregion

    #region 扫描二维码
    /// <summary>
    /// The scan result is handled in a coroutine, because loading the product has to wait for
    /// downloads.
    /// </summary>
    public void QRStart() {
        QRViewer.Show((string Result) => {
            StartCoroutine(ScanQRComplete(Result));
        });
    }

    //扫描二维码
    IEnumerator ScanQRComplete(string text) {
        // Waits one frame after the scanner returns before acting on the result.
        yield return null;

        // Only text containing NetworkUrl is treated as a product link. Its "id" query parameter,
        // trimmed, is the product id, and an empty id does nothing.
        if (text.Contains(GlobalClass.NetworkUrl)) {
            string product_id = GlobalClass.GetUrlParameter(text, "id").Trim();
            if (product_id != string.Empty) {
                string filePath = string.Empty;
                if (GlobalClass.ProductDictionary.ContainsKey(product_id)) {
                    ProductData data = GlobalClass.ProductDictionary[product_id];
                    filePath = "file://" + data.File_Path;
                }

                //本地列表里没有产品
                if (filePath == string.Empty) {
                    // Otherwise the server is queried with "&type=peidengbao" appended, and its
                    // response text is used as the file location. If the request fails, filePath
                    // stays empty and the "not found" message follows.
                    WWW pathRequest = new WWW(text + "&type=peidengbao");

                    UguiWaitingBox.Show("下载中...",
                        pathRequest,
                        (WWW WWWResult) => {
                            UguiWaitingBox.Close();
                            if (string.IsNullOrEmpty(WWWResult.error)) {
                                filePath = pathRequest.text;
                            }
                            else {
                                UguiMessageBox.Show("提示", "下载文件失败，文件可能不存在");
                            }
                        });
                    // Waits for the request, then one more frame, so the completion callback has
                    // set filePath before it is checked.
                    yield return pathRequest;
                    yield return null;
                }
                else {
                    UguiWaitingBox.Show("加载中...");
                }

                if (filePath != string.Empty) {
                    using (WWW LoadTexture = new WWW(filePath)) {
                        yield return LoadTexture;
                        UguiWaitingBox.Close();
                        if (string.IsNullOrEmpty(LoadTexture.error)) {
                            // Each placed product gets a unique id, the product id plus a running
                            // counter. For example, product "42" with counter 3 gives "42*3", and
                            // the counter moves to 4.
                            string mode_id = product_id + "*" + ProductDrag.gi.ToString();
                            ProductDrag.gi++;
                            Vector3 localPosition = Vector3.zero;
                            Vector3 localScale = Vector3.one;

                            // The file type is the text after the last '.', in lower case. For
                            // example, "lamp.BLUECS" gives bluecs, "x.png" gives png, and anything
                            // else falls back to bluec.
                            string[] pathParts = filePath.Split('.');
                            string Extension = pathParts[pathParts.Length - 1].ToLower();
                            ModeTool.ModeType modeType = ModeTool.ModeType.bluec;
                            if (Extension == "bluecs") {
                                modeType = ModeTool.ModeType.bluecs;
                            }
                            else if (Extension == "png") {
                                modeType = ModeTool.ModeType.png;
                            }

                            // The new object is placed under ProductController's light panel at
                            // position zero and scale one.
                            GameObject mode = ModeTool.CreatModeObject(LoadTexture.bytes, modeType, mode_id, localPosition, localScale, ProductController.Init.LightPanel, 0);

                            if (mode != null) {
                                SetMode(mode);
                                Resources.UnloadUnusedAssets();

                                //发送记录
                                if (filePath.Substring(0, 7) == "file://" && GlobalClass.ProductDictionary.ContainsKey(product_id)) {
                                    if (LishiController.Init.LiShiPanel.gameObject.activeSelf == false) {
                                        LishiController.Init.AddOldLight(product_id);
                                    }

                                    SendMessageToServer.SendProductMessage(product_id);
                                }
                            }
                        }
                        else {
                            UguiMessageBox.Show("提示", "产品加载失败");
                        }
                    }
                }
                else {
                    UguiMessageBox.Show("提示", "找不到对应产品 ");
                }
            }
        }
        else {
            // Any other text is shown to the user and opened as a URL only after Ok.
            UguiMessageBox.Show("提示", "是否打开以下链接？\n" + text,
                UguiMessageButtonStyle.OkAndCanel,
                (UguiMessageButton Ubtn) => {
                    if (Ubtn == UguiMessageButton.Ok) {
                        Application.OpenURL(text);
                    }
                });
        }
    }
    #endregion

    #region 帮助按钮
    public void Help_Click() {
        HelpController.HelpShow("DIYHelp");
    }
    #endregion
    #endregion

    //分享功能
    public void Share() {
        StartCoroutine("IShare");
    }

    /// <summary>
    /// The UI is hidden and the end of the frame awaited, so ReadPixels captures the rendered scene
    /// without the interface.
    /// </summary>
    private IEnumerator IShare() {

        WindowsUI.SetActive(false);
        yield return new WaitForEndOfFrame();

        int Texturewidth = Screen.width;
        int Textureheight = Screen.height;
        // The capture covers the full screen, is saved as a quality-100 JPG, and overwrites the
        // same SceneImage.jpg every time.
        Texture2D t = new Texture2D(Texturewidth, Textureheight, TextureFormat.RGB24, false);
        t.ReadPixels(new Rect(0, 0, Texturewidth, Textureheight), 0, 0, false);
        string SceneImagePath = GlobalClass.persistentDataPath + "/SceneImage.jpg";
        System.IO.File.WriteAllBytes(SceneImagePath, t.EncodeToJPG(100));

        WindowsUI.SetActive(true);

        // The UI is restored before the saved file path is handed to the share controller.
        ShareController.CreatShare(SceneImagePath);
    }

    /// <summary>
    /// Static, so it persists across reloads of this scene and is null until a background is first
    /// set.
    /// </summary>
    public static Texture2D DefaultBackGroud = null;
}
