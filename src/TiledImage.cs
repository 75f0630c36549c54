/*
 * Makes a RawImage repeat its texture instead of stretching it, by recomputing the UV rect
 * whenever the rect's size changes.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 平铺图
/// 把此脚本加到RawImage对象上
/// 根据RawImage对象的宽高调整UV,这样贴图就不会拉伸变形了,同时保持了运行时的可变性
/// </summary>

[AddComponentMenu("UI/TiledImage")]
public class TiledImage : RawImage
{
    protected override void OnRectTransformDimensionsChange()
    {

        base.OnRectTransformDimensionsChange();
        
        Vector2 size = rectTransform.sizeDelta; // sizeDelta是RAWIMAGE的宽高( x.y )
        
        // Example: a 512x256 rect with a 128x128 texture gives a UV rect 4 wide and 2 high.
        if (texture != null)
            uvRect = new Rect(0, 0, size.x / texture.width, size.y / texture.height);//UV
    }
}
