using UnityEngine.UI;

/// <summary>
/// 产品详情文本
/// </summary>
public class LinkImageText : Text
{
}
