// Stand-in for the Unity engine: the UI event system (selected object, touches over UI, drag, and the host's clicks and typing).
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>The base of every UI component.</summary>
    public abstract class UIBehaviour : MonoBehaviour { }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    /// <summary>
    /// The scene's event system: the enabled one is current. It knows the selected UI object and,
    /// from the touches the host sets (Input.SetTouch with the UI object under the finger), which
    /// touch is over UI. The host delivers clicks, typing and drags through it.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        static EventSystem active;
        GameObject selected;

        public static EventSystem current { get { return active ? active : null; } set { active = value; } }

        void OnEnable() { active = this; }
        void OnDisable() { if (active == this) active = null; }

        public GameObject currentSelectedGameObject { get { return selected ? selected : null; } }
        public void SetSelectedGameObject(GameObject selectedObject) { selected = selectedObject; }

        /// <summary>True while the touch with this finger id is over a live UI object.</summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            GameObject over = Input.ObjectUnder(pointerId);
            return over && over.activeInHierarchy;
        }

        /// <summary>A finger comes down: as in the engine, the selectable under it (or none) becomes selected.</summary>
        internal void PointerDown(GameObject over)
        {
            Selectable s = over && over.activeInHierarchy ? over.GetComponentInParent<Selectable>() : null;
            selected = s && s.isActiveAndEnabled ? s.gameObject : null;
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

        /// <summary>
        /// The host drags over a UI object: the first object from it up to the root that has drag
        /// handlers gets OnDrag, with the first touch's position and the given delta.
        /// </summary>
        public bool Drag(GameObject target, Vector2 delta)
        {
            var data = new PointerEventData(this) { delta = delta };
            if (Input.touchCount > 0) data.position = Input.GetTouch(0).position;
            if (!target || !target.activeInHierarchy) return false;
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                var handlers = t.gameObject.GetComponents<IDragHandler>();
                bool any = false;
                foreach (var h in handlers)
                    if (!(h is Behaviour b) || b.isActiveAndEnabled) { h.OnDrag(data); any = true; }
                if (any) return true;
            }
            return false;
        }
    }
}
