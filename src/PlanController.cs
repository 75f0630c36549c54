/*
 * Saves the products arranged under the product panel as a plan folder and later rebuilds a plan
 * from such a folder. Saving hides the UI, waits for the frame to finish, captures the screen to a
 * JPG and writes ProgramList.xml. It then records the plan through UserDataHelper and posts a
 * request to the network API, whose reply decides whether the UI comes back or the order view
 * opens. Restoring runs once on Start, and only when the static ReductionPlanPath has been set
 * before this component starts. It reads either the version 4.0 "product" layout or the older
 * "light" layout, recreating one object per frame.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class PlanController : MonoBehaviour
{
    public GameObject UIWindows;
    /// <summary>
    /// Set by the first instance to wake; later instances leave it unchanged.
    /// </summary>
    public static PlanController Init;
    /// <summary>
    /// Folder of a plan to rebuild; an empty value means Start restores nothing.
    /// </summary>
    public static string ReductionPlanPath=string.Empty;
    private string PlanName = string.Empty;

    private void Awake()
    {
        if (Init == null) { Init = this; }
    }
    private void Start()
    {
        if (ReductionPlanPath != string.Empty)
        {
            // Started by name, so renaming ReductionPlan breaks this call without a compile error.
            StartCoroutine("ReductionPlan");
        }
    }

    /// 创建方案   
    public void CreatPlan()
    {
        // Nothing is saved when the panel holds no products.
        if (ProductController.Init.LightPanel.childCount > 0)
        {
            StartCoroutine(CreatPlanFiles());
        }
    }
    
    private IEnumerator CreatPlanFiles()
    {
        UIWindows.SetActive(false);
        // ReadPixels reads the current render target, so the capture must wait until this frame
        // has rendered with UIWindows hidden; otherwise the window would appear in the screenshot.
        yield return new WaitForEndOfFrame();
        DateTime time = DateTime.Now;
        // The folder name is the hash of the current time text, so it changes with each save made
        // at a different time.
        PlanName = GlobalClass.MD5Encrypt(time.ToString());
        string dirpath = GlobalClass.GetUserPlan_Path() + "/" + PlanName;
        int Texturewidth = Screen.width;
        int Textureheight = Screen.height;
        
        // RGB24 without mipmaps; EncodeToJPG works on the CPU-side pixels filled by ReadPixels, so
        // no Apply call is made before encoding.
        Texture2D t = new Texture2D(Texturewidth, Textureheight, TextureFormat.RGB24, false);
        t.ReadPixels(new Rect(0, 0, Texturewidth, Textureheight), 0, 0);
        Directory.CreateDirectory(dirpath);
        
        string SceneImagePath = dirpath + "/SceneImage.jpg";
        File.WriteAllBytes(SceneImagePath, t.EncodeToJPG(100));
        CreatPlanXml(dirpath);
        // For the "Self" scene the background texture itself is written into the plan folder and
        // "Self" is stored as its name; other scenes store only the background texture's name.
        if (MainController.SceneId == "Self")
        {
            File.WriteAllBytes(dirpath + "/BackGroud.jpg", ((Texture2D)MainController.Init.BackGroud.texture).EncodeToJPG(100));
            UserDataHelper.InsertPlan(PlanName, MainController.SceneId, "Self", time.ToString("yyyy-MM-dd HH:mm"));
        }
        else
        {
            UserDataHelper.InsertPlan(PlanName, MainController.SceneId, MainController.Init.BackGroud.texture.name, time.ToString("yyyy-MM-dd HH:mm"));
        }
        // The screenshot, XML and local plan record are already written at this point, so they
        // remain even if this request fails.
        WWWForm message = new WWWForm();
        message.AddField("a", "ordergetcode");
        message.AddField("username", UserDataHelper.User_Name);
        message.AddField("uuid", GlobalClass.MD5Encrypt(GlobalClass.GetDeviceId()));
        WWW NetworkObject = new WWW(GlobalClass.NetworkApi, message);
        UguiWaitingBox.Show("处理中...", NetworkObject, (WWW ResultWWW) =>
        {
            Debug.Log(ResultWWW.text);
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(ResultWWW.error))
            {
                // The reply is a status and a payload separated by '*', e.g. "1*abc" gives status
                // "1" and payload "abc". Status "-1" shows the payload as a message and brings the
                // UI back.
                string[] mess = ResultWWW.text.Split('*');
                switch (mess[0])
                {
                    case "-1":
                        UguiMessageBox.Show("提示", mess[1]);
                        UIWindows.SetActive(true);
                        break;
                    case "1":
                        OrderController.Init.SetNetInformation(mess[1]);
                        // Role "5" only gets a notice that the plan was saved; other roles
                        // continue to the order view with this plan's name, scene and folder.
                        if (UserDataHelper.Role == "5")
                        {
                            UguiNoticeBox.Show("方案已经保存到本地，请前往个人中心查看");
                            UIWindows.SetActive(true);
                        }
                        else
                        {
                            OrderController.Init.SetOrderInformation(PlanName, MainController.SceneId, dirpath);
                        }
                        break;
                }
            }
            else
            {
                // The UI is shown again so the user can retry after a connection failure.
                UIWindows.SetActive(true);
                UguiMessageBox.Show("提示", "服务器连接失败，请重试");
            }
        });
    }

    /// 创建方案配置文件
    private void CreatPlanXml(string dirpath)
    {
        // The XML is built as text, and the placeholder "content" is replaced by the generated
        // elements under a root marked version 4.0. ReductionPlan uses that mark to pick the newer
        // layout.
        string xmlText = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note version='4.0'>content</note>";
        StringBuilder strb = new StringBuilder();
        // Ambient intensity is stored as the red component of the ambient sky color.
        strb.Append("<ambient intensity='" + RenderSettings.ambientSkyColor.r.ToString() + "' />");
        for (int i = 0; i < ProductController.Init.LightPanel.childCount; i++)
        {
            // Every child of the panel is expected to carry a ModeBase.
            ModeBase Mode = ProductController.Init.LightPanel.GetChild(i).GetComponent<ModeBase>();
            strb.Append("<product");
            strb.Append(" name='" + Mode.name + "'");
            // Vectors use the "0.000" format, and only the z Euler angle is kept, because
            // restoring rotates about z alone.
            strb.Append(" position='" + Mode.transform.localPosition.ToString("0.000") + "'");
            strb.Append(" rotation='" + Mode.transform.rotation.eulerAngles.z.ToString("0.000") + "'");
            // Scale is taken from the ProductImage transform rather than the product root.
            strb.Append(" scale='" + Mode.ProductImage.transform.localScale.ToString("0.000") + "'");
            strb.Append(" planindex='" + Mode.PlanIndex.ToString() + "'");
            strb.Append(" intensity='" + Mode.Intensity.ToString("0.000") + "'");
            strb.Append(" range='" + Mode.Range.ToString("0.000") + "'");
            strb.Append(" isopenlight='" + Mode.IsOpenLight.ToString() + "'>");
            strb.Append("</product>");
        }
        xmlText = xmlText.Replace("content", strb.ToString());
        File.WriteAllText(dirpath + "/ProgramList.xml", xmlText);
    }

    /// 还原方案
    private IEnumerator ReductionPlan()
    {
        UguiWaitingBox.Show("还原方案中...");
        XmlDocument XDT = new XmlDocument();
        // A null resolver keeps the loader from fetching any external resources the file refers
        // to.
        XDT.XmlResolver = null;
        XDT.Load(ReductionPlanPath + "/ProgramList.xml");
        Debug.Log(ReductionPlanPath + "/ProgramList.xml");
        XmlNode Note = XDT.SelectSingleNode("note");
        XmlNodeList nodes = Note.ChildNodes;
        RectTransform ParentPanel = ProductController.Init.LightPanel;
        if (Note.Attributes["version"] != null && Note.Attributes["version"].Value == "4.0")
        {
            foreach (XmlNode node in nodes)
            {
                if (node.Name == "ambient")
                {
                    // The slider is set to the stored value, and the value is also applied
                    // directly through SetAmbientIntensity.
                    AmbientController.Init.AmbientSlider.value = float.Parse(node.Attributes["intensity"].Value);
                    AmbientController.Init.SetAmbientIntensity(float.Parse(node.Attributes["intensity"].Value), true);
                }
                else if (node.Name == "product")
                {
                    // Element names take the form "id*number", and the part before the first '*'
                    // is the dictionary key.
                    string productId = node.Attributes["name"].Value.Split('*')[0];
                    if (GlobalClass.ProductDictionary.ContainsKey(productId))
                    {
                        // The planindex attribute is optional and defaults to 0.
                        int planIndex = node.Attributes["planindex"] == null ? 0 : int.Parse(node.Attributes["planindex"].Value);
                        string goname = node.Attributes["name"].Value;
                        Vector3 goposition = GlobalClass.StringToVector3(node.Attributes["position"].Value);
                        Vector3 goscale = GlobalClass.StringToVector3(node.Attributes["scale"].Value);
                        ProductData data = GlobalClass.ProductDictionary[productId];
                        GameObject go = ModeTool.CreatModeObject(goname, data.File_Path, goposition, goscale, ParentPanel, planIndex);
                        // Waits one frame after each creation before setting lights, so a plan
                        // with n products takes at least n frames to restore.
                        yield return null;
                        if (go != null)
                        {
                            float Intensity = float.Parse(node.Attributes["intensity"].Value);
                            float Range = float.Parse(node.Attributes["range"].Value);
                            bool IsOpenLight = bool.Parse(node.Attributes["isopenlight"].Value);
                            float zAngle = 0;
                            // Rotation is optional; a missing attribute leaves the object at 0
                            // degrees about z.
                            if (node.Attributes["rotation"] != null)
                            {
                                zAngle = float.Parse(node.Attributes["rotation"].Value);
                            }
                            go.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, zAngle);
                            go.GetComponent<ModeBase>().SetLights(Intensity, Range, IsOpenLight);
                            MainController.Init.SetMode(go);
                        }
                    }
                }
            }
        }
        else
        {
            // Older layout: elements are named "light", plan index is always 0, and each must
            // carry a "color" attribute that is passed to SetLights.
            foreach (XmlNode node in nodes)
            {
                if (node.Name == "ambient")
                {
                    AmbientController.Init.AmbientSlider.value = float.Parse(node.Attributes["intensity"].Value);
                    AmbientController.Init.SetAmbientIntensity(float.Parse(node.Attributes["intensity"].Value), true);
                }
                else if (node.Name == "light")
                {
                    string productId = node.Attributes["name"].Value.Split('*')[0];
                    if (GlobalClass.ProductDictionary.ContainsKey(productId))
                    {
                        ProductData data = GlobalClass.ProductDictionary[productId];
                        string goname = node.Attributes["name"].Value;
                        Vector3 goposition = GlobalClass.StringToVector3(node.Attributes["position"].Value);
                        Vector3 goscale = GlobalClass.StringToVector3(node.Attributes["scale"].Value);
                        GameObject go = ModeTool.CreatModeObject(goname, data.File_Path, goposition, goscale, ParentPanel, 0);
                        yield return null;
                        if (go != null)
                        {
                            float Intensity = float.Parse(node.Attributes["intensity"].Value);
                            float Range = float.Parse(node.Attributes["range"].Value);
                            bool IsOpenLight = bool.Parse(node.Attributes["isopenlight"].Value);
                            float zAngle = 0;
                            if (node.Attributes["rotation"] != null)
                            {
                                zAngle = float.Parse(node.Attributes["rotation"].Value);
                            }
                            go.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, zAngle);
                            Color color = GlobalClass.StringToColor(node.Attributes["color"].Value);
                            go.GetComponent<ModeBase>().SetLights(Intensity, Range, IsOpenLight, color);
                            MainController.Init.SetMode(go);
                        }
                    }
                }
            }
        }
        if (ParentPanel.childCount > 0)
        {
            // Sets the drag counter to one past the number in the last child's name; a last child
            // named "A12*7" gives 8. Every child name must therefore contain a '*' followed by an
            // integer.
            ProductDrag.gi = int.Parse(ParentPanel.GetChild(ParentPanel.childCount - 1).name.Split('*')[1].Trim()) + 1;
        }
        // Frees assets left unreferenced after loading the products.
        Resources.UnloadUnusedAssets();
        UguiWaitingBox.Close();
    }
}
