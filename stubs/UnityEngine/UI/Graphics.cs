// Stand-in for the UI graphics: Graphic and its Text, Image and RawImage hold their values; nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => (RectTransform)transform;
        public virtual void SetAllDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetLayoutDirty() { }
        /// <summary>Builds the mesh; nothing renders it, so the engine only calls it when asked.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) => true;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        const int FontSize = 14;
        [SerializeField] protected string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        string[] Lines => Regex.Replace(m_Text ?? "", "<[^>]*>", "").Split('\n');
        /// <summary>An estimate: the longest line at one font size per character.</summary>
        public virtual float preferredWidth => Lines.Max(l => l.Length) * FontSize;
        public virtual float preferredHeight => Lines.Length * FontSize * 1.2f;
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        float fill = 1f;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class RawImage : MaskableGraphic
    {
        Texture tex;
        public Texture texture { get => tex; set => tex = value; }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
    }

    public class VertexHelper
    {
        readonly List<UIVertex> verts = new List<UIVertex>();
        readonly List<int> indices = new List<int>();
        public void Clear() { verts.Clear(); indices.Clear(); }
        public void AddVert(UIVertex v) => verts.Add(v);
        public void AddTriangle(int idx0, int idx1, int idx2) => indices.AddRange(new[] { idx0, idx1, idx2 });
    }

    public class GraphicRaycaster : UIBehaviour
    {
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }

    public class CanvasScaler : UIBehaviour { }
}
