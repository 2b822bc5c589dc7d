using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small builders for the objects the editor's scenes hold. Art is a blank placeholder: images
/// are plain colour, texts start with what the scene file would hold.
/// </summary>
public static class SceneKit
{
    /// <summary>
    /// Placeholder gun values for both scenes: the store's name and the match's (pool) name,
    /// price (GunInfo.cost), damage, fire rate, recoil, lag, knockback, ammo, pellets, reload seconds.
    /// </summary>
    public static readonly (string store, string match, float cost, float damage, float fireRate, int recoil, float lagTime, float knockBack, int ammo, int bullets, float reload)[] GunValues =
    {
        ("UMP45", "UMP45", 500, 30, 0.08f, 1, 0.2f, 0, 30, 1, 2), ("Scar", "Scar", 1500, 45, 0.1f, 2, 0.2f, 0, 30, 1, 2.5f),
        ("AWM", "AWM", 3000, 300, 1.2f, 8, 1, 0.5f, 5, 1, 3), ("M870", "M870", 1200, 40, 0.8f, 6, 0.5f, 0.5f, 8, 8, 3),
        ("AK12", "AK12", 2000, 50, 0.1f, 3, 0.2f, 0, 30, 1, 2.5f), ("SPAS12", "SPAS12", 2500, 35, 0.3f, 5, 0.4f, 0.3f, 8, 8, 3),
        ("M249", "M249", 4000, 35, 0.07f, 2, 0.2f, 0, 100, 1, 5), ("M82A1", "M82A1", 5000, 400, 0.8f, 9, 1, 1, 10, 1, 3.5f),
        ("RailGunAssault", "RailGun1", 18000, 150, 0.2f, 2, 0.5f, 0.3f, 20, 1, 3), ("RailGunSniper", "RailGun2", 25000, 1000, 1.5f, 10, 1.5f, 1, 4, 1, 4),
    };

    /// <summary>Gives a Guns component the placeholder values of the gun named (store or match name).</summary>
    public static void GunStats(global::Guns g, string name)
    {
        var v = Array.Find(GunValues, x => x.store == name || x.match == name);
        g.damage = v.damage; g.fireRate = v.fireRate; g.recoil = v.recoil; g.lagTime = v.lagTime;
        g.knockBack = v.knockBack; g.ammo = v.ammo; g.bullets = v.bullets; g.reloadTime = v.reload;
    }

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

    /// <summary>Tints a button dark, as the pressed one of a group shows.</summary>
    public static void Dark(Button b)
    {
        var colors = b.colors;
        colors.normalColor = colors.highlightedColor = new Color(0.3f, 0.3f, 0.3f, 1f);
        b.colors = colors;
    }
}
