using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 短暂提示，显示约2秒后自动关闭
/// </summary>
public class UguiNoticeBox : MonoBehaviour
{
    public Text Message;                            //提示信息

    public static void Show(string message)
    {
        GameObject NoticeCanvas = (GameObject)Instantiate(Resources.Load("NoticeBoxCanvas"));
        NoticeCanvas.name = "NoticeBoxCanvas";
        NoticeCanvas.GetComponent<UguiNoticeBox>().Message.text = message;
        Destroy(NoticeCanvas, 2f);
    }
}
