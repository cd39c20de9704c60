/*
 * Shows an animated loading label while the last unlocked level loads asynchronously, and on the
 * first load in a run reads the saved options into Settings.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Globalization;

public class LoadingScreen : MonoBehaviour
{
    private Text LoadingText;
    private float TextChangeDelay = 0.2f;
    public static bool ShouldLoadMainMenu = false;
    /// <summary>
    /// Static, so options are read only once per run, not on each return to this scene.
    /// </summary>
    private static bool OptionsLoaded = false;

    void Start()
    {
        Mainmenu.On = true;
        ShouldLoadMainMenu = true;

        if (!OptionsLoaded)
        {
            if (PlayerPrefs.HasKey("Options"))
            {
                string Options = PlayerPrefs.GetString("Options");
                // Fields are '*'-separated in a fixed order: music volume, sound volume, smoke
                // flag, difficulty, then an optional vSync count, e.g. 1*0.5*True*2*1; invariant
                // culture makes the decimal point parse in any locale.
                string[] OptionsArray = Options.Split(new char[] { '*' }, System.StringSplitOptions.RemoveEmptyEntries);
                Settings.MusicVolume = float.Parse(OptionsArray[0], CultureInfo.InvariantCulture.NumberFormat);
                Settings.SoundsVolume = float.Parse(OptionsArray[1], CultureInfo.InvariantCulture.NumberFormat);
                Settings.SmokeEnabled = bool.Parse(OptionsArray[2]);
                Settings.Difficulty = int.Parse(OptionsArray[3]);
                if (OptionsArray.Length > 4) QualitySettings.vSyncCount = int.Parse(OptionsArray[4]);
            }
            else
            {
                //DEFAULT SETTINGS
                Settings.MusicVolume = 1f;
                Settings.SoundsVolume = 1f;
                if (Screen.fullScreen) QualitySettings.vSyncCount = 0;
                Settings.SmokeEnabled = true;
                Settings.Difficulty = 2;
            }
            OptionsLoaded = true;
        }

        int LevelIndex = PlayerPrefs.GetInt("LastUnlockedLevel", 1);
        // Caps the level at sceneCountInBuildSettings - 2; with 6 scenes the highest index loaded
        // is 4.
        if (LevelIndex > SceneManager.sceneCountInBuildSettings - 2) LevelIndex = SceneManager.sceneCountInBuildSettings - 2;
        LoadingText = GameObject.Find("LoadingText").GetComponent<Text>();
        SceneManager.LoadSceneAsync(LevelIndex);
    }

    void Update()
    {
        TextChangeDelay -= Time.deltaTime;
        if(TextChangeDelay <= 0f)
        {
            TextChangeDelay = 0.2f;
            // Adds a dot every 0.2 s and cuts back to 7 characters at 10, so a 7-character label
            // cycles through zero to three dots.
            if (LoadingText.text.Length == 10) LoadingText.text = LoadingText.text.Substring(0, 7);
            else LoadingText.text += '.';
        }
    }
}
