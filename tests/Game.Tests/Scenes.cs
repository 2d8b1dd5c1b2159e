using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// The tests' own helpers on the start's boot scene: the remote config and chunk sets with a test's
/// own edits, and a level played up to its start. Everything goes through the game's classes.
/// </summary>
public static class Scenes
{
    /// <summary>The boot scene, stepped up to the main menu.</summary>
    public static BootScene Boot(bool toMainMenu = true)
    {
        BootScene scene = BootScene.Build();
        if (toMainMenu) Assert.True(Host.StepUntil(() => scene.Menu.GetCurrentScreen() is MainMenuScreen));
        return scene;
    }

    /// <summary>The shipped remote config with the test's edits, where GameOpsManager loads it.</summary>
    public static void Config(Action<JsonObject> edit)
    {
        JsonObject config = JsonNode.Parse(File.ReadAllText(Path.Combine(Host.ResourcesPath, "JSON", "default.json"))).AsObject();
        edit(config);
        Host.RegisterResource("JSON/default", new TextAsset(config.ToJsonString()));
    }

    /// <summary>Makes world1/level1 a test level: one chunk kind from the given chunk set, and the goals.</summary>
    public static void TestLevel(string chunksXml, string win, string limits = "[{\"type\":\"time\",\"target\":120}]")
    {
        FileManager.AddFile("TestChunks", FileManager.EncodeToBase64("<Chunks>" + chunksXml + "</Chunks>"));
        Config(c =>
        {
            JsonObject level = c["game"]["levels"]["world1/level1"].AsObject();
            level["chunkset"] = "TestChunks";
            level["difficulty"] = JsonNode.Parse("[{\"distance\":0,\"value\":0}]");
            level["chunks"] = JsonNode.Parse("[{\"start-difficulty\":0,\"end-difficulty\":0,\"chunks\":[{\"id\":\"A\",\"probability\":1}]}]");
            level["win"] = JsonNode.Parse(win);
            level["limits"] = JsonNode.Parse(limits);
        });
    }

    /// <summary>The first such component under the root, active or not.</summary>
    public static T Find<T>(GameObject root)
    {
        return root.GetComponentsInChildren<T>(true)[0];
    }

    /// <summary>Selects the level as the level screen does and runs its briefing until the level starts.</summary>
    public static void PlayLevel(BootScene scene, string path = "world1/level1")
    {
        EventManager.RaiseLevelSelected(path);
        scene.Menu.SetScreen("GameScreen");
        StartFromBriefing(scene, 30f);
    }

    /// <summary>Waits up to the given seconds for the level's briefing, then starts the level from it.</summary>
    public static void StartFromBriefing(BootScene scene, float briefingSeconds)
    {
        bool started = false;
        EventManager.OnLevelStarted += level => started = true;
        GameObjectivesDialog briefing = Find<GameObjectivesDialog>(scene.UIRoot);
        Assert.True(Host.StepUntil(() => briefing.gameObject.activeInHierarchy, briefingSeconds));
        Host.Advance(1f);
        Host.PressKey(KeyCode.Space);
        Assert.True(Host.StepUntil(() => started, 10f));
    }
}
