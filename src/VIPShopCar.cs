/// <summary>
/// 商城购物车：客户端没有购物车数据，只提示购物车为空
/// </summary>
public static class VIPShopCar
{
    public static void Show()
    {
        UguiMessageBox.Show("提示", "购物车中暂无商品");
    }
}
