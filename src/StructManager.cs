/*
 * Defines plain value types that carry scene, product, plan, order, customer and floor-plan data.
 * Most expose public fields set through a constructor and override ToString to return their key
 * field. The two [Serializable] floor-plan types store Vector2 values as fixed-precision strings.
 * Because all of them are structs, assigning or passing one copies its fields, but reference-type
 * members such as byte[], List and ArrayList are still shared between copies.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// HX文件
/// </summary>
[Serializable]
public struct HXFile
{
    /// <summary>
    /// 户型图
    /// </summary>
    public byte[] HXImage;
    /// <summary>
    /// 户型图尺寸
    /// </summary>
    public string HXSize;

    /// <summary>
    /// 产品信息集合
    /// </summary>
    public List<HXFPointInformation> Points;
    public HXFile(byte[] _hxImage, Vector2 _hxSize, List<HXFPointInformation> _points)
    {
        this.HXImage = _hxImage;
        // Keeps the size as text with three decimals, e.g. new Vector2(1.5f, 2f) becomes "(1.500,
        // 2.000)"; HXImage and Points are stored by reference, not copied.
        this.HXSize = _hxSize.ToString("0.000");
        this.Points = _points;
    }
}

/// <summary>
/// 点位信息
/// </summary>
[Serializable]
public struct HXFPointInformation
{
    public string Position;
    public string Name;
    public string Text;

    public HXFPointInformation(Vector2 _position, string _name, string _text)
    {
        // Position is stored the same way as HXFile.HXSize, e.g. (0.25, 3) becomes "(0.250,
        // 3.000)".
        this.Position = _position.ToString("0.000");
        this.Name = _name;
        this.Text = _text;
    }
}

/// <summary>
/// 窗帘子类型
/// </summary>
public struct ChamferZFData
{
    public string Id;
    public string Title;
    public string Src;
    public string BigImage;
    public ChamferZFData(string _id, string _title, string _src, string _bigimage)
    {
        this.Id = _id;
        this.Title = _title;
        this.Src = _src;
        this.BigImage = _bigimage;
    }
    /// <summary>
    /// Returns only Id, so string conversion yields the key rather than the title.
    /// </summary>
    public override string ToString()
    {
        return Id;
    }
}

/// <summary>
/// 客户数据
/// </summary>
public struct CustomerData
{
    public string Id;
    public string CustomerName;
    public string CustomerPhone;
    public string CustomerAddress;
    public CustomerData(string _id, string _customername, string _customerphone, string _customeraddress)
    {
        this.Id = _id;
        this.CustomerName = _customername;
        this.CustomerPhone = _customerphone;
        this.CustomerAddress = _customeraddress;
    }
    public override string ToString()
    {
        return Id;
    }
}

/// <summary>
/// 产品编辑对象
/// </summary>
public struct EditProductData
{
    public string Id;
    public string Name;
    public string MinImage;
    public string PutieImage;
    public string BigImage;
    public string Type;
    public string ParentId;
    public string Size;
    public string ParentName;
    /// <summary>
    /// The arguments list parentname before size while the fields declare Size first; the body
    /// assigns each field by name, so the two orders do not have to match.
    /// </summary>
    public EditProductData(string _id, string _name, string _minimage, string _putieimage, string _bigimage, string _type, string _parendid, string _parentname, string _size)
    {
        this.Id = _id;
        this.Name = _name;
        this.MinImage = _minimage;
        this.PutieImage = _putieimage;
        this.BigImage = _bigimage;
        this.Type = _type;
        this.ParentId = _parendid;
        this.ParentName = _parentname;
        this.Size = _size;
    }
    public override string ToString()
    {
        return Id;
    }
}

/// <summary>
/// 产品布局
/// </summary>
public struct LayoutMoveData
{
    public string Id;
    /// <summary>
    /// The list is held by reference, so copies of this struct share the same MoveList and see each
    /// other's changes to it.
    /// </summary>
    public List<LMoveData> MoveList;
    public LayoutMoveData(string _id, List<LMoveData> _movelist)
    {
        this.Id = _id;
        this.MoveList = _movelist;
    }
    public override string ToString()
    {
        return Id;
    }
}

public struct LMoveData
{
    public string Title;
    /// <summary>
    /// Unlike the floor-plan types, the position stays a Vector3 rather than text.
    /// </summary>
    public Vector3 Position;
    public string SceneNumber;
    public LMoveData(string _title, Vector3 _position, string _scenenumber)
    {
        this.Title = _title;
        this.Position = _position;
        this.SceneNumber = _scenenumber;
    }
}

/// <summary>
/// 订单数据
/// </summary>
public struct OrderData
{
    public string OrderId;
    public string OrderNumber;
    public string OrderTime;
    public string OrderTotal;
    public string OrderPay;
    public string OrderState;
    public string OrderWay;
    public string OrderNote;
    public string OrderMinImage;
    public string OrderBigImage;

    public string CustomerName;
    public string CustomerPhone;
    public string CustomerAddress;
    /// <summary>
    /// Customer details are copied into the order itself, so an OrderData carries them without a
    /// separate CustomerData.
    /// </summary>
    public OrderData(string _id, string _number, string _time, string _total, string _pay, string _state, string _way, string _note, string _minimage, string _bigimage, string _cname, string _cphone, string _caddress)
    {
        this.OrderId = _id;
        this.OrderNumber = _number;
        this.OrderTime = _time;
        this.OrderTotal = _total;
        this.OrderPay = _pay;
        this.OrderState = _state;
        this.OrderWay = _way;
        this.OrderNote = _note;
        this.OrderMinImage = _minimage;
        this.OrderBigImage = _bigimage;

        this.CustomerName = _cname;
        this.CustomerPhone = _cphone;
        this.CustomerAddress = _caddress;
    }
    public override string ToString()
    {
        return OrderId;
    }
}

/// <summary>
/// 方案数据
/// </summary>
public struct PlanData
{
    public string Plan_Id;
    public string Plan_Name;
    public string Scene_Id;
    public string Scene_Number;
    public string Plan_Path;
    public string Plan_Time;
    public PlanData(string plan_id, string plan_name, string scene_id, string scene_number, string plan_path, string plan_time)
    {
        this.Plan_Id = plan_id;
        this.Plan_Name = plan_name;
        this.Scene_Id = scene_id;
        this.Scene_Number = scene_number;
        this.Plan_Path = plan_path;
        this.Plan_Time = plan_time;
    }
    public override string ToString()
    {
        return Plan_Id;
    }
}

/// <summary>
/// Default-constructed values, including Empty, have null strings and null lists, since only the
/// explicit constructor substitutes empty lists.
/// </summary>
public struct ProductData
{
    /// <summary>
    /// 产品主键
    /// </summary>
    public string Id;
    /// <summary>
    /// 关联的父产品
    /// </summary>
    public string ParentId;
    public string ParentName;
    public string Name;
    public string Image;
    public string BigImage;
    public string File_Path;
    public string Details;
    public string Size;
    public string Weight;
    public string Price;
    public ArrayList XiaoGuoList;
    public ArrayList PeiJianList;
    public ProductData(string id, string parentid, string parentname, string name, string image, string bigimage, string filepath, string details, string size, string weight, string price, ArrayList xiaoguo, ArrayList peijian)
    {
        this.Id = id;
        this.ParentId = parentid;
        this.ParentName = parentname;
        this.Name = name;
        this.Image = image;
        this.BigImage = bigimage;
        this.File_Path = filepath;
        this.Details = details;
        this.Size = size;
        this.Weight = weight;
        this.Price = price;
        // Null lists become new empty ArrayLists, so values built through this constructor can be
        // enumerated without null checks.
        this.XiaoGuoList = xiaoguo == null ? new ArrayList() : xiaoguo;
        this.PeiJianList = peijian == null ? new ArrayList() : peijian;
    }
    public override string ToString()
    {
        return Id;
    }

    /// <summary>
    /// Each access creates a new default value with every field null.
    /// </summary>
    public static ProductData Empty { get { return new ProductData(); } }
}

/// <summary>
/// 配件结构体
/// </summary>
public struct PeiJian
{
    public string Image;
    public string Name;
    public string Size;
    public PeiJian(string image, string name, string size)
    {
        this.Image = image;
        this.Name = name;
        this.Size = size;
    }
    public override string ToString()
    {
        // Returns Name rather than an id, unlike most types here.
        return Name;
    }
}

/// <summary>
/// 产品收藏
/// </summary>
public struct ProductFavoriteData
{
    /// <summary>
    /// With no ToString override, string conversion gives the type name, not an id.
    /// </summary>
    public string Id;
    public string Product_Id;
    public ProductFavoriteData(string fid, string pid)
    {
        Id = fid;
        Product_Id = pid;
    }
}

/// <summary>
/// 产品目录
/// </summary>
public struct ProductMenuData
{
    public string Id;
    public string Name;
    public string ParentId;
    public string Prodiy;
    public string Type;
    public ProductMenuData(string _id, string _name, string _parentid, string _prodiy, string _type)
    {
        this.Id = _id;
        this.Name = _name;
        this.ParentId = _parentid;
        this.Prodiy = _prodiy;
        this.Type = _type;
    }
    public override string ToString()
    {
        return Id;
    }
    /// <summary>
    /// Unlike default(ProductMenuData), which leaves every field null, this fills each field with
    /// an empty string.
    /// </summary>
    public static ProductMenuData GetEmpty()
    {
        return new ProductMenuData(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
    }

}

public struct SceneData
{
    public string Scene_Number;
    public string Scene_Image;
    public string Scene_Path;
    public string Scene_ID;
    public string Scene_Text;
    public int Type;
    public SceneData(string id, string number, string image, string path, string text, int type)
    {
        this.Scene_ID = id;
        this.Scene_Number = number;
        this.Scene_Image = image;
        this.Scene_Path = path;
        this.Scene_Text = text;
        this.Type = type;
    }
    /// <summary>
    /// The shorter form leaves Scene_Text empty and sets Type to 0.
    /// </summary>
    public SceneData(string id, string number, string image, string path)
    {
        this.Scene_ID = id;
        this.Scene_Number = number;
        this.Scene_Image = image;
        this.Scene_Path = path;
        this.Scene_Text = string.Empty;
        this.Type = 0;
    }
    /// <summary>
    /// An instance method that ignores this value's fields; Type -1 sets the result apart from
    /// scenes built by the four-argument constructor, which use 0.
    /// </summary>
    public SceneData GetEmpty()
    {
        return new SceneData(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, -1);
    }
    public override string ToString()
    {
        return Scene_ID;
    }
}

/// <summary>
/// 用户VR全景数据
/// </summary>
public struct UserVRData
{
    public string Id;
    public string SceneNumber;
    public string CreatTime;
    public string Image;
    public string Url;
    public UserVRData(string _id, string _scenenumber, string _creattime, string _image, string _url)
    {
        this.Id = _id;
        this.SceneNumber = _scenenumber;
        this.CreatTime = _creattime;
        this.Image = _image;
        this.Url = _url;
    }
    public override string ToString()
    {
        return this.Id;
    }
}
