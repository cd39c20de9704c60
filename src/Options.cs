using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds and drives the options screen. Any resolution change reverts after 8 seconds unless the
/// dialog is accepted.
/// </summary>
public class Options : MonoBehaviour
{
    // In inspector view.
    public GameObject CheckMarkPrefab;

    // Instance for Main Menu class.
    public static Options instance;

    // Resolutions list from current device.
    private List<Resolution> resolutions;

    // For the reset function.
    private int PreviousResolutionWidth;
    private int PreviousResolutionHeight;
    public int UpcomingResolutionWidth; // To be set when new resolution is selected.
    /// <summary>
    /// Negative means idle; Update only counts down while the value is above -0.9.
    /// </summary>
    private float ResetResolutionTimer; // Auto-revert after 8 seconds of a new resolution change, if player still doesn't accept it.



    // Use this for initialization
    void Start ()
    {
        UpcomingResolutionWidth = 0;


        // Reset timer.
        ResetResolutionTimer = -1f;


        // Set previous resolution.
        PreviousResolutionWidth = Screen.width;
        PreviousResolutionHeight = Screen.height;


        // Point to this class from static object instance.
        instance = this;


        // Render checkmarks.
        if (!Settings.SmokeEnabled)
            RemoveCheckMark("SmokeCheckMark");
        if (!Screen.fullScreen)
            AddCheckMark("WindowedCheckMark");
        if (QualitySettings.vSyncCount > 0)
            AddCheckMark("VsyncCheckMark");


        // Instantiate a new resolutions table from current device information.
        resolutions = new List<Resolution>(Screen.resolutions);

        // Remove any resolutions that are below the width of 720. We need at minimum that width.
        // And remove any duplicate resolution entries.
        for (int i = 0; i < resolutions.Count; i++)
        {
            // Adjacent duplicates are removed by dropping the earlier entry and stepping the index
            // back. This assumes identical sizes sit next to each other in the list.
            if (i > 0)
                if (resolutions[i - 1].width == resolutions[i].width)
                    if (resolutions[i - 1].height == resolutions[i].height)
                    {
                        // Remove with the same index as before - update the index too.
                        resolutions.RemoveAt(i - 1);
                        i--;
                        continue;
                    }

            // Unsupported minimum width.
            if (resolutions[i].width < 720)
            {
                // Remove the index too.
                resolutions.RemoveAt(i);
                // Stepping back after the removal keeps the entry that slid into this slot from
                // being skipped.
                i--;
            }
        }

        // Keep at most 18 entries: the lowest one and the highest ones.
        if (resolutions.Count > 18)
            resolutions.RemoveRange(1, resolutions.Count - 18);


        // Resolution dropdown update.
        // Find the dropdown on the UI and clear all, fill it with the resolution list entries, and reshow the options and the currently selected value.
        GameObject DropdownGO = GameObject.Find("ResolutionDropdown");
        Dropdown DropDownBox;
        if (DropdownGO)
        {
            DropDownBox = DropdownGO.GetComponent<Dropdown>();
            DropDownBox.ClearOptions();


            // Create option list for UI from these resolutions.
            List<string> options = new List<string>(resolutions.Count);
            for (int i = 0; i < resolutions.Count; i++)
                options.Add(resolutions[i].width.ToString() + 'x' + resolutions[i].height.ToString());
            DropDownBox.AddOptions(options);


            // Find from current dropdown menu options the one that matches current resolution.
            for (int i = 0; i < resolutions.Count; i++)
            {
                // The current selection is found by parsing the "WxH" label text. If nothing
                // matches, the dropdown keeps its previous value.
                int Lookup = DropDownBox.options[i].text.IndexOf('x');
                if (int.Parse(DropDownBox.options[i].text.Substring(0, Lookup)) == Screen.currentResolution.width)
                    if (int.Parse(DropDownBox.options[i].text.Substring(Lookup + 1)) == Screen.currentResolution.height)
                    {
                        DropDownBox.value = i;
                        break;
                    }
            }
            DropDownBox.RefreshShownValue();
        }


        // Quality dropdown update.
        DropdownGO = GameObject.Find("QualityDropdown");
        if (DropdownGO)
        {
            DropDownBox = DropdownGO.GetComponent<Dropdown>();
            DropDownBox.ClearOptions();

            // Get the available quality levels from the project settings.
            var options = new List<string>(QualitySettings.names);
            DropDownBox.AddOptions(options);
            // Assigning value may fire the dropdown callback; OnQualityChange returns early
            // because the level is unchanged.
            DropDownBox.value = QualitySettings.GetQualityLevel();
            DropDownBox.RefreshShownValue();
        }


        // Load difficulty setting.
        DropdownGO = GameObject.Find("DifficultyDropdown");
        if (DropdownGO)
        {
            DropDownBox = DropdownGO.GetComponent<Dropdown>();
            DropDownBox.value = Settings.Difficulty;
            DropDownBox.RefreshShownValue();
        }


        // Load Music Volume Setting.
        DropdownGO = GameObject.Find("Music Volume Slider");
        if (DropdownGO)
        {
            Slider VolumeSlider = DropdownGO.GetComponent<Slider>();
            // Settings store volumes in the 0 to 1 range while the sliders run from 0 to 100.
            VolumeSlider.value = Settings.MusicVolume * 100f;
        }


        // Load SFX Sound Volume Setting.
        DropdownGO = GameObject.Find("Sounds Volume Slider");
        if (DropdownGO)
        {
            Slider VolumeSlider = DropdownGO.GetComponent<Slider>();
            VolumeSlider.value = Settings.SoundsVolume * 100f;
        }
    }



    // Update is called once per frame
    private void Update()
    {
        // Undo the new resolution settings after the timer runs out if the answer was not selected.
        if (ResetResolutionTimer > -0.9f)
        {
            ResetResolutionTimer -= Time.deltaTime;
            // When the time runs out, the revert only happens if a dialog still exists; otherwise
            // the timer keeps going negative until it drops to -0.9 or below.
            if (ResetResolutionTimer <= 0f && Dialog.Script.DialogInstance)
            {
                // Close the asking-dialog.
                Dialog.Script.Close();

                // Reset the resolution.
                ResetResolution();
            }
        }
    }



    // Enables or Disables the marking of a checkbox, depending on pressed checkbox.
    public void CheckMarkClick(string theName)
    {
        // Play click sound.
        Main.MainScript.PlayClickSound();


        // Find the Smoke Check Mark and disappear / reappear:
        if (theName == "SmokeCheckMark")
        {
            Settings.SmokeEnabled = !Settings.SmokeEnabled;

            if (Settings.SmokeEnabled)
                AddCheckMark(theName);
            else
                RemoveCheckMark(theName);
        }

        // Find the Vsync Check Mark and disappear / reappear:
        else if (theName == "VsyncCheckMark")
        {

            if (QualitySettings.vSyncCount == 0)
            {
                AddCheckMark(theName);
                QualitySettings.vSyncCount = 1;
            }
            else
            {
                RemoveCheckMark(theName);
                QualitySettings.vSyncCount = 0;
            }
        }

        // Find the Fullscreen Check Mark and disappear / reappear:
        else if (theName == "WindowedCheckMark")
        {
            // The checkmark shows the windowed state, so it is the inverse of fullScreen and is
            // toggled before the mode flips.
            if (Screen.fullScreen == false)
                RemoveCheckMark(theName);
            else
                AddCheckMark(theName);

            // Change the internal flag that is checked to change the screen mode.
            Screen.fullScreen = !Screen.fullScreen;
        }


        // Finally reset selected object back to null.
        // Fix the awkward state where the UI board panel's pre-selected color never changes back to white upon reopen.
        EventSystem es = EventSystem.current.GetComponent<EventSystem>();
        // Clearing the selection keeps the clicked button from staying in its highlighted colour.
        es.SetSelectedGameObject(null);
    }

    // Callback from the dropdown menu.
    public void OnDifficultyChange(int theNewValue)
    {
        // Return if no change from current setting.
        if (Settings.Difficulty == theNewValue)
            return;

        // Play click sound.
        Main.MainScript.PlayClickSound();


        // Adjust to new setting.
        Settings.Difficulty = theNewValue;
    }

    // Callback from dropdown menu.
    public void OnResolutionChange(int theNewValue)
    {
        // Return if no change from current setting.
        if (resolutions[theNewValue].width == Screen.width)
            if (resolutions[theNewValue].height == Screen.height)
                return;



        // Reset the auto-revert timer.
        ResetResolutionTimer = 8f;


        // Play click sound.
        Main.MainScript.PlayClickSound();


        // Adjust resolution to new setting.
        Screen.SetResolution(resolutions[theNewValue].width, resolutions[theNewValue].height, Screen.fullScreen);
        

        // Hide the overlay texts while the resolution is being changed.
        SetOverlayText(false);


        // Send a new dialog asking about whether to keep this setting or undo.
        UpcomingResolutionWidth = resolutions[theNewValue].width;
        // Accepting keeps the new resolution, while rejecting or the timer expiring restores the
        // previous one.
        Dialog.Script.Create("Do you want to keep this resolution setting?", 380, 100, false, CrossFadeTypes.InAndOut, ResolutionChangeAccepted, ResetResolution);
    }

    // Hide or show the overlay texts.
    private void SetOverlayText(bool Activate)
    {
        Transform ControlsParent = transform;

        // Disable / reactivate difficulty text.
        Transform TextObject = ControlsParent.Find("Difficulty Text");
        if (TextObject)
            TextObject.gameObject.SetActive(Activate);

        // Disable / reactivate controls text.
        TextObject = ControlsParent.Find("Controls main text");
        if (TextObject)
            TextObject.gameObject.SetActive(Activate);

        // Disable / reactivate controls text button instructions.
        TextObject = ControlsParent.Find("Controls text 2");
        if (TextObject)
            TextObject.gameObject.SetActive(Activate);
    }

    public void ResolutionChangeAccepted()
    {
        // Revert flags.
        UpcomingResolutionWidth = 0;

        // Show the overlay texts again.
        SetOverlayText(true);


        // Avoid the timer reverting after player has accepted the change.
        ResetResolutionTimer = -1f;


        // The accepted resolution is the one to revert to next time.
        PreviousResolutionWidth = Screen.width;
        // Reads the resolution after the change so that a later revert returns here.
        PreviousResolutionHeight = Screen.height;
    }

    public void ResetResolution()
    {
        // Revert flags.
        UpcomingResolutionWidth = 0;

        // Show the overlay texts again.
        SetOverlayText(true);


        // Reset the timer.
        ResetResolutionTimer = -1f;


        // This was the callback action when the proposed transition was rejected in the dialog. Revert to previous resolution.
        Screen.SetResolution(PreviousResolutionWidth, PreviousResolutionHeight, Screen.fullScreen);
    }

    // Callback from dropdown menu.
    public void OnQualityChange(int theNewValue)
    {
        // Return if no change from current setting.
        if (QualitySettings.GetQualityLevel() == theNewValue)
            return;

        // Play click sound.
        Main.MainScript.PlayClickSound();


        // Backup vsync setting because changing quality level will change that too.
        int VsyncSetting = QualitySettings.vSyncCount;

        // Adjust quality level to new setting.
        QualitySettings.SetQualityLevel(theNewValue, true);

        // Update the vsync check mark if the setting changed.
        if (QualitySettings.vSyncCount != VsyncSetting)
        {
            // Changing quality can also change vsync, so the checkmark is updated to match the new
            // state.
            if (QualitySettings.vSyncCount == 0)
                RemoveCheckMark("VsyncCheckMark");
            else
                AddCheckMark("VsyncCheckMark");
        }
    }

    // Callback from slider.
    public void OnSoundsVolumeChange(float theSliderValue)
    {
        // A slider value of 75 stores 0.75.
        Settings.SoundsVolume = theSliderValue * 0.01f;

        // Change immediately existing current sounds volume.
        Main.MainScript.SetSoundsVolume();


        // Play click sound.
        Main.MainScript.PlayClickSound();


        // Change displayed sounds volume text label.
        GameObject SoundsLabelGO = GameObject.Find("SFX Volume Text");
        if (SoundsLabelGO)
            SoundsLabelGO.GetComponent<Text>().text = ((int)theSliderValue).ToString() + '%';
    }

    // Callback from slider.
    public void OnMusicVolumeChange(float theSliderValue)
    {
        // The new volume is applied straight to the music AudioSource on the main object.
        Settings.MusicVolume = theSliderValue * 0.01f;

        // Change immediately existing current music volume.
        Main.MainScript.GetComponent<AudioSource>().volume = (float)Settings.MusicVolume;


        // Change displayed music volume text label.
        GameObject SoundsLabelGO = GameObject.Find("Music Volume Text");
        if (SoundsLabelGO)
            SoundsLabelGO.GetComponent<Text>().text = ((int)theSliderValue).ToString() + '%';
    }

    // Remove checkmark gameobject from the target parent panel if one exists.
    private void RemoveCheckMark(string theName)
    {
        GameObject CheckMarkerGO = GameObject.Find(theName);
        if (CheckMarkerGO)
            Destroy(CheckMarkerGO);
    }

    // Add checkmark gameobject to the target parent panel.
    private void AddCheckMark(string theName)
    {
        // Strips the nine-character "CheckMark" suffix, e.g. "VsyncCheckMark" gives "Vsync
        // Button".
        string ButtonName = theName.Substring(0, theName.Length - 9) + " Button"; // From smoke check mark to smoke button, etc.
        GameObject parentPanelObject = GameObject.Find(ButtonName); // Find parent panel gameobject.
        if (!parentPanelObject)
            return;
        Transform parentPanelGO = parentPanelObject.transform;


        GameObject CheckMarkGO = Instantiate(CheckMarkPrefab, parentPanelGO, false);
        if (CheckMarkGO)
        {
            // Readjust back to base resolution, which is the iPhone 5s at width of 960.
            float Ratio = (float)Screen.width / 960f;

            RectTransform TouchPanel = CheckMarkGO.GetComponent<RectTransform>();

            // Do the rounding.
            int Size = Mathf.RoundToInt(TouchPanel.sizeDelta.x * Ratio);
            // Rounds an odd size up to the next even number, e.g. 33 becomes 34.
            Size = Size + (Size % 2);

            int Size2 = Mathf.RoundToInt(TouchPanel.sizeDelta.y * Ratio);
            Size2 = Size2 + (Size2 % 2);

            TouchPanel.sizeDelta = new Vector2(Size, Size2);


            // Name the object after the check mark so it can be removed later.
            CheckMarkGO.name = theName;
        }
    }

    // Save current options state in a single string - includes music and sounds volume.
    public void Save()
    {
        // String format for saving:
        // MusicVolume * SoundsVolume * SmokeEnabled(boolean) * Difficulty(int) * Vsync(int).
        string Production = Settings.MusicVolume.ToString() + '*' +
                       Settings.SoundsVolume.ToString() + '*' +
                       Settings.SmokeEnabled.ToString() + '*' +
                       Settings.Difficulty.ToString() + '*' +
                       QualitySettings.vSyncCount.ToString();

        // Apply PlayerPrefs.
        PlayerPrefs.SetString("Options", Production);

        // Write the preferences to disk now.
        PlayerPrefs.Save();
    }
}
