// The start: it does the engine's part. It registers the scenes and prefabs, loads "Menu", runs
// frames, and takes commands on standard input, one a line (see README); end of input ends it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>The play area is centred on the screen, and the pointer is in canvas units.</summary>
    const float HALF_WIDTH = 320, HALF_HEIGHT = 568;
    /// <summary>Shown with their positions: these objects, and the children of these layers.</summary>
    static readonly string[] play_objects = { "sp_role", "pet_layer" };
    static readonly string[] play_layers = { "sp_layer", "item_layer", "pet_layer" };
    static bool pressed;
    static int interstitials_seen;

    public static void Main()
    {
        Scenes.Register();
        Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.Write(Run(line));
        }
    }

    /// <summary>Loads the menu and runs the frames it takes to read its data.</summary>
    public static void Start()
    {
        pressed = false;
        SceneManager.LoadScene("Menu");
        Frames(2);
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Host.Frame();
        }
    }

    /// <summary>Runs one command and gives what it prints.</summary>
    public static string Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var n) ? n : float.NaN).ToArray();
        bool numeric = numbers.All(n => !float.IsNaN(n));
        switch (words.FirstOrDefault())
        {
            case "wait" when numbers.Length == 1 && numeric:
                Frames((int)Math.Round(numbers[0] / Time.fixedDeltaTime));
                return "";
            case "click" when words.Length == 2:
                return Click(words[1]);
            case "press" when numbers.Length == 2 && numeric:
            case "move" when numbers.Length == 2 && numeric:
                return Pointer(words[0], numbers[0], numbers[1]);
            case "release" when words.Length == 1:
                return Pointer(words[0], Input.mousePosition.x, Input.mousePosition.y);
            case "show" when words.Length == 1:
                return Show();
            default:
                return "unknown command: " + line + "\n";
        }
    }

    /// <summary>Reaches the handler only when the button is on the screen and interactable.</summary>
    static string Click(string path)
    {
        var names = path.Split('/');
        var found = Host.Active<Transform>().FirstOrDefault(t => t.gameObject.name == names[0]);
        foreach (var name in names.Skip(1))
        {
            found = found?.Find(name);
        }
        var button = found != null && found.gameObject.activeInHierarchy ? found.GetComponent<Button>() : null;
        if (button == null)
        {
            return "no button on the screen: " + path + "\n";
        }
        if (!button.interactable)
        {
            return path + " is not interactable\n";
        }
        button.onClick();
        Frames(2);
        return "";
    }

    /// <summary>Leaving the play area while pressed is the pointer's exit.</summary>
    static string Pointer(string kind, float x, float y)
    {
        var area = Host.Active<Press>().FirstOrDefault();
        bool inside = Math.Abs(x) <= HALF_WIDTH && Math.Abs(y) <= HALF_HEIGHT;
        if (area == null || kind == "press" && !inside)
        {
            return "not on the play area\n";
        }
        Input.mousePosition = new Vector3(x, y, 0);
        if (kind == "press")
        {
            pressed = true;
            area.OnPointerDown(new PointerEventData());
        }
        else if (pressed && (kind == "release" || !inside))
        {
            pressed = false;
            if (kind == "release")
            {
                area.OnPointerUp(new PointerEventData());
            }
            else
            {
                area.OnPointerExit(new PointerEventData());
            }
        }
        Frames(2);
        return "";
    }

    static string Show()
    {
        var o = new StringBuilder();
        Print(o, Host.roots.Select(r => r.transform), 0);
        if (Host.sounds.Count > 0)
        {
            o.AppendLine("sounds: " + string.Join(", ", Host.sounds.GroupBy(s => s).Select(g => g.Key + (g.Count() > 1 ? " x" + g.Count() : ""))));
        }
        Host.sounds.Clear();
        if (InterstitialAd.shown_count > interstitials_seen)
        {
            o.AppendLine("interstitial ad shown");
        }
        interstitials_seen = InterstitialAd.shown_count;
        return o.ToString();
    }

    /// <summary>Active objects as a tree; siblings of one name are folded into one line with a count.</summary>
    static void Print(StringBuilder o, IEnumerable<Transform> list, int depth)
    {
        foreach (var group in list.Where(t => t.gameObject.activeSelf).GroupBy(t => t.gameObject.name).ToArray())
        {
            var t = group.First();
            o.Append(new string(' ', 2 * depth)).Append(group.Key).Append(group.Count() > 1 ? " x" + group.Count() : "");
            var text = t.GetComponent<Text>();
            var image = t.GetComponent<Image>();
            var button = t.GetComponent<Button>();
            o.Append(text != null ? " \"" + text.text + "\"" : "");
            o.Append(image?.sprite != null ? " [" + image.sprite.name + "]" : "");
            o.Append(button != null ? (button.interactable ? " <button>" : " <button, off>") : "");
            if (play_objects.Contains(group.Key) || t.parent != null && play_layers.Contains(t.parent.gameObject.name))
            {
                o.Append(" at " + string.Join(" ", group.Select(g => g.localPosition)));
            }
            o.AppendLine();
            if (group.Count() == 1)
            {
                Print(o, Enumerable.Range(0, t.childCount).Select(t.GetChild), depth + 1);
            }
        }
    }
}
