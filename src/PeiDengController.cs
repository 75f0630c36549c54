/*
 * Drives a scene-browsing screen: it builds filter toggles from the shared scene-type XML nodes,
 * holds the current filter choices in private string fields, and on each change queries
 * DataHelper, wraps the rows as SceneData and replaces SPage's items. Toggle handlers and the tab
 * switch write those fields and call LoadSceneList. Typed or scanned text goes to SelectSceneList,
 * which first tries KeywordPress to turn known category names into a filtered query and otherwise
 * runs a text search. Either result list can be narrowed to scenes whose files exist on disk or to
 * favorites. Favorites come from the SceneFavorites singleton, which mirrors an XML file in the
 * user folder and must have run Awake before the Favorites filter is used.
 */
using System.Xml;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Every path that changes the filter state ends in LoadSceneList, SelectSceneList or KeywordPress,
/// and each of them hands SPage a complete new list rather than patching the old one.
/// </summary>
public class PeiDengController : MonoBehaviour
{
    public ScenePage SPage;
    public RectTransform FilterPanel;
    public GameObject FilterBlocker;
    /// <summary>
    /// True while a filter panel tween runs; Show and Hide return early meanwhile so two tweens
    /// never drive the panel at once, and the OnComplete callbacks clear it.
    /// </summary>
    private bool AnimPlay = false;

    [Header("空间分类列表")]
    public RectTransform SpaceType0List;
    public RectTransform SpaceStyleList;
    public RectTransform SpaceType1List;
    public RectTransform StateList;
    [Header("户型分类列表")]
    public RectTransform HuXingList;
    public RectTransform HXStyleList;
    public RectTransform HXStateList;
    [Header("楼盘分类列表")]
    public RectTransform CityList;
    public RectTransform HouseList;
    public RectTransform HouseStateList;
    [Header("排序按钮列表")]
    public RectTransform ExtraList;
    public TabsController Tabs;
    [Header("搜索属性")]
    public InputField SelectTextBox;

    public static AssetBundle SceneTemp = null;

    /// <summary>
    /// Set only inside Tabs_ValueChange, so the handlers fired by its programmatic isOn changes
    /// skip their own reload, leaving one LoadSceneList at the end.
    /// </summary>
    private bool SetType = false;
    /// <summary>
    /// Ids from parentid 0 and 1 carry a "0-" or "1-" prefix in their toggle names, and
    /// SpaceTypeChange copies that name here; plain "0-" is the tab-0 default with no id chosen.
    /// </summary>
    private string SpaceType = "0-";
    private string SpaceStyle = "all";
    private string HuXing = "all";
    private string HXStyle = "all";
    private string House = "all";
    private string City = "all";
    /// <summary>
    /// Never set by the UI; LoadSceneList rebuilds it from City and House on every call.
    /// </summary>
    private string HouseType = "all";
    private string Sort = "New";
    private string LoadState = "AllScene";
    private string SelectText = string.Empty;

    //所需的关键词字典
    public Dictionary<string, string> Function0Dictionary = new Dictionary<string, string>();
    /// <summary>
    /// Each keyword dictionary maps a category name from the type XML to its id; LoadSceneType
    /// fills them, keeping the first id when a name repeats, and KeywordPress scans their keys as
    /// substrings of the search text.
    /// </summary>
    public Dictionary<string, string> Function1Dictionary = new Dictionary<string, string>();
    public Dictionary<string, string> StyleDictionary = new Dictionary<string, string>();
    private Dictionary<string, string> HuXingDictionary = new Dictionary<string, string>();
    private Dictionary<string, string> HXStyleDictionary = new Dictionary<string, string>();
    private Dictionary<string, string> CityDictionary = new Dictionary<string, string>();
    private Dictionary<string, string> HouseDictionary = new Dictionary<string, string>();

    // Use this for initialization
    void Start()
    {
        // Builds every toggle list and ends with the first LoadSceneList, so the screen shows
        // results as soon as it starts.
        LoadSceneType();

        // Runs after the many Instantiate calls above, asking Unity to drop assets nothing
        // references and forcing a managed collection.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    private void LoadSceneType()
    {
        // Loads the type nodes lazily; the code below and City_ValueChange both read
        // GlobalClass.SceneTypeNodes directly.
        if (GlobalClass.SceneTypeNodes == null)
        {
            GlobalClass.GetSceneType();
        }
        // One prefab serves every toggle; each clone needs a "Label" child with a Text, plus
        // Toggle and ToggleValueChange components, or the lookups below fail with a null
        // reference.
        Object Base = Resources.Load("PeiDeng/TypeBase");
        GameObject allToggle = Instantiate(Base) as GameObject;
        allToggle.name = "all";
        allToggle.transform.Find("Label").GetComponent<Text>().text = "全部";
        // The "all" house entry starts on and locked, so HouseList always has a selected first
        // child, which Tabs_ValueChange reaches through GetChild(0).
        allToggle.GetComponent<Toggle>().isOn = true;
        allToggle.GetComponent<Toggle>().interactable = false;
        allToggle.GetComponent<Toggle>().group = HouseList.GetComponent<ToggleGroup>();
        allToggle.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(HouseChange);
        allToggle.transform.SetParent(HouseList, false);
        for (int i = 0; i < GlobalClass.SceneTypeNodes.Count; i++)
        {
            XmlNode typeNode = GlobalClass.SceneTypeNodes[i];
            GameObject Temp = Instantiate(Base) as GameObject;
            Temp.name = typeNode.Attributes["id"].Value;
            Temp.transform.Find("Label").GetComponent<Text>().text = typeNode.Attributes["name"].Value;
            Temp.GetComponent<Toggle>().isOn = false;
            Temp.GetComponent<Toggle>().interactable = true;
            // Fixed parentid values 0, 1, 2, 5, 6 and 7 choose a list; any other parentid is
            // treated as a house and lands in HouseList.
            switch (typeNode.Attributes["parentid"].Value)
            {
                case "0":
                    // For example, id "15" under parentid 0 becomes the toggle name "0-15", and
                    // SpaceTypeChange later stores exactly that string in SpaceType.
                    Temp.name = "0-" + Temp.name;
                    Temp.GetComponent<Toggle>().group = SpaceType0List.GetComponent<ToggleGroup>();
                    Temp.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(SpaceTypeChange);
                    Temp.transform.SetParent(SpaceType0List, false);
                    if (!Function0Dictionary.ContainsKey(typeNode.Attributes["name"].Value))
                    {
                        Function0Dictionary.Add(typeNode.Attributes["name"].Value, typeNode.Attributes["id"].Value);
                    }
                    break;
                case "2":
                    Temp.GetComponent<Toggle>().group = SpaceStyleList.GetComponent<ToggleGroup>();
                    Temp.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(SpaceStyleChange);
                    Temp.transform.SetParent(SpaceStyleList, false);
                    if (!StyleDictionary.ContainsKey(typeNode.Attributes["name"].Value))
                    {
                        StyleDictionary.Add(typeNode.Attributes["name"].Value, typeNode.Attributes["id"].Value);
                    }
                    break;
                case "1":
                    Temp.name = "1-" + Temp.name;
                    // Joins SpaceType0List's group though parented under SpaceType1List, so
                    // switching on an entry from either list switches off the other list's entry,
                    // and both feed the single SpaceType value.
                    Temp.GetComponent<Toggle>().group = SpaceType0List.GetComponent<ToggleGroup>();
                    Temp.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(SpaceTypeChange);
                    Temp.transform.SetParent(SpaceType1List, false);
                    if (!Function1Dictionary.ContainsKey(typeNode.Attributes["name"].Value))
                    {
                        Function1Dictionary.Add(typeNode.Attributes["name"].Value, typeNode.Attributes["id"].Value);
                    }
                    break;
                case "5":
                    // Layout entries reuse SpaceTypeChange, so in tab 1 the chosen layout id is
                    // sent as SpaceType, with no prefix.
                    Temp.GetComponent<Toggle>().group = HuXingList.GetComponent<ToggleGroup>();
                    Temp.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(SpaceTypeChange);
                    Temp.transform.SetParent(HuXingList, false);
                    if (!HuXingDictionary.ContainsKey(typeNode.Attributes["name"].Value))
                    {
                        HuXingDictionary.Add(typeNode.Attributes["name"].Value, typeNode.Attributes["id"].Value);
                    }
                    break;
                case "6":
                    // Layout styles likewise reuse SpaceStyleChange and land in SpaceStyle.
                    Temp.GetComponent<Toggle>().group = HXStyleList.GetComponent<ToggleGroup>();
                    Temp.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(SpaceStyleChange);
                    Temp.transform.SetParent(HXStyleList, false);
                    if (!HXStyleDictionary.ContainsKey(typeNode.Attributes["name"].Value))
                    {
                        HXStyleDictionary.Add(typeNode.Attributes["name"].Value, typeNode.Attributes["id"].Value);
                    }
                    break;
                case "7":
                    Temp.GetComponent<Toggle>().group = CityList.GetComponent<ToggleGroup>();
                    Temp.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(City_ValueChange);
                    Temp.transform.SetParent(CityList, false);
                    if (!CityDictionary.ContainsKey(typeNode.Attributes["name"].Value))
                    {
                        CityDictionary.Add(typeNode.Attributes["name"].Value, typeNode.Attributes["id"].Value);
                    }
                    break;
                default:
                    Temp.GetComponent<Toggle>().group = HouseList.GetComponent<ToggleGroup>();
                    Temp.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(HouseChange);
                    Temp.transform.SetParent(HouseList, false);
                    if (!HouseDictionary.ContainsKey(typeNode.Attributes["name"].Value))
                    {
                        HouseDictionary.Add(typeNode.Attributes["name"].Value, typeNode.Attributes["id"].Value);
                    }
                    break;
            }
        }

        //加载场景列表
        LoadSceneList();
    }

    #region 城市与楼盘

    /// <summary>
    /// Only the toggle being switched on does any work; it is locked so a second click can't turn
    /// it off, while the toggle switched off becomes clickable again.
    /// </summary>
    public void City_ValueChange(Toggle Tog)
    {
        Tog.interactable = !Tog.isOn;
        if (Tog.isOn)
        {
            City = Tog.name;

            //清空右侧的楼盘
            GlobalClass.ClearList(HouseList);
            // HouseList is emptied and rebuilt for the chosen city, with a fresh locked "all"
            // entry first.
            Object Base = Resources.Load("PeiDeng/TypeBase");
            GameObject allToggle = Instantiate(Base) as GameObject;
            allToggle.name = "all";
            allToggle.transform.Find("Label").GetComponent<Text>().text = "全部";

            allToggle.GetComponent<Toggle>().isOn = true;
            allToggle.GetComponent<Toggle>().interactable = false;
            // Reset because the previous house may not belong to the new city; the query then asks
            // for the whole city.
            House = "all";

            allToggle.GetComponent<Toggle>().group = HouseList.GetComponent<ToggleGroup>();
            allToggle.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(HouseChange);
            allToggle.transform.SetParent(HouseList, false);

            for (int i = 0; i < GlobalClass.SceneTypeNodes.Count; i++)
            {
                XmlNode typeNode = GlobalClass.SceneTypeNodes[i];
                bool inCity = false;
                string parentId = typeNode.Attributes["parentid"].Value;
                if (Tog.name == "all")
                {
                    // With the toggle named "all" chosen, every node outside the six fixed
                    // parentid values counts as a house; otherwise only nodes whose parentid
                    // equals the chosen city id are kept.
                    if (parentId != "0" && parentId != "1" && parentId != "2" && parentId != "5" && parentId != "6" && parentId != "7")
                    {
                        inCity = true;
                    }
                }
                else
                {
                    if (Tog.name == parentId)
                    {
                        inCity = true;
                    }
                }

                if (inCity)
                {
                    GameObject Temp = Instantiate(Base) as GameObject;
                    Temp.name = typeNode.Attributes["id"].Value;
                    Temp.transform.Find("Label").GetComponent<Text>().text = typeNode.Attributes["name"].Value;
                    Temp.GetComponent<Toggle>().isOn = false;
                    Temp.GetComponent<Toggle>().interactable = true;

                    Temp.GetComponent<Toggle>().group = HouseList.GetComponent<ToggleGroup>();
                    Temp.GetComponent<ToggleValueChange>().ValueChange += new ToggleValueChange.ToggleValueChangeEventHandler(HouseChange);
                    Temp.transform.SetParent(HouseList, false);
                }
            }
            // Resizes the rebuilt list, then reloads using the new City and House="all".
            ListSwitch.AdjustSize(HouseList);
            LoadSceneList();
        }
    }

    #endregion

    #region 模型空间

    //方案设计列表标签变化
    public void Tabs_ValueChange()
    {
        // Clears City and House and resets each filter field for the new tab before touching
        // toggles, so the single reload below sees consistent values.
        SetType = true;
        City = "all";
        House = "all";
        switch (Tabs.Index)
        {
            case 0:
                SpaceType = "0-";
                SpaceStyle = "all";
                Sort = "New";
                LoadState = "AllScene";
                // Switching on each group's first child turns the others off through the toggle
                // group; while SetType is set, SpaceTypeChange, SpaceStyleChange and HouseChange
                // don't overwrite the values assigned here, but SortChange and City_ValueChange
                // still write their fields.
                StateList.GetChild(0).GetComponent<Toggle>().isOn = true;
                SpaceType0List.GetChild(0).GetComponent<Toggle>().isOn = true;
                SpaceStyleList.GetChild(0).GetComponent<Toggle>().isOn = true;
                SpaceType1List.GetChild(0).GetComponent<Toggle>().isOn = true;
                SelectTextBox.placeholder.GetComponent<Text>().text = "请输入您想要搜索的场景";
                break;
            case 1:
                // Tabs 1 and 2 use "all" for SpaceType instead of tab 0's "0-", and LoadSceneList
                // sends IsApartment "1" for them.
                SpaceType = "all";
                SpaceStyle = "all";
                Sort = "New";
                LoadState = "AllScene";
                HXStateList.GetChild(0).GetComponent<Toggle>().isOn = true;
                //区域
                HuXingList.GetChild(0).GetComponent<Toggle>().isOn = true;
                //风格
                HXStyleList.GetChild(0).GetComponent<Toggle>().isOn = true;
                SelectTextBox.placeholder.GetComponent<Text>().text = "请输入您想要搜索的户型";
                break;
            case 2:
                SpaceType = "all";
                SpaceStyle = "all";
                Sort = "New";
                LoadState = "AllScene";
                CityList.GetChild(0).GetComponent<Toggle>().isOn = true;
                HouseList.GetChild(0).GetComponent<Toggle>().isOn = true;
                SelectTextBox.placeholder.GetComponent<Text>().text = "请输入您想要搜索的楼盘";
                break;
        }
        // One reload for all the resets above; SetType is cleared only afterwards so later user
        // clicks reload again.
        LoadSceneList();
        SetType = false;
    }

    #endregion

    public void ShowFilterPanel()
    {
        if (AnimPlay)
        {
            return;
        }
        AnimPlay = true;

        FilterPanel.gameObject.SetActive(true);
        FilterBlocker.SetActive(true);
        // Slides the panel so its right part shows; for a panel 600 wide the target x is -600 + 45
        // = -555, and the hide tween returns it to 45.
        FilterPanel.DOAnchorPosX(-FilterPanel.sizeDelta.x + 45, 0.3f).OnComplete(() =>
        {
            AnimPlay = false;
        });
    }
    public void HideFilterPanel()
    {
        if (AnimPlay)
        {
            return;
        }
        AnimPlay = true;

        // The blocker and panel are deactivated only in OnComplete, after the slide-out has
        // finished.
        FilterPanel.DOAnchorPosX(45, 0.3f).OnComplete(() =>
        {
            AnimPlay = false;
            FilterBlocker.SetActive(false);
            FilterPanel.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Does nothing when the text equals the last recorded search; an emptied box reloads the
    /// filtered list, and any other text searches.
    /// </summary>
    public void SelectScene(InputField InputText)
    {
        if (InputText.text != SelectText)
        {
            SelectText = InputText.text;
            if (SelectText == string.Empty)
            {
                LoadSceneList();
            }
            else
            {
                SelectSceneList(SelectText);
            }
        }
    }

    private void SelectSceneList(string text)
    {
        // Recorded here as well so that a QR result set into the box isn't searched a second time
        // by SelectScene.
        SelectText = text;
        // A true return means KeywordPress has already given SPage its list, so the plain text
        // search is skipped.
        if (KeywordPress(SelectText, Tabs.Index))
        {
            return;
        }

        ArrayList TempList = new ArrayList();
        string IsApartment = "0";
        if (Tabs.Index == 1 || Tabs.Index == 2)
        {
            IsApartment = "1";
        }

        // Searches by the raw text with the current Sort; tabs 1 and 2 send IsApartment "1", tab 0
        // sends "0".
        var SceneTable = DataHelper.SelectSceneByText(text, Sort, IsApartment);
        switch (LoadState)
        {
            case "AllScene":
                for (int i = 0; i < SceneTable.Rows.Count; i++)
                {
                    AddSceneInformation(TempList, SceneTable.Rows[i]);
                }
                break;
            case "DownLoad":
                for (int i = 0; i < SceneTable.Rows.Count; i++)
                {
                    // Counts as downloaded when the file at the app folder plus the row's
                    // scene_path exists.
                    if (System.IO.File.Exists(GlobalClass.GetApp_FilePath() + "/" + SceneTable.Rows[i]["scene_path"].ToString()))
                    {
                        AddSceneInformation(TempList, SceneTable.Rows[i]);
                    }
                }
                break;
            case "Favorites":
                for (int i = 0; i < SceneTable.Rows.Count; i++)
                {
                    // Needs SceneFavorites.Init and its loaded dictionary, so a SceneFavorites
                    // instance must have run Awake first.
                    if (SceneFavorites.Init.FavoritesScenes.ContainsKey(SceneTable.Rows[i]["id"].ToString()))
                    {
                        AddSceneInformation(TempList, SceneTable.Rows[i]);
                    }
                }
                break;
        }

        SPage.Type = LoadState;
        SPage.SetItems(TempList);
    }

    //快捷方式加载场景
    private bool KeywordPress(string InputText, int Index)
    {
        // Only the dictionaries of the current tab are checked, and the first key found inside the
        // text wins within each dictionary. A hit queries by category with sort "New" and hands
        // SPage the full result, ignoring Sort and LoadState. With no hit it returns false and the
        // caller falls back to text search.
        bool IsPress = false;
        if (Index == 0)
        {
            //模型方案
            string Type = "0-";
            string Style = "all";
            foreach (string Key in Function0Dictionary.Keys)
            {
                if (InputText.Contains(Key))
                {
                    Type = "0-" + Function0Dictionary[Key];
                    break;
                }
            }
            // Runs after the group-0 loop and overwrites Type, so when the text holds names from
            // both groups, the "1-" id is used.
            foreach (string Key in Function1Dictionary.Keys)
            {
                if (InputText.Contains(Key))
                {
                    Type = "1-" + Function1Dictionary[Key];
                    break;
                }
            }
            foreach (string Key in StyleDictionary.Keys)
            {
                // Style keys are matched without the suffix 风格, so a key written as name plus that
                // suffix matches text containing just the name.
                if (InputText.Contains(Key.Replace("风格", string.Empty)))
                {
                    Style = StyleDictionary[Key];
                    break;
                }
            }
            // Runs when at least one of type or style was recognized; the one not found stays at
            // its default.
            if (Type != "0-" || Style != "all")
            {
                ArrayList TempList = new ArrayList();
                var SceneTable = DataHelper.SelectSceneByTypeAndStyle(Type, Style, "all", "New", "0");
                for (int i = 0; i < SceneTable.Rows.Count; i++)
                {
                    AddSceneInformation(TempList, SceneTable.Rows[i]);
                }
                Debug.Log(SceneTable.Rows.Count);
                SPage.Type = "AllScene";
                SPage.SetItems(TempList);
                IsPress = true;
            }
        }
        else if (Index == 1)
        {
            //户型
            string Type = "all";
            string Style = "all";
            foreach (string Key in HuXingDictionary.Keys)
            {
                if (InputText.Contains(Key))
                {
                    Type = HuXingDictionary[Key];
                    break;
                }
            }
            foreach (string Key in HXStyleDictionary.Keys)
            {
                if (InputText.Contains(Key))
                {
                    Style = HXStyleDictionary[Key];
                    break;
                }
            }

            // The layout id is sent as the type argument, as LoadSceneList does for tab 1.
            if (Type != "all" || Style != "all")
            {
                ArrayList TempList = new ArrayList();
                var SceneTable = DataHelper.SelectSceneByTypeAndStyle(Type, Style, "all", "New", "1");
                for (int i = 0; i < SceneTable.Rows.Count; i++)
                {
                    AddSceneInformation(TempList, SceneTable.Rows[i]);
                }
                Debug.Log(SceneTable.Rows.Count);
                SPage.Type = "AllScene";
                SPage.SetItems(TempList);
                IsPress = true;
            }
        }
        else if (Index == 2)
        {
            //城市与楼盘
            string cityId = "all";
            string houseId = "all";
            foreach (string Key in CityDictionary.Keys)
            {
                if (InputText.Contains(Key))
                {
                    cityId = CityDictionary[Key];
                    break;
                }
            }
            foreach (string Key in HouseDictionary.Keys)
            {
                if (InputText.Contains(Key))
                {
                    houseId = HouseDictionary[Key];
                    break;
                }
            }

            if (cityId != "all" || houseId != "all")
            {
                string HouseAndCity = string.Empty;
                // Builds the same city-house string as LoadSceneList: "-h" for a house alone, "c-"
                // for a city alone, "c-h" for both.
                if (cityId == "all")
                {
                    HouseAndCity = "-" + houseId;
                }
                else if (houseId == "all")
                {
                    HouseAndCity = cityId + "-";
                }
                else
                {
                    HouseAndCity = cityId + "-" + houseId;
                }

                ArrayList TempList = new ArrayList();
                var SceneTable = DataHelper.SelectSceneByTypeAndStyle("all", "all", HouseAndCity, "New", "1");
                for (int i = 0; i < SceneTable.Rows.Count; i++)
                {
                    AddSceneInformation(TempList, SceneTable.Rows[i]);
                }
                Debug.Log(SceneTable.Rows.Count);
                SPage.Type = "AllScene";
                SPage.SetItems(TempList);
                IsPress = true;
            }
        }

        return IsPress;
    }

    /// <summary>
    /// Unlike the other handlers, this one stores Sort even while SetType is set; only the reload
    /// is skipped.
    /// </summary>
    public void SortChange(Toggle Tog)
    {
        if (Tog.isOn)
        {
            Tog.interactable = false;
            Sort = Tog.name;
            if (!SetType)
                LoadSceneList();
        }
        else
        {
            Tog.interactable = true;
        }
    }

    public void Help_Click()
    {
        HelpController.HelpShow("PeiDengHelp");
    }

    /// <summary>
    /// The toggle's name is stored as is, so group entries keep their "0-"/"1-" prefix and layout
    /// entries send their bare id.
    /// </summary>
    public void SpaceTypeChange(Toggle Tog)
    {
        if (Tog.isOn)
        {
            Tog.interactable = false;
            if (!SetType)
            {
                SpaceType = Tog.name;
                LoadSceneList();
            }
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
            if (!SetType)
            {
                SpaceStyle = Tog.name;
                LoadSceneList();
            }
        }
        else
        {
            Tog.interactable = true;
        }
    }

    private void HouseChange(Toggle Tog)
    {
        // Locks the selected house and unlocks the one just turned off in a single step.
        Tog.interactable = !Tog.isOn;
        if (Tog.isOn)
        {
            if (!SetType)
            {
                House = Tog.name;
                LoadSceneList();
            }
        }
    }

    /// <summary>
    /// The toggle name must be AllScene, DownLoad or Favorites, the three values both list builders
    /// switch on; any other name leaves the list empty.
    /// </summary>
    public void LoadStateChange(Toggle Tog)
    {
        if (Tog.isOn)
        {
            Tog.interactable = false;

            if (!SetType)

            {
                LoadState = Tog.name;
                LoadSceneList();
            }
        }
        else
        {
            Tog.interactable = true;
        }
    }

    /// <summary>
    /// Queries by the stored filters and replaces SPage's items; LoadSceneType, City_ValueChange,
    /// Tabs_ValueChange and the toggle handlers all end here.
    /// </summary>
    private void LoadSceneList()
    {
        // The box is emptied because the list now reflects the filters rather than any typed text.
        SelectTextBox.text = string.Empty;

        string IsApartment = "0";
        HouseType = "all";

        #region 楼盘户型

        // HouseType encodes the city-house pair. For example, City "12" with House "all" gives
        // "12-"; with House "30" it gives "12-30"; City "all" with House "30" gives "-30"; both
        // "all" give "all". In tab 0 it stays "all".
        if (Tabs.Index == 1 || Tabs.Index == 2)
        {
            IsApartment = "1";
            if (City == "all")
            {
                if (House == "all")
                {
                    HouseType = House;
                }
                else
                {
                    HouseType = "-" + House;
                }
            }
            else
            {
                if (House == "all")
                {
                    HouseType = City + "-";
                }
                else
                {
                    HouseType = City + "-" + House;
                }
            }
        }

        #endregion

        ArrayList TempList = new ArrayList();

        var SceneTable = DataHelper.SelectSceneByTypeAndStyle(SpaceType, SpaceStyle, HouseType, Sort, IsApartment);
        switch (LoadState)
        {
            case "AllScene":
                for (int i = 0; i < SceneTable.Rows.Count; i++)
                {
                    AddSceneInformation(TempList, SceneTable.Rows[i]);
                }
                break;
            case "DownLoad":
                for (int i = 0; i < SceneTable.Rows.Count; i++)
                {
                    if (System.IO.File.Exists(GlobalClass.GetApp_FilePath() + "/" + SceneTable.Rows[i]["scene_path"].ToString()))
                    {
                        AddSceneInformation(TempList, SceneTable.Rows[i]);
                    }
                }
                break;
            case "Favorites":
                for (int i = 0; i < SceneTable.Rows.Count; i++)
                {
                    if (SceneFavorites.Init.FavoritesScenes.ContainsKey(SceneTable.Rows[i]["id"].ToString()))
                    {
                        AddSceneInformation(TempList, SceneTable.Rows[i]);
                    }
                }
                break;
        }

        SPage.Type = LoadState;
        SPage.SetItems(TempList);
    }

    /// <summary>
    /// Needs the columns id, scene_number, scene_image, scene_path, scene_text and scene_layout;
    /// int.Parse throws a FormatException when scene_layout isn't an integer.
    /// </summary>
    private void AddSceneInformation(ArrayList TempList, DataRow Row)
    {
        var SceneId = Row["id"].ToString();
        var SceneNumber = Row["scene_number"].ToString();
        var SceneImage = Row["scene_image"].ToString();
        var ScenePath = Row["scene_path"].ToString();
        var SceneText = Row["scene_text"].ToString();
        var Layout = int.Parse(Row["scene_layout"].ToString());
        TempList.Add(new SceneData(SceneId, SceneNumber, SceneImage, ScenePath, SceneText, Layout));
    }

    public void ShowDownList()
    {
        DownSceneController.Init.ShowDownSceneList();
    }
   
    public void QRShow()
    {
        // The scanner result may be a URL carrying a sceneid parameter or the id itself.
        QRViewer.Show((string Result) =>
        {
            var SceneId = GlobalClass.GetUrlParameter(Result, "sceneid");
            // An empty parameter result means no sceneid was found, so the whole scanned text is
            // used as the search.
            if (SceneId == string.Empty)
            {
                SceneId = Result;
            }

            // Shows the id in the box, then searches it through the keyword and text paths.
            SelectTextBox.text = SceneId;
            SelectSceneList(SceneId);
        });
    }

    public void ASR(InputField CallBackField)
    {
        ASRController.Show(CallBackField);
    }
}
/// <summary>
/// Keeps favorite scene ids both in memory and in SceneCollection.xml in the user folder; the
/// dictionary serves as a set, with every value null.
/// </summary>
public class SceneFavorites : MonoBehaviour
{
    public Dictionary<string, string> FavoritesScenes;
    public static SceneFavorites Init;

    private string GetXmlPath()
    {
        return GlobalClass.GetUser_FilePath() + "/SceneCollection.xml";
    }

    /// <summary>
    /// The first instance becomes Init and loads the file; any later instance skips loading, so its
    /// FavoritesScenes stays null.
    /// </summary>
    void Awake()
    {
        if (Init == null)
        {
            Init = this;
            LoadFavoritesScenes();
        }
    }

    private void LoadFavoritesScenes()
    {
        string Path = GetXmlPath();

        // Creates the file with an empty note root so the Load and SelectSingleNode("note") below
        // always succeed.
        if (!System.IO.File.Exists(Path))
        {
            string Text = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note></note>";
            System.IO.File.WriteAllText(Path, Text);
        }

        XmlDocument Doc = new XmlDocument();
        Doc.XmlResolver = null;
        Doc.Load(Path);
        XmlNode Root = Doc.SelectSingleNode("note");
        XmlNodeList Nodes = Root.ChildNodes;
        FavoritesScenes = new Dictionary<string, string>();
        for (int i = 0; i < Nodes.Count; i++)
        {
            XmlNode Node = Nodes[i];
            // Every child of note must carry an id attribute, whatever its element name; repeated
            // ids are loaded once.
            if (!FavoritesScenes.ContainsKey(Node.Attributes["id"].Value))
            {
                FavoritesScenes.Add(Node.Attributes["id"].Value, null);
            }
        }
    }

    /// <summary>
    /// Returns true only when the state changed: adding an id already present or removing one that
    /// is absent returns false and leaves the file alone. Each change updates the dictionary first,
    /// then the file.
    /// </summary>
    public bool FavoritesEdit(string ScenId, bool Value)
    {
        if (Value)
        {
            if (!FavoritesScenes.ContainsKey(ScenId))
            {
                FavoritesScenes.Add(ScenId, null);
                AddElement(ScenId);
                return true;
            }
            return false;
        }
        else
        {
            if (FavoritesScenes.ContainsKey(ScenId))
            {
                FavoritesScenes.Remove(ScenId);
                DeleteElement(ScenId);
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Re-reads the file on every call and appends an element named xml with an id attribute, the
    /// form LoadFavoritesScenes reads back.
    /// </summary>
    public void AddElement(string Id)
    {
        string Path = GetXmlPath();
        XmlDocument XDoc = new XmlDocument();
        XDoc.XmlResolver = null;
        XDoc.Load(Path);

        XmlNode Root = XDoc.SelectSingleNode("note");
        XmlElement XE = XDoc.CreateElement("xml");
        XE.SetAttribute("id", Id);
        Root.AppendChild(XE);

        XDoc.Save(Path);
    }

    public void DeleteElement(string Id)
    {
        string Path = GetXmlPath();
        XmlDocument XDoc = new XmlDocument();
        XDoc.XmlResolver = null;
        XDoc.Load(Path);

        XmlNode Root = XDoc.SelectSingleNode("note");
        XmlNodeList Nodes = Root.ChildNodes;
        // Walks backwards and stops at the first match, so only the last element with that id is
        // removed.
        for (int i = Nodes.Count - 1; i >= 0; i--)
        {
            XmlNode Node = Nodes[i];
            if (Node.Attributes["id"].Value == Id)
            {
                Root.RemoveChild(Node);
                break;
            }
        }

        XDoc.Save(Path);
    }
}
