// Small helpers for the shapes that the host's scenes repeat: objects, UI elements, buttons wired to a
// method by name (as a scene's inspector wires them) and animator controllers written as short specs.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Build
{
    public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var o = new GameObject(name);
        if (parent != null) o.transform.SetParent(parent, false);
        o.transform.localPosition = new Vector3(x, y, 0);
        return o;
    }

    public static GameObject Ui(string name, Transform parent, float x = 0, float y = 0, float width = 100, float height = 40)
    {
        var o = new GameObject(name, typeof(RectTransform));
        if (parent != null) o.transform.SetParent(parent, false);
        o.transform.localPosition = new Vector3(x, y, 0);
        ((RectTransform)o.transform).sizeDelta = new Vector2(width, height);
        return o;
    }

    /// <summary>The scene's canvas (tagged "Canvas") with the full-screen image its fader darkens, dark at first.</summary>
    public static GameObject Canvas(out Image fadeImage)
    {
        var canvas = Ui("Canvas", null, 0, 0, Screen.width, Screen.height);
        canvas.tag = "Canvas";
        canvas.Add<Canvas>();
        fadeImage = Ui("Fade", canvas.transform, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height).Add<Image>(i => i.color = new Color(0, 0, 0, 1));
        return canvas;
    }

    public static T Add<T>(this GameObject o, Action<T> set = null) where T : Component
    {
        var component = o.AddComponent<T>();
        set?.Invoke(component);
        return component;
    }

    public static Text Label(string name, Transform parent, string text = "")
        => Ui(name, parent).Add<Text>(t => t.text = text);

    /// <summary>A text that LocalizationApplier keeps in the current language.</summary>
    public static Text Localized(string name, Transform parent, string key)
    {
        var text = Label(name, parent);
        text.gameObject.Add<LocalizationApplier>(l => l.ResourceName = key);
        return text;
    }

    public static Button Button(string name, Transform parent, UnityEngine.Object target, string method, string argument = null)
    {
        var button = Ui(name, parent).Add<Button>();
        button.gameObject.Add<Image>();
        if (target != null) button.onClick.AddPersistentListener(target, method, argument);
        return button;
    }

    public static Sprite Sprite(string name) => new Sprite { name = name };

    public static AudioClip[] Sounds(string name) => new[] { new AudioClip { name = name } };

    public static Animator Animate(this GameObject o, RuntimeAnimatorController controller, bool unscaled = true)
        => o.Add<Animator>(a =>
        {
            a.runtimeAnimatorController = controller;
            a.updateMode = unscaled ? AnimatorUpdateMode.UnscaledTime : AnimatorUpdateMode.Normal;
        });

    /// <summary>
    /// A controller from a spec: clauses "VALUE STATE LENGTH [loop] [->NEXT] [EVENT[@TIME]]..." split by ';'.
    /// The state is entered whenever the parameter equals VALUE ("-" for none); "->NEXT" plays the clip to
    /// its end and then goes to NEXT, a bare "->" only lets no transition cut the clip (or its loop) short;
    /// an event without a time fires at the clip's end. The first state is
    /// the one the animator starts in.
    /// </summary>
    public static RuntimeAnimatorController Controller(string parameter, string spec)
    {
        var controller = new RuntimeAnimatorController { name = parameter };
        foreach (var clause in spec.Split(';').Select(c => c.Trim()).Where(c => c.Length > 0))
        {
            var words = clause.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var length = float.Parse(words[2], CultureInfo.InvariantCulture);
            var clip = new AnimationClip { name = words[1], length = length, loop = words.Contains("loop") };
            var state = new AnimatorState { Name = words[1], Clip = clip };
            foreach (var word in words.Skip(3).Where(w => w != "loop"))
            {
                if (word.StartsWith("->"))
                {
                    state.ExitTime = true;
                    if (word.Length > 2) state.Transitions.Add(new AnimatorTransition { To = word.Substring(2) });
                    continue;
                }
                var at = word.Split('@');
                clip.events = clip.events.Append(new AnimationEvent
                {
                    functionName = at[0],
                    time = at.Length > 1 ? float.Parse(at[1], CultureInfo.InvariantCulture) : length
                }).ToArray();
            }
            controller.States.Add(state);
            if (words[0] != "-") controller.AnyState.Add(new AnimatorTransition { To = state.Name, Parameter = parameter, Value = int.Parse(words[0]) });
        }
        return controller;
    }

    /// <summary>A panel that shows when the parameter is 0 and plays its hide clip, ending in the event, at 1.</summary>
    public static RuntimeAnimatorController Panel(string parameter, string hideEvent)
        => Controller(parameter, "0 Show 0.3; 1 Hide 0.3 " + hideEvent);
}
