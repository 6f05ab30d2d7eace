// Stands in for UnityEngine.EventSystems: the handler interfaces, the event data, UIBehaviour and
// EventTrigger, and (internal) the way Unity's EventSystem delivers a tap or a drag to them.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

    public class BaseEventData
    {
        public bool used { get; private set; }
        public void Use() { used = true; }
    }

    /// <summary>
    /// Built here with a parameterless constructor, while Unity's PointerEventData constructor
    /// takes the EventSystem; Unity's class also carries members this one lacks, such as
    /// useDragThreshold and pointerCurrentRaycast.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public bool eligibleForClick { get; set; }
        public bool dragging { get; set; }
        public int clickCount { get; set; }
        public InputButton button { get; set; }

        /// <summary>Screen-space overlay canvas: no camera.</summary>
        public Camera pressEventCamera { get { return null; } }
    }

    /// <summary>
    /// IsActive matches Unity's, but Unity's UIBehaviour also declares protected virtual Awake,
    /// OnEnable, OnDisable, Start, OnDestroy and layout callbacks such as
    /// OnRectTransformDimensionsChange, which a subclass of this stub cannot override.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    /// <summary>
    /// What Unity's EventSystem (touch input) does with one pointer: the handlers of each event are
    /// the enabled components of one object that implement its interface; down, click, drag and
    /// drop go to the nearest object up the hierarchy that has a handler.
    /// </summary>
    internal static class Pointer
    {
        static bool Execute<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            if (go == null || go.destroyed) return false;
            bool handled = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is T handler)) continue;
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                Engine.Run(() => call(handler));
                handled = true;
            }
            return handled;
        }

        static GameObject Handler<T>(GameObject go) where T : class, IEventSystemHandler
        {
            for (Transform t = go == null ? null : go.rectTransform; t != null; t = t.parentTransform)
                foreach (Component c in t.owner.components)
                    if (c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)) return t.owner;
            return null;
        }

        static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            GameObject handler = Handler<T>(go);
            Execute(handler, call);
            return handler;
        }

        /// <summary>Whether a CanvasGroup above lets the pointer reach go.</summary>
        internal static bool Reachable(GameObject go)
        {
            for (Transform t = go.rectTransform; t != null; t = t.parentTransform)
            {
                CanvasGroup g = t.owner.GetComponent<CanvasGroup>();
                if (g != null && g.isActiveAndEnabled && !g.blocksRaycasts) return false;
                if (g != null && g.isActiveAndEnabled && g.ignoreParentGroups) break;
            }
            return true;
        }

        static void Enter(PointerEventData data, GameObject go)
        {
            data.pointerEnter = go;
            for (Transform t = go.rectTransform; t != null; t = t.parentTransform)
                Execute<IPointerEnterHandler>(t.owner, h => h.OnPointerEnter(data));
        }

        static void Exit(PointerEventData data)
        {
            GameObject go = data.pointerEnter;
            for (Transform t = go == null || go.destroyed ? null : go.rectTransform; t != null; t = t.parentTransform)
                Execute<IPointerExitHandler>(t.owner, h => h.OnPointerExit(data));
            data.pointerEnter = null;
        }

        static PointerEventData Press(GameObject go)
        {
            Vector3 p = go.rectTransform.position;
            var data = new PointerEventData { position = new Vector2(p.x, p.y), pressPosition = new Vector2(p.x, p.y), eligibleForClick = true, clickCount = 1 };
            Enter(data, go);
            GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            if (pressed == null) pressed = Handler<IPointerClickHandler>(go);
            data.pointerPress = pressed;
            data.rawPointerPress = go;
            return data;
        }

        static bool Release(PointerEventData data, GameObject over)
        {
            bool handled = data.pointerPress != null;
            Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
            if (data.pointerPress != null && data.eligibleForClick && over != null && Handler<IPointerClickHandler>(over) == data.pointerPress)
                Execute<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
            data.pointerPress = null;
            data.rawPointerPress = null;
            return handled;
        }

        /// <summary>Press and release on go; true if some handler took the press.</summary>
        internal static bool Tap(GameObject go)
        {
            PointerEventData data = Press(go);
            bool handled = Release(data, go);
            Exit(data);
            return handled;
        }

        /// <summary>Press on go, one move by (dx, dy), release over drop (or over nothing).</summary>
        internal static bool Drag(GameObject go, float dx, float dy, GameObject drop)
        {
            PointerEventData data = Press(go);
            GameObject dragged = Handler<IDragHandler>(go);
            data.pointerDrag = dragged;
            if (dragged != null) Execute<IInitializePotentialDragHandler>(data.pointerDrag, h => h.OnInitializePotentialDrag(data));
            data.delta = new Vector2(dx, dy);
            data.position = data.pressPosition + data.delta;
            if (drop != null) { Exit(data); Enter(data, drop); }
            // The drag begins on any move, even dx = dy = 0. Unity's input module begins it only
            // once the pointer has moved past EventSystem.pixelDragThreshold from pressPosition,
            // unless useDragThreshold was cleared, and it sends OnDrag on every later move rather
            // than once.
            if (data.pointerDrag != null)
            {
                Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
                data.dragging = true;
                if (data.pointerPress != data.pointerDrag)
                {
                    Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
                    data.eligibleForClick = false;
                    data.pointerPress = null;
                }
                Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
            }
            data.delta = Vector2.zero;
            Release(data, drop);
            if (data.dragging)
            {
                if (drop != null) ExecuteHierarchy<IDropHandler>(drop, h => h.OnDrop(data));
                Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
            }
            data.pointerDrag = null;
            data.dragging = false;
            Exit(data);
            return dragged != null;
        }

        internal static bool Draggable(GameObject go)
        {
            foreach (Component c in go.components)
                if (c is IDragHandler && (!(c is Behaviour b) || b.isActiveAndEnabled) && !(c is UnityEngine.UI.ScrollRect))
                    return true;
            return false;
        }
    }
}
