// Stand-in for a person at the engine's window: the player's typed commands (show, click, call, set, hover, leave, mouse, key, choose, cancel, wait, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Commands
{
    public TextWriter Out = Console.Out;
    public bool quit;

    /// <summary>Runs one command line; returns the seconds to wait before the next one.</summary>
    public float Run(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return 0;
        string[] words = line.Split(' ', 2);
        string rest = words.Length > 1 ? words[1].Trim() : "";
        try
        {
            switch (words[0])
            {
                case "show": Show(rest); break;
                case "click": Click(Find(rest)); break;
                case "call": Call(rest); break;
                case "set": Set(rest); break;
                case "hover": Pointer<IPointerEnterHandler>(Find(rest), (h, e) => h.OnPointerEnter(e)); break;
                case "leave": Pointer<IPointerExitHandler>(Find(rest), (h, e) => h.OnPointerExit(e)); break;
                case "mouse": Mouse(rest.Split(' ', StringSplitOptions.RemoveEmptyEntries)); break;
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); break;
                case "choose": Out.WriteLine(SimpleFileBrowser.FileBrowser.Choose(rest) ? "chosen " + rest : "not accepted: " + rest); break;
                case "cancel": SimpleFileBrowser.FileBrowser.Cancel(); break;
                case "wait": return float.Parse(rest, CultureInfo.InvariantCulture);
                case "quit": quit = true; break;
                default: Out.WriteLine("unknown command: " + words[0]); break;
            }
        }
        catch (Exception e)
        {
            Out.WriteLine("error: " + (e is TargetInvocationException t ? t.InnerException : e).Message);
        }
        return 0;
    }

    // ------------------------------------------------------------ paths

    /// <summary>Object names joined with '/', from a root or from any active object of the first name; "name#2" is the second sibling of that name.</summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Trim('/').Split('/');
        var roots = Runtime.Roots.Where(r => r.activeInHierarchy).ToList();
        var found = Walk(roots, parts);
        // Otherwise the path starts among the siblings of any active object of its first name.
        if (found == null)
            foreach (var g in Runtime.LiveObjects.Where(o => o.activeInHierarchy && Matches(o, parts[0])))
                if ((found = Walk(g.transform.parent == null ? roots : g.transform.parent.Cast<Transform>().Select(t => t.gameObject).ToList(), parts)) != null) break;
        if (found == null) throw new ArgumentException("no active object at " + path);
        return found;
    }

    static bool Matches(GameObject g, string part) { return g.name == part.Split('#')[0]; }

    static GameObject Walk(List<GameObject> level, string[] parts)
    {
        GameObject current = null;
        foreach (string part in parts)
        {
            string[] p = part.Split('#');
            int index = p.Length > 1 ? int.Parse(p[1]) : 1;
            current = level.Where(g => g.name == p[0] && g.activeInHierarchy).Skip(index - 1).FirstOrDefault();
            if (current == null) return null;
            level = current.transform.Cast<Transform>().Select(t => t.gameObject).ToList();
        }
        return current;
    }

    // ------------------------------------------------------------ show

    void Show(string path)
    {
        var start = path.Length > 0 ? new List<GameObject> { Find(path) } : Runtime.Roots.Where(r => r.activeInHierarchy).ToList();
        foreach (var g in start) Show(g, 0);
    }

    void Show(GameObject g, int depth)
    {
        string shown = Describe(g);
        Out.WriteLine(new string(' ', depth * 2) + g.name + (shown.Length > 0 ? "  " + shown : ""));
        foreach (Transform child in g.transform)
            if (child.gameObject.activeSelf) Show(child.gameObject, depth + 1);
    }

    public static string Describe(GameObject g)
    {
        var parts = new List<string>();
        foreach (var c in g.GetComponents<Component>())
        {
            switch (c)
            {
                case Text t: parts.Add("\"" + Escape(t.text) + "\""); break;
                case TextMesh t: parts.Add("\"" + Escape(t.text) + "\""); break;
                case TMP_Text t: parts.Add("\"" + Escape(t.text) + "\""); break;
                case InputField f: parts.Add("[input \"" + Escape(f.text) + "\"" + (f.interactable ? "" : " locked") + "]"); break;
                case Dropdown d: parts.Add("[dropdown " + d.value + ": " + string.Join(" | ", d.options.Select(o => o.text)) + "]"); break;
                case Slider s: parts.Add("[slider " + s.value.ToString(CultureInfo.InvariantCulture) + "]"); break;
                case Toggle t: parts.Add("[toggle " + (t.isOn ? "on" : "off") + "]"); break;
                case Button b: parts.Add(b.interactable ? "[button]" : "[button disabled]"); break;
                case Image i when i.sprite != null && i.enabled: parts.Add("(image " + i.sprite.name + ")"); break;
                case SpriteRenderer r when r.sprite != null: parts.Add("(sprite " + r.sprite.name + ")"); break;
            }
        }
        return string.Join(" ", parts);
    }

    static string Escape(string s) { return (s ?? "").Replace("\n", "\\n").Replace("\t", "\\t"); }

    // ------------------------------------------------------------ actions

    static PointerEventData PointerAt(GameObject g)
    {
        return new PointerEventData(EventSystem.current) { position = new Vector2(g.transform.position.x, g.transform.position.y) };
    }

    void Click(GameObject g)
    {
        var handlers = g.GetComponents<IPointerClickHandler>();
        if (handlers.Length == 0) throw new ArgumentException(g.name + " has no button");
        var b = g.GetComponent<Button>();
        if (b != null && !b.interactable) { Out.WriteLine(g.name + " is not interactable"); return; }
        // A click elsewhere takes the keyboard from an input field, which ends its editing.
        foreach (var f in UnityEngine.Object.FindObjectsOfType<InputField>())
            if (f.isFocused && f.gameObject != g) f.DeactivateInputField();
        // The handlers on the named object are called directly, with no raycast. An object covered
        // by another still gets the click, and no parent receives it. Unity's EventSystem sends a
        // click only to the topmost object under the pointer, passing it up to the nearest parent
        // that handles clicks.
        foreach (var h in handlers) h.OnPointerClick(PointerAt(g));
    }

    static void Pointer<T>(GameObject g, Action<T, PointerEventData> send)
    {
        // These reach only the named object, when the command asks. Unity's EventSystem sends
        // enter and exit itself as the pointer moves over raycast hits, to the object and to its
        // parents as they are entered or left.
        foreach (var h in g.GetComponents<T>()) send(h, PointerAt(g));
    }

    void Set(string rest)
    {
        // The value may hold spaces: the shortest leading part that names an object taking a value is the path.
        GameObject g = null;
        string value = "";
        for (int i = rest.IndexOf(' '); i > 0 && g == null; i = rest.IndexOf(' ', i + 1))
        {
            var found = TryFind(rest.Substring(0, i));
            if (found != null && (found.GetComponent<InputField>() ?? found.GetComponent<Slider>() ?? (Component)found.GetComponent<Toggle>() ?? found.GetComponent<Dropdown>()) != null)
            {
                g = found;
                value = rest.Substring(i + 1);
            }
        }
        if (g == null) g = Find(rest);
        if (g.GetComponent<Selectable>() is Selectable s && !s.interactable) { Out.WriteLine(g.name + " is not interactable"); return; }
        if (g.GetComponent<InputField>() is InputField field)
        {
            field.Select();
            field.text = value;
            field.onEndEdit.Invoke(field.text);
        }
        else if (g.GetComponent<Slider>() is Slider slider) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
        else if (g.GetComponent<Toggle>() is Toggle toggle) toggle.isOn = value == "on" || value == "true" || value == "1";
        else if (g.GetComponent<Dropdown>() is Dropdown dropdown)
            dropdown.value = int.TryParse(value, out int index) ? index : dropdown.options.FindIndex(o => o.text == value);
        else throw new ArgumentException(g.name + " takes no value");
    }

    static GameObject TryFind(string path)
    {
        try { return Find(path); } catch (ArgumentException) { return null; }
    }

    void Mouse(string[] words)
    {
        Input.mousePosition = new Vector3(float.Parse(words[0], CultureInfo.InvariantCulture), float.Parse(words[1], CultureInfo.InvariantCulture), 0);
        bool hold = words.Contains("hold");
        if (words.Contains("release")) { Input.ReleaseMouse(0); Input.ReleaseMouse(1); }
        if (words.Contains("left")) Input.PressMouse(0, hold);
        if (words.Contains("right")) Input.PressMouse(1, hold);
    }

    /// <summary>call Type.method args: a public method of the active component of that type, as a button wired in a scene would call it.</summary>
    void Call(string rest)
    {
        string[] words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string[] typeAndMethod = words[0].Split('.');
        var target = Runtime.LiveObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>())
            .FirstOrDefault(b => b.GetType().Name == typeAndMethod[0]) ?? throw new ArgumentException("no active " + typeAndMethod[0]);
        var method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(m => m.Name == typeAndMethod[1] && m.GetParameters().Length >= words.Length - 1 && m.GetParameters().Count(p => !p.IsOptional) <= words.Length - 1)
            ?? throw new ArgumentException(typeAndMethod[0] + " has no public " + typeAndMethod[1] + " taking " + (words.Length - 1) + " arguments");
        var ps = method.GetParameters();
        var values = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++) values[i] = i + 1 < words.Length ? Convert(words[i + 1], ps[i].ParameterType) : ps[i].DefaultValue;
        var result = method.Invoke(target, values);
        if (result is System.Collections.IEnumerator e) target.StartCoroutine(e);
    }

    static object Convert(string s, Type t)
    {
        if (t == typeof(string)) return s;
        if (t == typeof(bool)) return s == "true" || s == "1" || s == "on";
        if (t.IsEnum) return Enum.Parse(t, s, true);
        if (t == typeof(GameObject)) return Find(s);
        if (typeof(Component).IsAssignableFrom(t)) return Find(s).GetComponent(t);
        return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
    }
}
