using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 界面列表管理--方案
/// </summary>
public class PlanPage : PageListBase
{
    /// <summary>
    /// 分享图片路径
    /// </summary>
    public string ShareImagePath;

    /// <summary>
    /// 预览项目高度
    /// </summary>
    public float ItemHeight = 100f;

    /// <summary>
    /// Same rule as the order list: usable height is the scaled canvas height minus both offsets
    /// and 80, raised to at least one row. Example: 600 usable with ItemHeight 100 gives 6 rows and
    /// a spacing of 0.
    /// </summary>
    public override void AdaptiveScreen()
    {
        VerticalLayoutGroup listVerticalLayoutGroup = List.GetComponent<VerticalLayoutGroup>();

        float screenScaleHeight = UICanvesScaler.GetScaleHeight() - Mathf.Abs(base.GetComponent<RectTransform>().offsetMax.y) - Mathf.Abs(base.GetComponent<RectTransform>().offsetMin.y) - 80;

        //至少有一个条目
        if (screenScaleHeight < ItemHeight)
        {
            screenScaleHeight = ItemHeight;
        }

        //计算出可以放项目的个数
        int itemCount = Mathf.FloorToInt(screenScaleHeight / ItemHeight);

        //让条目间的空白间距平均
        float _spacing = 0;
        if (itemCount > 1)
        {
            _spacing = (screenScaleHeight - itemCount * ItemHeight - listVerticalLayoutGroup.padding.top - listVerticalLayoutGroup.padding.bottom) / (itemCount - 1);
        }
        if (_spacing > 20)
        {
            _spacing = 20f;
        }
        listVerticalLayoutGroup.spacing = _spacing;
        pageItems = itemCount;
    }
    /// <summary>
    /// 收回Item到对象池
    /// </summary>
    /// <param name="Item"></param>
    public override void ClearItem(GameObject Item)
    {
        // Texts and sprite are blanked so a reused slot shows nothing of the removed plan.
        Item.SetActive(false);
        Item.name = "object";
        Item.transform.Find("PlanNumber").GetComponent<Text>().text = string.Empty;
        Item.transform.Find("SceneNumber").GetComponent<Text>().text = string.Empty;
        Item.transform.Find("PlanTime").GetComponent<Text>().text = string.Empty;
        Item.transform.Find("PlanImage").GetComponent<Image>().sprite = null;
    }

    public override void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        // Duration comes from the base's AnimSpeed rather than a fixed value.
        List.GetComponent<RectTransform>().DOLocalMoveX(-900f, AnimSpeed, false).OnComplete(delegate
        {
            Complete();
        });
    }

    public override void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        List.GetComponent<RectTransform>().DOLocalMoveX(900f, AnimSpeed, false).OnComplete(delegate
        {
            Complete();
        });
    }


    #region 创建项目
    public override void SetPageOrItems(ArrayList Items)
    {
        // Started by name, so it can also be stopped with the name "ILoadItems".
        StartCoroutine("ILoadItems", Items);
    }
    private IEnumerator ILoadItems(ArrayList Items)
    {
        WWW LoadTexture = null;
        for (int i = 0; i < Items.Count; i++)
        {
            PlanData temp = (PlanData)Items[i];
            LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(temp.Plan_Path + "/SceneImage.jpg"));
            yield return LoadTexture;
            if (string.IsNullOrEmpty(LoadTexture.error))
            {
                GameObjectItems[i].transform.Find("PlanImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 160, 90, true, true);
            }
            else
            {
                // A missing thumbnail is only logged, and the row is still filled and shown.
                Debug.Log(LoadTexture.error);
            }
            LoadTexture.Dispose();
            // Delete_Click, RestorePlan, SharePlanImage and PlanProgramList later split this
            // '*'-joined name to recover the id and name.
            GameObjectItems[i].name = temp.Plan_Id + "*" + temp.Plan_Name;
            // The number shown is the row's 1-based position on the page, not an id.
            GameObjectItems[i].transform.Find("PlanNumber").GetComponent<Text>().text = ("方案：" + (i + 1));
            GameObjectItems[i].transform.Find("SceneNumber").GetComponent<Text>().text = temp.Scene_Number;
            // Users whose Role is "5" get the share and submit buttons disabled.
            if (UserDataHelper.Role == "5")
            {
                GameObjectItems[i].transform.Find("ProductShare").GetComponent<Button>().interactable = false;
                GameObjectItems[i].transform.Find("Sumbit").GetComponent<Button>().interactable = false;
            }
            GameObjectItems[i].transform.Find("PlanTime").GetComponent<Text>().text = temp.Plan_Time;
            GameObjectItems[i].SetActive(true);
        }
        LoadTexture = null;
        if (ColliderGamgObject != null)
        {
            ColliderGamgObject.SetActive(false);
        }
        Resources.UnloadUnusedAssets();
    }
    #endregion

    #region 删除项目
    /// <summary>
    /// 删除项目
    /// </summary>
    /// <param name="Item"></param>
    public void Delete_Click(GameObject Item)
    {
        UguiMessageBox.Show("提示", "您确定要删除该方案吗", UguiMessageButtonStyle.OkAndCanel, delegate (UguiMessageButton Ubtn)
         {
             if (Ubtn == UguiMessageButton.Ok)
             {
                 // Index 1 of the split name is the plan name. The folder path is read before the
                 // row is removed.
                 string Plan_Name = Item.name.Split('*')[1];
                 int index = GetIndexInItems(Item);
                 PlanData temp = (PlanData)Items[index];
                 string dirPath = temp.Plan_Path;
                 // The folder is deleted, and the row removed, only when the plan record is
                 // deleted.
                 if (UserDataHelper.DeletePlan(Plan_Name))
                 {
                     if (Directory.Exists(dirPath))
                         Directory.Delete(dirPath, true);
                     DeleteItem(Item);
                 }
                 else
                 {
                     UguiMessageBox.Show("提示", "删除方案失败，请重试");
                 }
                 Resources.UnloadUnusedAssets();
             }
         });
    }
    #endregion

    #region 刷新项目
    /// <summary>
    /// 当删除页最前面的Item执行
    /// </summary>
    /// <param name="Item"></param>
    public override void DeleteFirstItem(GameObject Item)
    {
        ClearItem(Item);
    }

    /// <summary>
    /// 当删除页的时候刷新页面
    /// </summary>
    public override void DeleteUpdateItems(int index, int ItemsIndex)
    {
        // Each slot copies its name, texts and sprite from the slot below, so no data is reread
        // except for the last slot. Labels are renumbered as slot + 1.
        for (int slot = index; slot < pageItems; slot++)
        {
            //判断数据库的项目是否已经全部加载到界面
            if (ItemsIndex < Items.Count)
            {
                if (slot < pageItems - 1)
                {
                    GameObjectItems[slot].name = GameObjectItems[slot + 1].name;
                    GameObjectItems[slot].transform.Find("PlanNumber").GetComponent<Text>().text = ("方案：" + (slot + 1));
                    GameObjectItems[slot].transform.Find("SceneNumber").GetComponent<Text>().text = GameObjectItems[slot + 1].transform.Find("SceneNumber").GetComponent<Text>().text;
                    GameObjectItems[slot].transform.Find("PlanTime").GetComponent<Text>().text = GameObjectItems[slot + 1].transform.Find("PlanTime").GetComponent<Text>().text;
                    GameObjectItems[slot].transform.Find("PlanImage").GetComponent<Image>().sprite = GameObjectItems[slot + 1].transform.Find("PlanImage").GetComponent<Image>().sprite;
                    GameObjectItems[slot].SetActive(true);
                }
                else
                {
                    StartCoroutine(IDeleteUpdateItems(ItemsIndex));
                }
            }
            else
            {
                // Out of entries: this slot is emptied and the loop stops.
                ClearItem(GameObjectItems[slot]);
                break;
            }
            ItemsIndex++;
        }
    }

    private IEnumerator IDeleteUpdateItems(int ItemIndex)
    {
        PlanData temp = (PlanData)Items[ItemIndex];
        GameObjectItems[pageItems - 1].name = temp.Plan_Id + "*" + temp.Plan_Name;
        // Texts are set and the row shown before the image arrives, so until then it keeps
        // whatever sprite it had.
        GameObjectItems[pageItems - 1].transform.Find("PlanNumber").GetComponent<Text>().text = ("方案：" + pageItems);
        GameObjectItems[pageItems - 1].transform.Find("SceneNumber").GetComponent<Text>().text = temp.Scene_Number;
        GameObjectItems[pageItems - 1].transform.Find("PlanTime").GetComponent<Text>().text = temp.Plan_Time;
        GameObjectItems[pageItems - 1].SetActive(true);
        yield return null;
        WWW LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(temp.Plan_Path + "/SceneImage.jpg"));
        yield return LoadTexture;
        if (string.IsNullOrEmpty(LoadTexture.error))
        {
            // Keeps the aspect ratio at height 90, so a 1920 by 1080 image gives 1920 × 90 / 1080
            // = 160.
            var width = Mathf.FloorToInt((float)LoadTexture.texture.width * 90 / LoadTexture.texture.height);
            GameObjectItems[pageItems - 1].transform.Find("PlanImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, width, 90, true, true);
        }
    }
    #endregion

    /// <summary>
    /// 恢复方案
    /// </summary>
    /// <param name="Item"></param>
    public void RestorePlan(GameObject Item)
    {
        MainController.IsLoadModeAdditive = true;
        // The path is set from the plan name before the matching entry is found.
        PlanController.ReductionPlanPath = GlobalClass.GetUserPlan_Path() + "/" + Item.name.Split('*')[1];
        for (int i = 0; i < Items.Count; i++)
        {
            PlanData temp = (PlanData)Items[i];
            // Matching uses Plan_Id, the first part of the slot name, and stops at the first
            // match.
            if (temp.Plan_Id == Item.name.Split('*')[0])
            {
                // "Self" plans need BackGroud.jpg in their own folder. Without it, a lost-file
                // message is shown and no scene loads.
                if (temp.Scene_Number == "Self")
                {
                    MainController.SceneId = "Self";
                    if (File.Exists(PlanController.ReductionPlanPath + "/BackGroud.jpg"))
                    {
                        MainController.DefaultBackGroud = ImageTool.LoadTexture2DByPath(PlanController.ReductionPlanPath + "/BackGroud.jpg", true);
                        // The current scene's name is saved before "DIY" is loaded additively.
                        GlobalClass.HideSceneName = SceneManager.GetActiveScene().name;
                        SceneManager.LoadScene("DIY", LoadSceneMode.Additive);
                    }
                    else
                    {
                        UguiMessageBox.Show("提示", "该场景文件已经丢失！");
                    }
                }
                else if (temp.Scene_Number == "Default")
                {
                    // "Default" plans open with no background texture.
                    MainController.SceneId = "Default";
                    MainController.DefaultBackGroud = null;
                    GlobalClass.HideSceneName = SceneManager.GetActiveScene().name;
                    SceneManager.LoadScene("DIY", LoadSceneMode.Additive);
                }
                else
                {
                    // Any other value is treated as a scene id. The lookup's first row gives the
                    // file under the app folder and the texture name. A missing file means it is
                    // not downloaded.
                    DataTable sceneTable = DataHelper.SelectSceneBySceneId(temp.Scene_Id);
                    string Filepath = GlobalClass.GetApp_FilePath() + "/" + sceneTable.Rows[0]["scene_path"].ToString();
                    if (File.Exists(Filepath))
                    {
                        MainController.SceneId = temp.Scene_Id;
                        MainController.DefaultBackGroud = ImageTool.LoadTexture2DByPath(Filepath, true);
                        MainController.DefaultBackGroud.name = sceneTable.Rows[0]["scene_number"].ToString();
                        GlobalClass.HideSceneName = SceneManager.GetActiveScene().name;
                        SceneManager.LoadScene("DIY", LoadSceneMode.Additive);
                    }
                    else
                    {
                        UguiMessageBox.Show("提示", "您暂未下载该场景文件，请去下载！");
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// 分享方案
    /// </summary>
    /// <param name="Item"></param>
    public void SharePlanImage(GameObject Item)
    {
        // Every entry with a matching name gets a share request, not just the first.
        string Plan_Name = Item.name.Split('*')[1];
        for (int i = 0; i < Items.Count; i++)
        {
            PlanData pd = (PlanData)Items[i];
            if (pd.Plan_Name == Plan_Name)
            {
                ShareImagePath = pd.Plan_Path + "/SceneImage.jpg";
                 ShareController.CreatShare(ShareImagePath);
            }
        }
    }

}
