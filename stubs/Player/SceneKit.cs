// Stand-in for the engine's scene and prefab files: small builders that the C# scene definitions use for objects, UI and inspector wiring.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Kit
{
    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        if (!active) g.SetActive(false);
        return g;
    }

    public static T Obj<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    /// <summary>A prefab: a template that Instantiate copies and that never runs itself.</summary>
    public static GameObject Prefab(string name)
    {
        var g = new GameObject(name);
        Runtime.KeepAsTemplate(g);
        return g;
    }

    public static T Prefab<T>(string name) where T : Component { return Prefab(name).AddComponent<T>(); }

    public static Text Text(string name, Transform parent, string text = "")
    {
        var t = Obj<Text>(name, parent);
        t.text = text;
        return t;
    }

    public static Image Image(string name, Transform parent, Sprite sprite = null)
    {
        var i = Obj<Image>(name, parent);
        i.sprite = sprite;
        return i;
    }

    /// <summary>A button with a label child, calling target.method(args) when clicked, as an inspector-wired button does.</summary>
    public static Button Button(string name, Transform parent, string label, UnityEngine.Object target = null, string method = null, params object[] args)
    {
        var b = Obj<Button>(name, parent);
        if (label != null) Text("Text", b.transform, label);
        // Wired by method name when the scene is built. In Unity such listeners come from the
        // inspector, and the editor-only UnityEventTools.AddPersistentListener takes a delegate,
        // not a name.
        if (target != null) b.onClick.AddPersistentListener(target, method, args);
        return b;
    }

    public static InputField Input(string name, Transform parent, string text = "")
    {
        var f = Obj<InputField>(name, parent);
        f.SetTextWithoutNotify(text);
        return f;
    }

    public static Slider Slider(string name, Transform parent, float min, float max, float value, bool wholeNumbers = true)
    {
        var s = Obj<Slider>(name, parent);
        s.minValue = min;
        s.maxValue = max;
        s.wholeNumbers = wholeNumbers;
        s.SetValueWithoutNotify(value);
        return s;
    }

    public static Dropdown Dropdown(string name, Transform parent, params string[] options)
    {
        var d = Obj<Dropdown>(name, parent);
        foreach (var o in options) d.options.Add(new Dropdown.OptionData(o));
        d.captionText = Text("Label", d.transform);
        d.RefreshShownValue();
        return d;
    }

    public static Toggle Toggle(string name, Transform parent, bool isOn)
    {
        var t = Obj<Toggle>(name, parent);
        t.SetIsOnWithoutNotify(isOn);
        return t;
    }

    static readonly Dictionary<string, Sprite> blanks = new Dictionary<string, Sprite>();

    /// <summary>Missing art: a blank placeholder sprite of that name.</summary>
    public static Sprite Blank(string name, int size = 4)
    {
        if (!blanks.TryGetValue(name, out var s))
        {
            var tex = new Texture2D(size, size);
            s = Sprite.Create(tex, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f), 100f);
            s.name = name;
            blanks[name] = s;
        }
        return s;
    }

    public static Material Material(string name, Color color)
    {
        // Built with no shader, unlike Unity, whose Material constructors need a shader or a
        // material to copy.
        return new Material { name = name, color = color };
    }
}
