/*
 * Runs a product shop screen by posting requests to GlobalClass.NetworkApi and filling the menu
 * and product page from the XML replies. Start loads the category tree into TreeViewMenu and then
 * chains into GetProductData, which later runs again whenever a leaf category, a sort toggle, the
 * in-stock toggle or the favorites toggle changes. Each request keeps UguiWaitingBox open while it
 * runs, and on a network error offers a dialog whose Ok button repeats the same call. Product and
 * favorites replies both pass through LoadData, which builds ShopData items on a worker thread,
 * hands them to Page and closes the waiting box. Sort is shared state set by the toggles and read
 * by every product request, while AnimPlay keeps the filter panel's show and hide slides from
 * overlapping.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Threading;
using DG.Tweening;
using UnityEngine.Events;

public class ShopController : MonoBehaviour
{
    /// <summary>
    /// Set from the src attribute of note/url on every product or favorites reply and copied to
    /// Page.ImageNetUrl, so the page resolves item images against the most recent reply.
    /// </summary>
    private string SrcUrl;
    public ShopPage Page;

    /// <summary>
    /// Sent to the server as an integer, so the order fixes the values: All=0, New=1, Sales=2,
    /// PriceHTL=3, PriceLTH=4. Reordering members changes what every request asks for.
    /// </summary>
    public enum SortEnum
    {
        All,
        New,
        Sales,
        PriceHTL,
        PriceLTH
    }
    /// <summary>
    /// Starts as All (0) until a sort toggle changes it.
    /// </summary>
    private SortEnum Sort;

    /// <summary>筛选菜单</summary>
    public RectTransform FilterPanel;
    public GameObject FilterBlocker;

    /// <summary>播放动画中</summary>
    private bool AnimPlay;


    public MyTreeView TreeViewMenu;
    public Toggle InStock;
    [Header("搜索产品")]
    public InputField SelectInputField;


    void Start()
    {
        GlobalClass.SetProductMenuAndContent();
        Initialize();
    }

    void Initialize()
    {
        WWWForm Form = new WWWForm();
        Form.AddField("a", "proNavList");
        Form.AddField("brandid", UserDataHelper.Brand);
        Form.AddField("userid", UserDataHelper.User_Name);

        WWW www = new WWW(GlobalClass.NetworkApi, Form);

        UguiWaitingBox.Show("加载中...", www, (wwwResult) =>
        {
            if (string.IsNullOrEmpty(wwwResult.error))
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, the parser does not fetch external DTDs or entities named in
                // the reply.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(wwwResult.text);
                // The product request is chained here so it only starts after the tree exists. If
                // no item is selected yet, it sends an empty category id.
                TreeViewMenu.Initialize(xmlDoc.SelectSingleNode("note").ChildNodes, "6");
                GetProductData();
            }
            else
            {
                // Ok repeats the whole chain, tree and products. Cancel leaves the menu empty.
                UguiMessageBox.Show("提示", "获取数据失败，是否重试？", UguiMessageButtonStyle.OkAndCanel, (ubtn) =>
                {
                    if (ubtn == UguiMessageButton.Ok)
                    {
                        Initialize();
                    }
                });
            }
        });
    }
    public void MenuClick(MyTreeView Tree)
    {
        // Clicking a node that has children does not reload products.
        if (!Tree.SelectItem.HaveChild)
        {
            GetProductData();
        }
    }

    /// <summary>筛选按钮被点击</summary>
    public void ShowFilterPanel()
    {
        // AnimPlay is cleared only in the tween's OnComplete callback, so clicks during a 0.3
        // second slide are dropped.
        if (AnimPlay)
        {
            return;
        }
        AnimPlay = true;
        FilterPanel.gameObject.SetActive(true);
        FilterBlocker.SetActive(true);
        // The panel and blocker are shown before the slide so the movement is visible. The target
        // x is width minus 50, negated: a 400 wide panel ends at x = -350.
        FilterPanel.DOAnchorPosX(-FilterPanel.sizeDelta.x + 50, 0.3f).OnComplete(() =>
        {
            AnimPlay = false;
        });
    }
    /// <summary>空白处被点击</summary>
    public void HideFilterPanel()
    {
        if (AnimPlay)
        {
            return;
        }
        AnimPlay = true;
        // Both objects are deactivated only after the slide back to x = 50 finishes, so the panel
        // stays visible while it moves.
        FilterPanel.DOAnchorPosX(50, 0.3f).OnComplete(() =>
        {
            AnimPlay = false;
            FilterBlocker.SetActive(false);
            FilterPanel.gameObject.SetActive(false);
        });
    }

    /// <summary>筛选项状态改变</summary>
    public void Sort_ValueChange(Toggle Tog)
    {
        // Chooses the branch by the toggle's GameObject name. Only "Price", "New", "All" and
        // "Sales" do anything; any other name is ignored.
        switch (Tog.name)
        {
            case "Price":
                // Each time Price turns on, the direction depends on the current Sort. If Sort is
                // PriceLTH, it becomes PriceHTL. Otherwise, including after another sort, it
                // becomes PriceLTH. The chosen arrow image is white and the other is grey
                // (160,160,160).
                if (Tog.isOn)//开启
                {
                    Tog.transform.Find("Label").GetComponent<Text>().color = Color.white;
                    if (Sort == SortEnum.PriceLTH)//由高至低
                    {
                        Tog.transform.Find("LTH").GetComponent<Image>().color = new Color32(160, 160, 160, 255);
                        Tog.transform.Find("HTL").GetComponent<Image>().color = Color.white;
                        Sort = SortEnum.PriceHTL;
                    }
                    else//由低至高(默认)
                    {
                        Tog.transform.Find("HTL").GetComponent<Image>().color = new Color32(160, 160, 160, 255);
                        Tog.transform.Find("LTH").GetComponent<Image>().color = Color.white;
                        Sort = SortEnum.PriceLTH;
                    }
                    GetProductData();
                }
                else//关闭菜单显示
                {
                    // Turning a toggle off only resets its colours. The request comes from the
                    // toggle that turns on.
                    Debug.Log("clear:" + Tog.name);
                    Tog.transform.Find("HTL").GetComponent<Image>().color = new Color32(160, 160, 160, 255);
                    Tog.transform.Find("LTH").GetComponent<Image>().color = new Color32(160, 160, 160, 255);
                    Tog.transform.Find("Label").GetComponent<Text>().color = Color.black;
                }
                break;
            case "New":
                // An active New, All or Sales toggle cannot be clicked off. It becomes clickable
                // again only when something else turns it off.
                Tog.interactable = !Tog.isOn;
                if (Tog.isOn)
                {
                    Sort = SortEnum.New;
                    Tog.transform.Find("Label").GetComponent<Text>().color = Color.white;
                    Tog.transform.Find("Ico").GetComponent<Image>().color = Color.white;
                    GetProductData();
                }
                else
                {
                    Tog.transform.Find("Label").GetComponent<Text>().color = Color.black;
                    Tog.transform.Find("Ico").GetComponent<Image>().color = new Color32(160, 160, 160, 255);
                }
                break;
            case "All":
                Tog.interactable = !Tog.isOn;
                if (Tog.isOn)
                {
                    Sort = SortEnum.All;
                    Tog.transform.Find("Label").GetComponent<Text>().color = Color.white;
                    Tog.transform.Find("Ico").GetComponent<Image>().color = Color.white;
                    GetProductData();
                }
                else
                {
                    Tog.transform.Find("Label").GetComponent<Text>().color = Color.black;
                    Tog.transform.Find("Ico").GetComponent<Image>().color = new Color32(160, 160, 160, 255);
                }
                break;
            case "Sales":
                Tog.interactable = !Tog.isOn;
                if (Tog.isOn)
                {
                    Sort = SortEnum.Sales;
                    Tog.transform.Find("Label").GetComponent<Text>().color = Color.white;
                    Tog.transform.Find("Ico").GetComponent<Image>().color = Color.white;
                    GetProductData();
                }
                else
                {
                    Tog.transform.Find("Label").GetComponent<Text>().color = Color.black;
                    Tog.transform.Find("Ico").GetComponent<Image>().color = new Color32(160, 160, 160, 255);
                }
                break;
        }
    }
    /// <summary>
    /// Sends the current filters: the selected category id (empty if none), Sort as an int, stock
    /// as "1" or "0", and the search box text as "express".
    /// </summary>
    public void GetProductData()
    {
        WWWForm Form = new WWWForm();
        Form.AddField("a", "proList");
        Form.AddField("brandid", UserDataHelper.Brand);
        Form.AddField("userid", UserDataHelper.User_Name);
        Form.AddField("id", TreeViewMenu.SelectItem != null ? TreeViewMenu.SelectItem.Data.Id : string.Empty);
        Form.AddField("sort", ((int)Sort).ToString());
        Form.AddField("stock", InStock.isOn ? "1" : "0");
        Form.AddField("express", SelectInputField.text);

        WWW www = new WWW(GlobalClass.NetworkApi, Form);
        UguiWaitingBox.Show("加载中...", www, (wwwResult) =>
        {
            Debug.Log(wwwResult.text);
            if (string.IsNullOrEmpty(wwwResult.error))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(wwwResult.text);
                XmlNode urlNode = xmlDoc.SelectSingleNode("note/url");
                // The reply must contain note/url with a src attribute. Otherwise this line throws
                // inside the callback and no items are loaded.
                SrcUrl = urlNode.Attributes["src"].Value;
                Page.ImageNetUrl = SrcUrl;
                XmlNode Xml = xmlDoc.SelectSingleNode("note");
                XmlNodeList Xmls = Xml.SelectNodes("xml");
                // The waiting box is not closed here. LoadData closes it after the items are set.
                StartCoroutine(LoadData(Xmls));
            }
            else
            {
                UguiMessageBox.Show("提示", "获取数据失败，是否重试？", UguiMessageButtonStyle.OkAndCanel, (ubtn) =>
                {
                    if (ubtn == UguiMessageButton.Ok)
                    {
                        GetProductData();
                    }
                });
            }
        });
    }

    /// <summary>
    /// Reads five attributes from each xml node on a worker thread, and every node must carry all
    /// five. After the yield the coroutine resumes on Unity's main thread, where the Page and UI
    /// calls are made.
    /// </summary>
    IEnumerator LoadData(XmlNodeList nodes)
    {
        ArrayList Items = new ArrayList();
        yield return new WaitForThreadedTask(() =>
        {
            foreach (XmlNode node in nodes)
            {
                string cid = node.Attributes["cid"].Value;
                string title = node.Attributes["title"].Value;
                string price = node.Attributes["price"].Value;
                string favorite = node.Attributes["favorite"].Value;
                string src = node.Attributes["src"].Value;
                Items.Add(new ShopData(cid, title, price, favorite, src));
            }
        }, System.Threading.ThreadPriority.Normal);
        Page.SetItems(Items);
        UguiWaitingBox.Close();
    }

    /// <summary>
    /// The in-stock state is read inside GetProductData, so a plain reload is enough.
    /// </summary>
    public void InStockValueChange()
    {
        GetProductData();
    }

    /// <summary>收藏列表数据状态</summary>
    public void FavoriteList(Toggle Tog)
    {
        // The favorites request sends only brand and user, ignoring category, sort, stock and
        // search. Its reply has the same shape as the product list and goes through the same
        // LoadData path.
        if (Tog.isOn)
        {
            WWWForm Form = new WWWForm();
            Form.AddField("a", "favoriteList");
            Form.AddField("brandid", UserDataHelper.Brand);
            Form.AddField("userid", UserDataHelper.User_Name);

            WWW www = new WWW(GlobalClass.NetworkApi, Form);
            UguiWaitingBox.Show("加载中...", www, (wwwResult) =>
            {
                Debug.Log(wwwResult.text);
                if (string.IsNullOrEmpty(wwwResult.error))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(wwwResult.text);
                    XmlNode urlNode = xmlDoc.SelectSingleNode("note/url");
                    SrcUrl = urlNode.Attributes["src"].Value;
                    Page.ImageNetUrl = SrcUrl;
                    XmlNode Xml = xmlDoc.SelectSingleNode("note");
                    XmlNodeList Xmls = Xml.SelectNodes("xml");
                    StartCoroutine(LoadData(Xmls));
                }
                else
                {
                    UguiMessageBox.Show("提示", "获取数据失败，是否重试？", UguiMessageButtonStyle.OkAndCanel, (ubtn) =>
                    {
                        if (ubtn == UguiMessageButton.Ok)
                        {
                            // The retry passes the same toggle, so it only requests favorites
                            // again if the toggle is still on when the dialog is answered.
                            FavoriteList(Tog);
                        }
                    });
                }
            });
        }
        else
        {
            // Turning favorites off returns to the normal filtered product list.
            GetProductData();
        }
    }

    /// <summary>展示购物车</summary>
    public void ShowShopCar()
    {
        VIPShopCar.Show();
    }
}
