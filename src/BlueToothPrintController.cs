/*
 * Drives a Bluetooth label-printing window. Show instantiates the canvas prefab with a texture.
 * Start previews that texture, binds to the shared BlueToothManage under this GameObject's name,
 * and reconnects automatically when a previous address is known but nothing is connected. Search,
 * connection and connection-state results arrive as JSON strings in SeachBlueResult,
 * ConnPrinterResult and BlueConnStateResult, each of which switches on mCode to update the search
 * and settings windows. Found devices are filtered by a name list read from an encrypted XML file,
 * kept in Devices by address, and shown as toggles named after their address. Printing checks the
 * printer state first, then sends the texture packed by convertToBMW as Base64 together with the
 * copy count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 蓝牙打印机控制器
/// </summary>
public class BlueToothPrintController : MonoBehaviour
{
    //打印的照片纹理
    public Texture2D PrintTexture;

    [Header("设置部分")]
    //设置窗口
    public GameObject SetWindows;

    //打印预览图
    public Image PreviewImage;

    //增加按钮
    public Button AddBtn;

    //减少按钮
    public Button MinusBtn;

    //数量输入框
    public InputField NumberInputField;

    //连接设备
    public Text ConnDeviceText;

    //提交打印按钮
    public Button PrintSubmitBtn;

    //打印数据编码类型
    public string PrintCodeType = "TSPL";

    [Header("搜索部分")]
    //搜索窗口
    public GameObject SeachWindows;

    //搜索按钮
    public GameObject SeachBtn;

    //搜索中loading
    public GameObject SeachLoading;

    //搜到的设备列表
    public RectTransform DeviceList;

    //连接按钮
    public Button ConnBtn;

    //搜到到蓝牙设备
    Dictionary<string, string> Devices = new Dictionary<string, string>();

    //打印类
    BlueToothManage blueToothManage;

    /// <summary>
    /// Substrings, compared case-insensitively, that a device name must contain to be listed; after
    /// LoadBlueToothNames it holds at least one entry.
    /// </summary>
    List<string> BlueToothNames = new List<string>();

    /// <summary>
    /// 调用打印窗口
    /// </summary>
    /// <param name="texture">打印的图片</param>
    public static void Show(Texture2D texture)
    {
            // Instantiate runs Awake at once but Start only later, so the PrintTexture set below
            // is in place before Start builds the preview.
            GameObject BlueToothPrint = Instantiate(Resources.Load("BlueToothPrintCanvas")) as GameObject;
            // A fixed name without the "(Clone)" suffix that Instantiate adds, because Start
            // passes gameObject.name to BlueToothManage as the callback target.
            BlueToothPrint.name = "BlueToothPrintCanvas";
            BlueToothPrintController BPControl = BlueToothPrint.GetComponent<BlueToothPrintController>();
            BPControl.PrintTexture = texture;
    }

    
    // Use this for initialization
    void Start()
    {
        LoadBlueToothNames();
        // Printing is enabled only by a ConnSuccess result in ConnPrinterResult.
        PrintSubmitBtn.interactable = false;

        Debug.Log(gameObject.name);

        // The sprite covers the whole texture, with its pivot at the centre.
        PreviewImage.sprite = Sprite.Create(PrintTexture, new Rect(0, 0, PrintTexture.width, PrintTexture.height), new Vector2(0.5f, 0.5f));

        // If the manager already exists, this only rebinds it to this window's name.
        blueToothManage = BlueToothManage.getInstance(gameObject.name); 
        
        // The manager outlives this window, so a LastDeviceAddress left by an earlier OpenPrint
        // triggers a reconnect whenever nothing is connected now.
        if (!blueToothManage.IsConn && !string.IsNullOrEmpty(blueToothManage.LastDeviceAddress))
        {
            StartCoroutine(IRetryConn());
        }
    }

    void LoadBlueToothNames()
    {
        string BlueToothNamePath = GlobalClass.GetBrand_FilePath() + "/xml/BlueTooth.xml";
        string BlueToothStr = string.Empty;
        if (File.Exists(BlueToothNamePath))
        {
            // The decryption key is the first 8 characters of the lowercased MD5Encrypt result for
            // the brand.
            string Key = GlobalClass.MD5Encrypt(UserDataHelper.Brand).ToLower().Substring(0, 8);
            string decryptString = GlobalClass.DESCodePHP(File.ReadAllText(BlueToothNamePath), Key);
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(decryptString);
                // Expects a root "note" element; each child with a non-empty name attribute adds
                // one filter entry.
                XmlNodeList BlueNames = xmlDoc.SelectSingleNode("note").ChildNodes;

                foreach (XmlNode item in BlueNames)
                {
                    if (item.Attributes["name"] != null && item.Attributes["name"].Value != string.Empty)
                    {
                        BlueToothNames.Add(item.Attributes["name"].Value);
                        BlueToothStr += item.Attributes["name"].Value + "   ";
                    }
                }
            }
            catch
            {

            }
        }

        // The fallback filter keeps the search usable when the file is missing or yields no names,
        // including when parsing throws and the empty catch swallows the error.
        if (BlueToothNames.Count == 0)
            BlueToothNames.Add("PZB");
    }

    IEnumerator IRetryConn()
    {
        // Waits one frame before showing the notice and starting the reconnect.
        yield return null;
        UguiNoticeBox.Show("自动重连");
        blueToothManage.ReTryConn();
    }

    /// <summary>
    /// 重新搜索蓝牙设备
    /// </summary>
    public void StartBlueToothSeach()
    {
        blueToothManage.StartBlueToothSeach();
    }

    /// <summary>
    /// 蓝牙搜索结果
    /// </summary>
    /// <param name="Result"></param>
    void SeachBlueResult(string Result)
    {
        // Result is JSON mapped to ResultMessage, and mCode selects the branch.
        ResultMessage resultMessage = JsonUtility.FromJson<ResultMessage>(Result);
        switch (resultMessage.mCode)
        {
            case "SeachBlueStart":
                SeachBtn.SetActive(false);
                SeachLoading.SetActive(true);
                // Clearing both the dictionary and the UI list keeps the two in step for the new
                // search.
                Devices.Clear();
                ClearList(DeviceList);
                break;
            case "SeachBlueEnd":
                SeachBtn.SetActive(true);
                SeachLoading.SetActive(false);
                break;
            case "SeachBlueResult":
                // A device is listed only if its name matches the filter and its address is not
                // yet known, so repeated reports of one device add a single item.
                if (ContainsBlueToothName(resultMessage.deviceName) && !Devices.ContainsKey(resultMessage.deviceAddress))
                {
                    Devices.Add(resultMessage.deviceAddress, resultMessage.deviceName);
                    AddDeviceItem(resultMessage.deviceName, resultMessage.deviceAddress);
                }
                break;
            default:
                break;
        }
    }

    bool ContainsBlueToothName(string BlueToothName)
    {
        bool isContins = false;
        for (int i = 0; i < BlueToothNames.Count; i++)
        {
            // This is a case-insensitive substring test: with the fallback filter "PZB", a device
            // named "pzb-01" matches and "Printer" does not.
            if (BlueToothName.ToLower().Contains(BlueToothNames[i].ToLower()))
            {
                isContins = true;
                break;
            }
        }
        return isContins;
    }
    /// <summary>
    /// 增加一个蓝牙设备的Item
    /// </summary>
    /// <param name="deviceName">蓝牙设备名</param>
    /// <param name="deviceAddress">蓝牙设备地址</param>
    void AddDeviceItem(string deviceName, string deviceAddress)
    {
        GameObject Item = Instantiate(Resources.Load("BlueItem")) as GameObject;
        // The item's name holds the address, which Conn later reads back from the selected toggle.
        Item.name = deviceAddress;
        Item.transform.Find("Text").GetComponent<Text>().text = "名称：" + deviceName + "\n地址：" + deviceAddress;

        Item.transform.SetParent(DeviceList, false);
        // The shared ToggleGroup allows at most one device to be selected at a time.
        Item.GetComponent<Toggle>().group = DeviceList.GetComponent<ToggleGroup>();
    }
    /// <summary>
    /// 连接设备
    /// </summary>
    public void Conn()
    {
        string DeviceName = string.Empty;
        string Address = string.Empty;
        //找到选中的设备
        for (int i = 0; i < DeviceList.childCount; i++)
        {
            Toggle item = DeviceList.GetChild(i).GetComponent<Toggle>();
            // The first toggle that is on wins.
            if (item.isOn)
            {
                Address = item.name;
                break;
            }
        }
        if (Address != string.Empty)
        {
            SeachBtn.SetActive(false);
            SeachLoading.SetActive(true);
            SeachLoading.transform.Find("Text").GetComponent<Text>().text = "正在连接打印机...";
            ConnBtn.interactable = false;
            // The address comes from an item name that AddDeviceItem set from a Devices key, so
            // this lookup finds it.
            DeviceName = Devices[Address];
            // Discovery is cancelled before the connection is opened.
            blueToothManage.CancelSeachBlueTooth();
            // OpenPrint also caches the name and address, which ConnPrinterResult later displays.
            blueToothManage.OpenPrint(DeviceName, Address);
        }
        else
        {
            UguiMessageBox.Show("提示", "请选择要连接的设备");
        }
    }
    /// <summary>
    /// 取消搜索
    /// </summary>
    public void SeachCancel()
    {
        SeachWindows.SetActive(false);
        SetWindows.SetActive(true);
        SeachBtn.SetActive(true);
        SeachLoading.SetActive(false);
        //将在连接成功时还原的参数还原
        SeachLoading.transform.Find("Text").GetComponent<Text>().text = "搜索中...";
        ConnBtn.interactable = true;
        blueToothManage.CancelSeachBlueTooth();
    }

    /// <summary>
    /// 连接结果
    /// </summary>
    /// <param name="Result"></param>
    void ConnPrinterResult(string Result)
    {
        ResultMessage resultMessage = JsonUtility.FromJson<ResultMessage>(Result);
        // This UI reset runs for every result, so a failed attempt leaves the search window usable
        // again.
        ConnBtn.interactable = true;
        SeachBtn.SetActive(true);
        SeachLoading.SetActive(false);
        //将在连接成功时还原的参数还原
        SeachLoading.transform.Find("Text").GetComponent<Text>().text = "搜索中...";
        switch (resultMessage.mCode)
        {
            //连接成功
            case "ConnSuccess":
                //跳转到设置窗口
                SeachCancel();
                //刷新ui显示
                UguiNoticeBox.Show("打印机连接成功");
                // Shows the values cached by OpenPrint when the connection was requested.
                ConnDeviceText.text = blueToothManage.LastDeviceName + "\n" + blueToothManage.LastDeviceAddress;
                PrintSubmitBtn.interactable = true;
                break;
            case "ConnFailed":
                UguiMessageBox.Show("提示", "打印机连接失败，请重试");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 蓝牙连接状态结果
    /// </summary>
    /// <param name="Result"></param>
    void BlueConnStateResult(string Result)
    {
        ResultMessage resultMessage = JsonUtility.FromJson<ResultMessage>(Result);
        switch (resultMessage.mCode)
        {
            //蓝牙断开连接时
            case "DisConn":
                // After a disconnect, printing stays disabled until the next ConnSuccess.
                ConnDeviceText.text = "未连接";
                PrintSubmitBtn.interactable = false;
                break;
        }
    }

    /// <summary>
    /// 显示搜索窗口
    /// </summary>
    public void ShowSeachWidows()
    {
        SetWindows.SetActive(false);
        SeachWindows.SetActive(true);

        // Opening the search window starts discovery immediately.
        StartBlueToothSeach();
    }

    /// <summary>
    /// 增加减少按钮
    /// </summary>
    /// <param name="Btn"></param>
    public void NumberChange(Button Btn)
    {

        if (NumberInputField.text != string.Empty)
        {
            int Number = int.Parse(NumberInputField.text);

            // The button's GameObject name picks the action; any other name leaves the number
            // unchanged but still refreshes the Minus state.
            switch (Btn.name)
            {
                case "Add":
                    Number++;
                    break;
                // For example, 2 with Minus gives 1 and disables Minus, while 1 with Minus stays
                // 1.
                case "Minus":
                    if (Number > 1)
                        Number--;
                    break;
            }
            //限制减少按钮是否可以使用
            MinusBtn.interactable = Number > 1;
            NumberInputField.text = Number.ToString();
        }
    }
    /// <summary>
    /// 输入框编辑结束时调用
    /// </summary>
    /// <param name="IField"></param>
    public void NumberInputFieldEdit(InputField IField)
    {
        // Only "0" and empty text are replaced with 1; any other text, including "1", re-enables
        // Minus.
        if (IField.text == "0" || IField.text == string.Empty)
        {
            IField.text = "1";
            MinusBtn.interactable = false;
        }
        else
        {
            MinusBtn.interactable = true;
        }
    }
    /// <summary>
    /// 选择打印文本编码类型
    /// </summary>
    /// <param name="Tog"></param>
    public void CodeTypeChange(Toggle Tog)
    {
        if (Tog.isOn)
        {
            // The selected toggle's GameObject name becomes the type, so toggle names must match
            // the values PrintSumbit tests, such as "TSPL".
            PrintCodeType = Tog.name;
        }
    }

    /// <summary>
    /// 提交打印
    /// </summary>
    public void PrintSumbit()
    {
        // The printer is queried before each job: 0 means ready, -1, -2 and -3 show the messages
        // below, and any other value does nothing.
        int PintState = blueToothManage.GetPrintState();
        switch (PintState)
        {
            case 0:
                // The texture is packed at threshold 128, Base64 encoded, and sent with the copy
                // count from the input field.
                if (PrintCodeType == "TSPL")
                    blueToothManage.PrintBitmap(PrintTexture.width, PrintTexture.height, Convert.ToBase64String(convertToBMW(PrintTexture, 128)), int.Parse(NumberInputField.text));
                else
                {
                }
                break;
            case -1:
                UguiMessageBox.Show("提示", "打印机缺纸");
                break;
            case -2:
                UguiMessageBox.Show("提示", "请关闭打印机纸仓盖");
                break;
            case -3:
                UguiMessageBox.Show("提示", "打印机未知错误");
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 清除列表
    /// </summary>
    /// <param name="List"></param>
    void ClearList(RectTransform List)
    {
        for (int i = 0; i < List.childCount; i++)
        {
            // Destroy takes effect only at the end of the frame.
            Destroy(List.GetChild(i).gameObject);
        }
        // Detaching at once empties the list right away, so items added in the same frame are not
        // counted alongside ones still waiting to be destroyed.
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 简介提示框
    /// </summary>
    /// <param name="Message"></param>
    public void NoticeBox(string Message)
    {
        UguiNoticeBox.Show(Message);
    }
    /// <summary>
    /// 对话框提示框
    /// </summary>
    /// <param name="Message"></param>
    public void MessageBox(string Message)
    {
        UguiMessageBox.Show("提示", Message);
    }

    //关闭
    public void Close()
    {
        // Only the connection is closed; the static manager and its last address survive, so the
        // next window's Start can reconnect.
        if (blueToothManage.IsConn)
        {
            blueToothManage.CloseConn();
        }
        Destroy(gameObject);
    }

    #region Print文件包含的方法

    /// <summary>
    /// 将提供的Texture2D转为BMW格式
    /// </summary>
    /// <param name="tex"></param>
    /// <param name="concentration">浓土度 取值范围0至255 建议值128</param>
    /// <returns></returns>
    public static byte[] convertToBMW(Texture2D tex, int concentration)
    {
        // A threshold out of range, including 0 and 255, falls back to 128.
        if (concentration <= 0 || concentration >= 255)
        {
            concentration = 128;
        }
        int width = tex.width;//宽
        // Width is truncated to whole bytes: for width 100 there are 12 bytes per row, and pixels
        // 96 to 99 are dropped.
        int bytesPerRow = width / 8; //每行8像素位
        int height = tex.height;//高
        Color32 tempColor32 = new Color32();
        byte[] bmw = new byte[(width / 8) * height];
        int[] grayPoint = new int[8];
        int gray;

        // GetPixel row 0 is the bottom of the texture, so rows are written bottom first.
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < bytesPerRow; x++)
            {
                for (int i = 0; i < 8; i++)
                {
                    tempColor32 = tex.GetPixel(x * 8 + i, y);
                    //计算灰度
                    gray = (int)Mathf.Floor((float)tempColor32.r * 0.299f + (float)tempColor32.g * 0.587f + (float)tempColor32.b * 0.114f);
                    //如果是小于浓度 为黑0 大于浓度为白1 tsc标签打印机
                    if (gray <= concentration)
                    {
                        gray = 0;
                    }
                    else
                    {
                        // Pure white gives gray 255 and bit 1; pure black gives 0 and bit 0.
                        gray = 1;
                    }
                    grayPoint[i] = gray;
                }
                // Pixel x*8 lands in the lowest bit and pixel x*8+7 in the highest.
                byte packedByte = (byte)(grayPoint[7] * 128 + grayPoint[6] * 64 + grayPoint[5] * 32
                         + grayPoint[4] * 16 + grayPoint[3] * 8 + grayPoint[2] * 4 + grayPoint[1] * 2 + grayPoint[0]);
                // Bytes are stored right to left, which together with the bit order above mirrors
                // each row: for width 16, pixel 0 becomes the lowest bit of byte 1, the last
                // position in most-significant-bit-first order.
                bmw[bytesPerRow * y + (bytesPerRow - 1 - x)] = packedByte;
            }
        }
        return bmw;
    }

    /// <summary>
    /// 将提供的Texture2D转为ESC位图打印数据
    /// </summary>
    /// <param name="tex"></param>
    /// <returns></returns>
    public static byte[] draw2PxPoint(Texture2D tex)
    {
        // Room for whole 24-dot bands plus 1000 spare bytes; for 384x50 that is ceil(50/24)=3
        // bands, 384*72/8=3456, plus 1000 = 4456.
        int DATA_MAX_SIZE = (tex.width * Mathf.CeilToInt(tex.height / 24f) * 24) / 8 + 1000;
        byte[] data = new byte[DATA_MAX_SIZE];
        int length = 0;

        // ESC 3 0 sets line spacing to 0, so the bands print without gaps.
        data[length++] = 27;
        data[length++] = 51;
        data[length++] = 0;


        int[] bits = new int[8];

        // The float comparison covers a partial last band: height 50 gives j = 0, 1 and 2, and
        // band 2 reads rows 48 to 71.
        for (int j = 0; j < tex.height / 24f; j++)
        {

            // ESC *!nL nH 设置位图模式

            data[length++] = 27;

            data[length++] = 42;

            // Mode 33 is 24-dot double density, three bytes per column.
            data[length++] = 33;

            // Width is split into low and high bytes: 384 gives nL 128 and nH 1.
            data[length++] = (byte)(tex.width % 256); //nL

            data[length++] = (byte)(tex.width / 256); //nH

            //对于每一列, 像素模式是 24 位

            for (int i = tex.width - 1; i >= 0; i--)
            {

                // Columns run from the rightmost texture column leftward, and each column gives
                // three bytes covering the band's 24 rows.
                for (int k = 0; k < 3; k++)
                {

                    for (int bit = 0; bit < 8; bit++)
                    {


                        Color32 tempColor32 = tex.GetPixel(i, j * 24 + k * 8 + bit);
                        int gray = (int)Mathf.Floor((float)tempColor32.r * 0.299f + (float)tempColor32.g * 0.587f + (float)tempColor32.b * 0.114f);
                        // Here dark pixels set a bit, the opposite polarity of convertToBMW.
                        if (gray < 128)
                        {
                            bits[bit] = 1;
                        }
                        else
                        {
                            bits[bit] = 0;
                        }
                    }

                    // The lowest row of each 8-row group goes into the highest bit.
                    data[length] = (byte)(bits[0] * 128 + bits[1] * 64 + bits[2] * 32 + bits[3] * 16 + bits[4] * 8 + bits[5] * 4 + bits[6] * 2 + bits[7]);

                    length++;
                }
            }

            // A line feed prints the band, and with zero spacing the next band follows directly.
            data[length++] = 10;

        }

        // The whole buffer is returned, and bytes after the last line feed stay zero; for 384x50,
        // 3477 of the 4456 bytes are used.
        return data;

    }



    #endregion
}
