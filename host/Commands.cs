// The host's typed commands: each turns into the touches, clicks, keys or frames a player's device would give.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>
    /// Frames stepped after every input command so the game can react before the next line is read.
    /// Touch also uses it as the hold time at the end of a drag.
    /// </summary>
    const int ReactFrames = 3;
    const int DragFrames = 30;

    // Runs one command line; returns false when the host should end.
    public static bool Execute(string line)
    {
        // A null separator array splits on any whitespace, so runs of spaces and tabs count as
        // one. An empty or null line gives no tokens and is ignored.
        string[] a = (line ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0)
        {
            return true;
        }
        string command = a[0].ToLowerInvariant();
        try
        {
            // quit, wait, show and unknown commands return at once. Input commands break out of
            // the switch to get the reaction frames below.
            switch (command)
            {
                case "quit":
                    return false;
                case "wait":
                    Host.Run(Number(a, 1));
                    return true;
                case "show":
                    Show();
                    return true;
                case "click":
                    Click(Named(a, 1));
                    break;
                case "hold":
                    Hold(Named(a, 1), Number(a, 2));
                    break;
                case "swipe":
                    // The swipe is horizontal only: argument 2 is the x distance and y is always
                    // 0.
                    if (!EventSystem.Drag(Named(a, 1), new Vector2(Number(a, 2), 0), 10))
                    {
                        Console.WriteLine(a[1] + " cannot be swiped");
                    }
                    break;
                case "tap":
                    Vector2 p = ScreenPoint(Named(a, 1));
                    // Zero move frames makes a tap exactly two frames: Began, then Ended at the
                    // same point.
                    Touch(p, p, 0);
                    break;
                case "drag":
                    Vector2 from = ScreenPoint(Named(a, 1));
                    Touch(from, ScreenPoint(Named(a, 2)), DragFrames);
                    break;
                case "touch":
                    Vector2 q = new Vector2(Number(a, 1), Number(a, 2));
                    Touch(q, q, 0);
                    break;
                case "key":
                    // Key names match KeyCode members in any case, so "space" and "Space" both
                    // work.
                    if (a.Length < 2 || !Enum.TryParse(a[1], true, out KeyCode key))
                    {
                        throw new ArgumentException("unknown key: " + (a.Length < 2 ? "(none)" : a[1]));
                    }
                    Host.PressKey(key);
                    Host.Step();
                    break;
                default:
                    Console.WriteLine("unknown command: " + command + " (click, hold, swipe, tap, drag, touch, key, wait, show, quit)");
                    return true;
            }
        }
        catch (ArgumentException e)
        {
            Console.WriteLine(e.Message);
            return true;
        }
        // Stops early once the game asks to quit, so no frame runs after that request.
        for (int i = 0; i < ReactFrames && !Host.QuitRequested; i++)
        {
            Host.Step();
        }
        return true;
    }

    static float Number(string[] a, int i)
    {
        // Invariant culture makes "0.5" parse the same whatever the machine's locale.
        // NumberStyles.Float also accepts "1e-1" but not thousands separators.
        if (a.Length <= i || !float.TryParse(a[i], NumberStyles.Float, CultureInfo.InvariantCulture, out float v))
        {
            throw new ArgumentException(a[0] + ": number expected as argument " + i);
        }
        return v;
    }

    // The active object so named (a clone matches its original's name too); NAME#N the Nth of them in show's order.
    static GameObject Named(string[] a, int i)
    {
        if (a.Length <= i)
        {
            throw new ArgumentException(a[0] + ": object name expected as argument " + i);
        }
        GameObject[] active = Host.AllActive().ToArray();
        string name = a[i];
        // hash > 0 takes a name starting with '#' whole. A non-integer suffix such as "Tab#x" also
        // keeps the whole name. "Letter#2" means the second active "Letter".
        int hash = name.LastIndexOf('#'), n = 1;
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out int k))
        {
            name = name.Substring(0, hash);
            n = k;
        }
        GameObject[] same = active.Where(g => g.name == name).ToArray();
        // Clones are searched only when no exact name matches, so N never counts across both
        // lists.
        same = same.Length > 0 ? same : active.Where(g => g.name == name + "(Clone)").ToArray();
        // N outside 1..count, including 0 or negative, fails like an unknown name.
        GameObject go = n >= 1 && n <= same.Length ? same[n - 1] : null;
        if (go == null)
        {
            throw new ArgumentException("no active object named " + a[i]);
        }
        return go;
    }

    static void Click(GameObject go)
    {
        if (!EventSystem.PointerDown(go))
        {
            Console.WriteLine(go.name + " cannot be clicked");
            return;
        }
        // One frame between down and up so the press is seen on a frame of its own.
        Host.Step();
        EventSystem.PointerUp(go);
    }

    static void Hold(GameObject go, float seconds)
    {
        if (!EventSystem.PointerDown(go))
        {
            Console.WriteLine(go.name + " cannot be pressed");
            return;
        }
        Host.Run(seconds);
        EventSystem.PointerUp(go);
    }

    // A 3D object is seen by the orthographic camera when on the orthographic raycast layer, else by the perspective one.
    static Vector2 ScreenPoint(GameObject go)
    {
        Collider col = go.GetComponentInChildren<Collider>();
        // The collider's bounds centre is preferred; the transform position is used when there is
        // no collider.
        Vector3 world = col != null ? col.bounds.center : go.transform.position;
        bool ortho = LayerMask.LayerToName((col != null ? col.gameObject : go).layer) == "RaycastOrthographic";
        // The first camera with the matching projection wins, falling back to Camera.main. If
        // neither exists, the error is printed by Execute.
        Camera cam = Camera.allCameras.FirstOrDefault(c => c.orthographic == ortho) ?? Camera.main;
        if (cam == null)
        {
            throw new ArgumentException("no camera sees " + go.name);
        }
        return cam.WorldToScreenPoint(world);
    }

    // One finger: down at from, moved over frames to to, held there briefly, lifted at to.
    static void Touch(Vector2 from, Vector2 to, int moveFrames)
    {
        Host.AddTouch(from, TouchPhase.Began);
        Host.Step();
        for (int i = 1; i <= moveFrames; i++)
        {
            // i / moveFrames reaches 1 on the last step, so the final Moved lands exactly on to.
            // With 30 frames each step covers 1/30 of the way.
            Host.AddTouch(Vector2.Lerp(from, to, i / (float)moveFrames), TouchPhase.Moved);
            Host.Step();
        }
        // Only moving touches pause; a tap goes straight to Ended.
        for (int i = 0; moveFrames > 0 && i < ReactFrames; i++)
        {
            Host.AddTouch(to, TouchPhase.Stationary);
            Host.Step();
        }
        Host.AddTouch(to, TouchPhase.Ended);
        Host.Step();
    }

    // The active objects, indented by depth, with their texts and pieces' setups {shape colour size number}; a faded-out
    // canvas group is listed without its content.
    static void Show()
    {
        // Only the latest faded group is remembered. Its descendants are skipped while they follow
        // it in the listing.
        Transform hidden = null;
        foreach (GameObject g in Host.AllActive())
        {
            if (hidden != null && g.transform.IsChildOf(hidden))
            {
                continue;
            }
            int depth = 0;
            for (Transform t = g.transform.parent; t != null; t = t.parent)
            {
                depth++;
            }
            string line = new string(' ', 2 * depth) + g.name;
            CanvasGroup group = g.GetComponent<CanvasGroup>();
            // Only alpha at or below 0 counts as hidden; a half-faded group is listed in full.
            if (group != null && group.alpha <= 0f)
            {
                hidden = g.transform;
                line += " [hidden]";
            }
            if (g.GetComponent<Button>() != null)
            {
                line += " [button]";
            }
            PuzzleElement piece = g.GetComponent<PuzzleElement>();
            if (piece != null && piece.ElementSetup != null)
            {
                // The number is left out when it is 0 or less.
                line += " {" + piece.Shape + " " + piece.Color + " " + piece.Size + (piece.Number > 0 ? " " + piece.Number : "") + "}";
            }
            Text text = g.GetComponent<Text>();
            TextMesh mesh = g.GetComponent<TextMesh>();
            // A Text wins over a TextMesh. Newlines are escaped so each object stays on one output
            // line.
            string s = text != null ? text.text : mesh != null ? mesh.text : null;
            if (!string.IsNullOrEmpty(s))
            {
                line += " \"" + s.Replace("\n", "\\n") + "\"";
            }
            Console.WriteLine(line);
        }
    }
}
