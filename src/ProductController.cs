/*
 * Drives a sliding UI panel that browses the product catalogue held in GlobalClass. It builds
 * first-level menu toggles from GlobalClass.ProductMenuNodes and reuses one second panel for every
 * deeper level. It then fills a scroll list with product prefabs from
 * GlobalClass.ProductDictionary, either for a leaf menu or for a name search. The field
 * LoadXilieId is shared between the loading coroutines: each one checks it between frames and
 * stops adding items once a newer load has replaced it. Items in the user's own category can be
 * long-pressed to delete them through a web request, which also rewrites the local XML files.
 */
using System.Collections;
using System.IO;
using System.Xml;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 产品盒子控制类
/// </summary>
public class ProductController : MonoBehaviour
{
    /// <summary>
    /// 一级目录List
    /// </summary>
    public RectTransform XiLie1List;
    /// <summary>
    /// 一级目录Object
    /// </summary>
    public GameObject XiLie1Object;
    /// <summary>
    /// 二级目录List
    /// </summary>
    public RectTransform XiLie2List;
    /// <summary>
    /// 二级目录Object
    /// </summary>
    public GameObject XiLie2Object;
    /// <summary>
    /// 发光后的固态图物体父物体
    /// </summary>
    public RectTransform LightPanel;
    /// <summary>
    /// 产品List
    /// </summary>
    public RectTransform ProductList;
    /// <summary>
    /// Scroll view for ProductList; its ScrollViewGrid component is switched off while a list is
    /// rebuilt and switched back on once content overflows or loading ends.
    /// </summary>
    public ScrollRect ProductScrollRect;
    /// <summary>
    /// 灯光摆放数量
    /// </summary>
    public Text LightSum;
    /// <summary>
    /// 缓存产品传值查找ID
    /// </summary>
    public static string ProductId = string.Empty;
    /// <summary>
    /// Set by the first instance to run Awake; later instances leave it unchanged and skip the
    /// catalogue setup call.
    /// </summary>
    public static ProductController Init;
    /// <summary>
    /// 一级目录ID
    /// </summary>
    string XiLie1Pid = "6";
    /// <summary>
    /// 选中的目录ID
    /// </summary>
    string XiLiePid = string.Empty;
    /// <summary>
    /// 选中并加载的目录ID
    /// </summary>
    string LoadXilieId = string.Empty;
    /// <summary>
    /// 产品盒子位置
    /// </summary>
    public RectTransform ProductPanel;
    private void Awake()
    {
        if (Init == null)
        {
            Init = this;

            // Runs only for the instance that becomes Init, and before Start, whose coroutine
            // reads the GlobalClass menu and product collections.
            GlobalClass.SetProductMenuAndContent();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Polled every frame, so the count follows whatever is added to or removed from LightPanel
        // without any event wiring.
        LightSum.text = LightPanel.childCount.ToString();
    }

    // Use this for initialization
    void Start()
    {
        // Builds the first menu level, then loads products for the deepest first-child leaf under
        // the first entry.
        StartCoroutine(CreatXilie1());
    }
    /// <summary>
    /// 创建一级目录
    /// </summary>
    /// <returns></returns>
    IEnumerator CreatXilie1()
    {
        // Sets the current level to the root id so that BackProXilie starts from the top.
        XiLiePid = XiLie1Pid;

        foreach (XmlNode node in GlobalClass.ProductMenuNodes)
        {
            // Only direct children of the root id "6" become first-level toggles, in the order the
            // nodes appear.
            if (node.Attributes["parentid"].Value == XiLie1Pid)
            {
                GameObject menuToggle = Instantiate(Resources.Load("Prefabs/DIYProductXiLieBase")) as GameObject;
                menuToggle.name = node.Attributes["tid"].Value;
                menuToggle.GetComponent<RectTransform>().Find("Label").GetComponent<Text>().text = node.Attributes["title"].Value;
                menuToggle.GetComponent<Toggle>().group = XiLie1List.GetComponent<ToggleGroup>();
                menuToggle.GetComponent<RectTransform>().SetParent(XiLie1List);
                // SetParent keeps world values by default, so scale and position are reset here to
                // fit the list's layout.
                menuToggle.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                menuToggle.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 0);
                // Every toggle starts off, even the first entry whose products are loaded below.
                menuToggle.GetComponent<Toggle>().isOn = false;
                // ToggleValueChange passes the Toggle itself, and the handler reads the menu id
                // from its name (tid).
                menuToggle.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(XiLie1_Click);
                // Creates one toggle per frame to spread the cost of instantiation.
                yield return null;
            }
        }
        // Needs at least one first-level entry, because GetChild(0) reads the first toggle's name,
        // which is its tid.
        string id = XiLie1List.GetChild(0).name;
        string leafMenuId = GetChildMenu(id);

        // Waits for the product load, so this coroutine ends only after the list is filled.
        yield return StartCoroutine(GetProduct(leafMenuId));
    }
    /// <summary>
    /// 递归去掉一级菜单下的二级菜单以及其他集合
    /// </summary>
    /// <param name="id"></param>
    public string GetChildMenu(string id)
    {
        // Descends depth-first along the first child at each level. For example, for id "10" whose
        // first child is "12", and "12" whose first child "15" has no children, the result is
        // "15". An id with no children returns itself.
        string result = string.Empty;
        foreach (XmlNode node in GlobalClass.ProductMenuNodes)
        {
            if (node.Attributes["parentid"].Value == id)
            {
                result = GetChildMenu(node.Attributes["tid"].Value);
                break;
            }
        }
        // A recursive call never returns empty, so an empty result here means id had no child
        // node.
        if (result == string.Empty)
            result = id;
        return result;
    }
    /// <summary>
    /// 一级目录点击事件
    /// </summary>
    /// <param name="Tog"></param>
    private void XiLie1_Click(Toggle Tog)
    {
        string id = Tog.name;
        // Runs for both switching on and switching off. The off branch at the end re-enables a
        // leaf toggle when the group turns it off.
        if (Tog.isOn)
        {
            // Leaf entry: its products load, and the toggle is locked so pressing it again cannot
            // start a second load.
            if (IsHaveMenuTwo(id) == false)
            {
                Tog.interactable = false;
                StartCoroutine(GetProduct(id));
            }
            else
            {
                // Branch entry: it becomes the current level, its children are shown in the second
                // panel, and the toggle is turned back off so it can be chosen again later.
                XiLiePid = id;
                CreatXiLie2(XiLiePid);
                Tog.isOn = false;
            }
        }
        else
        {
            Tog.interactable = true;
        }
    }
    /// <summary>
    /// 是否含有二级目录
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    private bool IsHaveMenuTwo(string id)
    {
        // True when any menu node names id as its parentid. It is used at every depth, not only at
        // the first level.
        bool result = false;
        foreach (XmlNode node in GlobalClass.ProductMenuNodes)
        {
            if (node.Attributes["parentid"].Value == id)
            {
                result = true;
                break;
            }
        }
        return result;
    }
    /// <summary>
    /// 显示二级目录物体同时死掉一级目录物体
    /// </summary>
    /// <param name="id"></param>
    private void CreatXiLie2(string id)
    {
        // One second-level panel serves every level below the first; the first-level panel is
        // hidden but kept, so going back does not rebuild it.
        XiLie1Object.gameObject.SetActive(false);
        XiLie2Object.gameObject.SetActive(true);
        StartCoroutine(GetXiLie2(id));
    }
    /// <summary>
    /// 创建二级目录
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    IEnumerator GetXiLie2(string id)
    {
        // Scrolls back to the top before the old toggles are cleared.
        XiLie2List.anchoredPosition = new Vector2(0, 0);
        ClearList(XiLie2List);
        // Destroy takes effect at the end of the frame, so waiting one frame lets the old toggles
        // disappear before new ones are added.
        yield return null;
        foreach (XmlNode node in GlobalClass.ProductMenuNodes)
        {
            if (node.Attributes["parentid"].Value == id)
            {
                GameObject menuToggle = Instantiate(Resources.Load("Prefabs/DIYProductXiLieBase")) as GameObject;
                menuToggle.name = node.Attributes["tid"].Value;
                menuToggle.GetComponent<RectTransform>().Find("Label").GetComponent<Text>().text = node.Attributes["title"].Value;
                menuToggle.GetComponent<Toggle>().group = XiLie2List.GetComponent<ToggleGroup>();
                menuToggle.GetComponent<RectTransform>().SetParent(XiLie2List);
                menuToggle.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                menuToggle.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, 0);
                // Unlike the first level, isOn is not reset here, so each toggle keeps the
                // prefab's value.
                menuToggle.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(XiLie2_Click);
                yield return null;
            }
        }
    }
    /// <summary>
    /// 二级目录点击事件
    /// </summary>
    /// <param name="Tog"></param>
    private void XiLie2_Click(Toggle Tog)
    {
        // Same flow as XiLie1_Click. A deeper branch re-opens this same panel with the next
        // level's children.
        string id = Tog.name;
        if (Tog.isOn)
        {
            if (IsHaveMenuTwo(id) == false)
            {
                Tog.interactable = false;
                StartCoroutine(GetProduct(id));
            }
            else
            {
                XiLiePid = id;
                CreatXiLie2(XiLiePid);
                Tog.isOn = false;
            }
        }
        else
        {
            Tog.interactable = true;
        }
    }
    private IEnumerator GetProduct(string id)
    {
        // Marks this load as the current one. A later GetProduct with another id, or a search,
        // changes LoadXilieId and makes the check below stop this loop.
        LoadXilieId = id;
        bool IsBreak = false;
        ClearList(ProductList);
        // Grid disabled while rebuilding; enabled again once content exceeds the viewport, or
        // after the loop if this load was not replaced.
        ProductScrollRect.GetComponent<ScrollViewGrid>().enabled = false;
        ProductScrollRect.velocity = Vector2.zero;
        // Keeps the horizontal offset and moves the list back to the top.
        ProductList.anchoredPosition = new Vector2(ProductList.anchoredPosition.x, 0);
        foreach (string key in GlobalClass.ProductDictionary.Keys)
        {
            ProductData data = GlobalClass.ProductDictionary[key];

            // When the static ProductId is set, only the product with that id is listed and id is
            // ignored. The loop stops at the first match without yielding.
            if (ProductId != string.Empty)
            {
                Debug.Log(ProductId + ":" + data.Id);
                if (data.Id == ProductId)
                {
                    Debug.Log(ProductId);
                    GameObject product = Instantiate(Resources.Load("Prefabs/DIYProductBase")) as GameObject;
                    product.name = data.Id;
                    string ImagePath = "file://" + GlobalClass.EscapeURL(data.Image);
                    product.GetComponent<ImageItem>().ImagePath = ImagePath;
                    product.transform.Find("MainPanel/ProductName").GetComponent<Text>().text = data.Name;
                    FileInfo fi = new FileInfo(data.File_Path);
                    // Exact, case-sensitive match on ".bluecs" chooses the light icon; the search
                    // below uses a looser Contains("bluec").
                    if (fi.Extension == ".bluecs")
                    {
                        product.transform.Find("MainPanel/LightIco").gameObject.SetActive(true);
                        product.transform.Find("MainPanel/NoLightIco").gameObject.SetActive(false);
                    }
                    else
                    {
                        product.transform.Find("MainPanel/LightIco").gameObject.SetActive(false);
                        product.transform.Find("MainPanel/NoLightIco").gameObject.SetActive(true);
                    }
                    // Each item gets the placement panel and the scroll rect through ProductDrag.
                    // SetParent with false keeps the prefab's local layout values.
                    product.GetComponent<ProductDrag>().GamePanel = LightPanel;
                    product.GetComponent<ProductDrag>().ParentScrollRect = ProductScrollRect;
                    product.transform.SetParent(ProductList, false);
                    product.GetComponent<Toggle>().group = ProductList.GetComponent<ToggleGroup>();
                    break;
                }

            }
            else
            {
                // Category mode lists the products whose ParentId equals the requested menu id.
                if (data.ParentId == id)
                {
                    // Because the loop yields after each item, another load may have started in
                    // between; a mismatch means this one is stale.
                    if (id == LoadXilieId)
                    {
                        GameObject go = Instantiate(Resources.Load("Prefabs/DIYProductBase")) as GameObject;
                        go.name = data.Id;
                        string ImagePath = "file://" + GlobalClass.EscapeURL(data.Image);
                        // Only products under the user's own category get the long-press delete
                        // handler.
                        if (id == GlobalClass.UserProductPid)
                        {
                            go.GetComponent<ToggleValueChange>().LongPress += new ToggleValueChange.LongPressEventHandler(DeleteProduct);
                        }
                        go.GetComponent<ImageItem>().ImagePath = ImagePath;
                        go.transform.Find("MainPanel/ProductName").GetComponent<Text>().text = data.Name;
                        FileInfo fi = new FileInfo(data.File_Path);
                        if (fi.Extension == ".bluecs")
                        {
                            go.transform.Find("MainPanel/LightIco").gameObject.SetActive(true);
                            go.transform.Find("MainPanel/NoLightIco").gameObject.SetActive(false);
                        }
                        else
                        {
                            go.transform.Find("MainPanel/LightIco").gameObject.SetActive(false);
                            go.transform.Find("MainPanel/NoLightIco").gameObject.SetActive(true);
                        }
                        go.GetComponent<ProductDrag>().GamePanel = LightPanel;
                        go.GetComponent<ProductDrag>().ParentScrollRect = ProductScrollRect;
                        go.transform.SetParent(ProductList, false);
                        go.GetComponent<Toggle>().group = ProductList.GetComponent<ToggleGroup>();
                        // One item per frame; after the frame the layout has updated
                        // ProductList.sizeDelta, which the next check reads.
                        yield return null;

                        // Turns the grid on as soon as the content is taller than the scroll view,
                        // even before loading finishes.
                        if (ProductList.sizeDelta.y > GlobalClass.GetRectSize(ProductScrollRect.GetComponent<RectTransform>()).y)
                        {
                            ProductScrollRect.GetComponent<ScrollViewGrid>().enabled = true;
                        }
                    }
                    else
                    {
                        // IsBreak marks a replaced load, so the final step leaves the grid state
                        // to the newer load.
                        IsBreak = true;
                        break;
                    }

                }
            }

        }

        // The loop ran to its end (or through the single-product mode), so the grid is enabled if
        // it has not been already.
        if (ProductScrollRect.GetComponent<ScrollViewGrid>().enabled == false && !IsBreak)
        {
            ProductScrollRect.GetComponent<ScrollViewGrid>().enabled = true;
        }


        // Cleared so that a set ProductId affects only one load.
        ProductId = string.Empty;
        Resources.UnloadUnusedAssets();
    }
    /// <summary>
    /// 长按删除事件
    /// </summary>
    /// <param name="tog"></param>
    private void DeleteProduct(Toggle tog)
    {
        // Asks for confirmation with the product's displayed name. Only Ok starts the deletion,
        // and tog.name carries the product id set when the item was created.
        UguiMessageBox.Show("提示", "您确定要删除该产品" + tog.transform.Find("MainPanel/ProductName").GetComponent<Text>().text + "吗", UguiMessageButtonStyle.OkAndCanel, new UguiMessageBox.MessageBoxButtonEventArgs((ubtn) =>
        {
            if (ubtn == UguiMessageButton.Ok)
            {
                StartCoroutine(DeleteUserProductByNetwork(tog.name, tog.gameObject));
            }
        }));
    }
    /// <summary>
    /// 删除产品
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    private IEnumerator DeleteUserProductByNetwork(string id, GameObject go)
    {
        // The item is disabled while the request runs, so it cannot be long-pressed again.
        go.GetComponent<Selectable>().interactable = false;
        yield return null;
        string LocalVersion = string.Empty;
        // Reads the version attribute of the note element in products_content.xml; it stays empty
        // when the file or the attribute is missing.
        if (File.Exists(GlobalClass.GetUserProduct_Path() + "/products_content.xml"))
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(GlobalClass.GetUserProduct_Path() + "/products_content.xml");
            XmlNode NoteNode = xmlDoc.SelectSingleNode("note");
            if (NoteNode.Attributes["version"] != null)
            {
                LocalVersion = NoteNode.Attributes["version"].Value;
            }
        }
        WWWForm message = new WWWForm();
        // Form fields sent to GlobalClass.NetworkApi: action "delproduct", product id, user name
        // and local version.
        message.AddField("a", "delproduct");
        message.AddField("id", id);
        message.AddField("name", UserDataHelper.User_Name);
        message.AddField("version", LocalVersion);
        WWW NetworkObject = new WWW(GlobalClass.NetworkApi, message);
        // Yielding the WWW object waits until the request completes.
        yield return NetworkObject;
        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            go.GetComponent<Selectable>().interactable = true;
            // The response is split on '*': the first field is a status and the second is a
            // message or the new version. For example, "1*7" sets the local version to "7".
            string[] ReturnPhp = NetworkObject.text.Split('*');
            Debug.Log(NetworkObject.text);
            switch (ReturnPhp[0])
            {
                // Status "-1" shows the server's message. Any status other than "-1" or "1" only
                // re-enables the item.
                case "-1":
                    UguiMessageBox.Show("提示", ReturnPhp[1]);
                    break;
                // On success the returned version is stored, creating the attribute when it is
                // absent, and the matching product entry is removed.
                case "1":
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(GlobalClass.GetUserProduct_Path() + "/products_content.xml");
                    XmlNodeList Childs = xmlDoc.SelectSingleNode("note").ChildNodes;
                    XmlNode NoteNode = xmlDoc.SelectSingleNode("note");
                    if (NoteNode.Attributes["version"] != null)
                    {
                        NoteNode.Attributes["version"].Value = ReturnPhp[1];
                    }
                    else
                    {
                        XmlElement root = (XmlElement)NoteNode;
                        root.SetAttribute("version", ReturnPhp[1]);
                    }
                    foreach (XmlNode node in Childs)
                    {
                        // The entry is matched by its cid attribute; its src and file files are
                        // deleted from the user product folder.
                        if (node.Attributes["cid"].Value == id)
                        {
                            File.Delete(GlobalClass.GetUserProduct_Path() + "/" + node.Attributes["src"].Value);
                            File.Delete(GlobalClass.GetUserProduct_Path() + "/" + node.Attributes["file"].Value);
                            // Any exception while updating zips.xml is swallowed, so removing the
                            // product entry still goes ahead.
                            try
                            {
                                string Old_ZipsPath = GlobalClass.GetBrand_FilePath() + "/zips.xml";
                                XmlDocument Old_ZipsDoc = new XmlDocument();
                                Old_ZipsDoc.Load(Old_ZipsPath);
                                XmlNodeList Old_ZipsChild = Old_ZipsDoc.SelectNodes("note/xml");
                                XmlNode Old_NoteNode = Old_ZipsDoc.SelectSingleNode("note");
                                int count = 0;
                                // Walks backwards so that removing entry i leaves the indexes
                                // still to be visited unchanged. It stops after two removals, the
                                // titles built from src and puthumb under user/<name>/.
                                for (int i = Old_ZipsChild.Count-1; i >=0; i--)
                                {
                                    if (Old_ZipsChild[i].Attributes["title"].Value == "user/" + UserDataHelper.User_Name + "/" + node.Attributes["src"].Value
                                        || Old_ZipsChild[i].Attributes["title"].Value == "user/" + UserDataHelper.User_Name + "/" + node.Attributes["puthumb"].Value)
                                    {
                                        Old_NoteNode.RemoveChild(Old_ZipsChild[i]);
                                        count++;
                                    }
                                    if (count==2)
                                    {
                                        break;
                                    }
                                }
                                Old_ZipsDoc.Save(GlobalClass.GetBrand_FilePath() + "/zips.xml");
                            }
                            catch
                            {

                            }
                            // The XML entry and the on-screen item are removed together, and the
                            // loop stops at the first match.
                            xmlDoc.SelectSingleNode("note").RemoveChild(node);
                            Destroy(go);
                            break;
                        }
                    }
                    // Saved even when no entry matched, so the new version is still written.
                    xmlDoc.Save(GlobalClass.GetUserProduct_Path() + "/products_content.xml");
                    GlobalClass.ResetProductContent();
                    break;
            }
        }
        else
        {
            // On a network error the item is re-enabled and nothing is changed locally.
            go.GetComponent<Selectable>().interactable = true;
            Debug.Log(NetworkObject.error);
        }
    }
    /// <summary>
    /// 刷新用戶產品
    /// </summary>
    public void RefreshUserProduct()
    {
        // Reloads only when the user category is the one currently shown; otherwise it does
        // nothing.
        if (LoadXilieId == GlobalClass.UserProductPid)
        {
            StartCoroutine(GetProduct(GlobalClass.UserProductPid));
        }
    }
    /// <summary>
    /// 返回上级目录
    /// </summary>
    /// <returns></returns>
    string GetXiliePid(string id)
    {
        // Returns the parentid of the node whose tid equals id. When no such node exists, the root
        // id is returned, which BackProXilie treats as the top.
        string result = XiLie1Pid;
        foreach (XmlNode node in GlobalClass.ProductMenuNodes)
        {
            if (node.Attributes["tid"].Value == id)
            {
                result = node.Attributes["parentid"].Value;
                break;
            }
        }
        return result;
    }
    /// <summary>
    /// 返回上级目录
    /// </summary>
    public void BackProXilie()
    {
        // Moves up one level. Reaching the root shows the kept first-level panel again; otherwise
        // the second panel is rebuilt with the parent level's children.
        string lastpid = GetXiliePid(XiLiePid);
        XiLiePid = lastpid;
        if (lastpid == XiLie1Pid)
        {
            XiLie2Object.SetActive(false);
            XiLie1Object.SetActive(true);
        }
        else
        {
            CreatXiLie2(lastpid);
        }
    }
    /// <summary>
    /// 清空RectTransform中所有子物体
    /// </summary>
    /// <param name="List"></param>
    private void ClearList(RectTransform List)
    {
        // Destroy is deferred, so childCount stays fixed during this loop. DetachChildren then
        // empties the list at once, so new items lay out without the old ones.
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }


    /// <summary>
    /// 搜索功能
    /// </summary>
    public void SelectProduct(InputField SelectText)
    {
        // Empty input is ignored, and the current list stays as it is.
        if (SelectText.text != string.Empty)
        {
            // A fresh GUID token makes every search differ from any earlier load id, so earlier
            // loading coroutines stop at their next check.
            LoadXilieId = "select" + System.Guid.NewGuid();
            StartCoroutine(GetSelectProduct(SelectText.text));
        }
    }
    private IEnumerator GetSelectProduct(string SelectText)
    {
        // Keeps this search's token; the comparison below detects a newer search or category load.
        string SelectId = LoadXilieId;
        bool IsBreak = false;
        ClearList(ProductList);
        ProductScrollRect.GetComponent<ScrollViewGrid>().enabled = false;
        ProductScrollRect.velocity = Vector2.zero;
        ProductList.anchoredPosition = new Vector2(ProductList.anchoredPosition.x, 0);
        foreach (string key in GlobalClass.ProductDictionary.Keys)
        {
            ProductData data = GlobalClass.ProductDictionary[key];
            // Case-insensitive substring match done with ToUpper on both sides. For example,
            // "lamp" matches "Desk LAMP".
            if (data.Name.ToUpper().Contains(SelectText.ToUpper()))
            {
                if (LoadXilieId == SelectId)
                {
                    GameObject go = Instantiate(Resources.Load("Prefabs/DIYProductBase")) as GameObject;
                    go.name = data.Id;
                    string ImagePath = "file://" + GlobalClass.EscapeURL(data.Image);
                    go.GetComponent<ImageItem>().ImagePath = ImagePath;
                    go.transform.Find("MainPanel/ProductName").GetComponent<Text>().text = data.Name;
                    FileInfo fi = new FileInfo(data.File_Path);
                    // Search results get no long-press delete, and ProductId is neither used nor
                    // cleared here.
                    if (fi.Extension.Contains("bluec"))
                    {
                        go.transform.Find("MainPanel/LightIco").gameObject.SetActive(true);
                        go.transform.Find("MainPanel/NoLightIco").gameObject.SetActive(false);
                    }
                    else
                    {
                        go.transform.Find("MainPanel/LightIco").gameObject.SetActive(false);
                        go.transform.Find("MainPanel/NoLightIco").gameObject.SetActive(true);
                    }
                    go.GetComponent<ProductDrag>().GamePanel = LightPanel;
                    go.GetComponent<ProductDrag>().ParentScrollRect = ProductScrollRect;
                    go.transform.SetParent(ProductList, false);
                    go.GetComponent<Toggle>().group = ProductList.GetComponent<ToggleGroup>();
                    yield return null;

                    if (ProductList.sizeDelta.y > GlobalClass.GetRectSize(ProductScrollRect.GetComponent<RectTransform>()).y)
                    {
                        ProductScrollRect.GetComponent<ScrollViewGrid>().enabled = true;
                    }
                }
                else
                {
                    IsBreak = true;
                    break;
                }
            }
        }

        if (ProductScrollRect.GetComponent<ScrollViewGrid>().enabled == false && !IsBreak)
        {
            ProductScrollRect.GetComponent<ScrollViewGrid>().enabled = true;
        }
        Resources.UnloadUnusedAssets();
    }

    public void Close()
    {
        // Slides the panel right by its own width over 0.3 seconds with snapping, then deactivates
        // it.
        ProductPanel.DOAnchorPosX(ProductPanel.sizeDelta.x, 0.3f, true).OnComplete(() =>
        {
            ProductPanel.gameObject.SetActive(false);
        });
    }

    public void Show()
    {
        // Does nothing if the panel is already active.
        if (!ProductPanel.gameObject.activeSelf)
        {
            // Another panel is showing: it slides out first and is deactivated, then this panel is
            // registered in ShowPanel and slides in to x = 0.
            if (MainController.Init.ShowPanel != null)
            {
                MainController.Init.ShowPanel.DOAnchorPosX(MainController.Init.ShowPanel.sizeDelta.x, 0.2f, true).OnComplete(() =>
                {
                    MainController.Init.ShowPanel.gameObject.SetActive(false);
                    MainController.Init.ShowPanel = ProductPanel;
                    ProductPanel.gameObject.SetActive(true);
                    ProductPanel.DOAnchorPosX(0, 0.3f, true).OnComplete(() =>
                    {
                        // First-level toggles are built on first display, or whenever the list is
                        // empty.
                        if (XiLie1List.childCount == 0)
                        {
                            StartCoroutine(CreatXilie1());
                        }
                    });
                });
            }
            else
            {
                MainController.Init.ShowPanel = ProductPanel;
                ProductPanel.gameObject.SetActive(true);
                ProductPanel.DOAnchorPosX(0, 0.3f, true).OnComplete(() =>
                {
                    if (XiLie1List.childCount == 0)
                    {
                        StartCoroutine(CreatXilie1());
                    }
                });
            }
        }
    }

    public void EditProductShow()
    {
        // The callback passed to EditProduct.Show reloads the user products, but only if that
        // category is currently shown.
        EditProduct.Show(() =>
        {
            RefreshUserProduct();
        });
    }

    public void ASR(InputField CallBackField)
    {
        ASRController.Show(CallBackField);
    }
}
