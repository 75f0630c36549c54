using UnityEngine;
using System.Collections;
using DG.Tweening;
using Wilberforce;
using UnityEngine.UI;
using System.IO;
using System.Data;
using System.Xml;
public class SceneKuController : MonoBehaviour {

    public DIYSceneList SList;
    public RectTransform JiaZhuangList;
    public RectTransform GongZhuangList;
    public RectTransform FengGeList;

    private XmlNodeList TSNodes;

    public static AssetBundle SceneTemp;

    public static SceneKuController Init;

    private string SceneType="0";
    private string SceneStyle = string.Empty;

    private string LoadClass = "AllScene";

    void Awake() {
        if(Init==null){
            Init = this;
        }
    }

    void Start() {
        StartCoroutine(LoadType());
        Resources.UnloadUnusedAssets();
    }

    IEnumerator LoadType() {
        yield return null;

        XmlDocument XDT = new XmlDocument();
        XDT.Load(GlobeClass.GetXml_Path() + "/typeclass.xml");
        TSNodes = XDT.SelectSingleNode("note").ChildNodes;

        foreach (XmlNode node in TSNodes) {
            if (node.Attributes["parentid"].Value == "0") {
                GameObject go = Instantiate(Resources.Load("Prefabs/SceneTypeBase")as GameObject);
                go.name = "0-" + node.Attributes["id"].Value;
                go.transform.FindChild("Label").GetComponent<Text>().text = node.Attributes["name"].Value;
                go.transform.SetParent(JiaZhuangList, false);
                go.GetComponent<Toggle>().group = JiaZhuangList.parent.parent.parent.GetComponent<ToggleGroup>();
                go.GetComponent<ToggleValueChange>().ValueChange += SceneTypeChange;
            }
            else if (node.Attributes["parentid"].Value == "1") {
                GameObject go = Instantiate(Resources.Load("Prefabs/SceneTypeBase") as GameObject);
                go.name = "1-" + node.Attributes["id"].Value;
                go.transform.FindChild("Label").GetComponent<Text>().text = node.Attributes["name"].Value;
                go.transform.SetParent(GongZhuangList, false);
                go.GetComponent<Toggle>().group = GongZhuangList.parent.parent.parent.GetComponent<ToggleGroup>();
                go.GetComponent<ToggleValueChange>().ValueChange += SceneTypeChange;
            }
            else if (node.Attributes["parentid"].Value == "2") {
                GameObject go = Instantiate(Resources.Load("Prefabs/SceneTypeBase") as GameObject);
                go.name = node.Attributes["id"].Value;
                go.transform.FindChild("Label").GetComponent<Text>().text = node.Attributes["name"].Value;
                go.transform.SetParent(FengGeList, false);
                go.GetComponent<Toggle>().group = FengGeList.parent.parent.GetComponent<ToggleGroup>();
                go.GetComponent<ToggleValueChange>().ValueChange += SceneStyleChange;
            }
        }
    }

    void ClearList(RectTransform List) {
        for (int i = 0; i < List.childCount; i++) {
            Destroy(List.GetChild(i).gameObject);
        }
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }
    #region 界面按钮点击事件
    public void Help_Click() {
        HelpController.HelpShow();
    }

    #endregion

    public void SceneTypeChange(Toggle Tog) {
        if (Tog.isOn) {
            Tog.interactable = false;
            SceneType = Tog.name;
            LoadSceneList();
        }
        else {
            Tog.interactable = true;
        }
    }

    public void SceneStyleChange(Toggle Tog) {
        if (Tog.isOn) {
            if (Tog.name == "All") {
                SceneStyle = string.Empty;
            }
            else {
                SceneStyle = Tog.name;
            }
            Tog.interactable = false;
            LoadSceneList();
        }
        else {
            Tog.interactable = true;
        }
    }

    public void LoadClassChange(Toggle Tog) {
        if (Tog.isOn) {
            Tog.interactable = false;
            LoadClass = Tog.name;
            LoadSceneList();
        }
        else {
            Tog.interactable = true;
        }
    }

    public void LoadSceneList() {
        DataTable temp = null;
        ArrayList templist = new ArrayList();
        temp = DataHelper.SelectSceneByTypeAndStyle(SceneType, SceneStyle);

        switch (LoadClass) {
            case "AllScene":
                for (int n = 0; n < temp.Rows.Count; n++) {
                    string Scene_ID = temp.Rows[n]["id"].ToString();
                    string Scene_Title = temp.Rows[n]["scene_title"].ToString();
                    string Scene_Image = GlobeClass.GetScene_Path() + "/" + temp.Rows[n]["scene_image"].ToString();
                    string Scene_Url = temp.Rows[n]["scene_url"].ToString();
                    string Scene_Path = temp.Rows[n]["scene_path"].ToString();
                    templist.Add(new SceneInformation(Scene_ID,Scene_Title , Scene_Image, Scene_Url, Scene_Path));
                }
                SList.Type = SceneListType.AllScenen;
                break;
            case "DownLoad":
                for (int n = 0; n < temp.Rows.Count; n++) {
                    if (File.Exists(GlobeClass.GetScene_Path() + "/" + temp.Rows[n]["scene_path"].ToString())) {
                        string Scene_ID = temp.Rows[n]["id"].ToString();
                        string Scene_Title = temp.Rows[n]["scene_title"].ToString();
                        string Scene_Image = GlobeClass.GetScene_Path() + "/" + temp.Rows[n]["scene_image"].ToString();
                        string Scene_Url = temp.Rows[n]["scene_url"].ToString();
                        string Scene_Path = temp.Rows[n]["scene_path"].ToString();
                        templist.Add(new SceneInformation(Scene_ID, Scene_Title, Scene_Image, Scene_Url, Scene_Path));
                    }
                }
                SList.Type = SceneListType.DownLoad;
                break;
        }
        SList.SetItems(templist);
    }
}
