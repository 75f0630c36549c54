public class ResultMessage
{
    /// <summary>
    /// 返回的结果代码
    /// </summary>
    public string mCode;
    /// <summary>
    /// 返回的设备名
    /// </summary>
    public string deviceName;
    /// <summary>
    /// 返回的设备地址
    /// </summary>
    public string deviceAddress;
}
