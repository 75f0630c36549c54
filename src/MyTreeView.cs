using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 树形菜单
/// </summary>
public class MyTreeView : TreeMenu<MyTreeView> { }

/// <summary>
/// 树形菜单：由 xml@tid,parentid,title 节点生成，点击有子项的节点展开/收起，点击末级节点选中；
/// 未调用 Initialize 时由 MenuText 生成
/// </summary>
public class TreeMenu<T> : MonoBehaviour where T : TreeMenu<T>
{
    public TextAsset MenuText;                              //菜单定义

    public UnityEvent<T> OnMenuStart = new UnityEvent<T>(); //首项选中

    public UnityEvent<T> OnMenuClick = new UnityEvent<T>(); //菜单点击

    [NonSerialized] public string FristSelectItemId;

    [NonSerialized] public MyTreeViewItem SelectItem;

    private readonly List<MyTreeViewItem> Items = new List<MyTreeViewItem>();

    [NonSerialized] private bool Initialized;

    void Start()
    {
        if (!Initialized && MenuText != null)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(MenuText.text);
            Initialize(doc.SelectSingleNode("note").ChildNodes, "6");
        }
    }

    public void Initialize(XmlNodeList nodes, string rootParentId)
    {
        Initialized = true;
        foreach (MyTreeViewItem old in Items)
        {
            Destroy(old.gameObject);
        }
        Items.Clear();
        SelectItem = null;
        AddItems(nodes, rootParentId, null);
        MyTreeViewItem first = Items.Find(item => !item.HaveChild);
        if (first == null)
        {
            return;
        }
        for (MyTreeViewItem p = first.Parent; p != null; p = p.Parent)
        {
            Expand(p, true);
        }
        FristSelectItemId = first.Data.Id;
        SelectItem = first;
        OnMenuStart.Invoke((T)this);
    }

    private void AddItems(XmlNodeList nodes, string parentId, MyTreeViewItem parent)
    {
        foreach (XmlNode node in nodes)
        {
            if (node.Attributes == null || node.Attributes["parentid"] == null || node.Attributes["parentid"].Value != parentId || node.Attributes["tid"].Value == parentId)
            {
                continue;
            }
            GameObject go = Instantiate(Resources.Load("Prefabs/TreeItem"), transform) as GameObject;
            go.name = node.Attributes["tid"].Value;
            go.transform.Find("Text").GetComponent<Text>().text = node.Attributes["title"].Value;
            go.SetActive(parent == null);
            MyTreeViewItem item = go.GetComponent<MyTreeViewItem>();
            item.Data.Id = go.name;
            item.Parent = parent;
            go.GetComponent<Button>().onClick.AddListener(() => Click(item));
            Items.Add(item);
            if (parent != null)
            {
                parent.HaveChild = true;
                parent.Children.Add(item);
            }
            AddItems(nodes, go.name, item);
        }
    }

    private void Expand(MyTreeViewItem item, bool open)
    {
        item.Expanded = open;
        foreach (MyTreeViewItem child in item.Children)
        {
            child.gameObject.SetActive(open);
            if (!open)
            {
                Expand(child, false);
            }
        }
    }

    private void Click(MyTreeViewItem item)
    {
        if (item.HaveChild)
        {
            Expand(item, !item.Expanded);
        }
        SelectItem = item;
        OnMenuClick.Invoke((T)this);
    }
}

/// <summary>
/// 树形菜单项，name 为节点 tid
/// </summary>
public class MyTreeViewItem : MonoBehaviour
{
    public struct ItemData
    {
        public string Id;
    }

    [NonSerialized] public ItemData Data;

    [NonSerialized] public bool HaveChild;

    [NonSerialized] public bool Expanded;

    [NonSerialized] public MyTreeViewItem Parent;

    [NonSerialized] public List<MyTreeViewItem> Children = new List<MyTreeViewItem>();
}
