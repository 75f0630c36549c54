/*
 * Shows saved design plans as pages of reused row objects and handles paging, deleting, restoring
 * a plan into the DIY level and sharing its scene image. Awake fits the page size to the screen.
 * SetItems stores all plans, and CreatList fills one page through the SetList coroutine. SetList
 * names each row "id*name", and the row buttons split that name to find their plan. IsNextOrPro is
 * false while a page loads or slides and true once SetList ends, which gates swipe paging. Sharing
 * sets ShareImagePath and opens SharePanel, and Update closes the panel on a click elsewhere.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using System.Collections.Generic;
using System.IO;
using System.Data;
using ElicitIce;

/// <summary>
/// One saved plan as listed. Plan_Path is the plan folder, which holds SceneImage.jpg and has a
/// .zip of the same name next to it.
/// </summary>
public struct PlanItem
{
    public string Plan_Id;      //方案ID
    public string Plan_Name;    //方案名字
    public string Scene_Id;     //使用场景ID
    public string Scene_Title;  //使用场景名字
    public string Plan_Path;    //方案保存路径
    public string Plan_Time;    //方案保存时间

    public PlanItem(string plan_id, string plan_name,string scene_id,string scene_title, string plan_path, string plan_time)
    {
        this.Plan_Id = plan_id;
        this.Plan_Name = plan_name;
        this.Scene_Id = scene_id;
        this.Scene_Title = scene_title;
        this.Plan_Path = plan_path;
        this.Plan_Time = plan_time;
    }
}
public class PlanList : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public RectTransform PList;     //列表
    public Text PageSumText;        //总页数
    public Text PageIndexText;      //当前页

    private int pageSum;                      //总页数

    private GameObject[] ObjcetList;           //item物体

    public string ShareImagePath;       //分享图片路径

    public GameObject SharePanel;       //分享面板

    private bool IsNextOrPro;           //动画播放中还是播放完成可以开始加载下一页  true播放完成 false播放中

    float oldx; //开始滑动底部X轴

    float newx;  //停止滑动底部X轴

    public Button NextBtn;     //下一页按钮

    public Button ProBtn;      //上一页按钮

    /// <summary>
    /// Holds PlanItem values for every plan; each page is a slice of it.
    /// </summary>
    ArrayList Items = new ArrayList();

    int pageCount = 5;                  //固定行数
    int pageIndex = 1; //现在页码1


    private RaycastHit2D hit;

    void Awake()
    {
        // Rows that fit are the scaled scene height minus the list's top and bottom insets and
        // 200, divided by 105 and rounded down. For example, a height of 1280 with insets of 100
        // and 80 gives (1280-180-200)/105 = 8.57, so 8 rows.
        int itemCount = Mathf.FloorToInt((GlobeClass.GetScaleSceneHeight() - Mathf.Abs(PList.GetComponent<RectTransform>().offsetMax.y) - Mathf.Abs(PList.GetComponent<RectTransform>().offsetMin.y) - 200) / 105);
        pageCount = itemCount;
        ObjcetList = new GameObject[pageCount];
        // Rows beyond pageCount are destroyed. PList must already hold at least pageCount children
        // for the next loop.
        for (int i = pageCount; i < PList.childCount; i++)
        {
            Destroy(PList.GetChild(i).gameObject);
        }

        ObjcetList = new GameObject[pageCount];

        for (int i = 0; i < pageCount; i++)
        {
            ObjcetList[i] = PList.GetChild(i).gameObject;
        }

        ClearList();
    }


    // Use this for initialization
    void Start()
    {

        // Registers this GameObject by name for the sharing SDK's callbacks. The same WeChat
        // settings are then applied to both chat and timeline sharing.
        cn.sharesdk.unity3d.ShareSDK.setCallbackObjectName(gameObject.name);
        cn.sharesdk.unity3d.ShareSDK.open("YOUR_SHARESDK_APP_KEY");
        Hashtable wechatConf = new Hashtable();
        wechatConf.Add("app_id", "YOUR_WECHAT_APP_ID");
        cn.sharesdk.unity3d.ShareSDK.setPlatformConfig(cn.sharesdk.unity3d.PlatformType.WeChatSession, wechatConf);
        cn.sharesdk.unity3d.ShareSDK.setPlatformConfig(cn.sharesdk.unity3d.PlatformType.WeChatTimeline, wechatConf);

    }



    /// <summary>
    /// 开始滑动初始化
    /// </summary>
    /// <param name="eventData"></param>
    public void OnBeginDrag(PointerEventData eventData)
    {
        oldx = eventData.position.x;
    }

    /// <summary>
    /// 滑动中
    /// </summary>
    /// <param name="eventData"></param>
    public void OnDrag(PointerEventData eventData)
    {
    }

    /// <summary>
    /// 停止滑动
    /// </summary>
    /// <param name="eventData"></param>
    public void OnEndDrag(PointerEventData eventData)
    {
        // Swipes are ignored until the current page has loaded. A move of more than 20 pixels to
        // the right goes back a page, and more than 20 to the left goes forward. For example,
        // moving from x=300 to x=250 gives 50, so NextPage runs.
        if (IsNextOrPro)
        {
            newx = eventData.position.x;

            if (oldx - newx < -20)
            {
                ProPage();
            }
            else if (oldx - newx > 20)
            {
                NextPage();
            }
        }
    }


    void Update()
    {
        // While the share panel is open, a press closes it and clears the share path if the
        // 10-unit ray from the main camera hits nothing or hits an object not named ShareBox.
        if (SharePanel.activeSelf && Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            Physics.Raycast(ray, out hit, 10);
            if (hit.collider == null)
            {
                SharePanel.SetActive(false);
                ShareImagePath = string.Empty;
                return;
            }

            if (hit.collider.gameObject.name != "ShareBox")
            {
                SharePanel.SetActive(false);
                ShareImagePath = string.Empty;
                return;
            }
        }
    }



    public void SetItems(ArrayList list)
    {
        // Stopping coroutines keeps an earlier page load from finishing and setting IsNextOrPro
        // back to true.
        IsNextOrPro = false;
        StopAllCoroutines();
        Items = list;

        // The page count rounds up. For example, 12 plans at 5 per page gives 12/5 = 2, plus 1 for
        // the remainder, so 3 pages; an empty list gives 0.
        pageSum = list.Count / pageCount;
        if (list.Count % pageCount > 0)
        {
            pageSum++;
        }
        CreatList(1);
    }

    //生成方案ITEM
    void CreatList(int Index)
    {
        PageSumText.text = string.Format("共{0}页", pageSum);
        PageIndexText.text = Index.ToString();
        pageIndex = Index;
        // With no pages, both buttons are disabled and the index text still reads 1. Otherwise
        // Next is disabled on the last page and Previous on the first.
        if (pageSum == 0)
        {
            NextBtn.GetComponent<Button>().interactable = false;
            ProBtn.GetComponent<Button>().interactable = false;
        }
        else
        {
            NextBtn.GetComponent<Button>().interactable = true;
            ProBtn.GetComponent<Button>().interactable = true;
            if (pageIndex == pageSum)
            {
                NextBtn.GetComponent<Button>().interactable = false;
            }

            if (pageIndex == 1)
            {
                ProBtn.GetComponent<Button>().interactable = false;
            }
        }


        // Stopping a running SetList before clearing keeps it from writing old plans into the new
        // page's rows.
        StopAllCoroutines();
        ClearList();
        ArrayList templist = new ArrayList();

        // Takes items (Index-1)*pageCount up to Index*pageCount, exclusive. For example, page 2 at
        // 5 per page takes items 5 to 9, or fewer on a short last page.
        for (int i = (Index - 1) * pageCount; i < Index * pageCount; i++)
        {
            if (i < Items.Count)
            {

                templist.Add(Items[i]);
            }
            else
            {
                break;
            }
        }

        StartCoroutine(SetList(templist));

    }


    //设置列表
    IEnumerator SetList(ArrayList templist)
    {
        yield return 0;
        WWW LoadTexture = null;

        // pindex advances only when an image loads. A plan whose SceneImage.jpg fails is left out,
        // and later plans move up without a gap. The shown number is i+1, the position within this
        // page, so it restarts at 1 on every page.
        int pindex = 0;
        for (int i = 0; i < templist.Count; i++)
        {
            PlanItem item = (PlanItem)templist[i];

            LoadTexture = new WWW("file://" + item.Plan_Path + "/SceneImage.jpg");
            yield return LoadTexture;
            if (string.IsNullOrEmpty(LoadTexture.error))
            {
                ObjcetList[pindex].transform.Find("PlanImage").GetComponent<Image>().sprite = GlobeClass.CreatSprite(LoadTexture.texture, 120, 90);
                // DeleteItem, RestorePlan, SharePlanImage and the plan controller all split this
                // "id*name" name on '*'.
                ObjcetList[pindex].name = item.Plan_Id + "*" + item.Plan_Name;
                ObjcetList[pindex].transform.Find("PlanNumber").GetComponent<Text>().text = "方案：" + (i + 1).ToString();
                ObjcetList[pindex].transform.Find("SceneTitle").GetComponent<Text>().text = item.Scene_Title;
                ObjcetList[pindex].transform.Find("PlanTime").GetComponent<Text>().text = item.Plan_Time;
                ObjcetList[pindex].SetActive(true);

                pindex++;
            }
            else
            {
                Debug.Log(LoadTexture.error);
            }
        }

        LoadTexture = null;
        IsNextOrPro = true;
        Resources.UnloadUnusedAssets();
    }


    /// <summary>
    /// 下一页
    /// </summary>
    public void NextPage()
    {
        if (pageIndex + 1 <= pageSum)
        {
            IsNextOrPro = false;
            NextBtn.interactable = false;
            ProBtn.interactable = false;
            // Slides the list 900 units left over 0.3 s, then builds the next page and snaps the
            // list back to x=0 with a zero-length tween. Both buttons stay disabled until
            // CreatList sets them for the new page.
            PList.transform.DOLocalMoveX(-900, 0.3f, true).
            OnComplete(delegate(){
                CreatList(pageIndex + 1);
                PList.transform.DOLocalMoveX(0, 0, true);
            });
        }
    }


    /// <summary>
    /// 上一页
    /// </summary>
    public void ProPage()
    {
        if (pageIndex - 1 >= 1)
        {
            IsNextOrPro = false;
            NextBtn.interactable = false;
            ProBtn.interactable = false;
            // Mirrors NextPage: slides right and loads the previous page.
            PList.transform.DOLocalMoveX(900, 0.3f, true).
            OnComplete(delegate(){
                CreatList(pageIndex - 1);
                PList.transform.DOLocalMoveX(0, 0, true);
            });
        }
    }



    //删除方案
    public void DeleteItem(Button Btn)
    {
        // Runs only after the user confirms. The plan is found by the name part of the row's
        // "id*name", and only the first match is handled.
        UguiMessageBox.Show("提示", "您确定要删除该方案吗", UguiMessageButtonStyle.OkAndCanel, delegate(UguiMessageButton Ubtn)
        {
            if (Ubtn == UguiMessageButton.Ok)
            {
                string plan_name = Btn.transform.parent.name.Split('*')[1];

                for (int i = 0; i < Items.Count; i++)
                {
                    PlanItem item = (PlanItem)Items[i];

                    if (item.Plan_Name == plan_name)
                    {
                        // The list entry is removed, the page count recomputed, and the folder and
                        // .zip deleted only if DeletePlan returns true.
                        if (UserDataHelper.DeletePlan(plan_name))
                        {
                            Items.RemoveAt(i);
                            pageSum = Items.Count / pageCount;
                            if (Items.Count % pageCount > 0)
                            {
                                pageSum++;
                            }

                            string Targetpath = item.Plan_Path;
                            string zippath = item.Plan_Path + ".zip";

                            if (Directory.Exists(Targetpath))
                                Directory.Delete(Targetpath, true);

                            if (File.Exists(zippath))
                                File.Delete(zippath);


                            // With more than pageCount plans left, the current page stays if
                            // count/pageCount exceeds pageIndex-1; otherwise the previous page is
                            // shown. For example, 10 plans on page 3 gives 2 > 2, false, so page
                            // 2; 11 plans gives 2.2 > 2, so page 3 stays. With pageCount or fewer
                            // plans left, page 1 is shown.
                            if ((float)Items.Count / (float)pageCount > 1)
                            {
                                if ((float)Items.Count / (float)pageCount > pageIndex - 1)
                                {
                                    CreatList(pageIndex);
                                }
                                else
                                {
                                    CreatList(pageIndex - 1);
                                }
                            }
                            else
                            {
                                CreatList(1);
                            }
                        }
                        else
                        {
                            UguiMessageBox.Show("提示", "删除方案失败，请重试");
                        }
                        break;
                    }
                }
                Resources.UnloadUnusedAssets();
            }
        });
    }


    //云装修
    public void RestorePlan(Button Btn)
    {
        // The plan folder path is set from the name part before the plan is matched by its id
        // part.
        PlanController.ReductionPlanPath = GlobeClass.GetUserPlan_Path() + "/" + Btn.transform.parent.name.Split('*')[1];

        for (int i = 0; i < Items.Count; i++)
        {
            PlanItem item = (PlanItem)Items[i];
            if (item.Plan_Id == Btn.transform.parent.name.Split('*')[0])
            {

                // A scene title of "self" marks a plan with its own background. No scene id is
                // kept, and BackGroud.jpg is loaded from the plan folder.
                if(item.Scene_Title == "self")
                {
                    MainController.SceneId = string.Empty;
                    MainController.DefaultBackGroud = GlobeClass.LoadTextureByPath(PlanController.ReductionPlanPath + "/BackGroud.jpg");
                    Application.LoadLevel("DIY");
                    break;
                }
                else
                {
                    // Otherwise the scene row is looked up by scene id, and at least one row is
                    // expected. If the scene file is not on disk, the user is told to download it
                    // and the DIY level is not loaded.
                    DataTable Scenedatatable = DataHelper.SelectSceneBySceneId(item.Scene_Id);

                    string Targetpath = GlobeClass.GetScene_Path() + "/" + Scenedatatable.Rows[0]["scene_path"].ToString();
                    if (File.Exists(Targetpath))
                    {
                        MainController.SceneId = item.Scene_Id;
                        MainController.DefaultBackGroud = GlobeClass.LoadTextureByPath(Targetpath);
                        MainController.DefaultBackGroud.name = Scenedatatable.Rows[0]["scene_title"].ToString();
                        Application.LoadLevel("DIY");
                        break;
                    }
                    else
                    {
                        UguiMessageBox.Show("提示", "您暂未下载该场景文件，请去下载！");
                        break;
                    }
                }

               
            }
        }
    }




    //清空方案列表
    void ClearList()
    {
        // Resets each row to hidden, named "object", with empty texts and no image.
        for (int i = 0; i < ObjcetList.Length; i++)
        {
            ObjcetList[i].SetActive(false);
            ObjcetList[i].name = "object";
            ObjcetList[i].transform.Find("PlanNumber").GetComponent<Text>().text = string.Empty;
            ObjcetList[i].transform.Find("SceneTitle").GetComponent<Text>().text = string.Empty;
            ObjcetList[i].transform.Find("PlanTime").GetComponent<Text>().text = string.Empty;
            ObjcetList[i].transform.Find("PlanImage").GetComponent<Image>().sprite = null;
        }
        Resources.UnloadUnusedAssets();
    }

    //分享图片
    public void SharePlanImage(Button Btn)
    {
        string plan_name = Btn.transform.parent.name.Split('*')[1];
        // The path is built from the plan name, not from Plan_Path, and is kept until Update
        // closes the panel.
        ShareImagePath = GlobeClass.GetUserPlan_Path() + "/" + plan_name + "/SceneImage.jpg";
        ShareShow();
    }


    //分享
    private void ShareShow()
    {
        SharePanel.SetActive(true);
    }

    /// <summary>
    /// 分享按钮点击事件
    /// </summary>
    public void Share_Click(Button Btn)
    {
        Hashtable content = new Hashtable();
        content["image"] = ShareImagePath;
        content["title"] = "我在灯饰方案助手自定义了一个装修风格，快来看看吧！<http://www.lightplanner.example>";
        content["type"] = 1.ToString();
        var shareURLresultEvent = new cn.sharesdk.unity3d.ShareResultEvent(ShareResultHandler);


        // Only buttons named WeChatSession or WeChatTimeline share; any other name does nothing.
        switch (Btn.name)
        {
            case "WeChatSession":
                {
                    cn.sharesdk.unity3d.ShareSDK.shareContent(cn.sharesdk.unity3d.PlatformType.WeChatSession, content, shareURLresultEvent);
                }
                break;
            case "WeChatTimeline":
                {
                    cn.sharesdk.unity3d.ShareSDK.shareContent(cn.sharesdk.unity3d.PlatformType.WeChatTimeline, content, shareURLresultEvent);
                }
                break;
        }
    }

    void ShareResultHandler(cn.sharesdk.unity3d.ResponseState state, cn.sharesdk.unity3d.PlatformType type, Hashtable shareInfo, Hashtable error, bool end)
    {
        // Only success and failure show a message; other states are ignored.
        if (state == cn.sharesdk.unity3d.ResponseState.Success)
        {
            UguiMessageBox.Show("提示", "分享成功");
        }
        else if (state == cn.sharesdk.unity3d.ResponseState.Fail)
        {
            UguiMessageBox.Show("提示", "分享失败:" + error["error_code"] + ";" + error["error_msg"]);
        }
    }
}
