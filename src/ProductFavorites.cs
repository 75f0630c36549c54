/*
 * Shows a favourites panel: Show instantiates the canvas and assigns the items, Start waits a
 * frame and slides the window to y 0 before handing the items to the page, and Close slides it to
 * 700 before destroying it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ProductFavorites : MonoBehaviour
{
    public ProductFavoritesPage PFPage;
    public RectTransform Windows;
    public ArrayList Items;


    public static void Show(ArrayList items)
    {
        GameObject FavoritesCanvas = Instantiate(Resources.Load("FavoritesCanvas")) as GameObject;
        FavoritesCanvas.transform.localScale = new Vector3(1, 1, 1);
        // Items is set right after instantiation, before Start runs, so IStart sees the list.
        FavoritesCanvas.GetComponent<ProductFavorites>().Items = items;
    }

    void Start()
    {
        StartCoroutine(IStart());
    }

    private IEnumerator IStart()
    {
        yield return null;

        Windows.DOAnchorPosY(0, 0.3f).OnComplete(() =>
        {
            PFPage.SetItems(Items);
        });
    }

    public void Close()
    {
        Windows.DOAnchorPosY(700, 0.3f).OnComplete(() =>
        {
            Destroy(this.gameObject);
        });
    }
}
