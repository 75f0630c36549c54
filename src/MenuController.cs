/*
 * Drives the menu scene: a slide-out side list of toggles, each of which loads a prefab from
 * Resources/Scene/<toggle name> into UIWindow, replacing the previous one. Start creates the
 * floating ball and the global ApplicationController and shows the Product or Shop toggle by app
 * type. It then selects the toggle named by the static SceneName, which MainScene sets before
 * loading this scene. ShowMenu and HideMenu animate the list with DOTween, while CloseMenu moves
 * it off screen at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 水平菜单控制器
/// </summary>
public class MenuController : MonoBehaviour
{
    /// <summary>
    /// 菜单遮挡层
    /// </summary>
    public GameObject MenuBlocker;

    /// <summary>
    /// 菜单栏
    /// </summary>
    public RectTransform MenuRectTransform;

    public Image MenuIco;

    [Header("性别设置")]
    public Sprite[] SexIconList;
    public Image SexIcon;

    /// <summary>
    /// True while a show or hide tween runs; cleared in the tween's OnComplete, so clicks during a
    /// slide are ignored.
    /// </summary>
    private bool AnimPlay;

    public GameObject ProductTog;
    public GameObject ShopTog;
    public GameObject ShowScene;

    public RectTransform UIWindow;

    public Canvas UICanvas;

    public static MenuController Init;

    public Text UserName;

    /// <summary>
    /// Offset used only by CloseMenu, which parks the list at x = −(Left + list width).
    /// </summary>
    public float Left = 45f;

    private void Awake()
    {
        // Unity's overloaded == treats a destroyed object as null, so an instance left from an
        // unloaded scene is replaced by the new one.
        if (Init == null)
        {
            Init = this;
        }
        SetSexIcon(UserDataHelper.Sex);
    }

    // Use this for initialization
    void Start()
    {
        FloatingController.CreatFloatingBall();
        ApplicationController.CreatApplicationController();
        UserName.text = "当前账号:" + UserDataHelper.User_Name;

        if (UserDataHelper.appType == AppType.PUBLIC)
        {
            ProductTog.SetActive(true);
            ShopTog.SetActive(false);
        }
        else
        {
            ProductTog.SetActive(false);
            ShopTog.SetActive(true);
        }
        StartCoroutine(Initialize(SceneName));
    }

    IEnumerator Initialize(string SceneName)
    {
        // Expects a toggle at List/<name>/<name>; a name without one makes Find return null and
        // GetComponent throw. Setting isOn raises the toggle's value-changed event.
        Toggle Tog= MenuRectTransform.Find("List/" + SceneName + "/" + SceneName).GetComponent<Toggle>();
        Tog.isOn = true;
        yield return null;
    }

    /// <summary>
    /// 显示列表
    /// </summary>
    public void ShowMenu()
    {
        if (AnimPlay)
        {
            return;
        }
        MenuBlocker.SetActive(true);
        AnimPlay = true;
        MenuRectTransform.gameObject.SetActive(true);
        // Slides to sizeDelta.x − 45, e.g. a list 300 wide ends at x = 255.
        MenuRectTransform.DOAnchorPosX(MenuRectTransform.sizeDelta.x - 45f, 0.3f).OnComplete(() => AnimPlay = false);
    }

    /// <summary>
    /// 隐藏列表
    /// </summary>
    public void HideMenu()
    {
        if (AnimPlay)
        {
            return;
        }
        AnimPlay = true;
        // Deactivates the list and blocker only after the slide to −45 finishes, so the movement
        // stays visible.
        MenuRectTransform.DOAnchorPosX(-45f, 0.3f).OnComplete(() =>
        {
            MenuRectTransform.gameObject.SetActive(false);
            MenuBlocker.SetActive(false);
            AnimPlay = false;
        });
    }

    /// <summary>
    /// 直接关闭列表
    /// </summary>
    void CloseMenu()
    {
        // Puts the list at −(Left + width), e.g. −(45 + 300) = −345, farther out than HideMenu's
        // −45; ShowMenu tweens from whatever position the list holds.
        MenuRectTransform.anchoredPosition = new Vector2(-Left - MenuRectTransform.sizeDelta.x, MenuRectTransform.anchoredPosition.y);
        MenuRectTransform.gameObject.SetActive(false);
        MenuBlocker.SetActive(false);
    }

    /// <summary>
    /// 返回主菜单
    /// </summary>
    public void Back_Click()
    {
        SceneManager.LoadScene("Main");
    }

    /// <summary>
    /// 创建并显示反馈界面
    /// </summary>
    public void FeedBack()
    {
        // The list is closed without animation before the feedback view is opened.
        CloseMenu();
        FeedbackController.Show();
    }
    /// <summary>
    /// 设置性别图标显示
    /// </summary>
    /// <param name="Sex">性别</param>
    public void SetSexIcon(string Sex)
    {
        // '男' and '女' pick sprites 0 and 1; any other value, including null, uses sprite 2, so
        // SexIconList needs at least three entries.
        switch (Sex)
        {
            case "男":
                SexIcon.sprite = SexIconList[0];
                break;
            case "女":
                SexIcon.sprite = SexIconList[1];
                break;
            default:
                SexIcon.sprite = SexIconList[2];
                break;
        }
        MenuIco.sprite = SexIcon.sprite;
    }
    /// <summary>
    /// 创建并显示场景
    /// </summary>
    /// <param name="Tog">菜单上的按钮</param>
    public void Menu_Click(Toggle Tog)
    {
        if (Tog.isOn)
        {
            Tog.interactable = false;
            // The previous prefab is destroyed before the new one is created, so UIWindow holds
            // one at a time. A missing prefab makes Resources.Load return null and Instantiate
            // throw.
            if (ShowScene != null)
            {
                Destroy(ShowScene);
            }
            ShowScene = Instantiate(Resources.Load("Scene/" + Tog.name)) as GameObject;
            ShowScene.name = Tog.name;
            // Passing false keeps the prefab's local layout rather than its world position under
            // UIWindow.
            ShowScene.transform.SetParent(UIWindow, false);
            if (Tog.name != "PeiDeng")
            {
                // Opening anything other than PeiDeng clears the product ids stored on Product and
                // ProductController.
                Product.ProductId = string.Empty;
                ProductController.ProductId = string.Empty;
            }
            MenuIco.sprite = Tog.transform.Find("Background/Ico").GetComponent<Image>().sprite;
            CloseMenu();
        }
        else
        {
            // A toggle turned off by another selection becomes clickable again.
            Tog.interactable = true;
        }
    }
    public void CloseApplication()
    {
        UguiMessageBox.Show("提示", "当前账号：" + UserDataHelper.User_Name + "\n您确定要退出该账号吗", UguiMessageButtonStyle.OkAndCanel, delegate (UguiMessageButton Ubtn)
        {
            if (Ubtn == UguiMessageButton.Ok)
            {
                GlobalClass.ClearMemory();
                SceneManager.LoadScene("Login");
            }
        });
    }

    /// <summary>
    /// Activates the list and turns on the first PeiDeng toggle found among its children; if there
    /// is none, nothing is selected.
    /// </summary>
    public void SelectPeiDeng()
    {
        MenuRectTransform.gameObject.SetActive(true);
        Transform list = MenuRectTransform.Find("List");
        for (int i = 0; i < list.childCount; i++)
        {
            if (list.GetChild(i).name == "PeiDeng")
            {
                list.GetChild(i).Find("PeiDeng").GetComponent<Toggle>().isOn = true;
                break;
            }
        }
    }

    /// <summary>
    /// 进入菜单界面时选中的场景
    /// </summary>
    public static string SceneName = "PeiDeng";
}
