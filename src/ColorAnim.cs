/*
 * Tints a target graphic and an optional list of extra graphics with a normal, highlighted or
 * disabled color, following the pointer and the interactable flag of the Selectable on the same
 * object. Start copies that flag once, Update copies it again whenever it changes, and each
 * assignment to Interactable repaints at once. Pointer enter and exit only update the hover state
 * and repaint while interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ColorAnim : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Color NormalColor = Color.white;

    public Color HighlightedColor = Color.white;

    public Color DisabledColor = Color.white;

    /// <summary>
    /// Backing field for Interactable, kept out of serialization so its value comes only from the
    /// Selectable at runtime.
    /// </summary>
    [System.NonSerialized]
    public bool interactable;

    public bool Interactable
    {
        get { return interactable; }
        set
        {
            interactable = value;

            // With no TargetGraphic the flag is still stored, but neither the target nor the list
            // is repainted.
            if (TargetGraphic != null)
            {
                if (!value)
                {
                    TargetGraphic.color = DisabledColor;

                    SetTargetGraphicListColor(DisabledColor);

                }
                else
                {
                    if (isPointInside)
                    {
                        TargetGraphic.color = HighlightedColor;
                        SetTargetGraphicListColor(HighlightedColor);
                    }
                    else
                    {
                        TargetGraphic.color = NormalColor;
                        SetTargetGraphicListColor(NormalColor);
                    }
                }
            }
        }
    }

    public Graphic TargetGraphic;

    public Graphic[] TargetGraphicList;

    /// <summary>
    /// Decides between the highlighted and normal color when Interactable turns true.
    /// </summary>
    bool isPointInside = false;

    void Start()
    {
        Interactable = GetComponent<Selectable>().interactable;
    }

    void SetTargetGraphicListColor(Color TempColor)
    {
        if (TargetGraphicList != null)
        {
            for (int i = 0; i < TargetGraphicList.Length; i++)
            {
                TargetGraphicList[i].color = TempColor;
            }
        }
    }

    /// <summary>
    /// Resets to the resting color so a hover tint does not remain when the object is re-enabled;
    /// TargetGraphic must be assigned here.
    /// </summary>
    void OnDisable()
    {
        if (interactable)
        {
            TargetGraphic.color = NormalColor;
            SetTargetGraphicListColor(NormalColor);
        }
        else
        {
            TargetGraphic.color = DisabledColor;
            SetTargetGraphicListColor(DisabledColor);
        }
    }

    public void OnPointerEnter(PointerEventData EventData)
    {
        // During a press, entering counts as hovering only if the press began on this object;
        // otherwise the previous hover state is kept.
        if (EventData.eligibleForClick)
        {
            if (EventData.pointerPress == this.gameObject)
            {
                isPointInside = true;
            }
        }
        else
        {
            isPointInside = true;
        }

        if (interactable && isPointInside)
        {
            TargetGraphic.color = HighlightedColor;
            SetTargetGraphicListColor(HighlightedColor);
        }
    }

    public void OnPointerExit(PointerEventData EventData)
    {
        isPointInside = false;

        if (interactable)
        {
            TargetGraphic.color = NormalColor;
            SetTargetGraphicListColor(NormalColor);
        }
    }

    void Update()
    {
        // Polling picks up interactable changes made elsewhere; the comparison keeps the setter
        // from repainting every frame.
        if ((GetComponent<Selectable>() != null) && (GetComponent<Selectable>().interactable != Interactable))
        {
            Interactable = GetComponent<Selectable>().interactable;
        }
    }
}
