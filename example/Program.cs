using System;
using UnityEngine;

/// <summary>
/// The start: loads the boot scene and steps frames until the loading screen has handed over to the
/// main menu, then prints the worlds, the profile and what the services were told. A second run
/// finds the profile the first one saved (PlayerPrefs live in a file beside the program).
/// </summary>
public static class Program
{
    public static int Main()
    {
        bool created = false;
        EventManager.OnGameProfileCreated += () => created = true;

        BootScene scene = BootScene.Build();
        bool reached = Host.StepUntil(() => scene.Menu.GetCurrentScreen() is MainMenuScreen, 30f, 1f / 30f);

        Console.WriteLine();
        Console.WriteLine(reached
            ? string.Format("Main menu reached after {0:0.0} s (Game.Loaded: {1})", Time.realtimeSinceStartup, Game.Loaded)
            : "The main menu was not reached");
        Console.WriteLine("Profile: " + (created ? "created" : "loaded") + " (" + Host.PrefsPath + ")");
        foreach (WorldData world in WorldManager.Worlds)
        {
            Console.WriteLine(string.Format("World {0} \"{1}\": {2}{3}", world.WorldId, world.WorldName.Replace("\\n", " "),
                world.Locked ? "locked" : "unlocked", world.ForSale ? ", for sale as " + world.Product : ""));
            foreach (LevelData level in world.Levels)
            {
                Console.WriteLine(string.Format("  {0} \"{1}\": {2}, {3} stars", level.LevelPath, level.LevelName, level.LockState, level.Stars));
            }
        }
        Console.WriteLine("Reported to the analytics service:");
        foreach (GameOps.Report report in GameOps.Reported) Console.WriteLine("  " + report);
        Console.WriteLine("Asked of the store: " + string.Join(", ", Billing.Asked));
        Console.WriteLine("Ads shown: " + string.Join(", ", ChartboostAds.Shown) + " " + string.Join(", ", UnityAds.Shown));
        Console.WriteLine("Script errors: " + Host.Exceptions.Count);
        return reached && Host.Exceptions.Count == 0 ? 0 : 1;
    }
}
