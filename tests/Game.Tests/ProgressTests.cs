/*
 * Tests level progress by booting the full scene, ending levels with a chosen conclusion and badge
 * count, and then reading lock states, stars and worlds back through WorldManager. Restart
 * followed by Boot reloads the saved profile, which checks that progress persists between starts.
 * Only a WIN conclusion is expected to change progress.
 */
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>Progress (jobs 3 and 15): what a level's end unlocks, and what the profile keeps of it.</summary>
public class ProgressTests : GameTest
{
    private BootScene m_scene;

    /// <summary>
    /// Boot waits until Game.Loaded so that WorldManager holds the config and the profile before
    /// any query.
    /// </summary>
    private void Boot()
    {
        BootScene.LevelPrefabs();
        m_scene = BootScene.Build();
        Assert.True(Host.StepUntil(() => Game.Loaded));
    }

    /// <summary>Loads the level, gives it the conclusion and badges a played level would hold, and ends it as the game screen does.</summary>
    private void End(string path, LevelConclusion conclusion, int badges = 0)
    {
        EventManager.RaiseLevelSelected(path);
        // The conclusion and badge count are private to Level, so the test sets them by reflection
        // before calling EndLevel.
        typeof(Level).GetField("m_conclusion", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(m_scene.Level, conclusion);
        typeof(Level).GetField("m_badgesCollected", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(m_scene.Level, badges);
        m_scene.Level.EndLevel();
    }

    private static LevelData Data(string path) { return WorldManager.GetLevelDataByPath(path); }

    [Fact]
    public void WinCompletesTheLevelKeepsItsBestStarsAndUnlocksTheNextOneForTheNextStart()
    {
        Boot();
        Assert.Equal(LevelLockState.LOCKED, Data("world1/level2").LockState);
        End("world1/level1", LevelConclusion.WIN, 2);
        // A second win with fewer badges must not lower the stored stars, which stay at 2.
        End("world1/level1", LevelConclusion.WIN, 1);

        Restart();
        Boot();
        Assert.Equal(LevelLockState.COMPLETE, Data("world1/level1").LockState);
        Assert.Equal(2, Data("world1/level1").Stars);
        Assert.Equal(LevelLockState.UNLOCKED, Data("world1/level2").LockState);
        // The next level is unlocked but not complete, so it counts as the world's last unlocked
        // level.
        Assert.Equal("world1/level2", WorldManager.GetLastUnlockedLevelPath("world1"));
        Assert.Equal(2, WorldManager.GetLevelNumberByPath("world1/level2"));
    }

    [Fact]
    public void WorldsLastLevelUnlocksTheNextWorldButNotOneForSale()
    {
        Boot();
        // The last level of a world has no next level, so its win has to unlock the next world
        // instead.
        Assert.Null(WorldManager.GetNextLevelByPath("world1/level3"));
        End("world1/level3", LevelConclusion.WIN);
        Assert.False(WorldManager.GetWorldById("world2").Locked);
        Assert.Equal(LevelLockState.UNLOCKED, Data("world2/level1").LockState);
        Assert.Equal("world2", WorldManager.GetLastUnlockedWorldId());

        End("world2/level3", LevelConclusion.WIN);
        // Winning world2's last level must leave world3 and its first level locked.
        Assert.True(WorldManager.GetWorldById("world3").Locked);
        Assert.Equal(LevelLockState.LOCKED, Data("world3/level1").LockState);
    }

    [Fact]
    public void OnlyAWinChangesProgress()
    {
        Boot();
        foreach (LevelConclusion conclusion in new[] { LevelConclusion.LOSE, LevelConclusion.CRASH, LevelConclusion.ABORT })
        {
            // Each of LOSE, CRASH and ABORT is given three badges, yet none of them may complete
            // the level or record stars.
            End("world1/level1", conclusion, 3);
        }
        Assert.Equal(LevelLockState.UNLOCKED, Data("world1/level1").LockState);
        Assert.Equal(0, Data("world1/level1").Stars);
        Assert.Equal(LevelLockState.LOCKED, Data("world1/level2").LockState);
    }

    [Fact]
    public void SavedProgressStillLoadsWhenTheConfigChanges()
    {
        Boot();
        End("world1/level1", LevelConclusion.WIN, 3);
        End("world1/level3", LevelConclusion.WIN);

        Restart();
        // The edited config drops the first world and re-inserts world1 at index 1, renamed and
        // with its levels reversed; the saved progress must still match its levels by path.
        Scenes.Config(c =>
        {
            JsonArray worlds = c["game"]["worlds"].AsArray();
            worlds.RemoveAt(0);
            worlds.Insert(1, JsonNode.Parse("{\"id\":\"world1\",\"name\":\"Moved\",\"description\":\"\",\"image\":\"\",\"for_sale\":false,\"product\":\"\",\"levels\":[\"world1/level3\",\"world1/level1\"]}"));
        });
        Boot();
        Assert.Equal(LevelLockState.COMPLETE, Data("world1/level1").LockState);
        Assert.Equal(3, Data("world1/level1").Stars);
        Assert.False(WorldManager.GetWorldById("world2").Locked);
        // No first-launch report is sent, so the reload is treated as a returning profile.
        Assert.DoesNotContain(GameOps.Reported, r => r.Name == "game_first_launch");
    }
}
