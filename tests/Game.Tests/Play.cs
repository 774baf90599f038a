using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the game through the example's host, as a player would.</summary>
public static class Play
{
    public static readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "village-battle-tests-" + Environment.ProcessId + ".json");

    [ModuleInitializer]
    internal static void PointPlayerPrefsAtTestFile()
    {
        File.Delete(PrefsFile);
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", PrefsFile);
    }

    /// <summary>Runs host commands, one a line, and returns what they printed.</summary>
    public static string Do(params string[] commands)
    {
        var output = "";
        foreach (var command in commands) output += Host.Run(command);
        return output;
    }
}
