/*
 * Shows an ArrayList of data in fixed pages of pageItems reusable child slots under List, and
 * leaves how a slot is filled, cleared and animated to subclasses. SetItems stores the data and
 * builds page 1. Paging by buttons, by a typed number or by a horizontal drag changes pageIndex
 * first, then runs the subclass animation, whose completion callback refills the slots and snaps
 * List back to x 0. ColliderGamgObject is switched on while a page changes and switched off once
 * per-frame filling ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using UnityEngine.EventSystems;

public abstract class PageListBase : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public GameObject[] GameObjectItems;

    public RectTransform List;
    public Text PageText;
    public InputField PageIndexText;
    public Text PageSumText;
    /// <summary>
    /// Number of slots per page; Awake needs List to have at least this many children.
    /// </summary>
    public int pageItems = 6;
    private int pageSum;
    private int pageIndex = 1;  //改为1开始;
    public Button NextBtn;
    public Button ProBtn;
    private bool IsNextOrPro;

    private float oldx;
    private float newx;
    public bool IsTouchChangePage = true;

    public float AnimSpeed=0.3f;

    public GameObject ColliderGamgObject;
    bool IsStart = true;//第一翻页不清理选项内物体；
    public delegate void ChangePageAmimationOnCompleteEvent();
    /// <summary>
    /// Holds the data for every page; entries are read by absolute index, (page - 1) * pageItems +
    /// slot.
    /// </summary>
    public System.Collections.ArrayList Items = new System.Collections.ArrayList();
    public bool IsSetItemsHaveImage;
    public GameObject PageButton;

    private void Awake()
    {          
		  AdaptiveScreen();
        // Children beyond pageItems are removed, but Destroy only takes effect at the end of the
        // frame, so the loop below can still read the first pageItems children.
        for (int i = pageItems; i < List.childCount; i++)
        {
            Destroy(List.GetChild(i).gameObject);
        }
        GameObjectItems = new GameObject[pageItems];
        for (int i = 0; i < pageItems; i++)
        {
            GameObjectItems[i] = List.GetChild(i).gameObject;
        }
        if (NextBtn != null)
        {
            NextBtn.GetComponent<Button>().interactable = false;
        }
        if (ProBtn != null)
        {
            ProBtn.GetComponent<Button>().interactable = false;
        }
        if (ColliderGamgObject != null)
        {
            ColliderGamgObject.SetActive(true);
        }
// The page controls stay hidden until SetItems supplies data.
PageButton.SetActive(false);
        ClearItems();
    }

    public virtual void  AdaptiveScreen() {
    
    }

   
    public void ClearItems()
    {
        for (int i = 0; i < List.childCount; i++)
        {
            ClearItem(List.GetChild(i).gameObject);
        }
        // Unloads assets that are no longer referenced once the slots are cleared.
        Resources.UnloadUnusedAssets();
    }
    public void SetItems(System.Collections.ArrayList ItemsList)
    {
        if (ColliderGamgObject != null)
        {
            ColliderGamgObject.SetActive(true);
        }
        PageButton.SetActive(true);
        Items = ItemsList;
        // The page count is the rounded-up quotient, e.g. 13 items at 6 per page gives 2 plus 1
        // for the remainder, so 3 pages; an empty list gives 0.
        pageSum = ItemsList.Count / pageItems;
        if (ItemsList.Count % pageItems > 0)
        {
            pageSum++;
        }
        CreatPageIndexItems(1);
    }

    private void CreatPageIndexItems(int Index)
    {
        pageIndex = Index;
        UpdatePageIndex();
        // Awake has already cleared the slots, so the first build skips clearing and every later
        // build clears first.
        if (!IsStart)
        {
            ClearItems();
        }
        else
        {
            IsStart = false;
        }

        System.Collections.ArrayList templist = new System.Collections.ArrayList();
        // Takes the slice for this page, e.g. page 3 at 6 per page reads indices 12 to 17,
        // stopping early at the end of Items.
        for (int i = (Index - 1) * pageItems; i < Index * pageItems; i++)
        {
            if (i < Items.Count)
            {
                templist.Add(Items[i]);
            }
            else
            {
                break;
            }

        }
        // Without IsSetItemsHaveImage the slots are filled one per frame; otherwise the whole
        // slice goes to SetPageOrItems at once.
        if (!IsSetItemsHaveImage)
        {
            StartCoroutine(SetPageItems(templist));
        }
        else
        {
            SetPageOrItems(templist);
        }
    }
    private IEnumerator SetPageItems(ArrayList templist)
    {
       
        // Waits one frame before filling and one more after each slot, spreading the work; the
        // collider is turned off only after the last slot.
        yield return null;
        for (int i = 0; i < templist.Count; i++)
        {

            SetItem(GameObjectItems[i], templist[i]);
            yield return null;
        }
        if (ColliderGamgObject != null)
        {
            ColliderGamgObject.SetActive(false);
        }    
        Resources.UnloadUnusedAssets();
    }

    public void DeleteItem(GameObject Item)
    {
        int index = GetChildIndex(Item, List);
        // Both branches give the same absolute index, since (1 - 1) * pageItems is 0.
        int ItemsIndex = (pageIndex == 1) ? index : (pageIndex - 1) * pageItems + index;
        Items.RemoveAt(ItemsIndex); 
        pageSum = Items.Count / pageItems;//删除数据改变总数
        if (Items.Count % pageItems > 0)
        {
            pageSum += 1;
        }
        // True when the current page has become empty. Example: 13 items on 3 pages leaves one
        // item on page 3; deleting it leaves 12, 12 / 6 = 2 <= 2, so the view moves to page 2.
        if ((float)Items.Count / (float)pageItems <= pageIndex - 1)
        {
            pageIndex--;
            // Page 0 means the last item of page 1 was removed and Items is empty, so the subclass
            // handles the first slot instead of a rebuild.
            if (pageIndex >= 1)
            {
                CreatPageIndexItems(pageIndex);
            }
            else
            {
                DeleteFirstItem(List.GetChild(0).gameObject);
            }
        }
        else if (!IsSetItemsHaveImage)
        {
            // Shifts the later data up: from the deleted slot onward, each slot gets the next
            // remaining item, and slots past the end of Items are cleared.
            for (int i = index; i < pageItems; i++)
            {
                if (ItemsIndex < Items.Count)
                {
                    SetItem(GameObjectItems[i], Items[ItemsIndex]);
                    ItemsIndex++;
                }
                else
                {
                    ClearItem(List.GetChild(i).gameObject);
                }
            }
        }
        else
        {
            DeleteUpdateItems(index, ItemsIndex);
        }
        UpdatePageIndex();
        Resources.UnloadUnusedAssets();
    }
    public int GetIndexInItems(GameObject Item)
    {
        int index = GetChildIndex(Item, List);
        return (pageIndex == 1) ? index : (pageIndex - 1) * pageItems + index;
    }
    public abstract void ClearItem(GameObject Item);
    public virtual void DeleteUpdateItems(int index, int ItemsIndex)
    {
    }
    private void UpdatePageIndex()
    {
        if (PageText != null)
        {
            PageText.text = pageIndex.ToString() + "/" + pageSum.ToString();
        }
        if (PageIndexText != null)
        {
            PageIndexText.text = pageIndex.ToString();
        }
        if (PageSumText != null)
        {
            PageSumText.text = "共" + pageSum.ToString() + "页";
        }
        // With no pages both buttons are disabled. Otherwise Next is disabled on the last page and
        // Pro on the first, so a single page disables both.
        if (pageSum == 0)
        {
            NextBtn.GetComponent<Button>().interactable = false;
            ProBtn.GetComponent<Button>().interactable = false;
        }
        else
        {
            NextBtn.GetComponent<Button>().interactable = true;
            ProBtn.GetComponent<Button>().interactable = true;
            if (pageIndex == pageSum)
            {
                NextBtn.GetComponent<Button>().interactable = false;
            }
            if (pageIndex == 1)
            {
                ProBtn.GetComponent<Button>().interactable = false;
            }
        }
    }
    public abstract void NextPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete);
    public abstract void ProPageAnimation(Transform transform, ChangePageAmimationOnCompleteEvent Complete);
    public virtual void SetItem(GameObject ItemObject, object ItemData)
    {
    }
    public virtual void DeleteFirstItem(GameObject Item)
    {
    }
    public virtual void SetPageOrItems(System.Collections.ArrayList Items)
    {
    }


    public int GetChildIndex(GameObject Child, Transform Parent)
    {
        for (int i = 0; i < Parent.childCount; i++)
        {
            if (Parent.GetChild(i).gameObject == Child)
            {
                return i;
            }
        }
        // Returns -1 when Child is not a direct child of Parent.
        return -1;
    }


    public void OnBeginDrag(PointerEventData eventData)
    {
     
        oldx = eventData.position.x;
      
    }



    //若当鼠标按住时
    public void OnDrag(PointerEventData eventData)
    {
    }



    public void OnEndDrag(PointerEventData eventData)
    {
        if (!IsTouchChangePage)
        {
            return;
        }
        newx = eventData.position.x;       
        // A drag counts only past 50 pixels horizontally: moving right shows the previous page and
        // moving left shows the next; shorter drags do nothing.
        if ((oldx - newx) < -50)
        {
            ProPage();//那一页
        }
        else if ((oldx - newx) > 50)
        {
            NextPage();//下一页          
        }
    }
    //新面板上移，并重置现在面板
    public void NextPage()
    {
        // pageIndex is advanced before the animation so that the completion callback builds the
        // new page.
        if ((pageIndex + 1) <= pageSum)
        {
            pageIndex++;
            if (ColliderGamgObject != null)
            {
                ColliderGamgObject.SetActive(true);
            }
            NextPageAnimation(List, new ChangePageAmimationOnCompleteEvent(NextPageAnimationComplete));
        }
    }
    //那面板上移并重置面板
    public void ProPage()
    {
        if ((pageIndex - 1) >= 1)
        {
            pageIndex--;
            if (ColliderGamgObject != null)
            {
                ColliderGamgObject.SetActive(true);
            }
            ProPageAnimation(List, new ChangePageAmimationOnCompleteEvent(ProPageAnimationComplete));
        }
    }
    /// <summary>
    /// Non-numeric or out-of-range input is reverted to the current page, and a valid number
    /// animates in the direction of the jump.
    /// </summary>
    public void SelectPage(InputField TextBox)
    {
        int num;
        if (!int.TryParse(TextBox.text, out num))
        {
            TextBox.text = pageIndex.ToString();
            return;
        }
        if (num == pageIndex)
        {
            return;
        }
        if ((num > 0 && num <= pageSum))  
        {
            if (num > pageIndex)
            {
                pageIndex = num;
                if (ColliderGamgObject != null)
                {
                    ColliderGamgObject.SetActive(true);
                }
                NextPageAnimation(List, new ChangePageAmimationOnCompleteEvent(NextPageAnimationComplete));
            }
            else
            {
                if (num < pageIndex)
                {
                    pageIndex = num;
                    if (ColliderGamgObject != null)
                    {
                        ColliderGamgObject.SetActive(true);
                    }
                    ProPageAnimation(List, new ChangePageAmimationOnCompleteEvent(ProPageAnimationComplete));
                }
            }
        }
        else
        {
            TextBox.text = pageIndex.ToString();
        }

    }
    private void NextPageAnimationComplete()
    {
        CreatPageIndexItems(pageIndex);
        // A zero-duration tween puts List back at local x 0 at once after the animation, snapping
        // to whole values.
        List.transform.DOLocalMoveX(0, 0f, true);
    }
    private void ProPageAnimationComplete()
    {
        CreatPageIndexItems(pageIndex);
        List.transform.DOLocalMoveX(0, 0f, true);
    }


}
