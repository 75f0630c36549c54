using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 取色器：在色板（ClickColorField）上点击或拖动取色，横向为色相，纵向为饱和度
/// </summary>
public class ColorPicker : MonoBehaviour
{
    /// <summary>
    /// 颜色改变事件
    /// </summary>
    public event UnityAction<Color> ColorChange;

    void Start()
    {
        GetComponent<ClickColorField>().PointerDown += PickColor;
    }

    private void PickColor(Vector3 worldPoint)
    {
        Rect rect = GetComponent<RectTransform>().rect;
        Vector3 point = transform.InverseTransformPoint(worldPoint);
        SetMainColor(Color.HSVToRGB(Mathf.Clamp01((point.x - rect.xMin) / rect.width), Mathf.Clamp01((point.y - rect.yMin) / rect.height), 1f));
    }

    public void SetMainColor(Color color)
    {
        if (ColorChange != null)
        {
            ColorChange(color);
        }
    }
}
