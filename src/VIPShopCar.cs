using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// 商城购物车：列出当前用户购物车中的商品，并从购物车下单
/// </summary>
public class VIPShopCar : MonoBehaviour
{
    public RectTransform List;                      //购物车列表

    private List<VIPShopData> Rows = new List<VIPShopData>();

    public static void Show()
    {
        WWWForm Form = new WWWForm();
        Form.AddField("a", "shoppingList");
        Form.AddField("brandid", UserDataHelper.Brand);
        Form.AddField("userid", UserDataHelper.User_Name);
        WWW www = new WWW(GlobalClass.NetworkApi, Form);
        UguiWaitingBox.Show("加载中...", www, (wwwResult) =>
        {
            UguiWaitingBox.Close();
            if (!string.IsNullOrEmpty(wwwResult.error))
            {
                UguiMessageBox.Show("提示", "获取数据失败");
                return;
            }
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(wwwResult.text);
            XmlNodeList Xmls = xmlDoc.SelectNodes("note/xml");
            if (Xmls.Count == 0)
            {
                UguiMessageBox.Show("提示", "购物车中暂无商品");
                return;
            }
            GameObject CarCanvas = (GameObject)Instantiate(Resources.Load("VIPShopCarCanvas"));
            CarCanvas.name = "VIPShopCarCanvas";
            VIPShopCar Car = CarCanvas.GetComponent<VIPShopCar>();
            Car.StartCoroutine(Car.LoadRows(xmlDoc.SelectSingleNode("note/url").Attributes["src"].Value, Xmls));
        });
    }

    private IEnumerator LoadRows(string SrcUrl, XmlNodeList Xmls)
    {
        foreach (XmlNode Item in Xmls)
        {
            WWW Loader = new WWW(SrcUrl + Item.Attributes["src"].Value);
            yield return Loader;
            VIPShopData Data = new VIPShopData
            {
                Id = Item.Attributes["cid"].Value,
                Image = Loader.texture,
                Price = float.Parse(Item.Attributes["price"].Value),
                ZZPrice = float.Parse(Item.Attributes["zzprice"].Value),
                ZZText = Item.Attributes["contemt"].Value,
                Name = Item.Attributes["title"].Value,
                Sum = "1"
            };
            Rows.Add(Data);
            GameObject Row = (GameObject)Instantiate(Resources.Load("Shop/ShopCarBase"));
            Row.name = Data.Id;
            Row.transform.SetParent(List, false);
            Row.transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.CreatSprite(Data.Image);
            Row.transform.Find("ProductText").GetComponent<Text>().text = Data.Name + "\n价格：" + Data.Price.ToString("0.00") +
                "\n增值服务：" + Data.ZZText + "  " + Data.ZZPrice.ToString("0.00");
        }
    }

    /// <summary>从购物车结算</summary>
    public void PayClick()
    {
        WWWForm form = new WWWForm();
        form.AddField("a", "ordergetcode");
        form.AddField("username", UserDataHelper.User_Name);
        form.AddField("uuid", GlobalClass.MD5Encrypt(GlobalClass.GetDeviceId()));
        WWW www = new WWW(GlobalClass.NetworkApi, form);
        UguiWaitingBox.Show("处理中...", www, delegate(WWW ResultWWW)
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
                        ItemOrderController.Show(Rows, result[1], true);
                        Close();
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
