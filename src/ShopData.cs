/// <summary>
/// 商城产品数据
/// </summary>
public class ShopData
{
    public string Id;

    public string Title;

    public string Price;

    public bool Favorite;

    public string ImagePath;

    public ShopData(string cid, string title, string price, string favorite, string src)
    {
        Id = cid;
        Title = title;
        Price = price;
        Favorite = favorite == "1";
        ImagePath = src;
    }
}
