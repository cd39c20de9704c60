/*
 * Registers a build step and the scenes with Engine, starts at build index 0, then reads commands
 * line by line from standard input and advances Engine in fixed 1/60 s frames. Commands fake
 * input, set controls, the screen or the scene directly, or print state; show, inspect and find
 * are the printing commands. A failing line prints its exception, and the loop goes on. At end of
 * input the engine is quit if it has not been, and PlayerPrefs are saved.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The start: registers the scenes, loads build index 0 and plays typed commands from standard input, 1/60 s per frame.
public static class Program
{
    const float Step = 1f / 60f;

    public static void Main()
    {
        // UI prefabs are created before level prefabs, which is the order Levels.CreatePrefabs
        // relies on.
        Engine.Build(() => { UiPrefabs.Create(); Levels.CreatePrefabs(); });
        Engine.AddScene("LoadingScreen", UiScenes.LoadingScreen, true);
        for (int i = 1; i <= 10; i++)
        {
            // A copy is made on each pass; otherwise every lambda would share the loop variable
            // and build level 11 once the loop ends.
            int level = i;
            Engine.AddScene("Level" + level, () => Levels.Build(level), true);
        }
        Engine.AddScene("Inventory", UiScenes.Inventory, true);
        Engine.AddScene("Story", Levels.Story, false);
        Engine.AddScene("Parts", UiScenes.Parts, false);
        Input.SetMousePosition(new Vector3(Screen.width / 2, Screen.height / 2, 0));
        Engine.Start(0);
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Splitting drops empty entries, so repeated spaces never make empty arguments.
            try { Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
            catch (Exception e) { Console.WriteLine("error in '" + line + "': " + e); }
        }
        if (!Engine.QuitRequested) Engine.Quit();
        PlayerPrefs.Save();
    }

    static void Run(string[] a)
    {
        // Blank lines and lines starting with # do nothing.
        if (a.Length == 0 || a[0].StartsWith("#")) return;
        // name is everything between the command and the last word: "slider Music Volume 0.5"
        // gives name "Music Volume" and last "0.5"; Math.Max keeps the count at 0 for a one-word
        // line.
        string name = string.Join(" ", a, 1, Math.Max(0, a.Length - 2)), last = a[a.Length - 1];
        switch (a[0])
        {
            // Seconds become frames at 60 per second, rounded: "wait 0.5" runs 30 frames.
            case "wait": Frames(Mathf.RoundToInt(Number(a[1]) * 60)); break;
            // The key is held for 1/60 s, which Key turns into one frame.
            case "key": Key(string.Join(" ", a, 1, a.Length - 1), 1f / 60); break;
            case "hold": Key(name, Number(last)); break;
            case "click": Click(string.Join(" ", a, 1, a.Length - 1)); break;
            // An optional third number picks the mouse button, and it is 0 if absent.
            case "ground": Ground(Number(a[1]), Number(a[2]), a.Length > 3 ? int.Parse(a[3]) : 0); break;
            // Moving the mouse also clears the pointer-over-UI flag before the frame runs.
            case "mouse": Input.SetMousePosition(new Vector3(Number(a[1]), Number(a[2]), 0)); EventSystem.PointerOverGameObject = false; Frames(1); break;
            case "scroll":
                Input.SetScroll(new Vector2(0, Number(a[1])));
                // Any keys after the scroll amount are pressed for one frame together with it;
                // otherwise the scroll gets one frame of its own.
                if (a.Length > 2) Key(string.Join(" ", a, 2, a.Length - 2), 1f / 60);
                else Frames(1);
                break;
            // Sliders and dropdowns are set directly on the component, not through pointer input.
            case "slider": Find(name).GetComponent<Slider>().value = Number(last); Frames(1); break;
            case "dropdown": Find(name).GetComponent<Dropdown>().value = int.Parse(last); Frames(1); break;
            case "screen": Screen.SetResolution(int.Parse(a[1]), int.Parse(a[2]), Screen.fullScreen); Frames(1); break;
            case "load":
                if (int.TryParse(a[1], out int index)) SceneManager.LoadScene(index);
                else SceneManager.LoadScene(a[1]);
                Frames(1);
                break;
            case "show": Show(); break;
            case "inspect": Inspect(string.Join(" ", a, 1, a.Length - 1)); break;
            case "loadtime": Engine.AsyncLoadSeconds = Number(a[1]); break;
            case "find": Found(string.Join(" ", a, 1, a.Length - 1)); break;
            case "quit": Engine.Quit(); break;
            default: Console.WriteLine("unknown command: " + string.Join(" ", a)); break;
        }
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same on any system locale.
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Frames(int count)
    {
        // The loop stops early once a quit is requested, even in the middle of a wait.
        for (int i = 0; i < count && !Engine.QuitRequested; i++) Engine.RunFrame(Step);
    }

    // "w&d" holds several keys together.
    static void Key(string name, float seconds)
    {
        // A one-character name is never split, so "&" on its own is a key; "w&d" presses w and d.
        string[] keys = name.Length > 1 ? name.Split('&') : new[] { name };
        foreach (string k in keys) Input.SetKey(k, true);
        // Keys stay down for at least one frame and are released together; one more frame lets the
        // game see the release.
        Frames(Math.Max(1, Mathf.RoundToInt(seconds * 60)));
        foreach (string k in keys) Input.SetKey(k, false);
        Frames(1);
    }

    static GameObject Find(string name)
    {
        var go = GameObject.Find(name);
        // Throwing lets Main's loop print the error and go on to the next line.
        if (go == null) throw new ArgumentException("no active object named " + name);
        return go;
    }

    static void Click(string name)
    {
        var go = Find(name);
        var graphic = go.GetComponent<Graphic>();
        // A Graphic that ignores raycasts reports a miss and gets no handler calls; objects
        // without a Graphic are always clicked, with fresh event data for each handler.
        if (graphic != null && !graphic.raycastTarget) Console.WriteLine("click missed: " + name);
        else foreach (var handler in go.GetComponents<IPointerClickHandler>())
            handler.OnPointerClick(new PointerEventData(EventSystem.current));
        Frames(1);
    }

    static void Ground(float x, float z, int button)
    {
        // The world point on the ground plane is projected to the screen, and the button is down
        // for one frame and up the next.
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(x, 0, z)));
        EventSystem.PointerOverGameObject = false;
        Input.SetMouseButton(button, true);
        Frames(1);
        Input.SetMouseButton(button, false);
        Frames(1);
    }

    static string PathOf(Transform t) => t.parent ? PathOf(t.parent) + "/" + t.name : t.name;

    static void Found(string name)
    {
        foreach (var go in GameObject.SceneObjects)
            if (go.activeInHierarchy && go.name == name)
            {
                var rt = go.GetComponent<RectTransform>();
                var dd = go.GetComponent<Dropdown>();
                // Size is printed only for UI objects, with at most one decimal, and options only
                // for dropdowns.
                Console.WriteLine("found " + PathOf(go.transform) + (rt ? " size " + rt.sizeDelta.x.ToString("0.#", CultureInfo.InvariantCulture) + "x"
                    + rt.sizeDelta.y.ToString("0.#", CultureInfo.InvariantCulture) : "") + (dd ? " options " + string.Join("|", dd.options.ConvertAll(o => o.text)) : ""));
            }
    }

    static string OneLine(string s) => s.Replace("\n", "\\n");

    static string F(float v) => v.ToString("0.00", CultureInfo.InvariantCulture);

    static string C(Color c) => F(c.r) + " " + F(c.g) + " " + F(c.b) + " " + F(c.a);

    // One active object as an inspector lists it: local pose, UI place, alpha and colour, light, sound and playing clip.
    static void Inspect(string name)
    {
        var go = Find(name);
        Transform t = go.transform;
        string s = "inspect " + name + " at " + F(t.localPosition.x) + " " + F(t.localPosition.y) + " " + F(t.localPosition.z) + " tilt " + F(t.localEulerAngles.x);
        var rt = go.GetComponent<RectTransform>();
        if (rt) s += " ui " + F(rt.anchoredPosition.x) + " " + F(rt.anchoredPosition.y) + " size " + F(rt.sizeDelta.x) + " " + F(rt.sizeDelta.y);
        var cr = go.GetComponent<CanvasRenderer>();
        if (cr) s += " alpha " + F(cr.GetAlpha());
        var g = go.GetComponent<Graphic>();
        // A disabled Graphic is flagged off, but its colour is still printed.
        if (g) s += (g.enabled ? "" : " off") + " colour " + C(g.color);
        var r = go.GetComponent<Renderer>();
        if (r && r.sharedMaterial != null) s += " colour " + C(r.sharedMaterial.color);
        var light = go.GetComponent<Light>();
        if (light) s += " light " + C(light.color);
        var audio = go.GetComponent<AudioSource>();
        if (audio) s += " volume " + F(audio.volume) + (audio.isPlaying ? " sound " + F(audio.time) : "");
        var anim = go.GetComponent<Animation>();
        if (anim) foreach (AnimationState state in anim) if (anim.IsPlaying(state.name)) s += " clip " + state.name + " " + F(state.time);
        Console.WriteLine(s);
    }

    static void Show()
    {
        Console.WriteLine("--- show");
        foreach (var go in GameObject.SceneObjects)
        {
            if (!go.activeInHierarchy) continue;
            // Objects named Text are prefixed with their parent's name, so a button's label shows
            // as, for example, Play/Text.
            foreach (var t in go.GetComponents<Text>())
                if (t.enabled && !string.IsNullOrEmpty(t.text))
                    Console.WriteLine("text " + (go.name == "Text" ? go.transform.parent.name + "/" : "") + go.name + ": " + OneLine(t.text));
        }
        if (Dialog.Script && Dialog.Script.DialogInstance)
        {
            var t = Dialog.Script.DialogInstance.transform.Find("Dialog Canvas/DialogWindow/Background/Dialog Text");
            if (t) Console.WriteLine("dialog: " + OneLine(t.GetComponent<Text>().text));
            var w = Dialog.Script.DialogInstance.transform.Find("Dialog Canvas/DialogWindow");
            if (w) Console.WriteLine("dialog box: " + w.GetComponent<RectTransform>().sizeDelta.x.ToString("0", CultureInfo.InvariantCulture) + "x"
                + w.GetComponent<RectTransform>().sizeDelta.y.ToString("0", CultureInfo.InvariantCulture) + " alpha "
                + F(w.GetChild(0).GetComponent<CanvasRenderer>().GetAlpha()));
        }
        foreach (var go in GameObject.SceneObjects)
            if (go.activeInHierarchy)
                foreach (var s in go.GetComponents<AudioSource>())
                    if (s.isPlaying) Console.WriteLine("sound: " + s.clip.name);
        var player = GameObject.Find("Player");
        if (player) Console.WriteLine("money: " + player.GetComponent<PlayerController>().MoneyLeft);
        if (global::Main.MainScript) Console.WriteLine("time left: " + global::Main.TimeLeft.ToString(CultureInfo.InvariantCulture));
        var item = GameObject.Find("TextOnTop");
        if (item) Console.WriteLine("item: " + item.GetComponent<Text>().text);
        // Positions are printed as x and z; "dead" is added only for enemies that have a Unit.
        foreach (var tag in new[] { "Player", "Enemy", "Protected" })
            foreach (var unit in GameObject.FindGameObjectsWithTag(tag))
                Console.WriteLine(tag.ToLowerInvariant() + " " + unit.name + " at " + F(unit.transform.position.x)
                    + " " + F(unit.transform.position.z)
                    + (unit.GetComponent<Unit>() && tag == "Enemy" ? " dead " + unit.GetComponent<Unit>().Dead : ""));
        Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        Console.WriteLine("screen: " + Screen.width + "x" + Screen.height + (Screen.fullScreen ? "" : " windowed"));
        foreach (var pref in PlayerPrefs.Entries()) Console.WriteLine("pref " + pref.Key + " = " + OneLine(pref.Value));
    }
}
