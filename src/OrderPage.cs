/*
 * Fills a paged list of order rows and deletes orders through a network API. The list base
 * supplies the slot objects (GameObjectItems), the order data (Items) and the page size
 * (pageItems). AdaptiveScreen sets pageItems from the screen height, and SetPageOrItems fills the
 * slots by downloading each thumbnail in turn. Deleting goes through a confirm box, then a POST
 * request, then the base's DeleteItem. DeleteFirstItem and DeleteUpdateItems are the overrides
 * that clear or shift rows, and each slot's name holds its OrderId.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 界面列表管理--订单
/// </summary>
public class OrderPage : PageListBase
{
    /// <summary>
    /// 获取数据失败的文本显示
    /// </summary>
    public GameObject MessageText;
    /// <summary>
    /// 预览项目高度
    /// </summary>
    public float ItemHeight = 100f;
    /// <summary>
    /// Works out how many rows fit and how far apart they sit. Usable height is the scaled canvas
    /// height minus both vertical offsets of this panel and 80. Example: 1334 with offsets 100 and
    /// 50 leaves 1104, which gives 11 rows of 100 and, with zero padding, a gap of (1104 − 1100) /
    /// 10 = 0.4. Gaps are capped at 20.
    /// </summary>
    public override void AdaptiveScreen()
    {
        VerticalLayoutGroup listVerticalLayoutGroup = List.GetComponent<VerticalLayoutGroup>();

        float screenScaleHeight = UICanvesScaler.GetScaleHeight() - Mathf.Abs(base.GetComponent<RectTransform>().offsetMax.y) - Mathf.Abs(base.GetComponent<RectTransform>().offsetMin.y) - 80;

        //至少有一个条目
        if (screenScaleHeight < ItemHeight)
        {
            // Raising the height to one row keeps itemCount at least 1, so the page never has zero
            // slots.
            screenScaleHeight = ItemHeight;
        }

        //计算出可以放项目的个数
        int itemCount = Mathf.FloorToInt(screenScaleHeight / ItemHeight);

        //让条目间的空白间距平均
        float _spacing = 0;
        // With one row there is no gap to share, and skipping the division avoids dividing by
        // zero.
        if (itemCount > 1)
        {
            _spacing = (screenScaleHeight - itemCount * ItemHeight - listVerticalLayoutGroup.padding.top - listVerticalLayoutGroup.padding.bottom) / (itemCount - 1);
        }
        if (_spacing > 20)
        {
            _spacing = 20f;
        }
        listVerticalLayoutGroup.spacing = _spacing;
        pageItems = itemCount;
    }

    /// <summary>
    /// 收回Item到对象池
    /// </summary>
    /// <param name="Item"></param>
    public override void ClearItem(GameObject Item)
    {
        // The slot is reset and renamed so it no longer carries the removed order's id.
        Item.GetComponent<ManageOrderBase>().Clear();
        Item.SetActive(false);
        Item.name = "OrderBase";
    }

    public override void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        // Slides the list 900 units left over 0.3 s, and signals the caller only when the tween
        // ends.
        List.GetComponent<RectTransform>().DOLocalMoveX(-900f, 0.3f, false).OnComplete(delegate
        {
            Complete();
        });
    }

    public override void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        List.GetComponent<RectTransform>().DOLocalMoveX(900f, 0.3f, false).OnComplete(delegate
        {
            Complete();
        });
    }

    #region 创建项目

    public override void SetPageOrItems(ArrayList Items)
    {
        // Runs as a coroutine because each thumbnail download has to be awaited.
        StartCoroutine(CreatItems(Items));
    }

    /// <summary>
    /// 创建Item
    /// </summary>
    private IEnumerator CreatItems(ArrayList Items)
    {
        // The message stays visible while rows load, and the yield lets it render for a frame
        // first.
        MessageText.SetActive(true);
        yield return null;
        WWW LoadTexture = null;
        for (int i = 0; i < Items.Count; i++)
        {
            OrderData OD = (OrderData)Items[i];
            GameObjectItems[i].name = OD.OrderId;
            // Downloads are sequential, so n orders mean n waits in a row.
            LoadTexture = new WWW(OD.OrderMinImage);
            yield return LoadTexture;
            // A failed download still fills and shows the row, just with a null thumbnail.
            if (string.IsNullOrEmpty(LoadTexture.error))
            {
                Sprite spr = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 120, 90, true, true);
                GameObjectItems[i].GetComponent<ManageOrderBase>().SetOrderInformation(OD.OrderNumber, OD.OrderTime, OD.OrderWay, OD.OrderTotal, OD.OrderPay, OD.OrderState, OD.CustomerName, OD.CustomerPhone, OD.CustomerAddress, spr, OD.OrderBigImage);
            }
            else
            {
                GameObjectItems[i].GetComponent<ManageOrderBase>().SetOrderInformation(OD.OrderNumber, OD.OrderTime, OD.OrderWay, OD.OrderTotal, OD.OrderPay, OD.OrderState, OD.CustomerName, OD.CustomerPhone, OD.CustomerAddress, null, OD.OrderBigImage);
            }
            GameObjectItems[i].SetActive(true);
        }
        MessageText.SetActive(false);
        // The collider object is hidden only after every row is filled.
        ColliderGamgObject.SetActive(false);
        Resources.UnloadUnusedAssets();
    }
    #endregion

    #region 删除订单

    /// <summary>
    /// 删除订单
    /// </summary>
    /// <param name="Item"></param>
    public void DeleteOrder(GameObject Item)
    {
        UguiMessageBox.Show("提示", "您确定要删除该订单吗？", UguiMessageButtonStyle.OkAndCanel, delegate (UguiMessageButton Ubtn)
          {
              if (Ubtn == UguiMessageButton.Ok)
              {
                  DeleteNetOrder(Item);
              }
          });
    }

    /// <summary>
    /// 删除订单
    /// </summary>
    private void DeleteNetOrder(GameObject Item)
    {
        WWWForm Form = new WWWForm();
        Form.AddField("a", "orderdel");
        Form.AddField("id", Item.name);
        Form.AddField("username", UserDataHelper.User_Name);
        WWW DelOrder = new WWW(GlobalClass.NetworkApi, Form);
        UguiWaitingBox.Show("订单删除中...", DelOrder, delegate (WWW WWWResult)
       {
           UguiWaitingBox.Close();
           if (string.IsNullOrEmpty(WWWResult.error))
           {
               // The reply is '*'-separated. "1" means deleted, and "-1" carries a message in the
               // second field. Any other code shows nothing and keeps the row.
               string[] arry = WWWResult.text.Split('*');
               switch (arry[0])
               {
                   case "1":
                       UguiMessageBox.Show("提示", "删除成功");
                       DeleteItem(Item);
                       break;
                   case "-1":
                       UguiMessageBox.Show("提示", arry[1]);
                       break;
               }
           }
           else
           {
               UguiMessageBox.Show("提示", "网络连接错误");
           }
       });
    }
    #endregion

    #region 刷新项目
    /// <summary>
    /// 当删除页最前面的Item执行
    /// </summary>
    /// <param name="Item"></param>
    public override void DeleteFirstItem(GameObject Item)
    {
        ClearItem(Item);
    }

    /// <summary>
    /// 当删除页的时候刷新页面
    /// </summary>
    public override void DeleteUpdateItems(int index, int ItemsIndex)
    {
        // Fills each slot from the deleted one to the page end with the entry at ItemsIndex.
        // Example: pageItems 5, index 2, ItemsIndex 12, 14 entries. Slot 2 gets entry 12 and slot
        // 3 gets 13. Slot 4 finds 14 out of range, so it is cleared and the loop ends.
        for (int slot = index; slot < pageItems; slot++)
        {
            //判断数据库的项目是否已经全部加载到界面
            if (ItemsIndex < Items.Count)
            {
                if (slot < pageItems - 1)
                {
                    OrderData OD = (OrderData)Items[ItemsIndex];
                    GameObjectItems[slot].name = OD.OrderId;
                    // Rows move up one slot, so the thumbnail already in the next slot is reused
                    // instead of downloaded again.
                    Sprite spr = GameObjectItems[slot + 1].GetComponent<ManageOrderBase>().MinImage;
                    GameObjectItems[slot].GetComponent<ManageOrderBase>().SetOrderInformation(OD.OrderNumber, OD.OrderTime, OD.OrderWay, OD.OrderTotal, OD.OrderPay, OD.OrderState, OD.CustomerName, OD.CustomerPhone, OD.CustomerAddress, spr, OD.OrderBigImage);
                    GameObjectItems[slot].SetActive(true);
                }
                else
                {
                    // The last slot has no neighbour to borrow from, so its entry is downloaded.
                    StartCoroutine(IDeleteUpdateItems(ItemsIndex));
                }
            }
            else
            {
                ClearItem(GameObjectItems[slot]);
                break;
            }
            ItemsIndex++;
        }
    }

    private IEnumerator IDeleteUpdateItems(int ItemIndex)
    {
        ColliderGamgObject.SetActive(true);
        MessageText.SetActive(true);
        yield return null;
        OrderData OD = (OrderData)Items[ItemIndex];
        GameObjectItems[pageItems - 1].name = OD.OrderId;
        WWW LoadTexture = new WWW(OD.OrderMinImage);
        yield return LoadTexture;
        if (string.IsNullOrEmpty(LoadTexture.error))
        {
            // Scaled to 200 by 200 here, while CreatItems uses 120 by 90.
            Sprite spr = ImageTool.LoadSpritSelfZoomByPath(LoadTexture.texture, 200, 200, true, true);
            GameObjectItems[pageItems - 1].GetComponent<ManageOrderBase>().SetOrderInformation(OD.OrderNumber, OD.OrderTime, OD.OrderWay, OD.OrderTotal, OD.OrderPay, OD.OrderState, OD.CustomerName, OD.CustomerPhone, OD.CustomerAddress, spr, OD.OrderBigImage);
        }
        else
        {
            GameObjectItems[pageItems - 1].GetComponent<ManageOrderBase>().SetOrderInformation(OD.OrderNumber, OD.OrderTime, OD.OrderWay, OD.OrderTotal, OD.OrderPay, OD.OrderState, OD.CustomerName, OD.CustomerPhone, OD.CustomerAddress, null, OD.OrderBigImage);
        }
        GameObjectItems[pageItems - 1].SetActive(true);
        MessageText.SetActive(false);
        ColliderGamgObject.SetActive(false);
        Resources.UnloadUnusedAssets();
    }
    #endregion
}
