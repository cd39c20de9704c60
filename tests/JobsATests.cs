/*
 * Each test types a semicolon-separated command script into the host through HostRun.Run,
 * optionally seeding PlayerPrefs with lines built by Pref. It then asserts on the host's printed
 * lines, such as scene:, text, found, dialog:, screen:, pref, OpenURL: and click missed. Output is
 * cut into parts with Shows, and Found picks out the lines for one name. Runs that are handed the
 * same prefs file see what an earlier run saved. The last test instead loads the game inside the
 * test process through InProcess and captures Console output.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

// Jobs 1-4 (boot, main menu grid, main menu actions, options), each run in a host process of its own with its own PlayerPrefs.
public class JobsATests
{
    /// <summary>
    /// For example, Pref("LastUnlockedLevel", 14) gives int, tab, LastUnlockedLevel, tab, 14,
    /// newline, while Pref("Progress", "2") is tagged string, because only an int value is tagged
    /// int.
    /// </summary>
    static string Pref(string key, object value) => (value is int ? "int" : "string") + "\t" + key + "\t" + value + "\n";

    // The output cut at each "--- show": part 0 is what came before the first show.
    static string[] Shows(string output) => output.Split("--- show");

    /// <summary>
    /// The name must follow a slash and be followed by " size", so it has to be a whole path
    /// segment. Trim also drops any trailing carriage return.
    /// </summary>
    static string[] Found(string output, string name) =>
        output.Split('\n').Where(l => l.StartsWith("found ") && l.Contains("/" + name + " size")).Select(l => l.Trim()).ToArray();

    /// <summary>
    /// This takes the sixth slash-separated field, so it needs a found line with at least six
    /// fields; the asserts expect that field to be a level button's name, such as Level2.
    /// </summary>
    static string Level(string found) => found.Split('/')[5];

    [Fact]
    public void Boot_AppliesSavedOptions_AnimatesDots_OpensLevel1WithMenuGrid()
    {
        // The first two shows come after waits of 0.25 and then 0.2 more, and catch the loading
        // text with one dot, then two. The third show, after 0.7 more, finds Level1 open. A find
        // typed after a show lands in that show's part, so the Lock and SilverIcon finds are
        // checked in s[3].
        string output = HostRun.Run("loadtime 1; wait 0.25; show; wait 0.2; show; wait 0.7; show; find Lock(Clone); find SilverIcon(Clone);"
            + "click Options Button; show; find SmokeCheckMark; find VsyncCheckMark",
            Pref("Options", "0.5*0.3*False*1*1") + Pref("Progress", "2"));
        string[] s = Shows(output);
        Assert.Contains("text LoadingText: Loading.\n", s[1]);
        Assert.Contains("scene: LoadingScreen", s[1]);
        Assert.Contains("text LoadingText: Loading..\n", s[2]);
        Assert.Contains("scene: Level1", s[3]);
        Assert.Contains("text Continue Button/Text: Continue", s[3]);
        Assert.Equal(new[] { "Level2", "Level3", "Level4", "Level5", "Level6", "Level7", "Level8", "Level9", "Level10" },
            Found(s[3], "Lock(Clone)").Select(Level));
        Assert.Equal(new[] { "Level1" }, Found(s[3], "SilverIcon(Clone)").Select(Level));
        Assert.Contains("text Music Volume Text: 50%", s[4]);
        Assert.Contains("text SFX Volume Text: 30%", s[4]);
        Assert.Contains("text DifficultyDropdown/Text: Easy", s[4]);
        Assert.Empty(Found(s[4], "SmokeCheckMark"));
        Assert.Single(Found(s[4], "VsyncCheckMark"));
    }

    [Fact]
    public void Boot_Defaults_CapAt10_OptionsAppliedOncePerRun()
    {
        // LastUnlockedLevel 14 opens Level10 with no locks. With no Options pref, the defaults
        // show in s[2]. Closing options prints no pref Options line in s[3]. s[4] follows
        // Continue, s[5] follows escape and has the menu back, and s[6] shows that the 80% set
        // earlier held for the rest of the run.
        string output = HostRun.Run("wait 0.5; show; find Lock(Clone); find BronzeIcon(Clone); find SilverIcon(Clone); find GoldIcon(Clone);"
            + "click Options Button; show; find SmokeCheckMark; find VsyncCheckMark; slider Music Volume Slider 80; click Close Options Button; show;"
            + "click Continue Button; wait 3; show; key escape; wait 2; show; click Options Button; show",
            Pref("LastUnlockedLevel", 14) + Pref("Progress", "3"));
        string[] s = Shows(output);
        Assert.Contains("scene: Level10", s[1]);
        Assert.Empty(Found(s[1], "Lock(Clone)"));
        Assert.Equal(new[] { "Level1" }, s[1].Split('\n').Where(l => l.StartsWith("found")).Select(Level));
        Assert.Single(Found(s[1], "BronzeIcon(Clone)"));
        Assert.Contains("text Music Volume Text: 100%", s[2]);
        Assert.Contains("text SFX Volume Text: 100%", s[2]);
        Assert.Contains("text DifficultyDropdown/Text: Normal", s[2]);
        Assert.Single(Found(s[2], "SmokeCheckMark"));
        Assert.Empty(Found(s[2], "VsyncCheckMark"));
        Assert.DoesNotContain("Music Volume Text", s[3]);
        Assert.DoesNotContain("pref Options", s[3]);
        Assert.Contains("scene: Level10", s[4]);
        Assert.DoesNotContain("Continue Button", s[4]);
        Assert.Contains("scene: Level10", s[5]);
        Assert.Contains("text Continue Button/Text: Continue", s[5]);
        Assert.Contains("text Music Volume Text: 80%", s[6]);
    }

    [Fact]
    public void MainMenuGrid_LocksMedalsLightHiddenUiRescale()
    {
        // The three Continue Button finds come before any screen command, then at 1920x1080, then
        // at 640x480, matching the three sizes asserted in order; the last space-separated field
        // of each found line is its size.
        string output = HostRun.Run("wait 0.5; show; find Lock(Clone); find GoldIcon(Clone); find SilverIcon(Clone); find BronzeIcon(Clone);"
            + "find Mainmenu light; find Directional light; find Continue Button; screen 1920 1080; find Continue Button; screen 640 480; find Continue Button",
            Pref("LastUnlockedLevel", 4) + Pref("Progress", "1230"));
        Assert.Contains("scene: Level4", output);
        Assert.Contains("text Continue Button/Text: Continue", output);
        foreach (string hidden in new[] { "text ExitButton", "text FinishedButton", "text SaveButton", "text TextOnTop" })
            Assert.DoesNotContain(hidden, output);
        Assert.Equal(new[] { "Level5", "Level6", "Level7", "Level8", "Level9", "Level10" }, Found(output, "Lock(Clone)").Select(Level));
        Assert.Equal(new[] { "Level1" }, Found(output, "GoldIcon(Clone)").Select(Level));
        Assert.Equal(new[] { "Level2" }, Found(output, "SilverIcon(Clone)").Select(Level));
        Assert.Equal(new[] { "Level3" }, Found(output, "BronzeIcon(Clone)").Select(Level));
        Assert.Contains("found Directional light", output);
        Assert.DoesNotContain("Mainmenu light", output);
        Assert.Equal(new[] { "213.3x40", "320x60", "320x60" }, Found(output, "Continue Button").Select(l => l.Split(' ').Last()));
    }

    [Fact]
    public void MainMenuActions_BuyCreditsEscLevelContinueExit()
    {
        string prefs = Pref("LastUnlockedLevel", 3);
        // s[0] holds what Buy printed before any show. The asserts expect a level click made while
        // the credits or exit dialog is open to be reported as missed, and Level2 to load only
        // after the dialog is closed with X.
        string[] s = Shows(HostRun.Run("wait 0.5; click Buy Button; click Credits Button; show; click Level2; click DialogOKButton; wait 1;"
            + "key escape; wait 0.5; show; click Level1; click DialogXButton; wait 1; click Level2; wait 3; show", prefs));
        Assert.Contains("OpenURL: http://www.game-store.example/buy.php?r=demo", s[0]);
        Assert.Contains("dialog: Developed by Sample Studio - Jane Doe.", s[1]);
        Assert.Contains("click missed: Level2", s[1]);
        Assert.Contains("dialog: Exit the game?", s[2]);
        Assert.Contains("click missed: Level1", s[2]);
        Assert.Contains("scene: Level2", s[3]);
        Assert.Contains("text FinishedButton/Text: Ready", s[3]);
        Assert.DoesNotContain("Continue Button", s[3]);

        string cont = HostRun.Run("wait 0.5; click Continue Button; wait 3; show", prefs);
        Assert.Contains("scene: Level3", cont);
        Assert.DoesNotContain("Continue Button", cont);

        string exit = HostRun.Run("wait 0.5; click Exit Button; show", prefs);
        Assert.DoesNotContain("--- show", exit);
    }

    [Fact]
    public void Options_ChecksDropdownsSlidersResolutionRevert_SavedAndReadAtNextBoot()
    {
        // Both runs are given this prefs file, so the second boot reads the Options saved by the
        // first; the file is deleted at the end.
        string file = Path.Combine(Path.GetTempPath(), "jobsA-" + Guid.NewGuid().ToString("N") + ".txt");
        string[] s = Shows(HostRun.Run("wait 0.5; click Options Button; find ResolutionDropdown; show;"
            + "click Smoke Button; click Vsync Button; click Windowed Button; dropdown DifficultyDropdown 4; dropdown QualityDropdown 5;"
            + "slider Music Volume Slider 25; slider Sounds Volume Slider 75; dropdown ResolutionDropdown 17; show;"
            + "find SmokeCheckMark; find VsyncCheckMark; find WindowedCheckMark; wait 8.2; show; click Save Options Button; show", null, file));
        // s[0] holds the ResolutionDropdown find typed before the first show. The later dropdown
        // indexes match this order: 0 is 720x480, 5 is 1280x600, 13 is 1440x900 and 17 is
        // 1920x1080.
        Assert.Contains(" options 720x480|800x600|1024x768|1152x864|1176x664|1280x600|1280x720|1280x768|1280x800|1280x960|1280x1024|"
            + "1360x768|1366x768|1440x900|1600x900|1600x1024|1680x1050|1920x1080\n", s[0]);
        Assert.Contains("text Music Volume Text: 100%", s[1]);
        Assert.Contains("text QualityDropdown/Text: Good", s[1]);
        Assert.Contains("text ResolutionDropdown/Text: 1280x720", s[1]);
        // Index 17 applies 1920x1080 windowed at once and asks whether to keep it. Left unanswered
        // through the 8.2 wait, it falls back to 1280x720 in s[3].
        Assert.Contains("dialog: Do you want to keep this resolution setting?", s[2]);
        Assert.Contains("screen: 1920x1080 windowed", s[2]);
        foreach (string label in new[] { "Music Volume Text: 25%", "SFX Volume Text: 75%", "DifficultyDropdown/Text: Hard", "QualityDropdown/Text: Fantastic" })
            Assert.Contains("text " + label, s[2]);
        Assert.Empty(Found(s[2], "SmokeCheckMark"));
        Assert.Single(Found(s[2], "VsyncCheckMark"));
        Assert.Single(Found(s[2], "WindowedCheckMark"));
        Assert.Contains("screen: 1280x720 windowed", s[3]);
        Assert.Contains("text Continue Button/Text: Continue", s[4]);
        Assert.DoesNotContain("Music Volume Text", s[4]);
        Assert.Contains("pref Options = 0.25*0.75*False*4*1", s[4]);

        string next = HostRun.Run("wait 0.5; click Options Button; show; find SmokeCheckMark; find VsyncCheckMark", null, file);
        foreach (string label in new[] { "Music Volume Text: 25%", "SFX Volume Text: 75%", "DifficultyDropdown/Text: Hard" })
            Assert.Contains("text " + label, next);
        Assert.Empty(Found(next, "SmokeCheckMark"));
        Assert.Single(Found(next, "VsyncCheckMark"));
        File.Delete(file);
    }

    [Fact]
    public void Options_ResolutionNoRevertsYesKeeps_QualityMovesVsyncMark()
    {
        string[] s = Shows(HostRun.Run("wait 0.5; click Options Button; click Windowed Button; dropdown ResolutionDropdown 0; show;"
            + "click DialogXButton; wait 0.5; show; dropdown ResolutionDropdown 13; click DialogYesButton; wait 9; show; find VsyncCheckMark;"
            + "dropdown QualityDropdown 4; show; find VsyncCheckMark; dropdown QualityDropdown 0; show; find VsyncCheckMark;"
            + "dropdown ResolutionDropdown 5; click DialogXButton; wait 0.5; show"));
        // Index 0 gives 720x480, and X restores 1280x720. Index 13 kept with Yes stays at 1440x900
        // past the 9 wait with no dialog. Index 5 followed by X returns to 1440x900, the last
        // setting that was kept.
        Assert.Contains("screen: 720x480", s[1]);
        Assert.Contains("screen: 1280x720", s[2]);
        Assert.Contains("screen: 1440x900", s[3]);
        Assert.DoesNotContain("dialog:", s[3]);
        Assert.Empty(Found(s[3], "VsyncCheckMark"));
        Assert.Single(Found(s[4], "VsyncCheckMark"));
        Assert.Empty(Found(s[5], "VsyncCheckMark"));
        Assert.Contains("screen: 1440x900 windowed", s[6]);
    }
    // Built in the test process: the menu has no button above 10, so the gate is reached through the menu's own LoadLevel.
    [Fact]
    public void MainMenu_LevelAbove10OpensTheBuyPageAndLoadsNothing()
    {
        // This static flag is set before Load and never reset by the test; with it set, the test
        // expects a Mainmenu object to be found in Level1.
        LoadingScreen.ShouldLoadMainMenu = true;
        InProcess.Load(1);
        var printed = new StringWriter();
        TextWriter console = Console.Out;
        // Console output is captured to catch the OpenURL line and is restored in finally, so a
        // throwing LoadLevel does not leave the console redirected for later tests.
        Console.SetOut(printed);
        try
        {
            UnityEngine.GameObject.Find("Mainmenu").GetComponent<Mainmenu>().LoadLevel(11);
            // Frames(3) runs 180 frames of 1/60. Afterwards the active scene must still be build
            // index 1, meaning no level was loaded.
            InProcess.Frames(3);
        }
        finally { Console.SetOut(console); }
        Assert.Contains("OpenURL: ", printed.ToString());
        Assert.Equal(1, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.True(Mainmenu.On);
    }
}
