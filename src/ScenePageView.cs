/*
 * Fills a pooled page of scene items and handles their clicks. SetPageOrItems restarts the
 * ILoadItems coroutine, which binds each SceneData to a pooled SceneItem one per frame, ticks its
 * favorite toggle, and derives its download state from the local file and the DownSceneController
 * queue. Clicks then open a downloaded scene through CallBack, queue a download, delete a file,
 * toggle a favorite, or show a large preview cached in the temp folder. The Type string, set by
 * the viewer before items load, decides whether deleting or unfavoriting removes the item from the
 * page or only changes its state.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ScenePageView : PageListBase
{
    /// <summary>
    /// Receives the scene id and the texture loaded from the scene file when a downloaded item is
    /// opened.
    /// </summary>
    public UnityAction<string, Texture2D> CallBack;

    /// <summary>
    /// True while ILoadItems is binding items, so that favorite toggles set by code are not taken
    /// as user edits in Collection_ValueChange.
    /// </summary>
    private bool IsSetItems = false;

    public string Type=string.Empty;

    public override void ClearItem(GameObject Item)
    {
        Item.GetComponent<SceneItem>().Clear();
    }

    public override void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        // Slides the list 1000 units to the left and reports completion only when the tween ends,
        // so new content is swapped in after the move.
        List.GetComponent<RectTransform>().DOLocalMoveX(-1000, AnimSpeed).OnComplete(() =>
          {
              Complete.Invoke();
          });
    }

    public override void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        List.GetComponent<RectTransform>().DOLocalMoveX(1000, AnimSpeed).OnComplete(() =>
        {
            Complete.Invoke();
        });
    }

    public override void SetPageOrItems(ArrayList Items)
    {
        // Stopping by name works because the coroutine is also started by name, so a newer item
        // list cancels a half-finished binding pass.
        StopCoroutine("ILoadItems");
        StartCoroutine("ILoadItems", Items);
    }

    private IEnumerator ILoadItems(ArrayList Items)
    {
        IsSetItems = true;
        DownSceneController.Init.SceneList = List;
        DownSceneController.Init.DownSceneItem = null;
        for (int i = 0; i < Items.Count; i++)
        {
            SceneData temp = (SceneData)Items[i];
            SceneItem _Item = GameObjectItems[i].GetComponent<SceneItem>();
            _Item.Data = temp;
            // Because IsSetItems is true, the change event this fires leaves the favorites
            // untouched.
            _Item.Collection.isOn = SceneFavorites.Init.FavoritesScenes.ContainsKey(temp.Scene_ID);
            // Only Type 0 scenes (from scene_layout) get a file or queue state; other items keep
            // whatever state the pooled item had.
            if (temp.Type == 0)
            {
                string TempPath = GlobalClass.GetApp_FilePath() + "/" + temp.Scene_Path;
                if (File.Exists(TempPath))
                    _Item.State = SceneItem.ItemState.DownLoaded;
                else
                {
                    // The queue position decides the state: -2 gives NoDownLoad, 0 or -1 gives
                    // Waiting, and any other value marks this item as the one downloading, and the
                    // controller is told about it.
                    int index = DownSceneController.Init.ExiteNumber(temp.Scene_Number);
                    if (index == -2)
                        _Item.State = SceneItem.ItemState.NoDownLoad;
                    else
                    {
                        if (index == 0 || index == -1)
                            _Item.State = SceneItem.ItemState.Waiting;
                        else
                        {
                            DownSceneController.Init.DownSceneItem = _Item;
                            _Item.State = SceneItem.ItemState.DownLoading;
                        }
                    }
                }
            }
            // Yields after each item so that a long list is spread over several frames.
            yield return null;
        }
        IsSetItems = false;
        Resources.UnloadUnusedAssets();
    }


    #region UI事件

    public void Item_Click(GameObject Item)
    {
        SceneItem _Item = Item.GetComponent<SceneItem>();
        // Downloaded Type 0 items open, Update or NoDownLoad items start a download, and Waiting or
        // DownLoading items ignore the click.
        if (_Item.State == SceneItem.ItemState.DownLoaded)
        {
            if (_Item.Data.Type == 0)
                LoadScene(Item);
        }
        else if (_Item.State == SceneItem.ItemState.Update || _Item.State == SceneItem.ItemState.NoDownLoad)
        {
            LoadSceneFile(Item);
        }
    }

    private void LoadSceneFile(GameObject Item)
    {
        SceneItem _Item = Item.GetComponent<SceneItem>();
        string ItemName = Item.name;
        string Number = _Item.Data.Scene_Number;
        // Set before queuing so that a second click on the same item is ignored by Item_Click.
        _Item.State = SceneItem.ItemState.Waiting;
        if (_Item.Data.Type == 0)
            DownSceneController.Init.AddDown(ItemName, Number);
    }

    private void LoadScene(GameObject Item)
    {
        SceneItem _Item = Item.GetComponent<SceneItem>();
        string filePath = GlobalClass.GetApp_FilePath() + "/" + _Item.Data.Scene_Path;
        string Number = _Item.Data.Scene_Number;
        // The texture is named after the scene number, so the receiver of CallBack can read it.
        Texture2D texture2d = ImageTool.LoadTexture2DByPath(filePath, true);
        texture2d.name = Number;
        if (CallBack != null)
            CallBack(_Item.Data.Scene_ID, texture2d);
        SendMessageToServer.SendSceneMessage(MainController.SceneId);
    }

    public void Delete_Click(GameObject Item)
    {
        // The deletion runs only inside the dialog callback, after the user answers Ok.
        UguiMessageBox.Show("提示", "您确定要删除该场景文件吗", UguiMessageButtonStyle.OkAndCanel, (MessageButton) =>
           {
               if (MessageButton == UguiMessageButton.Ok)
               {
                   int _ItemIndex = GetIndexInItems(Item);
                   try
                   {
                       SceneItem _Item = Item.GetComponent<SceneItem>();
                       string FilePath = GlobalClass.GetApp_FilePath() + "/" + _Item.Data.Scene_Path;
                       if (File.Exists(FilePath))
                           File.Delete(FilePath);
                       // In the full list the item stays and shows as not downloaded; in the other
                       // views it is removed from the page.
                       if (Type == "AllScene")
                           _Item.State = SceneItem.ItemState.NoDownLoad;
                       else
                           DeleteItem(Item);
                   }
                   catch
                   {
                       UguiMessageBox.Show("提示", "删除失败");
                   }
               }
           });
        // Sent right away, before the user answers, so that the item's pointer-exit handlers run.
        ExecuteEvents.Execute(Item, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
    }

    public override void DeleteFirstItem(GameObject Item)
    {
        ClearItem(Item);
    }

    public override void DeleteUpdateItems(int index, int ItemsIndex)
    {
        // Clears the freed slot and moves it to the end of the list so that the remaining items
        // shift up.
        ClearItem(GameObjectItems[index]);
        GameObjectItems[index].transform.SetAsLastSibling();
        // Re-reads the array from the hierarchy so that GameObjectItems[i] matches the new child
        // order.
        for (int i = 0; i < pageItems; i++)//重新更新GameObjects数组
            GameObjectItems[i] = List.transform.GetChild(i).gameObject;
        // Picks the data that now belongs in the last slot. For example, with pageItems 6, index 2
        // and ItemsIndex 10 it reads Items[13]; if Items.Count is 13 or less, the last slot stays
        // cleared.
        if (ItemsIndex + (pageItems - index - 1) < Items.Count)
        {
            SceneData _data = (SceneData)Items[ItemsIndex + (pageItems - index - 1)];
            SceneItem _Item = GameObjectItems[pageItems - 1].GetComponent<SceneItem>();
            _Item.Data = _data;
            _Item.State = File.Exists(GlobalClass.GetApp_FilePath() + "/" + _data.Scene_Path) ? SceneItem.ItemState.DownLoaded : SceneItem.ItemState.NoDownLoad;
        }
    }

    public void UpdateItem(GameObject Item)
    {
        LoadSceneFile(Item);
    }

    public void ShowBigImage(GameObject Item)
    {
        string ItemName = Item.name;
        SceneItem _Item = Item.GetComponent<SceneItem>();
        // Previews are cached as temp-folder files named after the item, so the server is asked
        // only when no cached file exists.
        string ImagePath = GlobalClass.GetApp_Temp() + "/" + ItemName + ".jpg";
        if (File.Exists(ImagePath))
        {
            uguiShowProduct.Show("file://" + GlobalClass.EscapeURL(ImagePath), _Item.UISceneNumberText.text);
        }
        else
        {
            LoadBigImage(ItemName, ImagePath, _Item.UISceneNumberText.text);
        }
        ExecuteEvents.Execute(Item, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
    }

    private void LoadBigImage(string Id, string ImagePath, string TitleText)
    {
        WWWForm FormData = new WWWForm();
        FormData.AddField("a", "showsceneimage");
        FormData.AddField("sceneid", Id);

        WWW data = new WWW(GlobalClass.NetworkApi, FormData);

        UguiWaitingBox.Show("获取数据...", data, (WWWResult) =>
          {
              UguiWaitingBox.Close();
              if (string.IsNullOrEmpty(WWWResult.error))
              {
                  // The literal text "null" is the not-found answer. It is checked before writing
                  // so that it is never saved as an image.
                  if (WWWResult.text == "null")
                    {
                      UguiMessageBox.Show("提示", "没有找到文件");
                      return;
                  }
                  try
                  {
                      // Writes the bytes first and then shows the preview from that file, so later
                      // clicks use the cache.
                      File.WriteAllBytes(ImagePath, WWWResult.bytes);
                      uguiShowProduct.Show("file://" + GlobalClass.EscapeURL(ImagePath), TitleText);
                  }
                  catch
                  {
                      UguiMessageBox.Show("提示", "文件获取失败");
                  }
              }
              else
              {
                  UguiMessageBox.Show("提示", "文件获取失败,请检查网络连接");
              }
          });
    }

    public void Collection_ValueChange(GameObject Item)
    {
        ExecuteEvents.Execute(Item, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
        // Ignores toggle changes made while items are being bound.
        if (!IsSetItems)
        {
            SceneItem _Item = Item.GetComponent<SceneItem>();
            string ItemId = Item.name;
            if (_Item.Collection.isOn)
            {
                if (SceneFavorites.Init.FavoritesEdit(ItemId, true))
                    UguiNoticeBox.Show("已添加到收藏");
            }

            else
            {
                // In the favorites view an unfavorited item is removed from the page; elsewhere it
                // stays.
                if (SceneFavorites.Init.FavoritesEdit(ItemId, false) && Type == "Favorites")
                    DeleteItem(Item);
            }
        }
    }
    #endregion
}
