using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// 产品购物车：产品编号保存在用户目录的 ShopCar.txt，显示列表并可结算下单
/// </summary>
public class ShopCarController : MonoBehaviour
{
    public Text ListText;                           //购物车列表

    private List<string> Ids;

    private static string CarPath
    {
        get { return GlobalClass.GetUser_FilePath() + "/ShopCar.txt"; }
    }

    private static List<string> LoadIds()
    {
        return File.Exists(CarPath) ? new List<string>(File.ReadAllLines(CarPath)) : new List<string>();
    }

    public static void AddElement(string productId)
    {
        List<string> ids = LoadIds();
        if (!ids.Contains(productId))
        {
            ids.Add(productId);
            File.WriteAllLines(CarPath, ids);
        }
        UguiNoticeBox.Show("已添加到购物车");
    }

    public static void Show()
    {
        GameObject CarCanvas = (GameObject)Instantiate(Resources.Load("ShopCarCanvas"));
        CarCanvas.name = "ShopCarCanvas";
        CarCanvas.GetComponent<ShopCarController>().Refresh();
    }

    private void Refresh()
    {
        Ids = LoadIds().FindAll(id => GlobalClass.ProductDictionary.ContainsKey(id));
        string text = Ids.Count == 0 ? "购物车是空的" : string.Empty;
        foreach (string id in Ids)
        {
            text += GlobalClass.ProductDictionary[id].Name + "\n";
        }
        ListText.text = text;
    }

    public void Clear_Click()
    {
        File.Delete(CarPath);
        Refresh();
    }

    public void PayClick()
    {
        if (Ids.Count == 0)
        {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("a", "ordergetcode");
        form.AddField("username", UserDataHelper.User_Name);
        form.AddField("uuid", GlobalClass.MD5Encrypt(GlobalClass.GetDeviceId()));
        WWW www = new WWW(GlobalClass.NetworkApi, form);
        UguiWaitingBox.Show("处理中...", www, (ResultWWW) =>
        {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(ResultWWW.error))
            {
                string[] result = ResultWWW.text.Split('*');
                switch (result[0])
                {
                    case "-1":
                        UguiMessageBox.Show("提示", result[1]);
                        break;
                    case "1":
                        ItemOrderController.Show(Ids, result[1]);
                        break;
                }
            }
            else
            {
                UguiMessageBox.Show("提示", "服务器连接失败，请重试");
            }
        });
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
