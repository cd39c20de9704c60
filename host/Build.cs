/*
 * Creates GameObjects and attaches colliders, UI controls, audio sources and animations, returning
 * the new object or component so callers can keep configuring it. Every UI builder goes through
 * Ui, which gives the object a RectTransform and puts it on the UI layer. Button and Dropdown also
 * call Text, which adds a child named "Text" for the label or caption.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Small builders for the host's blank placeholder scenes and prefabs.
public static class Build
{
    public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0, string tag = null, string layer = null)
    {
        var go = new GameObject(name);
        // The parent is set without keeping the world position, and the position is set after
        // that, so x, y and z are always local to the parent.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, z);
        if (tag != null) go.tag = tag;
        if (layer != null) go.layer = LayerMask.NameToLayer(layer);
        return go;
    }

    public static GameObject Ui(string name, GameObject parent = null, float x = 0, float y = 0, string tag = null)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        // The same x and y go to both the anchored position and the local position, with z left at
        // 0.
        go.transform.localPosition = new Vector3(x, y, 0);
        if (tag != null) go.tag = tag;
        go.layer = LayerMask.NameToLayer("UI");
        return go;
    }

    public static BoxCollider Box(GameObject go, float sx = 1, float sy = 1, float sz = 1, bool trigger = false, float cy = 0)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(sx, sy, sz);
        // Only the vertical centre is offset: with sy 1 and cy 0.5, the box spans 0 to 1 above the
        // object's origin and rests on it.
        box.center = new Vector3(0, cy, 0);
        box.isTrigger = trigger;
        return box;
    }

    public static Button Button(string name, GameObject parent, UnityAction onClick = null, string label = null)
    {
        var go = Ui(name, parent);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        if (label != null) Text("Text", go, label);
        return button;
    }

    public static Text Text(string name, GameObject parent, string text = "", float x = 0, float y = 0)
    {
        var t = Ui(name, parent, x, y).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Image Image(string name, GameObject parent, float x = 0, float y = 0)
    {
        return Ui(name, parent, x, y).AddComponent<Image>();
    }

    public static Slider Slider(string name, GameObject parent, float min, float max, float value, bool wholeNumbers = false)
    {
        var s = Ui(name, parent).AddComponent<Slider>();
        s.minValue = min;
        s.maxValue = max;
        s.wholeNumbers = wholeNumbers;
        s.value = value;
        return s;
    }

    public static Dropdown Dropdown(string name, GameObject parent, params string[] options)
    {
        var d = Ui(name, parent).AddComponent<Dropdown>();
        d.ClearOptions();
        // The caption is created after ClearOptions and before AddOptions, so the options are
        // added to a dropdown that already has its caption text.
        d.captionText = Text("Text", d.gameObject);
        d.AddOptions(new List<string>(options));
        return d;
    }

    public static AudioSource Audio(GameObject go, string clip = "clip", float length = 1)
    {
        var a = go.AddComponent<AudioSource>();
        a.clip = new AudioClip(clip, length);
        return a;
    }

    public static Animation Anim(GameObject go, float length, bool loop, params string[] clips)
    {
        // An existing Animation is reused, so repeated calls on one object collect clips with
        // different lengths and looping into one component.
        var a = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
        foreach (var c in clips) a.AddClip(c, length, loop);
        return a;
    }
}
