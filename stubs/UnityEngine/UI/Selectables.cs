// Stand-in for the UI controls: Button, Toggle (with groups), InputField, Slider, Dropdown, ScrollRect hold state and raise events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public ColorBlock colors { get; set; }
        internal bool Usable => interactable && isActiveAndEnabled;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public virtual void OnPointerClick(PointerEventData eventData) { if (Usable) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        ToggleGroup m_Group;

        public bool isOn { get => m_IsOn; set => Set(value); }
        public ToggleGroup group
        {
            get => m_Group;
            set { m_Group?.toggles.Remove(this); m_Group = value; Register(); }
        }

        void OnEnable() => Register();
        void OnDisable() => m_Group?.toggles.Remove(this);
        void Register()
        {
            if (m_Group == null || !isActiveAndEnabled || m_Group.toggles.Contains(this)) return;
            m_Group.toggles.Add(this);
            if (m_IsOn) m_Group.TurnOthersOff(this);
        }

        void Set(bool value)
        {
            if (m_IsOn == value) return;
            bool grouped = m_Group != null && m_Group.toggles.Contains(this);
            if (!value && grouped && !m_Group.allowSwitchOff && !m_Group.toggles.Any(t => t != this && t.m_IsOn)) return;
            m_IsOn = value;
            if (value && grouped) m_Group.TurnOthersOff(this);
            onValueChanged.Invoke(value);
        }

        public virtual void OnPointerClick(PointerEventData eventData) { if (Usable) isOn = !isOn; }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        [NonSerialized] internal readonly List<Toggle> toggles = new List<Toggle>();
        internal void TurnOthersOff(Toggle on) { foreach (var t in toggles.ToArray()) if (t != on && t.isOn) t.isOn = false; }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public Graphic placeholder;
        [SerializeField] string m_Text = "";
        public bool readOnly { get; set; }

        public string text
        {
            get => m_Text;
            set { value ??= ""; if (m_Text == value) return; m_Text = value; onValueChanged.Invoke(value); }
        }

        /// <summary>What a person does: types the text (raising onValueChanged) and ends the edit (raising onEndEdit).
        /// False when the field takes no typing (not interactable, read-only or inactive).</summary>
        internal bool SubmitText(string value)
        {
            if (!Usable || readOnly) return false;
            text = value;
            onEndEdit.Invoke(text);
            return true;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue, maxValue = 1f;
        [SerializeField] float m_Value;

        public float value
        {
            get => m_Value;
            set { value = Mathf.Clamp(value, minValue, maxValue); if (m_Value == value) return; m_Value = value; onValueChanged.Invoke(value); }
        }
    }

    public class Scrollbar : Selectable
    {
        public float size { get; set; } = 1f;
    }

    public class Dropdown : Selectable
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        [Serializable] public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public Text captionText;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;

        public List<OptionData> options { get => m_Options; set => m_Options = value ?? new List<OptionData>(); }
        public int value
        {
            get => m_Value;
            set
            {
                value = Math.Max(0, Math.Min(value, m_Options.Count - 1));
                if (m_Value == value) return;
                m_Value = value;
                if (captionText != null && value < m_Options.Count) captionText.text = m_Options[value].text;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content, viewport;
        public bool horizontal = true, vertical = true;
        public Vector2 velocity { get; set; }
        public float verticalNormalizedPosition { get; set; }
        public Scrollbar horizontalScrollbar { get; set; }
        public Scrollbar verticalScrollbar { get; set; }

        public virtual void OnBeginDrag(PointerEventData eventData) { }
        /// <summary>Moves the content with the pointer along the scrolling axes.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content != null) content.anchoredPosition += new Vector2(horizontal ? eventData.delta.x : 0, vertical ? eventData.delta.y : 0);
        }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}
