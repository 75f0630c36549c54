/*
 * Scene browser window. It slides in, builds the space type and style toggles from
 * GlobalClass.SceneTypeNodes, then queries scenes through DataHelper and passes the resulting
 * SceneData list to its ScenePageView. Four filter fields (space type, style, sort order and load
 * state) hold the current query. Each toggle handler updates one field and reloads the list, while
 * typing in the search box runs a text query instead. Both queries share the same load-state
 * filtering, and the load state is also written to the page's Type so that its delete and favorite
 * handlers act to match the view.
 */
using System;
using System.IO;
using System.Xml;
using System.Data;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SceneViewer : MonoBehaviour
{
    public ScenePageView SPage;

    public RectTransform FilterPanel;
    public GameObject FilterBlocker;
    /// <summary>
    /// Set while the filter panel tween runs. Show and hide return early meanwhile so that their
    /// tweens cannot overlap.
    /// </summary>
    private bool AnimPlay = false;

    [Header("空间分类列表")]
    public RectTransform SpaceType0List;
    public RectTransform SpaceStyleList;
    public RectTransform SpaceType1List;
    public RectTransform StateList;

    [Header("搜索属性")]
    public InputField SelectTextBox;

    public RectTransform Windows;

    /// <summary>
    /// Default filter values; each is replaced by the name of the toggle the user selects.
    /// </summary>
    private string SpaceType = "0-";
    private string SpaceStyle = "all";
    private string Sort = "New";
    private string LoadState = "AllScene";
    private string SelectText = string.Empty;

    public static void Show(UnityAction<string, Texture2D> _CallBack)
    {
        // Instantiates the "SceneView" prefab from Resources and sets the callback right away,
        // before the new object's Start runs.
        GameObject sceneView = Instantiate(Resources.Load("SceneView")) as GameObject;
        sceneView.name = "SceneView";
        sceneView.GetComponent<SceneViewer>().SPage.CallBack = _CallBack;
    }

    void Start()
    {
        StartCoroutine(IStart());
    }

    /// <summary>
    /// 页面加载动画
    /// </summary>
    private IEnumerator IStart()
    {
        // Waits one frame before starting the slide-in tween; the scene types and the list load
        // only when that tween completes.
        yield return null;
        Windows.DOAnchorPosY(0, 0.3f).OnComplete(() =>
        {
            LoadSceneType();
        });
    }

    /// <summary>
    /// 加载场景分类
    /// </summary>
    private void LoadSceneType()
    {
        // Types are fetched on first use and reused from GlobalClass afterwards.
        if (GlobalClass.SceneTypeNodes == null)
            GlobalClass.GetSceneType();
        GameObject SceneTypeBox = Resources.Load("PeiDeng/TypeBase") as GameObject;
        for (int i = 0; i < GlobalClass.SceneTypeNodes.Count; i++)
        {
            XmlNode temp = GlobalClass.SceneTypeNodes[i];
            // Only nodes with parentid 0, 1 or 2 become toggles; all other nodes are skipped.
            if (temp.Attributes["parentid"].Value == "0" || temp.Attributes["parentid"].Value == "1" || temp.Attributes["parentid"].Value == "2")
            {
                GameObject Box = Instantiate(SceneTypeBox);
                // The toggle is named after the node id, and that name becomes the SpaceType or
                // SpaceStyle filter value when the toggle is selected.
                Box.name = temp.Attributes["id"].Value;
                Box.transform.Find("Label").GetComponent<Text>().text = temp.Attributes["name"].Value;
                Box.GetComponent<Toggle>().isOn = false;
                Box.GetComponent<Toggle>().interactable = true;

                switch (temp.Attributes["parentid"].Value)
                {
                    case "0":
                        Box.GetComponent<Toggle>().group = SpaceType0List.GetComponent<ToggleGroup>();
                        Box.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(SpaceTypeChange);
                        Box.transform.SetParent(SpaceType0List, false);
                        break;
                    case "2":
                        Box.GetComponent<Toggle>().group = SpaceStyleList.GetComponent<ToggleGroup>();
                        Box.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(SpaceStyleChange);
                        Box.transform.SetParent(SpaceStyleList, false);
                        break;
                    case "1":
                        // Parentid 1 toggles sit in SpaceType1List but share SpaceType0List's
                        // toggle group and handler, so only one space type is selected across both
                        // lists.
                        Box.GetComponent<Toggle>().group = SpaceType0List.GetComponent<ToggleGroup>();
                        Box.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(SpaceTypeChange);
                        Box.transform.SetParent(SpaceType1List, false);
                        break;
                }
            }
        }
        LoadSceneList();

    }

    #region Filter

    public void ShowFilterPanel()
    {
        if (AnimPlay)
            return;
        AnimPlay = true;
        FilterPanel.gameObject.SetActive(true);
        FilterBlocker.SetActive(true);
        // Slides the panel left by its own width. The blocker is activated along with it.
        FilterPanel.DOAnchorPosX(-FilterPanel.sizeDelta.x, .3f).OnComplete(() =>
        {
            AnimPlay = false;
        });
    }

    public void HideFilterPanel()
    {
        if (AnimPlay)
            return;
        AnimPlay = true;
        // When hiding, the panel and blocker are deactivated only after the tween ends.
        FilterPanel.DOAnchorPosX(10, 0.3f).OnComplete(() =>
        {
            AnimPlay = false;
            FilterBlocker.SetActive(false);
            FilterPanel.gameObject.SetActive(false);
        }
        );
    }
    #endregion

    #region 加载场景
    /// <summary>
    /// All the toggle handlers follow this pattern. The selected toggle is made non-interactive so
    /// that it cannot be clicked off, and it is re-enabled when another toggle in its group turns
    /// it off. Only the on event reloads the list.
    /// </summary>
    public void SortChange(Toggle Tog)
    {
        if (Tog.isOn)
        {
            Tog.interactable = false;
            Sort = Tog.name;
            LoadSceneList();
        }
        else
        {
            Tog.interactable = true;
        }
    }

    public void SelectScene(InputField InputText)
    {
        // Reacts only when the text differs from the last query. Clearing the box reloads the
        // normal filtered list.
        if (InputText.text != SelectText)
        {
            SelectText = InputText.text;
            if (SelectText == string.Empty)
                LoadSceneList();
            else
                SelectSceneList(SelectText);
        }
    }

    private void SelectSceneList(string text)
    {
        SelectText = text;
        ArrayList TempList = new ArrayList();
        string identify = "0";
        // Text search uses Sort and identify "0" but not SpaceType or SpaceStyle.
        DataTable ds = DataHelper.SelectSceneByText(text, Sort, identify);
        // Any LoadState other than these three leaves TempList empty.
        switch (LoadState)
        {
            case "AllScene":
                for (int i = 0; i < ds.Rows.Count; i++)
                {
                    AddSceneInformation(TempList, ds.Rows[i]);
                }
                break;
            case "DownLoad":
                for (int i = 0; i < ds.Rows.Count; i++)
                {
                    // "DownLoad" keeps only rows whose scene file exists under the app file path.
                    if (File.Exists(GlobalClass.GetApp_FilePath() + "/" + ds.Rows[i]["scene_path"].ToString()))
                        AddSceneInformation(TempList, ds.Rows[i]);
                }
                break;
            case "Favorites":
                for (int i = 0; i < ds.Rows.Count; i++)
                {
                    // "Favorites" keeps only rows whose id is a key in the favorites dictionary.
                    if (SceneFavorites.Init.FavoritesScenes.ContainsKey(ds.Rows[i]["id"].ToString()))
                        AddSceneInformation(TempList, ds.Rows[i]);
                }
                break;
        }
        // Type is set before SetItems so that the page's handlers see the new view.
        SPage.Type = LoadState;
        SPage.SetItems(TempList);
    }

    /// <summary>
    /// 类型改变
    /// </summary>
    public void SpaceTypeChange(Toggle Tog)
    {
        if (Tog.isOn)
        {
            Tog.interactable = false;
            SpaceType = Tog.name;
            LoadSceneList();
        }
        else
        {
            Tog.interactable = true;
        }
    }

    public void SpaceStyleChange(Toggle Tog)
    {
        if (Tog.isOn)
        {
            Tog.interactable = false;
            SpaceStyle = Tog.name;
            LoadSceneList();
        }
        else
        {
            Tog.interactable = true;
        }
    }

    public void LoadStateChange(Toggle Tog)
    {
        if (Tog.isOn)
        {
            Tog.interactable = false;
            LoadState = Tog.name;
            LoadSceneList();
        }
        else
        {
            Tog.interactable = true;
        }
    }

    private void LoadSceneList()
    {
        // Clears the search box so that it does not show text the new list no longer matches.
        SelectTextBox.text = string.Empty;
        string identify = "0";
        ArrayList TempList = new ArrayList();
        // Passes "all" as the third filter and identify "0", together with the current type, style
        // and sort.
        DataTable ds = DataHelper.SelectSceneByTypeAndStyle(SpaceType, SpaceStyle, "all", Sort, identify);
        switch (LoadState)
        {
            case "AllScene":
                for (int i = 0; i < ds.Rows.Count; i++)
                {
                    AddSceneInformation(TempList, ds.Rows[i]);
                }
                break;
            case "DownLoad":
                for (int i = 0; i < ds.Rows.Count; i++)
                {
                    if (File.Exists(GlobalClass.GetApp_FilePath() + "/" + ds.Rows[i]["scene_path"].ToString()))
                        AddSceneInformation(TempList, ds.Rows[i]);
                }
                break;
            case "Favorites":
                for (int i = 0; i < ds.Rows.Count; i++)
                {
                    if (SceneFavorites.Init.FavoritesScenes.ContainsKey(ds.Rows[i]["id"].ToString()))
                        AddSceneInformation(TempList, ds.Rows[i]);
                }
                break;
        }
        SPage.Type = LoadState;
        SPage.SetItems(TempList);
    }

    /// <summary>
    /// Copies one row into SceneData. int.Parse throws if scene_layout is not an integer, and that
    /// value becomes the Type that decides whether ILoadItems tracks downloads.
    /// </summary>
    private void AddSceneInformation(ArrayList TempList, DataRow Row)
    {
        string SceneId = Row["id"].ToString();
        string SceneNumber = Row["scene_number"].ToString();
        string SceneImage = Row["scene_image"].ToString();
        string ScenePath = Row["scene_path"].ToString();
        string SceneText = Row["scene_text"].ToString();
        int type = int.Parse(Row["scene_layout"].ToString());
        TempList.Add(new SceneData(SceneId, SceneNumber, SceneImage, ScenePath, SceneText, type));
    }
    #endregion

    public void Close()
    {
        // Slides the window up by 700 and destroys it once the tween ends.
        Windows.DOAnchorPosY(700, 0.3f).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }

    public void ShowDownList()
    {
        // Acts only when a DownSceneController instance exists.
        if (DownSceneController.Init != null)
            DownSceneController.Init.ShowDownSceneList();
    }
}
