/*
 * Downloads an update package from the given URL into a ".temp" file next to the target path,
 * showing progress on a slider and throughput once per second. On success it renames the file to
 * its final path, and on Android it hands the file to a native installer and quits. Show sets
 * DLUrl and Version before Start derives the path, starts NetSpeed repeating and launches
 * DownFileStart. MyDownloadHandler writes each chunk to disk and counts bytes twice: a running
 * total for progress and a per-second count that NetSpeed reads and resets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.IO;
using UnityEngine.Events;
public class InstallationApp : MonoBehaviour
{
    public Slider DLProgress;
    public Text MessageText;
    private string DLUrl;
    private string Version;
    private string UpdateFile;
    private MyDownloadHandler _downloadHandler;
    public static void Show(string url, string version)
    {
        GameObject canvas = (GameObject)GameObject.Instantiate(Resources.Load("AppUpdateCanvas"));
        canvas.GetComponent<InstallationApp>().DLUrl = url;
        canvas.GetComponent<InstallationApp>().Version = version;
    }

    public static string getUpdatFile(string version)
    {
        // Example: version "1.2" with product name P gives persistentDataPath + "/P1.2.apk".
        return GlobalClass.persistentDataPath + "/" + Application.productName + version + ".apk";
    }
    void Start()
    {
        UpdateFile = getUpdatFile(Version);
        Debug.Log(UpdateFile);
        InvokeRepeating("NetSpeed", 0, 1.0f);
        // StartCoroutine runs DownFileStart synchronously up to its first yield, so
        // _downloadHandler is assigned before NetSpeed first reads it.
        StartCoroutine(DownFileStart(DLUrl, UpdateFile, (v, m) =>
        {
            if (DLProgress != null)
            {
                DLProgress.maxValue = m;
                DLProgress.value = v;
            }

        }, 0));
    }

    void NetSpeed()
    {
        string message = string.Empty;
        // Bytes counted since the last one-second call, divided by 1024, give KB/s; for example
        // 614400 bytes shows 600.0 KB/s in green, and values above 1024 KB/s switch to MB/s.
        float speed = _downloadHandler.secondDownLoadLength / 1024.0f;
        if (speed > 1024)
        {
            speed /= 1024;
            MessageText.text = message + "当前网速【<color='#13FF00FF'>" + speed.ToString("0.0") + "MB/s</color>】";
        }
        else
        {
            // Up to 100 KB/s is red, between 100 and 500 is orange, and 500 or more is green.
            if (speed <= 100)
            {
                MessageText.text = message + "当前网速【<color='red'>" + speed.ToString("0.0") + "KB/s</color>】";
            }
            if (speed > 100 && speed < 500)
            {
                MessageText.text = message + "当前网速【<color='#FF8300FF'>" + speed.ToString("0.0") + "KB/s</color>】";
            }
            else if (speed >= 500)
            {
                MessageText.text = message + "当前网速【<color='#13FF00FF'>" + speed.ToString("0.0") + "KB/s</color>】";
            }
        }
        _downloadHandler.secondDownLoadLength = 0;
    }
    public int SecondDownLoadLength;

    /// <summary>
    /// The 512 KB buffer given to the base makes Unity deliver data to ReceiveData in chunks of at
    /// most that size; returning false from ReceiveData aborts the request.
    /// </summary>
    public class MyDownloadHandler : DownloadHandlerScript
    {
        public string TempFilePath;
        public int ContentLength;
        private int DownedLength;
        public int secondDownLoadLength;
        private UnityAction<int, int> _progress;
        private FileStream fs;
        private string FileName;

        public MyDownloadHandler(string FilePath, UnityAction<int, int> progress) : base(new byte[512 * 1024])
        {
            TempFilePath = FilePath;
            try
            {
                // OpenOrCreate keeps existing bytes but starts writing at position 0. If opening
                // fails the exception is swallowed and fs stays null, so ReceiveData rejects all
                // data.
                fs = new FileStream(FilePath, FileMode.OpenOrCreate);
                _progress = progress;
                string[] s = TempFilePath.Split('/');
                FileName = s[s.Length - 1].Replace(".temp", string.Empty);
            }
            catch (System.Exception e)
            {
            }
        }
        //重写ReceiveData方法接收数据  
        protected override bool ReceiveData(byte[] data, int dataLength)
        {
            if (data == null || data.Length < 1 || fs == null)
            {
                return false;
            }
            fs.Write(data, 0, dataLength);
            secondDownLoadLength += dataLength;
            DownedLength += dataLength;
            if (_progress != null)
            {
                // ContentLength stays 0 until ReceiveContentLength runs, so the slider's maxValue
                // can briefly be 0.
                _progress(DownedLength, ContentLength);
            }
            return true;
        }
        //重写完成方法  
        protected override void CompleteContent()
        {
            // Closing the stream here releases the temp file so DownFileStart can move it
            // afterwards.
            if (fs != null)
            {
                fs.Close();
                fs.Dispose();
            }
        }
        //重写接收长度方法  
        protected override void ReceiveContentLength(int contentLength)
        {
            ContentLength = contentLength;
        }
    }

    /// <summary>  
    /// 下载方法  
    /// </summary>  
    /// <param name="url">下载地址</param>  
    /// <param name="saveFile">保存位置</param>  
    /// <param name="progress">下载进度</param>  
    /// <returns>协程</returns>  
    public IEnumerator DownFileStart(string url, string saveFile, UnityAction<int, int> progress, int StartIndex = 0)
    {
        UnityWebRequest www = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET);
        www.disposeDownloadHandlerOnDispose = true;
        //设置请求头Range 设置起点  
        www.SetRequestHeader("Range", "bytes = " + StartIndex + "-");
        string TempFilePath = saveFile + ".temp";
        string CompleteFilePath = saveFile;
        string dirPath = GetDirectoryPath(saveFile);
        if (!Directory.Exists(dirPath))
        {
            Directory.CreateDirectory(dirPath);
        }
        _downloadHandler = new MyDownloadHandler(TempFilePath, progress);
        www.downloadHandler = _downloadHandler;
        yield return www.SendWebRequest();
        if (string.IsNullOrEmpty(www.error))
        {
            // NetSpeed is cancelled on both the success and the error branch once the request
            // ends.
            CancelInvoke("NetSpeed");
            long code = www.responseCode;
            // 206 is a partial-content reply to the Range request, while 200 carries the full
            // body; both are handled the same way.
            if (code == 200 || code == 206) //服务器可能会返回200   
            {
                if (File.Exists(TempFilePath))
                {
                    // File.Move throws if the destination exists, so any previous final file is
                    // removed first.
                    if (File.Exists(CompleteFilePath))
                    {
                        File.Delete(CompleteFilePath);
                    }
                    File.Move(TempFilePath, CompleteFilePath);
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        try
                        {
                            AndroidJavaClass jc = new AndroidJavaClass("com.ralbenix.installapp.ToolController");
                            jc.CallStatic("Install", CompleteFilePath);
                            Application.Quit();
                        }
                        catch
                        {
                            UguiMessageBox.Show("提示", "安装失败，是否转到手动下载安装模式", new string[] { "是", "否" }, UguiMessageButtonStyle.OkAndCanel, (ubtn) =>
                            {
                                if (ubtn == UguiMessageButton.Ok)
                                {
                                    Application.OpenURL(DLUrl);
                                    Application.Quit();
                                }
                            });
                        }
                    }
                }
            }
            else if (code == 416)  //文件已经下载完成  
            {
                if (File.Exists(TempFilePath))
                {
                    File.Delete(TempFilePath);
                }
                File.Create(saveFile);
                Application.Quit();
            }
        }
        else
        {
            CancelInvoke("NetSpeed");
            //如果response code  等于416文件已经下载完成  
            if (www.responseCode == 416)
            {
                File.Create(saveFile);
            }
            else
            {
                // Any other failure shows a dialog, and confirming it quits the app.
                UguiMessageBox.Show("提示", "下载失败,软件将退出", UguiMessageButtonStyle.Ok, (ubtn) => { Application.Quit(); });
            }
        }
    }

    /// <summary>  
    /// 获取保存文件目录  
    /// </summary>  
    /// <param name="filepath">保存文件路径</param>  
    /// <returns>保存文件目录</returns>  
    public static string GetDirectoryPath(string filepath)
    {
        // Removes "/" plus the last path segment, for example "a/b/c.apk" → "a/b".
        string[] paths = filepath.Split('/');
        string directory = paths[paths.Length - 1];
        return filepath.Replace("/" + directory, string.Empty);
    }

    public void SliderText(Slider sld)
    {
        // Shows the fill as a percentage with two decimals: value 25 of max 200 gives "12.50%".
        sld.transform.Find("Text").GetComponent<Text>().text = (sld.value / sld.maxValue * 100).ToString("0.00") + "%";
    }
}
