// Stand-in for the Unity engine: uGUI components (Text, Image, Button, Toggle, Slider, ScrollRect, InputField), CanvasGroup and RectTransform layout.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Layout of a UI element relative to its anchors: the offsets of its lower-left and upper-right
    /// corners follow from the anchored position, the size delta and the pivot, as in the engine.
    /// </summary>
    public partial class RectTransform
    {
        Vector2 anchored;
        Vector2 size;
        Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get { return size; } set { size = value; } }

        public Vector2 offsetMin
        {
            get { return new Vector2(anchored.x - size.x * pivot.x, anchored.y - size.y * pivot.y); }
            set
            {
                Vector2 d = value - offsetMin;
                size = size - d;
                anchored = anchored + new Vector2(d.x * (1f - pivot.x), d.y * (1f - pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get { return new Vector2(anchored.x + size.x * (1f - pivot.x), anchored.y + size.y * (1f - pivot.y)); }
            set
            {
                Vector2 d = value - offsetMax;
                size = size + d;
                anchored = anchored + new Vector2(d.x * pivot.x, d.y * pivot.y);
            }
        }
    }

    /// <summary>Fades a UI subtree as a whole.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        float alphaValue = 1f;
        public float alpha { get { return alphaValue; } set { alphaValue = Mathf.Clamp01(value); } }
    }
}

namespace UnityEngine.UI
{
    /// <summary>The tints of a selectable in its states.</summary>
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor;

        public static ColorBlock defaultColorBlock
        {
            get { return new ColorBlock { normalColor = new Color(1f, 1f, 1f, 1f), highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f) }; }
        }
    }

    /// <summary>Anything drawn on a canvas; nothing is drawn here, the colour is kept.</summary>
    public abstract class Graphic : UIBehaviour
    {
        Color colorValue = Color.white;
        public virtual Color color { get { return colorValue; } set { colorValue = value; } }
    }

    public class Text : Graphic
    {
        string textValue = "";
        public virtual string text { get { return textValue; } set { textValue = value ?? ""; } }
    }

    public class Image : Graphic { }

    /// <summary>
    /// A UI control the user can press; it answers only while active and enabled. The controls keep
    /// their events in writable fields: Instantiate copies those (listeners included), not readonly ones.
    /// </summary>
    public class Selectable : UIBehaviour
    {
        ColorBlock colorBlock = ColorBlock.defaultColorBlock;
        public ColorBlock colors { get { return colorBlock; } set { colorBlock = value; } }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent clicked = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return clicked; } }

        /// <summary>A click as the user makes it: only an active, enabled button raises onClick.</summary>
        internal bool Press()
        {
            if (!isActiveAndEnabled) return false;
            clicked.Invoke();
            return true;
        }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        bool on;
        ToggleEvent changed = new ToggleEvent();
        public ToggleEvent onValueChanged { get { return changed; } }

        /// <summary>Setting a new value raises onValueChanged with it.</summary>
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                changed.Invoke(on);
            }
        }

        /// <summary>A click as the user makes it: flips an active, enabled toggle.</summary>
        internal bool Press()
        {
            if (!isActiveAndEnabled) return false;
            isOn = !isOn;
            return true;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        float min, max = 1f, current;
        bool whole;
        SliderEvent changed = new SliderEvent();
        public SliderEvent onValueChanged { get { return changed; } }

        /// <summary>Changing the range or wholeNumbers re-fits the value quietly, as the inspector does.</summary>
        public float minValue { set { min = value; current = Fit(current); } }
        public float maxValue { set { max = value; current = Fit(current); } }
        public bool wholeNumbers { set { whole = value; current = Fit(current); } }

        /// <summary>Clamped to [minValue, maxValue], rounded when wholeNumbers; a new value raises onValueChanged.</summary>
        public float value
        {
            get { return current; }
            set
            {
                float v = Fit(value);
                if (v == current) return;
                current = v;
                changed.Invoke(current);
            }
        }

        float Fit(float v)
        {
            v = Mathf.Clamp(v, Math.Min(min, max), Math.Max(min, max));
            return whole ? Mathf.Round(v) : v;
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
    }

    /// <summary>
    /// A one-line text entry: the typed text shows in textComponent (the child "Text"), the
    /// placeholder shows while it is empty; onEndEdit is raised when typing ends.
    /// </summary>
    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        public Text textComponent;
        public Graphic placeholder;
        SubmitEvent endEdit = new SubmitEvent();
        public SubmitEvent onEndEdit { get { return endEdit; } }

        /// <summary>The user types the whole text and leaves the field: the text shows, then onEndEdit is raised.</summary>
        internal bool Type(string typed)
        {
            if (!isActiveAndEnabled) return false;
            string text = typed ?? "";
            if (textComponent) textComponent.text = text;
            if (placeholder) placeholder.enabled = text.Length == 0;
            endEdit.Invoke(text);
            return true;
        }
    }
}
