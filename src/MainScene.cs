/*
 * Main-screen script: shows the user name, renames and relabels one menu button by app type, and
 * handles the menu, logout and website buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainScene : MonoBehaviour
{
    public PanelWidth pw;
    public RectTransform ProductMenu;
    // Use this for initialization
    void Start()
    {
        pw.SetUserName(UserDataHelper.User_Name);
        if (UserDataHelper.appType == AppType.PUBLIC)
        {
            // The name matters because Menu_Click passes a button's name on as
            // MenuController.SceneName, so this switches the entry between Product and Shop.
            ProductMenu.name = "Product";
            ProductMenu.Find("Text").GetComponent<Text>().text = "产品中心";
        }
        else
        {
            ProductMenu.name = "Shop";
            ProductMenu.Find("Text").GetComponent<Text>().text = "商城";
        }
    }


    //从主界面进入菜单界面
    public void Menu_Click(GameObject Btn)
    {
        // The PeiDeng scene's MenuController.Start selects the menu toggle whose name matches this
        // static.
        MenuController.SceneName = Btn.name;
        SceneManager.LoadScene("PeiDeng");
    }

    /// <summary>
    /// 退出应用
    /// </summary>
    public void ExitApplication()
    {
        UguiMessageBox.Show("提示", "当前账号:" + UserDataHelper.User_Name + "\n您确定要退出该账号吗?", UguiMessageButtonStyle.OkAndCanel, delegate (UguiMessageButton Ubtn)
        {
            if (Ubtn == UguiMessageButton.Ok)
            {
                // Only the Ok button logs out; Cancel closes the box and keeps the session.
                GlobalClass.ClearMemory();
                SceneManager.LoadScene("Login");
            }
        });
    }

    /// <summary>
    /// 打开公司网站
    /// </summary>
    public void RalbenixUrl_Click()
    {
        // Opens a fixed web address in the system browser.
        Application.OpenURL("http://www.vendor.example");
    }
}
