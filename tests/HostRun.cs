using System;
using System.Diagnostics;
using System.IO;

// Starts the built host in a process of its own, with its own PlayerPrefs file, types the commands and returns what it printed.
public static class HostRun
{
    public static string Run(string commands, string prefs = null, string prefsFile = null, string workDir = null)
    {
        prefsFile ??= Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
        if (prefs != null) File.WriteAllText(prefsFile, prefs);
        var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        start.Environment["PLAYERPREFS_FILE"] = prefsFile;
        if (workDir != null) start.WorkingDirectory = workDir;
        using var process = Process.Start(start);
        var error = process.StandardError.ReadToEndAsync();
        process.StandardInput.Write(commands.Replace(';', '\n') + "\nquit\n");
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output + error.Result;
    }
}

// The game in the test process, for levels the host must not load: the loading screen and Level1..Level25 at build
// indexes 0..25 (Main reads the level from the index) and the shop last, as in the host, registered once; Load starts
// a level afresh.
public static class InProcess
{
    static bool registered;

    public static void Load(int level)
    {
        if (!registered)
        {
            registered = true;
            Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt"));
            UnityEngine.Engine.Build(() => { UiPrefabs.Create(); Levels.CreatePrefabs(); });
            UnityEngine.Engine.AddScene("LoadingScreen", UiScenes.LoadingScreen, true);
            for (int i = 1; i <= 25; i++)
            {
                int n = i;
                UnityEngine.Engine.AddScene("Level" + n, () => Levels.Build(n), true);
            }
            UnityEngine.Engine.AddScene("Inventory", UiScenes.Inventory, true);
        }
        // The kept UI goes too (with any fade still running on it): Main makes it afresh.
        foreach (string kept in new[] { "2D Canvas", "UIOnTopOfUnits", "PlacementDialog" })
            UnityEngine.Object.DestroyImmediate(UnityEngine.GameObject.Find(kept));
        Mainmenu.On = false;
        SceneFading.LoadingScene = false;
        UnityEngine.Engine.Start(level);
        Frames(0.1f);
    }

    // Closes the shop and starts the attack through the finished button.
    public static void Attack()
    {
        for (int i = 0; i < 2; i++)
        {
            UnityEngine.GameObject.Find("FinishedButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Frames(1f / 60);
        }
        for (int i = 0; Main.TimeLeft != -1 && i < 60; i++) Frames(1f / 60);
    }

    public static void Frames(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds * 60); i++) UnityEngine.Engine.RunFrame(1f / 60);
    }
}
