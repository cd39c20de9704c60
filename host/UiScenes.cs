/*
 * Builds the loading screen, a few loose parts and the shop straight into the scene rather than
 * through UiPrefabs.Prefab, so each call adds a new set of objects. Inventory makes one row per
 * entry in Rows and wires the row buttons to Inventory methods by name through Ui.Call.
 */
using UnityEngine;

// The loading screen and shop scenes, built as blank placeholders with the names and wiring their scripts look up.
public static class UiScenes
{
    /// <summary>
    /// The row names, in order; a row's 1-based position is the id that its buttons pass.
    /// </summary>
    static readonly string[] Rows = { "Timerbomb", "Remotebomb", "Stickerbomb", "LineTurret", "BlastTurret", "Sledgehammer",
        "SwingingMaul", "SpikeTrap", "Slime", "Wall" };

    public static void LoadingScreen()
    {
        Build.Obj("LoadingScreen").AddComponent<global::LoadingScreen>();
        Ui.Sized(Build.Text("LoadingText", Build.Ui("Canvas"), "Loading"), 300, 40);
    }

    // Small parts no level places: a box tinted by three sliders or a click, a lamp tinted by a click, a key pressed in and out.
    public static void Parts()
    {
        var tint = Build.Obj("Colour Box").AddComponent<ChangeColor>();
        tint.gameObject.AddComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        var lamp = Build.Obj("Lamp");
        lamp.AddComponent<Light>();
        lamp.AddComponent<ChangeColor>();
        var canvas = Build.Ui("Canvas");
        // The three sliders feed the colour channels of the box's ChangeColor; the lamp's
        // ChangeColor gets no slider.
        Build.Slider("Red Slider", canvas, 0, 1, 1).onValueChanged.AddListener(tint.SetRed);
        Build.Slider("Green Slider", canvas, 0, 1, 1).onValueChanged.AddListener(tint.SetGreen);
        Build.Slider("Blue Slider", canvas, 0, 1, 1).onValueChanged.AddListener(tint.SetBlue);
        var key = Build.Button("Press Key", canvas);
        key.onClick.AddListener(key.gameObject.AddComponent<PressAnimation>().Press);
    }

    public static void Inventory()
    {
        var root = Build.Obj("Inventory");
        var inv = root.AddComponent<global::Inventory>();
        Build.Audio(root, "BuyClick", 0.3f);
        Build.Audio(root, "SellClick", 0.3f);
        Build.Obj("UI Camera", root, 0, 0, -10).AddComponent<Camera>();
        Build.Obj("Dynamic UI Light", root).AddComponent<Light>().intensity = 1.5f;
        var canvas = Build.Ui("Inventory Canvas", root);
        // The canvas is scaled by 0.01, so its 800 by 600 window spans 8 by 6 in the root's units.
        canvas.transform.localScale = Vector3.one * 0.01f;
        var window = Ui.Sized(Build.Image("Window", canvas), 800, 600).gameObject;
        Ui.Sized(Build.Text("MoneyText", window, "", 0, 260), 300, 30);
        for (int id = 1; id <= Rows.Length; id++)
        {
            // For example, id 3 gives the Stickerbomb row at offset -200, 120; its buttons call
            // UpQuantity(3) and DownQuantity(3), and its text is named QuantityText3.
            var row = Build.Ui(Rows[id - 1], window, -200, 240 - 40 * id);
            Ui.Call(Ui.Sized(Build.Button("UpButton", row, null, "+"), 30, 30), inv, "UpQuantity", id);
            Ui.Call(Ui.Sized(Build.Button("DownButton", row, null, "-"), 30, 30), inv, "DownQuantity", id);
            Ui.Sized(Build.Text("QuantityText" + id, row, "0", 60, 0), 60, 30);
        }
        // Play is moved after sizing; Exit and Minimize keep the position Build gives them.
        Ui.Sized(Build.Button("PlayButton", window, inv.Play, "Play"), 120, 40).transform.localPosition = new Vector3(300, -250, 0);
        Ui.Sized(Build.Button("InventoryExitButton", window, inv.Exit, "Exit"), 120, 40);
        Ui.Sized(Build.Button("MinimizeButton", window, inv.Minimize, "_"), 30, 30);
    }
}
