/*
 * Runs the management screen: a tree menu on the left picks which panel prefab fills ContentPanel,
 * and a side filter panel slides in and out. Awake may swap the menu text before the tree builds.
 * MenuStart loads the tree's first item, and Menu_Click loads leaf items. Both go through
 * LoadAsset, which keeps at most one panel alive in ShowContentObject by destroying the old one
 * before adding the new one. The filter methods share the AnimPlay flag, so one slide must finish
 * before another can start.
 */
using UnityEngine;
using UnityEngine.UI;
using Dialog;
using DG.Tweening;
using System.IO;

public class ManageMenu : MonoBehaviour
{
    public RectTransform FilterPanel;
    public GameObject FilterBlocker; 
    /// <summary>
    /// Set while a filter tween runs and cleared in its OnComplete callback; clicks during the 0.3
    /// s slide are ignored.
    /// </summary>
    private bool AnimPlay;

    public MyTreeView TreeViewMenu;
    public RectTransform ContentPanel;
    /// <summary>
    /// The panel currently shown under ContentPanel; LoadAsset destroys it before a new one takes
    /// its place.
    /// </summary>
    private GameObject ShowContentObject;

    void Awake()
    {        
        // Only for role "5" does the tree get another menu definition, loaded from
        // Resources/Manage/ManageMenuFree.
        if (UserDataHelper.Role == "5")
        {
            TreeViewMenu.MenuText = Resources.Load("Manage/ManageMenuFree") as TextAsset;
        }       
    }
    void Start()
    {
        GlobalClass.SetProductMenuAndContent();
    }
    #region 筛选
    public void ShowFilterPanel()
    {
        if (AnimPlay)
        {
            return;
        }
        AnimPlay = true;
        // The panel and blocker are turned on before the tween starts so the slide is visible; the
        // blocker stays on until HideFilterPanel completes.
        this.FilterPanel.gameObject.SetActive(true);
        this.FilterBlocker.SetActive(true);
        // Slides the panel so its anchored X is minus its width plus 50; for example, a 400-wide
        // panel ends at -350.
        this.FilterPanel.DOAnchorPosX(-this.FilterPanel.sizeDelta.x + 50f, 0.3f).OnComplete(delegate  {
            this.AnimPlay = false; 
        });
    }

    public void HideFilterPanel()
    {
        if (AnimPlay)
        {
            return;
        }
        AnimPlay = true;
        // Slides back to X = 50 and only deactivates the panel and blocker once the tween
        // completes, so the slide-out can be seen.
        this.FilterPanel.DOAnchorPosX(50f, 0.3f).OnComplete(delegate
        {
            this.AnimPlay = false;
            this.FilterBlocker.SetActive(false);
            this.FilterPanel.gameObject.SetActive(false); 
        });
    }
    #endregion

    public void MenuStart(MyTreeView Tree)
    {
        // Loads the tree's first selected item and hides the filter panel in case it was left
        // active.
        LoadAsset(Tree.FristSelectItemId);  
        this.FilterPanel.gameObject.SetActive(false);
    }

    public void Help_Click()
    {
        HelpController.HelpShow("ManageHelp");
    }

    public void Menu_Click(MyTreeView Tree)
    {
        // Nodes with children only expand the tree; only leaf ids map to a panel.
        if (!Tree.SelectItem.HaveChild)
        {           
            LoadAsset(Tree.SelectItem.Data.Id);
        }
    }

    /// <summary>
    /// Maps a menu id to a prefab under Resources/Manage. Plan, JSQManage and the order ids have
    /// their own prefabs; any other id is used as the prefab name itself. A missing prefab shows an
    /// in-development message after the old panel has already been destroyed.
    /// </summary>
    private void LoadAsset(string name)
    {     
        switch (name)
        {
            case "Plan":
                // The first character of Permissions gates Plan. The check runs before Destroy, so
                // a denied click leaves the current panel in place and only offers to open
                // UpdateUrl.
                if (UserDataHelper.Permissions.Substring(0, 1) == "0")
                {                  
                    UguiMessageBox.Show("提示", "您的账号没有该功能权限，是否获取权限？", UguiMessageButtonStyle.OkAndCanel, delegate(UguiMessageButton Ubtn) {
                        if (Ubtn == UguiMessageButton.Ok)
                        {
                            Application.OpenURL(GlobalClass.UpdateUrl);
                        }
                    });                  
                    break;
                }
                Destroy(this.ShowContentObject);
                if (Resources.Load("Manage/Plan") != null)
                {
                    GameObject go = Instantiate(Resources.Load("Manage/Plan")) as GameObject;
                    go.name = "Plan";
                    go.transform.SetParent(this.ContentPanel, false);
                    this.ShowContentObject = go;
                    go.transform.localScale = new Vector3(1f, 1f, 1f);
                    // Zeroing both offsets puts the panel's edges on its anchors inside
                    // ContentPanel.
                    go.GetComponent<RectTransform>().offsetMax = new Vector2(0f, 0f);
                    go.GetComponent<RectTransform>().offsetMin = new Vector2(0f, 0f);
                    go.GetComponent<PlanProgramList>().RefreshPlan();
                }
                else
                {
                    UguiMessageBox.Show("提示", "功能正在开发中...");
                }
                return;

            case "JSQManage":
                Destroy(this.ShowContentObject);
                if (Resources.Load("Manage/JSQPanel") != null)
                {
                    GameObject go = Instantiate(Resources.Load("Manage/JSQPanel")) as GameObject;
                    go.name = "JSQPanel";
                    go.transform.SetParent(this.ContentPanel, false);
                    this.ShowContentObject = go;
                    go.transform.localScale = new Vector3(1f, 1f, 1f);
                    go.GetComponent<RectTransform>().offsetMax = new Vector2(0f, 0f);
                    go.GetComponent<RectTransform>().offsetMin = new Vector2(0f, 0f);
                    go.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;                   
                }
                else
                {
                    UguiMessageBox.Show("提示", "功能正在开发中...");
                }
                return;
               
            case "allOrder":
            case "0Order":
            case "1Order":
            case "2Order":
            case "3Order":
            case "4Order":
            case "5Order":
            case "6Order":
            case "7Order":
            case "8Order":
                Destroy(this.ShowContentObject);
                if (Resources.Load("Manage/OrderManage") != null)
                {
                    GameObject go = Instantiate(Resources.Load("Manage/OrderManage")) as GameObject;
                    go.name = "OrderManage";
                    go.transform.SetParent(this.ContentPanel, false);
                    this.ShowContentObject = go;
                    go.transform.localScale = new Vector3(1f, 1f, 1f);
                    go.GetComponent<RectTransform>().offsetMax = new Vector2(0f, 0f);
                    go.GetComponent<RectTransform>().offsetMin = new Vector2(0f, 0f);
                    go.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                    // Strips "Order" from the id to get the state code; for example, "3Order"
                    // becomes "3" and "allOrder" becomes "all".
                    go.GetComponent<ManageOrderAdmin>().GetOrder(name.Replace("Order", string.Empty));
                }
                else
                {
                    UguiMessageBox.Show("提示", "功能正在开发中...");
                }
                return;

            default:
                // DIYMode is gated by the third character of Permissions, the same way Plan is
                // gated by the first.
                if (name == "DIYMode" && UserDataHelper.Permissions.Substring(2, 1) == "0")
                {
                    UguiMessageBox.Show("提示", "您的账号没有该功能权限，是否获取权限？", UguiMessageButtonStyle.OkAndCanel, delegate(UguiMessageButton Ubtn)
                    {
                        if (Ubtn == UguiMessageButton.Ok)
                        {
                            Application.OpenURL(GlobalClass.UpdateUrl);
                        }
                    });
                    return;
                }
                Destroy(this.ShowContentObject);
                if (Resources.Load("Manage/" + name) != null)
                {
                    GameObject go = Instantiate(Resources.Load("Manage/" + name)) as GameObject;
                    go.name = name;
                    go.transform.SetParent(this.ContentPanel, false);
                    this.ShowContentObject = go;
                    go.transform.localScale = new Vector3(1, 1, 1);
                    go.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
                    go.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
                    go.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                }
                else
                {
                    UguiMessageBox.Show("提示", "功能正在开发中...");
                }
                return;
        }
    }

    public void CleraCache()
    {
        try
        {
            // Deletes the temp folder recursively. Any exception, including a folder that does not
            // exist, shows the failure message instead.
            Directory.Delete(GlobalClass.GetApp_Temp(), true);
            UguiMessageBox.Show("提示", "清理完毕");
        }
        catch
        {
            UguiMessageBox.Show("提示", "清理失败，请重试");
        }
    }

}
