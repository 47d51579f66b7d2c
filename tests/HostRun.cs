using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

/// <summary>Starts the built host as a user would, with its own data folder, types the commands and returns what it printed.</summary>
public sealed class HostRun
{
    public readonly string DataDir = Path.Combine(Path.GetTempPath(), "pixel-test-" + Guid.NewGuid().ToString("N"));
    public readonly Dictionary<string, string> Env = new Dictionary<string, string>();

    public string Run(params string[] commands)
    {
        ProcessStartInfo psi = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        psi.Environment["UNITY_PERSISTENT_DATA_PATH"] = DataDir;
        foreach (var kv in Env) psi.Environment[kv.Key] = kv.Value;
        using Process p = Process.Start(psi);
        var err = p.StandardError.ReadToEndAsync();
        foreach (string c in commands) p.StandardInput.WriteLine(c);
        p.StandardInput.Close();
        string output = p.StandardOutput.ReadToEnd();
        if (!p.WaitForExit(120000)) p.Kill();
        return output + err.Result;
    }

    /// <summary>The dialog stack of the last `screen` in an output.</summary>
    public static string LastStack(string output)
    {
        int i = output.LastIndexOf("dialogs: ", StringComparison.Ordinal);
        return i < 0 ? null : output.Substring(i + 9, output.IndexOf('\n', i) - i - 9).Trim();
    }
}
