// The player's side: runs the frames and delivers input lines (wait, screen, press, click, console).
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>Runs one line; returns what it prints (empty when nothing).</summary>
    public static string Run(string line)
    {
        line = line.Trim();
        var parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return "";
        string arg = parts.Length > 1 ? parts[1] : "";
        switch (parts[0])
        {
            case "wait":
                EngineLoop.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                return "";
            case "screen":
                return Screen();
            case "press":
                {
                    var b = Find(arg)?.GetComponent<Button>();
                    if (b == null) return "no button " + arg;
                    if (!b.interactable) return "not interactable: " + arg;
                    b.onClick.Invoke();
                    EngineLoop.Frame();
                    return "";
                }
            case "click":
                {
                    var go = Find(arg);
                    if (go == null) return "no object " + arg;
                    go.SendMessage("OnMouseDown");
                    go.SendMessage("OnMouseUp");
                    EngineLoop.Frame();
                    return "";
                }
            default:
                {
                    bool done = Opencoding.CommandHandlerSystem.CommandHandlers.Execute(line);
                    EngineLoop.Frame();
                    return done ? "" : "unknown command: " + line;
                }
        }
    }

    /// <summary>The active object at a path such as "Canvas/ButtonPlay".</summary>
    public static GameObject Find(string path)
    {
        var names = path.Split('/', 2);
        foreach (var root in Roots())
            if (root.name == names[0])
            {
                var t = names.Length > 1 ? root.transform.Find(names[1]) : root.transform;
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
        return null;
    }

    static GameObject[] Roots() =>
        UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject).ToArray();

    /// <summary>Each active object's path, with its text, fill, alpha and interactable state.</summary>
    public static string Screen()
    {
        var sb = new StringBuilder();
        foreach (var root in Roots()) Print(sb, root.transform, root.name);
        return sb.ToString();
    }

    static void Print(StringBuilder sb, Transform t, string path)
    {
        if (!t.gameObject.activeSelf) return;
        sb.Append(path);
        var text = t.GetComponent<TMP_Text>();
        if (text != null) sb.Append(" \"").Append(text.text).Append('"');
        var legacy = t.GetComponent<Text>();
        if (legacy != null) sb.Append(" \"").Append(legacy.text).Append('"');
        var image = t.GetComponent<Image>();
        if (image != null && image.fillAmount < 1) sb.Append(" fill=").Append(image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
        var group = t.GetComponent<CanvasGroup>();
        if (group != null && group.alpha < 1) sb.Append(" alpha=").Append(group.alpha.ToString("0.00", CultureInfo.InvariantCulture));
        var sel = t.GetComponent<Selectable>();
        if (sel != null) sb.Append(sel.interactable ? " [button]" : " [button, not interactable]");
        sb.Append('\n');
        foreach (Transform child in t) Print(sb, child, path + "/" + child.name);
    }
}
