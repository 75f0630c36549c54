/*
 * Fills a scrolling list with the products of a saved plan and handles previewing and going back.
 * LoadProgramList starts a coroutine that reads the plan's ProgramList.xml through a file URL. For
 * each "product" element with a known id, it adds a row from a prefab, fills the row's texts and
 * thumbnail, and wires the thumbnail's click to ShowProduct. ShowProduct reads the product id back
 * from the row's name. When the list is built, the order window hides and the list window opens
 * with a scale pop; BackOrderWindows reverses this and empties the list.
 */
using DG.Tweening;
using System.Collections;
using System.Xml;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ProgramListController : MonoBehaviour
{
    public GameObject ProgramListWindows;
    public GameObject OrderWindows;
    public RectTransform ProgramList;

    /// 读取方案方法
    public void LoadProgramList(string dirPath)
    {
        string xmlpath = dirPath + "/ProgramList.xml";
        StartCoroutine(CreatPavingInformation(xmlpath));
    }

    /// 生成方案产品列表
    private IEnumerator CreatPavingInformation(string xmlpath)
    {
        UguiWaitingBox.Show("信息加载中...");

        // The old rows are removed first and the scroll is reset to the top before the new plan is
        // loaded.
        ClearList(ProgramList);
        ProgramList.anchoredPosition = new Vector2(0, 0);
        WWW xmlRequest = new WWW("file://" + GlobalClass.EscapeURL(xmlpath));
        yield return xmlRequest;
        if (string.IsNullOrEmpty(xmlRequest.error))
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.XmlResolver = null;
            xmldoc.LoadXml(xmlRequest.text);
            // Only "product" elements are listed, so a plan in the older "light" layout produces
            // an empty list.
            XmlNodeList nodes = xmldoc.SelectSingleNode("note").ChildNodes;
            WWW LoadTexture = null;
            // The counter advances for every product element, including ones whose id is unknown,
            // so numbers can skip; with an unknown second entry the rows read 1 and 3.
            int i = 1;
            foreach (XmlNode node in nodes)
            {
                if (node.Name == "product")
                {
                    string ProductId = node.Attributes["name"].Value.Split('*')[0];
                    if (GlobalClass.ProductDictionary.ContainsKey(ProductId))
                    {
                        ProductData data = GlobalClass.ProductDictionary[ProductId];
                        GameObject go = Instantiate(Resources.Load("Order/ProgramListBase")) as GameObject;
                        // The row is named after the product id because ShowProduct reads it from
                        // the thumbnail button's parent.
                        go.name = ProductId;
                        go.transform.SetParent(ProgramList, false);
                        go.transform.Find("Num/Text").GetComponent<Text>().text = i.ToString();
                        go.transform.Find("ProductType").GetComponent<Text>().text = data.ParentName;
                        go.transform.Find("ProductSize").GetComponent<Text>().text = data.Size;
                        go.transform.Find("ProductName").GetComponent<Text>().text = data.Name;
                        if (!string.IsNullOrEmpty(data.Price))
                        {
                            Text sizeText = go.transform.Find("ProductSize").GetComponent<Text>();
                            // A price, when present, is appended under the size as a second line.
                            sizeText.text += "\n价格(元)：" + data.Price;
                        }
                        LoadTexture = new WWW("file://" + GlobalClass.EscapeURL(data.Image));
                        // Thumbnails are loaded one at a time, with each row waiting for its
                        // image.
                        yield return LoadTexture;
                        if (string.IsNullOrEmpty(LoadTexture.error))
                        {
                            // If the image fails to load, the prefab's default sprite is kept.
                            go.transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 120, 120, true, true, false);
                        }
                        go.transform.Find("ProductImage").GetComponent<ButtonClick>().ButtonOnClick += ShowProduct;
                    }
                    i++;
                }
            }
        }
        else
        {
            Debug.Log(xmlRequest.error);
        }
        Resources.UnloadUnusedAssets();
        OrderWindows.SetActive(false);
        ProgramListWindows.SetActive(true);
        UguiWaitingBox.Close();
        // Pops the window to 1.1 scale over 0.3 seconds and then settles it to 1 over 0.1 seconds.
        ProgramListWindows.GetComponent<RectTransform>().DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.3f).OnComplete(delegate ()
        {
            ProgramListWindows.GetComponent<RectTransform>().DOScale(Vector3.one, 0.1f);
        });
    }

    /// 清空
    private void ClearList(RectTransform List)
    {
        // Destroy is deferred until the end of the frame, so childCount and the indices stay
        // stable while this loop runs.
        for (int i = 0; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        // Detaching empties the container at once, so rows added in the same frame are not counted
        // with the ones being destroyed.
        List.DetachChildren();
        Resources.UnloadUnusedAssets();
    }

    /// 获取方案类型
    private string GetTypeFromProduct(string parentid)
    {
        string typename = string.Empty;
        foreach (XmlNode node in GlobalClass.ProductMenuNodes)
        {
            if (node.Attributes["tid"].Value == parentid)
            {
                if (node.Attributes["parentid"].Value == "6")
                {
                    typename = node.Attributes["title"].Value;
                    break;
                }
                else
                {
                    typename = GetTypeFromProduct(node.Attributes["parentid"].Value);
                    break;
                }
            }
        }
        return typename;
    }

    /// 显示预览产品
    private void ShowProduct(Button Btn)
    {
        // The id comes from the row name set in CreatPavingInformation, which relies on
        // ProductImage being a direct child of the row.
        string productId = Btn.transform.parent.name;
        if (GlobalClass.ProductDictionary.ContainsKey(productId))
        {
            ProductData data = GlobalClass.ProductDictionary[productId];
            string productName = data.Name;
            string productSize = data.Size;
            string productInformation = string.Empty;
            // Name and size are each added only when present, separated by spaces, so one of them
            // can appear alone.
            if (!string.IsNullOrEmpty(productName))
            {
                productInformation = "产品名称：" + productName + "        ";
            }
            if (!string.IsNullOrEmpty(productSize))
            {
                productInformation += "产品尺寸：" + productSize;
            }
            string Url = "file://" + GlobalClass.EscapeURL(data.BigImage);
            uguiShowProduct.Show(Url, productInformation);
        }
    }

    /// 退回方案预选页面
    public void BackOrderWindows()
    {
        // Pops the window to 1.1 over 0.1 seconds, then shrinks it to zero over 0.3 seconds. The
        // window is deactivated, the rows are cleared and the order window is shown only after the
        // shrink completes.
        ProgramListWindows.GetComponent<RectTransform>().DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.1f).OnComplete(delegate ()
        {
            ProgramListWindows.GetComponent<RectTransform>().DOScale(Vector3.zero, 0.3f).OnComplete(delegate ()
            {
                ProgramListWindows.SetActive(false);
                ClearList(ProgramList);
                OrderWindows.SetActive(true);
                Resources.UnloadUnusedAssets();
            });
        });
    }
}
