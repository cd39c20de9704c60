using System;
using System.Diagnostics;
using System.IO;

// Starts the built host in a process of its own, with its own PlayerPrefs file, types the commands and returns what it printed.
public static class HostRun
{
    public static string Run(string commands, string prefs = null, string prefsFile = null)
    {
        prefsFile ??= Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
        if (prefs != null) File.WriteAllText(prefsFile, prefs);
        var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
        };
        start.Environment["PLAYERPREFS_FILE"] = prefsFile;
        using var process = Process.Start(start);
        var error = process.StandardError.ReadToEndAsync();
        process.StandardInput.Write(commands.Replace(';', '\n') + "\nquit\n");
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output + error.Result;
    }

    public static string Prefs(string output, string key)
    {
        foreach (string line in output.Split('\n'))
            if (line.StartsWith("pref " + key + ": ")) return line.Substring(key.Length + 7).Trim();
        return null;
    }
}
