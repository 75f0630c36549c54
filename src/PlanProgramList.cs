/*
 * Switches between the plan list window and a window listing the products used by one plan.
 * RefreshPlan turns the plan table into PlanData and hands it to the PlanPage. LoadProgramList
 * reads the plan's ProgramList.xml and builds one row per known product, and BackOrderWindows
 * removes those rows and switches back. ShowCreatOrderByPlan asks the server for an order code
 * before passing the plan to ManageOrderController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 方案节目单管理
/// </summary>
public class PlanProgramList : MonoBehaviour
{
    /// <summary>
    /// 节目单窗口
    /// </summary>
    public GameObject ProgramListWindows;
    /// <summary>
    /// 方案窗口
    /// </summary>
    public GameObject PlanWindows;
    /// <summary>
    /// 铺贴节目列表
    /// </summary>
    public RectTransform ProgramList;
    /// <summary>
    /// 方案列表
    /// </summary>
    public PlanPage PList;
    /// <summary>
    /// 方案名称
    /// </summary>
    private string PlanName = string.Empty;
    /// <summary>
    /// 没有下载方案
    /// </summary>
    public GameObject NullText;
    public void RefreshPlan()
    {
        ArrayList plans = new ArrayList();
        DataTable PT = UserDataHelper.GetPlan();
        for (int i = 0; i < PT.Rows.Count; i++)
        {
            string Plan_Id = PT.Rows[i]["id"].ToString();
            string Plan_Name = PT.Rows[i]["plan_name"].ToString();
            string Plan_Scene_Id = PT.Rows[i]["scene_id"].ToString();
            string Plan_Scene_Number = PT.Rows[i]["scene_title"].ToString();
            string Plan_Time = PT.Rows[i]["plan_time"].ToString();
            // The folder is the user plan path plus the plan name, the same place PlanPage reads
            // thumbnails from and deletes.
            string Plan_Path = GlobalClass.GetUserPlan_Path() + "/" + Plan_Name;
            plans.Add(new PlanData(Plan_Id, Plan_Name, Plan_Scene_Id, Plan_Scene_Number, Plan_Path, Plan_Time));
        }
        // The empty-state text shows only when there are no rows.
        NullText.SetActive(plans.Count == 0);
        PList.SetItems(plans);
    }

    /// <summary>
    /// 载入节目单
    /// </summary>
    public void LoadProgramList(GameObject go)
    {
        PlanWindows.SetActive(false);
        ProgramListWindows.SetActive(true);
        // The second '*' field of the row name is the plan name, which also names its folder.
        PlanName = go.name.Split('*')[1];
        string xmlpath = GlobalClass.GetUserPlan_Path() + "/" + PlanName + "/ProgramList.xml";
        Debug.Log(PlanName + "\n" + xmlpath);
        StartCoroutine(CreatPavingInformation(xmlpath));
    }

    #region 创建铺贴的节目单
    private IEnumerator CreatPavingInformation(string xmlpath)
    {
        // Old rows are removed and the list scrolled to the top before the file is read.
        ClearList(ProgramList);
        ProgramList.anchoredPosition = new Vector2(0, 0);
        WWW LoadXml = new WWW("file://" + GlobalClass.EscapeURL(xmlpath));
        yield return LoadXml;
        if (string.IsNullOrEmpty(LoadXml.error))
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(LoadXml.text);
            // Expects a root element "note", and only its "product" children become rows.
            XmlNodeList nodes = xmldoc.SelectSingleNode("note").ChildNodes;
            WWW LoadTexture = null;
            int i = 1;
            foreach (XmlNode node in nodes)
            {
                if (node.Name == "product")
                {
                    // The product id is the name attribute up to the first '*'.
                    string ProductId = node.Attributes["name"].Value.Split('*')[0];
                    // Unknown products get no row but still advance i, so numbers skip them. With
                    // A, B, C and B unknown, the rows read 1 and 3.
                    if (GlobalClass.ProductDictionary.ContainsKey(ProductId))
                    {
                        ProductData temp = GlobalClass.ProductDictionary[ProductId];
                        GameObject go = Instantiate(Resources.Load("Manage/ProgramListBase")) as GameObject;
                        // Naming the row after the product id lets ShowProduct find it from the
                        // clicked image's parent.
                        go.name = ProductId;
                        go.transform.SetParent(ProgramList, false);
                        go.transform.Find("Num/Text").GetComponent<Text>().text = i.ToString();
                        go.transform.Find("ProductType").GetComponent<Text>().text = temp.ParentName;
                        go.transform.Find("ProductSize").GetComponent<Text>().text = temp.Size;
                        go.transform.Find("ProductName").GetComponent<Text>().text = temp.Name;
                        if (!string.IsNullOrEmpty(temp.Price))
                        {
                            go.transform.Find("ProductSize").GetComponent<Text>().text += "\n价格(元)：" + temp.Price;
                        }
                        // Each image loads before the next row is built.
                        LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(temp.Image));
                        yield return LoadTexture;
                        if (string.IsNullOrEmpty(LoadTexture.error))
                        {
                            go.transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 120, 120, true, true);
                        }
                        go.transform.Find("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += ShowProduct;
                    }
                    i++;
                }
            }
        }
        else
        {
            Debug.Log(LoadXml.error);
        }
        Resources.UnloadUnusedAssets();
        // Windows are switched again after loading, whether or not the file was read.
        PlanWindows.SetActive(false);
        ProgramListWindows.SetActive(true);
    }

    private void ClearList(RectTransform List)
    {
        // Destroy takes effect at frame end, so indices stay valid in the loop. DetachChildren
        // empties the parent at once, so new rows are not counted with the dying ones.
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Climbs the product menu, matching tid to parentid, until a node's parentid is "6", and
    /// returns that title. Returns an empty string if nothing matches.
    /// </summary>
    private string GetTypeFromProduct(string parentid)
    {
        string parentname = string.Empty;
        foreach (XmlNode temp in GlobalClass.ProductMenuNodes)
        {
            if (temp.Attributes["tid"].Value == parentid)
            {
                if (temp.Attributes["parentid"].Value == "6")
                {
                    parentname = temp.Attributes["title"].Value;
                    break;
                }
                else
                {
                    parentname = GetTypeFromProduct(temp.Attributes["parentid"].Value);
                    break;
                }
            }
        }
        return parentname;
    }

    /// <summary>
    /// 查看产品
    /// </summary>
    /// <param name="Btn"></param>
    private void ShowProduct(UnityEngine.UI.Button Btn)
    {
        string ProductId = Btn.transform.parent.name;
        if (GlobalClass.ProductDictionary.ContainsKey(ProductId))
        {
            ProductData temp = GlobalClass.ProductDictionary[ProductId];
            string Name = temp.Name;
            string Size = temp.Size;
            string NameSize = string.Empty;
            // The number and size parts are each added only when present.
            if (!string.IsNullOrEmpty(Name))
            {
                NameSize = "产品编号：" + Name + "        ";
            }
            if (!string.IsNullOrEmpty(Size))
            {
                NameSize += "产品尺寸：" + Size;
            }
            string ImageBigPath = "file://" + GlobalClass.EscapeURL(temp.BigImage);
            uguiShowProduct.Show(ImageBigPath, NameSize);
        }
    }
    #endregion

    /// <summary>
    /// 返回方案管理窗口
    /// </summary>
    public void BackOrderWindows()
    {
        ProgramListWindows.SetActive(false);
        ClearList(ProgramList);
        PlanWindows.SetActive(true);
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 生成订单
    /// </summary>
    /// <param name="Item"></param>
    public void ShowCreatOrderByPlan(GameObject Item)
    {
        string Plan_Name = Item.name.Split('*')[1];
        // The row's SceneNumber label holds the Scene_Number that PlanPage filled in.
        string Scene_Number = Item.transform.Find("SceneNumber").GetComponent<Text>().text;
        string dirPath = GlobalClass.GetUserPlan_Path() + "/" + Plan_Name;
        WWWForm form = new WWWForm();
        form.AddField("a", "ordergetcode");
        form.AddField("username", UserDataHelper.User_Name);
        // The device id is sent MD5-hashed alongside the user name.
        form.AddField("uuid", GlobalClass.MD5Encrypt(GlobalClass.GetDeviceId()));
        WWW GetCode = new WWW(GlobalClass.NetworkApi, form);
        UguiWaitingBox.Show("处理中...", GetCode, delegate (WWW ResultWWW)
            {
                Debug.Log(ResultWWW.text);
                UguiWaitingBox.Close();
                if (string.IsNullOrEmpty(ResultWWW.error))
                {
                    // "-1" shows the server's message, "1" passes the second field on, and other
                    // codes show nothing.
                    string[] result = ResultWWW.text.Split('*');
                    switch (result[0])
                    {
                        case "-1":
                            UguiMessageBox.Show("提示", result[1]);
                            break;
                        case "1":
                            ManageOrderController.Init.SetNetInformation(result[1]);
                            // Role "5" users only get a notice. For everyone else, the plan name,
                            // scene label and folder go to SetOrderInformation.
                            if (UserDataHelper.Role == "5")
                            {
                                UguiNoticeBox.Show("方案已经保存到本地，请前往个人中心查看");
                            }
                            else
                            {
                                ManageOrderController.Init.SetOrderInformation(Plan_Name, Scene_Number, dirPath);
                            }
                            break;
                    }
                }
                else
                {
                    UguiMessageBox.Show("提示", "服务器连接失败，请重试");
                }
            });
    }
}
