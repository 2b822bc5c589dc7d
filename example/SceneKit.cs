using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small builders for the objects the editor's scenes hold. Art is a blank placeholder: images
/// are plain colour, texts start with what the scene file would hold.
/// </summary>
public static class SceneKit
{
    public static GameObject Obj(string name, Transform parent = null, Vector3 position = default(Vector3))
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
    {
        var c = go.AddComponent<T>();
        set?.Invoke(c);
        return c;
    }

    public static GameObject Panel(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.AddComponent<Image>();
        go.SetActive(active);
        return go;
    }

    public static Text Label(string name, Transform parent, string text = "")
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        var t = go.AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>A button with its "Text" child, its onClick wired as the editor wires it.</summary>
    public static Button Button(string name, Transform parent, string caption, Component target = null, string method = null, params object[] argument)
    {
        var go = Panel(name, parent);
        var b = go.AddComponent<Button>();
        Label("Text", go.transform, caption);
        if (target != null) b.onClick.AddPersistentListener(target, method, argument);
        return b;
    }

    public static Toggle Toggle(string name, Transform parent, bool isOn, Component target, string method, params object[] argument)
    {
        var go = Panel(name, parent);
        var t = go.AddComponent<Toggle>();
        t.isOn = isOn;
        Label("Label", go.transform, name);
        t.onValueChanged.AddPersistentListener(target, method, argument);
        return t;
    }

    public static Slider Slider(string name, Transform parent, float min, float max, float value, Component target = null, string method = null)
    {
        var go = Panel(name, parent);
        var s = go.AddComponent<Slider>();
        s.minValue = min; s.maxValue = max; s.wholeNumbers = true; s.value = value;
        if (target != null) s.onValueChanged.AddPersistentListener(target, method);
        return s;
    }
}
