/*
 * Builds each UI prefab once into the static fields below. Every prefab is a plain GameObject tree
 * of named images, texts, buttons, sliders and dropdowns, made through Build and sized with
 * Ui.Sized. Some builders copy earlier fields into components, so the order of the calls in Create
 * is a dependency order: the dialog boxes come before Canvas2D, and the menu icons, Lock and
 * CheckMark come before MainMenu. A button either gets a method group from a component on the same
 * tree, or, through Ui.Call, an ArgCall that looks up a method by name when clicked and calls it
 * with a fixed argument.
 */
using UnityEngine;
using UnityEngine.UI;

// The UI prefabs the scripts instantiate, built as blank placeholders with the names, child orders and wiring they look up.
public static class UiPrefabs
{
    public static GameObject MainMenu, PlacementDialog, Canvas2D, UIOnTopOfUnits, BlockedText, AnimatedArrow, Bronze, Silver, Gold,
        WaitText, SuccessText, AlertBox, ConfirmationBox, Lock, MenuBronze, MenuSilver, MenuGold, CheckMark;

    // Call inside Engine.Build; Create marks every prefab itself with Engine.MarkPrefab, so none gets Awake or joins a scene.
    public static void Create()
    {
        // MainMenu is assigned last, so once it is set a full build has finished, and later calls
        // keep the existing prefabs.
        if (MainMenu != null) return;
        // The two dialog boxes are built before Canvas2D, whose Dialog component is given these
        // references; if they were built later, those fields would stay null.
        AlertBox = DialogBox("AlertBox", "DialogOKButton", "OK");
        ConfirmationBox = DialogBox("ConfirmationBox", "DialogYesButton", "Yes");
        AnimatedArrow = Prefab(Ui.Sized(Build.Image("AnimatedArrow", null), 150, 75).gameObject);
        // global:: names the AnimatedArrow component type, because inside this class the bare name
        // AnimatedArrow means the static field.
        AnimatedArrow.AddComponent<global::AnimatedArrow>();
        WaitText = UnitText("WaitText", "Waits.");
        BlockedText = UnitText("BlockedText", "Blocked.");
        SuccessText = UnitText("SuccessText", "Success!");
        Bronze = Medal("Bronze");
        Silver = Medal("Silver");
        Gold = Medal("Gold");
        // The small menu icons, Lock and CheckMark are built before MainMenu, because MakeMainMenu
        // and MakeOptions pass them to Mainmenu and Options.
        MenuBronze = Prefab(Ui.Sized(Build.Image("BronzeIcon", null), 32, 32).gameObject);
        MenuSilver = Prefab(Ui.Sized(Build.Image("SilverIcon", null), 32, 32).gameObject);
        MenuGold = Prefab(Ui.Sized(Build.Image("GoldIcon", null), 32, 32).gameObject);
        Lock = Prefab(Ui.Sized(Build.Image("Lock", null), 40, 40).gameObject);
        CheckMark = Prefab(Ui.Sized(Build.Image("CheckMark", null), 32, 32).gameObject);
        Canvas2D = Prefab(MakeCanvas2D());
        UIOnTopOfUnits = Prefab(MakeUnitsUI());
        PlacementDialog = Prefab(MakePlacementDialog());
        MainMenu = Prefab(MakeMainMenu());
    }

    /// <summary>
    /// Marks the object and returns it, so a builder call can be wrapped in one expression.
    /// </summary>
    internal static GameObject Prefab(GameObject go)
    {
        Engine.MarkPrefab(go);
        return go;
    }

    /// <summary>
    /// A root with its own light and a canvas holding a 400 by 100 window. Inside the window are a
    /// text on a 380 by 60 background, the confirm button named buttonName and an X button, and
    /// none of them gets a listener here.
    /// </summary>
    static GameObject DialogBox(string name, string buttonName, string label)
    {
        var root = Build.Obj(name);
        Build.Obj("Extra Light", root).AddComponent<Light>().intensity = 1f;
        var window = Ui.Sized(Build.Image("DialogWindow", Build.Ui("Dialog Canvas", root)), 400, 100).gameObject;
        Build.Text("Dialog Text", Ui.Sized(Build.Image("Background", window), 380, 60).gameObject);
        Ui.Sized(Build.Button(buttonName, window, null, label), 80, 30);
        Ui.Sized(Build.Button("DialogXButton", window, null, "X"), 30, 30);
        return Prefab(root);
    }

    static GameObject UnitText(string name, string text)
    {
        var t = Ui.Sized(Build.Text(name, null, text), 160, 30);
        // Every unit text gets the WaitText tag whatever its name, so the Success and Blocked
        // texts share that tag too.
        t.tag = "WaitText";
        return Prefab(t.gameObject);
    }

    static GameObject Medal(string kind)
    {
        var root = Build.Obj(kind + "Medal");
        Build.Image(kind + "Medal Image", Build.Ui("Canvas", root)).transform.localPosition = new Vector3(0, 0, 3000);
        return Prefab(root);
    }

    /// <summary>
    /// One canvas holds the Dialog and FinishedButton_Controller components, one Build.Audio call
    /// per clip name, the level-end buttons and a full-screen fade image.
    /// </summary>
    static GameObject MakeCanvas2D()
    {
        var canvas = Build.Ui("2D Canvas");
        var dialog = canvas.AddComponent<Dialog>();
        dialog.AlertBoxPrefab = AlertBox;
        dialog.ConfirmationBoxPrefab = ConfirmationBox;
        var fin = canvas.AddComponent<FinishedButton_Controller>();
        foreach (var clip in new[] { "Click", "LoadClick", "Error", "LightDrop1", "LightDrop2", "HeavyDrop1", "HeavyDrop2",
            "MetallicDrop", "BronzeMedal", "SilverMedal", "GoldMedal" })
            Build.Audio(canvas, clip, 0.5f);
        // Each trailing number is the child index that its comment records for that object; the
        // calls below run in that order, so keep them in that order when editing.
        Ui.Sized(Build.Text("LevelEndText", canvas), 800, 60);                                   // 0
        Ui.Sized(Build.Button("ExitButton", canvas, fin.Exit, "Exit"), 100, 30);                 // 1 LevelButtonForDescriptions
        var finished = Ui.Sized(Build.Button("FinishedButton", canvas, fin.OnClick, "Ready"), 140, 30); // 2 LevelButtonForFinished
        // TimeLeft hangs under FinishedButton with the offset 0, -30, so it is not one of the
        // canvas's numbered children.
        Ui.Sized(Build.Text("TimeLeft", finished.gameObject, "", 0, -30), 140, 30);
        Ui.Sized(Build.Button("SaveButton", canvas, fin.SaveGame, "Save"), 66, 30);              // 3 NextUnitButton
        Ui.Sized(Build.Button("LoadButton", canvas, fin.LoadGame, "Load"), 66, 30);              // 4 PreviousUnitButton
        // The Title Text child is a Shop button wired to MaximizeInventory, and it starts
        // inactive.
        Ui.Sized(Build.Button("Title Text", canvas, fin.MaximizeInventory, "Shop"), 300, 40).gameObject.SetActive(false); // 5 SavedGameText
        Ui.Sized(Build.Image("Fade", canvas), 1920, 1080).gameObject.AddComponent<SceneFading>();
        return canvas;
    }

    /// <summary>
    /// The Next and Undo buttons sit under TextOnTop rather than under the canvas, and they get no
    /// listener here.
    /// </summary>
    static GameObject MakeUnitsUI()
    {
        var root = Build.Obj("UIOnTopOfUnits");
        var text = Ui.Sized(Build.Text("TextOnTop", Build.Ui("Units UI Canvas", root), "No objects."), 160, 30).gameObject;
        Ui.Sized(Build.Button("NextButton", text, null, "->|"), 30, 30);
        Ui.Sized(Build.Button("UndoButton", text, null, "Undo"), 30, 30);
        return root;
    }

    static GameObject MakePlacementDialog()
    {
        var root = Build.Obj("PlacementDialog");
        var pd = root.AddComponent<global::PlacementDialog>();
        var canvas = Build.Ui("Dialog Canvas", root);
        var window = Ui.Sized(Build.Image("PlacementWindow", canvas), 240, 66).gameObject;
        Build.Text("SliderText", window, "Rotate:");
        Ui.Sized(Build.Slider("Slider", window, 0, 23, 0, true), 150, 20);
        Ui.Sized(Build.Button("YesButton", window, pd.OnYesClick, "Yes"), 50, 24);
        // No has no direct listener; its ArgCall calls pd.Close with false, so PlacementDialog
        // needs a public Close that takes a bool.
        Ui.Call(Ui.Sized(Build.Button("NoButton", window, null, "No"), 50, 24), pd, "Close", false);
        // Only the canvas is hidden; the root and its PlacementDialog component stay active.
        canvas.SetActive(false);
        return root;
    }

    static GameObject MakeMainMenu()
    {
        var root = Build.Obj("Mainmenu");
        var menu = root.AddComponent<Mainmenu>();
        menu.BronzePrefab = MenuBronze;
        menu.SilverPrefab = MenuSilver;
        menu.GoldPrefab = MenuGold;
        menu.LockPrefab = Lock;
        // This first canvas holds the main buttons and the options window; the level grid and the
        // options menu hang from a second canvas built below.
        var canvas = Build.Ui("Mainmenu 2D Canvas", root);
        var window = Ui.Sized(Build.Image("Window", canvas), 400, 300).gameObject;
        Ui.Sized(Build.Button("Continue Button", window, menu.ContinueGame, "Continue"), 160, 30);
        Ui.Sized(Build.Button("Buy Button", window, menu.OpenBuyWebpage, "Buy"), 160, 30);
        Ui.Sized(Build.Button("Credits Button", window, menu.OpenCreditsDialog, "Credits"), 160, 30);
        Ui.Sized(Build.Button("Exit Button", window, menu.ExitApp, "Exit"), 160, 30);
        MakeOptions(canvas, menu);
        var levels = Build.Ui("Window", Build.Ui("Canvas2", root));
        var offset = Build.Ui("Buttons Offset", levels);
        for (int row = 0; row < 2; row++)
        {
            var r = Build.Ui("Row" + (row + 1), offset, 0, -60 * row);
            for (int i = 1; i <= 5; i++)
            {
                // Levels run from 1 to 10: row 1 with i 3 gives level 8, a button named Level8 in
                // Row2, which is placed at offset 0, -60; the button calls Mainmenu.LoadLevel with
                // that number as a boxed int.
                int level = row * 5 + i;
                Ui.Call(Ui.Sized(Build.Button("Level" + level, r, null, level.ToString()), 50, 50), menu, "LoadLevel", level);
            }
        }
        Ui.Sized(Build.Button("Options Button", Build.Ui("Actions", levels), menu.OpenOptions, "Options"), 160, 30);
        var optionsMenu = Build.Ui("Options Menu", levels);
        Ui.Sized(Build.Button("Save Options Button", optionsMenu, menu.SaveOptions, "Save"), 100, 30);
        Ui.Sized(Build.Button("Close Options Button", optionsMenu, menu.CloseOptions, "Back"), 100, 30);
        optionsMenu.SetActive(false);
        Build.Obj("Mainmenu light", root).AddComponent<Light>().intensity = 1f;
        return root;
    }

    /// <summary>
    /// Fills an options window on the first canvas and then hides it. The difficulty choices are
    /// listed in DifficultyLevel order, so the index the dropdown reports matches the values of
    /// Settings.Difficulty.
    /// </summary>
    static void MakeOptions(GameObject canvas, Mainmenu menu)
    {
        var window = Ui.Sized(Build.Image("Options Window", canvas), 600, 400).gameObject;
        var options = window.AddComponent<Options>();
        options.CheckMarkPrefab = CheckMark;
        Build.Text("Difficulty Text", window, "Difficulty:");
        Build.Dropdown("DifficultyDropdown", window, "Noob", "Easy", "Normal", "Intermediate", "Hard").onValueChanged.AddListener(options.OnDifficultyChange);
        Build.Text("Quality Label", window, "Quality:");
        // The quality and resolution dropdowns get no items here.
        Build.Dropdown("QualityDropdown", window).onValueChanged.AddListener(options.OnQualityChange);
        Build.Text("Resolution Label", window, "Resolution:");
        Build.Dropdown("ResolutionDropdown", window).onValueChanged.AddListener(options.OnResolutionChange);
        Build.Text("Music Label", window, "Music:");
        Build.Slider("Music Volume Slider", window, 0, 100, 100, true).onValueChanged.AddListener(options.OnMusicVolumeChange);
        Build.Text("Music Volume Text", window, "100%");
        Build.Text("Sounds Label", window, "Sounds:");
        Build.Slider("Sounds Volume Slider", window, 0, 100, 100, true).onValueChanged.AddListener(options.OnSoundsVolumeChange);
        Build.Text("SFX Volume Text", window, "100%");
        foreach (var kind in new[] { "Smoke", "Vsync", "Windowed" })
        {
            Build.Text(kind + " Label", window, kind);
            // Each check button passes kind plus CheckMark, for example VsyncCheckMark, to
            // Options.CheckMarkClick; only Smoke gets a child image with that name.
            var button = Ui.Call(Ui.Sized(Build.Button(kind + " Button", window), 32, 32), options, "CheckMarkClick", kind + "CheckMark");
            if (kind == "Smoke") Ui.Sized(Build.Image("SmokeCheckMark", button.gameObject), 32, 32);
        }
        Build.Text("Controls main text", window, "Controls");
        Build.Text("Controls text 2", window, "Keys");
        window.SetActive(false);
    }
}

// Small private helpers of the UI builders.
static class Ui
{
    /// <summary>
    /// Sets the RectTransform's size and returns the same component for chaining. On an object
    /// without a RectTransform, GetComponent returns null and the assignment throws.
    /// </summary>
    public static T Sized<T>(T c, float w, float h) where T : Component
    {
        c.GetComponent<RectTransform>().sizeDelta = new Vector2(w, h);
        return c;
    }

    /// <summary>
    /// Each call adds another ArgCall to the button's object and one more onClick listener, so a
    /// button given two Calls runs both of them.
    /// </summary>
    public static Button Call(Button button, MonoBehaviour target, string method, object arg)
    {
        var call = button.gameObject.AddComponent<ArgCall>();
        call.Target = target;
        call.Method = method;
        call.Arg = arg;
        button.onClick.AddListener(call.Call);
        return button;
    }
}

// A button call with a fixed argument, as the inspector stores it: target, method name and value.
public class ArgCall : MonoBehaviour
{
    public MonoBehaviour Target;
    public string Method;
    public object Arg;

    public void Call()
    {
        // Type.GetMethod with a type array finds only a public method whose single parameter fits
        // Arg's runtime type; for example, an int Arg looks up Method(Int32). A null Arg, or no
        // matching method, makes this line throw when the button is clicked.
        Target.GetType().GetMethod(Method, new[] { Arg.GetType() }).Invoke(Target, new[] { Arg });
    }
}
