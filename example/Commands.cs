// The player's side: runs the frames and delivers input lines (wait, screen, press, click, down/up, enter/exit, drag, collide, type, console).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Each command sends Unity messages and handler calls straight to the object found by path, with
/// no raycast, so the named object is the one that receives them; most commands then run one frame.
/// </summary>
public static class Commands
{
    /// <summary>Runs one line; returns what it prints (empty when nothing).</summary>
    public static string Run(string line)
    {
        // Splits at the first space only: "type Canvas/Name Ann Lee" gives the command "type" and
        // the argument "Canvas/Name Ann Lee"; a blank line returns "" without running a frame.
        line = line.Trim();
        var parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return "";
        string arg = parts.Length > 1 ? parts[1] : "";
        switch (parts[0])
        {
            case "wait":
                // The invariant culture makes "0.5" mean half a second in any locale; a malformed
                // number throws out of Run, since only the console branch catches.
                EngineLoop.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                return "";
            case "screen":
                return Screen();
            case "disconnect":
                // One frame runs after the cut, before Run returns.
                ClientProvider.CutConnection();
                EngineLoop.Frame();
                return "";
            case "press":
                {
                    // A missing button and a disabled one give different messages; onClick is
                    // invoked directly, with no pointer events.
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
                    // The pointer takes the object's transform position as it is, and the five
                    // calls run down, up, then click, all before the single frame.
                    Input.mousePosition = go.transform.position;
                    go.SendMessage("OnMouseDown");
                    foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(Pointer());
                    go.SendMessage("OnMouseUp");
                    foreach (var h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(Pointer());
                    foreach (var h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(Pointer());
                    EngineLoop.Frame();
                    return "";
                }
            case "enter":
            case "exit":
                {
                    var go = Find(arg);
                    if (go == null) return "no object " + arg;
                    Input.mousePosition = go.transform.position;
                    bool enter = parts[0] == "enter";
                    go.SendMessage(enter ? "OnMouseEnter" : "OnMouseExit");
                    // Both loops enumerate their handlers, but only the one that matches the
                    // command calls them.
                    foreach (var h in go.GetComponents<IPointerEnterHandler>()) if (enter) h.OnPointerEnter(Pointer());
                    foreach (var h in go.GetComponents<IPointerExitHandler>()) if (!enter) h.OnPointerExit(Pointer());
                    EngineLoop.Frame();
                    return "";
                }
            case "down":
                {
                    var go = Find(arg);
                    if (go == null) return "no object " + arg;
                    // Remembered so that a later up goes to this object, wherever the pointer is
                    // by then.
                    held = go;
                    Input.mousePosition = go.transform.position;
                    go.SendMessage("OnMouseDown");
                    foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(Pointer());
                    EngineLoop.Frame();
                    return "";
                }
            case "up":
                {
                    // As in Unity, the release goes to the object the press went to.
                    var go = held;
                    // Cleared before the check, so a second up in a row reports "nothing pressed";
                    // up neither moves the pointer nor sends a click.
                    held = null;
                    if (go == null) return "nothing pressed";
                    go.SendMessage("OnMouseUp");
                    foreach (var h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(Pointer());
                    EngineLoop.Frame();
                    return "";
                }
            case "drag":
                return Drag(arg);
            case "collide":
                {
                    // What the engine's 2D physics would send when the object's collider touches another.
                    var go = Find(arg);
                    if (go == null) return "no object " + arg;
                    // The Collision2D carries no contact data.
                    go.SendMessage("OnCollisionEnter2D", new Collision2D());
                    EngineLoop.Frame();
                    return "";
                }
            case "type":
                {
                    // The path ends at the first space and the rest is the text: "Canvas/Input hi
                    // there" sets "hi there", and with no text the field is emptied.
                    var p = arg.Split(' ', 2);
                    var go = Find(p[0]);
                    var field = go == null ? null : go.GetComponent<TMP_Text>();
                    if (field == null) return "no text field " + p[0];
                    field.text = p.Length > 1 ? p[1] : "";
                    EngineLoop.Frame();
                    return "";
                }
            default:
                {
                    bool done;
                    string error = "";
                    // Execute reports whether a handler took the line; an exception counts as
                    // handled and returns its type and message, and a frame runs in every case.
                    try { done = Opencoding.CommandHandlerSystem.CommandHandlers.Execute(line); }
                    catch (Exception e) { done = true; error = e.GetType().Name + ": " + e.Message; } // the console shows it
                    EngineLoop.Frame();
                    return done ? error : "unknown command: " + line;
                }
        }
    }

    /// <summary>
    /// Static, so a press survives between Run calls; only down sets it and only up clears it.
    /// </summary>
    static GameObject held;

    /// <summary>
    /// A new event on each call, carrying the pointer position at that moment.
    /// </summary>
    static PointerEventData Pointer() => new PointerEventData { position = Input.mousePosition };

    /// <summary>Press on the object (held S seconds more if given), move the pointer to screen point X Y over one second, release.</summary>
    static string Drag(string arg)
    {
        var p = arg.Split(' ');
        // Only three or four parts are accepted, and the object must be found; anything else
        // returns the usage text.
        var go = p.Length == 3 || p.Length == 4 ? Find(p[0]) : null;
        if (go == null) return "usage: drag PATH X Y [S] (an active object)";
        Vector3 from = go.transform.position;
        // The target keeps the object's own z.
        var to = new Vector3(float.Parse(p[1], CultureInfo.InvariantCulture), float.Parse(p[2], CultureInfo.InvariantCulture), from.z);
        Input.mousePosition = from;
        go.SendMessage("OnMouseDown");
        foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(Pointer());
        // The press is held a frame (and S seconds) before the pointer moves past the drag threshold.
        EngineLoop.Frame();
        if (p.Length == 4) EngineLoop.Run(float.Parse(p[3], CultureInfo.InvariantCulture));
        foreach (var h in go.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(Pointer());
        // The move lasts one second of frames, truncated: a FrameStep of 0.25 gives 4 frames, at
        // 1/4, 2/4 and 3/4 of the way and then exactly on the target. A FrameStep above 1 gives 0
        // frames, so the pointer never moves.
        int frames = (int)(1f / EngineLoop.FrameStep);
        for (int i = 1; i <= frames; i++)
        {
            Input.mousePosition = from + (to - from) * (i / (float)frames);
            foreach (var h in go.GetComponents<IDragHandler>()) h.OnDrag(Pointer());
            go.SendMessage("OnMouseDrag");
            EngineLoop.Frame();
        }
        // Release order is mouse up, pointer up, end drag, then drop, all sent to the dragged
        // object itself, not to whatever lies under the target point.
        go.SendMessage("OnMouseUp");
        foreach (var h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(Pointer());
        foreach (var h in go.GetComponents<IEndDragHandler>()) h.OnEndDrag(Pointer());
        foreach (var h in go.GetComponents<IDropHandler>()) h.OnDrop(Pointer());
        EngineLoop.Frame();
        return "";
    }

    /// <summary>The active object at a path such as "Canvas/ButtonPlay" ("Name#N": the N-th other active one of that name, as `screen` shows it).</summary>
    public static GameObject Find(string path)
    {
        Transform found = null;
        // Each part is matched by label among the active children of the previous match, or among
        // the roots for the first part; "Canvas/Player0/HP" walks three levels, and an unmatched
        // part returns null.
        foreach (var part in path.Split('/'))
        {
            var siblings = found == null ? Roots().Select(g => g.transform) : found.Cast<Transform>();
            found = siblings.FirstOrDefault(s => s.gameObject.activeSelf && Label(s, siblings) == part);
            if (found == null) return null;
        }
        return found.gameObject;
    }

    // The name, with "#N" for the N-th active sibling of the same name after the first.
    static string Label(Transform t, IEnumerable<Transform> siblings)
    {
        // Counts only the active siblings of the same name that come before t: with siblings A, A
        // (inactive), A, the third is labelled "A#1".
        int n = siblings.TakeWhile(s => s != t).Count(s => s.gameObject.activeSelf && s.name == t.name);
        return n == 0 ? t.name : t.name + "#" + n;
    }

    static GameObject[] Roots() =>
        UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject).ToArray();

    /// <summary>Each active object's path, with its text, fill, alpha and interactable state.</summary>
    public static string Screen()
    {
        var sb = new StringBuilder();
        var roots = Roots().Select(g => g.transform).ToArray();
        // Roots are labelled among all roots and children among their own siblings, so the printed
        // paths are the ones Find accepts.
        foreach (var root in roots) Print(sb, root, Label(root, roots));
        return sb.ToString();
    }

    static void Print(StringBuilder sb, Transform t, string path)
    {
        // An inactive object returns before printing or recursing, so its whole subtree is left
        // out, as Find cannot reach it either.
        if (!t.gameObject.activeSelf) return;
        sb.Append(path);
        var text = t.GetComponent<TMP_Text>();
        if (text != null) sb.Append(" \"").Append(text.text).Append('"');
        var legacy = t.GetComponent<Text>();
        if (legacy != null) sb.Append(" \"").Append(legacy.text).Append('"');
        var image = t.GetComponent<Image>();
        // Fill and alpha are printed only below 1, so a full image or an opaque group adds
        // nothing.
        if (image != null && image.fillAmount < 1) sb.Append(" fill=").Append(image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
        var group = t.GetComponent<CanvasGroup>();
        if (group != null && group.alpha < 1) sb.Append(" alpha=").Append(group.alpha.ToString("0.00", CultureInfo.InvariantCulture));
        var sel = t.GetComponent<Selectable>();
        // Any Selectable is marked as a button, with its interactable state.
        if (sel != null) sb.Append(sel.interactable ? " [button]" : " [button, not interactable]");
        // Where they differ from rest: the turn, the size, a clip's frame, a sound's mute and last clip.
        float z = (t.localEulerAngles.z + 540) % 360 - 180;
        if (Math.Abs(z) > 0.5f) sb.Append(" rot=").Append(z.ToString("0", CultureInfo.InvariantCulture));
        var s = t.localScale;
        // Printed only when the scale differs from (1,1,1); y is added only when it differs from x
        // and z is never printed, so a zero scale prints "scale=0.00".
        if ((s - Vector3.one).magnitude > 0.005f)
            sb.Append(" scale=").Append(s.x.ToString("0.00", CultureInfo.InvariantCulture))
              .Append(Math.Abs(s.y - s.x) > 0.005f ? "," + s.y.ToString("0.00", CultureInfo.InvariantCulture) : "");
        var clip = t.GetComponent<GAF.Core.GAFBakedMovieClip>();
        // Prints, for example, "frame=3/10 playing", leaving out "playing" when the clip is
        // stopped.
        if (clip != null) sb.Append(" frame=").Append(clip.currentFrameNumber).Append('/').Append(clip.getFramesCount()).Append(clip.isPlaying() ? " playing" : "");
        var audio = t.GetComponent<AudioSource>();
        if (audio != null && audio.mute) sb.Append(" muted");
        if (audio != null && audio.lastPlayed != null) sb.Append(" played=").Append(audio.lastPlayed.name);
        sb.Append('\n');
        // Each child is labelled among its own siblings, and its path extends the parent's.
        foreach (Transform child in t) Print(sb, child, path + "/" + Label(child, t.Cast<Transform>()));
    }
}
