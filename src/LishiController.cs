/*
 * Keeps two in-memory histories of ids, one for scenes chosen and one for lights loaded, and shows
 * them as two switchable scroll lists in a sliding panel. Other code appends ids through
 * AddOldScene and AddOldLight. Show slides out any panel that MainController.Init.ShowPanel
 * tracks, slides this one in, and then calls OpenLishi, which starts LoadOldScene. ChangeType
 * swaps between the scene and light lists and restarts the matching loader coroutine, which
 * rebuilds its list newest-first at one item per frame. Clicking a scene item loads that scene's
 * image from disk as the background and reports the scene id to the server.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using System.IO;
using System.Data;

/// <summary>
/// 历史记录
/// </summary>
public class LishiController : MonoBehaviour {
    /// <summary>
    /// 历史记录面板
    /// </summary>
    public RectTransform LiShiPanel;

    /// <summary>
    /// 历史场景面板
    /// </summary>
    public GameObject ScenePanel;

    /// <summary>
    /// 历史灯光面板
    /// </summary>
    public GameObject LightPanel;

    /// <summary>
    /// The two tab toggles. The one whose list is showing is made non-interactable, so it cannot be
    /// pressed again while it is already selected.
    /// </summary>
    public Toggle SceneButton;
    public Toggle LightButton;

    /// <summary>
    /// Only the first instance to wake is stored here. Other scripts reach the history through this
    /// static, so it must exist before AddOldScene or AddOldLight is called.
    /// </summary>
    public static LishiController Init;

    /// <summary>
    /// 历史场景记录
    /// </summary>
    public ArrayList OldSceneList = new ArrayList();
    /// <summary>
    /// 历史灯光记录
    /// </summary>
    public ArrayList OldLightList = new ArrayList();

    /// <summary>
    /// Awake runs before any Start, so Init is set before MainController's handlers can call
    /// AddOldScene.
    /// </summary>
    void Awake() {
        if (Init == null) {
            Init = this;
        }
    }

    /// <summary>
    /// Always opens on the scene tab, whichever tab was showing when the panel last closed, and
    /// starts filling the scene list.
    /// </summary>
    public void OpenLishi() {
        ScenePanel.SetActive(true);
        LightPanel.SetActive(false);
        SceneButton.interactable = false;
        LightButton.interactable = true;
        StartCoroutine("LoadOldScene");
    }

    /// <summary>
    /// Destroys the items under each panel's child named "List". The loaders add their items under
    /// "Viewport/Content".
    /// </summary>
    public void CloseLishi() {
        ClearList(ScenePanel.transform.Find("List").GetComponent<RectTransform>());
        ClearList(LightPanel.transform.Find("List").GetComponent<RectTransform>());
    }

    /// <summary>
    /// Tog.name selects the branch: "Scene" or "Light". Any other name only changes the toggle's
    /// interactable flag.
    /// </summary>
    public void ChangeType(Toggle Tog) {
        // A toggle that has just turned on becomes non-interactable. A toggle that has turned off
        // becomes clickable again.
        Tog.interactable = !Tog.isOn;
        switch (Tog.name) {
            case "Scene":
                ScenePanel.SetActive(true);
                LightPanel.SetActive(false);
                SceneButton.interactable = false;
                LightButton.interactable = true;

                // Empties the hidden light list so its items do not stay alive while the scene tab
                // is showing.
                ClearList(LightPanel.transform.Find("Viewport/Content").GetComponent<RectTransform>());
                //全部场景记录
                StopCoroutine("LoadOldScene");
                // The coroutine is stopped by name before it is restarted. This works because it
                // was started with the same string, and it keeps two loaders from adding duplicate
                // items to one list.
                StartCoroutine("LoadOldScene");
                break;
            case "Light":
                ScenePanel.SetActive(false);
                LightPanel.SetActive(true);
                SceneButton.interactable = true;
                LightButton.interactable = false;

                ClearList(ScenePanel.transform.Find("Viewport/Content").GetComponent<RectTransform>());
                //全部灯光记录
                StopCoroutine("LoadOldLight");
                StartCoroutine("LoadOldLight");
                break;
        }
    }

    /// <summary>
    /// Ids are appended without any check for duplicates, so a scene picked twice appears twice in
    /// the list.
    /// </summary>
    public void AddOldScene(string Scene_Id) {
        OldSceneList.Add(Scene_Id);
    }

    public void AddOldLight(string Light_Id) {
        OldLightList.Add(Light_Id);
    }

    #region 生成历史场景列表
    /// <summary>
    /// Rebuilds the scene list from OldSceneList. Each item is named after its scene id, shows the
    /// scene's image and number looked up in the database, and calls Scene_Click when pressed.
    /// </summary>
    private IEnumerator LoadOldScene() {
        RectTransform SceneList = ScenePanel.transform.Find("Viewport/Content").GetComponent<RectTransform>();
        // The grid component is disabled while items are added, and turned back on once there are
        // enough items to scroll or the loop ends.
        ScenePanel.GetComponent<ScrollViewGrid>().enabled = false;

        // Clears the list first, so restarting the coroutine never leaves items behind from an
        // earlier run.
        ClearList(SceneList);

        // Waits one frame after clearing, so the destroyed children are gone before new ones are
        // added.
        yield return null;

        // Walks the list backwards, so the most recent addition comes first. For example, ids [a,
        // b, c] are shown as c, b, a.
        for (int i = OldSceneList.Count - 1; i >= 0; i--) {
            GameObject go = Instantiate(Resources.Load("Prefabs/OldSceneBase")) as GameObject;
            go.name = OldSceneList[i].ToString();

            DataTable table = DataHelper.SelectSceneBySceneId(go.name);
            go.GetComponent<ImageItem>().ImagePath = "file://" + GlobalClass.EscapeURL(GlobalClass.GetApp_FilePath() + "/" + table.Rows[0]["scene_image"].ToString());
            go.transform.Find("ProductName").GetComponent<Text>().text = table.Rows[0]["scene_number"].ToString();
            go.GetComponent<ButtonClick>().ButtonOnClick += Scene_Click;
            go.transform.SetParent(SceneList, false);

            // With 11 or more items the grid is enabled early, while the remaining items are still
            // being added one per frame.
            if (SceneList.childCount > 10) {
                ScenePanel.GetComponent<ScrollViewGrid>().enabled = true;
            }

            //分帧
            yield return null;
        }

        // Covers short lists of 10 or fewer items, including an empty history, where the grid was
        // never turned on inside the loop.
        if (!ScenePanel.GetComponent<ScrollViewGrid>().enabled) {
            ScenePanel.GetComponent<ScrollViewGrid>().enabled = true;
        }
    }
    #endregion

    #region 生成灯光列表
    /// <summary>
    /// Rebuilds the light list from OldLightList. Each item gets its name and image from
    /// GlobalClass.ProductDictionary, is set up for dragging onto ProductController's light panel,
    /// and shows a light or non-light icon.
    /// </summary>
    private IEnumerator LoadOldLight() {
        RectTransform LightList = LightPanel.transform.Find("Viewport/Content").GetComponent<RectTransform>();
        LightPanel.GetComponent<ScrollViewGrid>().enabled = false;

        ClearList(LightList);

        yield return null;

        for (int i = OldLightList.Count - 1; i >= 0; i--) {
            GameObject go = Instantiate(Resources.Load("Prefabs/OldLightBase")) as GameObject;
            go.name = OldLightList[i].ToString();

            // The id is used as a dictionary key, so every id in the history must exist in
            // ProductDictionary.
            ProductData productData = GlobalClass.ProductDictionary[go.name];
            go.GetComponent<ImageItem>().ImagePath = "file://" + GlobalClass.EscapeURL(productData.Image);

            // These drag settings let an item be dragged out onto the product light panel while
            // its scroll rect still scrolls.
            go.GetComponent<ProductDrag>().GamePanel = ProductController.Init.LightPanel;
            go.GetComponent<ProductDrag>().ParentScrollRect = LightPanel.GetComponent<ScrollRect>();

            //灯光名字
            go.transform.Find("ProductName").GetComponent<Text>().text = productData.Name;

            //灯光、非灯光区分
            FileInfo fi = new FileInfo(productData.File_Path);
            // The test is a substring match, so both ".bluec" and ".bluecs" files get the light
            // icon. Every other extension gets the non-light icon.
            if (fi.Extension.Contains("bluec")) {
                go.transform.Find("MainPanel/LightIco").gameObject.SetActive(true);
                go.transform.Find("MainPanel/NoLightIco").gameObject.SetActive(false);
            }
            else {
                go.transform.Find("MainPanel/LightIco").gameObject.SetActive(false);
                go.transform.Find("MainPanel/NoLightIco").gameObject.SetActive(true);
            }

            go.transform.SetParent(LightList, false);

            // The light list waits for more than 12 items, not 10, before enabling the grid during
            // the build.
            if (LightList.childCount > 12) {
                LightPanel.GetComponent<ScrollViewGrid>().enabled = true;
            }

            //分帧
            yield return null;
        }

        if (!LightPanel.GetComponent<ScrollViewGrid>().enabled) {
            LightPanel.GetComponent<ScrollViewGrid>().enabled = true;
        }
    }
    #endregion

    /// <summary>
    /// 点击历史场景，设置为背景
    /// </summary>
    private void Scene_Click(Button Btn) {
        // The button's name holds the scene id, because LoadOldScene names each item after its
        // history entry.
        DataTable table = DataHelper.SelectSceneBySceneId(Btn.name);
        string filePath = GlobalClass.GetApp_FilePath() + "/" + table.Rows[0]["scene_path"].ToString();
        //判断文件是否存在
        if (File.Exists(filePath)) {
            // LoadImage replaces the 1x1 placeholder size with the real size of the image from the
            // file bytes.
            Texture2D tex = new Texture2D(1, 1, TextureFormat.RGB24, false);
            tex.LoadImage(File.ReadAllBytes(filePath));
            tex.Apply();
            // SetBackGround copies this name into GlobalClass.OpenSceneName, so the scene number
            // becomes the name of the open scene.
            tex.name = table.Rows[0]["scene_number"].ToString();
            MainController.SceneId = table.Rows[0]["id"].ToString();
            MainController.Init.SetBackGround(tex);

            SendMessageToServer.SendSceneMessage(MainController.SceneId);
            Resources.UnloadUnusedAssets();
        }
        else {
            UguiMessageBox.Show("提示", "该场景文件已删除，请重新下载！");
        }
    }

    /// <summary>
    /// 清除List列表
    /// </summary>
    /// <param name="List"></param>
    private void ClearList(RectTransform List) {
        // Destroy is deferred to the end of the frame, so childCount stays the same during this
        // loop and each child is visited once.
        for (int i = 0; i < List.childCount; i++) {
            Destroy(List.GetChild(i).gameObject);
        }

        // Unparents the children at once, so childCount is zero right away even though the objects
        // are not destroyed until the frame ends.
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }

    public void Close() {
        // Slides the panel right by its own width over 0.3 seconds, and deactivates it only after
        // the tween finishes.
        LiShiPanel.DOAnchorPosX(LiShiPanel.sizeDelta.x, 0.3f, true).OnComplete(() => {
            LiShiPanel.gameObject.SetActive(false);
        });
    }

    public void Show() {
        // Does nothing when the panel is already active, so repeated taps do not restart the
        // animation.
        if (!LiShiPanel.gameObject.activeSelf) {
            // Another panel is open: it slides out first and is deactivated, then this panel
            // becomes the tracked ShowPanel, slides in, and fills its list.
            if (MainController.Init.ShowPanel != null) {
                MainController.Init.ShowPanel.DOAnchorPosX(MainController.Init.ShowPanel.sizeDelta.x, 0.2f, true).OnComplete(() => {
                    MainController.Init.ShowPanel.gameObject.SetActive(false);
                    MainController.Init.ShowPanel = LiShiPanel;
                    LiShiPanel.gameObject.SetActive(true);
                    LiShiPanel.DOAnchorPosX(0f, 0.3f, true).OnComplete(() => {
                        OpenLishi();
                    });
                });
            }
            else {
                MainController.Init.ShowPanel = LiShiPanel;
                LiShiPanel.gameObject.SetActive(true);
                LiShiPanel.DOAnchorPosX(0f, 0.3f, true).OnComplete(() => {
                    OpenLishi();
                });
            }
        }
    }
}
