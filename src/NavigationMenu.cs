/// <summary>
/// 产品导航菜单（选择产品窗口的系列树）
/// </summary>
public class NavigationMenu : TreeMenu<NavigationMenu>
{
    public string FristSelectMenuId
    {
        get { return FristSelectItemId; }
    }

    public string SelectMenuId
    {
        get { return SelectItem.Data.Id; }
    }
}
