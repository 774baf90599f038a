// The host's commands, one a line, as a player uses the game:
//   click NAME [N] | set NAME VALUE | tap X Y | drag X1 Y1 X2 Y2 | key escape | focus off|on | wait SECONDS | show
// Frames run at 60 a second of simulated time.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    public const float Frame = 1f / 60;

    public static void Start()
    {
        Engine.RegisterScene("MainMenu", MainMenuScene.Build);
        Engine.RegisterScene("GameGood", BattleScene.Build);
        Engine.LoadScene("MainMenu");
        Wait(0.1f);
    }

    public static void Wait(float seconds)
    {
        for (var t = 0f; t < seconds && !Application.IsQuitRequested; t += Frame) Engine.Step(Frame);
    }

    public static string Run(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return "";
        float F(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words[0])
        {
            case "click": return Click(words[1], words.Length > 2 ? int.Parse(words[2]) : 1);
            case "set": return Set(words[1], string.Join(" ", words.Skip(2)));
            case "tap": Drag(F(1), F(2), F(1), F(2)); return "";
            case "drag": Drag(F(1), F(2), F(3), F(4)); return "";
            case "key": Input.PressKey(KeyCode.Escape); Wait(Frame); return "";
            case "focus": Engine.SetFocus(words[1] == "on"); Wait(Frame); return "";
            case "wait": Wait(F(1)); return "";
            case "show": return Show();
            default: return "unknown command: " + line + "\n";
        }
    }

    /// <summary>The nth object of that name on screen (rows of a list share their children's names).</summary>
    private static GameObject Find(string name, int nth = 1)
        => Engine.SceneObjects.Where(o => (o.name == name || o.name == name + "(Clone)") && OnScreen(o)).ElementAtOrDefault(nth - 1);

    /// <summary>
    /// Whether the screen shows the object: active, on the page that its parent's animator shows (the menu's "Scene"
    /// has a state for each of its pages) and, unless only pages count, under no animator that plays a "_hidden" state.
    /// </summary>
    private static bool OnScreen(GameObject o, bool pagesOnly = false)
    {
        if (!o.activeInHierarchy) return false;
        for (var t = o.transform; t != null; t = t.parent)
        {
            if (!pagesOnly && t.GetComponent<Animator>()?.CurrentStateName?.EndsWith("_hidden") == true) return false;
            var pages = t.parent?.GetComponent<Animator>();
            if (pages?.runtimeAnimatorController?.States.Any(s => s.Name == t.name) == true && pages.CurrentStateName != t.name) return false;
        }
        return true;
    }

    private static string Click(string name, int nth)
    {
        var button = Find(name, nth)?.GetComponent<Button>();
        if (button == null || !button.enabled) return "no button " + name + " on screen\n";
        if (!button.interactable) return name + " is disabled\n";
        button.onClick.Invoke();
        Wait(Frame);
        return "";
    }

    private static string Set(string name, string value)
    {
        var target = Find(name);
        if (target?.GetComponent<Slider>() is Slider slider) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
        else if (target?.GetComponent<Dropdown>() is Dropdown dropdown) dropdown.value = int.Parse(value);
        else if (target?.GetComponent<InputField>() is InputField input) input.text = value;
        else return "no control " + name + " on screen\n";
        Wait(Frame);
        return "";
    }

    private static void Drag(float x1, float y1, float x2, float y2)
    {
        Input.SetMouse(x1, y1, true);
        Wait(Frame * 2);
        for (var i = 1; i <= 10; i++)
        {
            Input.SetMouse(x1 + (x2 - x1) * i / 10, y1 + (y2 - y1) * i / 10, true);
            Wait(Frame);
        }
        Input.SetMouse(x2, y2, false);
        Wait(Frame * 2);
    }

    /// <summary>What the screen shows: texts, buttons and controls, and the state of every animated panel.</summary>
    public static string Show()
    {
        var text = new StringBuilder("== " + Engine.ActiveScene + "\n");
        foreach (var o in Engine.SceneObjects.Where(o => OnScreen(o, true)))
        {
            if (o.GetComponent<Text>() is Text label && label.text.Length > 0) text.AppendLine(o.name + ": " + label.text.Replace("\n", " | "));
            if (o.GetComponent<Button>() is Button button && OnScreen(o)) text.AppendLine("[" + o.name + "]" + (button.interactable ? "" : " (disabled)"));
            if (o.GetComponent<Slider>() is Slider slider) text.AppendLine(o.name + " = " + slider.value.ToString(CultureInfo.InvariantCulture));
            if (o.GetComponent<Dropdown>() is Dropdown dropdown) text.AppendLine(o.name + " = " + dropdown.options.ElementAtOrDefault(dropdown.value));
            if (o.GetComponent<InputField>() is InputField input) text.AppendLine(o.name + " = " + input.text);
            if (o.GetComponent<Image>() is Image bar && o.name.EndsWith("Bar")) text.AppendLine(o.name + ": " + Math.Round(bar.fillAmount * 100) + "%");
            if (o.GetComponent<Animator>() is Animator animator && animator.CurrentStateName != null && (o.transform is RectTransform || o.GetComponent<Vorota>() != null))
                text.AppendLine(o.name + " <" + animator.CurrentStateName + ">");
            if (o.GetComponent<ITarget>() is ITarget target && !(target is Unit unit && unit.ActionType == ActionType.Wait) && target.GetCurrentHealth() > 0)
                text.AppendLine(o.name + " at " + target.GetCurrentPosition().x.ToString("0.0", CultureInfo.InvariantCulture) + ", health " + Math.Round(target.GetCurrentHealth()));
            if (o.name == "Flag(Clone)") text.AppendLine("Flag at " + o.transform.position.x.ToString("0.0", CultureInfo.InvariantCulture));
        }
        return text.ToString();
    }
}
