using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// 产品购物车：产品编号保存在用户目录的 ShopCar.txt，显示列表
/// </summary>
public class ShopCarController : MonoBehaviour
{
    public Text ListText;                           //购物车列表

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
        List<string> Ids = LoadIds().FindAll(id => GlobalClass.ProductDictionary.ContainsKey(id));
        string text = Ids.Count == 0 ? "购物车是空的" : string.Empty;
        foreach (string id in Ids)
        {
            text += GlobalClass.ProductDictionary[id].Name + "\n";
        }
        ListText.text = text;
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
