// Stand-in for UnityEngine.EventSystems: pointer data, handler interfaces, ExecuteEvents; no raycasts (nothing is drawn).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnRectTransformDimensionsChange() { }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { }
    }

    public struct RaycastResult { }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position, delta, pressPosition;
        public InputButton button;
        public GameObject pointerEnter, pointerPress;
        public bool eligibleForClick;
        public Camera pressEventCamera;
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit((PointerEventData)d);
        internal static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
        internal static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);
        internal static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);

        static IEnumerable<T> Handlers<T>(GameObject go) =>
            go == null ? Enumerable.Empty<T>() : go.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>();

        /// <summary>Calls the function on every enabled handler of T on the object; script exceptions are reported.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var list = Handlers<T>(target).ToList();
            foreach (var h in list) EngineHost.Safe(() => functor(h, eventData));
            return list.Count > 0;
        }

        /// <summary>The object itself or its nearest ancestor that handles T, as a pointer event bubbles up.</summary>
        internal static GameObject GetEventHandler<T>(GameObject go)
        {
            for (var t = go?.transform; t != null; t = t.parent) if (Handlers<T>(t.gameObject).Any()) return t.gameObject;
            return null;
        }
    }

    /// <summary>The host's pointer: a click on an object as a touch would make it.</summary>
    internal static class UIInput
    {
        /// <summary>Raises pointer down, up and click (while still eligible) on the object or the ancestor that handles each, at the object's position or the given screen point.</summary>
        public static bool Click(GameObject go, Vector2? point = null)
        {
            if (go == null || !go.activeInHierarchy) return false;
            Vector2 at = point ?? (Vector2)go.transform.position;
            var data = new PointerEventData(EventSystem.current) { position = at, pressPosition = at, pointerEnter = go, eligibleForClick = true };
            var down = ExecuteEvents.GetEventHandler<IPointerDownHandler>(go);
            var click = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            data.pointerPress = down ?? click;
            bool handled = ExecuteEvents.Execute(down, data, ExecuteEvents.pointerDownHandler);
            handled |= ExecuteEvents.Execute(ExecuteEvents.GetEventHandler<IPointerUpHandler>(go), data, ExecuteEvents.pointerUpHandler);
            if (data.eligibleForClick) handled |= ExecuteEvents.Execute(click, data, ExecuteEvents.pointerClickHandler);
            return handled;
        }
    }
}
