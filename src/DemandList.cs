/*
 * Shows the user's plans from the network API as a paged list built from a fixed set of reused row
 * objects, and opens a detail window for one plan. Awake works out the page size from the
 * available height and keeps that many children of DList as rows. GetDemands parses the XML reply
 * into DemandInformation items and passes them to SetItems, which computes the page count and
 * calls CreatDemand. CreatDemand sets the pager buttons and takes the page's slice, and the
 * SetDemand coroutine fills the rows and downloads each thumbnail. IsNextOrPro is cleared whenever
 * a page starts loading and set again when the current page finishes, so swipes and detail clicks
 * wait for it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Xml;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class DemandList : MonoBehaviour,IDragHandler,IEndDragHandler,IBeginDragHandler {

    /// <summary>
    /// Detail window. Its parts are found by path under Mask/Content, and it is shown in place of
    /// this list's parent.
    /// </summary>
    public Transform DemandWindows;

    /// <summary>
    /// The first pageCount children are the rows reused for every page. Extra children are
    /// destroyed in Awake, and the list is tweened sideways when the page changes.
    /// </summary>
    public RectTransform DList;//需求列表

    public Text PageSumText;//总页数

    public Text PageIndexText;//现在索引

    /// <summary>
    /// Ceiling of the item count over pageCount, so 11 items at 5 per page gives 3. It is 0 when
    /// there are no items.
    /// </summary>
    private int pageSum = 0;//总页数

    /// <summary>
    /// Gate for swipes and detail clicks. It is false while a page loads or slides, and true once
    /// SetDemand finishes the page it was started for.
    /// </summary>
    private bool IsNextOrPro = false;//是否可以点击翻页

    /// <summary>
    /// Pointer x at drag start. OnEndDrag compares it with the end x to choose the page direction.
    /// </summary>
    private float oldx = 0;//拖拽起始点位置

    private float newx = 0;//拖拽结束点位置

    public Button NextBtn;

    public Button ProBtn;

    public Text MessageText;

    /// <summary>
    /// Slot i shows the i-th item of the current page, so its length bounds how many items a page
    /// can show.
    /// </summary>
    private GameObject[] ObjcetList;

    public GameObject RefreshBtn;//刷新按键

    /// <summary>
    /// Items last passed to SetItems. DeleteItem removes entries from it in place.
    /// </summary>
    private ArrayList Items = new ArrayList(); //所有项列表

    /// <summary>
    /// Overwritten in Awake from the screen height, so an Inspector value only matters before Awake
    /// runs.
    /// </summary>
    public int pageCount = 5;//一页的需求项数量

    /// <summary>
    /// One-based page number. SetDemand compares its own page number against this to see whether
    /// the user has moved on.
    /// </summary>
    private int pageIndex = 1;//当前界面

    [NonSerialized]
    public string SceneImagePath = string.Empty;//方案图片路径

    void Awake()
    {             
        // Takes the height left after the parent's top and bottom offsets and a fixed 170, divides
        // it by 105 and rounds down. For example, a scaled height of 800 with offsets of 50 and 30
        // gives floor(550 / 105) = 5 rows per page.
        int pageNumber=Mathf.FloorToInt((GlobeClass.GetScaleSceneHeight() - Mathf.Abs(DList.parent.GetComponent<RectTransform>().offsetMax.y) - Mathf.Abs(DList.parent.GetComponent<RectTransform>().offsetMin.y) - 170) / 105);//修改为实际一页的数量  

        pageCount = pageNumber;

        ObjcetList = new GameObject[pageCount];

        // Destroy takes effect at the end of the frame, so the loop below can still read these
        // children. DList must already have at least pageCount children for the GetChild calls
        // below to succeed.
        for (int i = pageCount; i < DList.childCount; i++)
        {
            Destroy(DList.GetChild(i).gameObject);
        }

        for (int i = 0; i < pageCount; i++)
        {

            ObjcetList[i] = DList.GetChild(i).gameObject;
        }

        // Hides and blanks every row before Start fetches the first page.
        ClearList();//预清除列表
    }

    // Use this for initialization
	void Start () {

        // Runs after Awake has set pageCount and ObjcetList, which SetItems and CreatDemand rely
        // on.
        UpdateDemands();
	}

    /// <summary>
    /// 更新方案
    /// </summary>
    public void UpdateDemands()
    {
        StartCoroutine(GetDemands());
    }

    /// <summary>
    /// 获取方案
    /// </summary>
    private IEnumerator GetDemands()
    {
        // Hidden while the request is pending. SetDemand shows it again once a page is fully
        // loaded.
        RefreshBtn.SetActive(false);

        UguiWaitingBox.Show("获取数据中...");
        // Posts action getplan with the user's brand and name to the login API endpoint.
        WWWForm message = new WWWForm();
        message.AddField("a", "getplan");
        message.AddField("brandid", UserDataHelper.Brand);
        message.AddField("name", UserDataHelper.User_Name);
        WWW NetworkObject = new WWW(LoginController.NetworkApi, message);
        yield return NetworkObject;
        UguiWaitingBox.Close();
        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            XmlDocument XDT = new XmlDocument();
            XDT.LoadXml(NetworkObject.text);
            // The reply must have a root note element whose children each carry id, thumb, caseid,
            // status and detail attributes.
            XmlNodeList nodes = XDT.SelectSingleNode("note").ChildNodes;
            ArrayList Items = new ArrayList();
            foreach (XmlNode node in nodes)
            {
                string id = node.Attributes["id"].Value;
                string sceneimage = node.Attributes["thumb"].Value;
                string scenenumber = node.Attributes["caseid"].Value;
                string state = string.Empty;
                // Status 1 and 0 map to the two status labels. Any other value leaves state empty.
                switch (node.Attributes["status"].Value)
                {
                    case "1":
                        state = "已处理";
                        break;
                    case "0":
                        state = "未处理";
                        break;

                }
                // Product ids separated by '*'. GetDemandInformation splits them later.
                string products = node.Attributes["detail"].Value;
                DemandInformation Dif = new DemandInformation(id, sceneimage, scenenumber, state, products);               
                Items.Add(Dif);
            }
            SetItems(Items);
        }
        else
        {
            // On a network error, confirming starts this coroutine again. Cancelling leaves the
            // list unchanged and the refresh button hidden.
            UguiMessageBox.Show("提示", "网络连接错误，是否重试", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) =>
            {
                if (Ubtn == UguiMessageButton.Confirm)
                {
                    StartCoroutine(GetDemands());
                }
            });
        }
    }

    /// <summary>
    /// 设置方案
    /// </summary>
    public void SetItems(ArrayList list)
    {
        IsNextOrPro = false;
        // Stops every coroutine this component runs, so an earlier SetDemand can no longer write
        // rows from the previous list.
        StopAllCoroutines();//停止加载

        Items = list;

        // Ceiling division: 12 items at 5 per page gives 2, plus 1 for the remainder, so 3 pages.
        pageSum = list.Count / pageCount;

        if(list.Count % pageCount>0)
        {
            pageSum++;
        }

        // Reloads the page that was showing rather than page 1.
        CreatDemand(pageIndex);
    }

   

    /// <summary>
    /// 创建方案列表
    /// </summary>
    /// <param name="Index">页码</param>
    private void CreatDemand(int Index)
    {       
        PageSumText.text = string.Format("共{0}页", pageSum);//设置总页数
        PageIndexText.text = Index.ToString();//设置当前页数  
        pageIndex = Index;

       
        // With no items, both pager buttons are disabled. Otherwise both are enabled, then Next is
        // turned off on the last page and Previous on the first, so with a single page both end up
        // off.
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

        ClearList();

        ArrayList templist = new ArrayList();

        // Slice for a one-based page: page 2 at 5 per page takes indices 5 to 9, stopping early at
        // the end of Items.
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

        // Passes the page number so the coroutine can tell whether its page is still current after
        // each download returns.
        StartCoroutine(SetDemand(templist, pageIndex));
    }

    /// <summary>
    /// 设置方案列表
    /// </summary>
    private IEnumerator SetDemand(ArrayList templist, int PageNumber)
    {
        RefreshBtn.SetActive(false);

        MessageText.text = "加载中...";

        yield return 0;//等待上一步操作取消
        
        WWW LoadTexture = null;

        for (int i = 0; i < templist.Count; i++)
        {
            DemandInformation temp = (DemandInformation)templist[i];

            // Labels are written before the thumbnail request, but the row stays hidden unless the
            // loop reaches SetActive for it.
            ObjcetList[i].transform.FindChild("DemandNumber").GetComponent<Text>().text = temp.Demand_Number;

            ObjcetList[i].transform.FindChild("SceneNumber").GetComponent<Text>().text = "场景编号："+temp.Scene_Number;

            ObjcetList[i].transform.FindChild("State").GetComponent<Text>().text = temp.State;

            // DeleteDemand and ShowDemand read this name back from the clicked button's parent to
            // find the plan.
            ObjcetList[i].name = temp.Demand_Number;
            
            // Thumbnails download one at a time, and the user can page away during each yield.
            LoadTexture = new WWW(temp.Scene_Image);
            yield return LoadTexture;

            if (string.IsNullOrEmpty(LoadTexture.error))
            {
                // If the page changed during the download, the loop ends and leaves the remaining
                // rows to the newer page.
                if (PageNumber == pageIndex)
                {
                    // For example, a screen height of 1080 gives about 1.41, so the 260 by 200
                    // size is used. A height of 768 or less gives 130 by 100.
                    float Scale = Screen.height / 768.0f;

                    if (Scale <= 1)
                    {
                        ObjcetList[i].transform.Find("SceneImage").GetComponent<RawImage>().texture = GlobeClass.ApplyTextureByScale(LoadTexture.texture, 130, 100);
                    }
                    else
                    {
                        ObjcetList[i].transform.Find("SceneImage").GetComponent<RawImage>().texture = GlobeClass.ApplyTextureByScale(LoadTexture.texture, 260, 200);
                    }
                }
                else
                {
                    break;
                }
            }
            else if (PageNumber != pageIndex)
            {
                // A failed download for a page that is no longer current also ends the loop.
                break;
            }

            // Reached after a successful download on the current page, and after a failed download
            // while the page is still current; in the second case the row shows without a
            // thumbnail.
            ObjcetList[i].SetActive(true);
        }

       

        // Only the coroutine whose page is still showing reopens paging and the refresh button. A
        // superseded coroutine exits without touching them.
        if (PageNumber == pageIndex)
        {
            MessageText.text = string.Empty;

            LoadTexture = null;

            RefreshBtn.SetActive(true);

            IsNextOrPro = true;

            Resources.UnloadUnusedAssets();
        }
    }
    
    /// <summary>
    /// 开始拖拽
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        oldx = eventData.position.x;
    }

    /// <summary>
    /// 拖拽结束
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (IsNextOrPro)
        {
            newx = eventData.position.x;
            // oldx minus newx is positive for a leftward drag. A value above 20 goes to the next
            // page and one below -20 to the previous page, and smaller drags do nothing. For
            // example, start 500 and end 440 gives 60, so NextPage runs.
            if ((oldx - newx) < -20f)
            {
                ProPage();
            }
            else if ((oldx - newx) > 20f)
            {
                NextPage();
            }
        }
    }

    /// <summary>
    /// Left empty. Implementing IDragHandler makes this object the drag target that receives
    /// OnBeginDrag and OnEndDrag.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {

    }   

    /// <summary>
    /// 下一页
    /// </summary>
    public void NextPage()
    {
        // The bound keeps pageIndex within 1 to pageSum. The buttons and the gate stay closed
        // until SetDemand finishes the new page.
        if (pageIndex + 1 <= pageSum)
        {

            IsNextOrPro = false;

            NextBtn.interactable = false;
            ProBtn.interactable = false;

            // Tweens the list to local x -900 over 0.3 seconds, then builds the next page and
            // snaps the list back to x 0 with a zero-length tween. pageIndex is read when the
            // tween completes.
            DList.transform.DOLocalMoveX(-900, 0.3f).OnComplete(() => { CreatDemand(pageIndex + 1); DList.transform.DOLocalMoveX(0, 0f); });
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

            // Mirrors NextPage: tweens to x 900, then builds the previous page.
            DList.transform.DOLocalMoveX(900, 0.3f).OnComplete(() => { CreatDemand(pageIndex - 1); DList.transform.DOLocalMoveX(0, 0f); });
        }
    }

    public void DeleteDemand(Button Btn)
    {
        // The button sits inside a row whose name SetDemand set to the plan id.
        string DemandNumber = Btn.transform.parent.name;
        UguiMessageBox.Show("提示", "您确定要删除该需求吗", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton MessageButton) =>
        {
            if (MessageButton == UguiMessageButton.Confirm)
            {
                StartCoroutine(DeleteItem(DemandNumber));
            }
        });        
    }

    /// <summary>
    /// 删除方案
    /// </summary>
    private IEnumerator DeleteItem(string Demand_Number)
    {
        // Linear search by id. Only the first match is sent, and the loop ends after its reply
        // whatever the outcome.
        for (int i = 0; i < Items.Count; i++)
        {
            DemandInformation temp = (DemandInformation)Items[i];
            
            if (temp.Demand_Number == Demand_Number)
            {
                UguiWaitingBox.Show("删除中...");
                WWWForm message = new WWWForm();
                // Posts action delplan. Reply 1 removes the item locally and -1 reports failure;
                // any other text shows nothing.
                message.AddField("a", "delplan");
                message.AddField("id", Demand_Number);
                message.AddField("name", UserDataHelper.User_Name);
                WWW NetworkObject = new WWW(LoginController.NetworkApi, message);
                yield return NetworkObject;
                UguiWaitingBox.Close();
                if (string.IsNullOrEmpty(NetworkObject.error))
                {
                    switch (NetworkObject.text)
                    {
                        case "1":
                            Items.RemoveAt(i);
                            // Recomputes the page count with the same ceiling division as
                            // SetItems.
                            pageSum = Items.Count / pageCount;
                            if (Items.Count % pageCount > 0)
                            {
                                pageSum += 1;
                            }

                            // Picks the page to show after removal. With 7 items at 5 per page on
                            // page 2, 1.4 > 1 and 1.4 > 1, so page 2 is rebuilt. With 10 items on
                            // page 3, 2.0 is not above 2, so page 2 is shown. With 5 or fewer
                            // items, page 1 is shown.
                            if (((float)Items.Count / (float)pageCount) > 1.0f)
                            {
                                if (((float)Items.Count / (float)pageCount) > (pageIndex - 1))
                                {
                                    CreatDemand(pageIndex);
                                }
                                else
                                {
                                    CreatDemand(pageIndex - 1);
                                }
                            }
                            else
                            {
                                CreatDemand(1);
                            }
                            break;
                        case "-1":
                            UguiMessageBox.Show("提示", "删除需求失败，请重试");
                            break;
                    }
                }
                else
                {
                    UguiMessageBox.Show("提示", "网络连接错误，请重试");
                }
                break;
            }
        }

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 显示方案
    /// </summary>
    public void ShowDemand(Button Btn)
    {
        // Ignored while a page is loading or sliding.
        if (IsNextOrPro)
        {
            string Demand_Number = Btn.transform.parent.name;

            // Searches only the current page's slice of Items for the row's id.
            for (int i = (pageIndex - 1) * pageCount; i < pageIndex * pageCount; i++)
            {
                DemandInformation temp = (DemandInformation)Items[i];

                if (temp.Demand_Number == Demand_Number)
                {
                    StartCoroutine(GetDemandInformation(temp));
                    // Scrolls the detail content back to the top by zeroing its y and keeping its
                    // x.
                    DemandWindows.FindChild("Mask/Content").GetComponent<RectTransform>().anchoredPosition = new Vector2(DemandWindows.FindChild("Mask/Content").GetComponent<RectTransform>().anchoredPosition.x, 0);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 获取方案详细信息
    /// </summary>
    private IEnumerator GetDemandInformation(DemandInformation Dif)
    {
        UguiWaitingBox.Show("加载中...");
        yield return null;
        DemandWindows.FindChild("Mask/Content/SceneNumber").GetComponent<Text>().text = "场景编号：" + Dif.Scene_Number;
        WWW LoadTexture = new WWW(Dif.Scene_Image);
        // Stored for ShowSceneImage, which loads the same URL again at screen size.
        SceneImagePath = Dif.Scene_Image;
        yield return LoadTexture;
        if (string.IsNullOrEmpty(LoadTexture.error))
        {
            DemandWindows.FindChild("Mask/Content/SceneImage").GetComponent<Image>().sprite = GlobeClass.CreatSprite(LoadTexture.texture, 240, 180);
        }

        RectTransform PList = DemandWindows.FindChild("Mask/Content/DemandInformation/Mask/List").GetComponent<RectTransform>();
        // Destroy is deferred, so DetachChildren is what empties PList right away before the new
        // product rows are parented to it.
        for (int i = 0; i < PList.childCount; i++)
        {
            Destroy(PList.GetChild(i).gameObject);
        }

        PList.DetachChildren();

        // Each id becomes one row. An id with no GlobeClass.ProductNodes entry whose cid matches
        // gets the removed-product text.
        string[] Products = Dif.Products.Split('*');

        for (int i = 0; i < Products.Length; i++)
        {
            GameObject go = Instantiate(Resources.Load("Manage/DemandProductBase")) as GameObject;

            go.transform.SetParent(PList, false);

            // ShowProduct reads this name from the image button's parent to find the product node
            // again.
            go.name = Products[i];

            bool IsOK = false;

            foreach (XmlNode node in GlobeClass.ProductNodes)
            {
                if (node.Attributes["cid"].Value == Products[i])
                {
                    go.transform.Find("ProductNumber").GetComponent<Text>().text = "产品编号：" + node.Attributes["title"].Value;
                    go.transform.Find("ProductPrice").GetComponent<Text>().text = "产品价格：¥" + node.Attributes["price"].Value;

                    LoadTexture = new WWW("file://" + GlobeClass.GetProduct_Path() + "/" + node.Attributes["src"].Value);
                    yield return LoadTexture;
                    if (string.IsNullOrEmpty(LoadTexture.error))
                    {
                        go.transform.Find("ProductImage").GetComponent<Image>().sprite = GlobeClass.CreatSprite(LoadTexture.texture, 80, 80);
                        // The click handler is attached only when the image loaded.
                        go.transform.Find("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += ShowProduct;
                    }

                    IsOK = true;
                    break;
                }
            }

            if (!IsOK)
            {
                go.transform.Find("ProductNumber").GetComponent<Text>().text = "该产品已经下架";
            }
        } 

        UguiWaitingBox.Close();
        LoadTexture = null;
        Resources.UnloadUnusedAssets();
        // The list's parent is hidden and the detail window shown only after all product rows are
        // built.
        transform.parent.gameObject.SetActive(false);
        DemandWindows.gameObject.SetActive(true);
    }

    private void ShowProduct(Button Btn)
    {
        // Finds the product node whose cid matches the row name. The info line includes only the
        // non-empty title and price parts, and the large image comes from bigthumb in the local
        // product folder.
        foreach (XmlNode node in GlobeClass.ProductNodes)
        {
            if (node.Attributes["cid"].Value == Btn.transform.parent.name)
            {
                string Number = node.Attributes["title"].Value;
                string Price = node.Attributes["price"].Value;
                string Information = string.Empty;
                if (!string.IsNullOrEmpty(Number))
                {
                    Information = "产品编号：" + Number + "        ";
                }
                if (!string.IsNullOrEmpty(Price))
                {
                    Information = Information + "产品价格：¥" + Price;
                }
                string filepath = "file://" + GlobeClass.GetProduct_Path() + "/" + node.Attributes["bigthumb"].Value;
                uguiShowProduct.Show(filepath, Information);//显示产品
                break;
            }
        }
    }

    /// <summary>
    /// 隐藏方案
    /// </summary>
    public void HideDemand()
    {
        // Clears the product rows, scene number and image, then swaps from the detail window back
        // to the list's parent.
        RectTransform PList = DemandWindows.FindChild("Mask/Content/DemandInformation/Mask/List").GetComponent<RectTransform>();
        for (int i = 0; i < PList.childCount; i++)
        {
            Destroy(PList.GetChild(i).gameObject);
        }
        PList.DetachChildren();

        DemandWindows.FindChild("Mask/Content/SceneNumber").GetComponent<Text>().text = string.Empty;
        DemandWindows.FindChild("Mask/Content/SceneImage").GetComponent<Image>().sprite = null;

        transform.parent.gameObject.SetActive(true);
        DemandWindows.gameObject.SetActive(false);
    }

    /// <summary>
    /// 显示场景图片
    /// </summary>
    public void ShowSceneImage()
    {
        StartCoroutine(GetSceneImage(SceneImagePath));
    }

    /// <summary>
    /// 获取场景图片
    /// </summary>
    private IEnumerator GetSceneImage(string filepath)
    {
        UguiWaitingBox.Show("加载图片中...");
        WWW loadtexture = new WWW(filepath);
        yield return loadtexture;
        UguiWaitingBox.Close();
        if (string.IsNullOrEmpty(loadtexture.error))
        {
            // The caption is the scene-number text currently shown in the detail window.
            uguiShowProduct.Show(ApplyTextureByGuiSprit(loadtexture.texture), DemandWindows.FindChild("Mask/Content/SceneNumber").GetComponent<Text>().text);
        }
        // Disposes the request whether or not the download succeeded.
        loadtexture.Dispose();

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 创建原始大小的Sprit
    /// </summary>
    private Sprite ApplyTextureByGuiSprit(Texture2D tex)
    {
        // Scales to the screen height and keeps the aspect ratio. A 1000 by 500 texture on a
        // 1080-high screen gives a factor of 2.16, so the result is 2160 by 1080.
        float sc = (float)Screen.height / tex.height;
        int newWidth = Mathf.FloorToInt(tex.width * sc);
        int newHeight = Screen.height;
        Texture2D ImageTexture = GlobeClass.ApplyTextureByScale(tex, newWidth, newHeight);

        // Apply uploads the pixel data before the texture is wrapped in a sprite with a
        // bottom-left pivot.
        ImageTexture.Apply();

        return Sprite.Create(ImageTexture, new Rect(0f, 0f, ImageTexture.width, ImageTexture.height), new Vector2(0f, 0f));
    }
    
    /// <summary>
    /// 清除列表
    /// </summary>
    private void ClearList()
    {
        
        // Resets each row to a hidden, blank state named object, so any row the next page does not
        // fill stays hidden.
        for (int i = 0; i < ObjcetList.Length; i++)
        {
            ObjcetList[i].SetActive(false);

            ObjcetList[i].transform.FindChild("DemandNumber").GetComponent<Text>().text = string.Empty;

            ObjcetList[i].transform.FindChild("SceneNumber").GetComponent<Text>().text = string.Empty;

            ObjcetList[i].transform.FindChild("State").GetComponent<Text>().text = string.Empty;

            ObjcetList[i].name = "object";

            ObjcetList[i].transform.Find("SceneImage").GetComponent<RawImage>().texture = null;
        }

        Resources.UnloadUnusedAssets();
    }
}
