/*
 * Decides at startup whether local resources must be fetched, then runs the fetch. TestingFiles
 * sets the paths and starts ITestingFiles, which compares the stored zips.xml manifest version
 * with the server's and checks that every listed file and scene exists, arriving at one of four
 * states. A prompt chosen by that state and by network reachability then either calls DownZipFile
 * to post for a fresh manifest or calls DownFile to go straight to downloading. DownFileThread
 * runs on a worker thread and shares DownProgress, DownMaxProgress, Message, netSpeedState and
 * SecondDownLoadLength with Update and NetSpeed on the main thread. When progress reaches its
 * maximum, Update opens the Main scene.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using UnityEngine;
using System.Threading;
using System.Collections;
using System.Net.Security;
using UnityEngine.SceneManagement;
using ZXing.Common;
using MyMessagerBox;
using MyMessagerBox.UI;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
/// <summary>
/// 检测文件是否存在， 如果文件不存在或者需要更新就开启下载进程
/// </summary>
public class FileDownloaded : MonoBehaviour
{
    /// <summary>
    /// 选择平台
    /// </summary>
    public AppPlatform Platform = AppPlatform.Windows;
    /// <summary>
    /// Handshake for the speed readout: DownFileThread sets Start and Stop from the worker thread,
    /// and Update on the main thread answers Start by scheduling NetSpeed and moving to Playing,
    /// and answers Stop by cancelling it and moving to Default.
    /// </summary>
    public enum NetSpeedState
    {
        Start,
        Stop,
        Playing,
        Default
    }

    /// <summary>
    /// Platform is forced to Android here whatever the inspector holds, and it is published to
    /// GlobalClass.App_Type, so GetPlatform always reports "androidphone".
    /// </summary>
    void Awake()
    {
        // Only the first instance becomes Init; a later instance still runs but is not reachable
        // through Init.
        if (Init == null)
        {
            Init = this;
        }
        Platform = AppPlatform.Android;
        GlobalClass.App_Type = Platform;
        // CleanCache runs on every start, before any check or download.
        CleanCache();
    }

    /// <summary>
    /// 下载文件状态
    /// </summary>
    [Tooltip("表示本地文件的状态，通过状态判断是否需要下载")]
    [Header("文件检测状态")]
    public State DownloadedState;

    /// <summary>
    /// 登录窗体
    /// </summary>
    [Header("登录窗体")]
    public GameObject LoginWindow;

    /// <summary>
    /// 下载窗体
    /// </summary>
    [Header("下载窗体")]
    public GameObject DownLoadWindow;

    /// <summary>
    /// 标示是否开始下载
    /// </summary>
    bool IsDownStart = false;

    /// <summary>
    /// 下载进度最大值
    /// </summary>
    int DownMaxProgress;

    /// <summary>
    /// 下载进度值
    /// 
    /// </summary>
    int DownProgress;

    /// <summary>
    /// 下载进度滚动条
    /// </summary>
    public ImageSlider DownLoadProgress;

    /// <summary>
    /// 显示的信息
    /// </summary>
    [NonSerialized]
    public string Message;

    /// <summary>
    /// 下载线程
    /// </summary>
    Thread DownThread;

    /// <summary>
    /// 本地文件存储路径
    /// </summary>
    string FilePath;
    /// <summary>
    /// 下载文件的大小
    /// </summary>
    public static string DownLoadSize;
    /// <summary>
    /// Starts at Default, so Update schedules nothing until the worker thread sets Start.
    /// </summary>
    NetSpeedState netSpeedState = NetSpeedState.Default;

    /// <summary>
    /// 记录每秒下载的数据量
    /// </summary>
    int SecondDownLoadLength;

    /// <summary>
    /// 临时的zip包
    /// </summary>
    string TempZipsPath;
    /// <summary>
    /// 要用的zip包
    /// </summary>
    string ZipsPath;
    /// <summary>
    /// Server version passed in through TestingFiles and compared as one whole string with the
    /// concatenated local brand and user versions.
    /// </summary>
    [NonSerialized]
    public string NewVersion = string.Empty;
    public static FileDownloaded Init;

    /// <summary>
    /// 是否正在下载
    /// </summary>
    /// <returns></returns>
    public bool GetDownState()
    {
        // Only DownFileThread ever sets this, and it sets it to true; nothing in this class resets
        // it, and Update begins polling progress once it is set.
        return IsDownStart;
    }

    /// <summary>
    /// 检测是否需要下载文件
    /// </summary>
    public void TestingFiles(string newVersion)
    {
        // These paths must be set before ITestingFiles runs, because GetLocalVersion,
        // GetLoaclFiles and GetLocalFilesVersion read ZipsPath and FilePath. The server manifest
        // lands in TempZipsPath first and replaces ZipsPath only when downloading begins.
        TempZipsPath = GlobalClass.GetBrand_TempPath() + "/zips.xml";
        ZipsPath = GlobalClass.GetBrand_FilePath() + "/zips.xml";
        FilePath = GlobalClass.GetApp_FilePath();
        NewVersion = newVersion;
        StartCoroutine(ITestingFiles());
    }
    /// <summary>
    /// 获取平台
    /// </summary>
    /// <returns></returns>
    public string GetPlatform()
    {
        string _platform = string.Empty;
        // Maps Platform to the value that DownZipFile posts as "type"; a value outside these cases
        // yields an empty string.
        switch (Platform)
        {
            case AppPlatform.Ios:
                _platform = "iphone";
                break;
            case AppPlatform.Android:
                _platform = "androidphone";
                break;
            case AppPlatform.Windows:
                _platform = "pc";
                break;
        }
        return _platform;
    }

    IEnumerator ITestingFiles()
    {
        /***
         * 检测文件，如果文件不完整，则通过服务器检测
          ***/
        string LocalVersion;
        // GetLocalVersion returns false when zips.xml is missing. For roles other than "5" it also
        // returns false when the user's products_content.xml is missing. Either case leads to a
        // first-time download.
        if (GetLocalVersion(out LocalVersion))
        {
            // Whole-string comparison: a brand version "12" and a user version "3" give "123",
            // which must equal NewVersion exactly, or the state becomes Update.
            if (LocalVersion == NewVersion)
            {
                // The completeness check reads the disk and the database, so it runs on a worker
                // thread while the coroutine waits for it.
                yield return new WaitForThreadedTask(() =>
                {
                    // 读取XML配置文件，并与本地现存文件及数据库中的场景对比
                    DataHelper DBHelper = new DataHelper();
                    var localFilesPath = GetLoaclFiles();
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(ZipsPath);
                    XmlNodeList nodelist = xmlDocument.SelectSingleNode("note").ChildNodes;
                    // Stops at the first manifest xml title missing from disk, or the first scene
                    // id missing from the database, and marks Defect. If nothing is missing,
                    // DownloadedState keeps its prior value, which is State.OK when the field
                    // starts at its default of 0.
                    foreach (XmlNode item in nodelist)
                    {
                        if (item.Name == "xml" && !localFilesPath.ContainsKey(item.Attributes["title"].Value))
                        {
                            DownloadedState = State.Defect;
                            Debug.Log(item.Attributes["title"].Value);
                            break;
                        }
                        else if (item.Name == "scene" && !DBHelper.ExistsScene(item.Attributes["id"].Value))
                        {
                            DownloadedState = State.Defect;
                            break;
                        }
                    }
                    DBHelper.Close();
                }, System.Threading.ThreadPriority.Normal);
            }
            else
            {
                DownloadedState = State.Update;
            }
        }
        else
        {
            DownloadedState = State.First;
        }
        // The login window is hidden before any prompt appears; the prompt buttons that mean "go
        // back" turn it on again.
        LoginWindow.SetActive(false);
        // Update and First fetch a new manifest through DownZipFile, while Defect calls DownFile
        // directly and reuses the stored zips.xml. Skipping an update or a defect opens Main, but
        // declining on First returns to the login window instead.
        switch (DownloadedState)
        {
            case State.Update:
                switch (Application.internetReachability)
                {
                    case NetworkReachability.ReachableViaLocalAreaNetwork://在Wifi下
                        UguiMessageBox.Show("提示", "检测到有可用的更新文件，是否需要更新？", new string[] { "更新", "跳过" }, UguiMessageButtonStyle.OkAndCanel,
                        (UguiMessageButton Ubtn) =>
                        {
                            switch (Ubtn)
                            {
                                case UguiMessageButton.Ok:
                                    DownZipFile();
                                    break;
                                case UguiMessageButton.Canel:
                                    SceneManager.LoadScene("Main");
                                    break;
                            }
                        });
                        break;
                    case NetworkReachability.ReachableViaCarrierDataNetwork://非Wifi下
                        UguiMessageBox.Show("提示", "检测到有可用的更新文件,是否需要更新？\n(您当前使用的是移动网络，可能会消耗您的流量)", new string[] { "更新", "跳过" }, UguiMessageButtonStyle.OkAndCanel,
                        (UguiMessageButton Ubtn) =>
                        {
                            switch (Ubtn)
                            {
                                case UguiMessageButton.Ok:
                                    DownZipFile();
                                    break;
                                case UguiMessageButton.Canel:
                                    SceneManager.LoadScene("Main");
                                    break;
                            }
                        });
                        break;
                    // Without a network, the first button only returns to the login window;
                    // nothing retries on its own.
                    case NetworkReachability.NotReachable:
                        UguiMessageBox.Show("提示", "检测到有可用的更新文件,但当前网络不可用，如果需要更新，请打开网络", new string[] { "返回", "跳过" }, UguiMessageButtonStyle.OkAndCanel,
                         (UguiMessageButton Ubtn) =>
                         {
                             switch (Ubtn)
                             {
                                 case UguiMessageButton.Ok:
                                     LoginWindow.SetActive(true);
                                     break;
                                 case UguiMessageButton.Canel:
                                     SceneManager.LoadScene("Main");
                                     break;
                             }
                         });
                        break;
                }
                // 判断网络连接状态，如果可用，则下载配置文件，并且进入更新进程

                break;
            case State.OK:
                SceneManager.LoadScene("Main");
                break;

            case State.Defect:
                /***
                    * 如果网络可用，则提示，下载文件
                    ***/
                switch (Application.internetReachability)
                {
                    case NetworkReachability.ReachableViaLocalAreaNetwork://在Wifi下
                        UguiMessageBox.Show("提示", "检测到本地文件不全，是否需要继续下载？", new string[] { "下载", "跳过" }, UguiMessageButtonStyle.OkAndCanel,
                          (UguiMessageButton Ubtn) =>
                          {
                              switch (Ubtn)
                              {
                                  case UguiMessageButton.Ok:
                                      DownFile();
                                      break;
                                  case UguiMessageButton.Canel:
                                      SceneManager.LoadScene("Main");
                                      break;
                              }
                          });
                        break;
                    case NetworkReachability.ReachableViaCarrierDataNetwork://非Wifi下
                        UguiMessageBox.Show("提示", "检测到本地文件不全,是否需要继续下载？\n(您当前使用的是移动网络，可能会消耗您的流量)", new string[] { "下载", "跳过" }, UguiMessageButtonStyle.OkAndCanel,
                           (UguiMessageButton Ubtn) =>
                           {
                               switch (Ubtn)
                               {
                                   case UguiMessageButton.Ok:
                                       DownFile();
                                       break;
                                   case UguiMessageButton.Canel:
                                       SceneManager.LoadScene("Main");
                                       break;
                               }
                           });
                        break;
                    case NetworkReachability.NotReachable:
                        UguiMessageBox.Show("提示", "检测到本地文件不全,但当前网络不可用，如果需要继续下载，请打开网络", new string[] { "返回", "跳过" }, UguiMessageButtonStyle.OkAndCanel,
                            (UguiMessageButton Ubtn) =>
                            {
                                switch (Ubtn)
                                {
                                    case UguiMessageButton.Ok:
                                        LoginWindow.SetActive(true);
                                        break;
                                    case UguiMessageButton.Canel:
                                        SceneManager.LoadScene("Main");
                                        break;
                                }
                            });
                        break;
                }
                break;

            case State.First:
                switch (Application.internetReachability)
                {
                    case NetworkReachability.ReachableViaCarrierDataNetwork://如果在移动网络下
                        // The approximate size is appended only when DownLoadSize holds a
                        // non-empty string.
                        UguiMessageBox.Show("提示", "需要下载资源文件，确认下载吗\n(您当前使用的是移动网络，可能会消耗您的流量)" + (string.IsNullOrEmpty(DownLoadSize) ? string.Empty : "(\n约" + DownLoadSize + ")"), new string[] { "下载", "返回" }, UguiMessageButtonStyle.OkAndCanel,
                            (UguiMessageButton Ubtn) =>
                            {
                                switch (Ubtn)
                                {
                                    case UguiMessageButton.Ok:
                                        DownZipFile();
                                        break;
                                    case UguiMessageButton.Canel:
                                        LoginWindow.SetActive(true);
                                        break;
                                }
                            }
                            );
                        break;
                    case NetworkReachability.ReachableViaLocalAreaNetwork:
                        UguiMessageBox.Show("提示", "需要下载资源文件，确认下载吗" + (string.IsNullOrEmpty(DownLoadSize) ? string.Empty : "(\n约" + DownLoadSize + ")"), new string[] { "下载", "返回" }, UguiMessageButtonStyle.OkAndCanel,
                          (UguiMessageButton Ubtn) =>
                          {
                              switch (Ubtn)
                              {
                                  case UguiMessageButton.Ok:
                                      DownZipFile();
                                      break;
                                  case UguiMessageButton.Canel:
                                      LoginWindow.SetActive(true);
                                      break;
                              }
                          }
                          );
                        break;
                    case NetworkReachability.NotReachable:
                        // With no network on a first run there is no skip option, and the single
                        // button returns to the login window.
                        UguiMessageBox.Show("提示", "需要同步服务器数据，当前网络不可用，请开启网络（建议在Wifi环境下同步）", UguiMessageButtonStyle.Ok,
                            (UguiMessageButton Ubtn) =>
                            {
                                LoginWindow.SetActive(true);
                            }
                            );
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Posts the request fields to GlobalClass.NetworkApi behind a waiting box; on success the
    /// response text is the new manifest.
    /// </summary>
    void DownZipFile()
    {
        WWWForm PostData = new WWWForm();
        PostData.AddField("a", "rlistxml2");
        PostData.AddField("brandid", UserDataHelper.Brand);
        PostData.AddField("username", UserDataHelper.User_Name);
        PostData.AddField("type", GetPlatform());
        PostData.AddField("panoramic", "true");

        PostData.AddField("layout", "1");
        PostData.AddField("appversion", GlobalClass.AppVersion);//version

        WWW FileWWW = new WWW(GlobalClass.NetworkApi, PostData);
        UguiWaitingBox.Show("获取配置文件...", FileWWW,
            (WWW WWWResult) =>
            {
                UguiWaitingBox.Close();
                /***
                            * 判断下载是否成功
                            ***/
                if (string.IsNullOrEmpty(WWWResult.error))
                {
                    // On success the manifest is written, after ReplaceURL, to the temporary path
                    // rather than to ZipsPath. This lets DownFileThread still read the old
                    // versions from ZipsPath before the swap. All scene records are deleted here
                    // and rebuilt later from the manifest.
                    if (File.Exists(TempZipsPath))
                    {
                        File.Delete(TempZipsPath);
                    }
                    string result = ReplaceURL(WWWResult.text);
                    File.WriteAllText(TempZipsPath, result);
                    DataHelper.DeleteAllScene();
                    DownFile();
                }
                else
                {
                    // Choosing retry calls DownZipFile again, so the request repeats as many times
                    // as the user keeps choosing it.
                    UguiMessageBox.Show("提示", "获取配置文件失败，是否需要重试", UguiMessageButtonStyle.OkAndCanel,
                          (UguiMessageButton Ubtn) =>
                          {
                              switch (Ubtn)
                              {
                                  case UguiMessageButton.Ok:
                                      DownZipFile();
                                      break;
                                  case UguiMessageButton.Canel:
                                      SceneManager.LoadScene("Main");
                                      break;
                              }
                          }
                          );
                }
            },
             () =>
             {
                 LoginWindow.SetActive(true);
             }
            );
    }


    /// <summary>
    /// 下载文件
    /// </summary>
    void DownFile()
    {
        // Keeps the screen awake and lets the app keep running while unfocused for as long as the
        // download lasts; Update restores both once progress completes. The work itself runs on
        // DownThread, which OnDestroy aborts.
        Message = "软件初始化";
        Screen.sleepTimeout = SleepTimeout.NeverSleep;//屏幕永不休眠
        SetNoBackupFlag(Application.persistentDataPath);
        Application.runInBackground = true;
        DownLoadWindow.SetActive(true);
        DownThread = new Thread(new ThreadStart(DownFileThread));
        DownThread.Start();
    }

    /// <summary>
    /// 在线程中下载文件
    /// </summary>
    void DownFileThread()
    {
        // The callback is set on ServicePointManager, so it governs every HttpWebRequest in the
        // process; a certificate is accepted only when there are no SSL policy errors.
        ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
        // Setting this flag makes Update start mirroring DownProgress into the slider.
        IsDownStart = true;

        // Snapshot of local files taken before any download. Entries that are kept or replaced are
        // removed from it later, and whatever remains is deleted from disk.
        var localFilesPath = GetLoaclFiles();
        Dictionary<string, string> localVersion = null;
        // Scene records are cleared again here because the Defect path reaches this thread without
        // passing through DownZipFile.
        DataHelper.DeleteAllScene();
        DataHelper DBHelper = new DataHelper();

        Dictionary<string, string> HadDownload = new Dictionary<string, string>();
        // The old versions must be read before the temporary manifest is moved over ZipsPath,
        // because GetLocalFilesVersion reads ZipsPath. In the Defect state localVersion stays null
        // and is never read, since the version comparison below tests for State.Update first.
        if (DownloadedState == State.Update || DownloadedState == State.First)
        {
            localVersion = GetLocalFilesVersion();
            if (File.Exists(ZipsPath))
            {
                File.Delete(ZipsPath);
            }
            File.Move(TempZipsPath, ZipsPath);
        }
        /***
         * 开始下载文件
         * ***/
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.Load(ZipsPath);
        XmlNodeList fileNodes = xmlDocument.SelectNodes("note/xml");
        XmlNodeList sceneNodes = xmlDocument.SelectNodes("note/scene");
        // One step per file entry, one per scene, and one for the final cleanup; for example, 10
        // files and 4 scenes give 15. Update opens Main only when DownProgress reaches this value,
        // so the trailing increment must stay last.
        DownMaxProgress = fileNodes.Count + sceneNodes.Count + 1;
        // 遍历节点
        Message = "配灯宝正在努力下载中";
        netSpeedState = NetSpeedState.Start;
        for (int i = 0; i < fileNodes.Count; i++)
        {
            var node = fileNodes[i];
            string _fileName = node.Attributes["title"].Value;
            // Titles whose full path resolves outside FilePath, such as ones that climb out with
            // "..", are skipped but still counted toward progress.
            if (!IsInFilePath(FilePath + "/" + _fileName))
            {
                DownProgress++;
                continue;
            }
            // Files downloaded because they were missing are not added to HadDownload; they were
            // never in localFilesPath, so the cleanup is unaffected.
            if (!localFilesPath.ContainsKey(_fileName))// 如果文件不存在，不管是否需要下载，都下载
            {
                string path = FilePath + "/" + _fileName;
                DownBigFile(node.Attributes["url"].Value, path);
            }
            else
            {
                // HadDownload makes a repeated title act only once and marks the files that must
                // survive the cleanup. The current user's products_content.xml is always fetched
                // again. Any other file is fetched again only during an update whose old manifest
                // listed a different version, and unchanged files are simply kept.
                if (!HadDownload.ContainsKey(_fileName))
                {
                    if (_fileName == "user/" + UserDataHelper.User_Name + "/products_content.xml")
                    {
                        string path = FilePath + "/" + _fileName;
                        DownBigFile(node.Attributes["url"].Value, path);
                    }
                    else if ((DownloadedState == State.Update && localVersion.ContainsKey(_fileName) && localVersion[_fileName] != node.Attributes["version"].Value))
                    {
                        string path = FilePath + "/" + _fileName;
                        try
                        {
                            // A failed delete is ignored; DownBigFile deletes the target again
                            // itself before moving the new copy in.
                            File.Delete(path);
                        }
                        catch
                        {
                        }
                        DownBigFile(node.Attributes["url"].Value, path);
                    }
                    HadDownload.Add(_fileName, string.Empty);
                }
            }
            DownProgress++;
        }
        // Stopping here cancels the speed readout before the database phase, which transfers
        // nothing over the network.
        netSpeedState = NetSpeedState.Stop;
        Message = "正在更新数据库";
        for (int i = 0; i < sceneNodes.Count; i++)
        {
            // Every scene advances progress, even when InsertScene fails and only logs the error.
            InsertScene(DBHelper, sceneNodes[i]);
            DownProgress++;
        }
        DBHelper.Close();
        // Example: locally there are a/1.xml and a/2.xml, and the manifest lists only a/1.xml.
        // a/1.xml is in HadDownload and is removed from the snapshot, so only a/2.xml is deleted
        // from disk.
        foreach (var item in HadDownload.Keys)
        {
            if (localFilesPath.ContainsKey(item))
            {
                localFilesPath.Remove(item);
            }
        }

        if (localFilesPath.Count > 0)
        {
            foreach (var item in localFilesPath.Keys)
            {
                var _file = localFilesPath[item];
                if (File.Exists(_file))//如果本地存在文件，但是配置文件不存在手动删除
                {
                    File.Delete(_file);
                }
            }
            localFilesPath.Clear();
        }

        // This final step brings DownProgress up to DownMaxProgress, which lets Update move on to
        // Main.
        DownProgress++;
    }



    /// <summary>
    /// GetFullPath resolves ".." segments before the prefix test. The trailing separator stops a
    /// sibling folder, such as FilePath followed by "2", from matching FilePath. The comparison is
    /// ordinal, so a difference in letter case does not match, and any path error counts as
    /// outside.
    /// </summary>
    bool IsInFilePath(string path)
    {
        try
        {
            string basePath = Path.GetFullPath(FilePath + "/");
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.Ordinal);
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
            return false;
        }
    }

    /// <summary>
    /// The id, title, src, text, type, style, url and layout attributes are required; if one is
    /// missing the code throws, the error is logged, and the scene is not inserted. house and
    /// filepath default to an empty string, and usenum defaults to "0" when it is absent or empty.
    /// </summary>
    void InsertScene(DataHelper DBHelper, XmlNode node)
    {
        try
        {
            string sceneid = node.Attributes["id"].Value;
            string sceneTitle = node.Attributes["title"].Value;
            string scenesrc = node.Attributes["src"].Value;
            string scenetext = node.Attributes["text"].Value;
            string scenatype = node.Attributes["type"].Value;
            string scenestyle = node.Attributes["style"].Value;
            string scenehouse = node.Attributes["house"] == null ? string.Empty : node.Attributes["house"].Value;
            string sceneurl = node.Attributes["url"].Value;
            string scenefilepath = node.Attributes["filepath"] == null ? string.Empty : node.Attributes["filepath"].Value;
            string sceneusenum = node.Attributes["usenum"] == null || node.Attributes["usenum"].Value == string.Empty ? "0" : node.Attributes["usenum"].Value;
            string scenelayout = node.Attributes["layout"].Value;//布局显示方式 0为PC 1为手持机
            DBHelper.InsertScene(sceneid, sceneTitle, scenesrc, scenetext, scenatype, scenestyle, scenehouse, sceneurl, scenefilepath, sceneusenum, scenelayout);
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);
        }
    }
    /// <summary>
    /// 是否需要强行下载文件
    /// </summary>
    /// <returns></returns>
    bool NeedDownFile(string FileName)
    {
        // Returns true for every file except the brand's products_menu.xml and
        // products_content.xml and files under the current user's folder. Those files count as
        // needed only on a first run when they are absent from disk.
        string ProductMenuPath = UserDataHelper.Brand + "/xml/products_menu.xml";
        string ProductContentPath = UserDataHelper.Brand + "/xml/products_content.xml";

        if (FileName == ProductMenuPath || FileName == ProductContentPath || FileName.Contains("user/" + UserDataHelper.User_Name))//如果下载的文件为这两个，或者是底库用户所有的文件 否则不强行下载文件
        {
            if (DownloadedState == State.First && !File.Exists(FilePath + "/" + FileName))
            {
                return true;
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// InvokeRepeating calls this once a second. SecondDownLoadLength holds the bytes counted by
    /// DownBigFile since the last call and is reset at the end, so each reading covers one
    /// interval. Example: 2,621,440 bytes give 2560 KB, which is above 1024, so the text shows 2.5
    /// MB/s.
    /// </summary>
    void NetSpeed()
    {
        float Speed = SecondDownLoadLength / 1024f;
        if (Speed > 1024f)
        {
            Speed = Speed / 1024f;
            Message = "配灯宝正在努力下载中，当前网速【<color='#13FF00FF'>" + Speed.ToString("0.0") + "MB/s</color>】";
        }
        else
        {
            // Below 1024 KB/s the colour depends on the band: up to 100 KB/s, over 100 and under
            // 500, and 500 or more each use a different colour. A speed of exactly 100 falls only
            // in the first band.
            if (Speed <= 100f)
                Message = "配灯宝正在努力下载中，当前网速【<color='red'>" + Speed.ToString("0.0") + "KB/s</color>】";
            if (Speed > 100f && Speed < 500f)
                Message = "配灯宝正在努力下载中，当前网速【<color='#FF8300FF'>" + Speed.ToString("0.0") + "KB/s</color>】";
            else if (Speed >= 500f)
                Message = "配灯宝正在努力下载中，当前网速【<color='#13FF00FF'>" + Speed.ToString("0.0") + "KB/s</color>】";
        }
        SecondDownLoadLength = 0;
    }
    /// <summary>
    /// 显示下载进度
    /// </summary>
    void Update()
    {
        // Runs every frame and reads the state that the worker thread writes.
        if (IsDownStart)
        {
            switch (netSpeedState)
            {
                case NetSpeedState.Start:
                    netSpeedState = NetSpeedState.Playing;
                    InvokeRepeating("NetSpeed", 1, 1);
                    break;
                case NetSpeedState.Stop:
                    CancelInvoke("NetSpeed");
                    netSpeedState = NetSpeedState.Default;
                    break;
            }
            // The slider maximum is copied over once DownFileThread has counted the manifest
            // nodes.
            if (DownLoadProgress.MaxValue != DownMaxProgress)
            {
                DownLoadProgress.MaxValue = DownMaxProgress;
            }
            DownLoadProgress.SliderValue = DownProgress;
            // Requiring a non-zero maximum stops the scene change from firing while both values
            // are still 0, before the manifest has been counted.
            if (DownLoadProgress.MaxValue == DownLoadProgress.SliderValue && DownLoadProgress.MaxValue != 0)
            {
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
                Application.runInBackground = false;
                SceneManager.LoadScene("Main");
            }
        }
    }

    /// <summary>
    /// 下载验证
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="certificate"></param>
    /// <param name="chain"></param>
    /// <param name="errors"></param>
    /// <returns></returns>
    public bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
    {
        return errors == SslPolicyErrors.None;
    }
    /// <summary>
    /// 下载文件
    /// </summary>
    /// <param name="uri"></param>
    /// <param name="saveFile"></param>
    void DownBigFile(string uri, string saveFile)
    {
        // Writes to a .tmp sibling and moves it over the target only after the stream ends, so an
        // interrupted transfer never replaces an existing file. Each read uses a 512 KB buffer,
        // and every failure is logged and swallowed, so the caller moves on to the next file.
        try
        {
            Debug.Log(uri + "\n" + saveFile);
            var tempSaveFile = saveFile + ".tmp";// 预防有其他原因无法下载完整文件，避免再次开启已下载的文件
            int bufferSize = 1024 * 512;
            var buffer = new byte[bufferSize];
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(uri);
            request.Method = "GET";
            WebResponse _WebResponse = request.GetResponse();
            // A positive ContentLength means there is a body to stream; a length of zero or an
            // unknown length of -1 creates an empty file at the target instead.
            if (_WebResponse.ContentLength > 0)
            {
                request.AddRange(0);
                // Parent folders are created here because manifest titles include subfolders.
                var dirPath = GetDirectoryPath(saveFile);
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
                Stream stream = request.GetResponse().GetResponseStream();
                int size = stream.Read(buffer, 0, bufferSize);
                FileStream fs = new FileStream(tempSaveFile, FileMode.Create);
                while (size > 0)
                {
                    fs.Write(buffer, 0, size);
                    size = stream.Read(buffer, 0, bufferSize);
                    // Adds to the per-second counter that NetSpeed reads and resets.
                    SecondDownLoadLength += size;
                }
                stream.Close();
                fs.Close();
                if (File.Exists(tempSaveFile))
                {
                    if (File.Exists(saveFile))
                    {
                        File.Delete(saveFile);
                    }
                    File.Move(tempSaveFile, saveFile);
                    var _file = new FileInfo(saveFile);
                    // Downloaded xml files get the same ReplaceURL rewrite as the manifest.
                    if (_file.Extension == ".xml")// 如果是xml，URL重定位
                    {
                        var result = ReplaceURL(File.ReadAllText(saveFile));
                        File.WriteAllText(saveFile, result);
                    }
                }
            }
            else
            {
                _WebResponse.Close();
                var dirPath = GetDirectoryPath(saveFile);
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
                File.Create(saveFile).Close();
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
        }
    }

    /// <summary>
    /// GlobalClass.DownURLReplace holds pairs separated by '|', each written as old;new. The pairs
    /// apply in order, each to the output of the one before, so "aa;bb|cc;dd" turns "aacc" into
    /// "bbdd". An unset or empty setting returns the text unchanged.
    /// </summary>
    string ReplaceURL(string XMLString)
    {
        if (string.IsNullOrEmpty(GlobalClass.DownURLReplace))
        {
            return XMLString;
        }
        var replacePairs = GlobalClass.DownURLReplace.Split(new char[] { '|' });
        for (int i = 0; i < replacePairs.Length; i++)
        {
            var _item = replacePairs[i].Split(new char[] { ';' });
            XMLString = XMLString.Replace(_item[0], _item[1]);
        }
        return XMLString;
    }

    /// <summary>
    /// Aborts the download thread while it still runs.
    /// </summary>
    void OnDestroy()
    {
        if (DownThread != null && DownThread.IsAlive)
        {
            DownThread.Abort();
        }
    }
    /// <summary>
    /// 当ios屏蔽icloud备份
    /// </summary>
    /// <param name="filePath"></param>
    void SetNoBackupFlag(string filePath)
    {
    }

    /// <summary>
    /// 获取文件路径中的文件夹名字
    /// </summary>
    /// <param name="filepath"></param>
    /// <returns></returns>
    string GetDirectoryPath(string filepath)
    {
        // Drops "/" and the last segment, so "root/a/b.xml" becomes "root/a"; only '/' counts as a
        // separator.
        var sfiles = filepath.Split(new char[] { '/' });
        var filename = sfiles[sfiles.Length - 1];
        return filepath.Replace("/" + filename, string.Empty);
    }
    /// <summary>
    /// 获取本地文件及其版本号
    /// </summary>
    /// <returns></returns>
    Dictionary<string, string> GetLocalFilesVersion()
    {
        // Maps each title to its version from the current zips.xml. An entry missing either
        // attribute, or repeating a title, is logged and skipped, so the first occurrence wins.
        // Without the file the result is empty.
        Dictionary<string, string> PathVersion = new Dictionary<string, string>();

        if (File.Exists(ZipsPath))
        {
            XmlDocument manifestXml = new XmlDocument();
            manifestXml.Load(ZipsPath);
            XmlNodeList nodes = manifestXml.SelectNodes("note/xml");
            foreach (XmlNode item in nodes)
            {
                try
                {
                    PathVersion.Add(item.Attributes["title"].Value, item.Attributes["version"].Value);
                }
                catch (Exception ex)
                {
                    Debug.Log("GetLocalFilesVersion:" + ex.Message);
                }
            }
            return PathVersion;
        }
        return new Dictionary<string, string>();
    }
    /// <summary>
    /// 获取本地XML文件的版本号
    /// </summary>
    /// <param name="version"></param>
    /// <returns></returns>
    bool GetLocalVersion(out string version)
    {
        // Concatenates the brand version from zips.xml with, for roles other than "5", the version
        // from the user's products_content.xml; a missing version attribute adds an empty string.
        // The result is true only when every file that the role's check reads exists.
        bool allFilesFound = false;
        string XMLBrandVersion = string.Empty;
        string XMLUserVersion = string.Empty;
        if (File.Exists(ZipsPath))
        {
            XmlDocument manifestXml = new XmlDocument();
            manifestXml.Load(ZipsPath);
            XmlNode node = manifestXml.SelectSingleNode("note");
            XMLBrandVersion = node.Attributes["version"] != null ? node.Attributes["version"].Value : string.Empty;
            allFilesFound = true;
        }
        else
        {
            XMLBrandVersion = string.Empty;
            allFilesFound = false;
        }
        if (UserDataHelper.Role != "5")
        {
            var _path = GlobalClass.GetUserProduct_Path() + "/products_content.xml";
            if (File.Exists(_path))
            {
                XmlDocument userContentXml = new XmlDocument();
                userContentXml.Load(_path);
                XmlNode userNote = userContentXml.SelectSingleNode("note");
                XMLUserVersion = userNote.Attributes["version"] != null ? userNote.Attributes["version"].Value : string.Empty;
            }
            else
            {
                XMLUserVersion = string.Empty;
                allFilesFound = false;
            }
        }

        version = XMLBrandVersion + XMLUserVersion;
        Debug.Log(version);
        return allFilesFound;
    }


    /// <summary>
    /// 获取本地存储的文件
    /// </summary>
    /// <returns></returns>
    Dictionary<string, string> GetLoaclFiles()
    {
        // Keys are paths relative to FilePath with forward slashes, and values are full paths. A
        // key is made by turning backslashes into slashes and then stripping FilePath plus "/", so
        // FilePath "/data/app" and the file "/data/app/scene/s1.jpg" give "scene/s1.jpg".
        Dictionary<string, string> PathFiles = new Dictionary<string, string>();
        string LocaPath = FilePath + "/" + UserDataHelper.Brand;
        string ScenePath = FilePath + "/scene";
        string HelpPath = FilePath + "/help";
        string UserPath = FilePath + "/user/" + UserDataHelper.User_Name;
        // The brand folder is scanned recursively, skipping zips.xml and, for role "5", the
        // product menu and content files.
        if (Directory.Exists(LocaPath))
        {
            DirectoryInfo directory = new DirectoryInfo(LocaPath);
            FileInfo[] files = directory.GetFiles("*", SearchOption.AllDirectories);
            for (int i = 0; i < files.Length; i++)
            {
                if ((files[i].Name == "products_menu.xml" || files[i].Name == "products_content.xml") && UserDataHelper.Role == "5")
                {
                    continue;
                }
                if (files[i].Name != "zips.xml")
                {
                    string path = files[i].FullName.Replace("\\", "/").Replace(FilePath + "/", string.Empty);
                    PathFiles.Add(path, files[i].FullName);
                }
            }
        }
        // The scene, help and user folders are scanned one level deep only. Scene files whose
        // names contain "big" in any case, and .hx or .version files, are left out, so the cleanup
        // in DownFileThread never deletes them.
        if (Directory.Exists(ScenePath))
        {
            DirectoryInfo scenedirec = new DirectoryInfo(ScenePath);
            FileInfo[] sceneFiles = scenedirec.GetFiles();
            for (int i = 0; i < sceneFiles.Length; i++)
            {
                if (!sceneFiles[i].Name.ToLower().Contains("big") && sceneFiles[i].Extension != ".hx" && sceneFiles[i].Extension != ".version")
                {
                    string path = sceneFiles[i].FullName.Replace("\\", "/").Replace(FilePath + "/", string.Empty);
                    PathFiles.Add(path, sceneFiles[i].FullName);
                }
            }
        }
        if (Directory.Exists(HelpPath))
        {
            DirectoryInfo helpdirec = new DirectoryInfo(HelpPath);
            FileInfo[] helpFiles = helpdirec.GetFiles();
            for (int i = 0; i < helpFiles.Length; i++)
            {
                string path = helpFiles[i].FullName.Replace("\\", "/").Replace(FilePath + "/", string.Empty);
                PathFiles.Add(path, helpFiles[i].FullName);
            }
        }
        // The user folder is listed only for roles other than "5", matching the role test in
        // GetLocalVersion.
        if (UserDataHelper.Role != "5" && Directory.Exists(UserPath))
        {
            DirectoryInfo Userdirec = new DirectoryInfo(UserPath);
            FileInfo[] userFiles = Userdirec.GetFiles();
            for (int i = 0; i < userFiles.Length; i++)
            {
                string path = userFiles[i].FullName.Replace("\\", "/").Replace(FilePath + "/", string.Empty);
                PathFiles.Add(path, userFiles[i].FullName);
            }
        }
        return PathFiles;
    }
    /*清除缓存*/
    public void CleanCache()
    {
        // Deletes every file under the temporary cache folder, including files in subfolders.
        // Folders are left in place, and a file that cannot be deleted is skipped.
        DirectoryInfo directory = new DirectoryInfo(Application.temporaryCachePath);
        FileInfo[] files = directory.GetFiles("*", SearchOption.AllDirectories);
        for (int i = 0; i < files.Length; i++)
        {
            try
            {
                File.Delete(files[i].FullName);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Recurses into child folders first, so a folder emptied by removing its subfolders can then
    /// be removed. Directory.Delete without the recursive flag throws on a non-empty folder and
    /// that error is swallowed, so only empty folders are removed, the given one included.
    /// </summary>
    void DeleteEmptyDirectory(string path)
    {
        var dirs = Directory.GetDirectories(path);
        for (int i = 0; i < dirs.Length; i++)
        {
            DeleteEmptyDirectory(dirs[i]);
        }
        try
        {
            Directory.Delete(path);
        }
        catch
        {

        }
    }

    /// <summary>
    /// OK is 0, the default value of the DownloadedState field; DownFileThread reads the old
    /// versions and swaps the manifest only for Update and First.
    /// </summary>
    public enum State
    {
        OK = 0,
        Update = 1,
        Defect = 2,
        First = 3
    }

    public enum AppPlatform
    {
        Ios = 0,
        Android = 1,
        Windows = 2
    }
}
