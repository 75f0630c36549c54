/*
 * Fills a paged grid of product cards, five per row, from ProductData items and handles each
 * card's actions: opening, favoriting and deleting user-uploaded products. AdaptiveScreen sizes
 * the grid to the screen and loads the local favorites file into CollectionTable, which
 * ISetProduct and DeleteUpdateItems read while filling cards, so it must run before items are set.
 * Each card is matched to its product through its GameObject name, which holds the product Id.
 * Favorites are kept in ProductCollection.xml under a note root, and deleting a user product edits
 * products_content.xml and zips.xml only after the server confirms.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening.Core;
using System.Xml;
using System.IO;

public class ProductPage : PageListBase
{
    public delegate void ItemClickEventHandler(Button Btn);

    /// <summary>
    /// Raised by ItemClick only for products found in GlobalClass.ProductDictionary whose ParentId
    /// is not the user product Pid.
    /// </summary>
    public event ItemClickEventHandler Item_Click;

    /// <summary>
    /// Favorited product Ids stored as keys with null values, kept in step with
    /// ProductCollection.xml.
    /// </summary>
    public Hashtable CollectionTable;

    public float MaxSpacingY = 40f;

    /// <summary>
    /// True while ISetProduct fills cards, so toggle events caused by setting isOn there are not
    /// handled as user favorite changes.
    /// </summary>
    private bool IsSetItems = false;

    public override void AdaptiveScreen()
    {
        GridLayoutGroup glg = List.GetComponent<GridLayoutGroup>();

        // Height left for the grid: scaled screen height minus the rect's top and bottom offsets
        // and a further 60 units.
        float listHeight = UICanvesScaler.GetScaleHeight() - Mathf.Abs(this.GetComponent<RectTransform>().offsetMax.y) - Mathf.Abs(this.GetComponent<RectTransform>().offsetMin.y) - 60f;

        // Guarantees at least one row even on a very short screen.
        if (listHeight < glg.cellSize.y)
        {
            listHeight = glg.cellSize.y;
        }

        int yNum = Mathf.FloorToInt(listHeight / glg.cellSize.y);

        float SpacingY = 0f;

        if (yNum > 1)
        {
            // Spreads the leftover height over the gaps between rows. Example: listHeight 700,
            // cell height 200, top and bottom padding 10 each give 3 rows and (700 - 600 - 20) / 2
            // = 40. With one row the spacing stays 0.
            SpacingY = (listHeight - yNum * glg.cellSize.y - glg.padding.top - glg.padding.bottom) / (yNum - 1);
        }

        // Only an upper cap is applied, so tall screens do not push rows far apart.
        if (SpacingY > MaxSpacingY)
        {
            SpacingY = MaxSpacingY;
        }

        glg.spacing = new Vector2(glg.spacing.x, SpacingY);

        // Columns are fixed at five, so a page holds five cards per row.
        pageItems = yNum * 5;

        float width = 5 * glg.cellSize.x + 4 * glg.spacing.x + glg.padding.left + glg.padding.right;
        // With the example above, 3 * 200 + 2 * 40 + 20 = 700, matching the available height.
        float heigth = yNum * glg.cellSize.y + (yNum - 1) * glg.spacing.y + glg.padding.top + glg.padding.bottom;

        List.sizeDelta = new Vector2(width, heigth);

        // Loaded here so CollectionTable exists before any card is filled.
        LoadCollectionTable();
    }

    public override void ClearItem(GameObject Item)
    {
        // Hides the card and blanks its name, label and image so it no longer matches any product
        // Id.
        Item.SetActive(false);

        Item.name = "object";
        Item.transform.Find("ProductName").GetComponent<Text>().text = string.Empty;
        Item.transform.Find("ProductImage").GetComponent<Image>().sprite = null;
    }

    public override void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        // Slides the list left to x = -1000 over AnimSpeed and only then runs Complete.
        List.GetComponent<RectTransform>().DOLocalMoveX(-1000, AnimSpeed).OnComplete(delegate ()
            {
                Complete();
            });
    }

    public override void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        List.GetComponent<RectTransform>().DOLocalMoveX(1000, AnimSpeed).OnComplete(delegate ()
            {
                Complete();
            });
    }

    public override void SetPageOrItems(ArrayList Items)
    {
        // Stops a fill still running for an earlier page so two coroutines do not write the same
        // cards; stopping by name works because the coroutine is started by name.
        StopCoroutine("ISetProduct");
        StartCoroutine("ISetProduct", Items);
    }

    /// <summary>
    /// Fills one card per frame, Items[i] into GameObjectItems[i], so Items must not hold more
    /// entries than there are cards. User products show Delete instead of the favorite toggle;
    /// other products show the toggle, set from CollectionTable.
    /// </summary>
    IEnumerator ISetProduct(ArrayList Items)
    {
        IsSetItems = true;

        for (int i = 0; i < Items.Count; i++)
        {
            ProductData PItem = (ProductData)Items[i];


            if (PItem.ParentId == GlobalClass.UserProductPid)
            {
                GameObjectItems[i].transform.Find("Collection").gameObject.SetActive(false);
                GameObjectItems[i].transform.Find("Delete").gameObject.SetActive(true);
            }
            else
            {
                GameObjectItems[i].transform.Find("Collection").gameObject.SetActive(true);
                GameObjectItems[i].transform.Find("Delete").gameObject.SetActive(false);

                GameObjectItems[i].transform.Find("Collection").GetComponent<Toggle>().isOn = CollectionTable.Contains(PItem.Id);
            }


            GameObjectItems[i].transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritByPath(PItem.Image, true);

            GameObjectItems[i].name = PItem.Id;
            GameObjectItems[i].transform.Find("ProductName").GetComponent<Text>().text = "编号：" + PItem.Name;

            GameObjectItems[i].SetActive(true);

            // Yielding per card spreads sprite loading across frames instead of stalling one
            // frame.
            yield return null;
        }

        if (ColliderGamgObject != null)
        {
            ColliderGamgObject.SetActive(false);
        }

        IsSetItems = false;

        // Releases assets no longer referenced, such as sprites just replaced on the cards.
        Resources.UnloadUnusedAssets();
    }

    public void ItemClick(Button Btn)
    {
        // The card button's name is the product Id set when the card was filled.
        string Id = Btn.name;

        if (GlobalClass.ProductDictionary.ContainsKey(Id))
        {
            ProductData PItem = GlobalClass.ProductDictionary[Id];

            if (PItem.Id == Id && PItem.ParentId != GlobalClass.UserProductPid)
            {
                if (Item_Click != null)
                {
                    Item_Click(Btn);
                }
            }
        }
    }

    /// <summary>
    /// Asks for confirmation and sends the delete only on Ok; Ids missing from ProductDictionary
    /// are ignored.
    /// </summary>
    public void Delete(GameObject Item)
    {
        string Id = Item.name;

        if (GlobalClass.ProductDictionary.ContainsKey(Id))
        {
            ProductData PItem = GlobalClass.ProductDictionary[Id];
            UguiMessageBox.Show("提示", "您确定要删除该产品" + PItem.Name + "吗", UguiMessageButtonStyle.OkAndCanel, new UguiMessageBox.MessageBoxButtonEventArgs(
                delegate (UguiMessageButton ubtn)
                {
                    if (ubtn == UguiMessageButton.Ok)
                    {
                        DeleteUserProduct(PItem.Id, Item);
                    }
                }));
        }
    }

    /// <summary>
    /// Sends the local products_content.xml version with the delete request, or an empty string if
    /// the file or attribute is absent. The reply is split on '*': "-1*message" shows the message,
    /// while "1*newVersion" stores the new version and removes the product's files and entries
    /// locally.
    /// </summary>
    void DeleteUserProduct(string Id, GameObject Item)
    {
        string version = string.Empty;

        if (File.Exists(GlobalClass.GetUserProduct_Path() + "/products_content.xml"))
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(GlobalClass.GetUserProduct_Path() + "/products_content.xml");
            XmlNode noteNode = xmlDoc.SelectSingleNode("note");

            if (noteNode.Attributes["version"] != null)
            {
                version = noteNode.Attributes["version"].Value;
            }
        }

        WWWForm wf = new WWWForm();

        wf.AddField("a", "delproduct");
        wf.AddField("id", Id);
        wf.AddField("name", UserDataHelper.User_Name);
        wf.AddField("version", version);

        WWW NetworkObject = new WWW(GlobalClass.NetworkApi, wf);

        UguiWaitingBox.Show("删除中...", NetworkObject, delegate (WWW WWWResult)
            {
                UguiWaitingBox.Close();

                if (string.IsNullOrEmpty(WWWResult.error))
                {
                    string[] s = WWWResult.text.Split('*');
                    Debug.Log(WWWResult.text);
                    switch (s[0])
                    {
                        case "-1":
                            {
                                UguiMessageBox.Show("提示", s[1]);
                            }
                            break;
                        case "1":
                            {
                                XmlDocument xmlDoc = new XmlDocument();

                                xmlDoc.Load(GlobalClass.GetUserProduct_Path() + "/products_content.xml");

                                XmlNodeList list = xmlDoc.SelectSingleNode("note").ChildNodes;

                                XmlNode noteNode = xmlDoc.SelectSingleNode("note");

                                // Writes the server's version on the note root, creating the
                                // attribute if it is missing.
                                if (noteNode.Attributes["version"] != null)
                                {
                                    noteNode.Attributes["version"].Value = s[1];
                                }
                                else
                                {
                                    XmlElement xe = (XmlElement)noteNode;
                                    xe.SetAttribute("version", s[1]);
                                }

                                foreach (XmlNode item in list)
                                {
                                    // Entries are matched on their cid attribute; the files named
                                    // by src and file are deleted from the user product folder.
                                    if (item.Attributes["cid"].Value == Id)
                                    {
                                        File.Delete(GlobalClass.GetUserProduct_Path() + "/" + item.Attributes["src"].Value);
                                        File.Delete(GlobalClass.GetUserProduct_Path() + "/" + item.Attributes["file"].Value);

                                        try
                                        {
                                            // Removes the zips.xml entries titled with this user's
                                            // path to the product's src or puthumb; any failure
                                            // here is swallowed so the rest of the local cleanup
                                            // still runs.
                                            string xmlpath = GlobalClass.GetBrand_FilePath() + "/zips.xml";

                                            XmlDocument zipsDoc = new XmlDocument();

                                            zipsDoc.Load(xmlpath);

                                            XmlNodeList pathlist = zipsDoc.SelectNodes("note/xml");

                                            XmlNode pathroot = zipsDoc.SelectSingleNode("note");

                                            int k = 0;

                                            // Walks backwards so removing a node does not shift
                                            // entries still to be checked, and stops after two
                                            // removals.
                                            for (int i = pathlist.Count - 1; i >= 0; i--)
                                            {
                                                if (pathlist[i].Attributes["title"].Value == "user/" + UserDataHelper.User_Name + "/" + item.Attributes["src"].Value ||
                                                    pathlist[i].Attributes["title"].Value == "user/" + UserDataHelper.User_Name + "/" + item.Attributes["puthumb"].Value)
                                                {
                                                    pathroot.RemoveChild(pathlist[i]);
                                                    k++;
                                                }

                                                if (k == 2)
                                                    break;
                                            }

                                            zipsDoc.Save(GlobalClass.GetBrand_FilePath() + "/zips.xml");
                                        }
                                        catch
                                        {

                                        }


                                        // Only the first matching entry is removed and its card
                                        // deleted; the file is saved afterwards even if nothing
                                        // matched.
                                        xmlDoc.SelectSingleNode("note").RemoveChild(item);

                                        DeleteItem(Item);
                                        break;

                                    }
                                }

                                xmlDoc.Save(GlobalClass.GetUserProduct_Path() + "/products_content.xml");
                                // Called after the save so it works from the updated file.
                                GlobalClass.ResetProductContent();
                            }
                            break;
                    }
                }
                else
                {
                    Debug.Log(NetworkObject.error);
                }

            });
    }

    public override void DeleteFirstItem(GameObject Item)
    {
        // Only clears the card; no other card is refilled.
        ClearItem(Item);
    }

    /// <summary>
    /// Clears the card at index, moves it to the end of the list's children and rebuilds
    /// GameObjectItems in child order, so the freed card becomes the last slot. If a product exists
    /// past the page's current last one, it is loaded into that slot. Example: pageItems 10, index
    /// 3, ItemsIndex 20 loads Items[20 + 6] = Items[26].
    /// </summary>
    public override void DeleteUpdateItems(int index, int ItemsIndex)
    {
        ClearItem(GameObjectItems[index]);
        GameObjectItems[index].transform.SetAsLastSibling();

        for (int i = 0; i < pageItems; i++)
        {
            GameObjectItems[i] = List.GetChild(i).gameObject;
        }

        if (ItemsIndex + (pageItems - index - 1) < Items.Count)
        {
            ProductData PItem = (ProductData)Items[ItemsIndex + (pageItems - index - 1)];

            if (PItem.ParentId == GlobalClass.UserProductPid)
            {
                GameObjectItems[pageItems - 1].transform.Find("Collection").gameObject.SetActive(false);
                GameObjectItems[pageItems - 1].transform.Find("Delete").gameObject.SetActive(true);
            }
            else
            {
                GameObjectItems[pageItems - 1].transform.Find("Collection").gameObject.SetActive(true);
                GameObjectItems[pageItems - 1].transform.Find("Delete").gameObject.SetActive(false);

                GameObjectItems[pageItems - 1].transform.Find("Collection").GetComponent<Toggle>().isOn = CollectionTable.Contains(PItem.Id);
            }

            GameObjectItems[pageItems - 1].transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritByPath(PItem.Image, true);

            GameObjectItems[pageItems - 1].name = PItem.Id;
            GameObjectItems[pageItems - 1].transform.Find("ProductName").GetComponent<Text>().text = "编号：" + PItem.Name;

            GameObjectItems[pageItems - 1].SetActive(true);
        }

    }


    public void Collection_Click(GameObject Item)
    {
        // Runs the card's pointer-exit handlers first, clearing any hover state they track before
        // the request starts.
        ExecuteEvents.Execute(Item, new PointerEventData(UnityEngine.EventSystems.EventSystem.current), ExecuteEvents.pointerExitHandler);

        string Pid = Item.name;

        UpdateCollection(Pid);
    }

    /// <summary>
    /// Adds the product to the server-side favorites for this user and brand; a "1" reply or a
    /// "-1*message" reply shows a notice and a network error shows a message box. CollectionTable
    /// and the local file are left unchanged.
    /// </summary>
    void UpdateCollection(string Pid)
    {
        WWWForm wf = new WWWForm();

        wf.AddField("a", "Add_Userfavorite");
        wf.AddField("proid", Pid);
        wf.AddField("username", UserDataHelper.User_Name);
        wf.AddField("brandid", UserDataHelper.Brand);

        WWW NetworkObject = new WWW(GlobalClass.NetworkApi, wf);


        UguiWaitingBox.Show("添加到收藏...", NetworkObject, delegate (WWW WWWResult)
            {
                UguiWaitingBox.Close();

                if (string.IsNullOrEmpty(WWWResult.error))
                {
                    Debug.Log(WWWResult.text);
                    string[] s = WWWResult.text.Split('*');
                    switch (s[0])
                    {
                        case "1":
                            {
                                UguiNoticeBox.Show("收藏成功");
                            }
                            break;
                        case "-1":
                            {
                                UguiNoticeBox.Show(s[1]);
                            }
                            break;
                    }
                }
                else
                {
                    UguiMessageBox.Show("提示", "添加失败，请检查网络连接");
                }

            });


    }

    string GetXmlPath()
    {
        return GlobalClass.GetUserProduct_Path() + "/ProductCollection.xml";
    }

    /// <summary>
    /// Creates an empty note file on first use, then rebuilds CollectionTable from each child's id
    /// attribute, skipping duplicates so Hashtable.Add does not throw.
    /// </summary>
    void LoadCollectionTable()
    {
        string XmlPath = GetXmlPath();

        if (!File.Exists(XmlPath))
        {
            string content = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note></note>";

            File.WriteAllText(XmlPath, content);
        }

        XmlDocument xmlDoc = new XmlDocument();

        xmlDoc.Load(XmlPath);

        XmlNodeList list = xmlDoc.SelectSingleNode("note").ChildNodes;

        CollectionTable = new Hashtable();

        foreach (XmlNode item in list)
        {
            if (!CollectionTable.Contains(item.Attributes["id"].Value))
            {
                CollectionTable.Add(item.Attributes["id"].Value, null);
            }
        }
    }

    /// <summary>
    /// Ignored while ISetProduct is setting isOn. The toggle's parent is the card, whose name is
    /// the Id. Turning on adds a new Id to the table and the file; turning off removes it from
    /// both, and in the favorites view also deletes the card.
    /// </summary>
    public void Collection_ValueChange(Toggle Tog)
    {
        if (!IsSetItems)
        {
            string Pid = Tog.transform.parent.name;

            if (Tog.isOn)
            {

                if (!CollectionTable.Contains(Pid))
                {
                    CollectionTable.Add(Pid, null);

                    AddElement(Pid);

                    UguiNoticeBox.Show("收藏成功");
                }
            }
            else
            {
                if (CollectionTable.Contains(Pid))
                {
                    Debug.Log(Pid);

                    if (Product.Init.ShowCollection)
                    {
                        DeleteItem(Tog.transform.parent.gameObject);
                    }

                    CollectionTable.Remove(Pid);

                    DeleteElement(Pid);

                    UguiNoticeBox.Show("取消收藏成功");
                }
            }
        }

    }


    /// <summary>
    /// Appends an xml element with the id and does not check for duplicates; Collection_ValueChange
    /// checks CollectionTable first.
    /// </summary>
    public void AddElement(string Id)
    {
        string XmlPath = GetXmlPath();

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.Load(XmlPath);

        XmlNode root = xmlDoc.SelectSingleNode("note");
        XmlElement element = xmlDoc.CreateElement("xml");

        element.SetAttribute("id", Id);

        root.AppendChild(element);

        xmlDoc.Save(XmlPath);
    }

    /// <summary>
    /// Removes only the first entry with the Id; breaking right away also avoids continuing over
    /// ChildNodes after it changed.
    /// </summary>
    public void DeleteElement(string Id)
    {
        string XmlPath = GetXmlPath();

        XmlDocument xmlDoc = new XmlDocument();

        xmlDoc.Load(XmlPath);

        XmlNode root = xmlDoc.SelectSingleNode("note");

        XmlNodeList list = root.ChildNodes;

        foreach (XmlNode item in list)
        {
            if (item.Attributes["id"].Value == Id)
            {
                root.RemoveChild(item);
                break;
            }
        }


        xmlDoc.Save(XmlPath);
    }
}
