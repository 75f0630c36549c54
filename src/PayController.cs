using UnityEngine.Events;

/// <summary>
/// 支付：把支付参数交给支付SDK，提示结果并回调
/// </summary>
public static class PayController
{
    public static void Show(string payData, string encOrderId)
    {
        Show(payData, encOrderId, null);
    }

    /// <param name="callback">支付结果回调（订单号，是否成功）</param>
    public static void Show(string payData, string encOrderId, UnityAction<string, bool> callback)
    {
        bool success = PaySDK.Pay(payData);
        UguiMessageBox.Show("提示", success ? "支付成功" : "支付未完成");
        if (callback != null)
        {
            callback(encOrderId, success);
        }
    }
}
