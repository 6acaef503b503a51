// The host's calls that stand in for the player and the device: frames, looking at the screen, taps, swipes, keys, typing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Order matters here. The data folder exists before the engine starts with its absolute path,
    /// and scenes are registered before the entry scene is built directly.
    /// </summary>
    public static void Start(string dataFolder)
    {
        Directory.CreateDirectory(dataFolder);
        Engine.Start(System.IO.Path.GetFullPath(dataFolder));
        Scenes.RegisterAll();
        MenuScenes.BuildEntry();
    }

    /// <summary>
    /// Assumes 60 frames per second. For example, 0.5 s runs 30 frames, 2 s runs 120, and zero or
    /// negative values run none.
    /// </summary>
    public static void Wait(float seconds)
    {
        for (int i = Mathf.RoundToInt(seconds * 60); i > 0; i--)
            Engine.Frame();
    }

    /// <summary>
    /// With no name, every active Text, Toggle, Slider and InputField gets one line with its full
    /// path, so an object carrying several of these gives several lines. With a name, each active
    /// object of that name is described with its active subtree.
    /// </summary>
    public static string Look(string name = null)
    {
        var sb = new StringBuilder();
        if (name == null)
        {
            foreach (var go in ActiveObjects())
            {
                var text = go.GetComponent<Text>();
                var toggle = go.GetComponent<Toggle>();
                var slider = go.GetComponent<Slider>();
                var input = go.GetComponent<InputField>();
                if (text != null)
                    sb.AppendLine($"{Path(go)}: \"{E(text.text)}\"");
                if (toggle != null)
                    sb.AppendLine($"{Path(go)} [toggle]: {(toggle.isOn ? "on" : "off")}");
                if (slider != null)
                    sb.AppendLine($"{Path(go)} [slider]: {F(slider.value)}");
                if (input != null)
                    sb.AppendLine($"{Path(go)} [input]: \"{E(input.text)}\"");
            }
            return sb.ToString();
        }
        foreach (var go in ActiveObjects().Where(g => g.name == name))
            Describe(go.transform, 0, sb);
        return sb.Length == 0 ? $"no active object named {name}\n" : sb.ToString();
    }

    /// <summary>
    /// Indents two spaces per level. The top line shows the full path and deeper lines show only
    /// the name. Scale is printed only when it is not (1,1,1).
    /// </summary>
    static void Describe(Transform t, int depth, StringBuilder sb)
    {
        var p = t.position;
        sb.Append(new string(' ', depth * 2)).Append(depth == 0 ? Path(t.gameObject) : t.name).Append($" ({F(p.x)}, {F(p.y)}, {F(p.z)})");
        if (t.localScale != Vector3.one)
            sb.Append($" scale ({F(t.localScale.x)}, {F(t.localScale.y)}, {F(t.localScale.z)})");
        foreach (var c in t.GetComponents<Component>())
        {
            // Only the first matching case applies to each component. Renderers without material
            // colours and unmuted AudioSources add nothing.
            switch (c)
            {
                case Text x: sb.Append($" text \"{E(x.text)}\" colour {C(x.color)}"); break;
                case Image x: sb.Append($" image colour {C(x.color)} fill {F(x.fillAmount)}").Append(x.sprite != null ? " sprite " + x.sprite.name : ""); break;
                case CanvasGroup x: sb.Append($" alpha {F(x.alpha)}"); break;
                case Button x: sb.Append(x.interactable ? " button" : " button (not interactable)"); break;
                case Toggle x: sb.Append($" toggle {(x.isOn ? "on" : "off")}"); break;
                case Slider x: sb.Append($" slider {F(x.value)}"); break;
                case InputField x: sb.Append($" input \"{E(x.text)}\""); break;
                case Renderer x when x.material.colors.Count > 0: sb.Append(" material").Append(string.Concat(x.material.colors.Select(kv => $" {kv.Key} {C(kv.Value)}"))); break;
                case AudioSource x when x.mute: sb.Append(" muted"); break;
            }
        }
        sb.AppendLine();
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i).gameObject.activeSelf)
                Describe(t.GetChild(i), depth + 1, sb);
    }

    /// <summary>
    /// With no name, the screen centre is clicked and true is always returned. Otherwise n counts
    /// usable buttons of that name in hierarchy order, starting at 1, so n = 2 skips the first. An
    /// n of 0 or less behaves like 1.
    /// </summary>
    public static bool Tap(string name = null, int n = 1)
    {
        var center = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        if (name == null)
        {
            Click(center);
            return true;
        }
        var button = ActiveObjects().Where(g => g.name == name).Select(g => g.GetComponent<Button>())
            .Where(b => b != null && b.enabled && b.interactable && !Hidden(b.transform)).Skip(n - 1).FirstOrDefault();
        if (button == null)
            return false;
        // The press and release happen at the button's position, and then onClick is invoked
        // directly.
        Click(button.transform.position);
        button.onClick.Invoke();
        return true;
    }

    /// <summary>
    /// Press and release each take one frame.
    /// </summary>
    static void Click(Vector3 position)
    {
        Input.SetMouse(true, position);
        Engine.Frame();
        Input.SetMouse(false, position);
        Engine.Frame();
    }

    /// <summary>
    /// Holds the pointer at seven evenly spaced points from the screen centre, then releases at the
    /// end, for eight frames in all. For example, dx = 120 gives x offsets 0, 20, 40, …, 120.
    /// </summary>
    public static void Drag(float dx, float dy)
    {
        var start = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        const int steps = 6;
        for (int i = 0; i <= steps; i++)
        {
            Input.SetMouse(true, start + new Vector3(dx, dy, 0) * i / steps);
            Engine.Frame();
        }
        Input.SetMouse(false, start + new Vector3(dx, dy, 0));
        Engine.Frame();
    }

    public static void Key(string name)
    {
        // Key names are matched without regard to case. An unknown name makes Enum.Parse throw
        // ArgumentException.
        Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), name, true));
        Engine.Frame();
    }

    /// <summary>
    /// Sets the text of the first active InputField with that name directly, without running a
    /// frame. Returns false when there is none.
    /// </summary>
    public static bool Type(string name, string text)
    {
        var input = ActiveObjects().Where(g => g.name == name).Select(g => g.GetComponent<InputField>()).FirstOrDefault(i => i != null);
        if (input == null)
            return false;
        input.text = text;
        return true;
    }

    /// <summary>
    /// Flips the first active, interactable Toggle with that name. Returns false when there is
    /// none.
    /// </summary>
    public static bool Toggle(string name)
    {
        var toggle = ActiveObjects().Where(g => g.name == name).Select(g => g.GetComponent<Toggle>()).FirstOrDefault(t => t != null && t.interactable);
        if (toggle == null)
            return false;
        toggle.isOn = !toggle.isOn;
        return true;
    }

    // Active objects of every live root, depth first in hierarchy order.
    static IEnumerable<GameObject> ActiveObjects()
    {
        // Roots are pushed in reverse so the first root is popped first. Children are likewise
        // pushed last to first. An inactive object hides its whole subtree, and the lazy walk sees
        // changes made while it runs.
        var stack = new Stack<Transform>(Engine.RootObjects().Where(g => g.activeSelf).Select(g => g.transform).Reverse());
        while (stack.Count > 0)
        {
            var t = stack.Pop();
            yield return t.gameObject;
            for (int i = t.childCount - 1; i >= 0; i--)
                if (t.GetChild(i).gameObject.activeSelf)
                    stack.Push(t.GetChild(i));
        }
    }

    // Under a CanvasGroup that is fully transparent or not interactable: the player cannot click it.
    static bool Hidden(Transform t) => t != null && (t.GetComponent<CanvasGroup>() is CanvasGroup g && g != null && (g.alpha == 0 || !g.interactable) || Hidden(t.parent));

    /// <summary>
    /// Slash-joined names from the root down, e.g. Root/Panel/Label.
    /// </summary>
    static string Path(GameObject go) => go.transform.parent == null ? go.name : Path(go.transform.parent.gameObject) + "/" + go.name;

    /// <summary>
    /// Newlines are escaped so every entry stays on one output line. A null string stays null and
    /// prints as nothing.
    /// </summary>
    static string E(string s) => s?.Replace("\n", "\\n");

    /// <summary>
    /// At most two decimals, in invariant culture: 2f prints "2", 0.5f prints "0.5", 0.123f prints
    /// "0.12".
    /// </summary>
    static string F(float v) => v.ToString("0.##", CultureInfo.InvariantCulture);

    static string C(Color c) => $"({F(c.r)}, {F(c.g)}, {F(c.b)}, {F(c.a)})";
}
