using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The start: loads the boot scene and steps frames until the loading screen has handed over to the
/// main menu, then prints the worlds, the profile and what the services were told. A second run
/// finds the profile the first one saved (PlayerPrefs live in a file beside the program).
/// Each argument is then done in order: a key to press (a KeyCode name), a number of seconds to
/// step, or the name (or the end of the path) of an active button to click; after each key or click
/// a second is stepped. The screen shown is printed after each, and at the end the level played.
/// </summary>
public static class Program
{
    private const float Frame = 1f / 60f;

    public static int Main(string[] args)
    {
        bool created = false;
        EventManager.OnGameProfileCreated += () => created = true;

        BootScene.LevelPrefabs();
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

        bool done = reached;
        foreach (string arg in args)
        {
            if (!done) break;
            done = Do(scene, arg);
            Console.WriteLine("> " + arg + ": " + Shown(scene));
        }
        Played(scene);

        Console.WriteLine("Sound: " + (AudioManager.SoundEnabled ? "on" : "off") + ", music: " + (AudioManager.MusicEnabled ? "on" : "off"));
        Console.WriteLine("Reported to the analytics service:");
        foreach (GameOps.Report report in GameOps.Reported) Console.WriteLine("  " + report);
        Console.WriteLine("Asked of the store: " + string.Join(", ", Billing.Asked));
        Console.WriteLine("Ads shown: " + string.Join(", ", ChartboostAds.Shown) + " " + string.Join(", ", UnityAds.Shown));
        Console.WriteLine("Script errors: " + Host.Exceptions.Count);
        return done && Host.Exceptions.Count == 0 ? 0 : 1;
    }

    /// <summary>Presses, steps or clicks; false when the argument is none of them.</summary>
    private static bool Do(BootScene scene, string arg)
    {
        KeyCode key;
        float seconds;
        if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
        {
            Host.Advance(seconds, Frame);
            return true;
        }
        if (Enum.TryParse(arg, out key))
        {
            Host.PressKey(key);
        }
        else
        {
            Collider button = Array.Find(scene.Root.GetComponentsInChildren<Collider>(), c => ("/" + PathOf(c.transform)).EndsWith("/" + arg));
            if (button == null || !Host.Click(button.gameObject))
            {
                Console.WriteLine("No active button " + arg);
                return false;
            }
        }
        Host.Advance(1f, Frame);
        return true;
    }

    private static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    /// <summary>The screen shown and, on the game screen, the dialogs open.</summary>
    private static string Shown(BootScene scene)
    {
        MenuScreen screen = scene.Menu.GetCurrentScreen();
        string shown = screen == null ? "no screen" : screen.name;
        if (screen is GameScreen)
        {
            foreach (string dialog in new[] { "ObjectivesDialog", "TutorialDialog", "PauseDialog", "ReviveDialog", "EndDialog" })
            {
                if (screen.transform.Find(dialog).gameObject.activeInHierarchy) shown += ", " + dialog;
            }
        }
        return shown;
    }

    /// <summary>The level played, as the game holds it.</summary>
    private static void Played(BootScene scene)
    {
        Level level = scene.Level;
        if (string.IsNullOrEmpty(level.LevelPath)) return;
        object state = typeof(Level).GetField("m_state", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(level);
        Console.WriteLine(string.Format("Level {0}: state {1}, conclusion {2}", level.LevelPath, state, level.Conclusion));
        foreach (GoalBase goal in level.WinConditions) Console.WriteLine("  win goal " + Goal(goal));
        foreach (GoalBase goal in level.LoseConditions) Console.WriteLine("  limit " + Goal(goal));
        PlayerScore score = scene.Player.Score;
        Console.WriteLine(string.Format("  gems {0}, score {1}, stars {2} (saved: {3})", score.GemsCollected, score.Score,
            level.Badges, WorldManager.GetLevelDataByPath(level.LevelPath).Stars));
    }

    private static string Goal(GoalBase goal)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0}: {1:0.#} / {2:0.#}{3}", goal.GetType().Name, goal.CurrentValue, goal.TargetValue, goal.Complete ? ", complete" : "");
    }
}
