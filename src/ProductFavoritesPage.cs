/*
 * Shows one page of favourite products by filling pooled item objects from the base class's item
 * list, sliding the list left or right on page change, and refreshing slots after a removal. Each
 * filled slot's GameObject name holds "Id*Product_Id", which Delete and Item_Click split to
 * recover the favourite id and the product key. Removal asks for confirmation, posts a delete
 * request to the server and, only on a "1" reply, hands the item to the base class's DeleteItem.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class ProductFavoritesPage : PageListBase {

    public ProductFavorites Favorites;
    public ProductFavoritesPage()
		: base()
    { }

    /// <summary>
    /// Blanks and hides a slot; the name is reset so a stale "Id*Product_Id" is not read later by
    /// Delete or Item_Click.
    /// </summary>
    public override void ClearItem(GameObject Item)
    {
        Item.SetActive(false);
        Item.name = "object";

        Item.transform.Find("ProductName").GetComponent<UnityEngine.UI.Text>().text = string.Empty;
        Item.transform.Find("ProductImage").GetComponent<UnityEngine.UI.Image>().sprite = null;
    }

    public override void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        // Slides the whole list 800 units left over AnimSpeed seconds, and only then runs Complete
        // so the caller swaps content after the slide ends.
        List.GetComponent<RectTransform>().DOLocalMoveX(-800, AnimSpeed).OnComplete(() => { Complete(); });

    }

    public override void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete)
    {
        List.GetComponent<RectTransform>().DOLocalMoveX(800, AnimSpeed).OnComplete(() => { Complete(); });

    }

    public override void SetPageOrItems(System.Collections.ArrayList Items)
    {

        // Stopping the running fill first keeps two fills from writing into the same slots at
        // once.
        this.StopCoroutine("ISetProduct");
        this.StartCoroutine("ISetProduct", Items);
    }

    /// <summary>
    /// Fills slots in order, waiting one frame after each shown item so sprite loading is spread
    /// over frames; favourites whose Product_Id is absent from ProductDictionary are skipped and their slot
    /// is left as it was.
    /// </summary>
    IEnumerator ISetProduct(System.Collections.ArrayList Items)
    {

        for (int i = 0; i < Items.Count; i++)
        {
            ProductFavoriteData temp = (ProductFavoriteData)Items[i];
            if (GlobalClass.ProductDictionary.ContainsKey(temp.Product_Id))
            {
                ProductData data = GlobalClass.ProductDictionary[temp.Product_Id];
                GameObjectItems[i].transform.Find("ProductImage").GetComponent<UnityEngine.UI.Image>().sprite = ImageTool.LoadSpritByPath(data.Image, true);
                GameObjectItems[i].name = temp.Id + "*" + temp.Product_Id;
                GameObjectItems[i].transform.Find("ProductName").GetComponent<UnityEngine.UI.Text>().text = "编号：" + data.Name;
                GameObjectItems[i].SetActive(true);

                yield return null;
            }

        }
        if (ColliderGamgObject != null)
        {
            ColliderGamgObject.SetActive(false);
        }
        // Runs once all slots are filled, so sprites replaced during the fill can be released.
        Resources.UnloadUnusedAssets();
    }

    public void DeleteFavorite(GameObject Item)
    {
        UguiMessageBox.Show("提示", "您确定要删除这个收藏吗？", UguiMessageButtonStyle.OkAndCanel, delegate(UguiMessageButton Ubtn) {
            if (Ubtn == UguiMessageButton.Ok)
            {
                Delete(Item);
            }
        });


    }
    void Delete(GameObject Item)
    {
        // Part 0 of the slot name is the favourite record's Id, which is what the server's delete
        // action takes.
        string[] nameParts = Item.name.Split('*');
        string ID = nameParts[0];
        WWWForm Form = new WWWForm();
        Form.AddField("a", "Del_Userfavorite");
        Form.AddField("id", ID);

        WWW w = new WWW(GlobalClass.NetworkApi, Form);


        UguiWaitingBox.Show("删除中...", w, delegate(WWW WWWResult) {
            UguiWaitingBox.Close();
            if (string.IsNullOrEmpty(WWWResult.error))
            {
                // The reply's first '*'-separated field decides the result: "1" removes the slot,
                // "-1" shows a failure box, and any other reply or a network error only closes the
                // waiting box.
                string[] replyParts = WWWResult.text.Split('*');

                switch (replyParts[0])
                {
                    case "1":
                        DeleteItem(Item);
                        break;
                    case "-1":
                        UguiMessageBox.Show("提示", "删除失败");
                        break;
                }
            }


        });
    }

    public override void DeleteFirstItem(GameObject Item)
    {
        ClearItem(Item);
    }

    /// <summary>
    /// Closes the gap left by a removal: every slot from index onward copies its right neighbour's
    /// sprite, name and text, and the last slot is refilled from Items; once ItemsIndex reaches
    /// Items.Count the current slot is cleared and the loop stops.
    /// </summary>
    public override void DeleteUpdateItems(int index,int ItemsIndex)
    {

        for (int i = index; i < pageItems; i++)
        {
            if (ItemsIndex < Items.Count)
            {
                if (i < pageItems - 1)
                {
                    GameObjectItems[i].transform.Find("ProductImage").GetComponent<UnityEngine.UI.Image>().sprite = GameObjectItems[i + 1].transform.Find("ProductImage").GetComponent<UnityEngine.UI.Image>().sprite;
                    GameObjectItems[i].name = GameObjectItems[i + 1].name;
                    GameObjectItems[i].transform.Find("ProductName").GetComponent<UnityEngine.UI.Text>().text = GameObjectItems[i + 1].transform.Find("ProductName").GetComponent<UnityEngine.UI.Text>().text;
                    GameObjectItems[i].SetActive(true);
                }
                else
                {
                    ProductFavoriteData temp = (ProductFavoriteData)Items[ItemsIndex];
                    if (GlobalClass.ProductDictionary.ContainsKey(temp.Product_Id))
                    {
                        ProductData data = GlobalClass.ProductDictionary[temp.Product_Id];
                        GameObjectItems[pageItems - 1].transform.Find("ProductImage").GetComponent<UnityEngine.UI.Image>().sprite = ImageTool.LoadSpritByPath(data.Image, true);
                        GameObjectItems[pageItems - 1].name = temp.Id + "*" + temp.Product_Id;
                        GameObjectItems[pageItems - 1].transform.Find("ProductName").GetComponent<UnityEngine.UI.Text>().text = "编号：" + data.Name;
                        GameObjectItems[pageItems - 1].SetActive(true);
                        
                    }
                }

            }
            else
            {
                this.ClearItem(GameObjectItems[i]);
                return;
            }
            ItemsIndex++;
        }
    }

    public void Item_Click(GameObject Item)
    {


        
        // Part 1 of the slot name is the product key; this lookup has no ContainsKey check, so a
        // key missing from ProductDictionary throws here.
        string[] nameParts = Item.name.Split('*');
        string id = nameParts[1];
        ProductData ItemData = GlobalClass.ProductDictionary[id];

        string _loadPath = "file://" + GlobalClass.EscapeURL(ItemData.BigImage);
        uguiShowProduct.Show(_loadPath, "编号：" + ItemData.Name);
    }
}
