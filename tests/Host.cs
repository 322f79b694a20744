using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

/// <summary>
/// Runs the host the way a user does, in a process of its own with its own data folder, and
/// returns what it printed. A hook names what the test's own StartupHook does inside that process.
/// </summary>
public sealed class Host
{
    public readonly string DataPath = Directory.CreateTempSubdirectory("game-test").FullName;

    public string Out { get; private set; }
    public string Err { get; private set; }

    public static Host WithTutorialDone()
    {
        Host host = new Host();
        File.WriteAllText(host.PrefsPath, "TutorialFinished\t1\n");
        return host;
    }

    public string SavePath
    {
        get { return Path.Combine(DataPath, "MPData.MPS"); }
    }

    public string PrefsPath
    {
        get { return Path.Combine(DataPath, "PlayerPrefs.txt"); }
    }

    public Host Run(string hook, string[] commands)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.Environment["PERSISTENT_DATA_PATH"] = DataPath;
        if (hook != null)
        {
            start.Environment["DOTNET_STARTUP_HOOKS"] = typeof(Host).Assembly.Location;
            start.Environment["TEST_HOOK"] = hook;
        }
        using (Process process = Process.Start(start))
        {
            var output = process.StandardOutput.ReadToEndAsync();
            var error = process.StandardError.ReadToEndAsync();
            foreach (string command in commands)
            {
                process.StandardInput.WriteLine(command);
            }
            process.StandardInput.Close();
            if (!process.WaitForExit(120000))
            {
                process.Kill();
            }
            Out = output.Result;
            Err = error.Result;
        }
        return this;
    }

    public Host Run(string[] commands)
    {
        return Run(null, commands);
    }

    /// <summary>
    /// The text of each `show` the run printed, in order.
    /// </summary>
    public string[] Shows
    {
        get { return Regex.Split(Out, @"(?<=\nscore -?\d+\n)").Where(s => s.Contains("\nscore ")).ToArray(); }
    }

    public string LastShow
    {
        get { return Shows.Last(); }
    }

    public SaveData ReadSave()
    {
        using (FileStream stream = File.OpenRead(SavePath))
        using (BsonReader reader = new BsonReader(stream))
        {
            return new JsonSerializer().Deserialize<SaveData>(reader);
        }
    }

    /// <summary>
    /// Writes a save the way the game does, for a start from a prepared state.
    /// </summary>
    public void WriteSave(SaveData data)
    {
        using (FileStream stream = File.Create(SavePath))
        using (BsonWriter writer = new BsonWriter(stream))
        {
            new JsonSerializer().Serialize(writer, data);
        }
    }

    public static SaveData SaveWithGems(int gems)
    {
        return new SaveData { currencyDataList = new System.Collections.Generic.List<CurrencyData> { new CurrencyData("Gems", gems) } };
    }

    public static string[] Repeat(int times, params string[] commands)
    {
        return Enumerable.Repeat(commands, times).SelectMany(c => c).ToArray();
    }
}
