/*
 * Runs a slide-in product picker. A static Show loads the ProductViewerCanvas prefab and sets
 * either an exclusion table or a selection limit. Start slides the window in and builds the series
 * menu. Menu clicks and the search box build lists from GlobalClass.ProductDictionary and hand
 * them to PList, which keeps track of the chosen items. AddProduct collects the chosen ids, passes
 * them to the callback, and slides the window out before destroying it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;


public class ProductViewer : MonoBehaviour
{
    public SelectProductPage PList;
    public NavigationMenu Menu;
    public RectTransform Windows;
    UnityAction<ArrayList> CallBack;
    /// <summary>
    /// Keys are product Ids that are left out of both the series lists and the search results. The
    /// table is empty unless the first Show overload replaces it.
    /// </summary>
    Hashtable excludedProducts = new Hashtable();
    
    /// <summary>
    /// 选择产品，可继续选择指定的颜色
    /// </summary>
    /// <param name="ToruleoutProduct">需要排除的产品</param>
    public static void Show(Hashtable ToruleoutProduct, UnityAction<ArrayList> callback)
    {
        // This overload sets no limit, so PList.SelectCount keeps its default of -1 and any number
        // of products may be chosen.
        GameObject s = Instantiate(Resources.Load("ProductViewerCanvas")) as GameObject;
        s.GetComponent<ProductViewer>().excludedProducts = ToruleoutProduct;
        s.GetComponent<ProductViewer>().CallBack = callback;
    }
    /// <summary>
    /// 选择产品
    /// </summary>
    /// <param name="SelectCount">最多选择数量</param>
    public static void Show(int SelectCount, UnityAction<ArrayList> callback)
    {
        GameObject s = Instantiate(Resources.Load("ProductViewerCanvas")) as GameObject;
        s.GetComponent<ProductViewer>().PList.SelectCount = SelectCount;
        s.GetComponent<ProductViewer>().CallBack = callback;
    }
    void Start()
    {
        StartCoroutine(IStart());
    }
    IEnumerator IStart()
    {
        // Waits one frame, then tweens the window to y 0 over 0.3 s. The menu is built only after
        // the slide finishes.
        yield return null;
        Windows.DOAnchorPosY(0, 0.3f).OnComplete(() =>
        {
            Menu.Initialize(GlobalClass.ProductMenuNodes, "6");
        });
    }
    public void MenuStart(NavigationMenu navigation)
    {
        StartCoroutine(GetProduct(navigation.FristSelectMenuId));
    }
    public void MenuClick(NavigationMenu navigation)
    {
        StartCoroutine(GetProduct(navigation.SelectMenuId));
    }
    IEnumerator GetProduct(string parentid)
    {
        ArrayList products = new ArrayList();
        foreach (string k in GlobalClass.ProductDictionary.Keys)
        {
            ProductData temp = GlobalClass.ProductDictionary[k];
            // Scans the whole dictionary on every click. A product is listed when its ParentId
            // equals the menu id and its Id is not in the exclusion table.
            if (temp.ParentId == parentid && !excludedProducts.Contains(temp.Id))
            {
                products.Add(temp);
            }
        }
        // The list is set even when it is empty, so an empty series clears the previous page
        // before the notice appears.
        PList.SetItems(products);
        yield return null;
        if (products.Count == 0)
        {
            UguiMessageBox.Show("提示", "该系列暂无产品", UguiMessageButtonStyle.Ok);
        }
    }
    /// <summary>
    /// 搜索产品
    /// </summary>
    public void SelectProduct(InputField SelectText)
    {
        if (SelectText.text != string.Empty)
        {
            StartCoroutine(GetSelectProduct(SelectText.text));
        }
    }
    IEnumerator GetSelectProduct(string SelectText)
    {
        yield return null;
        ArrayList products = new ArrayList();
        foreach (string k in GlobalClass.ProductDictionary.Keys)
        {
            ProductData temp = GlobalClass.ProductDictionary[k];
            // Matching is a case-insensitive substring test on Name, so a search for "ab" finds
            // "XAB-1".
            if (temp.Name.ToUpper().Contains(SelectText.ToUpper()) && !excludedProducts.Contains(temp.Id))
            {
                products.Add(temp);
            }
        }
        // When nothing matches, the previous list stays on screen and only the message is shown.
        if (products.Count == 0)
        {
            UguiMessageBox.Show("提示", "没有搜索到符合条件的产品！", UguiMessageButtonStyle.Ok);
        }
        else
        {
            PList.SetItems(products);
        }
        Resources.UnloadUnusedAssets();
    }
    public void AddProduct()
    {
        if (PList.SelectProduts.Count > 0)
        {
            ArrayList selectproduct = new ArrayList();
            // The keys are item names, which SetProduct sets to product Ids. Hashtable enumeration
            // order is unspecified, so the callback's list need not follow the order of the
            // clicks.
            foreach (DictionaryEntry dict in PList.SelectProduts)
            {
                selectproduct.Add(dict.Key);
            }
            if (CallBack != null)
            {
                CallBack.Invoke(selectproduct);
            }
            CloseWindows();
        }
        else
        {
            UguiMessageBox.Show("提示", "请选择要添加的产品");
        }
    }
    public void CloseWindows()
    {
        // Slides the window to y 700 over 0.3 s and destroys the whole canvas when the tween ends.
        Windows.DOAnchorPosY(700, 0.3f).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }
}
