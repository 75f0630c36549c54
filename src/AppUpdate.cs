using UnityEngine;
using System.Collections;
using System.Xml;
using System.IO;
using System;

public class AppUpdate : MonoBehaviour
{
    public static AppUpdate Init = null;

    string Url = string.Empty;

    string serverVersion = string.Empty;

    string updateText = string.Empty;

    public GameObject FaceLoginBtn;

    bool IsStart = false;

    DateTime PauseTime;

    bool Mandatory;

    string FilePath;

    public static bool FaceEnable = false;

    string ServiceUrl;

    void Awake()
    {
        if (Init == null)
        {
            FaceLoginBtn.SetActive(false);
            Init = this;

            FilePath = GlobalClass.persistentDataPath + "/NetVersion";

            FaceLoginBtn.SetActive(true);

            FaceEnable = true;
        }

        ServiceUrl = GlobalClass.AppUpdateUrl + "/pdb/version/";
    }

    void FaceShow()
    {
        string NetVersion = GetNetVersion();

        if (NetVersion != null)
        {
            if (NetVersion == GlobalClass.AppVersion || NeedUpdate(NetVersion))
            {
                FaceLoginBtn.SetActive(true);
                FaceEnable = true;
            }
        }
    }

    string GetNetVersion()
    {
        if (File.Exists(FilePath))
        {
            return File.ReadAllText(FilePath);
        }

        return null;
    }

    void SaveNetVersion(string version)
    {
        File.WriteAllText(FilePath, version);
    }

    void Start()
    {
        StartCoroutine(IGetServerVersion());
    }


    IEnumerator IGetServerVersion()
    {
        yield return null;

        WWW NetworkObject = new WWW(ServiceUrl + UserDataHelper.Brand + "/" + GetAppPlatform() + "-v");

        yield return NetworkObject;

        bool IsMessage = false;

        if (string.IsNullOrEmpty(NetworkObject.error))
        {
            Debug.Log(NetworkObject.text);

            try
            {
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(NetworkObject.text);

                XmlNode xnode = xml.SelectSingleNode("note/xml");

                serverVersion = xnode.Attributes["version"].Value;
                Url = xnode.Attributes["link"].Value;
                updateText = xnode.Attributes["content"] != null ? xnode.Attributes["content"].Value : string.Empty;
                Mandatory = xnode.Attributes["force"] != null ? xnode.Attributes["force"].Value == "1" ? true : false : true;
                if (NeedUpdate(serverVersion))
                {
                    if (UguiWaitingBox.WaitingBox == null && !UguiMessageBox.IsShow)
                    {
                        if (FileDownloaded.Init == null)
                        {
                            IsMessage = true;
                            ShowUpdateText();
                        }
                        else if (!FileDownloaded.Init.GetDownState())
                        {
                            IsMessage = true;
                            ShowUpdateText();
                        }
                    }

                    if (!IsMessage)
                    {
                        StartCoroutine(IWaitingMessage());
                    }

                }


            }
            catch
            {

            }


        }

        IsStart = true;
    }

    IEnumerator IWaitingMessage()
    {
        bool Message = false;
        yield return new WaitForSeconds(2);

        while (!Message)
        {
            if (UguiWaitingBox.WaitingBox == null && !UguiMessageBox.IsShow)
            {

                if (FileDownloaded.Init == null)
                {
                    Message = true;
                    ShowUpdateText();
                }
                else if (!FileDownloaded.Init.GetDownState())
                {
                    Message = true;
                    ShowUpdateText();
                }
            }

            Debug.Log("WaitingMessage");
            yield return new WaitForSeconds(2);
        }
    }

    void ShowUpdateText()
    {
        if (Mandatory)
        {
            UguiMessageBox.Show("提示", "检测到可用的版本更新，请更新\n<color=red>最新版本：" + serverVersion + "\n" + updateText + "</color>", new string[] { "更新", "暂不更新" }, 
            UguiMessageButtonStyle.Ok, new UguiMessageBox.MessageBoxButtonEventArgs(delegate (UguiMessageButton Ubtn) {
                if (Ubtn == UguiMessageButton.Ok)
                {
                    InstallationApp.Show(Url, serverVersion);
                }
            }));
        }
        else
        {
            UguiMessageBox.Show("提示", "检测到可用的版本更新，请更新\n<color=red>最新版本：" + serverVersion + "\n" + updateText + "</color>", new string[] { "更新", "暂不更新" }, UguiMessageButtonStyle.OkAndCanel,
            new UguiMessageBox.MessageBoxButtonEventArgs(delegate (UguiMessageButton Ubtn) {
                if (Ubtn == UguiMessageButton.Ok)
                {
                    InstallationApp.Show(Url, serverVersion);
                }
            }));
        }
    }

    string GetAppPlatform()
    {
#if UNITY_ANDROID && !UNITY_EDITOR
        return "android";
#elif UNITY_IOS && !UNITY_EDITOR
     return "ios";
#else
        return "android";
#endif
    }

    bool NeedUpdate(string ServerVersion)
    {
        string[] serverParts = ServerVersion.Split('.');
        string[] localParts = GlobalClass.AppVersion.Split('.');

        int i = 0;

        for (; i < localParts.Length; i++)
        {
            if (i > serverParts.Length - 1)
            {
                return false;
            }

            if (int.Parse(localParts[i]) < int.Parse(serverParts[i]))
            {
                return true;

            }
            else if (int.Parse(localParts[i]) > int.Parse(serverParts[i]))
            {
                return false;
            }
        }

        if (i < serverParts.Length && !string.IsNullOrEmpty(serverParts[serverParts.Length - 1]))
        {
            return true;
        }


        return false;
    }

    void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("OnapplicationPause:" + pauseStatus + ":" + IsStart);
        if (IsStart)
        {
            Debug.Log("OnapplicationPause:" + pauseStatus);
            if (!pauseStatus)
            {
                if (DateTime.Now.AddHours(-1) > PauseTime)
                {
                    StartCoroutine(IGetServerVersion());
                }
            }
            else
            {
                PauseTime = DateTime.Now;
            }
        }
    }
}
