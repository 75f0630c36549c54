/*
 * Keeps a saved list of print jobs and drives a Bluetooth printer connection to print them. Jobs
 * live in an XML file under the user print path, where each element holds an id, a product number,
 * a price and a JPG file name. AddPrintItem appends these elements, and LoadXML builds one UI row
 * per element and fills Item. Awake loads the list and the accepted device names; after the window
 * slides in, the Bluetooth manager is fetched and the last device is retried. Search results are
 * filtered by name, the chosen row is opened with OpenPrint, and Print sends each selected image
 * as a one-bit bitmap and then deletes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Xml;
using DG.Tweening;
using System.Linq;

public class PrintListController : MonoBehaviour
{
    public GameObject PrintPanel;
    public Text PrintStateText;
    public RectTransform Windows;
    public RectTransform List;
    [Header("打印机连接状态")]
    public Text ConnDeviceText;
    [Header("打印机搜索部分")]
    public GameObject SeachWindows;
    public GameObject SeachBtn;
    public GameObject SeachLoading;
    public RectTransform DeviceList;
    public Button ConnBtn;
    private BlueToothManage blueToothManage;
    private List<string> BlueToothNames = new List<string>();
    /// <summary>
    /// Maps each list entry id to its image file name; LoadXML fills it and IPrintList reads it to
    /// find the file for a row.
    /// </summary>
    public Dictionary<string, string> Item = new Dictionary<string, string>();
    /// <summary>
    /// Search results keyed by device address with the device name as value; cleared when a search
    /// starts and read by Conn to recover the name of the chosen address.
    /// </summary>
    private Dictionary<string, string> Devices = new Dictionary<string, string>();

    /// <summary>
    /// Shared by the instance methods and the static AddPrintItem, so every reader and writer uses
    /// the same list file.
    /// </summary>
    private static string XMLPath
    {
        get { return GlobalClass.GetUser_PrintPath() + "/PrintList.xml"; }
    }

    public static void Show()
    {
        GameObject BlueToothPrintCanvas = Instantiate(Resources.Load("PrintListCanvas")) as GameObject;
        // The manager in IStart is fetched with this object's name, so the name set here is the
        // one it receives.
        BlueToothPrintCanvas.name = "PrintListCanvas";
    }
    

    void Awake()
    {
        LoadXML();
        LoadBlueToothNames();
        StartCoroutine(IStart());
    }

    private void LoadXML()
    {
        // A missing file is created with an empty root whose index is 0, so the load below finds
        // the root; index is the next id AddPrintItem will hand out.
        if (!File.Exists(XMLPath))
        {
            string content = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note index='0'></note>";
            File.WriteAllText(XMLPath, content);
        }
        XmlDocument doc = new XmlDocument();
        doc.Load(XMLPath);
        XmlNode root = doc.SelectSingleNode("note");
        XmlNodeList list = root.ChildNodes;
        GlobalClass.ClearList(List);
        // Walks the elements backwards so the newest appended entry becomes the first row, e.g.
        // ids 0, 1, 2 give rows 2, 1, 0.
        for (int i = list.Count - 1; i >= 0; i--)
        {
            XmlNode node = list.Item(i);
            string nodeId = node.Attributes["id"].Value.ToString();
            string nodenumber = node.Attributes["number"].Value.ToString();
            string nodeprice = node.Attributes["price"].Value.ToString();
            string nodefilename = node.Attributes["filename"].Value.ToString();
            GameObject item = Instantiate(Resources.Load("PrintItem")) as GameObject;
            // The row is named by its id; DeleteItem and IPrintList find rows and XML elements
            // through this name.
            item.name = nodeId;
            item.transform.Find("Number").GetComponent<Text>().text = nodenumber;
            item.transform.Find("Price").GetComponent<Text>().text = nodeprice;
            item.transform.SetParent(List, false);
            item.transform.Find("Delete").GetComponent<UIEvent>().OnClick += DeleteItem;
            // With duplicate ids the first file name seen (the later element, since the walk is
            // backwards) is kept.
            if (!Item.ContainsKey(nodeId))
            {
                Item.Add(nodeId, nodefilename);
            }
        }
    }

    private void LoadBlueToothNames()
    {
        string path = GlobalClass.GetBrand_FilePath() + "/xml/BlueTooth.xml";
        string s = string.Empty;
        if (File.Exists(path))
        {
            // The decryption key is the first 8 characters of the lower-case MD5 of the brand
            // string.
            string key = GlobalClass.MD5Encrypt(UserDataHelper.Brand).ToLower().Substring(0, 8);//密钥
            string content = GlobalClass.DESCodePHP(File.ReadAllText(path), key);//解密
            // Any parse failure is swallowed, keeping whatever names were collected before it.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(content);//打开xml
                XmlNodeList nodeList = doc.SelectSingleNode("note").ChildNodes;

                foreach (XmlNode node in nodeList)
                {
                    if (node.Attributes["name"] != null && node.Attributes["name"].Value.ToString() != string.Empty)
                    {
                        BlueToothNames.Add(node.Attributes["name"].Value.ToString());
                        s += node.Attributes["name"].Value.ToString() + "   ";
                    }
                }
            }
            catch { }
        }
        // With no names loaded a single default name is used, so the search filter always has at
        // least one entry.
        if (BlueToothNames.Count == 0)
            BlueToothNames.Add("PZB");
    }

    private IEnumerator IStart()
    {
        yield return null;
        Windows.DOAnchorPosY(0, 0.3f).OnComplete(() =>
        {
            // The manager is only fetched once the slide-in finishes; auto-reconnect runs only
            // when not connected and a previous device address is known.
            blueToothManage = BlueToothManage.getInstance(this.gameObject.name);
            if (!blueToothManage.IsConn && !string.IsNullOrEmpty(blueToothManage.LastDeviceAddress))
            {
                StartCoroutine(IRetryConn());
            }
        });
    }

    private IEnumerator IRetryConn()
    {
        yield return null;
        UguiNoticeBox.Show("自动重连");
        blueToothManage.ReTryConn();
    }

    public void ShowSeachWidows()
    {
        Windows.gameObject.SetActive(false);
        SeachWindows.SetActive(true);
        StartBlueToothSeach();
    }

    public void StartBlueToothSeach()
    {
        blueToothManage.StartBlueToothSeach();
    }

    /// <summary>
    /// Takes a JSON string as a ResultMessage: a start code resets the old results and shows
    /// loading, an end code restores the search button, and each result adds a row only if its name
    /// matches and its address is new.
    /// </summary>
    private void SeachBlueResult(string Result)
    {
        ResultMessage rm = JsonUtility.FromJson<ResultMessage>(Result);
        switch (rm.mCode)
        {
            case "SeachBlueStart":
                SeachBtn.SetActive(false);
                SeachLoading.SetActive(true);
                Devices.Clear();
                GlobalClass.ClearList(DeviceList);
                break;
            case "SeachBlueEnd":
                SeachBtn.SetActive(true);
                SeachLoading.SetActive(false);
                break;
            case "SeachBlueResult":
                if (ContainsBlueToothName(rm.deviceName) && !Devices.ContainsKey(rm.deviceAddress))
                {
                    Devices.Add(rm.deviceAddress, rm.deviceName);
                    AddDeviceItem(rm.deviceName, rm.deviceAddress);
                }
                break;
        }
    }

    /// <summary>
    /// Case-insensitive substring match against every accepted name, e.g. the accepted name "PZB"
    /// matches a device named "Printer-pzb-01".
    /// </summary>
    private bool ContainsBlueToothName(string BlueToothName)
    {
        bool found = false;
        for (int i = 0; i < BlueToothNames.Count; i++)
        {
            if (BlueToothName.ToLower().Contains(BlueToothNames[i].ToLower()))
            {
                found = true;
                break;
            }
        }
        return found;
    }

    private void AddDeviceItem(string deviceName, string deviceAddress)
    {
        GameObject deviceItem = Instantiate(Resources.Load("BlueItem")) as GameObject;
        // The row name is the device address; Conn reads it back from the selected toggle, and the
        // shared ToggleGroup keeps at most one row selected.
        deviceItem.name = deviceAddress;
        deviceItem.transform.Find("Text").GetComponent<Text>().text = "名称：" + deviceName + "\n地址：" + deviceAddress;
        deviceItem.transform.SetParent(DeviceList, false);
        deviceItem.GetComponent<Toggle>().group = DeviceList.GetComponent<ToggleGroup>();
    }

    /// <summary>
    /// Uses the first toggled row, looks up its name in Devices, stops the search, then opens the
    /// printer while the UI shows a connecting state.
    /// </summary>
    public void Conn()
    {
        string deviceName = string.Empty;
        string deviceAddress = string.Empty;
        for (int i = 0; i < DeviceList.childCount; i++)
        {
            Toggle toggle = DeviceList.GetChild(i).GetComponent<Toggle>();
            if (toggle.isOn)
            {
                deviceAddress = toggle.name;
                break;
            }
        }
        if (deviceAddress != string.Empty)
        {
            SeachBtn.SetActive(false);
            SeachLoading.SetActive(true);
            SeachLoading.transform.Find("Text").GetComponent<Text>().text = "正在连接打印机...";
            ConnBtn.interactable = false;
            deviceName = Devices[deviceAddress];
            blueToothManage.CancelSeachBlueTooth();
            blueToothManage.OpenPrint(deviceName, deviceAddress);
        }
        else
        {
            UguiMessageBox.Show("提示", "请选择要连接的设备");
        }
    }

    /// <summary>
    /// Restores the main window and resets the loading text and button state that Conn may have
    /// changed.
    /// </summary>
    public void SeachCancel()
    {
        SeachWindows.SetActive(false);
        Windows.gameObject.SetActive(true);
        SeachBtn.SetActive(true);
        SeachLoading.SetActive(false);
        SeachLoading.transform.Find("Text").GetComponent<Text>().text = "搜索中...";
        ConnBtn.interactable = true;
        blueToothManage.CancelSeachBlueTooth();
    }

    /// <summary>
    /// The search UI is reset for every outcome first; on success SeachCancel also returns to the
    /// main window and the connected device's name and address are shown.
    /// </summary>
    private void ConnPrinterResult(string Result)
    {
        ResultMessage rm = JsonUtility.FromJson<ResultMessage>(Result);
        ConnBtn.interactable = true;
        SeachBtn.SetActive(true);
        SeachLoading.SetActive(false);
        SeachLoading.transform.Find("Text").GetComponent<Text>().text = "搜索中...";
        switch (rm.mCode)
        {
            case "ConnSuccess":
                SeachCancel();
                UguiNoticeBox.Show("打印机连接成功");
                ConnDeviceText.text = blueToothManage.LastDeviceName + "\n" + blueToothManage.LastDeviceAddress;
                break;
            case "ConnFailed":
                UguiMessageBox.Show("提示", "打印机连接失败，请重试");
                break;
        }
    }



    /// <summary>
    /// Only the disconnect code is handled; it resets the status label.
    /// </summary>
    private void BlueConnStateResult(string Result)
    {
        ResultMessage rm = JsonUtility.FromJson<ResultMessage>(Result);
        switch (rm.mCode)
        {
            case "DisConn":
                ConnDeviceText.text = "未连接";
                break;
        }
    }

    public void NoticeBox(string Message)
    {
        UguiNoticeBox.Show(Message);
    }

    public void MessageBox(string Message)
    {
        UguiMessageBox.Show("提示", Message);
    }

    public void Close()
    {
        // An open printer connection is closed before the canvas is destroyed.
        if (blueToothManage.IsConn)
        {
            blueToothManage.CloseConn();
        }
        Destroy(this.gameObject);
    }
    
    /// <summary>
    /// Reads the root index as the new id, saves the texture as a JPG named by the current time
    /// (yyyyMMddHHmmss) followed by the id, appends an element and stores index plus one; any
    /// exception makes it return false.
    /// </summary>
    public static bool AddPrintItem(Texture2D Tex, string ProductNumber, string Price)
    {
        try
        {
            if (!File.Exists(XMLPath))
            {
                string content = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><note index='0'></note>";
                File.WriteAllText(XMLPath, content);
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(XMLPath);
            XmlNode root = doc.SelectSingleNode("note");
            int index = int.Parse(root.Attributes["index"].Value.ToString());
            string id = index.ToString();
            string filename = DateTime.Now.ToString("yyyyMMddHHmmss") + id + ".jpg";
            File.WriteAllBytes(GlobalClass.GetUser_PrintPath() + "/" + filename, Tex.EncodeToJPG(100));
            XmlElement element = doc.CreateElement("xml");
            element.SetAttribute("id", id);
            element.SetAttribute("number", ProductNumber);
            element.SetAttribute("price", Price);
            element.SetAttribute("filename", filename);
            root.AppendChild(element);
            // The index only ever grows, so ids stay unique even after entries are deleted.
            index++;
            root.Attributes["index"].Value = index.ToString();
            doc.Save(XMLPath);
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Finds the element whose id equals the row name, deletes its image file, removes the element
    /// and the row, then saves the file whether or not a match was found.
    /// </summary>
    public void DeleteItem(GameObject itemObject)
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(XMLPath);
        XmlNode root = doc.SelectSingleNode("note");
        XmlNodeList list = root.ChildNodes;
        for (int i = 0; i < list.Count; i++)
        {
            XmlNode node = list[i];
            if (node.Attributes["id"].Value.ToString() == itemObject.name)
            {
                File.Delete(GlobalClass.GetUser_PrintPath() + "/" + node.Attributes["filename"].Value.ToString());
                root.RemoveChild(node);
                Destroy(itemObject.gameObject);
                break;
            }
        }
        doc.Save(XMLPath);
    }

    public void AllSelect(Toggle Tog)
    {
        for (int i = 0; i < List.childCount; i++)
        {
            List.GetChild(i).Find("Select").GetComponent<Toggle>().isOn = Tog.isOn;
        }
    }

    /// <summary>
    /// Stops the print coroutine by the same string name Print started it with.
    /// </summary>
    public void ClosePrint()
    {
        Windows.gameObject.SetActive(true);
        PrintPanel.SetActive(false);
        StopCoroutine("IPrintList");
    }

    public void Print()
    { 
        if (blueToothManage.IsConn)
        {
            Dictionary<string, int> Ids = new Dictionary<string, int>();
            for (int i = 0; i < List.childCount; i++)
            {
                if (List.GetChild(i).Find("Select").GetComponent<Toggle>().isOn)
                {
                    // The copy count is parsed from each selected row's number field, keyed by the
                    // row name (the entry id).
                    Ids.Add(List.GetChild(i).name, int.Parse(List.GetChild(i).Find("NumberInputField").GetComponent<InputField>().text));
                }
            }
            if (Ids.Count > 0)
            {
                Windows.gameObject.SetActive(false);
                PrintPanel.SetActive(true);
                // Started by name so ClosePrint can stop it with StopCoroutine("IPrintList").
                StartCoroutine("IPrintList", Ids);
            }
            else
            {
                UguiMessageBox.Show("提示", "请选择要打印的文件");
            }
        }
        else
        {
            UguiMessageBox.Show("提示", "请先连接打印机");
        }
    }

    /// <summary>
    /// Prints one entry per step: loads its JPG, converts it at threshold 128, sends it as Base64
    /// with its copy count, then removes the entry and waits 2 s plus 0.55 s per extra copy, e.g. 3
    /// copies wait 2 + 2 × 0.55 = 3.1 s.
    /// </summary>
    private IEnumerator IPrintList(Dictionary<string, int> Ids)
    {
        int i = 1;
        foreach (string key in Ids.Keys)
        {
            PrintStateText.text = "打印中:" + i + "/" + Ids.Count;
            Texture2D Tex = new Texture2D(1, 1, TextureFormat.RGB24, false);
            Tex.LoadImage(File.ReadAllBytes(GlobalClass.GetUser_PrintPath() + "/" + Item[key]));
            Tex.Apply();
            blueToothManage.PrintBitmap(Tex.width, Tex.height, Convert.ToBase64String(convertToBMW(Tex, 128)), Ids[key]);
            Destroy(Tex);
            DeleteItem(List.Find(key).gameObject);
            float WaitingTime = (Ids[key] - 1) * 0.55f;
            WaitingTime += 2;
            yield return new WaitForSeconds(WaitingTime);
            i++;
        }
        UguiNoticeBox.Show("打印完成");
        ClosePrint();
    }

    /// <summary>
    /// 将图片转换成BMW格式的数据
    /// </summary>
    /// <param name="tex">要转换的图片</param>
    /// <param name="concentration">浓度128</param>
    public static byte[] convertToBMW(Texture2D tex, int concentration)
    {
        // Thresholds outside 1..254 fall back to 128.
        if (concentration <= 0 || concentration >= 255)
        {
            concentration = 128;
        }
        int width = tex.width;
        // Integer division drops any trailing width % 8 columns, e.g. 384 px gives 48 bytes per
        // row, while 390 px also gives 48 and skips the last 6 pixels.
        int byteWidth = width / 8;
        int height = tex.height;
        byte[] bmw = new byte[byteWidth * height];//存储BMW图像的数组
        int[] pixelBits = new int[8];//定义每8个像素块的数组

        for (int h = 0; h < height; h++)
        {//高度
            for (int bw = 0; bw < byteWidth; bw++)
            {//宽度
                for (int i = 0; i < 8; i++)
                {
                    Color32 c32 = tex.GetPixel(bw * 8 + i, h);
                    // Luma-weighted gray, e.g. (200, 200, 200) gives 200, which is above 128 and
                    // so becomes bit 1 (white); dark pixels become 0.
                    int gray = Mathf.FloorToInt(c32.r * 0.299f + c32.g * 0.587f + c32.b * 0.114f);//取得灰度值（变灰色）
                    if (gray <= concentration)
                    {//小于阈值标记为黑色
                        gray = 0;
                    }
                    else
                    {//否则标记为白色
                        gray = 1;
                    }
                    pixelBits[i] = gray;
                }
                //将单色数组转换成一个byte数据
                bmw[byteWidth * h + (byteWidth - 1 - bw)] = (byte)((pixelBits[7] * 128) + (pixelBits[6] * 64) + (pixelBits[5] * 32) + (pixelBits[4] * 16) + (pixelBits[3] * 8) + (pixelBits[2] * 4) + (pixelBits[1] * 2) + (pixelBits[0]));//图片数据存储完成
            }
        }
        return bmw;//返回BMW图像数组
    }
}
