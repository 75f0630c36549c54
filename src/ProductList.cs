using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using DG.Tweening;

public struct ProductInformation
{
    public string Product_ID; //产品编号
    public string Product_Name; //产品名
    public string Product_Path; //产品路径

    public ProductInformation(string id, string name, string path)
    {
        Product_ID = id;
        Product_Name = name;
        Product_Path = path;
    }
}

//产品列表类
public class ProductList : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public Canvas MainCanvas; //主UI画布

    public RectTransform PList; //内容显示
    public Text PageSumText; //总页码
    public Text PageIndexText; //目前页码
    int pageSum; //总页数
    bool IsNextOrPro; //是否允许上一页或下一页

    public ArrayList Items = new ArrayList();//当前分页中需要显示的内容
    int pageCount = 15; //每页显示内容的个数  行数*5
    int pageIndex = 1; //当前页的索引

    public Button NextBtn;
    public Button ProBtn;


    GameObject[] ObjcetList;


    public delegate void ItemClickEventHandler(Button Btn);
    public event ItemClickEventHandler Item_Click; //单元格点击事件回调


    void Awake()
    {
        int a = Mathf.FloorToInt((GlobeClass.GetScaleSceneHeight() - Mathf.Abs(PList.parent.GetComponent<RectTransform>().offsetMax.y) - Mathf.Abs(PList.parent.GetComponent<RectTransform>().offsetMin.y)) / 168);

        pageCount = a * 5;

        float x = 5 * PList.GetComponent<GridLayoutGroup>().cellSize.x + 4 * PList.GetComponent<GridLayoutGroup>().spacing.x;
        float y = a * PList.GetComponent<GridLayoutGroup>().cellSize.y + (a - 1) * PList.GetComponent<GridLayoutGroup>().spacing.y;
        PList.sizeDelta = new Vector2(x, y);


        ObjcetList = new GameObject[pageCount];
        for (int i = pageCount; i < PList.childCount; i++)
        {
            Destroy(PList.GetChild(i).gameObject);
        }

        for (int i = 0; i < pageCount; i++)
        {
            ObjcetList[i] = PList.GetChild(i).gameObject;
        }

        ClearList();
    }

    //记录开始拖拽时的鼠标点
    public void OnBeginDrag(PointerEventData eventData)
    {
        oldx = eventData.position.x;
    }

    //拖拽接口
    public void OnDrag(PointerEventData eventData)
    {

    }
    //记录拖拽结束的鼠标点
    float oldx; float newx;

    //判断拖拽结束是要显示下一页还是上一页
    public void OnEndDrag(PointerEventData eventData)
    {
        if (IsNextOrPro == false)
            return;
        newx = eventData.position.x;
        if ((oldx - newx) < -20)
        {
            ProPage();
        }
        else if ((oldx - newx) > 20)
        {
            NextPage();
        }
    }


    public void SetItems(ArrayList list)
    {
        IsNextOrPro = false;
        StopAllCoroutines();
        Items = list;
        pageSum = list.Count / pageCount;
        if ((list.Count % pageCount) > 0)
        {
            pageSum++;
        }
        CreatProduct(1);
    }

    void CreatProduct(int Index)
    {
        PageSumText.text = string.Format("共{0}页", pageSum);
        PageIndexText.text = Index.ToString();
        pageIndex = Index;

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



        ClearList();

        ArrayList temp = new ArrayList();
        for (int i = (Index - 1) * pageCount; i < (Index * pageCount); i++)
        {
            if (i < Items.Count)
            {
                temp.Add(Items[i]);
            }
            else
            {
                break;
            }
        }
        StartCoroutine(SetProduct(temp));
    }

    IEnumerator SetProduct(ArrayList templist)
    {
        yield return 0;
        WWW LoadTexture = null;
        int pindex = 0;
        for (int i = 0; i < templist.Count; i++)
        {

            ProductInformation temp = (ProductInformation)templist[i];

            LoadTexture = new WWW(temp.Product_Path);
            yield return LoadTexture;
            if (string.IsNullOrEmpty(LoadTexture.error))
            {
                ObjcetList[pindex].transform.FindChild("ProductImage").GetComponent<Image>().sprite = GlobeClass.CreatSprite(LoadTexture.texture, 168, 168);
                ObjcetList[pindex].name = temp.Product_ID;
                ObjcetList[pindex].transform.FindChild("ProductName").GetComponent<Text>().text = "编号：" + temp.Product_Name;
                ObjcetList[pindex].SetActive(true);
                pindex++;
            }
        }
        LoadTexture = null;
        IsNextOrPro = true;

        Resources.UnloadUnusedAssets();
    }

    public void NextPage()
    {
        if (pageIndex + 1 <= pageSum)
        {
            IsNextOrPro = false;
            NextBtn.interactable = false;
            ProBtn.interactable = false;
            PList.transform.DOLocalMoveX(-900, 0.3f).OnComplete(delegate
            {
                CreatProduct(pageIndex + 1);
                PList.transform.DOLocalMoveX(0, 0);
            });
        }
    }

    public void ProPage()
    {
        if (pageIndex - 1 >= 1)
        {
            IsNextOrPro = false;
            NextBtn.interactable = false;
            ProBtn.interactable = false;
            PList.transform.DOLocalMoveX(900, 0.3f).OnComplete(delegate
            {
                CreatProduct(pageIndex - 1);
                PList.transform.DOLocalMoveX(0, 0);
            });
        }
    }

    /// <summary>
    /// 清除列表 添加新数据之前操作
    /// </summary>
    void ClearList()
    {
        for (int i = 0; i < ObjcetList.Length; i++)
        {
            ObjcetList[i].SetActive(false);
            ObjcetList[i].name = "object";
            ObjcetList[i].transform.FindChild("ProductName").GetComponent<Text>().text = string.Empty;
            ObjcetList[i].transform.FindChild("ProductImage").GetComponent<Image>().sprite = null;
        }
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// 单元格点击事件
    /// </summary>
    /// <param name="Btn"></param>
    public void ItemClick(Button Btn)
    {
        if (Item_Click != null)
        {
            Item_Click(Btn);
        }
    }
}
