/*
 * Drives a paged grid of scene tiles. SceneItem binds one scene record to a tile and shows exactly
 * one of five action controls for its download state. ScenePage fills reused tiles page by page,
 * decides each tile's state from files on disk and the download queue, and routes clicks. A Type 0
 * scene opens the additive "DIY" scene, and other types are read from disk and built into the
 * HXDetail panel. Tiles are recycled, so Data, State and Clear must fully rebind or reset a tile.
 */
using DevelopEngineUI;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
/// <summary>
/// Every property setter writes straight into the referenced UI objects, so all of them must be
/// assigned before any setter runs.
/// </summary>
public class SceneItem : MonoBehaviour
{

    public RawImage UIImage;
    public GameObject DownLoadPanel;
    public Image UIDownLoadFileArea;
    public GameObject DownLoadBtn;
    public GameObject WatingBtn;
    public GameObject UpdateBtn;
    public GameObject DeleteBtn;
    public Toggle Collection;
    /// <summary>
    /// Must have a child named "Text" with a Text component, because the ClickCount setter writes
    /// the count there.
    /// </summary>
    public GameObject ClickCountObject;
    public Text UISceneText;
    public Text UISceneNumberText;

    private SceneData _data;
    private int _clickCount;
    private ItemState _state;
    private string _sceneText;
    private string _sceneNumber;
    private float _downloadProgress = 1;
    public SceneData Data
    {
        set
        {
            _data = value;
            // Binding a record refreshes the thumbnail from the app file folder and both labels.
            // It sets the object name to Scene_ID, which later handlers read back through
            // Item.name as the ID. It then activates the tile, undoing Clear. It does not touch
            // State or Collection, so callers set those after binding.
            UIImage.texture = ImageTool.LoadTexture2DByPath(GlobalClass.GetApp_FilePath() + "/" + _data.Scene_Image, true);
            gameObject.name = _data.Scene_ID;
            UISceneNumberText.text = "编号：" + _data.Scene_Number;
            // Type 0 records get a style looked up by scene number, and every other type shows its
            // own Scene_Text.
            if (_data.Type == 0)
            {
                //基础场景
                UISceneText.text = "风格：" + DataHelper.GetSceneStyle(_data.Scene_Number);
            }
            else
            {
                UISceneText.text = _data.Scene_Text;
            }

            // The count is parsed from the entry's string form, so a non-numeric entry throws
            // FormatException here. Scenes without an entry hide the counter rather than showing
            // zero.
            if (GlobalClass.SceneClicks.Contains(_data.Scene_ID))
            {
                ClickCount = int.Parse(GlobalClass.SceneClicks[_data.Scene_ID].ToString());
                ClickCountObject.SetActive(true);
            }
            else
            {
                ClickCountObject.SetActive(false);
            }
            gameObject.SetActive(true);
        }
        get
        {
            return _data;
        }
    }
    /// <summary>
    /// Used as Image.fillAmount, which Unity keeps in 0..1; for example, 0.25 fills a quarter of
    /// the download area.
    /// </summary>
    public float DownLoadProgress
    {
        set
        {
            _downloadProgress = value;
            UIDownLoadFileArea.fillAmount = value;
        }
    }
    public int ClickCount
    {
        set
        {
            _clickCount = value;
            ClickCountObject.transform.Find("Text").GetComponent<Text>().text = _clickCount.ToString();
        }
    }
    public ItemState State
    {
        set
        {
            _state = value;
            ChangeState();
        }
        get
        {
            return _state;
        }
    }
    /// <summary>
    /// The SceneText and SceneNumber getters return only what was last set through these
    /// properties. The Data setter writes the same labels directly, so after binding the getters
    /// can differ from the visible text.
    /// </summary>
    public string SceneText
    {
        set
        {
            _sceneText = value;
            UISceneText.text = value;
        }
        get
        {
            return _sceneText;
        }
    }
    public string SceneNumber
    {
        set
        {
            _sceneNumber = value;
            UISceneNumberText.text = value;
        }
        get
        {
            return _sceneNumber;
        }
    }

    /// <summary>
    /// Each state maps to exactly one visible control in ChangeState, and Item_Click acts only on
    /// DownLoaded, Update and NoDownLoad.
    /// </summary>
    public enum ItemState
    {
        Update,
        DownLoaded,
        DownLoading,
        Waiting,
        NoDownLoad
    }
    /// <summary>
    /// Each case hides four controls and shows the one for the current state, so a state switch
    /// never leaves two controls visible.
    /// </summary>
    private void ChangeState()
    {
        switch (_state)
        {
            case ItemState.Waiting:
                DownLoadPanel.SetActive(false);
                DownLoadBtn.SetActive(false);
                UpdateBtn.SetActive(false);
                DeleteBtn.SetActive(false);
                WatingBtn.SetActive(true);
                break;
            case ItemState.DownLoaded:
                DownLoadPanel.SetActive(false);
                DownLoadBtn.SetActive(false);
                UpdateBtn.SetActive(false);
                DeleteBtn.SetActive(true);
                WatingBtn.SetActive(false);
                break;
            case ItemState.Update:
                DownLoadPanel.SetActive(false);
                DownLoadBtn.SetActive(false);
                UpdateBtn.SetActive(true);
                DeleteBtn.SetActive(false);
                WatingBtn.SetActive(false);
                break;
            case ItemState.DownLoading:
                DownLoadPanel.SetActive(true);
                DownLoadBtn.SetActive(false);
                UpdateBtn.SetActive(false);
                DeleteBtn.SetActive(false);
                WatingBtn.SetActive(false);
                break;
            case ItemState.NoDownLoad:
                DownLoadPanel.SetActive(false);
                DownLoadBtn.SetActive(true);
                UpdateBtn.SetActive(false);
                DeleteBtn.SetActive(false);
                WatingBtn.SetActive(false);
                break;
        }
    }
    /// <summary>
    /// Resets a tile for reuse: it restores the name "SceneBase", empties both labels, sets the
    /// state to NoDownLoad, removes the thumbnail, replaces the data with its GetEmpty result and
    /// hides the tile. The Data setter shows it again.
    /// </summary>
    public void Clear()
    {
        gameObject.name = "SceneBase";
        UISceneNumberText.text = string.Empty;
        UISceneText.text = string.Empty;
        State = ItemState.NoDownLoad;
        UIImage.texture = null;
        _data = _data.GetEmpty();
        gameObject.SetActive(false);
    }
    public static bool GetFileDownComplete(string Id)
    {
        bool IsOk = true;
        // An ID with no entry in HXLayout counts as incomplete.
        if (GlobalClass.HXLayout.ContainsKey(Id))
        {
            XmlNodeList HXItems = ((XmlNode)GlobalClass.HXLayout[Id]).ChildNodes;
            // Stops at the first child whose scene number has no row or whose file is missing,
            // while a node with no children passes. For example, with three children and the
            // second file absent, the result is false after two checks. Each child needs a "scene"
            // attribute, or reading Value throws.
            foreach (XmlNode item in HXItems)
            {
                DataTable temp = DataHelper.SelectSceneBySceneNumber(item.Attributes["scene"].Value);
                if (temp.Rows.Count > 0)
                {
                    // Only the first matching row's scene_path is checked.
                    string FilePath = GlobalClass.GetApp_FilePath() + "/" + temp.Rows[0]["scene_path"].ToString();
                    if (!File.Exists(FilePath))
                    {
                        IsOk = false;
                        break;
                    }
                }
                else
                {
                    IsOk = false;
                    break;
                }
            }

        }
        else
        {
            IsOk = false;
        }
        return IsOk;
    }
}

/// <summary>
/// Paged view of SceneItem tiles; List, GameObjectItems, Items, pageItems, AnimSpeed and DeleteItem
/// are inherited from PageListBase.
/// </summary>
public class ScenePage : PageListBase
{
    //父级预留间隙
    public float ParentPadding = 0;
    /// <summary>
    /// Page mode, compared against "DownLoad", "AllScene" and "Favorites"; it changes the state
    /// rules and what deleting or unfavoriting does.
    /// </summary>
    public string Type = string.Empty;
    public GameObject HXDetail;
    private GameObject ShowItem;
    /// <summary>
    /// True while ILoadItems is filling tiles, so Collection_ValueChange ignores toggle events
    /// fired by code.
    /// </summary>
    private bool IsSetItems;
    public override void AdaptiveScreen()
    {
        GridLayoutGroup ItemParent = List.GetComponent<GridLayoutGroup>();
        // Usable height is the scaled screen height minus both vertical offsets of this page and
        // ParentPadding. For example, with 700 usable, cells 200 high and padding 10+10, there are
        // 3 rows and the spacing is (700-600-20)/2 = 40, which is capped to 30.
        float ParentHeight = UICanvesScaler.GetScaleHeight() - ///可用高度
                    Mathf.Abs(GetComponent<RectTransform>().offsetMax.y) - Mathf.Abs(GetComponent<RectTransform>().offsetMin.y) - ParentPadding;
        // Guarantees at least one row even when the page is shorter than a cell.
        if (ParentHeight < ItemParent.cellSize.y)//页面可用空间过小
        {
            ParentHeight = ItemParent.cellSize.y;
        }
        int AvailableRowCount = Mathf.FloorToInt(ParentHeight / (ItemParent.cellSize.y));//可用行数
        float rowY = 0;
        // With a single row there is no gap to divide, so the spacing stays 0.
        if (AvailableRowCount > 1)//计算间隔
        {
            rowY = (ParentHeight - AvailableRowCount * (ItemParent.cellSize.y) - (ItemParent.padding.top + ItemParent.padding.bottom)) / (AvailableRowCount - 1);
        }
        if (rowY > 30)
        {
            rowY = 30;
        }

        ItemParent.spacing = new Vector2(ItemParent.spacing.x, rowY); //设置间隔

        // The grid is fixed at four columns, so a page holds rows × 4 tiles; in the example that
        // is 12. List is then sized to fit exactly, with height 600 + 2·30 + 20 = 680.
        pageItems = AvailableRowCount * 4;
        float Width = 4 * ItemParent.cellSize.x + 3 * ItemParent.spacing.x + ItemParent.padding.left + ItemParent.padding.right;
        float Height = AvailableRowCount * ItemParent.cellSize.y + (AvailableRowCount - 1) * ItemParent.spacing.y + ItemParent.padding.top + ItemParent.padding.bottom;
        List.sizeDelta = new Vector2(Width, Height);
    }
    public override void ClearItem(GameObject Item)
    {
        Item.GetComponent<SceneItem>().Clear();
    }
    public override void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        // Slides the list 1000 units left over AnimSpeed and calls Complete when the tween ends;
        // ProPageAnimation mirrors this to the right.
        List.GetComponent<RectTransform>().DOLocalMoveX(-1000, AnimSpeed).OnComplete(() => { Complete.Invoke(); });
    }
    public override void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        List.GetComponent<RectTransform>().DOLocalMoveX(1000, AnimSpeed).OnComplete(() => { Complete.Invoke(); });
    }
    public override void SetPageOrItems(System.Collections.ArrayList Items)
    {
        //实现项目复用
        StopCoroutine("ILoadItems");
        // The coroutine is started by name, so StopCoroutine with the same string can cancel a
        // fill still running from an earlier page.
        StartCoroutine("ILoadItems", Items);
    }
    private IEnumerator ILoadItems(ArrayList Items)
    {
        IsSetItems = true;
        if (HXDetail.activeSelf)
        {
            CloseHXDetaile();
        }
        // Gives the download controller this list and clears its current tile, which the loop sets
        // again if a shown scene is being downloaded.
        DownSceneController.Init.SceneList = List;
        DownSceneController.Init.DownSceneItem = null;
        // Tile i shows Items[i], so GameObjectItems must hold at least Items.Count tiles.
        for (int i = 0; i < Items.Count; i++)
        {
            SceneData data = (SceneData)Items[i];
            SceneItem TargetItem = GameObjectItems[i].GetComponent<SceneItem>();
            TargetItem.Data = data;
            // Setting isOn invokes the toggle's onValueChanged when the value changes, and
            // IsSetItems keeps that from editing favorites.
            TargetItem.Collection.isOn = SceneFavorites.Init.FavoritesScenes.ContainsKey(data.Scene_ID);
            bool FileExists = File.Exists(GlobalClass.GetApp_FilePath() + "/" + data.Scene_Path);
            // DownLoaded needs the scene file plus one of three things: Type 0, the "DownLoad"
            // page, or every layout file present.
            if (FileExists && (data.Type == 0 || Type == "DownLoad" || SceneItem.GetFileDownComplete(data.Scene_ID)))
            {
                TargetItem.State = SceneItem.ItemState.DownLoaded;
            }
            else
            {
                // Queue lookup by scene number. A result of -2 gives Update when a non-Type-0 file
                // exists and NoDownLoad otherwise. A result of 0 or -1 gives Waiting. Any other
                // value marks this tile as the one downloading and registers it with the
                // controller.
                int QueueState = DownSceneController.Init.ExiteNumber(data.Scene_Number);
                if (QueueState == -2)
                {
                    TargetItem.State = (FileExists && data.Type != 0) ? SceneItem.ItemState.Update : SceneItem.ItemState.NoDownLoad;
                }
                else if (QueueState == 0 || QueueState == -1)
                {
                    TargetItem.State = SceneItem.ItemState.Waiting;
                }
                else
                {
                    DownSceneController.Init.DownSceneItem = TargetItem;
                    TargetItem.State = SceneItem.ItemState.DownLoading;
                }
            }
            // Binding one tile per frame spreads thumbnail loading over several frames.
            yield return null;
        }
        IsSetItems = false;
        // Runs after all tiles are rebound, releasing assets that are no longer referenced.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Clicks on Waiting or DownLoading tiles do nothing.
    /// </summary>
    public void Item_Click(GameObject Item)
    {
        SceneItem TargetItem = Item.GetComponent<SceneItem>();
        if (TargetItem.State == SceneItem.ItemState.DownLoaded)
        {
            //加载
            if (TargetItem.Data.Type == 0)
            {//普通场景
                LoadScene(Item);
            }
            else
            {
                StartCoroutine(OpenHX(Item));
            }
        }
        else if (TargetItem.State == SceneItem.ItemState.Update || TargetItem.State == SceneItem.ItemState.NoDownLoad)
        {
            LoadSceneFile(Item);
        }
    }
    private void LoadSceneFile(GameObject Item)
    {
        SceneItem TargetItem = Item.GetComponent<SceneItem>();
        string ItemName = Item.name;
        string number = TargetItem.Data.Scene_Number;
        // The tile shows Waiting before it is queued. Type 0 scenes go to AddDown, and other types
        // are queued only when HXLayout has an entry for this ID.
        TargetItem.State = SceneItem.ItemState.Waiting;
        if (TargetItem.Data.Type == 0)
        {
            DownSceneController.Init.AddDown(ItemName, number);
        }
        else
        {
            if (GlobalClass.HXLayout.Contains(ItemName))
            {
                DownSceneController.Init.AddHXDown(ItemName, number);
            }
            else
            {
                UguiMessageBox.Show("提示", "缺少可用文件");
            }
        }
    }
    private void LoadScene(GameObject Item)
    {
        SceneItem TargetItem = Item.GetComponent<SceneItem>();
        string FilePath = GlobalClass.GetApp_FilePath() + "/" + TargetItem.Data.Scene_Path;
        string SceneNumber = TargetItem.Data.Scene_Number;
        // The scene's own file is loaded as a texture and handed to MainController as the default
        // background, together with the scene ID.
        Texture2D TextureItem = ImageTool.LoadTexture2DByPath(FilePath, true);
        TextureItem.name = SceneNumber;//动态编号，以场景编号为文件空间名
        MainController.DefaultBackGroud = TextureItem;
        MainController.SceneId = TargetItem.Data.Scene_ID;
        //通知服务器点击信息
        SendMessageToServer.SendSceneMessage(MainController.SceneId);

        //加载场景方案还原文件为空值，要与方案的数据还原区分开
        PlanController.ReductionPlanPath = string.Empty;
        // Remembers the current scene's name, then loads "DIY" additively so this scene stays
        // loaded underneath.
        GlobalClass.HideSceneName = SceneManager.GetActiveScene().name;
        SceneManager.LoadScene("DIY", LoadSceneMode.Additive);
    }

    private IEnumerator OpenHX(GameObject Item)
    {
        SceneItem TargetItem = Item.GetComponent<SceneItem>();
        string filePath = GlobalClass.GetApp_FilePath() + "/" + TargetItem.Data.Scene_Path;
        string Id = Item.name;
        string url = "file://" + GlobalClass.EscapeURL(filePath);
        string HXText = TargetItem.Data.Scene_Text;
        using (WWW LoadFile = new WWW(url))
        {
            yield return LoadFile;
            if (string.IsNullOrEmpty(LoadFile.error))
            {//没有异常
                ShowItem = Item;
                HXFile hxFile = PressData.DescSerialization<HXFile>(LoadFile.bytes);
                //创建组合数据
                GameObject NewHx = Instantiate(Resources.Load("HX/HXBase")) as GameObject;
                NewHx.name = Id;
                // Passing false keeps the prefab's local layout rather than its world position
                // under HXParent.
                NewHx.transform.SetParent(HXDetail.transform.Find("HXParent"), false);
                HXDetail.SetActive(true);
                NewHx.GetComponent<HXBase>().CreatBase(hxFile);
                HXDetail.transform.Find("Title").GetComponent<Text>().text = HXText;
                //通知服务器点击信息
                SendMessageToServer.SendSceneMessage(ShowItem.GetComponent<SceneItem>());
                ShowItem = null;
            }
            else
            {//有异常
                UguiMessageBox.Show("提示", "LoadSceneError:" + LoadFile.error);
            }
        }
    }
    /// <summary>
    /// 关闭详细
    /// </summary>
    public void CloseHXDetaile()
    {
        // Empties the HXParent container that OpenHX fills, then hides the panel and blanks its
        // title; ILoadItems calls this before showing a new page.
        GlobalClass.ClearList(HXDetail.transform.Find("HXParent").GetComponent<RectTransform>());
        HXDetail.SetActive(false);
        HXDetail.transform.Find("Title").GetComponent<Text>().text = string.Empty;
    }

    public void Delete_Click(GameObject Item)
    {
        // Deletion runs only if the user confirms. The "AllScene" page keeps the tile and resets
        // it to NoDownLoad, and other pages remove the tile through DeleteItem. Any exception
        // during deletion shows a failure message. The pointer-exit event below is sent as soon as
        // Show returns.
        UguiMessageBox.Show("提示", "您确定要删除该场景文件吗", UguiMessageButtonStyle.OkAndCanel, MessageButton =>
        {
            if (MessageButton == UguiMessageButton.Ok)
            {
                try
                {
                    SceneItem TargetItem = Item.GetComponent<SceneItem>();
                    string FilePath = GlobalClass.GetApp_FilePath() + "/" + TargetItem.Data.Scene_Path;
                    if (File.Exists(FilePath))
                    {
                        File.Delete(FilePath);
                    }
                    if (Type == "AllScene")
                    {
                        TargetItem.State = SceneItem.ItemState.NoDownLoad;
                    }
                    else
                    {
                        DeleteItem(Item);
                    }
                }
                catch
                {
                    UguiMessageBox.Show("提示", "删除失败");
                }
            }
        });
        //强制取消Item高亮状态
        ExecuteEvents.Execute<IPointerExitHandler>(Item, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);

    }
    /// <summary>
    /// 第一项不函被激活按钮时调用的方法
    /// </summary>
    /// <param name="Item"></param>
    public override void DeleteFirstItem(GameObject Item)
    {
        ClearItem(Item);
    }
    /// <summary>
    /// 删除项目时的更新过程
    /// </summary>
    /// <param name="index"></param>
    public override void DeleteUpdateItems(int index, int ItemsIndex)
    {
        // The cleared tile is moved to the end so the grid shifts the following tiles up.
        // GameObjectItems is then rebuilt from the new child order.
        ClearItem(GameObjectItems[index]);
        GameObjectItems[index].transform.SetAsLastSibling();
        for (int i = 0; i < pageItems; i++)
        {
            GameObjectItems[i] = List.GetChild(i).gameObject;
        }
        // The freed last slot takes the data item pageItems - index - 1 past ItemsIndex. For
        // example, with pageItems 12, index 5 and ItemsIndex 29 it takes Items[35]. If that is
        // past the end, the slot stays cleared and hidden.
        if (ItemsIndex + (pageItems - index - 1) < Items.Count)
        {
            SceneData data = (SceneData)Items[ItemsIndex + (pageItems - index - 1)];
            SceneItem NewItem = GameObjectItems[pageItems - 1].GetComponent<SceneItem>();
            NewItem.Data = data;
            bool FileExists = File.Exists(GlobalClass.GetApp_FilePath() + "/" + data.Scene_Path);
            // Uses the ILoadItems rule without the queue lookup, so a refilled tile is DownLoaded,
            // Update or NoDownLoad, never Waiting or DownLoading.
            NewItem.State = FileExists && (data.Type == 0 || Type == "DownLoad" || SceneItem.GetFileDownComplete(data.Scene_ID)) ? SceneItem.ItemState.DownLoaded : FileExists ? SceneItem.ItemState.Update : SceneItem.ItemState.NoDownLoad;
        }
    }
    public void UpdateItem(GameObject Item)
    {
        // Re-queues the scene exactly like a first download.
        LoadSceneFile(Item);
    }
    /// <summary>
    /// 场景缩略图放大显示
    /// </summary>
    /// <param name="Item"></param>
    public void ShowBigImage(GameObject Item)
    {
        string Id = Item.name;
        SceneItem TargetItem = Item.GetComponent<SceneItem>();
        // Large images are cached in the temp folder as the scene ID plus ".jpg". A cached file is
        // shown directly, and only a miss goes to the server.
        string filePath = GlobalClass.GetApp_Temp() + "/" + Id + ".jpg";
        if (File.Exists(filePath))
        {
            uguiShowProduct.Show("file://" + GlobalClass.EscapeURL(filePath), TargetItem.UISceneNumberText.text);

        }
        else
        {
            LoadBigImage(Id, filePath, TargetItem.UISceneNumberText.text);
        }
        //强制取消Item高亮状态
        ExecuteEvents.Execute<IPointerExitHandler>(Item, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);

    }
    private void LoadBigImage(string Id, string ImagePath, string TitleText)
    {
        // Posts a=showsceneimage with the scene ID to NetworkApi while a waiting box tracks the
        // request.
        WWWForm Form = new WWWForm();
        Form.AddField("a", "showsceneimage");
        Form.AddField("sceneid", Id);
        WWW Request = new WWW(GlobalClass.NetworkApi, Form);
        UguiWaitingBox.Show("获取数据...", Request, WWWResult =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                // A literal "null" body means the server has no image. Any other body is taken as
                // the image bytes.
                if (WWWResult.text == "null")
                {
                    UguiMessageBox.Show("提示", "没有找到文件");
                }
                else
                {
                    try
                    {
                        // Writes the bytes to the cache path so the next ShowBigImage call finds
                        // the file.
                        File.WriteAllBytes(ImagePath, WWWResult.bytes);
                        uguiShowProduct.Show("file://" + GlobalClass.EscapeURL(ImagePath), TitleText);
                    }
                    catch
                    {
                        UguiMessageBox.Show("提示", "文件获取失败");
                    }
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "文件获取失败,请检查网络连接");
            }
        });
    }
    public void Collection_ValueChange(GameObject Item)
    {
        //强制取消Item高亮状态
        ExecuteEvents.Execute<IPointerExitHandler>(Item, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
        // Toggle changes made by ILoadItems are ignored, so only user clicks edit favorites.
        if (IsSetItems == false)
        {
            SceneItem TargetItem = Item.GetComponent<SceneItem>();
            string Id = Item.name;
            if (TargetItem.Collection.isOn)
            {
                // The notice appears only when FavoritesEdit reports success.
                if (SceneFavorites.Init.FavoritesEdit(Id, true))
                {
                    UguiNoticeBox.Show("已添加到收藏");
                }
            }
            else
            {
                if (SceneFavorites.Init.FavoritesEdit(Id, false))
                {
                    // On the favorites page, a successfully removed favorite also leaves the list.
                    if (Type == "Favorites")
                    {
                        DeleteItem(Item);
                    }
                }
            }
        }
    }
}
