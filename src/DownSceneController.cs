/*
 * Keeps a persistent queue of scene and track downloads and works through it one entry at a time.
 * The queue lives in HTList and is mirrored in DownList.xml: GetListXML loads it at startup,
 * AddDown and AddHXDown append to both, and DeleteElement removes an entry from the file when it
 * finishes or is deleted. StartDown fetches the head entry's files. UpdateComplete then removes
 * that entry on success or moves it to the tail marked failed, and StartDown restarts itself for
 * the next head. The list window and a SceneItem in SceneList mirror this state, and Update pushes
 * progress to both each frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;
using UnityEngine.Networking;
using System.Xml;
using DG.Tweening;
using System.Collections.Generic;
using DG.Tweening.Plugins.Options;
using System;
using System.Net;

public class DownSceneController : MonoBehaviour  //该脚本挂载在StartCanvas上
{
    /// <summary>
    /// Single instance. A later copy's Awake leaves Init unchanged and does not load the list
    /// again.
    /// </summary>
    public static DownSceneController Init = null;
    /// <summary>
    /// Queue of DownScene entries, where index 0 is the one StartDown works on. State 0 means
    /// waiting, 1 downloading and -1 failed.
    /// </summary>
    public ArrayList HTList = new ArrayList();                     //
    /// <summary>
    /// The request for the file currently being fetched; Update reads its progress and StopDownLoad
    /// aborts it.
    /// </summary>
    private UnityWebRequest NetWorkObject;                         //
    private RectTransform List;                                    //DownList列表
    private GameObject DownUI;                                     //正在下载的DownBase
    public RectTransform SceneList;                                //SceneList列表
    public SceneItem DownSceneItem;                                //当前正在下载来自SceneList中的场景
    private bool IsStartDown;                                      //是否已经开始下载
    private GameObject DownCanvasUI;                               //
    private int DownFileTotal;                                     //当前HTList[0]正在下载的场景总集
    private int DownedCount;                                       //当前HTList[0]已下载完成的场景集和
    void Awake()
    {
        if (Init == null)
        {
            Init = this;
            // Kept across scene loads so the queue keeps running while scenes change.
            DontDestroyOnLoad(this.gameObject);
            GetListXML();
        }
    }
    public void StartButton_Click(Button Btn)                      //开始按钮的点击事件
    {
        // An empty queue makes the click do nothing. The three cases cover each reachability
        // value, and on mobile data the download starts only after the user confirms.
        if (HTList.Count > 0)
        {
            switch (Application.internetReachability)
            {
                case NetworkReachability.ReachableViaCarrierDataNetwork:       //使用移动数据
                    {
                        UguiMessageBox.Show("提示", "您当前使用的是移动数据连接，需要耗费流量，是否要开启下载？", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) =>
                        {
                            if (Ubtn == UguiMessageButton.Ok)
                            {
                                    StartDownLoad();
                            }
                        });
                        break;
                    }
                case NetworkReachability.ReachableViaLocalAreaNetwork:         //使用wifi
                    {
                        StartDownLoad();
                        break;
                    }
                case NetworkReachability.NotReachable:                         //无可用网络
                    {
                        UguiMessageBox.Show("提示", "网络不可用，请先开启网络");
                        break;
                    }
            }
        }
    }
    private void StartDownLoad()
    {
        // Resets every entry, including failed ones, to waiting so StartDown does not stop at a
        // failed head. Any open rows are refreshed to match.
        for (int i = 0; i < HTList.Count; i++)
        {
            DownScene Temp = (DownScene)HTList[i];
            Temp.State = 0;
            HTList[i] = Temp;
            if (List != null)
            {
                if (List.Find(Temp.Id) != null)
                {
                    List.Find(Temp.Id).Find("State").gameObject.SetActive(true);
                    List.Find(Temp.Id).Find("State").GetComponent<Text>().text = "等待中...";
                    List.Find(Temp.Id).Find("Slider").gameObject.SetActive(false);
                    List.Find(Temp.Id).Find("Edit/DeleteBtn").gameObject.SetActive(true);
                }
            }
        }
        // Swaps Start for Stop while the queue runs.
        DownCanvasUI.transform.Find("UI/Window/Bottom/StopBtn").gameObject.SetActive(true);
        StartCoroutine("StartDown");
        DownCanvasUI.transform.Find("UI/Window/Bottom/StartBtn").gameObject.SetActive(false);
    }
    public void StopDownLoad(Button Btn)                            //停止下载按钮的点击事件
    {
        // Row 0 is the entry in progress, because rows follow queue order and StartDown always
        // takes HTList[0].
        if (List.GetChild(0) != null)
        {
            List.GetChild(0).Find("State").gameObject.SetActive(true);
            List.GetChild(0).Find("Edit/DeleteBtn").gameObject.SetActive(true);
            List.GetChild(0).Find("State").GetComponent<Text>().text = "等待中...";
            List.GetChild(0).Find("Slider").gameObject.SetActive(false);

        }
        if (DownSceneItem != null)
        {
            DownSceneItem.State = SceneItem.ItemState.Waiting;
        }

        // The head entry goes back to waiting, so the next start resumes with it.
        DownScene Temp = (DownScene)HTList[0];
        Temp.State = 0;
        HTList[0] = Temp;
        DownCanvasUI.transform.Find("UI/Window/Bottom/StartBtn").gameObject.SetActive(true);
        Btn.gameObject.SetActive(false);
        if (NetWorkObject != null)
        {
            NetWorkObject.Abort();
        }
        IsStartDown = false;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        // The coroutine was started by name, so stopping it by the same name ends it.
        StopCoroutine("StartDown");
    }
    public void DeleteDownBase(Button Btn)                                                          //删除按钮的点击事件，删除按钮父物体的父物体（DownBase）
    {
        // ShowDownSceneList names each row with its entry Id, and the button sits two levels below
        // that row.
        string Id = Btn.transform.parent.parent.name;
        for (int i = 0; i < HTList.Count; i++)
        {
            DownScene Temp = (DownScene)HTList[i];
            if (Temp.Id == Id)
            {
                HTList.RemoveAt(i);
                // Detaching first removes the row from List at once, because Destroy only takes
                // effect later in the frame.
                Btn.transform.parent.parent.parent = null;
                DeleteElement(Id);
                Destroy(Btn.transform.parent.parent.gameObject);
                if (SceneList != null)
                {
                    if (SceneList.Find(Id) != null)
                    {
                        SceneItem Item = SceneList.Find(Temp.Id).GetComponent<SceneItem>();
                        string FilePath = GlobalClass.GetApp_FilePath() + "/" + Item.Data.Scene_Path;
                        // The scene item's state is rebuilt from whether its file is on disk. An
                        // existing file means downloaded for a single scene and needs update for
                        // any other type; a missing file means not downloaded.
                        if (Temp.Type == "Scene")
                        {
                            if (File.Exists(FilePath))
                            {
                                Item.State = SceneItem.ItemState.DownLoaded;
                            }
                            else
                            {
                                Item.State = SceneItem.ItemState.NoDownLoad;
                            }
                        }
                        else
                        {
                            if (File.Exists(FilePath))
                            {
                                Item.State = SceneItem.ItemState.Update;
                            }
                            else
                            {
                                Item.State = SceneItem.ItemState.NoDownLoad;
                            }
                        }
                    }
                }
                break;
            }
        }
        // Once the last entry is deleted, neither button is shown and the queue counts as stopped.
        if (HTList.Count == 0)
        {
            DownCanvasUI.transform.Find("UI/Window/Bottom/StopBtn").gameObject.SetActive(false);
            DownCanvasUI.transform.Find("UI/Window/Bottom/StartBtn").gameObject.SetActive(false);
            IsStartDown = false;
        }
    }
    public void Close(GameObject GO)                               //关闭下载列表
    {
        RectTransform Windows = DownCanvasUI.transform.Find("UI/Window").GetComponent<RectTransform>();
        // Slides the window up to y 700 over 0.3 seconds and destroys the canvas only when the
        // tween ends.
        Windows.DOAnchorPosY(700, 0.3f).OnComplete(() =>
        {
            Destroy(DownCanvasUI);
        });
    }
    public void ShowDownSceneList()                                 //展开下载列表
    {
        // Builds the window from the DownListCanvas prefab and wires its Close, Start and Stop
        // buttons to this controller.
        GameObject LoadCanvas = Instantiate(Resources.Load("DownListCanvas")) as GameObject;
        List = LoadCanvas.transform.Find("UI/Window/ScrollView/Viewport/Content").GetComponent<RectTransform>();
        LoadCanvas.transform.Find("UI/Window/Title/Close").GetComponent<UIEvent>().OnClick += Close;
        LoadCanvas.transform.Find("UI/Window/Bottom/StartBtn").GetComponent<ButtonClick>().ButtonOnClick += StartButton_Click;
        LoadCanvas.transform.Find("UI/Window/Bottom/StopBtn").GetComponent<ButtonClick>().ButtonOnClick += StopDownLoad;
        // Start shows for a queue that is not running, Stop shows for one that is running, and an
        // empty queue shows neither.
        if (HTList.Count > 0)
        {
            if (IsStartDown)
            {
                LoadCanvas.transform.Find("UI/Window/Bottom/StartBtn").gameObject.SetActive(false);
                LoadCanvas.transform.Find("UI/Window/Bottom/StopBtn").gameObject.SetActive(true);
            }
            else
            {
                LoadCanvas.transform.Find("UI/Window/Bottom/StartBtn").gameObject.SetActive(true);
                LoadCanvas.transform.Find("UI/Window/Bottom/StopBtn").gameObject.SetActive(false);
            }
        }
        else
        {
            LoadCanvas.transform.Find("UI/Window/Bottom/StartBtn").gameObject.SetActive(false);
            LoadCanvas.transform.Find("UI/Window/Bottom/StopBtn").gameObject.SetActive(false);
        }
        DownCanvasUI = LoadCanvas;
        for (int i = 0; i < HTList.Count; i++)
        {
            DownScene Temp = (DownScene)HTList[i];
            GameObject NewBase = (GameObject)Instantiate(Resources.Load("DownBase"));
            NewBase.name = Temp.Id;
            NewBase.transform.Find("SceneNumber").GetComponent<Text>().text = Temp.Number;
            NewBase.transform.Find("Edit/DeleteBtn").GetComponent<ButtonClick>().ButtonOnClick += DeleteDownBase;
            // A downloading row shows a progress slider and becomes DownUI so that Update drives
            // it. Waiting and failed rows show a text label and keep the delete button.
            if (Temp.State == 1)
            {
                NewBase.transform.Find("State").gameObject.SetActive(false);
                NewBase.transform.Find("Slider").gameObject.SetActive(true);
                NewBase.transform.Find("Edit/DeleteBtn").gameObject.SetActive(false);
                DownUI = NewBase;
            }
            else if (Temp.State == 0)
            {
                NewBase.transform.Find("State").gameObject.SetActive(true);
                NewBase.transform.Find("State").GetComponent<Text>().text = "等待中...";
                NewBase.transform.Find("Slider").gameObject.SetActive(false);
                NewBase.transform.Find("Edit/DeleteBtn").gameObject.SetActive(true);
            }
            else if (Temp.State == -1)
            {
                NewBase.transform.Find("State").gameObject.SetActive(true);
                NewBase.transform.Find("State").GetComponent<Text>().text = "下载失败！";
                NewBase.transform.Find("Slider").gameObject.SetActive(false);
                NewBase.transform.Find("Edit/DeleteBtn").gameObject.SetActive(true);
            }
            // Rows are added in queue order, so child 0 matches HTList[0].
            NewBase.transform.SetParent(List, false);
        }
        StartCoroutine(IStart());
    }
    IEnumerator IStart()
    {
        // Waits one frame after the window is created, then slides it to y 0 over 0.3 seconds.
        yield return null;
        RectTransform Windows = DownCanvasUI.transform.Find("UI/Window").GetComponent<RectTransform>();
        Windows.DOAnchorPosY(0, 0.3f);
    }
    /// <summary>
    /// Returns the state of the entry whose Number matches, or whose SceneNumbers contains the
    /// number, and -2 when none does. A scene that belongs to an entry being downloaded reports 0,
    /// so it appears as waiting. AddDown and AddHXDown queue a number only on -2.
    /// </summary>
    public int ExiteNumber(string Number)                                    //检测下载列表是否已经存在该场景
    {
        for (int i = 0; i < HTList.Count; i++)
        {
            DownScene Temp = (DownScene)HTList[i];
            if (Temp.Number == Number)
                return Temp.State;
            if(Temp.SceneNumbers != null)
            {
                for (int j = 0; j < Temp.SceneNumbers.Count; j++)
                {
                    if(Temp.SceneNumbers[j].ToString() == Number)
                    {
                        if (Temp.State == 1)
                            return 0;
                        return Temp.State;
                    }
                }
            }
        }
        return -2;
    }
    void Update()
    {
        if(DownUI != null)
        {
            if(NetWorkObject != null)
            {
                // Shows the head entry's overall progress; with 4 files, 1 done and the current
                // one at 0.5, the value is (0.5 + 1) / 4 = 0.375.
                DownUI.transform.Find("Slider").GetComponent<Slider>().value = (NetWorkObject.downloadProgress + DownedCount) / DownFileTotal;
            }
        }
        if(DownSceneItem != null)
        {
            if (NetWorkObject != null)
            { 
                // The scene item gets the remaining fraction instead, which is (4 - 0.5 - 1) / 4 =
                // 0.625 for the same numbers.
                DownSceneItem.DownLoadProgress = (DownFileTotal - NetWorkObject.downloadProgress - DownedCount) / DownFileTotal;
            }
        }
    }
    public void GetListXML()                                        //获取本地配置下载列表DownList
    {
        GlobalClass.GetHXLayout();
        string FilePath_xml = GlobalClass.GetApp_FilePath() + "/DownList.xml";
        // A missing file is created with an empty note root so that the load below finds it.
        if (!File.Exists(FilePath_xml))
        {
            string xmlstring_filer = @"<?xml version=""1.0"" encoding=""UTF-8""?><note></note>";
            File.WriteAllText(FilePath_xml, xmlstring_filer);
        }
        XmlDocument XmlDoc = new XmlDocument();
        XmlDoc.Load(FilePath_xml);
        XmlNodeList nodes = XmlDoc.SelectSingleNode("note").ChildNodes;
        for (int i = 0; i < nodes.Count; i++)
        {
            // Nodes typed Scene become plain entries. Other types are queued only when HXLayout
            // holds their id, using the scene attribute of each layout child as SceneNumbers.
            // Nodes with no type read their number from scenenumber.
            if (nodes[i].Attributes["type"] != null)
            {
                if (nodes[i].Attributes["type"].Value == "Scene")
                {
                    HTList.Add(new DownScene(nodes[i].Attributes["id"].Value, nodes[i].Attributes["number"].Value, 0));
                }
                else
                {
                    if(GlobalClass.HXLayout.Contains(nodes[i].Attributes["id"].Value))
                    {
                        XmlNodeList NodeList = ((XmlNode)GlobalClass.HXLayout[nodes[i].Attributes["id"].Value]).ChildNodes;
                        ArrayList Arr = new ArrayList();
                        foreach (XmlNode Node in NodeList)
                        {
                            Arr.Add(Node.Attributes["scene"].Value);
                        }
                        HTList.Add(new DownScene(nodes[i].Attributes["id"].Value, nodes[i].Attributes["number"].Value, 0, Arr));
                    }
                }
            }
            else
            {
                HTList.Add(new DownScene(nodes[i].Attributes["id"].Value, nodes[i].Attributes["scenenumber"].Value, 0));
            }
        }
        // Pending entries resume by themselves only on Wi-Fi or LAN; otherwise a notice asks the
        // user to start them from the list.
        if (HTList.Count > 0)
        {
            switch (Application.internetReachability)
            {
                case NetworkReachability.ReachableViaCarrierDataNetwork:       //使用移动数据
                    {
                        UguiNoticeBox.Show("检测到您有未完成的场景下载，但当前使用的是移动数据连接，如需下载，请在下载列表手动开启下载");
                        break;
                    }
                case NetworkReachability.ReachableViaLocalAreaNetwork:         //使用wifi
                    {
                        StartCoroutine("StartDown");
                        break;
                    }
                case NetworkReachability.NotReachable:                         //无可用网络
                    {
                        UguiNoticeBox.Show("检测到您有未完成的场景下载，但当前网络不可用，如需下载，请打开网络并在下载列表手动开启下载");
                        break;
                    }
            }
        }
    }
    /// <summary>
    /// Downloads every file of the head entry, one request at a time, and records the result
    /// through UpdateComplete.
    /// </summary>
    IEnumerator StartDown()                                        //开始下载
    {
        if (HTList.Count > 0)
        {
            // The screen is kept awake during downloads and the system setting is restored when
            // the chain stops.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            DownScene Temp = (DownScene)HTList[0];
            bool IsError = false;
            // A failed entry at the head ends the run until StartDownLoad resets the states.
            if (Temp.State != -1)
            {
                if (List != null)
                {
                    // The first row belongs to HTList[0], so it becomes the progress row.
                    DownUI = List.GetChild(0).gameObject;
                    DownUI.transform.Find("State").gameObject.SetActive(false);
                    DownUI.transform.Find("Slider").gameObject.SetActive(true);
                    DownUI.transform.Find("Edit/DeleteBtn").gameObject.SetActive(false);
                }
                DownSceneItem = null;
                if (SceneList != null)
                {
                    if (SceneList.Find(Temp.Id) != null)
                    {
                        DownSceneItem = SceneList.Find(Temp.Id).GetComponent<SceneItem>();
                        DownSceneItem.State = SceneItem.ItemState.DownLoading;
                    }
                }
                Temp.State = 1;
                HTList[0] = Temp;
                IsStartDown = true;
                // An id that has a scene record downloads each number in SceneNumbers.
                // DownFileTotal and DownedCount feed the progress shown by Update.
                System.Data.DataTable dt = DataHelper.SelectSceneBySceneId(Temp.Id);
                if (dt.Rows.Count > 0)
                {
                    DownFileTotal = Temp.SceneNumbers.Count;
                    DownedCount = 0;
                    for(int i = 0;i < Temp.SceneNumbers.Count;i ++)
                    {
                        dt = DataHelper.SelectSceneBySceneNumber(Temp.SceneNumbers[i].ToString());
                        if (dt.Rows.Count > 0)
                        {
                            string url = dt.Rows[0]["scene_url"].ToString();
                            string filepath = GlobalClass.GetApp_FilePath() + "/" + dt.Rows[0]["scene_path"].ToString();
                            NetWorkObject = UnityWebRequest.Get(url);
                            // Yields until the request finishes. Only an empty error together with
                            // HTTP 200 writes the body to scene_path under the app folder.
                            yield return NetWorkObject.Send();
                            if (string.IsNullOrEmpty(NetWorkObject.error) && NetWorkObject.responseCode == (long)System.Net.HttpStatusCode.OK)
                            {
                                File.WriteAllBytes(filepath, NetWorkObject.downloadHandler.data);
                            }
                            else
                            {
                                Debug.Log("no save");
                                IsError = true;
                            }
                        }
                        else
                        {
                            Debug.Log("no count");
                            IsError = true;
                        }
                        // Counted after each file, whether it succeeded or not, so progress keeps
                        // moving; one failure marks the whole entry failed.
                        DownedCount = DownedCount + 1;
                    }
                    if (!IsError)
                    {
                        UpdateComplete(Temp, true);
                    }
                    else
                    {
                        // IsStartDown is false after the user stops the queue, and in that case
                        // the entry is not marked failed.
                        if (IsStartDown)
                        {
                            Debug.Log("no start");
                            UpdateComplete(Temp, false);
                        }
                    }
                }
                else
                {
                    // An id with no scene record counts as done, and the entry is removed without
                    // any request.
                    UpdateComplete(Temp, true);
                }
                if (IsStartDown)
                {
                    // Continues with the new head by starting itself again and waiting on it.
                    // UpdateComplete clears IsStartDown when the queue empties, which ends the
                    // chain.
                    yield return StartCoroutine("StartDown");
                }
                else
                {
                    Screen.sleepTimeout = SleepTimeout.SystemSetting;
                }
            }
            else
            {
                IsStartDown = false;
                Screen.sleepTimeout = SleepTimeout.SystemSetting;
            }
        }
    }
    private void UpdateComplete(DownScene Temp, bool Success)      //结束下载动作
    {
        // Success removes the entry from the queue, the file and the window, and marks the scene
        // item downloaded.
        if (Success)
        {
            HTList.RemoveAt(0);
            DeleteElement(Temp.Id);
            if (DownUI != null)
            {
                // Detached before Destroy so that List.GetChild(0) already returns the next row
                // when StartDown runs again.
                DownUI.transform.parent = null;
                Destroy(DownUI);
            }
            if (DownSceneItem != null)
            {
                DownSceneItem.State = SceneItem.ItemState.DownLoaded;
            }
            if (HTList.Count == 0)
            {
                IsStartDown = false;
                if (DownCanvasUI != null)
                {
                    DownCanvasUI.transform.Find("UI/Window/Bottom/StartBtn").gameObject.SetActive(false);
                    DownCanvasUI.transform.Find("UI/Window/Bottom/StopBtn").gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // Failure appends the entry marked -1 and removes the head, which moves it to the
            // tail. Its row also moves last so that rows keep queue order.
            Temp.State = -1;
            HTList.Add(Temp);
            HTList.RemoveAt(0);
            if (DownUI != null)
            {
                DownUI.GetComponent<RectTransform>().SetAsLastSibling();
                DownUI.transform.Find("State").gameObject.SetActive(true);
                DownUI.transform.Find("State").GetComponent<Text>().text = "下载失败！";
                DownUI.transform.Find("Slider").gameObject.SetActive(false);
                DownUI.transform.Find("Edit/DeleteBtn").gameObject.SetActive(true);
            }
            if(DownSceneItem != null)
            {
                // A single scene goes back to waiting. A track whose .hx file exists shows needs
                // update; otherwise it shows waiting.
                if (Temp.Type == "Scene")
                {
                    DownSceneItem.State = SceneItem.ItemState.Waiting;
                }
                else if(Temp.Type == "HX")
                {
                    if (File.Exists(GlobalClass.GetScene_Path() + "/" + Temp.Number + ".hx"))
                    {
                        DownSceneItem.State = SceneItem.ItemState.Update;
                    }
                    else
                    {
                        DownSceneItem.State = SceneItem.ItemState.Waiting;
                    }
                }
            }
        }
    }
    public void AddElement(string Id, string Number, string Type)          //添加元素
    {
        // Appends an xml element with id, number and type under note, then saves, so the entry
        // survives a restart.
        string FilePath_xml = GlobalClass.GetApp_FilePath() + "/DownList.xml";
        //创建xml文档
        XmlDocument XmlDoc = new XmlDocument();
        //load导入xml文件
        XmlDoc.Load(FilePath_xml);
        XmlNode xns = XmlDoc.SelectSingleNode("note");
        //创建节点
        XmlElement element = XmlDoc.CreateElement("xml");

        //给节点添加属性

        element.SetAttribute("id", Id);
        element.SetAttribute("number", Number);
        element.SetAttribute("type", Type);
        //把element添加到xmlDoc内存中
        xns.AppendChild(element);
        //xml文件保存
        XmlDoc.Save(FilePath_xml);
    }
    public void DeleteElement(string Id)                                   //删除元素
    {
        string FilePath_xml = GlobalClass.GetApp_FilePath() + "/DownList.xml";
        XmlDocument XmlDoc = new XmlDocument();
        XmlDoc.Load(FilePath_xml);
        XmlNode RootNode = XmlDoc.SelectSingleNode("note");
        XmlNodeList NodeList = RootNode.ChildNodes;
        // Walks from the end and stops at the first match, so only the last element with that id
        // is removed.
        for (int i = NodeList.Count - 1; i >= 0; i--)
        {
            XmlNode el = NodeList[i];//子节点
            if (el.Attributes["id"].Value == Id)
            {
                RootNode.RemoveChild(el);
                break;
            }
        }
        XmlDoc.Save(FilePath_xml);
    }
    public void AddDown(string Id, string SceneNumber)                     //添加单一场景下载
    {
        // Queues the scene only when it is not already listed, either alone or inside a track. It
        // then starts the queue if it is idle, asking first on mobile data.
        if (ExiteNumber(SceneNumber) == -2)
        {
            AddElement(Id, SceneNumber, "Scene");
            HTList.Add(new DownScene(Id, SceneNumber, 0));
            if (!IsStartDown)
            {
                switch (Application.internetReachability)
                {
                    case NetworkReachability.ReachableViaCarrierDataNetwork:       //使用移动数据
                        {
                            UguiMessageBox.Show("提示", "您当前使用的是移动数据连接，需要耗费流量，是否要开启下载？", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) =>
                            {
                                if (Ubtn == UguiMessageButton.Ok)
                                {
                                    StartCoroutine("StartDown");
                                }
                            });
                            break;
                        }
                    case NetworkReachability.ReachableViaLocalAreaNetwork:         //使用wifi
                        {
                            StartCoroutine("StartDown");
                            break;
                        }
                    case NetworkReachability.NotReachable:                         //无可用网络
                        {
                            UguiNoticeBox.Show("网络不可用，如需下载，请开启网络并在下载列表中手动启动下载");
                            break;
                        }
                }
            }
        }
    }
    public void AddHXDown(string Id,string Number)                         //添加航迹下载
    {
        // Requires the track id to be in HXLayout; the scene attributes of its children become the
        // numbers to download.
        if (ExiteNumber(Number) == -2 && GlobalClass.HXLayout.Contains(Id))
        {
            XmlNodeList NodeList = ((XmlNode)GlobalClass.HXLayout[Id]).ChildNodes;
            ArrayList Arr = new ArrayList();
            foreach (XmlNode Node in NodeList)
            {
                Arr.Add(Node.Attributes["scene"].Value);
            }
            AddElement(Id, Number, "HX");
            HTList.Add(new DownScene(Id, Number, 0, Arr));
            if (!IsStartDown)
            {
                switch (Application.internetReachability)
                {
                    case NetworkReachability.ReachableViaCarrierDataNetwork:       //使用移动数据
                        {
                            UguiMessageBox.Show("提示", "您当前使用的是移动数据连接，需要耗费流量，是否要开启下载？", UguiMessageButtonStyle.OkAndCanel, (UguiMessageButton Ubtn) =>
                            {
                                if (Ubtn == UguiMessageButton.Ok)
                                {
                                    StartCoroutine("StartDown");
                                }
                            });
                            break;
                        }
                    case NetworkReachability.ReachableViaLocalAreaNetwork:         //使用wifi
                        {
                            StartCoroutine("StartDown");
                            break;
                        }
                    case NetworkReachability.NotReachable:                         //无可用网络
                        {
                            UguiNoticeBox.Show("网络不可用，如需下载，请开启网络并在下载列表中手动启动下载");
                            break;
                        }
                }
            }
        }
    }
}
