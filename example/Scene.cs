using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.UI;

/// Small helpers that make a scene's objects in code, the way Unity's editor would hold them.
public static class Scene
{
    public static GameObject Obj(string name, Transform parent = null, Vector3 position = default, int layer = 0)
    {
        var go = new GameObject(name) { layer = layer };
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    public static GameObject Inactive(GameObject go) { go.SetActive(false); return go; }

    public static T Add<T>(string name, Transform parent = null, Vector3 position = default) where T : Component =>
        Obj(name, parent, position).AddComponent<T>();

    public static GameObject UI(string name, Transform parent)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<RectTransform>();
        return go;
    }

    public static Text Text(string name, Transform parent, string text = "")
    {
        var t = UI(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Image Image(string name, Transform parent, string sprite = null)
    {
        var i = UI(name, parent).AddComponent<Image>();
        if (sprite != null) i.sprite = Sprite(sprite);
        return i;
    }

    public static Button Button(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
    {
        var b = UI(name, parent).AddComponent<Button>();
        b.onClick.AddListener(onClick);
        return b;
    }

    public static Sprite Sprite(string name) => Resources.Load<Sprite>(name);
    public static AudioClip Clip(string name) => Resources.Load<AudioClip>(name);

    /// A thin box collider: the planes the game casts rays against, and triggers.
    public static BoxCollider Box(string name, Vector3 center, Vector3 size, int layer = 0, bool trigger = false, string tag = "Untagged")
    {
        GameObject go = Obj(name, null, center, layer);
        go.tag = tag;
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    /// Gives every unset object field of a script a blank placeholder under the given parent, as a
    /// scene's plain objects would be: a child named after the field, holding the component.
    public static T Fill<T>(T script, Transform parent) where T : Component
    {
        foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (f.GetValue(script) is UnityEngine.Object o && o != null) continue;
            Type t = f.FieldType;
            object value = null;
            if (t == typeof(GameObject)) value = Inactive(UI(f.Name, parent));
            else if (t == typeof(Transform)) value = Obj(f.Name).transform;
            else if (t == typeof(Sprite)) value = Sprite(f.Name);
            else if (t == typeof(AudioClip)) value = Clip(f.Name);
            else if (typeof(Component).IsAssignableFrom(t) && t.Assembly == typeof(Component).Assembly) value = UI(f.Name, parent).AddComponent(t);
            if (value != null) f.SetValue(script, value);
        }
        return script;
    }
}
