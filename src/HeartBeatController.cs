/*
 * Sends a heartbeat every 30 seconds asking the server which device the current user is logged in
 * on. It shows a message box whose OK clears memory and loads Login in three cases: the answer
 * differs from LoginDeviceId, more than an hour passed between successful beats, or three requests
 * in a row fail. StartHeartBeat begins the loop, and Awake keeps the first instance across scenes.
 * The Login flag stops further beats once a forced-logout prompt is due. IWaitingMessage retries
 * that prompt every two seconds while a waiting box, another message box or
 * FileDownloaded.Init.GetDownState() blocks it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HeartBeatController : MonoBehaviour {

    public static HeartBeatController Init;

    /// <summary>
    /// 登录设备ID
    /// </summary>
    public static string LoginDeviceId;

    /// <summary>
    /// 请求心跳的失败次数
    /// </summary>
    int ErrorNumber;

    /// <summary>
    /// 发送心跳的时间
    /// </summary>
    System.DateTime HeartBeatTime;

    string DeviceId;

    /// <summary>
    /// Cleared when the account is found on another device or the connection is judged lost;
    /// SendHeartBeat schedules the next beat only while this stays true.
    /// </summary>
    bool Login = true;

    void Awake()
    {
        // Only the first instance is stored and kept across scene loads; a later one stays with
        // its own scene and is not put in Init.
        if (Init == null)
        {
            Init = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// 发送心跳
    /// </summary>
    public void StartHeartBeat()
    {
        Login = true;
        // Resets the expiry clock so the one-hour check counts from this call.
        HeartBeatTime = System.DateTime.Now;
        StartCoroutine(SendHeartBeat());
    }

    IEnumerator SendHeartBeat()
    {
        Debug.Log("SendHeartBeat");
        yield return new WaitForSeconds(30);
        WWWForm message = new WWWForm();
        message.AddField("a", "LoginDeviceId");
        message.AddField("username", UserDataHelper.User_Name);
        WWW NetworkObject = new WWW(GlobalClass.NetworkApi, message);
        yield return NetworkObject;
        bool IsMessage = false;
        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            // Any successful reply resets the failure count, so only consecutive failures reach
            // the limit.
            ErrorNumber = 0;
            //有效时间1小时退出登录
            if (System.DateTime.Now.AddHours(-1) > HeartBeatTime)
            {
                // HeartBeatTime is refreshed on every successful beat, so this fires only when
                // more than an hour passed between two successful replies, e.g. 61 minutes. Login
                // is not cleared on this path, so beats continue while the box is open.
                UguiMessageBox.Show("提示", "登录已过期，请重新登录", UguiMessageButtonStyle.Ok, delegate (UguiMessageButton Ubnt) {
                    GlobalClass.ClearMemory();
                    SceneManager.LoadScene("Login");
                });
            }
            else
            {
                HeartBeatTime = System.DateTime.Now;

                // The whole response body is compared with the device id stored at login; any
                // difference, even extra whitespace, counts as a login elsewhere.
                if (NetworkObject.text != LoginDeviceId)
                {
                    Login = false;//防止登录在其他设备之后，两个提示框
                    if (UguiWaitingBox.WaitingBox == null && !UguiMessageBox.IsShow)//有加载提示时，不弹出提醒，防止出现两个弹出框
                    {
                        #region 弹出对话框

                        //当FileDownloaded  空引用时，表示当前处于登录界面，直接弹出对话框提示被迫下线
                        if (FileDownloaded.Init == null)
                        {
                            // Marks the prompt as shown now; when it stays false, IWaitingMessage
                            // takes over the prompt.
                            IsMessage = true;
                            UguiMessageBox.Show("提示", "您的账号在其他地方登录，您被迫下线", UguiMessageButtonStyle.Ok, delegate (UguiMessageButton Ubnt) {
                                GlobalClass.ClearMemory();
                                SceneManager.LoadScene("Login");
                            });
                        }
                        else if (!FileDownloaded.Init.GetDownState())
                        {
                            IsMessage = true;
                            UguiMessageBox.Show("提示", "您的账号在其他地方登录，您被迫下线", UguiMessageButtonStyle.Ok, delegate (UguiMessageButton Ubnt) {
                                GlobalClass.ClearMemory();
                                SceneManager.LoadScene("Login");
                            });
                        }
                        #endregion
                    }
                    if (!IsMessage)
                    {
                        StartCoroutine(IWaitingMessage());
                    }
                }
            }
        }
        else
        {
            // A failed request only raises the count; the next beat is still scheduled below while
            // the count is at most 2.
            ErrorNumber++;
        }

        // With the count starting at 0, failures one and two let the loop continue; the third in a
        // row (count 3) stops it and shows the disconnection box.
        if (ErrorNumber > 2)
        {
            Login = false;
            UguiMessageBox.Show("提示", "与服务器的连接已中断", UguiMessageButtonStyle.Ok, delegate (UguiMessageButton Ubnt) {
                GlobalClass.ClearMemory();
                SceneManager.LoadScene("Login");
            });
        }
        else if (Login)
        {
            // The next beat runs as a nested coroutine, repeating until Login turns false or the
            // failure limit is hit.
            yield return StartCoroutine(SendHeartBeat());
        }

    }

    /// <summary>
    /// 登录未失效的情况下，如果弹出对话框失败，等待两秒后重新弹出对话框
    /// </summary>
    /// <returns></returns>
    IEnumerator IWaitingMessage()
    {
        bool Message = false;
        yield return new WaitForSeconds(2);
        // Starting after a two-second delay, checks the same blocking conditions as SendHeartBeat
        // every two seconds; after showing the box it waits once more and exits.
        while (!Message)
        {
            if (UguiWaitingBox.WaitingBox == null && !UguiMessageBox.IsShow && (FileDownloaded.Init == null || !FileDownloaded.Init.GetDownState()))
            {
                Message = true;
                UguiMessageBox.Show("提示", "您的账号在其他地方登录，您被迫下线", UguiMessageButtonStyle.Ok, delegate (UguiMessageButton Ubnt) {
                    GlobalClass.ClearMemory();
                    SceneManager.LoadScene("Login");
                });
            }
            yield return new WaitForSeconds(2);
        }
    }


   
}
