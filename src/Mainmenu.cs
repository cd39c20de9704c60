using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds the level grid from saved progress, hides in-game UI that persists into the menu, and
/// rescales its own UI when the screen width changes.
/// </summary>
public class Mainmenu : MonoBehaviour
{
    // Static boolean for the Level Select Script so it knows at which menu this function resides.
    public static bool On;

    // The width of the adapted screen size, to revert to even if the screen is Vert+ instead of 16:9.
    private int AdaptedScreenWidth;

    // The parent object that contains the transforms that in turn contain the buttons for the upper ground levels.
    private Transform LevelButtonsParent;

    // Prefabs set in the inspector view that mark the highest score the player has achieved for each level, or a locked level.
    public GameObject BronzePrefab;
    public GameObject SilverPrefab;
    public GameObject GoldPrefab;
    public GameObject LockPrefab;

    // Static flag telling whether the options panel is open.
    public static bool OptionsOn;



    // Use this for initialization
    private void Start()
    {
        // Initialize the base screen width, which is the iPhone5s screen width.
        AdaptedScreenWidth = 960;

        // Initialize Main Menu activated flag in the Level select script - this class and that are related to prevent scaling the screen more than once.
        On = true;

        // Initialize Options flag to false - Options panel is closed at start.
        OptionsOn = false;


        // Get previously highest level reached - This is the highest level button that is available, all higher level buttons are locked.
        int LastUnlockedLevel = PlayerPrefs.GetInt("LastUnlockedLevel", 1);

        // Verify that the level is valid.
        if (LastUnlockedLevel > SceneManager.sceneCountInBuildSettings - 2)
            LastUnlockedLevel = SceneManager.sceneCountInBuildSettings - 2;



        // Find the parent for all the locked and unlocked buttons for every ground level.
        LevelButtonsParent = GameObject.Find("Buttons Offset").transform;


        // Get the per-level completion status save string as all the player game progress is saved in it.
        string ProgressData = PlayerPrefs.GetString("Progress");


        // This parent has every child object that has either a locked or an unlocked button, and a medal depending on the player score for that level.
        for (int i = 0; i < LevelButtonsParent.childCount; i++)
        {
            Image[] SetTouchGraphic = LevelButtonsParent.GetChild(i).GetComponentsInChildren<Image>();

            foreach (Image child in SetTouchGraphic)
            {
                if (child.name.StartsWith("Level"))
                {
                    // Names are "Level" followed by a number, e.g. "Level12" gives 12. A name with
                    // anything non-numeric after the first five characters makes int.Parse throw.
                    int DesiredLevel = int.Parse(child.name.Substring(5));

                    if (DesiredLevel > LastUnlockedLevel)
                    {
                        // Locked levels don't receive touches.
                        child.raycastTarget = false;
                    }
                }
            }


            Button[] LevelButtonsChilds = LevelButtonsParent.GetChild(i).GetComponentsInChildren<Button>();

            foreach (Button child in LevelButtonsChilds)
            {
                if (child.name.StartsWith("Level"))
                {
                    int DesiredLevel = int.Parse(child.name.Substring(5));

                    if (DesiredLevel > LastUnlockedLevel)
                    {
                        // First deactivate the button just in case and create in its parent a locked prefab instance.
                        child.interactable = false;
                        // The lock is parented with local coordinates, so it takes the button's
                        // position rather than keeping world placement.
                        Instantiate(LockPrefab, child.transform, false);
                    }
                    else if (DesiredLevel <= ProgressData.Length)
                    {
                        // Progress holds one character per level, so level 1 reads index 0. The
                        // length check above stops short strings from throwing here.
                        int LevelProgessIndex = DesiredLevel - 1;

                        // Create according to progress data.
                        if (ProgressData[LevelProgessIndex] == '1')
                        {
                            // '1' is gold, '2' silver and '3' bronze; any other character leaves
                            // the unlocked level without a medal.
                            Instantiate(GoldPrefab, child.transform, false);
                        }
                        else if (ProgressData[LevelProgessIndex] == '2')
                        {
                            Instantiate(SilverPrefab, child.transform, false);
                        }
                        else if (ProgressData[LevelProgessIndex] == '3')
                        {
                            Instantiate(BronzePrefab, child.transform, false);
                        }
                    }
                }
            }
        }


        // Get the directional light object called "Directional light".
        // Disable the main menu light if that directional light is bright enough.
        GameObject DirectionalLight = GameObject.Find("Directional light");
        if (DirectionalLight)
        {
            GameObject LightSource = GameObject.Find("Mainmenu light");
            if (LightSource)
            {
                Light TheLight = DirectionalLight.GetComponent<Light>();

                // The menu light is only turned off when the scene's directional light is brighter
                // than 0.6.
                if (TheLight.intensity > 0.6f)
                    LightSource.SetActive(false);
            }
        }

        // Manually disable child objects in the 2D canvas that are not disabled in the editor.
        // Do not render them on screen. They are the directional controls, and object control tooltips - text and images, and texts.
        GameObject CanvasGO = GameObject.Find("2D Canvas");
        if (CanvasGO)
        {
            // Children 1 to 4 are hidden by position, so child 0 stays on and the canvas must have
            // at least five children.
            for (int i = 1; i < 5; i++)
                CanvasGO.transform.GetChild(i).gameObject.SetActive(false);

            // Disable also the units UI. (The only active child from Units UI Canvas.)
            CanvasGO = GameObject.Find("Units UI Canvas"); // Operator True overloading - returns False if the object doesn't exist.
            if (CanvasGO)
            {
                // Only the first child of the units canvas is handled; its text is disabled and
                // all of its panels are hidden.
                CanvasGO = CanvasGO.transform.GetChild(0).gameObject;
                CanvasGO.GetComponent<Text>().enabled = false;

                // Additionally disable child objects which are Panels.
                for (int i = 0; i < CanvasGO.transform.childCount; i++)
                    CanvasGO.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }



    // Update is called once per frame
    private void Update()
    {
        // Resize the main menu UI when the screen size has changed.
        if (Screen.width != AdaptedScreenWidth)
            if (Main.MainScript)
                if (Screen.width > 719 && Screen.height > 479)
                {
                    // Rescales against the last adapted width, e.g. going from 960 to 1920 gives a
                    // ratio of 2. Sizes below 720x480 are ignored and the old width is kept.
                    float Ratio = (float)Screen.width / AdaptedScreenWidth;

                    Main.MainScript.Scale2D_UI_Children(transform, Ratio, true);
                    Main.MainScript.Selectively_Scale_Children(transform, Ratio, true);

                    // Storing the new width keeps the scaling from running again every frame.
                    AdaptedScreenWidth = Screen.width;
                }
    }



    // Callback from splash dialog.
    public void ExitApp()
    {
        // Play appropriate sound.
        Main.MainScript.PlayLoadClickSound();

        // Quit the application.
        Application.Quit();
    }

    public void OpenOptions()
    {
        // Play click sound.
        Main.MainScript.PlayClickSound();

        OptionsOn = true;


        // Inside the menu canvas, child 1 is the options window and it replaces the main window.
        Transform Panels = transform.Find("Mainmenu 2D Canvas/Window");
        Panels.gameObject.SetActive(false);
        Panels = Panels.parent.GetChild(1);
        Panels.gameObject.SetActive(true);
        


        Panels = transform.Find("Canvas2");
        Panels = Panels.Find("Window");
        // Child 1 holds the Actions button, and child 2 is the options menu shown alongside it.
        Panels.GetChild(1).GetChild(0).gameObject.SetActive(false); // Actions Button in LevelsWindow object.
        Panels.GetChild(2).gameObject.SetActive(true); // Options Menu.
    }

    public void SaveOptions()
    {
        // Save the current settings.
        Options.instance.Save();

        // Send to function.
        CloseOptions();
    }

    public void CloseOptions()
    {
        // Play click sound.
        Main.MainScript.PlayClickSound();

        OptionsOn = false;

        // Mirrors OpenOptions step for step, so both methods rely on the same child order.
        Transform Panels = transform.Find("Mainmenu 2D Canvas/Window");
        Panels.gameObject.SetActive(true);
        Panels = Panels.parent;
        Panels.GetChild(1).gameObject.SetActive(false); // Options Window.

        
        Panels = transform.Find("Canvas2"); // Location of the LevelsWindow (Main Window).
        Panels = Panels.Find("Window");
        Panels.GetChild(1).GetChild(0).gameObject.SetActive(true); // Actions Button in LevelsWindow object.
        Panels.GetChild(2).gameObject.SetActive(false); // Options menu.
    }

    public void ContinueGame()
    {
        // Loads the highest unlocked level, capped at the scene count minus two, the same cap that
        // Start applies.
        int LastUnlockedLevel = PlayerPrefs.GetInt("LastUnlockedLevel", 1);

        if (LastUnlockedLevel > SceneManager.sceneCountInBuildSettings - 2)
            LastUnlockedLevel = SceneManager.sceneCountInBuildSettings - 2;

        LoadLevel(LastUnlockedLevel);
    }

    public void OpenBuyWebpage()
    {
        // Show the way to buying the game, opening a webpage in current device browser application.
        Application.OpenURL("http://www.game-store.example/buy.php?r=demo");
    }

    public void LoadLevel(int theLevel)
    {
        // The flag is set even when the level opens the buy page instead of loading.
        Inventory.AskToLoadGame = true;

        // Play appropriate sound and open up the game or show buying options.
        Main.MainScript.PlayLoadClickSound();

        // Levels above 10 open the buy page and load nothing; -1 maps to the last playable scene
        // index.
        if (theLevel > 10)
        {
            // Open up a webpage with buying choices.
            OpenBuyWebpage();

            // Return to main menu.
            return;
        }
        else if (theLevel == -1)
            theLevel = SceneManager.sceneCountInBuildSettings - 2;
    
            
        // Load the scene.
        On = false; // Not to scale down the scene Camera UI when it is loading.

        SceneFading Fading = SceneFading.instance;
        if (Fading)
        {
            // No scene loads if no SceneFading instance exists, yet On has already been cleared.
            Fading.LoadScene(theLevel);
        }
    }

    public void OpenCreditsDialog()
    {
        Main.MainScript.PlayClickSound();

        // Disable the level buttons while the dialog is open.
        EnableLevelButtons(false);

        // The method group given as the final argument resolves to the parameterless overload, so
        // closing the dialog re-enables the buttons.
        Dialog.Script.Create("" +
         "Developed by Sample Studio - Jane Doe.\n\n" +
         "This game uses assets made by 3rd parties and these sounds:\n" +
         "Meow_Kitten.wav by SoundUserOne - www.freesound.org/people/SoundUserOne\n" +
         "Basic Game Notification Pack by SoundUserTwo - www.freesound.org/people/SoundUserTwo\n" +
         "Eerie Tone by SoundUserThree - www.freesound.org/people/SoundUserThree", 980, 200, false, CrossFadeTypes.InAndOut, null, EnableLevelButtons);
    }

    public void EnableLevelButtons()
    {
        EnableLevelButtons(true);
    }

    /// <summary>
    /// Switches raycast targets on every image under the level grid. Passing true also makes locked
    /// buttons' images take touches, but their Button stays non-interactable.
    /// </summary>
    public void EnableLevelButtons(bool Enable)
    {
        // Instead of actual position shift, disable touch / click.
        for (int i = 0; i < LevelButtonsParent.childCount; i++)
        {
            Image[] TouchGraphics = LevelButtonsParent.GetChild(i).GetComponentsInChildren<Image>();

            foreach (Image child in TouchGraphics)
            {
                child.raycastTarget = Enable;
            }
        }
    }
}
