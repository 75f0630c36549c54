/*
 * Shows the user's saved VR records from VRList.xml as a paged two-column grid, and handles
 * viewing, sharing and deleting each one. Start turns the file's note/VR nodes into UserVRData
 * items and hands them to SetItems; SetItem and ClearItem fill or blank one slot object. Each slot
 * is named after its record id, and the click handlers rebuild the record's folder path from that
 * name. Delete_Click and UpLoadFiles both edit the same XML file and keep Items in step with it.
 * ShowVR_Click builds a skybox from the folder's six face images and hides the menu canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using System.IO;
using UnityEngine.Events;
using System.Xml;

public class UserVRPage : PageListBase
{
    /// <summary>
    /// Subtracted from the scaled screen height in AdaptiveScreen, together with this rect's top
    /// and bottom offsets.
    /// </summary>
    public float ParentPadding;

    /// <summary>
    /// Set at the top of Start, before the existence check, so Delete_Click and UpLoadFiles have
    /// the path even when the list file is missing.
    /// </summary>
    private string XmlPath = string.Empty;

    /// <summary>
    /// Fits as many rows as the height allows (at least one), spreads leftover height as row
    /// spacing capped at 30, and sets two items per row. Example: available 700, cell height 200,
    /// padding 10 and 10 gives Lines = 3 and spacing (700 - 600 - 20) / 2 = 40, capped to 30.
    /// pageItems becomes 6 and the list height becomes 3*200 + 2*30 + 20 = 680.
    /// </summary>
    public override void AdaptiveScreen()
    {
        GridLayoutGroup LG = List.GetComponent<GridLayoutGroup>();
        float availableHeight = UICanvesScaler.GetScaleHeight() - Mathf.Abs(GetComponent<RectTransform>().offsetMax.y) - Mathf.Abs(GetComponent<RectTransform>().offsetMin.y) - ParentPadding;
        //不够显示1行
        if (availableHeight < LG.cellSize.y)
        {
            availableHeight = LG.cellSize.y;
        }

        int Lines = Mathf.FloorToInt(availableHeight / LG.cellSize.y);

        float Spac = 0f;
        // With a single row there is no gap to spread, and dividing by Lines - 1 would divide by
        // zero.
        if (Lines > 1)
        {
            Spac = (availableHeight - Lines * LG.cellSize.y - LG.padding.top - LG.padding.bottom) / (Lines - 1);
        }
        if (Spac > 30)
        {
            Spac = 30;
        }
        LG.spacing = new Vector2(LG.spacing.x, Spac);

        // Two per row matches the two columns used for the width below; DeleteUpdateItems also
        // walks this many slots.
        pageItems = Lines * 2;

        float w = 2 * LG.cellSize.x + LG.spacing.x + LG.padding.left + LG.padding.right;
        float h = Lines * LG.cellSize.y + (Lines - 1) * LG.spacing.y + LG.padding.top + LG.padding.bottom;
        List.sizeDelta = new Vector2(w, h);
    }

    /// <summary>
    /// If VRList.xml is absent, SetItems is never called and the grid stays as it was.
    /// </summary>
    private void Start()
    {
        XmlPath = GlobalClass.GetUser_VRPath() + "/VRList.xml";

        if (!File.Exists(XmlPath))
        {
            return;
        }

        XmlDocument MyXmlDocument = new XmlDocument();
        MyXmlDocument.Load(XmlPath);
        XmlNodeList XNL = MyXmlDocument.SelectNodes("note/VR");

        ArrayList Datas = new ArrayList();
        // Reads the nodes from last to first, so the last VR node in the file becomes the first
        // item shown.
        for (int i = XNL.Count - 1; i >= 0; i--)
        {
            // Each VR node needs id, title, time and url attributes; a missing one makes .Value
            // throw and stops Start.
            string Id = XNL[i].Attributes["id"].Value;
            
            string Title = XNL[i].Attributes["title"].Value;
            string Time = XNL[i].Attributes["time"].Value;
            string Url = XNL[i].Attributes["url"].Value;

            // The thumbnail lives in a folder named after the id, e.g. id "a1" gives <VR
            // path>/a1/Image.jpg.
            string Image = GlobalClass.GetUser_VRPath() + "/" + Id + "/Image.jpg";

            Datas.Add(new UserVRData(Id, Title, Time, Image,Url));
        }

        SetItems(Datas);
    }

    /// <summary>
    /// Undoes SetItem: restores the template name, blanks the picture and caption, and hides the
    /// slot.
    /// </summary>
    public override void ClearItem(GameObject Item)
    {
        Item.name = "VRBase";
        Item.transform.Find("VRImage").transform.GetComponent<Image>().sprite = null;
        Item.transform.Find("Title").transform.GetComponent<Text>().text = string.Empty;

        Item.SetActive(false);
    }

    /// <summary>
    /// DOLocalMoveX tweens the list to local x = -1000 over AnimSpeed, and Complete is called only
    /// when the tween ends.
    /// </summary>
    public override void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        List.GetComponent<RectTransform>().DOLocalMoveX(-1000, AnimSpeed).OnComplete(()=> { Complete(); });
    }

    /// <summary>
    /// Mirror of NextPageAnimation: tweens the list to local x = +1000 before calling Complete.
    /// </summary>
    public override void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        List.GetComponent<RectTransform>().DOLocalMoveX(1000, AnimSpeed).OnComplete(() => { Complete(); });
    }

    /// <summary>
    /// Builds a four-line caption of scene number, style, space and creation time. Style and space
    /// come from the first two entries DataHelper returns for the scene number.
    /// </summary>
    public override void SetItem(GameObject ItemObject, object ItemData)
    {
        UserVRData Data = (UserVRData)ItemData;

        // The object name carries the record id; Delete_Click, Share_Click and ShowVR_Click build
        // the record folder path from it.
        ItemObject.name = Data.Id;

        string[] StyleAndType = DataHelper.GetSceneStyleAndType(Data.SceneNumber);
        string Style = StyleAndType[0];
        string Type = StyleAndType[1];

        ItemObject.transform.Find("Title").transform.GetComponent<Text>().text ="编号：" + Data.SceneNumber + "\n风格：" + Style + "\n空间：" + Type +"\n创建时间：" + Data.CreatTime;

        ItemObject.transform.Find("VRImage").transform.GetComponent<Image>().sprite = ImageTool.LoadSpritByPath(Data.Image, true);

        ItemObject.SetActive(true);
    }

    /// <summary>
    /// After the user confirms, deletes the record folder, removes its VR node from the XML, saves,
    /// then updates the grid. An exception at any step shows the failure message, and steps already
    /// done are not undone.
    /// </summary>
    public void Delete_Click(GameObject Item)
    {
        UguiMessageBox.Show("提示", "您确定要删除该VR记录吗", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton MessageButton) =>
        {
            if (MessageButton == UguiMessageButton.Ok)
            {
                try
                {
                    Directory.Delete(GlobalClass.GetUser_VRPath() + "/" + Item.name, true);

                    XmlDocument MyXmlDocument = new XmlDocument();
                    MyXmlDocument.Load(XmlPath);
                    XmlNode RootNode = MyXmlDocument.SelectSingleNode("note");
                    XmlNodeList XNL = MyXmlDocument.SelectNodes("note/VR");
                    // Removes only the first match found from the end; break stops after it.
                    for (int i = XNL.Count - 1; i >= 0; i--)
                    {
                        if (XNL[i].Attributes["id"].Value == Item.name)
                        {
                            RootNode.RemoveChild(XNL[i]);
                            break;
                        }
                    }
                    MyXmlDocument.Save(XmlPath);

                    // Reached only when the folder and file changes succeeded, so the grid changes
                    // only after the disk does.
                    DeleteItem(Item);
                }
                catch
                {
                    UguiMessageBox.Show("提示", "删除失败");
                }
            }
        });
    }

    /// <summary>
    /// Only blanks and hides the slot; no slots are reordered here.
    /// </summary>
    public override void DeleteFirstItem(GameObject Item)
    {
        ClearItem(Item);
    }

    /// <summary>
    /// Moves the emptied slot behind the others, rebuilds GameObjectItems from child order, then
    /// loads the next record past the page into the last slot. Example: pageItems 6, index 2,
    /// ItemsIndex 8: record 8 + (6 - 2 - 1) = 11 fills slot 5 when Items.Count &gt; 11.
    /// </summary>
    public override void DeleteUpdateItems(int index, int ItemsIndex)
    {
        ClearItem(GameObjectItems[index]);

        // The GridLayoutGroup lays children out in sibling order, so the later items move up one
        // cell.
        GameObjectItems[index].transform.SetAsLastSibling();

        // Re-reads slots from child order, so GameObjectItems[pageItems - 1] is now the cleared
        // one; List must have at least pageItems children.
        for (int i = 0; i < pageItems; i++)
        {
            GameObjectItems[i] = List.GetChild(i).gameObject;
        }
        // With no record beyond the page, the last slot stays cleared and hidden.
        if (ItemsIndex + (pageItems - index - 1) < Items.Count)
        {
            IDeleteUpdateItems(ItemsIndex + (pageItems - index - 1));
        }
    }

    /// <summary>
    /// Fills the last slot the same way SetItem fills any slot.
    /// </summary>
    private void IDeleteUpdateItems(int ItemIndex)
    {
        UserVRData Data = (UserVRData)Items[ItemIndex];

        GameObjectItems[pageItems - 1].name = Data.Id;

        string[] StyleAndType = DataHelper.GetSceneStyleAndType(Data.SceneNumber);
        string Style = StyleAndType[0];
        string Type = StyleAndType[1];

        GameObjectItems[pageItems - 1].transform.Find("Title").transform.GetComponent<Text>().text = "编号：" + Data.SceneNumber + "\n风格：" + Style + "\n空间：" + Type + "\n创建时间：" + Data.CreatTime;

        GameObjectItems[pageItems - 1].transform.Find("VRImage").transform.GetComponent<Image>().sprite = ImageTool.LoadSpritByPath(Data.Image, true);

        GameObjectItems[pageItems - 1].SetActive(true);
    }

    /// <summary>
    /// A stored url is shared directly; an empty one goes through UpLoadFiles, which sets the url
    /// and then shares.
    /// </summary>
    public void Share_Click(GameObject Item)
    {
        UserVRData Data = (UserVRData)Items[GetIndexInItems(Item)];

        if (Data.Url != string.Empty)
        {
            ShareController.CreatShare(Data.Url, Data.Image, Data.SceneNumber);
        }
        else
        {
            UpLoadFiles(Data, GlobalClass.GetUser_VRPath() + "/" + Item.name);
        }
    }

    /// <summary>
    /// Posts the six face images and the record fields while a waiting box shows. The reply is
    /// split on '*' into a status code and a message or url. On "1" the url goes into the XML node
    /// and Items, then sharing starts; "-1" shows the message; other codes do nothing. The files
    /// are read before sending, so a missing face file throws here and nothing is sent.
    /// </summary>
    private void UpLoadFiles(UserVRData VRData,string FilePath)
    {
        WWWForm Form = new WWWForm();
        Form.AddField("a", "uploadvr");
        Form.AddField("userid", UserDataHelper.User_Name);
        Form.AddBinaryData("up", File.ReadAllBytes(FilePath + "/Up.jpg"));
        Form.AddBinaryData("down", File.ReadAllBytes(FilePath + "/Down.jpg"));
        Form.AddBinaryData("left", File.ReadAllBytes(FilePath + "/Right.jpg"));
        Form.AddBinaryData("right", File.ReadAllBytes(FilePath + "/Left.jpg"));
        Form.AddBinaryData("front", File.ReadAllBytes(FilePath + "/Front.jpg"));
        Form.AddBinaryData("back", File.ReadAllBytes(FilePath + "/Back.jpg"));
        Form.AddField("brandid", UserDataHelper.Brand);
        Form.AddField("scenenumber", VRData.SceneNumber);
        // Only roles other than "5" send paving.xml, so only they need that file.
        if (UserDataHelper.Role != "5")
        {
            // The paving file is sent as UTF-8 text, not as binary data.
            Form.AddField("paving", System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(FilePath + "/paving.xml")));
        }
        UnityEngine.WWW Www = new UnityEngine.WWW(GlobalClass.NetworkApi, Form);

        UguiWaitingBox.Show("上传中...", Www, (UnityEngine.WWW WWWResult) =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                // Example: a reply "1*X" gives {"1", "X"}; a "1" or "-1" reply without '*' makes
                // ResultStrs[1] throw.
                string[] ResultStrs = WWWResult.text.Split('*');
                switch (ResultStrs[0])
                {
                    case "-1":
                        UguiMessageBox.Show("提示", ResultStrs[1]);
                        break;
                    case "1":

                        XmlDocument MyXmlDocument = new XmlDocument();
                        MyXmlDocument.Load(XmlPath);
                        XmlNodeList XNL = MyXmlDocument.SelectNodes("note/VR");
                        for (int i = XNL.Count - 1; i >= 0; i--)
                        {
                            if (XNL[i].Attributes["id"].Value == VRData.Id)
                            {
                                XNL[i].Attributes["url"].Value = ResultStrs[1];
                                break;
                            }
                        }
                        MyXmlDocument.Save(XmlPath);

                        VRData.Url = ResultStrs[1];

                        // Stores the updated record in Items by id, so a later Share_Click finds
                        // the url and skips uploading.
                        for (int i = 0; i < Items.Count; i++)
                        {
                            if (((UserVRData)Items[i]).Id == VRData.Id)
                            {
                                Items[i] = VRData;
                                break;
                            }
                        }

                        ShareController.CreatShare(ResultStrs[1], FilePath + "/ShareLogo.jpg", VRData.SceneNumber);

                        break;
                }
            }
            else
            {
                // Choosing Ok calls UpLoadFiles again with the same arguments, rebuilding the
                // form; this can repeat as often as the user retries.
                UguiMessageBox.Show("提示", "服务器连接失败，是否重试？", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) =>
                {
                    if (Ubtn == UguiMessageButton.Ok)
                    {
                        UpLoadFiles(VRData, FilePath);
                    }
                });
            }
        });
    }

    /// <summary>
    /// Loads the six faces, puts them on a SkyBox prefab at the origin, spawns a Panoramic prefab
    /// linked to it, and hides the menu UI.
    /// </summary>
    public void ShowVR_Click(GameObject Item)
    {
        string vrPath = GlobalClass.GetUser_VRPath() + "/" + Item.name;

        FloatingController.Hide();

        Texture2D Front = ImageTool.LoadTexture2DByPath(vrPath + "/Front.jpg", true);
        Texture2D Back = ImageTool.LoadTexture2DByPath(vrPath + "/Back.jpg", true);
        Texture2D Up = ImageTool.LoadTexture2DByPath(vrPath + "/Up.jpg", true);
        Texture2D Down = ImageTool.LoadTexture2DByPath(vrPath + "/Down.jpg", true);
        Texture2D Left = ImageTool.LoadTexture2DByPath(vrPath + "/Left.jpg", true);
        Texture2D Right = ImageTool.LoadTexture2DByPath(vrPath + "/Right.jpg", true);

        // Clamp keeps filtering at a face edge from blending in the opposite edge, which would
        // show seams.
        Front.wrapMode = TextureWrapMode.Clamp;
        Back.wrapMode = TextureWrapMode.Clamp;
        Up.wrapMode = TextureWrapMode.Clamp;
        Down.wrapMode = TextureWrapMode.Clamp;
        Left.wrapMode = TextureWrapMode.Clamp;
        Right.wrapMode = TextureWrapMode.Clamp;

        // The prefab's children must be named Front, Back, Up, Down, Left and Right for the Find
        // calls below.
        GameObject Sky = Instantiate(Resources.Load("UserVR/SkyBox")) as GameObject;
        Sky.name = "SkyBox";
        Sky.transform.position = Vector3.zero;

        Sky.transform.Find("Front").GetComponent<MeshRenderer>().material.mainTexture = Front;
        Sky.transform.Find("Back").GetComponent<MeshRenderer>().material.mainTexture = Back;
        Sky.transform.Find("Up").GetComponent<MeshRenderer>().material.mainTexture = Up;
        Sky.transform.Find("Down").GetComponent<MeshRenderer>().material.mainTexture = Down;
        Sky.transform.Find("Left").GetComponent<MeshRenderer>().material.mainTexture = Left;
        Sky.transform.Find("Right").GetComponent<MeshRenderer>().material.mainTexture = Right;

        GameObject Panoramic = Instantiate(Resources.Load("UserVR/Panoramic")) as GameObject;
        Panoramic.name = "Panoramic";
        Panoramic.transform.position = Vector3.zero;

        Panoramic.GetComponent<UserVRController>().Sky = Sky;

        // Hides both the menu camera and the canvas while the panorama is up.
        MenuController.Init.UICanvas.worldCamera.gameObject.SetActive(false);
        MenuController.Init.UICanvas.gameObject.SetActive(false);
    }
}
