/*
 * Runs the login scene. It switches between the login, role-selection, user-agreement,
 * registration, free-registration and password-change panels, and posts WWWForm requests to
 * GlobalClass.NetworkApi while UguiWaitingBox shows progress. A successful online login is a chain
 * of steps: Login_Click checks the inputs, SubmitLogin posts them, LoginCallBack splits the
 * '*'-separated reply, GetSceneClick loads scene usage counts, and LoginComplete copies the reply
 * into UserDataHelper and hands off to FileDownloaded. If the login request fails, LoginCallBack
 * checks a locally stored user record instead and counts offline logins. Fields such as
 * SelectRole, VerificationCodeID, UserName, Password, LoginType and LoginResults carry values from
 * one handler or callback to the next, so those calls rely on running in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// A MonoBehaviour whose public methods take Button or Toggle arguments and act as UI event
/// handlers, while its private methods perform the network calls and panel changes behind them.
/// </summary>
public class LoginController : MonoBehaviour
{
    //登录物体
    public GameObject LoginWindows;
    //用户类别选择物体
    public GameObject SelectRoleWindows;
    //用户协议物体
    public GameObject UserAgreementWindows;
    //用户注册物体
    public GameObject RegistWindows;
    //免费用户免费注册物体
    public GameObject FreeRegistWindows;
    //下载管理物体
    public GameObject DownLoadWindows;
    //修改密码物体
    public GameObject ChangePasswordWindows;
    //下载进度条
    public ImageSlider DownLoadProgress;
    //服务数据对象
    private WWW NetworkObject;
    //选择用户类型
    private string SelectRole = string.Empty;
    //验证码ID
    private string VerificationCodeID = string.Empty;
    //验证码等待时间
    private int WaitVerificationCodeTime;

    //相机物体
    public GameObject MainCamera;

    //sky盒子        
    public Transform SkyBox;

    //天空盒子图片名称
    private string[] SkyImages = { "Front", "Back", "Left", "Right", "Up", "Down" };

    public static string FilePath = string.Empty;
    /// <summary>
    /// Static, so it survives scene reloads. Awake fills it once, and SubmitLogin sends only its
    /// MD5 hash as "advid".
    /// </summary>
    public static string DeviceId = string.Empty;

    /// <summary>
    /// SetRecordUser decrypts with this key what LoginCallBack and LoginComplete encrypt with it,
    /// so all three must use the same value, or remembered passwords will not decrypt.
    /// </summary>
    private const string DesKey = "YOUR_DES_KEY";

    /// <summary>
    /// Runs before Start. It registers the static instance, turns off Unity logging, swaps in
    /// skybox images from the app folder when all six exist, and caches the device id.
    /// </summary>
    private void Awake()
    {
        //指向该脚本
        if (Init == null)
        {
            // Only the first instance to wake is kept. A later instance leaves Init pointing at
            // the earlier one.
            Init = this;
        }

        //设置页面信息是否正常输出（true正常输出，false不正常输出）
        Debug.unityLogger.logEnabled = false;

        //注，首次登录都应该先加载笼统的背景图片 ,待登录成功做替换
        if (FileExists())
        {
            //天空盒子
            if (SkyBox != null)
            {
                // The loop goes by SkyBox child names, not by SkyImages. Each child must be named
                // after one of the six files that FileExists checked, or File.ReadAllBytes has no
                // file to read.
                for (int i = 0; i < SkyBox.childCount; i++)
                {
                    // A 0x0 texture is enough here, because LoadImage resizes it to the decoded
                    // image's own dimensions.
                    Texture2D TmpTexture = new Texture2D(0, 0, TextureFormat.RGB24, false);
                    //设置天空盒图片的显示模式
                    TmpTexture.LoadImage(File.ReadAllBytes(GlobalClass.GetApp_FilePath() + "/BackGround/" + SkyBox.GetChild(i).name + ".jpg"));
                    // Clamp stops the sampler from wrapping to the opposite edge of the image,
                    // which would otherwise show visible seams where the cube faces meet.
                    TmpTexture.wrapMode = TextureWrapMode.Clamp;
                    // Reading .material gives each renderer its own material instance, so every
                    // face gets its own texture.
                    SkyBox.GetChild(i).GetComponent<MeshRenderer>().material.mainTexture = TmpTexture;
                }
            }
        }

        //获取设备唯一标识符
        if (DeviceId == string.Empty)
        {
            // The id is fetched only while it is still empty. Because the field is static,
            // returning to this scene reuses the cached value.
            DeviceId = GlobalClass.GetDeviceId();
        }
    }

    /// <summary>
    /// Returns true only when every name in SkyImages has a .jpg under BackGround. It stops at the
    /// first missing file, so one absent image keeps the default background for all faces.
    /// </summary>
    private bool FileExists()
    {
        bool allFilesExist = true;
        for (int i = 0; i < SkyImages.Length; i++)
        {
            if (!File.Exists(GlobalClass.GetApp_FilePath() + "/BackGround/" + SkyImages[i] + ".jpg"))
            {
                allFilesExist = false;
                break;
            }
        }
        return allFilesExist;
    }

    /// <summary>
    /// Creates the scene databases before anything reads them. It then shows only the login panel
    /// among those listed and fills in a remembered user if there is one.
    /// </summary>
    void Start()
    {

        //初始化数据库
        DataHelper.CreateAllSceneDataBase();

        //初始化类表
        LoginWindows.SetActive(true);
        RegistWindows.SetActive(false);
        DownLoadWindows.SetActive(false);
        ChangePasswordWindows.SetActive(false);
        UserAgreementWindows.SetActive(false);
        SelectRoleWindows.SetActive(false);

        //是否有记住密码的登录用户
        SetRecordUser();
    }

    /// <summary>
    /// 关闭程序
    /// </summary>
    public void Close_Application()
    {
        Application.Quit();
    }

    /// <summary>
    /// 设置记住密码的用户名
    /// </summary>
    private void SetRecordUser()
    {
        // Element 0 holds the remembered user name and element 1 holds the DES-encrypted password.
        string[] RecordLoginUser = DataHelper.GetLoginUser();

        // Both parts must be non-empty. When "remember" is off, the login paths store an empty
        // pair, and that pair lands in the else branch.
        if (RecordLoginUser[0] != string.Empty && RecordLoginUser[1] != string.Empty)
        {
            //切勿乱动（非常重要）
            LoginWindows.transform.Find("Panel/RememberPwd").GetComponent<Toggle>().isOn = true;
            LoginWindows.transform.Find("Panel/UserNameInputField").GetComponent<InputField>().text = RecordLoginUser[0];
            // The stored password is decrypted so the field shows the plain text again, ready for
            // Login_Click to read.
            LoginWindows.transform.Find("Panel/PassWordInputField").GetComponent<InputField>().text = GlobalClass.DecryptDES(RecordLoginUser[1], DesKey);
        }
        else
        {
            //切勿乱动
            LoginWindows.transform.Find("Panel/RememberPwd").GetComponent<Toggle>().isOn = false;
        }
    }

    #region 注册

    /// <summary>
    /// 进入注册页面
    /// </summary>
    public void Regist_Click()
    {
        LoginWindows.SetActive(false);
        SelectRoleWindows.SetActive(true);
    }

    /// <summary>
    /// 选择注册类型
    /// </summary>
    public void SelectRole_Click(Button Btn)
    {     
        // Back stays hidden while the buttons animate. ResetRole shows it again once the agreement
        // panel has opened.
        SelectRoleWindows.transform.Find("Back").gameObject.SetActive(false);

        ArrayList ListItem = new ArrayList();
        // The button's name is the role code: "1", "4" or "6", matching the cases in
        // ShowRegistWindows.
        SelectRole = Btn.name;
        for (int i = 0; i < SelectRoleWindows.transform.childCount; i++)
        {
            RectTransform TmpRect = SelectRoleWindows.transform.GetChild(i).GetComponent<RectTransform>();
            // Collects every role button except the pressed one. The Back, RegistHelp and Message
            // children are skipped so they stay in place.
            if (TmpRect.name != Btn.name && TmpRect.name != "Back" && TmpRect.name != "RegistHelp" && TmpRect.name != "Message")
            {
                ListItem.Add(TmpRect);
            }
        }

        for (int i = 0; i < ListItem.Count; i++)
        {
            RectTransform H = (RectTransform)ListItem[i];

            // Only the last tween starts the follow-up chain, so the agreement panel opens once
            // rather than once per button. For example, pressing "4" moves "1" and "6" up over 0.3
            // s, then centres "4" over 0.3 s, then waits 0.5 s, so the agreement appears about 1.1
            // s after the click. If ListItem is empty, no chain is started.
            if (i == ListItem.Count - 1)
            {
                // Moves the button 600 units up along local Y. The snapping flag is true so it
                // lands on whole pixels.
                H.DOLocalMoveY(600, 0.3f, true).OnComplete(delegate
                {
                    Btn.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, 0), 0.3f, true).OnComplete(delegate
                    {
                        // Invoke looks the method up by its string name. Renaming
                        // ShowUserAgreementWindows compiles fine but silently stops the panel from
                        // opening.
                        Invoke("ShowUserAgreementWindows", 0.5f);
                    });

                });
            }
            else
            {
                H.DOLocalMoveY(600, 0.3f, true);
            }
        }
    }

    /// <summary>
    /// 重置用户类型选择界面
    /// </summary>
    private void ResetRole()
    {
        // Puts the role buttons back where SelectRole_Click moved them from: "1" at x 300, "4" at
        // x -300 and "6" at the centre. These numbers must match the layout set in the scene.
        SelectRoleWindows.transform.Find("Back").gameObject.SetActive(true);
        SelectRoleWindows.transform.Find("1").GetComponent<RectTransform>().anchoredPosition = new Vector2(300, 0);
        SelectRoleWindows.transform.Find("4").GetComponent<RectTransform>().anchoredPosition = new Vector2(-300, 0);
        SelectRoleWindows.transform.Find("6").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
    }

    /// <summary>
    /// 注册用户选择界面返回
    /// </summary>
    public void RoleBack()
    {
        LoginWindows.SetActive(true);
        SelectRoleWindows.SetActive(false);
    }

    /// <summary>
    /// 显示用户协议界面
    /// </summary>
    private void ShowUserAgreementWindows()
    {
        SelectRoleWindows.SetActive(false);
        UserAgreementWindows.SetActive(true);
        // ResetRole runs after the selection panel is hidden, so the reset is not visible and the
        // next visit starts from the original layout.
        ResetRole();

        //检查网络获取用户协议
        GetUserAgreement();
    }

    /// <summary>
    /// 获取用户协议
    /// </summary>
    private void GetUserAgreement()
    {
        // Asks the server for the agreement text, tagged with the app brand. The same request
        // serves every role, including the direct HeHuoRen path.
        WWWForm WF = new WWWForm();
        WF.AddField("a", "xieyi");
        WF.AddField("brandid", UserDataHelper.AppBrand);
        // NetworkObject is overwritten by every request in this class, so it only ever refers to
        // the latest one.
        NetworkObject = new WWW(GlobalClass.NetworkApi, WF);
        UguiWaitingBox.Show("获取用户协议...", NetworkObject,
          delegate (WWW WWWResult)
          {
              UguiWaitingBox.Close();
              // An empty error string counts as success, and the reply body is shown as the
              // agreement text without any parsing.
              if (string.IsNullOrEmpty(WWWResult.error))
              {
                  UserAgreementWindows.transform.Find("Panel/Content/Viewport/Text").GetComponent<Text>().text = WWWResult.text;
                  // The panel slides in to y 0. UserAgreementBack and ShowRegistWindows slide it
                  // back out to y 700.
                  UserAgreementWindows.transform.Find("Panel").DOLocalMoveY(0f, 0.3f);
              }
              else
              {
                  // When the text cannot be loaded, pressing OK returns to the login panel so the
                  // user is not left on an empty agreement.
                  UguiMessageBox.Show("提示", "获取用户协议失败", UguiMessageButtonStyle.Ok,
                  delegate (UguiMessageButton Ubtn)
                  {
                      LoginWindows.SetActive(true);
                      UserAgreementWindows.SetActive(false);
                  });

              }
          });
    }

    /// <summary>
    /// 用户协议的返回
    /// </summary>
    public void UserAgreementBack()
    {
        // The login panel is restored only after the slide-out finishes, so the two panels never
        // show at once.
        UserAgreementWindows.transform.Find("Panel").DOLocalMoveY(700f, 0.3f).OnComplete(delegate
        {
            LoginWindows.SetActive(true);
            UserAgreementWindows.SetActive(false);
        });
    }

    /// <summary>
    /// 合伙人免费注册的连接
    /// </summary>
    /// <returns></returns>
    private string GetFreeRegistUrl()
    {
        // The same fixed link is used by ShowRegistWindows to draw its QR code and by
        // FreeRegist_Sumbit to build the saved image.
        return "http://www.partner-signup.example/WXfeedback2.html";
    }

    public void HeHuoRen()
    {
        // Skips role selection by setting role "6" directly, so ShowRegistWindows will open the
        // free-registration QR panel.
        SelectRole = "6";
        LoginWindows.SetActive(false);
        UserAgreementWindows.SetActive(true);
        GetUserAgreement();
    }

    /// <summary>
    /// 显示注册页面
    /// </summary>
    public void ShowRegistWindows()
    {
        // The panel switch waits for the 0.3 s slide-out to finish. SelectRole decides which form
        // opens, and any other value opens nothing.
        UserAgreementWindows.transform.Find("Panel").DOLocalMoveY(700f, 0.3f).OnComplete(delegate
        {
            UserAgreementWindows.SetActive(false);
            switch (SelectRole)
            {
                //免费注册，设置一些控件
                case "1":
                    RegistWindows.SetActive(true);
                    RegistWindows.transform.Find("Title").GetComponent<Text>().text = "免费用户注册";
                    // Role "1" has no invite code, so that field is hidden and both buttons move
                    // to y -200.
                    RegistWindows.transform.Find("InviteCodeInputField").gameObject.SetActive(false);
                    RegistWindows.transform.Find("SumbitBtn").GetComponent<RectTransform>().anchoredPosition
                        = new Vector2(RegistWindows.transform.Find("SumbitBtn").GetComponent<RectTransform>().anchoredPosition.x, -200f);
                    RegistWindows.transform.Find("CanelBtn").GetComponent<RectTransform>().anchoredPosition
                        = new Vector2(RegistWindows.transform.Find("CanelBtn").GetComponent<RectTransform>().anchoredPosition.x, -200f);
                    break;
                //商业注册
                case "4":
                    // Role "4" does not turn the invite field back on itself. It relies on
                    // RegistCanel_Click having done so after a previous role "1" visit.
                    RegistWindows.SetActive(true);
                    RegistWindows.transform.Find("Title").GetComponent<Text>().text = "商业用户注册";
                    break;
                //自由用户
                case "6":
                    FreeRegistWindows.SetActive(true);
                    // QRTool turns the fixed link into a texture, which is shown on the RawImage.
                    FreeRegistWindows.transform.Find("BackGround/QRImage").GetComponent<RawImage>().texture = QRTool.CreatQRTextureForString(GetFreeRegistUrl(), false);
                    break;
            }
            ResetRole();
        });
    }

    /// <summary>
    /// 用户注册取消
    /// </summary>
    public void RegistCanel_Click()
    {
        // Clears every input so the next registration starts empty.
        RegistWindows.transform.Find("UserNameInputField").GetComponent<InputField>().text = string.Empty;
        RegistWindows.transform.Find("PassWordInputField").GetComponent<InputField>().text = string.Empty;
        RegistWindows.transform.Find("SecondPassWordInputField").GetComponent<InputField>().text = string.Empty;
        RegistWindows.transform.Find("PhoneNumInputField").GetComponent<InputField>().text = string.Empty;
        RegistWindows.transform.Find("VerificationCodeInputField").GetComponent<InputField>().text = string.Empty;
        RegistWindows.transform.Find("InviteCodeInputField").GetComponent<InputField>().text = string.Empty;
        // Makes the invite field visible again, because case "1" in ShowRegistWindows hides it and
        // case "4" expects it to be showing.
        RegistWindows.transform.Find("InviteCodeInputField").gameObject.SetActive(true);
        RegistWindows.transform.Find("SumbitBtn").GetComponent<RectTransform>().anchoredPosition = new Vector2(RegistWindows.transform.Find("SumbitBtn").GetComponent<RectTransform>().anchoredPosition.x, -200f);
        RegistWindows.transform.Find("CanelBtn").GetComponent<RectTransform>().anchoredPosition = new Vector2(RegistWindows.transform.Find("CanelBtn").GetComponent<RectTransform>().anchoredPosition.x, -200f);
        LoginWindows.SetActive(true);
        RegistWindows.SetActive(false);
    }

    /// <summary>
    /// 免费注册的返回
    /// </summary>
    public void FreeRegistCanel_Click()
    {
        FreeRegistWindows.SetActive(false);
        LoginWindows.SetActive(true);
    }

    /// <summary>
    /// 提交免费注册
    /// </summary>
    public void FreeRegist_Sumbit()
    {
        string RegistUrl = GetFreeRegistUrl();
        // The callback receives the finished image texture. It is encoded as a JPG at quality 100
        // and saved, and SaveImage's return value decides which notice is shown.
        CreateImageView.Creat(QRTool.CreatQRTextureForString(RegistUrl, 1), "配灯宝合伙人", delegate (Texture2D texture)
        {
            byte[] jpgBytes = texture.EncodeToJPG(100);
            if (ImageViewer.SaveImage(jpgBytes, "peidengbao"))
            {
                UguiNoticeBox.Show("二维码保存成功");
            }
            else
            {
                UguiMessageBox.Show("提示", "二维码保存失败");
            }
        });
    }

    /// <summary>
    /// 获取邀请码
    /// </summary>
    public void GetInvitecode()
    {
        // Opens the invite-code request page on the configured server in the system browser.
        Application.OpenURL(GlobalClass.NetworkUrl + "/front/?a=applycode");
    }

    /// <summary>
    /// 跳转官网
    /// </summary>
    public void RalbenixUrl_Click()
    {
        Application.OpenURL("http://www.vendor-site.example");
    }

    #endregion

    #region 登录

    /// <summary>
    /// 获取离线登录次数
    /// </summary>
    /// <returns></returns>
    /// <param name="Permissions">Permissions.</param>
    public int GetOfflineLoginSum(string Permissions)
    {
        // Reads the offline-login limit from characters 4–5 of the permission string; for example,
        // "111105…" gives "05", which is 5. An empty string gives a limit of 3. A string shorter
        // than six characters, or non-digits at those positions, makes int.Parse or Substring
        // throw.
        if (Permissions != string.Empty)
        {
            return int.Parse(Permissions.Substring(4, 2));
        }
        return 3;
    }

    /// <summary>
    /// fa'ce登录
    /// </summary>
    public void FaceLogin()
    {
        // With UserName empty, LoginComplete skips both the remembered-login record and the local
        // user record for this login.
        UserName = string.Empty;//人脸登录不使用输入框中的账号和密码
        // Asks for a phone number first, then runs face login with it. The face result goes
        // through the same LoginCallBack as a typed login.
        InputPhoneNumber.Show(delegate (string PhoneNumber)
        {
            FaceController.ShowLogin(delegate (WWW result)
            {
                LoginCallBack(result);
            }, PhoneNumber);
        });
    }

    /// <summary>
    /// 选择登录方式
    /// </summary>
    /// <param name="Tog">Tog.</param>
    public void LoginType_Change(Toggle Tog)
    {
        // The selected toggle is locked so clicking it again cannot leave neither mode chosen. The
        // one being deselected becomes clickable again.
        Tog.interactable = !Tog.isOn;
        if (Tog.isOn)
        {
            // Toggle names must be exactly "Password" or "Code", or Enum.Parse throws.
            LoginType = (LoginDataType)Enum.Parse(typeof(LoginDataType), Tog.name);
            // Shows only the input for the chosen mode. Login_Click then checks only that input.
            switch (LoginType)
            {
                case LoginDataType.Password:
                    LoginWindows.transform.Find("Panel/PassWordInputField").gameObject.SetActive(true);
                    LoginWindows.transform.Find("Panel/CodeInputField").gameObject.SetActive(false);
                    break;
                case LoginDataType.Code:
                    LoginWindows.transform.Find("Panel/PassWordInputField").gameObject.SetActive(false);
                    LoginWindows.transform.Find("Panel/CodeInputField").gameObject.SetActive(true);
                    break;
            }
        }
    }

    /// <summary>
    /// These three fields are filled by Login_Click and read later by SubmitLogin, LoginCallBack
    /// and LoginComplete, after the network round trips.
    /// </summary>
    private string UserName;
    private string Password;
    private string Code;

    public void Login_Click()
    {
        // The user name is lowercased, so stored records and requests always use the lowercase
        // form.
        UserName = LoginWindows.transform.Find("Panel/UserNameInputField").GetComponent<InputField>().text.ToLower();
        Password = LoginWindows.transform.Find("Panel/PassWordInputField").GetComponent<InputField>().text;
        Code = LoginWindows.transform.Find("Panel/CodeInputField").GetComponent<InputField>().text;
        if (UserName == string.Empty)
        {
            UguiMessageBox.Show("提示", "请输入账号/手机号");
            return;
        }
        // Only the input that matches LoginType has to be non-empty.
        if (LoginType == LoginDataType.Password)
        {
            if (Password == string.Empty)
            {
                UguiMessageBox.Show("提示", "请输入密码");
                return;
            }
        }
        else
        {
            if (Code == string.Empty)
            {
                UguiMessageBox.Show("提示", "请输入短信验证码");
                return;
            }
        }
        SubmitLogin();
    }

    private enum LoginDataType
    {
        Password,
        Code
    }

    /// <summary>
    /// Starts as Password, the enum's zero value, until LoginType_Change picks another mode.
    /// </summary>
    private LoginDataType LoginType;

    /// <summary>
    /// 提交登录信息
    /// </summary>
    private void SubmitLogin()
    {
        // Builds the "nlogin" form. Password mode sends the lowercase MD5 of the password, and
        // code mode sends the SMS code as typed.
        WWWForm WF = new WWWForm();
        WF.AddField("a", "nlogin");
        WF.AddField("name", UserName);
        WF.AddField("type", FileDownloaded.Init.GetPlatform());
        if (LoginType == LoginDataType.Password)
        {
            WF.AddField("password", GlobalClass.MD5Encrypt(Password).ToLower());
        }
        else
        {
            WF.AddField("code", Code);
        }

        // The device id is sent only as an MD5 hash.
        WF.AddField("advid", GlobalClass.MD5Encrypt(DeviceId));
        NetworkObject = new WWW(GlobalClass.NetworkApi, WF);
        UguiWaitingBox.Show("登录中...", NetworkObject, LoginCallBack);
    }

    /// <summary>
    /// 登录回调
    /// </summary>
    /// <param name="WWWResult">WWW结果.</param>
    private void LoginCallBack(WWW WWWResult)
    {
        // Network failure here is what triggers the offline path below.
        UguiWaitingBox.Close();
        Debug.Log(WWWResult.text);
        if (string.IsNullOrEmpty(WWWResult.error))
        {
            // The reply is split on '*'. The array is stored in a field because LoginComplete
            // reads it only after the scene-click request finishes.
            LoginResults = WWWResult.text.Split('*');
            switch (LoginResults[0])
            {
                // Code "-1" means the server rejected the login, and field 1 holds the message to
                // show.
                case "-1":
                    UguiMessageBox.Show("提示", LoginResults[1]);
                    break;
                case "1":
                    Debug.Log(WWWResult.text);
                    // Success does not finish the login here. It first fetches scene usage counts,
                    // and SceneClickCallBack then calls LoginComplete.
                    GetSceneClick();
                    break;
                default:
                    UguiMessageBox.Show("提示", "服务器异常，请重试");
                    break;
            }
        }
        else
        {
            Debug.Log(WWWResult.error);
            // GetUserInformation returns null when this user has never logged in online on this
            // device. Otherwise elements 0–6 hold the password hash, brand id, brand name,
            // permissions, expiry, role and offline count.
            string[] LocalUser = DataHelper.GetUserInformation(UserName);
            if (LocalUser != null)
            {
                string Pwd = LocalUser[0];
                string BrandID = LocalUser[1];
                string BrandName = LocalUser[2];
                string Permissions = LocalUser[3];
                string ExpirationTime = LocalUser[4];
                string Role = LocalUser[5];
                int OfflineNum = int.Parse(LocalUser[6]);
                // Roles "5" and "6" are never allowed offline. They are also the roles that start
                // the heartbeat in LoginComplete.
                if (Role == "5" || Role == "6")
                {
                    UguiMessageBox.Show("提示", "网络连接失败，请重试");
                    return;
                }
                // Compares the stored hash with the lowercase MD5 of the typed password, so a
                // password changed elsewhere fails until the user logs in online again.
                if (Pwd == GlobalClass.MD5Encrypt(Password).ToLower())
                {
                    if (ExpirationTime != string.Empty)
                    {
                        // The comparison is strict. If the stored expiry has no time part, today's
                        // date equals it on the last day, so login is refused on that day.
                        DateTime Expirat = DateTime.Parse(ExpirationTime);
                        if (DateTime.Now.Date < Expirat)
                        {
                            //记录登录账号
                            if (LoginWindows.transform.Find("Panel/RememberPwd").GetComponent<Toggle>().isOn)
                            {
                                DataHelper.SetLoginUser(UserName, GlobalClass.EncryptDES(Password, DesKey));
                            }
                            else
                            {
                                DataHelper.SetLoginUser(string.Empty, string.Empty);
                            }

                            //可登录
                            if (OfflineNum < GetOfflineLoginSum(Permissions))
                            {
                                DataHelper.SetOfflineNum(UserName, (OfflineNum + 1).ToString());
                                UserDataHelper.ExpirationTime = Expirat;
                                UserDataHelper.User_Name = UserName;
                                UserDataHelper.Brand = BrandID;
                                UserDataHelper.Brand_Name = BrandName;
                                UserDataHelper.Permissions = Permissions;
                                UserDataHelper.Role = Role;
                                // "0" marks an offline session, and LoginComplete sets "1" for an
                                // online one.
                                UserDataHelper.Loginway = "0";
                                // Offline login goes straight to Main, without the update check
                                // that LoginComplete triggers.
                                SceneManager.LoadScene("Main");
                            }
                            else
                            {
                                UguiMessageBox.Show("提示", "您已经离线登录多次，请联网登录验证信息");
                            }

                        }
                        else
                        {
                            UguiMessageBox.Show("提示", "该账号已经过期，请更换账号");
                        }
                    }
                    else
                    {
                        UguiMessageBox.Show("提示", "本地记录过期，请联网登录");
                    }
                }
                else
                {
                    UguiMessageBox.Show("提示", "密码不正确\n(如果已经修改密码，请联网登录)");
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "首次登录请连接网络");
            }
        }
    }

    /// <summary>
    /// Filled by LoginCallBack on a "1" reply and read by LoginComplete.
    /// </summary>
    private string[] LoginResults;

    /// <summary>
    /// 登录完成
    /// </summary>
    private void LoginComplete()
    {
        // Any exception while reading the reply, including a missing field, is caught here and
        // shows the reinstall message instead.
        try
        {
            Debug.Log(LoginResults.Length);
            // The remembered-login pair is written only when UserName is set, which rules out face
            // login. The password is stored only when "remember" is on and the mode is Password;
            // any other case clears the stored pair.
            if (UserName != null && UserName != string.Empty)
            {
                //记录登录账号
                if (LoginWindows.transform.Find("Panel/RememberPwd").GetComponent<Toggle>().isOn && LoginType == LoginDataType.Password)
                {
                    DataHelper.SetLoginUser(UserName, GlobalClass.EncryptDES(Password, DesKey));
                }
                else
                {
                    DataHelper.SetLoginUser(string.Empty, string.Empty);
                }
            }

            //传输数据
            UserDataHelper.User_Name = LoginResults[14];
            // Reply layout: 1 brand id, 2 person name, 3 phone, 4 sex, 5 brand name, 6 expiry, 7
            // permissions, 8 role, 9 file-check argument, 10 login device id, 11 download size, 12
            // VIP flag, 13 face flag, 14 user name.
            UserDataHelper.ExpirationTime = DateTime.Parse(LoginResults[6]);
            UserDataHelper.Brand = LoginResults[1];
            UserDataHelper.Brand_Name = LoginResults[5];
            UserDataHelper.PeopleName = LoginResults[2];
            UserDataHelper.PhoneNumber = LoginResults[3];
            UserDataHelper.Sex = LoginResults[4];
            UserDataHelper.Loginway = "1";
            UserDataHelper.Permissions = LoginResults[7];
            UserDataHelper.Role = LoginResults[8];
            HeartBeatController.LoginDeviceId = LoginResults[10];
            // Fields 13 and 11 each have their own empty catch, so a shorter reply leaves those
            // values unchanged instead of aborting the whole login.
            try
            {
                UserDataHelper.FaceOpen = LoginResults[13] == "1" ? true : false;
            }
            catch
            {

            }

            try
            {
                FileDownloaded.DownLoadSize = LoginResults[11];
            }
            catch
            {

            }

            //以示区分每次登录
            if (LoginResults[12] != null && LoginResults[12] == "1")
            {
                // Any value of field 12 other than "1" gives PUBLIC. Field 12 has no inner try, so
                // a reply without it goes to the outer catch.
                UserDataHelper.appType = AppType.VIP;
            }
            else
            {
                UserDataHelper.appType = AppType.PUBLIC;
            }

            //获取用户专属数据库
            UserDataHelper.CreatUserSceneDataBase();
            //启动心跳
            if (UserDataHelper.Role == "5" || UserDataHelper.Role == "6")
            {
                // Only roles "5" and "6" get the heartbeat, and these are the same roles refused
                // offline in LoginCallBack.
                HeartBeatController.Init.StartHeartBeat();
            }
            if (!string.IsNullOrEmpty(UserName))
            {
                //记录登录用户，短信验证码登录时保留本地记录的密码
                string Pwd = LoginType == LoginDataType.Password ? GlobalClass.MD5Encrypt(Password) : (DataHelper.GetUserInformation(UserName) ?? new string[] { string.Empty })[0];
                // In code mode, the hash already stored for this user is kept, or an empty string
                // if there is none. The offline count is written as "0", which restarts the
                // offline allowance.
                DataHelper.SetUserInformation(UserName, Pwd, LoginResults[1], LoginResults[5], LoginResults[7], LoginResults[6], LoginResults[8], "0");
            }

            //检查更新
            FileDownloaded.Init.TestingFiles(LoginResults[9]);
        }
        catch
        {
            // The message asks for a full reinstall, and the user stays on the login panel.
            UguiMessageBox.Show("提示", "数据结构异常，请完全卸载软件并重装");
        }
    }

    #endregion

    #region 获取场景点击数据

    /// <summary>
    /// 获取场景点击
    /// </summary>
    private void GetSceneClick()
    {
        // Fetches how often each scene has been used. It is called only after a successful login
        // reply.
        WWWForm form = new WWWForm();
        form.AddField("a", "sceneuse");
        WWW request = new WWW(GlobalClass.NetworkApi, form);
        UguiWaitingBox.Show("获取数据...", request, SceneClickCallBack);
    }

    /// <summary>
    /// 场景点击回调
    /// </summary>
    private void SceneClickCallBack(WWW WWWResult)
    {
        UguiWaitingBox.Close();
        if (string.IsNullOrEmpty(WWWResult.error))
        {
            //有网状态
            XmlDocument Xml = new XmlDocument();
            // Expects a root element "note" whose children carry "id" and "usenum" attributes. A
            // repeated id makes Hashtable.Add throw.
            Xml.LoadXml(WWWResult.text);
            XmlNodeList SceneClickItems = Xml.SelectSingleNode("note").ChildNodes;

            Hashtable SceneClicks = new Hashtable();
            foreach (XmlNode item in SceneClickItems)
            {
                SceneClicks.Add(item.Attributes["id"].Value, item.Attributes["usenum"].Value);
            }
            GlobalClass.SceneClicks = SceneClicks;
        }
        else
        {
            //无网状态
            DataTable SceneClickTable = DataHelper.GetSceneClick();
            // If the request fails, counts come from the local table. When that table is null,
            // GlobalClass.SceneClicks is left as it was.
            if (SceneClickTable != null)
            {
                Hashtable SceneClicks = new Hashtable();
                for (int i = 0; i < SceneClickTable.Rows.Count; i++)
                {
                    SceneClicks.Add(SceneClickTable.Rows[i]["id"].ToString(), SceneClickTable.Rows[i]["scene_clicksum"].ToString());
                }
                GlobalClass.SceneClicks = SceneClicks;
            }
        }
        // LoginComplete runs whether the counts came from the server or from local data.
        LoginComplete();
    }

    #endregion

    #region 免费用户注册

    /// <summary>
    /// 国家链接选择
    /// </summary>
    public void SelectCoutryCode()
    {
        // The chosen country is written into this label, and RegistSumbit_Click and
        // GetVerificationCode_Click later read the code back from it.
        CoutryCodeController.OpenCoutryCode(RegistWindows.transform.Find("CoutryCode/Text").GetComponent<Text>(), true);
    }

    /// <summary>
    /// 提交注册信息
    /// </summary>
    public void RegistSumbit_Click()
    {
        // This local UserName hides the field of the same name, so registering never changes the
        // login state.
        string UserName = RegistWindows.transform.Find("UserNameInputField").GetComponent<InputField>().text.ToLower();
        string PassWord = RegistWindows.transform.Find("PassWordInputField").GetComponent<InputField>().text;
        string PeopleName = RegistWindows.transform.Find("PeopleNameInputField").GetComponent<InputField>().text;
        string Sex = string.Empty;
        // If both sex toggles are on, the later check wins and gives "女". If neither is on, Sex
        // stays empty, and it is not validated.
        if (RegistWindows.transform.Find("Sex/Man").GetComponent<Toggle>().isOn)
        {
            Sex = "男";
        }
        if (RegistWindows.transform.Find("Sex/Woman").GetComponent<Toggle>().isOn)
        {
            Sex = "女";
        }
        string SecondPassWord = RegistWindows.transform.Find("SecondPassWordInputField").GetComponent<InputField>().text;
        // Takes the second space-separated word of the label; for example, "Name 86" gives "86". A
        // label with no space makes the index throw.
        string CoutryCode = RegistWindows.transform.Find("CoutryCode/Text").GetComponent<Text>().text.Split(' ')[1];
        string PhoneNumber = RegistWindows.transform.Find("PhoneNumInputField").GetComponent<InputField>().text;
        string Invitecode = RegistWindows.transform.Find("InviteCodeInputField").GetComponent<InputField>().text;
        string VerificationCode = RegistWindows.transform.Find("VerificationCodeInputField").GetComponent<InputField>().text;
        // The checks run in order and only the first failure is reported. VerificationCodeID must
        // already be set by GetVerificationCode_Click, and PeopleName is not checked.
        if (UserName != string.Empty)
        {
            if (SelectRole != string.Empty)
            {
                if (PassWord != string.Empty)
                {
                    if (SecondPassWord != string.Empty)
                    {
                        if (PassWord == SecondPassWord)
                        {
                            if (PhoneNumber != string.Empty)
                            {
                                if (VerificationCode != string.Empty)
                                {
                                    if (VerificationCodeID != string.Empty)
                                    {
                                        SumbitRegistInfromation(UserName, PeopleName, Sex, SelectRole, PassWord, CoutryCode, PhoneNumber, Invitecode, VerificationCode);
                                    }
                                    else
                                    {
                                        UguiMessageBox.Show("提示", "请先获取验证码");
                                    }
                                }
                                else
                                {
                                    UguiMessageBox.Show("提示", "请输入验证码");
                                }
                            }
                            else
                            {
                                UguiMessageBox.Show("提示", "请输入手机号码");
                            }
                        }
                        else
                        {
                            UguiMessageBox.Show("提示", "两次密码输入不一致");
                        }
                    }
                    else
                    {
                        UguiMessageBox.Show("提示", "请输入确认密码");
                    }
                }
                else
                {
                    UguiMessageBox.Show("提示", "请输入密码");
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "请选择一个身份");
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "请输入账号");
        }
    }

    /// <summary>
    /// 提交注册信息
    /// </summary>
    /// <param name="UserName">User name.</param>
    /// <param name="PeopleName">People name.</param>
    /// <param name="sex">Sex.</param>
    /// <param name="role">Role.</param>
    /// <param name="Password">Password.</param>
    /// <param name="CoutryCode">Coutry code.</param>
    /// <param name="PhoneNumber">Phone number.</param>
    /// <param name="invitecode">Invitecode.</param>
    /// <param name="verificationcode">Verificationcode.</param>
    private void SumbitRegistInfromation(string UserName, string PeopleName, string sex, string role, string Password, string CoutryCode, string PhoneNumber, string invitecode, string verificationcode)
    {
        WWWForm WF = new WWWForm();
        WF.AddField("a", "m_reg");
        WF.AddField("name", UserName);
        WF.AddField("nickname", PeopleName);
        WF.AddField("xingbie", sex);
        WF.AddField("coutrycode", CoutryCode);
        WF.AddField("tel", PhoneNumber);
        WF.AddField("password", Password);
        WF.AddField("type", role);
        WF.AddField("InviteCode", invitecode);
        WF.AddField("VerificationCode", verificationcode);
        // Sends the id from the image-code step together with the typed SMS code, so the server
        // can pair them.
        WF.AddField("VerificationId", VerificationCodeID);
        NetworkObject = new WWW(GlobalClass.NetworkApi, WF);
        UguiWaitingBox.Show("信息提交中...", NetworkObject, delegate (WWW WWWResult)
        {
            UguiWaitingBox.Close();
            Debug.Log(WWWResult.text);
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                // A "1" reply shows the server message, and pressing OK clears the form and
                // returns to login. "-1" shows the message and keeps the form.
                string[] RegistResult = WWWResult.text.Split('*');
                switch (RegistResult[0])
                {
                    case "1":
                        UguiMessageBox.Show("提示", RegistResult[1], UguiMessageButtonStyle.Ok, delegate (UguiMessageButton Ubtn)
                        {
                            RegistCanel_Click();
                        });
                        break;
                    case "-1":
                        UguiMessageBox.Show("提示", RegistResult[1]);
                        break;
                    default:
                        UguiMessageBox.Show("提示", "系统错误，请联系软件管理员");
                        break;
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "注册失败，网络异常");
            }
        });
    }

    /// <summary>
    /// 获取验证码
    /// </summary>
    public void GetVerificationCode_Click(Button Btn)
    {
        // Works out which panel owns the button from its place in the hierarchy: grandparent
        // "RegistWindows" for registration, great-grandparent "ChangePasswordWindows" for password
        // reset, anything else for login.
        if (Btn.transform.parent.parent.name == "RegistWindows")
        {
            string CoutryCode = RegistWindows.transform.Find("CoutryCode/Text").GetComponent<Text>().text.Split(' ')[1];
            string PhoneNumber = RegistWindows.transform.Find("PhoneNumInputField").GetComponent<InputField>().text;
            if (CoutryCode != string.Empty)
            {
                if (PhoneNumber != string.Empty)
                {
                    // The id is cleared before the dialog opens, so if the dialog is cancelled,
                    // the next submit reports that no code was requested.
                    VerificationCodeID = string.Empty;
                    ImageCodeView.Show(CoutryCode, PhoneNumber, delegate (string Result)
                    {
                        VerificationCodeID = Result;
                        // The countdown starts only after ImageCodeView reports back, so a
                        // cancelled dialog leaves the button usable.
                        StartCoroutine(IVerificationCodeTimer(Btn));
                    });
                }
                else
                {
                    UguiMessageBox.Show("提示", "请填写手机号码");
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "请选择国家码");
            }
        }
        else if (Btn.transform.parent.parent.parent.name == "ChangePasswordWindows")
        {
            string UserName = ChangePasswordWindows.transform.Find("Content/ByPhone/UserName").GetComponent<InputField>().text;
            if (UserName != string.Empty)
            {
                VerificationCodeID = string.Empty;
                ImageCodeView.Show(UserName, delegate (string Result)
                {
                    VerificationCodeID = Result;
                    StartCoroutine(IVerificationCodeTimer(Btn));
                });
            }
            else
            {
                UguiMessageBox.Show("提示", "请填写账号");
            }
        }
        else
        {
            string UserName = LoginWindows.transform.Find("Panel/UserNameInputField").GetComponent<InputField>().text.ToLower();
            if (UserName != string.Empty)
            {
                // For code login, the returned id is not stored. SubmitLogin sends only the typed
                // code.
                ImageCodeView.Show(UserName, delegate (string Result)
                {
                    StartCoroutine(IVerificationCodeTimer(Btn));
                });
            }
            else
            {
                UguiMessageBox.Show("提示", "请填写账号");
            }
        }
    }

    /// <summary>
    /// 验证码计时器
    /// </summary>
    /// <returns>The verification code timer.</returns>
    /// <param name="Btn">Button.</param>
    private IEnumerator IVerificationCodeTimer(Button Btn)
    {
        // Locks the button for 60 one-second steps, showing the seconds left followed by the
        // suffix, then restores the label and the button. WaitVerificationCodeTime is a single
        // shared field, so starting another timer resets it to 60.
        Btn.interactable = false;
        WaitVerificationCodeTime = 60;
        Text Label = Btn.transform.Find("Text").GetComponent<Text>();
        string LastText = "秒";
        while (WaitVerificationCodeTime > 0)
        {
            Label.text = WaitVerificationCodeTime + LastText;
            //实现计时的效果
            yield return new WaitForSeconds(1f);
            --WaitVerificationCodeTime;
        }
        Label.text = "获取验证码";
        Btn.interactable = true;
    }

    #endregion

    #region 更改密码

    /// <summary>
    /// 显示更改密码界面
    /// </summary>
    public void ChangePassword_Click()
    {
        LoginWindows.SetActive(false);
        ChangePasswordWindows.SetActive(true);
        // Selects password mode by default each time the panel opens.
        ChangePasswordWindows.transform.Find("Type/ByPassWord").GetComponent<Toggle>().isOn = true;
    }

    /// <summary>
    /// 方式切换
    /// </summary>
    /// <param name="Tog">页签</param>
    public void ChangeType(Toggle Tog)
    {
        // Works the same way as LoginType_Change: the selected toggle locks itself, and showing a
        // mode clears that mode's inputs.
        if (Tog.isOn)
        {
            Tog.interactable = false;
            switch (Tog.name)
            {
                case "ByPassWord":
                    ChangePasswordWindows.transform.Find("Content/ByPassWord").gameObject.SetActive(true);
                    ChangePasswordWindows.transform.Find("Content/ByPhone").gameObject.SetActive(false);
                    ChangePasswordWindows.transform.Find("Content/ByPassWord/UserName").GetComponent<InputField>().text = string.Empty;
                    ChangePasswordWindows.transform.Find("Content/ByPassWord/OldPassWord").GetComponent<InputField>().text = string.Empty;
                    ChangePasswordWindows.transform.Find("Content/ByPassWord/NewPassWord").GetComponent<InputField>().text = string.Empty;
                    ChangePasswordWindows.transform.Find("Content/ByPassWord/SNewPassWord").GetComponent<InputField>().text = string.Empty;
                    break;
                case "ByPhone":
                    ChangePasswordWindows.transform.Find("Content/ByPassWord").gameObject.SetActive(false);
                    ChangePasswordWindows.transform.Find("Content/ByPhone").gameObject.SetActive(true);
                    ChangePasswordWindows.transform.Find("Content/ByPhone/UserName").GetComponent<InputField>().text = string.Empty;
                    ChangePasswordWindows.transform.Find("Content/ByPhone/VerificationCodeInputField").GetComponent<InputField>().text = string.Empty;
                    ChangePasswordWindows.transform.Find("Content/ByPhone/NewPassWord").GetComponent<InputField>().text = string.Empty;
                    ChangePasswordWindows.transform.Find("Content/ByPhone/SNewPassWord").GetComponent<InputField>().text = string.Empty;
                    break;
            }
        }
        else
        {
            Tog.interactable = true;
        }
    }

    /// <summary>
    /// 返回登录界面
    /// </summary>
    public void ChangePasswordCanel_Click()
    {
        LoginWindows.SetActive(true);
        ChangePasswordWindows.SetActive(false);
        // Only the inputs of the mode that is currently showing are cleared. The hidden mode is
        // cleared by ChangeType the next time it is shown.
        if (ChangePasswordWindows.transform.Find("Content/ByPassWord").gameObject.activeSelf)
        {
            ChangePasswordWindows.transform.Find("Content/ByPassWord/UserName").GetComponent<InputField>().text = string.Empty;
            ChangePasswordWindows.transform.Find("Content/ByPassWord/OldPassWord").GetComponent<InputField>().text = string.Empty;
            ChangePasswordWindows.transform.Find("Content/ByPassWord/NewPassWord").GetComponent<InputField>().text = string.Empty;
            ChangePasswordWindows.transform.Find("Content/ByPassWord/SNewPassWord").GetComponent<InputField>().text = string.Empty;
        }
        else if (ChangePasswordWindows.transform.Find("Content/ByPhone").gameObject.activeSelf)
        {
            ChangePasswordWindows.transform.Find("Content/ByPhone/UserName").GetComponent<InputField>().text = string.Empty;
            ChangePasswordWindows.transform.Find("Content/ByPhone/VerificationCodeInputField").GetComponent<InputField>().text = string.Empty;
            ChangePasswordWindows.transform.Find("Content/ByPhone/NewPassWord").GetComponent<InputField>().text = string.Empty;
            ChangePasswordWindows.transform.Find("Content/ByPhone/SNewPassWord").GetComponent<InputField>().text = string.Empty;
        }
    }

    /// <summary>
    /// 提交信息
    /// </summary>
    public void ChangePasswordSumbit_Click()
    {
        // The visible mode decides which set of fields is checked and which request is sent.
        // Checks stop at the first failure.
        if (ChangePasswordWindows.transform.Find("Content/ByPassWord").gameObject.activeSelf)
        {
            string UserName = ChangePasswordWindows.transform.Find("Content/ByPassWord/UserName").GetComponent<InputField>().text.ToLower();
            string OldPassWord = ChangePasswordWindows.transform.Find("Content/ByPassWord/OldPassWord").GetComponent<InputField>().text;
            string NewPassWord = ChangePasswordWindows.transform.Find("Content/ByPassWord/NewPassWord").GetComponent<InputField>().text;
            string SnewPassWord = ChangePasswordWindows.transform.Find("Content/ByPassWord/SNewPassWord").GetComponent<InputField>().text;

            if (UserName != string.Empty)
            {
                if (OldPassWord != string.Empty)
                {
                    if (NewPassWord != string.Empty)
                    {
                        if (SnewPassWord != string.Empty)
                        {
                            if (NewPassWord == SnewPassWord)
                            {
                                ChangePassWordByOldPasswordNetWork(UserName, OldPassWord, NewPassWord);
                            }
                            else
                            {
                                UguiMessageBox.Show("提示", "新密码两次输入不一致");
                            }

                        }
                        else
                        {
                            UguiMessageBox.Show("提示", "请填写确认新密码");
                        }
                    }
                    else
                    {
                        UguiMessageBox.Show("提示", "请填写新密码");
                    }
                }
                else
                {
                    UguiMessageBox.Show("提示", "请填写原始密码");
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "请填写账号");
            }
        }
        else if (ChangePasswordWindows.transform.Find("Content/ByPhone").gameObject.activeSelf)
        {
            string UserName = ChangePasswordWindows.transform.Find("Content/ByPhone/UserName").GetComponent<InputField>().text.ToLower();
            string VerificationCode = ChangePasswordWindows.transform.Find("Content/ByPhone/VerificationCodeInputField").GetComponent<InputField>().text;
            string NewPassWord = ChangePasswordWindows.transform.Find("Content/ByPhone/NewPassWord").GetComponent<InputField>().text;
            string SnewPassWord = ChangePasswordWindows.transform.Find("Content/ByPhone/SNewPassWord").GetComponent<InputField>().text;

            if (UserName != string.Empty)
            {
                if (VerificationCode != string.Empty)
                {
                    if (NewPassWord != string.Empty)
                    {
                        if (SnewPassWord != string.Empty)
                        {
                            if (NewPassWord == SnewPassWord)
                            {
                                // Phone mode also needs an id from GetVerificationCode_Click,
                                // which is set only after the image-code step succeeds.
                                if (VerificationCodeID != string.Empty)
                                {
                                    ChangePassWordByPhoneNetWork(UserName, VerificationCode, VerificationCodeID, NewPassWord);
                                }
                                else
                                {
                                    UguiMessageBox.Show("提示", "请先获取验证码");
                                }
                            }
                            else
                            {
                                UguiMessageBox.Show("提示", "新密码两次输入不一致");
                            }
                        }
                        else
                        {
                            UguiMessageBox.Show("提示", "请填写确认新密码");
                        }
                    }
                    else
                    {
                        UguiMessageBox.Show("提示", "请填写新密码");
                    }
                }
                else
                {
                    UguiMessageBox.Show("提示", "请填写验证码");
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "请填写账号");
            }
        }
    }

    /// <summary>
    /// 通过密码修改密码
    /// </summary>
    private void ChangePassWordByOldPasswordNetWork(string user_name, string old_password, string new_password)
    {

        // Posts the "modify" action with the user name and both passwords.
        WWWForm WF = new WWWForm();
        WF.AddField("a", "modify");
        WF.AddField("name", user_name);
        WF.AddField("oldpassword", old_password);
        WF.AddField("newpassword", new_password);
        NetworkObject = new WWW(GlobalClass.NetworkApi, WF);
        UguiWaitingBox.Show("正在修改密码...", NetworkObject, delegate (WWW WWWResult)
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                string[] Result = WWWResult.text.Split('*');
                // Only "1" and "-1" produce a message. Any other code closes the waiting box and
                // shows nothing.
                switch (Result[0])
                {
                    case "1":
                        // After a success, pressing OK runs the cancel handler, which returns to
                        // login and clears the inputs.
                        UguiMessageBox.Show("提示", Result[1], UguiMessageButtonStyle.Ok, delegate (UguiMessageButton Mbtn)
                        {
                            ChangePasswordCanel_Click();
                        });
                        break;
                    case "-1":
                        UguiMessageBox.Show("提示", Result[1]);
                        break;
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "网络错误，请重试");
            }
        });
    }

    /// <summary>
    /// 通过手机修改密码
    /// </summary>
    private void ChangePassWordByPhoneNetWork(string user_name, string verification_code, string verification_codeid, string new_password)
    {
        WWWForm WF = new WWWForm();
        WF.AddField("a", "modifypassword");
        WF.AddField("name", user_name);
        WF.AddField("VerificationCode", verification_code);
        WF.AddField("VerificationId", verification_codeid);
        WF.AddField("newpassword", new_password);
        NetworkObject = new WWW(GlobalClass.NetworkApi, WF);
        UguiWaitingBox.Show("正在修改密码...", NetworkObject, delegate (WWW WWWResult)
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                // Reads the reply the same way as the old-password path: "1" shows the message and
                // then returns to login, and "-1" shows the message only.
                string[] Result = WWWResult.text.Split('*');
                switch (Result[0])
                {
                    case "1":
                        UguiMessageBox.Show("提示", Result[1], UguiMessageButtonStyle.Ok, delegate (UguiMessageButton Mbtn)
                        {
                            ChangePasswordCanel_Click();
                        });
                        break;
                    case "-1":
                        UguiMessageBox.Show("提示", Result[1]);
                        break;
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "网络错误，请重试");
            }
        });
    }

    #endregion

    #region 帮主页面回调

    public void Help_Click(Button Btn)
    {
        // The button's name is passed on as the key of the help content to show.
        HelpController.HelpShowLocal(Btn.name);
    }

    /// <summary>
    /// 更新服务器地址
    /// </summary>
    public void UpdateServerURL()
    {
        UguiMessageBox.Show("提示", "是否要更新服务器地址?", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton ubtn) =>
        {
            if (ubtn == UguiMessageButton.Ok)
            {
                // Runs only after the user confirms. File.Delete does nothing if the file is
                // missing, and reloading "Load" then runs from the start without a stored server
                // address.
                File.Delete(GlobalClass.persistentDataPath + "/Server");
                SceneManager.LoadScene("Load");
            }
        });
    }
    #endregion

    //指向自身脚本
    public static LoginController Init;
}
