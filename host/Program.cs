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
        Engine.Build(() => { UiPrefabs.Create(); Levels.CreatePrefabs(); });
        Engine.AddScene("LoadingScreen", UiScenes.LoadingScreen, true);
        for (int i = 1; i <= 10; i++)
        {
            int level = i;
            Engine.AddScene("Level" + level, () => Levels.Build(level), true);
        }
        Engine.AddScene("Inventory", UiScenes.Inventory, true);
        Engine.AddScene("Story", Levels.Story, false);
        Engine.Start(0);
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            try { Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
            catch (Exception e) { Console.WriteLine("error in '" + line + "': " + e); }
        }
        if (!Engine.QuitRequested) Engine.Quit();
        PlayerPrefs.Save();
    }

    static void Run(string[] a)
    {
        if (a.Length == 0 || a[0].StartsWith("#")) return;
        string name = string.Join(" ", a, 1, Math.Max(0, a.Length - 2)), last = a[a.Length - 1];
        switch (a[0])
        {
            case "wait": Frames(Mathf.RoundToInt(Number(a[1]) * 60)); break;
            case "key": Key(string.Join(" ", a, 1, a.Length - 1), 1f / 60); break;
            case "hold": Key(name, Number(last)); break;
            case "click": Click(string.Join(" ", a, 1, a.Length - 1)); break;
            case "ground": Ground(Number(a[1]), Number(a[2]), a.Length > 3 ? int.Parse(a[3]) : 0); break;
            case "scroll": Input.SetScroll(new Vector2(0, Number(a[1]))); Frames(1); break;
            case "slider": Find(name).GetComponent<Slider>().value = Number(last); Frames(1); break;
            case "dropdown": Find(name).GetComponent<Dropdown>().value = int.Parse(last); Frames(1); break;
            case "screen": Screen.SetResolution(int.Parse(a[1]), int.Parse(a[2]), Screen.fullScreen); Frames(1); break;
            case "load":
                if (int.TryParse(a[1], out int index)) SceneManager.LoadScene(index);
                else SceneManager.LoadScene(a[1]);
                Frames(1);
                break;
            case "show": Show(); break;
            case "quit": Engine.Quit(); break;
            default: Console.WriteLine("unknown command: " + string.Join(" ", a)); break;
        }
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Frames(int count)
    {
        for (int i = 0; i < count && !Engine.QuitRequested; i++) Engine.RunFrame(Step);
    }

    static void Key(string name, float seconds)
    {
        Input.SetKey(name, true);
        Frames(Math.Max(1, Mathf.RoundToInt(seconds * 60)));
        Input.SetKey(name, false);
        Frames(1);
    }

    static GameObject Find(string name)
    {
        var go = GameObject.Find(name);
        if (go == null) throw new ArgumentException("no active object named " + name);
        return go;
    }

    static void Click(string name)
    {
        var go = Find(name);
        foreach (var handler in go.GetComponents<IPointerClickHandler>())
            handler.OnPointerClick(new PointerEventData(EventSystem.current));
        Frames(1);
    }

    static void Ground(float x, float z, int button)
    {
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(new Vector3(x, 0, z)));
        EventSystem.PointerOverGameObject = false;
        Input.SetMouseButton(button, true);
        Frames(1);
        Input.SetMouseButton(button, false);
        Frames(1);
    }

    static string OneLine(string s) => s.Replace("\n", "\\n");

    static void Show()
    {
        Console.WriteLine("--- show");
        foreach (var go in GameObject.SceneObjects)
        {
            if (!go.activeInHierarchy) continue;
            foreach (var t in go.GetComponents<Text>())
                if (t.enabled && !string.IsNullOrEmpty(t.text))
                    Console.WriteLine("text " + (go.name == "Text" ? go.transform.parent.name + "/" : "") + go.name + ": " + OneLine(t.text));
        }
        if (Dialog.Script && Dialog.Script.DialogInstance)
        {
            var t = Dialog.Script.DialogInstance.transform.Find("Dialog Canvas/DialogWindow/Background/Dialog Text");
            if (t) Console.WriteLine("dialog: " + OneLine(t.GetComponent<Text>().text));
        }
        var player = GameObject.Find("Player");
        if (player) Console.WriteLine("money: " + player.GetComponent<PlayerController>().MoneyLeft);
        if (global::Main.MainScript) Console.WriteLine("time left: " + global::Main.TimeLeft.ToString(CultureInfo.InvariantCulture));
        var item = GameObject.Find("TextOnTop");
        if (item) Console.WriteLine("item: " + item.GetComponent<Text>().text);
        foreach (var tag in new[] { "Player", "Enemy", "Protected" })
            foreach (var unit in GameObject.FindGameObjectsWithTag(tag))
                Console.WriteLine(tag.ToLowerInvariant() + " " + unit.name + " at " + unit.transform.position.x.ToString("0.00", CultureInfo.InvariantCulture)
                    + " " + unit.transform.position.z.ToString("0.00", CultureInfo.InvariantCulture)
                    + (unit.GetComponent<Unit>() && tag == "Enemy" ? " dead " + unit.GetComponent<Unit>().Dead : ""));
        Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        foreach (var pref in PlayerPrefs.Entries()) Console.WriteLine("pref " + pref.Key + " = " + OneLine(pref.Value));
    }
}
