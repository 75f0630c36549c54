/*
 * Drives a user profile page whose panels are children of InformationObject, found by fixed paths.
 * ShowInformation displays UserDataHelper values, ModifyInformation edits the display name and
 * sex, ModifyPhoneNumber changes the number using a verification code, and the face buttons upload
 * or view a face image. Each change posts a WWWForm to GlobalClass.NetworkApi with field "a"
 * naming the action and shows UguiWaitingBox until the reply. The reply is split on '*': "1" means
 * success and "-1" means failure with a message in the second part. After a successful edit the
 * local UserDataHelper values are updated and the display panel is refilled.
 */
using System.Collections;
using System.Collections.Generic;
using Napi;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 用户信息页面脚本
/// </summary>
public class UserInformationController : MonoBehaviour
{
    public GameObject InformationObject;

    /// <summary>
    /// ID returned by ImageCodeView for the latest code request. It is empty until that request
    /// calls back, and a phone number can be submitted only when it is set.
    /// </summary>
    private string VerificationCodeID = string.Empty;
    /// <summary>
    /// Seconds left before another code may be requested, counted down by IVerificationCodeTimer.
    /// </summary>
    private int WaitVerificationCodeTime = 0;

    /// <summary>
    /// Fills the texts before activating the object, so it appears already filled.
    /// </summary>
    private void Start()
    {
        SetUserInfromation();
        InformationObject.SetActive(true);
    }

    /// <summary>
    /// 设置用户信息
    /// </summary>
    public void SetUserInfromation()
    {
        InformationObject.transform.Find("ShowInformation/UsreName/UserNmaeText").GetComponent<Text>().text = UserDataHelper.User_Name;
        InformationObject.transform.Find("ShowInformation/PeopleName/PeopleNameText").GetComponent<Text>().text = UserDataHelper.PeopleName;
        InformationObject.transform.Find("ShowInformation/PhoneNumber/PhoneNumberText").GetComponent<Text>().text = UserDataHelper.PhoneNumber;
        InformationObject.transform.Find("ShowInformation/Sex/SexText").GetComponent<Text>().text = UserDataHelper.Sex;
        InformationObject.transform.Find("ShowInformation/Face/FaceText").GetComponent<Text>().text = UserDataHelper.FaceOpen ? "已录入" : "未录入";

        // This method only hides the face row and its buttons; it does not show them again when
        // FaceEnable is true.
        if (!AppUpdate.FaceEnable)
        {
            InformationObject.transform.Find("ShowInformation/Face").gameObject.SetActive(false);
            InformationObject.transform.Find("ShowInformation/FaceBtn").gameObject.SetActive(false);
            InformationObject.transform.Find("ShowInformation/ShowFace").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 显示修改用户信息面板
    /// </summary>
    public void ModifyInformationShow()
    {
        InformationObject.transform.Find("ShowInformation").gameObject.SetActive(false);
        InformationObject.transform.Find("ModifyInformation").gameObject.SetActive(true);
       
        InformationObject.transform.Find("ModifyInformation/PeopleName/InputField").GetComponent<InputField>().text = UserDataHelper.PeopleName;
        // Toggle "1" stands for "男" and is also chosen when no sex is stored; any other stored
        // value selects toggle "0".
        if (UserDataHelper.Sex == "男" || UserDataHelper.Sex == string.Empty)
        {
           
            InformationObject.transform.Find("ModifyInformation/Sex/1").GetComponent<Toggle>().isOn = true;
        }
        else
        {
          
            InformationObject.transform.Find("ModifyInformation/Sex/0").GetComponent<Toggle>().isOn  = true;
        }
        
    }

    /// <summary>
    /// 关闭修改用户信息面板
    /// </summary>
    public void ModifyInformationClose()
    {
        InformationObject.transform.Find("ShowInformation").gameObject.SetActive(true);
        InformationObject.transform.Find("ModifyInformation").gameObject.SetActive(false);
    }


    /// <summary>
    /// 修改用户信息提交
    /// </summary>
    public void ModifyInformation_Sumbit() 
    {
        string sex = string.Empty;
       
        // Reverses the mapping in ModifyInformationShow: "1" gives "男" and "0" gives "女". With
        // neither toggle on, sex stays empty.
        if (InformationObject.transform.Find("ModifyInformation/Sex/1").GetComponent<Toggle>().isOn)
        {
          
            sex = "男";
        }
        else if (InformationObject.transform.Find("ModifyInformation/Sex/0").GetComponent<Toggle>().isOn)
        {
          
            sex = "女";
        }
        string peopleName = InformationObject.transform.Find("ModifyInformation/PeopleName/InputField").GetComponent<InputField>().text;

        SumbitInformation(peopleName, sex);

    }

    /// <summary>
    /// 用户真实姓名信息提交
    /// </summary>
    /// <param name="people_name">真实姓名</param>
    private void SumbitInformation(string people_name,string sex)
    {
        // Nothing is sent when both values equal the stored ones; a message box says so instead.
        if (people_name != UserDataHelper.PeopleName || sex != UserDataHelper.Sex)
        {

            WWWForm sendInfo = new WWWForm();
            sendInfo.AddField("a", "modify");
            // An empty name is left out of the form and, after success, does not replace the
            // stored PeopleName. Sex is always sent and stored.
            if (people_name != string.Empty)
            {
                sendInfo.AddField("nickname", people_name);
            }
            sendInfo.AddField("xingbie", sex);
            sendInfo.AddField("name", UserDataHelper.User_Name);

            WWW www = new WWW( GlobalClass.NetworkApi,sendInfo);

            UguiWaitingBox.Show("正在修改信息...", www, (WWWResult) =>
            {
                UguiWaitingBox.Close();
                if (string.IsNullOrEmpty(WWWResult.error))
                {
                   
                    string[] str = WWWResult.text.Split(new char[] { '*' });
                    // Statuses other than "1" and "-1" only close the waiting box, with no
                    // message.
                    switch (str[0])
                    {
                        case "1":
                            //修改成功
                            if (people_name != string.Empty)
                            {
                                UserDataHelper.PeopleName = people_name;
                            }
                            UserDataHelper.Sex = sex;
                            ModifyInformationClose();
                            SetUserInfromation();
                            // Runs after UserDataHelper.Sex is updated, so the menu's sex icon
                            // shows the new value.
                            MenuController.Init.SetSexIcon(UserDataHelper.Sex);
                            break;
                        case "-1":
                            //修改失败
                            UguiMessageBox.Show("提示", str[1]);
                            break;

                    }
                }
                else
                {
                    UguiMessageBox.Show("提示", "网络连接错误，请重试");
                }
            });

        }
        else
        {
            UguiMessageBox.Show("提示", "信息没有变动");
        }


    }

    /// <summary>
    /// 显示修改手机号码面板
    /// </summary>
    public void ModifyPhoneNumberShow()
    {
        InformationObject.transform.Find("ShowInformation").gameObject.SetActive(false);
        InformationObject.transform.Find("ModifyPhoneNumber").gameObject.SetActive(true);
    }

    /// <summary>
    /// 选择国际电话区号
    /// </summary>
    /// <param name="CoutryCodeText"></param>
    public void SelectCoutryCode(Text CoutryCodeText) 
    {
        CoutryCodeController.OpenCoutryCode(CoutryCodeText, true);
    }


    /// <summary>
    /// 获取验证码
    /// </summary>
    public void GetVerificationCode_Click(Button Btn) 
    {
        string phoneNumber = InformationObject.transform.Find("ModifyPhoneNumber/PhoneNumber/InputField").GetComponent<InputField>().text;
       
        // The country code is the second space-separated token of the selector's label; for
        // example, "X 86" gives "86".
        string coutryCode = InformationObject.transform.Find("ModifyPhoneNumber/CoutryCode/Button/Text").GetComponent<Text>().text.Split(' ')[1];
        
        if (coutryCode!=string.Empty)
        {
            if (phoneNumber != string.Empty)
            {
                // Cleared before the request so an ID from an earlier request cannot be submitted
                // with a new number. The callback sets it again and starts the resend countdown.
                VerificationCodeID = string.Empty;
                ImageCodeView.Show(coutryCode, phoneNumber, (Result) =>
                {
                    VerificationCodeID = Result;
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
            UguiMessageBox.Show("提示", "请选择国际电话区号");
        }
    }

    /// <summary>
    /// 验证码计时
    /// </summary>
    /// <param name="Btn"></param>
    /// <returns></returns>
    private IEnumerator IVerificationCodeTimer(Button Btn)
    {
        // Keeps the button disabled while the label counts down from 60 to 1, one step per second;
        // then the prompt text returns and the button is enabled again.
        Btn.interactable = false;
        WaitVerificationCodeTime = 60;
        Text Label = Btn.transform.Find("Text").GetComponent<Text>();
        string LastText = "秒后可以重新获取";
        while (WaitVerificationCodeTime > 0)
        {
            Label.text = WaitVerificationCodeTime.ToString() + LastText;
            yield return new WaitForSeconds(1);
            WaitVerificationCodeTime--;
        }
        
        Label.text = "点击获取验证码";

        Btn.interactable = true;
    }

    /// <summary>
    /// 关闭手机号码面板
    /// </summary>
    public void ModifyPhoneNumberClose() 
    {
        InformationObject.transform.Find("ShowInformation").gameObject.SetActive(true);
        InformationObject.transform.Find("ModifyPhoneNumber").gameObject.SetActive(false);
        InformationObject.transform.Find("ModifyPhoneNumber/PhoneNumber/InputField").GetComponent<InputField>().text = string.Empty;
        InformationObject.transform.Find("ModifyPhoneNumber/Verification/InputField").GetComponent<InputField>().text = string.Empty;
    }

    /// <summary>
    /// 提交手机号码修改
    /// </summary>
    public void ModifyPhoneNumber_Sumbit() 
    {
        string phoneNumber = InformationObject.transform.Find("ModifyPhoneNumber/PhoneNumber/InputField").GetComponent<InputField>().text;
       
        string verification = InformationObject.transform.Find("ModifyPhoneNumber/Verification/InputField").GetComponent<InputField>().text;
       
        string coutryCode = InformationObject.transform.Find("ModifyPhoneNumber/CoutryCode/Button/Text").GetComponent<Text>().text.Split(' ')[1];

        // Checks run in this order: country code, phone number, code text, code ID. Only the first
        // missing item is reported.
        if (coutryCode != string.Empty)
        {
            if (phoneNumber != string.Empty)
            {
                if (verification != string.Empty)
                {
                    if (VerificationCodeID!=string.Empty)
                    {
                        SumbitPhoneNumber(coutryCode, phoneNumber, verification, VerificationCodeID);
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
                UguiMessageBox.Show("提示", "请输入手机号");
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "请选择国际电话区号");
        }
    }

    /// <summary>
    /// 提交手机号码
    /// </summary>
    /// <param name="coutrycode">国家码</param>
    /// <param name="phone_number">手机号码</param>
    /// <param name="verification_cade">验证码</param>
    /// <param name="verification_codeid">验证码号</param>
    private void SumbitPhoneNumber(string coutrycode, string phone_number,string verification_cade,string verification_codeid)
    {
        // Sends action "modifytel" with the typed code, the ID from ImageCodeView, the number, the
        // country code and the current user name.
        WWWForm sendInfo = new WWWForm();
        sendInfo.AddField("a", "modifytel");
        sendInfo.AddField("VerificationCode", verification_cade);
        sendInfo.AddField("VerificationId", verification_codeid);
        sendInfo.AddField("tel", phone_number);
        sendInfo.AddField("coutrycode", coutrycode);
        sendInfo.AddField("name", UserDataHelper.User_Name);

        WWW www = new WWW(GlobalClass.NetworkApi, sendInfo);

        UguiWaitingBox.Show("信息提交中...",www, WWWResult => {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                string[] result = WWWResult.text.Split(new char[] { '*' });

                switch (result[0])
                {
                    // The local phone number and the panels change only after the user presses OK
                    // on the server's message box.
                    case "1":
                        //修改成功
                        UguiMessageBox.Show("提示", result[1], UguiMessageButtonStyle.Ok, MessageButton =>
                        {
                            UserDataHelper.PhoneNumber = phone_number;
                            this.ModifyPhoneNumberClose();
                            this.SetUserInfromation();
                        });
                        break;
                    case "-1":
                        //修改失败
                        UguiMessageBox.Show("提示", result[1]);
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
    /// 添加面部识别图片
    /// </summary>
    public void FaceBtn_Click() 
    {
        // FaceController calls back with the captured texture, and the upload runs inside that
        // callback.
        FaceController.Show(delegate (Texture2D texture) {

            WWWForm sendInfo = new WWWForm();
            sendInfo.AddField("a", "AipFaceAdd");
            sendInfo.AddField("username", UserDataHelper.User_Name);
            // The image travels as base64 text of a JPEG encoded at quality 100.
            sendInfo.AddField("file", System.Convert.ToBase64String(ImageConversion.EncodeToJPG(texture, 100)));

            WWW www = new WWW(GlobalClass.NetworkApi, sendInfo);

            UguiWaitingBox.Show("添加中...", www, (WWWResult) => {
                UguiWaitingBox.Close();
                if (!string.IsNullOrEmpty(WWWResult.error))
                {
                    UguiMessageBox.Show("提示", "网络错误，请重试");
                    return;
                }

                string[] data = WWWResult.text.Split(new char[] { '*' });
                // Statuses other than "1" and "-1" close the waiting box with no message.
                switch (data[0])
                {
                    case "-1":
                        UguiMessageBox.Show("提示", data[1]);
                        break;
                    case "1":
                        UguiMessageBox.Show("提示", "人脸信息上传成功，可以使用人脸登录此账号了");
                        break;
                }

            }); 




        });
    }

    /// <summary>
    /// 显示面部识别
    /// </summary>
    public void FaceShow_Click() 
    {

        WWWForm sendInfo = new WWWForm();
        sendInfo.AddField("a", "AipFaceUinfo");
        sendInfo.AddField("username", UserDataHelper.User_Name);
        
        WWW www = new WWW(GlobalClass.NetworkApi, sendInfo);

        UguiWaitingBox.Show("获取中...", www, (WWWResult) =>
        {
            UguiWaitingBox.Close();
            if (!string.IsNullOrEmpty(WWWResult.error))
            {
                UguiMessageBox.Show("提示", "网络错误，请重试");
                return;
            }
            string[] data = WWWResult.text.Split(new char[] { '*' });
            Debug.Log(WWWResult.text);
            switch (data[0])
            {
                case "-1":
                    UguiMessageBox.Show("提示", data[1]);
                    break;
                case "1":

                    
                    // A 1x1 texture is enough because LoadImage resizes it to the decoded image.
                    // Passing true marks the texture non-readable once it is loaded.
                    Texture2D tex = new Texture2D(1,1);
                    tex.LoadImage (System.Convert.FromBase64String(data[1]), true);
                    // Shows the decoded face through uguiShowProduct, as a sprite built by
                    // ImageTool.CreatSprite, with an empty second argument.
                    uguiShowProduct.Show(ImageTool.CreatSprite(tex),string.Empty);
                    break;

            }

        });

    }
}
