// Stand-in for the device and the Unity player: loads build index 0 (Loader_Scene), runs frames until the game is
// idle, takes one command a line from standard input and prints the screen after each. It knows no game rule.
//   tap NAME | type NAME TEXT | drag NAME DX DY | scan CODE | wait SECONDS | show | quit
// NAME is an active object's name or the end of its path ("Panel/LoginButton"); NAME#N is the N-th such object.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class Player
{
    private const string UIPrefix = "UI Root (2D)/Camera/Anchor/Panel/";

    public static int Main(string[] args)
    {
        Start();
        Console.Write(Show());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string reply = Run(line);
            if (reply == null)
            {
                break;
            }
            Console.Write(reply);
        }
        return 0;
    }

    /// <summary>Loads build index 0 and plays until the game waits for input.</summary>
    public static void Start()
    {
        Application.LoadLevel(0);
        EngineLoop.RunUntilIdle();
    }

    /// <summary>Runs one command; returns the screen (or what went wrong), or null for quit.</summary>
    public static string Run(string line)
    {
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return string.Empty;
        }
        string rest = words.Length > 1 ? words[1] : string.Empty;
        string problem = null;
        switch (words[0])
        {
            case "quit":
                return null;
            case "show":
                break;
            case "wait":
                float seconds;
                if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    EngineLoop.RunSeconds(seconds);
                }
                else
                {
                    problem = "wait takes a number of seconds";
                }
                break;
            case "tap":
                problem = Tap(rest);
                break;
            case "type":
                problem = Type(rest);
                break;
            case "drag":
                problem = Drag(rest);
                break;
            case "scan":
                if (!EasyCodeScanner.SimulateScan(rest))
                {
                    problem = "the scanner is not open";
                }
                break;
            default:
                problem = "commands: tap NAME, type NAME TEXT, drag NAME DX DY, scan CODE, wait SECONDS, show, quit";
                break;
        }
        EngineLoop.RunUntilIdle();
        return (problem != null ? "! " + problem + "\n" : string.Empty) + Show();
    }

    /// <summary>Press, release and click, as NGUI's camera and OnMouseUpAsButton deliver them.</summary>
    public static string Tap(string name)
    {
        GameObject target = Find(name);
        if (target == null)
        {
            return "nothing active is called " + name;
        }
        Collider collider = target.GetComponent<Collider>();
        if (collider != null && !collider.enabled)
        {
            return name + " does not respond";
        }
        target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        target.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
        return null;
    }

    private static string Type(string rest)
    {
        int split = rest.IndexOf(' ');
        GameObject target = Find(split < 0 ? rest : rest.Substring(0, split));
        UIInput input = target != null ? target.GetComponent<UIInput>() : null;
        if (input == null)
        {
            return "no active input is called " + rest;
        }
        input.text = split < 0 ? string.Empty : rest.Substring(split + 1);
        return null;
    }

    private static string Drag(string rest)
    {
        string[] parts = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float dx, dy;
        GameObject target = parts.Length == 3 ? Find(parts[0]) : null;
        UIDraggablePanel panel = target != null ? target.GetComponentInParent<UIDraggablePanel>() : null;
        if (panel == null || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dx)
            || !float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out dy))
        {
            return "drag takes a draggable panel and two numbers";
        }
        panel.Drag(new Vector2(dx, dy));
        return null;
    }

    /// <summary>The last active object whose name or path end is the given name; NAME#N is the N-th of them on the screen.</summary>
    public static GameObject Find(string name)
    {
        int hash = name.LastIndexOf('#'), nth;
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth))
        {
            name = name.Substring(0, hash);
        }
        else
        {
            nth = 0;
        }
        GameObject found = null;
        foreach (GameObject go in EngineLoop.AllObjects)
        {
            if (!go.activeInHierarchy)
            {
                continue;
            }
            string path = PathOf(go);
            if (ShortName(go) == name || path == name || path.EndsWith("/" + name))
            {
                found = go;
                if (--nth == 0)
                {
                    return go;
                }
            }
        }
        return nth > 0 ? null : found;
    }

    /// <summary>The screen: every active label, input, button, checkbox and slider with its text and state.</summary>
    public static string Show()
    {
        StringBuilder screen = new StringBuilder();
        screen.AppendLine("== " + Application.loadedLevelName + " ==");
        foreach (GameObject go in EngineLoop.AllObjects)
        {
            if (!go.activeInHierarchy)
            {
                continue;
            }
            string path = PathOf(go);
            if (path.StartsWith(UIPrefix))
            {
                path = path.Substring(UIPrefix.Length);
            }
            UIInput input = go.GetComponent<UIInput>();
            UILabel label = go.GetComponent<UILabel>();
            UICheckbox checkbox = go.GetComponent<UICheckbox>();
            UISlider slider = go.GetComponent<UISlider>();
            if (input != null)
            {
                screen.AppendLine("input    " + path + ": \"" + input.text + "\"");
            }
            else if (label != null && go.GetComponentInParent<UIInput>() == null)
            {
                screen.AppendLine("label    " + path + ": \"" + (label.text ?? string.Empty).Replace("\n", "\\n") + "\"");
            }
            if (checkbox != null)
            {
                screen.AppendLine("checkbox " + path + ": " + (checkbox.isChecked ? "[x]" : "[ ]"));
            }
            if (slider != null)
            {
                screen.AppendLine("slider   " + path + ": " + slider.sliderValue.ToString("0.00", CultureInfo.InvariantCulture));
            }
            UIImageButton imageButton = go.GetComponent<UIImageButton>();
            if (imageButton != null || go.GetComponent<UIButton>() != null)
            {
                Collider collider = go.GetComponent<Collider>();
                bool enabled = (imageButton == null || imageButton.isEnabled) && (collider == null || collider.enabled);
                screen.AppendLine("button   " + path + (enabled ? string.Empty : " (disabled)"));
            }
        }
        return screen.ToString();
    }

    private static string ShortName(GameObject go)
    {
        return go.name.Replace("(Clone)", string.Empty).Trim();
    }

    private static string PathOf(GameObject go)
    {
        string path = ShortName(go);
        for (Transform parent = go.transform.parent; parent != null; parent = parent.parent)
        {
            path = ShortName(parent.gameObject) + "/" + path;
        }
        return path;
    }
}
