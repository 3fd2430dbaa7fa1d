using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Spine.Unity;

// The start: plays the host's part. Loads scene 0, then runs frames for typed commands, one a line:
//   left|right|up|down|jump|attack|action [frames]   held for that many frames (default 5), then released;
//                                                    join several with +; a KeyCode name (Escape, LeftControl)
//                                                    or Axis=value (Start=1, Horizontal2=-1) is held the same way
//   wait N | send <object> <method> [arg] | spine <event> | click <x> <y> [right] | pad [name|-] | quit
public static class Program
{
    static bool booted;
    static readonly string[] words = { "left", "right", "up", "down", "jump", "attack", "action" };
    static readonly KeyCode[] keys = { KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.Z, KeyCode.X, KeyCode.Space };
    static readonly float[] values = { -1, 1, 1, -1 };
    // The same words on a gamepad: left stick (its x reads inverted), then the Jump, Attack and Action buttons.
    static readonly string[] xbox = { "a1", "a1", "a2", "a2", "b0", "b2", "b3" }, ps4 = { "a1", "a1", "a2", "a2", "b1", "b0", "b3" };
    static readonly float[] padValues = { 1, -1, 1, -1, 1, 1, 1 };
    static readonly CultureInfo inv = CultureInfo.InvariantCulture;

    public static void Main()
    {
        Boot();
        string line;
        while (!Host.quitRequested && (line = Console.ReadLine()) != null)
        {
            try { Console.WriteLine(Run(line)); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
    }

    public static void Boot()
    {
        if (booted) { FadeLoader.RestartAll(); }
        booted = true;
        Host.Reset();
        Scenes.Register();
        SceneManager.LoadScene(0);
    }

    public static string Run(string line)
    {
        string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0) return Status();
        switch (a[0])
        {
            case "wait": Host.Step(int.Parse(a[1])); break;
            case "send":
                Match m = Regex.Match(line, "send\\s+(\"[^\"]*\"|\\S+)\\s+(\\S+)\\s*(.*)");
                GameObject go = GameObject.Find(m.Groups[1].Value.Trim('"'));
                if (m.Groups[3].Value == "") go.SendMessage(m.Groups[2].Value);
                else go.SendMessage(m.Groups[2].Value, m.Groups[3].Value.Trim()); // text: the stand-in converts it for a bool or number parameter
                break;
            case "spine": Host.FireSpineEvent(NewPlayer.p.GetComponentInChildren<SkeletonAnimation>(), line.Substring(line.IndexOf("spine") + 6).Trim()); break;
            case "click":
                int b = a.Length > 3 && a[3] == "right" ? 1 : 0;
                Host.SetMouse(new Vector3(float.Parse(a[1], inv), float.Parse(a[2], inv), 0));
                Host.SetMouseButton(b, true);
                Host.Step();
                Host.SetMouseButton(b, false);
                break;
            case "pad":
                string pad = line.Substring(line.IndexOf("pad") + 3).Trim();
                Host.SetJoystickNames(pad == "" || pad == "-" ? new string[0] : new[] { pad });
                break;
            case "quit": Host.quitRequested = true; break;
            default:
                string[] held = a[0].Split('+');
                foreach (string w in held) Press(w, true);
                Host.Step(a.Length > 1 ? int.Parse(a[1]) : 5);
                // Released on one more frame, so the release is seen (GetKeyUp) before the next command.
                foreach (string w in held) Press(w, false);
                Host.Step();
                break;
        }
        return Status();
    }

    static void Press(string word, bool on)
    {
        int i = Array.IndexOf(words, word);
        if (i >= 0)
        {
            Host.SetKey(keys[i], on);
            if (i < 4) Host.SetAxis(i < 2 ? "Horizontal" : "Vertical", on ? values[i] : 0);
            if (InputHandler.control != InputHandler.ControlType.PC)
                Host.SetAxis((InputHandler.control == InputHandler.ControlType.Xbox ? xbox : ps4)[i], on ? padValues[i] : 0);
        }
        else if (word.Contains('='))
            Host.SetAxis(word.Split('=')[0], on ? float.Parse(word.Split('=')[1], inv) : 0);
        else Host.SetKey(Enum.Parse<KeyCode>(word), on);
    }

    public static string Status()
    {
        string s = "t=" + Time.time.ToString("0.00", inv) + " scene=" + (FadeLoader.fl ? FadeLoader.activeScene : SceneManager.GetActiveScene().name);
        if (NewPlayer.p)
        {
            Vector3 p = NewPlayer.p.transform.position;
            s += " player=(" + p.x.ToString("0.00", inv) + "," + p.y.ToString("0.00", inv) + ") ground=" + NewPlayer.p.OnGround();
        }
        s += " box=" + (CameraMovement.c && CameraMovement.c.active ? CameraMovement.c.active.name : "none");
        foreach (Breakable b in UnityEngine.Object.FindObjectsOfType<Breakable>()) s += " " + b.name + "=" + b.health;
        Transform d = FadeLoader.fl ? FadeLoader.fl.canvas.Find("Dialogue") : null;
        if (d && d.gameObject.activeSelf) s += " dialogue=\"" + d.GetComponent<Text>().text + "\"";
        return s;
    }
}
