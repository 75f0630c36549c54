/*
 * Fills a page of pooled product items and keeps the set of chosen product ids across pages and
 * searches. SetPageOrItems starts a coroutine that loads each product image from disk into the
 * next free item and names that item after the product Id. Select_Click then uses that name as the
 * key in SelectProduts, with SelectCount as the cap. AllSelect and AllCancel switch the toggles of
 * the visible items.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine.UI;
using DG.Tweening;


public class SelectProductPage : PageListBase
{
    /// <summary>
    /// 选择的产品
    /// </summary>
    public Hashtable SelectProduts = new Hashtable();
    /// <summary>
    /// A value of -1 means no limit. Any other value caps how many ids SelectProduts may hold.
    /// </summary>
    public int SelectCount = -1;
    public Text SelectCountText;
    /// <summary>
    /// True while SetProduct is filling items, so the toggle states it sets there cannot add ids to
    /// the selection or remove them.
    /// </summary>
    bool IsLoadPage;

    public override void ClearItem(GameObject Item)
    {
        Item.SetActive(false);
        Item.name = "ProductBase";
        Item.transform.Find("ProductImage").GetComponent<Image>().sprite = null;
        Item.transform.Find("ProductName").GetComponent<Text>().text = string.Empty;
        Item.GetComponent<Toggle>().isOn = false;
    }
    public override void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        // Both page animations slide List 800 units left or right over 0.3 s and signal Complete
        // only when the tween ends.
        List.GetComponent<RectTransform>().DOLocalMoveX(-800, 0.3f).OnComplete(() =>
        {
            Complete();
        });
    }
    public override void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        List.GetComponent<RectTransform>().DOLocalMoveX(800, 0.3f).OnComplete(() =>
        {
            Complete();
        });
    }
    public override void SetPageOrItems(ArrayList Items)
    {
        StartCoroutine(SetProduct(Items));
    }
    IEnumerator SetProduct(ArrayList templist)
    {
        IsLoadPage = true;
        yield return null;
        WWW imageRequest = null;
        int pindex = 0;
        for (int i = 0; i < templist.Count; i++)
        {
            ProductData temp = (ProductData)templist[i];
            imageRequest = new WWW("file://" + GlobalClass.EscapeURL(temp.Image));
            yield return imageRequest;
            if (string.IsNullOrEmpty(imageRequest.error))
            {
                // Restores each tick from SelectProduts, so a product chosen on an earlier page or
                // in an earlier search shows as selected again.
                if (SelectProduts.Contains(temp.Id))
                {
                    GameObjectItems[pindex].transform.GetComponent<Toggle>().isOn = true;
                }
                else
                {
                    GameObjectItems[pindex].transform.GetComponent<Toggle>().isOn = false;
                }
                // pindex advances only when the image loaded, so a product whose file fails is
                // skipped and the next product takes its slot. With five products and the second
                // failing, only items 0 to 3 are filled.
                GameObjectItems[pindex].transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritSelfZoomByPath(imageRequest.texture, 168, 168, true, true, false);
                // The item's name becomes the product Id, which Select_Click uses as the selection
                // key. ClearItem later sets it back to "ProductBase".
                GameObjectItems[pindex].name = temp.Id;
                GameObjectItems[pindex].transform.Find("ProductName").GetComponent<Text>().text = "编号：" + temp.Name;
                GameObjectItems[pindex].SetActive(true);
                pindex++;
            }
            imageRequest.Dispose();
        }
        imageRequest = null;
        ColliderGamgObject.SetActive(false);
        Resources.UnloadUnusedAssets();
        IsLoadPage = false;
    }
    /// <summary>
    /// 点击选择产品，产品名称为产品编号
    /// </summary>
    /// <param name="Tog"></param>
    public void Select_Click(Toggle Tog)
    {
        if (IsLoadPage)
        {
            return;
        }
        if (Tog.isOn)
        {
            // Ticking an id that is already held changes nothing, so repeated events cannot add a
            // duplicate.
            if (!SelectProduts.Contains(Tog.name))
            {
                if (SelectCount == -1)
                {
                    SelectProduts.Add(Tog.name, null);
                }
                else
                {
                    // With SelectCount 2 and two ids already held, ticking a third item turns that
                    // toggle back off and shows the limit notice instead.
                    if (SelectProduts.Count < SelectCount)
                    {
                        SelectProduts.Add(Tog.name, null);
                    }
                    else
                    {
                        Tog.isOn = false;
                        UguiNoticeBox.Show("最多可选择" + SelectCount + "款产品");
                    }
                }
            }
        }
        else
        {
            if (SelectProduts.Contains(Tog.name))
            {
                SelectProduts.Remove(Tog.name);
            }
        }
        // Runs after every click, including refused ones, so the label always shows the current
        // size of the table.
        SelectCountText.text = "已选" + SelectProduts.Count + "款产品";
    }

    /// <summary>
    /// 全选
    /// </summary>
    public void AllSelect()
    {
        for (int i = 0; i < List.childCount; i++)
        {
            // Stops once the table holds SelectCount ids. With -1 the count never matches, so
            // every visible unticked item is switched on.
            if(SelectProduts.Count == SelectCount)
            {
                break;
            }
            // Inactive children are slots that ClearItem has reset, so they are skipped.
            if(List.GetChild(i).gameObject.activeSelf && !List.GetChild(i).GetComponent<Toggle>().isOn)
            {
                List.GetChild(i).GetComponent<Toggle>().isOn = true;
            }
        }
    }
    /// <summary>
    /// 取消
    /// </summary>
    public void AllCancel()
    {
        for (int i = 0; i < List.childCount; i++)
        {
            // Only the items on the current page are touched. This method never removes ids held
            // in SelectProduts directly.
            if (List.GetChild(i).gameObject.activeSelf && List.GetChild(i).GetComponent<Toggle>().isOn)
            {
                List.GetChild(i).GetComponent<Toggle>().isOn = false;
            }
        }
    }
}
