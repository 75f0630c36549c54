/*
 * Builds a base-map panel from an HXFile. It sizes this RectTransform, decodes the image bytes
 * into the sprite, and spawns one labelled button per point at that point's anchored position.
 * Clicking a button looks up this object's name in GlobalClass.HXLayout, finds the XML child whose
 * title attribute equals the clicked label, and loads the scene number that child names. LoadScene
 * queries the scene row, loads its background texture, stores it and the scene id on
 * MainController, notifies the server, and additively loads the DIY scene on top of the active
 * one.
 */
using UnityEngine;
using System.Collections;
using InteractionApp;
using System;
using UnityEngine.UI;
using System.Data;
using System.Xml;

public class HXBase : MonoBehaviour
{

    //创建底图编辑器界面
    public void CreatBase(HXFile hxfile)
    {

        RectTransform rectTransform = GetComponent<RectTransform>();

        rectTransform.sizeDelta = GlobalClass.StringToVector2(hxfile.HXSize);
        // The zero-size texture is only a holder: LoadImage resizes it to the decoded image, and
        // markNonReadable true drops the CPU-side copy. If the bytes fail to decode, the Image
        // keeps whatever sprite it already had.
        Texture2D HXTexture = new Texture2D(0, 0, TextureFormat.RGBA32, false);

        if (HXTexture.LoadImage(hxfile.HXImage, true))
        {
            GetComponent<Image>().sprite = ImageTool.CreatSprite(HXTexture);

        }
        for (int i = 0; i < hxfile.Points.Count; i++)
        {
            HXFPointInformation FPoint = hxfile.Points[i];
            // Each point gets its own PointBase prefab instance. SetParent with worldPositionStays
            // false keeps the prefab's local layout, so anchoredPosition is measured inside the
            // base map.
            GameObject Icon = (GameObject)GameObject.Instantiate(Resources.Load("MIVETRO/PointBase"));
            Icon.transform.SetParent(rectTransform, false);
            Icon.GetComponent<RectTransform>().anchoredPosition = GlobalClass.StringToVector2(FPoint.Position);
            Icon.name = FPoint.Name;
            Icon.transform.Find("TextBG/Label").GetComponent<Text>().text = FPoint.Text;
            // The label text set just above is what Icon_Click later matches against the layout's
            // title attributes, so point text and XML titles must agree exactly.
            Icon.GetComponent<ButtonClick>().ButtonOnClick += Icon_Click;
        }


        //内存优化
        Resources.UnloadUnusedAssets();
    }

    public void Icon_Click(Button Btn)
    {
        string label = Btn.transform.Find("TextBG/Label").GetComponent<Text>().text;
      
        // This object's name is the key into HXLayout; a name with no entry makes the click do
        // nothing.
        if (GlobalClass.HXLayout.Contains(this.name))
        {
            XmlNodeList pointNodes = ((XmlNode)GlobalClass.HXLayout[this.name]).ChildNodes;
          
            foreach (XmlNode Node in pointNodes)
            {

                // Only the first child whose title equals the label is used; later children with
                // the same title are skipped by the break.
                if (Node.Attributes["title"].Value == label) {
                    LoadScene(Node.Attributes["scene"].Value);
                    break;
                }
            }
          
        }

    }

    //加载场景
    void LoadScene(string Number)
    {
        DataTable Data = DataHelper.SelectSceneBySceneNumber(Number);
        // Only the first returned row is used; an empty result shows a message box instead of
        // loading.
        if (Data.Rows.Count > 0)
        {
            string FilePath = GlobalClass.GetApp_FilePath() + "/" + Data.Rows[0]["scene_path"].ToString();
            string SceneName = Data.Rows[0]["scene_number"].ToString();
            Texture2D BackGround = ImageTool.LoadTexture2DByPath(FilePath, true);
            BackGround.name = SceneName;
            MainController.DefaultBackGroud = BackGround;
            MainController.SceneId = Data.Rows[0]["id"].ToString();
            SendMessageToServer.SendSceneMessage(MainController.SceneId);
            PlanController.ReductionPlanPath = string.Empty;
            // Records the current scene's name before DIY is loaded additively on top of it,
            // rather than replacing it.
            GlobalClass.HideSceneName= UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            UnityEngine.SceneManagement.SceneManager.LoadScene("DIY", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }
        else
        {
            UguiMessageBox.Show("提示", "文件不存在");
        }
    }

}
