using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Assets.Scripts;
using Assets.Scripts.Repository;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the game through the example's host, as a player would.</summary>
public static class Play
{
    public static readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId + ".json");

    [ModuleInitializer]
    internal static void PointPlayerPrefsAtTestFile()
    {
        File.Delete(PrefsFile);
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", PrefsFile);
    }

    /// <summary>
    /// Launches the game on a cleared save, after the setup has written what the test needs through
    /// Repository. Repository keeps unlocked units and level infos in static fields for the whole
    /// process, so those stay from earlier tests unless the setup overwrites them.
    /// </summary>
    public static void Launch(Action setup = null, bool firstStart = false)
    {
        PlayerPrefs.DeleteAll();
        Input.SetMouse(0, 0, false);
        Time.timeScale = 1;
        StaticParams.SelectedLevel = null;
        BattleScene.IsTestMode = false;
        if (!firstStart)
        {
            Repository.FirstStartComplete();
            Repository.SetIsTutorialComplete();
        }
        setup?.Invoke();
        UnityEngine.Random.InitState(7);
        Debug.Errors.Clear();
        Host.Start();
    }

    /// <summary>Runs host commands, one a line, and returns what they printed.</summary>
    public static string Do(params string[] commands)
    {
        var output = "";
        foreach (var command in commands) output += Host.Run(command);
        return output;
    }

    public static T Find<T>(string name) where T : Component
        => Engine.SceneObjects.Where(o => o.name == name || o.name == name + "(Clone)").Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);

    public static T Find<T>() where T : Component
        => Engine.SceneObjects.Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);

    public static void NoErrors() => Assert.Empty(Debug.Errors);

    /// <summary>Opens a battle from the main menu, as the player does with the play and continue buttons.</summary>
    public static GameScope Battle()
    {
        Do("click Play", "wait 1", "click ContinueButton", "wait 1");
        return Find<GameScope>();
    }

    /// <summary>Sends swordsmen and archers whenever the score and their charges allow, until the battle ends.</summary>
    public static void SendArmyUntilTheEnd(int seconds = 300)
    {
        for (var t = 0; t < seconds && Find<EndGamePanelController>() == null; t += 3)
            Do("click CreateSwordsman", "click CreateArcher", "wait 3");
    }

    /// <summary>What the game printed to the console while the commands ran.</summary>
    public static string Printed(params string[] commands)
    {
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { Do(commands); }
        finally { Console.SetOut(console); }
        return output.ToString().Trim();
    }

    public static string Text(string name) => Find<UnityEngine.UI.Text>(name)?.text;

}
