// Stand-in for the UI layout components: they hold their settings; no layout pass runs (nothing is drawn).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [NonSerialized] protected DrivenRectTransformTracker m_Tracker;
        [NonSerialized] readonly List<RectTransform> children = new List<RectTransform>();

        public RectOffset padding { get => m_Padding; set => SetProperty(ref m_Padding, value); }
        protected RectTransform rectTransform => (RectTransform)transform;
        protected List<RectTransform> rectChildren => children;

        /// <summary>Collects the active children, as the layout pass does first.</summary>
        public virtual void CalculateLayoutInputHorizontal()
        {
            children.Clear();
            children.AddRange(rectTransform.children.Where(c => c.gameObject.activeInHierarchy).Cast<RectTransform>());
        }
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        protected void SetProperty<T>(ref T currentValue, T newValue) => currentValue = newValue;
        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis) { }
        /// <summary>Places a child from the parent's top-left corner: pos along the axis, size across it.</summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null) return;
            var s = rect.sizeDelta;
            var p = rect.anchoredPosition;
            if (axis == 0) { s.x = size; p.x = pos + size * rect.pivot.x; }
            else { s.y = size; p.y = -pos - size * (1 - rect.pivot.y); }
            rect.sizeDelta = s;
            rect.anchoredPosition = p;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        public override void CalculateLayoutInputVertical() { }
        public override void SetLayoutHorizontal() { }
        public override void SetLayoutVertical() { }
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100), spacing;
        public int constraintCount = 2;
        public override void CalculateLayoutInputVertical() { }
        public override void SetLayoutHorizontal() { }
        public override void SetLayoutVertical() { }
    }

    public class LayoutElement : UIBehaviour
    {
        public float minHeight = -1, preferredWidth = -1, preferredHeight = -1;
    }

    public static class LayoutUtility
    {
        static LayoutElement Element(RectTransform rect) => rect.GetComponent<LayoutElement>();
        public static float GetMinSize(RectTransform rect, int axis) => axis == 0 ? 0 : Math.Max(0, Element(rect)?.minHeight ?? 0);
        public static float GetPreferredSize(RectTransform rect, int axis) =>
            Math.Max(GetMinSize(rect, axis), (axis == 0 ? Element(rect)?.preferredWidth : Element(rect)?.preferredHeight) ?? 0);
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public float aspectRatio { get; set; } = 1f;
    }
}
