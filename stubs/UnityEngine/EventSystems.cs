// Stand-in for the Unity engine: the UI event system (selected object, touches over UI, pointer down / up, drag, event triggers, and the host's clicks and typing).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>The base of every UI component.</summary>
    public abstract class UIBehaviour : MonoBehaviour { }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        /// <summary>The screen position of the finger, as the event happens.</summary>
        public Vector2 position { get; set; }
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public enum EventTriggerType { PointerDown = 2, PointerUp = 3 }

    /// <summary>The editor's event trigger: each entry calls its listeners when its pointer event reaches the object.</summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [System.Serializable] public class TriggerEvent : UnityEngine.Events.UnityEvent<BaseEventData> { }

        [System.Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerDown;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers) if (entry.eventID == id) entry.callback.Invoke(eventData);
        }

        public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
    }

    /// <summary>
    /// The scene's event system: the enabled one is current. It knows the selected UI object and,
    /// from the touches the host sets (Input.SetTouch with the UI object under the finger), which
    /// touch is over UI and what a finger presses, drags and releases. The host clicks and types
    /// through it too.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        static EventSystem active;
        GameObject selected;

        public static EventSystem current { get { return active ? active : null; } }

        void OnEnable() { active = this; }
        void OnDisable() { if (active == this) active = null; }

        public GameObject currentSelectedGameObject { get { return selected ? selected : null; } }

        /// <summary>True while the touch with this finger id is over a live UI object.</summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            GameObject over = Input.ObjectUnder(pointerId);
            return over && over.activeInHierarchy;
        }

        /// <summary>
        /// A finger comes down: as in the engine, the selectable under it (or none) becomes selected,
        /// and the first object from it up to the root with pointer-down handlers is pressed.
        /// </summary>
        internal void PointerDown(int fingerId, GameObject over)
        {
            Selectable s = over && over.activeInHierarchy ? over.GetComponentInParent<Selectable>() : null;
            selected = s && s.isActiveAndEnabled ? s.gameObject : null;
            pressed.Remove(fingerId);
            if (!over || !over.activeInHierarchy) return;
            pressed[fingerId] = over;
            Send<IPointerDownHandler>(over, h => h.OnPointerDown(new PointerEventData(this)));
        }

        /// <summary>The finger moves: the first object from the one it pressed up to the root with drag handlers is dragged.</summary>
        internal void PointerMove(int fingerId, Vector2 position)
        {
            if (pressed.TryGetValue(fingerId, out GameObject down) && down && down.activeInHierarchy)
                Send<IDragHandler>(down, h => h.OnDrag(new PointerEventData(this) { position = position }));
        }

        /// <summary>
        /// The finger lifts: the object it pressed gets pointer-up, and a button it pressed is clicked
        /// when the finger lifts over that same button.
        /// </summary>
        internal void PointerUp(int fingerId, GameObject over)
        {
            if (!pressed.TryGetValue(fingerId, out GameObject down)) return;
            pressed.Remove(fingerId);
            if (!down || !down.activeInHierarchy) return;
            Send<IPointerUpHandler>(down, h => h.OnPointerUp(new PointerEventData(this)));
            Button button = down.GetComponentInParent<Button>();
            if (button && over && over.GetComponentInParent<Button>() == button) button.Press();
        }

        readonly Dictionary<int, GameObject> pressed = new Dictionary<int, GameObject>();

        static void Send<T>(GameObject target, System.Action<T> call) where T : class
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                bool any = false;
                foreach (var h in t.gameObject.GetComponents<T>())
                    if (!(h is Behaviour b) || b.isActiveAndEnabled) { call(h); any = true; }
                if (any) return;
            }
        }

        /// <summary>
        /// The host's click on a UI object: its selectable (itself or a parent) becomes selected, then a
        /// Button raises onClick and a Toggle flips. False when there is nothing active and enabled to press.
        /// </summary>
        public bool Click(GameObject target)
        {
            Selectable s = target ? target.GetComponentInParent<Selectable>() : null;
            if (!s || !s.isActiveAndEnabled) return false;
            selected = s.gameObject;
            if (s is Button b) return b.Press();
            if (s is Toggle t) return t.Press();
            return true;
        }

        /// <summary>The host types into an input field: it is selected, its text set, then onEndEdit raised.</summary>
        public bool Type(GameObject target, string text)
        {
            InputField field = target ? target.GetComponentInParent<InputField>() : null;
            if (!field || !field.isActiveAndEnabled) return false;
            selected = field.gameObject;
            return field.Type(text);
        }
    }
}
