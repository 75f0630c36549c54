/*
 * Drives a paged five-column product grid: AdaptiveScreen fits the number of rows to the available
 * height and sets pageItems, SetPageOrItems fills the item slots from ShopData in a coroutine, and
 * the page animations slide the list sideways before invoking the caller's completion callback.
 * Product images are downloaded once into the app temp folder and loaded from there as sprites.
 * Clicking an item or its favorite toggle posts a form to GlobalClass.NetworkApi and reacts to the
 * reply. The IsSetItems flag is shared by the fill coroutine, ClearItem and Favorite so that
 * toggles changed by code send no favorite request.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using System.Collections.Generic;
using DG;
using DG.Tweening;
public class ShopPage : PageListBase
{
    

    public string ImageNetUrl;

    /// <summary>
    /// True while slot widgets are being set from code; Favorite returns immediately while it is
    /// set.
    /// </summary>
    private bool IsSetItems;

    public float MaxSpacingY = 40;
    public override void AdaptiveScreen()
    {
        GridLayoutGroup listGridLayoutGroup = List.GetComponent<GridLayoutGroup>();
        // Available height is the scaled canvas height minus this panel's top and bottom insets
        // and a fixed 60-unit margin; it is raised to at least one cell so row is never 0.
        float Height = UICanvesScaler.GetScaleHeight() - 
            Mathf.Abs(GetComponent<RectTransform>().offsetMax.y) - 
            Mathf.Abs(GetComponent<RectTransform>().offsetMin.y) - 60f;
        if (Height < listGridLayoutGroup.cellSize.y)
        {
            Height = listGridLayoutGroup.cellSize.y;
        }
        int row = Mathf.FloorToInt(Height / listGridLayoutGroup.cellSize.y);
        float GridLayoutSpacingY = 0;
        if (row > 1)
        {
            // Example: height 590 with cells 150 tall gives 3 rows; with padding 10 top and bottom
            // the leftover 590-450-20=120 splits into 2 gaps of 60, which MaxSpacingY then caps at
            // 40. A single row keeps spacing 0.
            GridLayoutSpacingY = (Height - row * listGridLayoutGroup.cellSize.y -
                               listGridLayoutGroup.padding.top -
                               listGridLayoutGroup.padding.bottom) / (row - 1);
        }
        if (GridLayoutSpacingY > MaxSpacingY)
        {
            GridLayoutSpacingY = MaxSpacingY;
        }

        listGridLayoutGroup.spacing = new Vector2(listGridLayoutGroup.spacing.x, GridLayoutSpacingY);

        // The grid is always five columns wide, so 3 rows give 15 items per page.
        pageItems = row * 5;

        // List is sized to exactly hold five columns and the computed rows, using the spacing just
        // assigned.
        float w = 5 * listGridLayoutGroup.cellSize.x + 4 * listGridLayoutGroup.spacing.x +
                listGridLayoutGroup.padding.left + listGridLayoutGroup.padding.right;

        float h = row * listGridLayoutGroup.cellSize.y + (row - 1) * listGridLayoutGroup.spacing.y +
                listGridLayoutGroup.padding.top + listGridLayoutGroup.padding.bottom;

        List.sizeDelta = new Vector2(w, h);
    }

    public override void ClearItem(GameObject Item)
    {
        // The flag is raised while the toggle is reset, so a Favorite call triggered by that
        // change returns at its guard.
        IsSetItems = true;
        Item.name = "Object";
        Item.transform.Find("ProductImage").GetComponent<Image>().sprite = null;
        Item.transform.Find("Price").GetComponent<Text>().text = string.Empty;
        Item.transform.Find("ProductName").GetComponent<Text>().text = string.Empty;
        Item.transform.Find("Collection").GetComponent<Toggle>().isOn = false;
        Item.transform.Find("Collection/Text").GetComponent<Text>().text = "未收藏";
        Item.SetActive(false);
        IsSetItems = false;
    }

    public override void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        // Slides the list 1000 units left; the caller's Complete callback runs only after the
        // tween finishes. ProPageAnimation mirrors this to the right.
        List.GetComponent<RectTransform>().DOLocalMoveX(-1000f, AnimSpeed, false).OnComplete(()=> {

            Complete();

        });

    }

    public override void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        List.GetComponent<RectTransform>().DOLocalMoveX(1000f, AnimSpeed, false).OnComplete(() => {

            Complete();

        });
    }

    public override void SetPageOrItems(ArrayList Items)
    {
        // A fill still running is stopped before the new one starts, so two coroutines never write
        // the same slots; stopping by name works because the coroutine is also started by name.
        StopCoroutine("ISetProduct");
        StartCoroutine("ISetProduct", Items);
    }

    IEnumerator ISetProduct(ArrayList Items)
    {
        IsSetItems = true;

        // Items fill slots by index, so Items.Count must not exceed the number of GameObjectItems.
        for (int i = 0; i < Items.Count; i++)
        {
            Debug.Log("set:"+ IsSetItems);
            ShopData data = (ShopData)Items[i];

            GameObjectItems[i].transform.Find("Collection").GetComponent<Toggle>().isOn = data.Favorite;
            GameObjectItems[i].transform.Find("Collection/Text").GetComponent<Text>().text = data.Favorite ? "已收藏" : "未收藏";
            // The cache file is named by the last segment of ImagePath, so two paths ending in the
            // same file name share one cached image.
            string[] pathParts = data.ImagePath.Split('/');
            string FileName = pathParts[pathParts.Length - 1];
            string TempFilePath = GlobalClass.GetApp_Temp() + "/" + FileName;
            // Only missing files are downloaded; after a failed download nothing is written,
            // LoadSpritByPath then fails to read the file, logs it and the slot gets a null
            // sprite.
            if (!File.Exists(TempFilePath))
            {
                WWW NetWorkObject = new WWW(ImageNetUrl + data.ImagePath);
                yield return NetWorkObject;
                if (string.IsNullOrEmpty(NetWorkObject.error))
                {
                    File.WriteAllBytes(TempFilePath, NetWorkObject.bytes);
                }
            }
            GameObjectItems[i].transform.Find("ProductImage").GetComponent<Image>().sprite = ImageTool.LoadSpritByPath(TempFilePath);
            // The slot's name becomes the product id, which Item_Click and Favorite read back as
            // the id sent to the server.
            GameObjectItems[i].name = data.Id;
            GameObjectItems[i].transform.Find("Price").GetComponent<Text>().text = "<size=12>￥</size>" + data.Price;
            GameObjectItems[i].transform.Find("ProductName").GetComponent<Text>().text = data.Title;
            GameObjectItems[i].SetActive(true);
            // Waiting one frame per item spreads the work so the UI keeps updating while slots
            // fill in.
            yield return null;
        }

        if (ColliderGamgObject != null)
        {
            ColliderGamgObject.SetActive(false);
        }
        IsSetItems = false;

        // Runs after all slots are set, releasing assets no longer referenced.
        Resources.UnloadUnusedAssets();
    }

    public void Item_Click(GameObject Item)
    {
        // Action proCon with brand, user and the slot name as product id; on success the raw reply
        // text is passed to ShopDetails.
        WWWForm form = new WWWForm();
        form.AddField("a", "proCon");
        form.AddField("brandid", UserDataHelper.Brand);
        form.AddField("userid", UserDataHelper.User_Name);
        form.AddField("id", Item.name);
        WWW NetWorkObject = new WWW(GlobalClass.NetworkApi, form);
        UguiWaitingBox.Show("加载中...", NetWorkObject, (wwwResult) =>
        {
            UguiWaitingBox.Close();
            Debug.Log(wwwResult.text);
            if (string.IsNullOrEmpty(wwwResult.error))
            {
                ShopDetails.Init.Show(wwwResult.text);
            }
            else
            {
                UguiMessageBox.Show("提示", "加载失败，请重试");
            }

        });
    }

    public void Favorite(Toggle Tog)
    {
        Debug.Log(IsSetItems);
        if (IsSetItems)
        {
            return;
        }
        string id = Tog.transform.parent.name;

        // The toggle's parent is the item slot: its name is the product id and its position picks
        // the matching ShopData.
        ShopData data = (ShopData)Items[GetIndexInItems(Tog.transform.parent.gameObject)];
        WWWForm form = new WWWForm();
        form.AddField("userid", UserDataHelper.User_Name);
        form.AddField("pid", id);
        WWW NetWorkObject = null;

         new WWW(GlobalClass.NetworkApi, form);
        // The toggle has already changed when this runs: isOn true means add a favorite, false
        // means remove it.
        if (Tog.isOn)
        {
            form.AddField("a", "favorite");
            NetWorkObject = new WWW(GlobalClass.NetworkApi, form);
            UguiWaitingBox.Show("添加收藏", NetWorkObject, (WWWResult) =>
            {
                UguiWaitingBox.Close();
                Debug.Log(WWWResult.text);
                if (string.IsNullOrEmpty(WWWResult.error))
                {
                    // Replies are split on '*': code 1 means success, -1 carries a server message
                    // in the second field, and anything else is shown as a system error.
                    string[] backdata = WWWResult.text.Split('*');
                    switch (backdata[0])
                    {
                        case "1":
                            UguiNoticeBox.Show("添加到收藏");
                            Tog.transform.Find("Text").GetComponent<Text>().text = "已收藏";
                            data.Favorite = true;
                            break;
                        case "-1":
                            UguiMessageBox.Show("提示", backdata[1], UguiMessageButtonStyle.Ok);
                            // On failure the toggle is switched back with IsSetItems raised, so
                            // the revert itself sends no second request.
                            IsSetItems = true;
                            Tog.isOn = false;
                            IsSetItems = false;
                            break;
                        default:
                            UguiMessageBox.Show("提示", "系统错误", UguiMessageButtonStyle.Ok);
                            IsSetItems = true;
                            Tog.isOn = false;
                            IsSetItems = false;
                            break;
                    }
                }
                else
                {

                    UguiMessageBox.Show("提示", "添加失败，请重试");
                    IsSetItems = true;
                    Tog.isOn = false;
                    IsSetItems = false;
                }

            });
        }
        else
        {
            // Removal mirrors adding with action favoriteDel; on any failure the toggle is
            // switched back on.
            form.AddField("a", "favoriteDel");
            NetWorkObject = new WWW(GlobalClass.NetworkApi, form);
            UguiWaitingBox.Show("取消收藏", NetWorkObject, (WWWResult) =>
            {
                UguiWaitingBox.Close();
                Debug.Log(WWWResult.text);
                if (string.IsNullOrEmpty(WWWResult.error))
                {
                    string[] backdata = WWWResult.text.Split('*');
                    switch (backdata[0])
                    {
                        case "1":
                            UguiNoticeBox.Show("取消收藏成功");
                            Tog.transform.Find("Text").GetComponent<Text>().text = "未收藏";
                            data.Favorite = false;
                            break;
                        case "-1":
                            UguiMessageBox.Show("提示", backdata[1], UguiMessageButtonStyle.Ok);
                            IsSetItems = true;
                            Tog.isOn = true;
                            IsSetItems = false;
                            break;
                        default:
                            UguiMessageBox.Show("提示", "系统错误", UguiMessageButtonStyle.Ok);
                            IsSetItems = true;
                            Tog.isOn = true;
                            IsSetItems = false;
                            break;
                    }
                }
                else
                {

                    UguiMessageBox.Show("提示", "取消失败，请重试");
                    IsSetItems = true;
                    Tog.isOn = true;
                    IsSetItems = false;
                }

            });
        }
    }
}
