/*
 * Runs the game from text commands. Boot resets the Engine, registers the "Menu" and "Lab" scene
 * builders, loads "Menu" and runs one frame. Execute turns one command line into a press, slide,
 * typed text, touch, key, wait, inspection or quit, then flushes pending destroys. Find resolves
 * the object paths those commands name, and Show writes an object's visible state as one line of
 * output.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host: registers the scenes the editor would hold, loads "Menu", and turns input lines
/// into what the touch screen and the keys would do.
/// </summary>
public static class Game
{
    /// <summary>
    /// True after a "quit" command or once Application reports quitting; Boot clears only the
    /// command's flag.
    /// </summary>
    public static bool Quit { get { return quit || Application.isQuitting; } }
    static bool quit;

    /// <summary>A fresh world with "Menu" loaded and its first frame run.</summary>
    public static void Boot()
    {
        quit = false;
        // The scene builders are registered after Engine.Reset and before LoadScene, which names
        // one of them.
        Engine.Reset();
        Engine.RegisterScene("Menu", MenuScene.Build);
        Engine.RegisterScene("Lab", LabScene.Build);
        SceneManager.LoadScene("Menu");
        Engine.Frame();
    }

    /// <summary>Finds an object by its path from a root, "/Canvas/Store", inactive ones included.</summary>
    public static GameObject Find(string path)
    {
        var go = Engine.FindAny(path);
        if (go == null) throw new ArgumentException("no object at " + path);
        return go;
    }

    public static void Execute(string line, TextWriter output)
    {
        // Splitting into at most three parts keeps spaces in the last part: "type /Canvas/Name
        // Jane Doe" gives the command "type", the path "/Canvas/Name" and rest "Jane Doe".
        var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # return here, so no destroys are flushed for them.
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        string arg = words.Length > 1 ? words[1] : null, rest = words.Length > 2 ? words[2] : "";
        switch (words[0])
        {
            case "click":
            case "toggle":
                // A press the event system refuses is reported on output rather than thrown.
                if (!EventSystem.current.Click(Find(arg))) output.WriteLine(arg + " cannot be pressed");
                break;
            case "slide":
                Find(arg).GetComponent<Slider>().value = Number(rest);
                break;
            case "type":
                if (!EventSystem.current.Type(Find(arg), rest)) output.WriteLine(arg + " cannot be typed in");
                break;
            case "touch":
                var t = rest.Split(' ');
                // "touch 0 Began 12 34 /Canvas/Store" sets finger 0, phase Began (case ignored),
                // position (12, 34); words after the third are rejoined with spaces into a path.
                // Fewer than three words after the finger throws.
                Input.SetTouch(int.Parse(arg), (TouchPhase)Enum.Parse(typeof(TouchPhase), t[0], true), new Vector2(Number(t[1]), Number(t[2])),
                    t.Length > 3 ? Find(string.Join(" ", t, 3, t.Length - 3)) : null);
                // Only touch and key run a frame here; wait runs the engine itself, and the other
                // commands run none.
                Engine.Frame();
                break;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                Engine.Frame();
                break;
            case "wait":
                Engine.Run(Number(arg));
                break;
            case "show":
                output.WriteLine(Show(Find(arg)));
                break;
            case "quit":
                quit = true;
                break;
            default:
                throw new ArgumentException("unknown command " + words[0]);
        }
        // Reached after every command that did not throw; an exception skips the flush.
        Engine.FlushDestroys();
    }

    /// <summary>What a player reads off an object: shown or hidden, its text, and a control's state.</summary>
    public static string Show(GameObject go)
    {
        string s = go.name + (go.activeInHierarchy ? " shown" : " hidden");
        // The text can sit on the object itself or on a direct child named "Text".
        var text = go.GetComponent<Text>() ?? go.transform.Find("Text")?.GetComponent<Text>();
        if (text != null) s += (text.enabled ? " text=\"" : " text(off)=\"") + text.text + "\"";
        // The Image colour wins over the text's, and white prints nothing; a colour of (1, 0.5, 0)
        // adds " color=1,0.5,0".
        var graphic = (Graphic)go.GetComponent<Image>() ?? text;
        if (graphic != null && !graphic.color.Equals(Color.white)) s += string.Format(CultureInfo.InvariantCulture, " color={0:0.##},{1:0.##},{2:0.##}", graphic.color.r, graphic.color.g, graphic.color.b);
        var toggle = go.GetComponent<Toggle>();
        if (toggle != null) s += " on=" + toggle.isOn;
        var slider = go.GetComponent<Slider>();
        if (slider != null) s += " value=" + slider.value.ToString(CultureInfo.InvariantCulture);
        return s;
    }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same on every machine.
    /// </summary>
    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}
