/*
 * Sets a Canvas scale factor from screen height and an aspect ratio capped at a maximum, and
 * writes that same capped ratio into the AspectRatioFitter on UIArea. This runs on Awake (also in
 * edit mode) or from the context menu. The static helpers give other code the capped ratio and a
 * matching reference height.
 */
using UnityEngine;
using UnityEngine.UI;
[ExecuteInEditMode]
[RequireComponent(typeof(Canvas))]

public class UICanvesScaler : MonoBehaviour
{

    /// <summary>
    /// This shared cap applies when SelfMaxAspectRatio is 0; GetScaleHeight and GetAspectRatio
    /// always use this cap.
    /// </summary>
    public static float MaxAspectRatio = 2f;
    public float SelfMaxAspectRatio;
    public RectTransform UIArea;
    private CanvasScaler CanvasScaler;
    Vector2 DefaultSize = new Vector2(1024f, 768);
    private float m_PrevScaleFactor = 1;
    private Canvas UICanvas;
    [ContextMenu("Awake")]
    void Awake()
    {
        UICanvas = GetComponent<Canvas>();
        UpdateCanvas();
    }

    void UpdateCanvas()
    {
        //自动校准Content适配的uicanves
        if (Screen.height == 0)
        {
            return;
        }
        var AspectRatio = Screen.width / (float)Screen.height;
        if (SelfMaxAspectRatio != 0)
        {
            if (AspectRatio > SelfMaxAspectRatio)
                AspectRatio = SelfMaxAspectRatio;
        }
        else if (AspectRatio > MaxAspectRatio)
            AspectRatio = MaxAspectRatio;
        // Screen height times the capped ratio, divided by the 1024 reference width. Example:
        // 2560×1080 has a ratio of about 2.37, capped to 2, which gives 1080 × 2 / 1024 ≈ 2.11.
        var scaleFactor = Screen.height * AspectRatio / DefaultSize.x;
        if (scaleFactor != m_PrevScaleFactor)
        {
            Debug.Log(Screen.width + ":" + Screen.height);
            m_PrevScaleFactor = scaleFactor;
            UICanvas.scaleFactor = m_PrevScaleFactor;
        }
        // UIArea must carry an AspectRatioFitter for this comparison and assignment.
        if (!Mathf.Approximately(AspectRatio, UIArea.GetComponent<AspectRatioFitter>().aspectRatio))
        {
            UIArea.GetComponent<AspectRatioFitter>().aspectRatio = AspectRatio;

        }
    }

    /// <summary>
    /// Returns 1024 divided by the capped ratio, for example 1024 / 1.5 ≈ 682.67.
    /// </summary>
    public static float GetScaleHeight()
    {
        var AspectRatio = Screen.width / (float)Screen.height;
        if (AspectRatio > MaxAspectRatio)
            AspectRatio = MaxAspectRatio;
        Debug.Log("ScaleHeight:" + 1024 / AspectRatio);
        return 1024 / AspectRatio;
    }

    public static float GetAspectRatio()
    {
        if (Screen.height == 0)
        {
            return 0;
        }
        var AspectRatio = Screen.width / (float)Screen.height;
        if (AspectRatio > MaxAspectRatio)
            AspectRatio = MaxAspectRatio;
        return AspectRatio;
    }
}
