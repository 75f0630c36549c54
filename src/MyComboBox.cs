/*
 * Implements a drop-down list built from UI objects. Each entry is stored as a MyComboBoxItem in
 * Items and as a child of ItemsList whose object name is its index in Items. Clicking a child
 * parses that name back to look the entry up, updates the caption, collapses the panel and raises
 * ItemOnClick. Show grows the panel from zero height to ItemsPanelSize with a DOTween size tween,
 * and Hide shrinks it back before deactivating it. Awake must run before AddItem, since it creates
 * the list and adopts any children already placed under ItemsList.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;
using DG.Tweening;


/// <summary>
/// 定义一个结构体
/// </summary>
public struct MyComboBoxItem
{
    public string Text;
    public object Value;
    public MyComboBoxItem(string _text, object _value)
    {
        Text = _text;
        Value = _value;
    }
}

public class MyComboBox : MonoBehaviour
{

    /// <summary>
    ///  答案项列表
    /// </summary>
    private System.Collections.ArrayList _items;

    /// <summary>
    ///  选择项的编号
    /// </summary>
    public int SelectIndex = 0;

    /// <summary>
    /// 下拉列表的对象
    /// </summary>
    public RectTransform ItemsPanel;

    /// <summary>
    /// 当前显示的文本
    /// </summary>
    public Text MyComboBoxText;

    /// <summary>
    /// 列表容器
    /// </summary>
    public RectTransform ItemsList;

    /// <summary>
    /// 下拉列表的大小
    /// </summary>
    public Vector2 ItemsPanelSize;

    /// <summary>
    /// 下拉面板项
    /// </summary>
    public UnityEngine.Object ItemObject;

    /// <summary>
    /// 选择的项
    /// </summary>
    public object SelectItem;

    /// <summary>
    /// 默认显示的字符串
    /// </summary>
    public string DefaultText;

    /// <summary>
    /// 动画速度
    /// </summary>
    public float AnimationSpeed = 0.2f;


    /// <summary>
    /// 声明单击事件的处理原型
    /// </summary>
    public delegate void ItemClickEventHandler(MyComboBoxItem Item);

    /// <summary>
    /// 定义单击事件处理
    /// </summary>
    public event ItemClickEventHandler ItemOnClick;

    public System.Collections.ArrayList Items
    {
        get
        {
            return _items;
        }
        set
        {
            _items = value;
        }
    }

    // Use this for initialization
    private void Awake()
    {
        // Items is created before the loop below because AddItemByObject appends to it.
        Items = new System.Collections.ArrayList();

        //开始的时候隐藏
        ItemsPanel.gameObject.SetActive(false);

        //设置面板默认大小
        ItemsPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(ItemsPanelSize.x, 0f);


        //查看预设体内有无预先设置的值
        if (ItemsList.childCount > 0)
        {
            for (int i = 0; i < ItemsList.childCount; i++)
            {
                // Children already in the prefab are adopted in sibling order, so their names
                // become 0, 1, 2 and match their positions in Items; their Value is null.
                AddItemByObject(ItemsList.GetChild(i).gameObject);
            }
        }

        MyComboBoxText.text = DefaultText;
    }

    public void AddItem(string _Text, object _Value)
    {
        _items.Add(new MyComboBoxItem(_Text, _Value));
        // ItemObject must be a GameObject prefab with a child named Text holding a Text component
        // and with a ButtonClick component. The new object's name is the entry's index: adding a
        // third item names it 2, which ItemsClick later parses.
        GameObject go = Instantiate(ItemObject) as GameObject;
        //对创建。出来的对象重命名
        go.name = (_items.Count - 1).ToString();

        //设置值
        go.transform.Find("Text").GetComponent<Text>().text = _Text;

        //设置为面板的子物体
        go.GetComponent<RectTransform>().SetParent(ItemsList);

        //设置为正常大小
        go.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);

        //设置初始的位置
        go.transform.localPosition = Vector3.zero;

        //添加单击事件
        go.GetComponent<ButtonClick>().ButtonOnClick += ItemsClick;
    }

    public void AddItemByObject(GameObject Item)
    {
        _items.Add(new MyComboBoxItem(Item.transform.Find("Text").GetComponent<Text>().text, null));
        //对创建。出来的对象重命名
        Item.name = (_items.Count - 1).ToString();

        //添加单击事件
        Item.GetComponent<ButtonClick>().ButtonOnClick += ItemsClick;
    }



    /// <summary>
    /// 当一个项被单击了
    /// </summary>
    public void ItemsClick(UnityEngine.UI.Button Btn)
    {
        //保存选择的值
        SelectIndex = int.Parse(Btn.name);
        // This lookup works only while object names still equal indices in Items; a name that is
        // not an integer makes int.Parse throw.
        SelectItem = Items[SelectIndex];

        //设置当前显示的值
        MyComboBoxText.text = ((MyComboBoxItem)SelectItem).Text;
        //隐藏
        Hide();

        //触发单击选择项后面的事件
        if (ItemOnClick != null)
        {
            ItemOnClick((MyComboBoxItem)SelectItem);
        }
    }


    /// <summary>
    /// 显示面板
    /// </summary>
    public void Show()
    {
        // Guarded so that calling Show while the panel is open does not restart the opening tween.
        if (!ItemsPanel.gameObject.activeSelf)
        {
            //显示
            ItemsPanel.gameObject.SetActive(true);
            //击动画打开
            ItemsPanel.DOSizeDelta(ItemsPanelSize, AnimationSpeed);
        }
    }

    /// <summary>
    /// 隐藏面板
    /// </summary>
    private void Hide()
    {
        // Deactivation waits for the tween to finish so the collapse stays visible.
        ItemsPanel.DOSizeDelta(new Vector2(ItemsPanelSize.x, 0), AnimationSpeed).OnComplete(() => 
        {
            //隐藏
            ItemsPanel.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// 当面板显示是更新
    /// </summary>
    private void Update()
    {
        //单击时发射射线
        if (Input.GetMouseButtonDown(0))
        {
            //检测是否下拉菜单已经显示，为显示状态时单击屏幕其他东西下拉菜单自动隐藏
            if (ItemsPanel.gameObject.activeSelf)
            {
                // A click anywhere closes the open panel unless a physics raycast within 10 units
                // hits a collider whose object name equals the panel's name.
                Ray Ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                RaycastHit hit;
                Physics.Raycast(Ray, out hit, 10f);

                if (hit.collider != null && hit.collider.gameObject.name == ItemsPanel.name)
                {

                    return;
                }
                else
                {
                    Hide();
                }
            }
        }
    }

    /// <summary>
    /// 清空列表
    /// </summary>
    public void ClearItem()
    {
        for (int i = 0; i < ItemsList.childCount; i++)
        {
            // Destroy takes effect only at the end of the frame, so DetachChildren below is what
            // empties ItemsList immediately.
            GameObject.Destroy(ItemsList.GetChild(i).gameObject);
        }
        ItemsList.DetachChildren();

        ItemsList.anchoredPosition = new Vector2(ItemsList.anchoredPosition.x, 0);
        // -1 marks no selection until the next click.
        SelectIndex = -1;
        SelectItem = null;
        Items.Clear();
        MyComboBoxText.text = DefaultText;
        //释放资源
        Resources.UnloadUnusedAssets();
    }


    void HideItemsPanel()
    {
        ItemsPanel.gameObject.SetActive(false);
    }

}
