/*
 * Switches between the plan list and a detail panel for one plan, which shows the plan's scene
 * image and the products it uses. ShowDemandPanel reads the plan name from the clicked row's
 * "id*name" parent name and starts GetDemand, which fills the panel from SceneImage.jpg and
 * paving.xml in the plan folder. GetDemand sets SceneImagePath and ShowDemandPanel sets PlanName;
 * ShowSceneImage and SavePhoto read them later, so the panel has to be opened first.
 * CloseDemandPanel undoes the switch and empties the panel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Xml;

public class ManagePlanController : MonoBehaviour
{
    public PlanList PList;      //方案列表
    public GameObject PlanPanel;    //方案列表面板
    public GameObject DemandPanel;  //方案需求显示面板

    private string SceneImagePath = string.Empty;
    private string PlanName = string.Empty;

    public void ShowDemandPanel(Button Btn)
    {
        DemandPanel.SetActive(true);
        PlanPanel.SetActive(false);
        // Index 1 needs a '*' in the parent's name; a parent named "7*Kitchen" gives "Kitchen".
        PlanName = Btn.transform.parent.name.Split('*')[1];
        StartCoroutine(GetDemand(PlanName));
    }


    //显示方案所需要的产品
    IEnumerator GetDemand(string planName)
    {
        // Loading starts one frame later, after the panel switch.
        yield return null;
        string path = GlobeClass.GetUserPlan_Path() + "/" + planName;

        Texture2D texture = GlobeClass.LoadTextureByPath(path + "/SceneImage.jpg");
        SceneImagePath = path + "/SceneImage.jpg";
        DemandPanel.transform.FindChild("Content/PlanImage").GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(Vector2.zero, new Vector2(texture.width, texture.height)), new Vector2(0.5f, 0.5f));


        XmlDocument XDT = new XmlDocument();
        // With no resolver, external references in the XML, such as a DTD, are not fetched.
        XDT.XmlResolver = null;
        XDT.Load(path + "/paving.xml");
        XmlNodeList nodes = XDT.SelectSingleNode("note").ChildNodes;

        foreach (XmlNode node in nodes)
        {
            if (node.Name == "light")
            {
                foreach (XmlNode temp in GlobeClass.ProductNodes)
                {
                    // Only the part of the light's name before '*' is compared with each product
                    // cid. The first match wins, lights with no match are skipped, and a light
                    // listed twice adds two rows.
                    if (temp.Attributes["cid"].Value == node.Attributes["name"].Value.Split('*')[0])
                    {
                        GameObject go = Instantiate(Resources.Load("Manage/PlanProduct")) as GameObject;

                        // The row is named by cid so that ShowProductImage can find the product
                        // again from the clicked image's parent.
                        go.name = temp.Attributes["cid"].Value;
                        go.transform.FindChild("Name").GetComponent<Text>().text = temp.Attributes["title"].Value;
                        go.transform.FindChild("Image").GetComponent<Image>().sprite = GlobeClass.CreatSprite(GlobeClass.LoadTextureByPath(GlobeClass.GetProduct_Path() + "/" + temp.Attributes["src"].Value), 80, 80);
                        go.transform.FindChild("Price").GetComponent<Text>().text = "¥" + temp.Attributes["price"].Value;

                        go.transform.FindChild("Image").GetComponent<ButtonClick>().ButtonOnClick += ShowProductImage;
                        go.transform.SetParent(DemandPanel.transform.FindChild("Content/ProductScrollView/List").GetComponent<RectTransform>(), false);
                        break;
                    }
                }
            }
        }
        Resources.UnloadUnusedAssets();

    }


    //显示产品图片
    void ShowProductImage(Button Btn)
    {
        foreach (XmlNode node in GlobeClass.ProductNodes)
        {
            if (node.Attributes["cid"].Value == Btn.transform.parent.name)
            {
                string imagepath = GlobeClass.GetProduct_Path() + "/" + node.Attributes["bigthumb"].Value;
                uguiShowProduct.Show("file://" + imagepath, "编号：" + node.Attributes["title"].Value + "      价格：¥" + node.Attributes["price"].Value);
                break;
            }
        }        
    }


    //显示方案效果图
    public void ShowSceneImage()
    {
        uguiShowProduct.Show("file://" + SceneImagePath, string.Empty);
    }

    //清理滚动列表
    void ClearList(RectTransform List)
    {
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        // Destroy takes effect at the end of the frame, so detaching is what makes childCount zero
        // right away.
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }


    //关闭方案需求面板
    public void CloseDemandPanel()
    {
        DemandPanel.SetActive(false);
        PlanPanel.SetActive(true);

        // Clearing the sprite leaves the panel holding no reference to the texture when
        // UnloadUnusedAssets runs.
        DemandPanel.transform.FindChild("Content/PlanImage").GetComponent<Image>().sprite = null;
        ClearList(DemandPanel.transform.FindChild("Content/ProductScrollView/List").GetComponent<RectTransform>());
        SceneImagePath = string.Empty;
        Resources.UnloadUnusedAssets();
    }

    //保存图片到手机相册
    public void SavePhoto()
    {
        // The picker is added only for this call and removed afterwards. The plan name is used as
        // the saved image's name.
        ElicitIce.ImagePicker imga = gameObject.AddComponent<ElicitIce.ImagePicker>();
        string datatime = PlanName;
        if (imga.SaveImage(SceneImagePath, datatime))
        {
            UguiMessageBox.Show("提醒", "您的方案效果图已经保存到相册");
        }
        else
        {
            UguiMessageBox.Show("提示", "保存失败，请重试");
        }
        Destroy(imga);
    }
}
