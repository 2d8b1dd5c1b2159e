/*
 * Drives a booted game scene frame by frame through Host, then asserts on the runner, the track
 * chunks, pickups, HUD labels and the camera. Most tests set up in the same order: register level
 * prefabs, register a test level built from chunk markup and a win-goal list, optionally rewrite
 * the JSON config, boot, then start play. Play wraps that sequence, and config edits must fall
 * between TestLevel and Boot. Tests then step simulated time and read world state through Live and
 * ChunkAt. EventManager handlers are attached before the action that raises the event, so the flag
 * or list is set when the event fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>Playing a level: loading, briefing and HUD goals, track, controls, pickups and power-ups, camera.</summary>
public class PlayTests : GameTest
{
    /// <summary>
    /// Win-goal list holding one distance goal of 1000, which lies past every distance these tests
    /// run to.
    /// </summary>
    private const string Far = "[{\"type\":\"distance\",\"target\":1000}]";

    /// <summary>
    /// Entries are pasted into the element without escaping. Chunk("") gives an empty chunk "A" on
    /// Grassy20 terrain, and the tests expect such chunks to sit every 20 units of z.
    /// </summary>
    private static string Chunk(string entries, string terrain = "Terrain/Grassy20", string id = "A")
    {
        return "<Chunk id=\"" + id + "\" terrain=\"" + terrain + "\">" + entries + "</Chunk>";
    }

    /// <summary>More edits on the config Scenes.TestLevel registered.</summary>
    private static void Edit(Action<JsonObject> edit)
    {
        // Reads the JSON/default resource as currently registered, applies the edit and registers
        // the result under the same key. Successive edits therefore build on each other.
        JsonObject config = JsonNode.Parse(((TextAsset)Resources.Load("JSON/default")).text).AsObject();
        edit(config);
        Host.RegisterResource("JSON/default", new TextAsset(config.ToJsonString()));
    }

    private static void Powerup(string name, string json)
    {
        // Assigning the node replaces that power-up's whole entry, so fields left out of json are
        // gone rather than kept from the default.
        Edit(c => c["player"]["powerups"][name] = JsonNode.Parse(json));
    }

    /// <summary>The test level made of the given chunk, booted and started.</summary>
    private static BootScene Play(string chunk, Action edits = null, string win = Far)
    {
        // Edits run after TestLevel has registered its config and before Boot, so they change the
        // config TestLevel registered, and those changes are in place when the scene boots.
        BootScene.LevelPrefabs();
        Scenes.TestLevel(chunk, win);
        if (edits != null) edits();
        BootScene scene = Scenes.Boot();
        Scenes.PlayLevel(scene);
        return scene;
    }

    private static void RunTo(Player player, float z)
    {
        // StepUntil steps frames until the runner's z reaches the target, with 20 as its limit. A
        // false result fails the test at once, so later assertions never read a stalled run.
        Assert.True(Host.StepUntil(() => player.transform.position.z >= z, 20f));
    }

    private static List<T> Live<T>() where T : GameEntity
    {
        // Keeps only entities that report Alive and stand above y -100, so anything not alive or
        // placed below that height is excluded from every count.
        return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().Where(e => e.Alive && e.transform.position.y > -100f).ToList();
    }

    private static Chunk ChunkAt(float z)
    {
        // Single throws on zero or on several matches, and z is compared exactly. It fails if no
        // enabled chunk sits at that z or two overlap there, which is why only whole chunk offsets
        // such as 0, 20 and 40 are passed.
        return Live<Chunk>().Single(c => c.enabled && c.transform.position.z == z);
    }

    // Job 9 ----------------------------------------------------------------------------------

    [Fact]
    public void ShippedLevelLoadsItsSettingsAndBuildsTheStartOfItsTrack()
    {
        // Uses no TestLevel call, so the settings, goals, fog and chunks asserted below come from
        // the shipped level data.
        BootScene.LevelPrefabs();
        BootScene scene = Scenes.Boot();
        Level initialized = null;
        // Subscribed before PlayLevel, so the Level passed with the initialization event can be
        // compared with scene.Level.
        EventManager.OnLevelInitialized += l => initialized = l;
        Scenes.PlayLevel(scene, "world2/level1");

        Level level = scene.Level;
        Assert.Same(level, initialized);
        Assert.Equal("Rocky Road", level.LevelName);
        Assert.Equal(11f, level.SpeedCurve.GetValue(500f));
        Assert.Equal(-20f, scene.Player.Gravity);
        Assert.IsType<DistanceGoal>(level.WinConditions.Single());
        Assert.IsType<TimeGoal>(level.LoseConditions.Single());
        Assert.Equal(new Color(0.62f, 0.55f, 0.48f, 1f), RenderSettings.fogColor);
        Assert.Equal(0.03f, RenderSettings.fogDensity);
        Assert.Equal(40f, RenderSettings.fogStartDistance);
        Assert.Single(Live<GameEntity>(), e => e.name == "Skybox/SkyboxRocky(Clone)");
        Assert.True(UnityEngine.Object.FindObjectsOfType(typeof(PickupCoin)).Length >= 200);
        Assert.Equal(0f, Scenes.Find<IntroOverlay>(scene.UIRoot).GetComponent<UISprite>().alpha);

        Host.Advance(1f);
        Player player = scene.Player;
        Assert.InRange(player.transform.position.z, 5f, 10f); // or short of the first chunk's rock or wall
        // The first four chunk slots, spaced 20 apart, must all use the level's rocky terrain and
        // chunk ids with the R_ prefix.
        foreach (float z in new[] { 0f, 20f, 40f, 60f })
        {
            Chunk chunk = ChunkAt(z);
            Assert.Equal("Terrain/Rocky20", chunk.TerrainID);
            Assert.StartsWith("R_", chunk.ChunkID);
        }
        // The bend grows linearly with distance. At a distance of 7.5, x is -0.002 × 7.5 / 300 =
        // -0.00005 and y is 0.000025, both compared to six decimals.
        Vector4 bend = Shader.GetGlobalVector(BendHandler.BEND_PROPERTY);
        Assert.Equal(-0.002f * player.Distance / 300f, bend.x, 6);
        Assert.Equal(0.001f * player.Distance / 300f, bend.y, 6);
    }

    [Fact]
    public void LevelWithoutFogKeepsTheDefaultFogAndSkipsUnknownGoalTypes()
    {
        BootScene.LevelPrefabs();
        // The win list holds a score goal and then a distance goal of 50. Only the distance goal
        // is expected to survive, so the unknown type is dropped rather than failing the load.
        Scenes.TestLevel(Chunk(""), "[{\"type\":\"score\",\"target\":5},{\"type\":\"distance\",\"target\":50}]");
        BootScene scene = Scenes.Boot();
        EventManager.RaiseLevelSelected("world1/level1");
        Assert.IsType<DistanceGoal>(scene.Level.WinConditions.Single());
        // The test level sets no fog, so these are the values left in place when a level has none.
        Assert.Equal(new Color(0.925f, 0.855f, 0.388f, 1f), RenderSettings.fogColor);
        Assert.Equal(60f, RenderSettings.fogEndDistance);
    }

    // Job 10 ---------------------------------------------------------------------------------

    [Fact]
    public void BriefingListsTheGoalsAndTheHudShowsTheirProgress()
    {
        BootScene.LevelPrefabs();
        // Three coins run from z 4 to z 8 against a collection target of 10, so the HUD can show
        // partial progress later.
        Scenes.TestLevel(Chunk("<coin position=\"0,4\" end=\"0,8\" steps=\"3\"/>"), "[{\"type\":\"collection\",\"item\":\"coin\",\"target\":10}]");
        BootScene scene = Scenes.Boot();
        EventManager.RaiseLevelSelected("world1/level1");
        // Showing the game screen is what brings up the briefing that the next step waits for.
        scene.Menu.SetScreen("GameScreen");
        GameObjectivesDialog briefing = Scenes.Find<GameObjectivesDialog>(scene.UIRoot);
        Assert.True(Host.StepUntil(() => briefing.gameObject.activeInHierarchy));
        Host.Advance(1f);

        // Labels are looked up by child path under the briefing, so renaming those children breaks
        // this test.
        Func<string, string> label = path => briefing.transform.Find(path).GetComponent<UILabel>().text;
        Assert.Equal("First Steps", label("LabelLevel"));
        Assert.Equal("10", label("Objective1/LabelObjective"));
        Assert.Equal("2:00", label("Objective2/LabelObjective"));
        // Only two objective rows are filled, and the unused third row stays inactive.
        Assert.False(briefing.transform.Find("Objective3").gameObject.activeSelf);

        bool started = false;
        EventManager.OnLevelStarted += l => started = true;
        // Click returns whether the button was reached. The started flag then proves that the
        // start button begins the level.
        Assert.True(Host.Click(briefing.transform.Find("ButtonStart").gameObject));
        Assert.True(Host.StepUntil(() => started, 10f));
        Assert.False(briefing.gameObject.activeSelf);

        // Running to z 12 passes all three coins at z 4, 6 and 8, so the first goal reads 3 of 10.
        RunTo(scene.Player, 12f);
        Transform hud = scene.UIRoot.transform.Find("GameScreen/HUD");
        Assert.True(hud.gameObject.activeInHierarchy);
        HUDObjectiveDisplay[] goals = hud.Find("AnchorTopRight/ObjectivesContainer").GetComponentsInChildren<HUDObjectiveDisplay>();
        Assert.Equal(2, goals.Length);
        Assert.Equal("3 [b6bcb7]/ 10[-]", goals[0].transform.Find("LabelProgress").GetComponent<UILabel>().text);
        Assert.Equal("HUD_icon_Gem", goals[0].transform.Find("SpriteIcon").GetComponent<UISprite>().spriteName);
        // The time goal's label counts down from the 2:00 shown in the briefing.
        Assert.Equal("1:58", goals[1].transform.Find("LabelProgress").GetComponent<UILabel>().text);
    }

    // Job 11 ---------------------------------------------------------------------------------

    [Fact]
    public void TrackIsGeneratedAheadFilledFromChunkDataAndRecycledBehind()
    {
        // The single chunk A is repeated along the track, and the coin given as "1,10" is expected
        // at x 1, y 1, z 10. The copy in the chunk at z 40 sits at z 50.
        BootScene scene = Play(Chunk("<coin position=\"1,10\"/>"));
        Player player = scene.Player;
        Chunk first = ChunkAt(0f);
        foreach (float z in new[] { 0f, 20f, 40f }) Assert.Equal("A", ChunkAt(z).ChunkID);
        PickupCoin coin = Live<PickupCoin>().Single(c => c.transform.position == new Vector3(1f, 1f, 10f));
        Assert.Contains(Live<PickupCoin>(), c => c.transform.position == new Vector3(1f, 1f, 50f));

        // Once the runner passes z 26 and one more frame runs, the chunk at z 0 and its coin are
        // no longer alive.
        RunTo(player, 26f);
        Host.Step();
        Assert.False(first.Alive);
        Assert.False(coin.Alive);

        RunTo(player, 51f);
        // By z 51 the same chunk object is back in use at z 100. The same coin object sits at z
        // 90, which is offset 10 within the chunk at z 80, so pickups are reused separately from
        // their chunks.
        Assert.Equal(100f, first.transform.position.z);
        Assert.True(first.Alive);
        Assert.Equal(new Vector3(1f, 1f, 90f), coin.transform.position);
        Assert.Same(first, ChunkAt(100f));
    }

    [Fact]
    public void DifficultyPicksItsChunkSetOrFallsBackToTheNextLowerOne()
    {
        // Difficulty rises from 0 at distance 0 to 2 at distance 40. There is one chunk set for
        // difficulty 0 (A) and one for 2 to 3 (B), with B on 40-long terrain.
        Play(Chunk("") + Chunk("", "Terrain/Grassy40", "B"), () => Edit(c =>
        {
            JsonObject level = c["game"]["levels"]["world1/level1"].AsObject();
            level["difficulty"] = JsonNode.Parse("[{\"distance\":0,\"value\":0},{\"distance\":40,\"value\":2}]");
            level["chunks"] = JsonNode.Parse("[{\"start-difficulty\":0,\"end-difficulty\":0,\"chunks\":[{\"id\":\"A\",\"probability\":1}]}," +
                "{\"start-difficulty\":2,\"end-difficulty\":3,\"chunks\":[{\"id\":\"B\",\"probability\":1}]}]");
        }));
        Assert.Equal("A", ChunkAt(0f).ChunkID);
        // At z 20 difficulty lies between 0 and 2, where no set starts, so the lower set's chunk A
        // is expected rather than nothing.
        Assert.Equal("A", ChunkAt(20f).ChunkID);
        Assert.Equal("B", ChunkAt(40f).ChunkID);
        // Chunk B's Grassy40 terrain gives it a length of 40.
        Assert.Equal(40, ChunkAt(40f).Length);
    }

    [Fact]
    public void ChunkEntriesBuildCoinArcsAndSkipEntriesWithoutAUsablePrefab()
    {
        // The arc runs from z 4 to z 8 in three steps with a height apex of 2. Of the other
        // entries, the wall and rock use ids expected to yield no entity, and the magnet element
        // names a multiplier id.
        BootScene scene = Play(Chunk("<coin position=\"-1,4\" end=\"-1,8\" steps=\"3\" height_apex=\"2\"/>" +
            "<bush position=\"0,10\"/><wall id=\"Obstacles/None\" position=\"0,12\"/><rock id=\"Obstacles/Crystal\" position=\"0,14\"/>" +
            "<magnet id=\"Pickups/Multiplier\" position=\"1,16\"/>"));
        Vector3[] arc = Live<PickupCoin>().Select(c => c.transform.position).Where(p => p.z < 20f).OrderBy(p => p.z).ToArray();
        // Worked arc: z 4, 6 and 8 at heights 1, 2 and 1, so only the middle coin is raised.
        Assert.Equal(new[] { new Vector3(-1f, 1f, 4f), new Vector3(-1f, 2f, 6f), new Vector3(-1f, 1f, 8f) }, arc);
        Assert.Empty(Live<Wall>());
        Assert.Empty(Live<BreakableCrystal>());
        // The id attribute, not the element name, decides the prefab, so a multiplier appears at
        // the magnet's spot.
        Assert.Contains(Live<PickupMultiplier>(), m => m.transform.position == new Vector3(1f, 1f, 16f));

        bool crashed = false;
        EventManager.OnPlayerCrashed += (p, o) => crashed = true;
        // The coins sit in lane -1 and the runner stays in lane 0, so no gems are collected, and
        // no crash is raised by the remaining entries.
        RunTo(scene.Player, 19f);
        Assert.False(crashed);
        Assert.Equal(0, scene.Player.Score.GemsCollected);
    }

    // Job 12 ---------------------------------------------------------------------------------

    [Fact]
    public void ArrowKeysMoveTheRunnerBetweenLanesJumpAndSlide()
    {
        BootScene scene = Play(Chunk(""));
        Transform runner = scene.Player.transform;
        PlayerJumpHandler jump = scene.Player.GetComponent<PlayerJumpHandler>();

        // Lanes are x = -1, 0 and 1. A second press to the left at -1 keeps the runner there, and
        // two presses to the right then take it to 1.
        Host.PressKey(KeyCode.LeftArrow);
        Host.Advance(0.3f);
        Assert.Equal(-1f, runner.position.x);
        Host.PressKey(KeyCode.LeftArrow);
        Host.Advance(0.3f);
        Assert.Equal(-1f, runner.position.x);
        Host.PressKey(KeyCode.RightArrow);
        Host.Advance(0.3f);
        Host.PressKey(KeyCode.RightArrow);
        Host.Advance(0.3f);
        Assert.Equal(1f, runner.position.x);

        // A jump stands between heights 0.8 and 1 after 0.3, and is back on the ground 0.5 later.
        Host.PressKey(KeyCode.UpArrow);
        Host.Advance(0.3f);
        Assert.InRange(runner.position.y, 0.8f, 1f);
        Host.Advance(0.5f);
        Assert.Equal(0f, runner.position.y);

        Host.PressKey(KeyCode.DownArrow);
        Host.Step();
        Assert.True(jump.Sliding);
        Host.Advance(1f);
        Assert.False(jump.Sliding);

        Host.PressKey(KeyCode.UpArrow); // at a high frame rate each frame rises less than the ground reach
        // Same jump stepped at a thousandth per frame must reach the same height band, so jump
        // height must not depend on frame rate.
        Host.Advance(0.3f, 1f / 1000f);
        Assert.InRange(runner.position.y, 0.8f, 1f);
    }

    [Fact]
    public void AMoveBlockedAtItsFirstStepKeepsTheLaneAndCountsOnce()
    {
        // A wall in lane -1 at z 8 is redefined as tall, and the only goal counts move actions
        // with a target of 5.
        BootScene scene = Play(Chunk("<wall position=\"-1,8\"/>"),
            () => BootScene.Entity<Wall>("Obstacles/Wall", BootScene.Collideable, new Vector3(0f, 1f, 0f), new Vector3(1.2f, 2f, 4f), w => w.m_isTallObstacle = true),
            "[{\"type\":\"action\",\"action-type\":\"move\",\"target\":5}]");
        RunTo(scene.Player, 7f);
        // Pressing left at z 7 runs into the wall. The runner stays at x 0, yet the HUD shows one
        // move counted.
        Host.PressKey(KeyCode.LeftArrow);
        Host.Advance(0.3f);
        Assert.Equal(0f, scene.Player.transform.position.x);
        UILabel progress = scene.UIRoot.transform.Find("GameScreen/HUD/AnchorTopRight/ObjectivesContainer").GetComponentInChildren<HUDObjectiveDisplay>().transform.Find("LabelProgress").GetComponent<UILabel>();
        Assert.StartsWith("1 ", progress.text);
    }

    [Fact]
    public void SwipesMapByTheirAngleAndADoubleTapActivates()
    {
        // Only boots the scene; gestures are recognized without a level in play.
        BootScene scene = Scenes.Boot();
        List<InputAction> actions = new List<InputAction>();
        EventManager.OnInputEvent += actions.Add;
        Vector2 centre = new Vector2(640f, 360f);
        // Touch moves in seven samples from the centre to the centre plus travel, one frame each,
        // and is then released.
        Action<Vector2> swipe = travel =>
        {
            for (int i = 0; i <= 6; i++)
            {
                Host.SetTouches(centre + travel * (i / 6f));
                Host.Step();
            }
            Host.SetTouches();
            Host.Advance(0.2f); // quick: within the tap interval
        };
        // Each tap is one touched frame and one released frame. The wait after each group
        // separates one group of taps from the next.
        Action<int> taps = count =>
        {
            for (int i = 0; i < count; i++)
            {
                Host.SetTouches(centre);
                Host.Step();
                Host.SetTouches();
                Host.Step();
            }
            Host.Advance(0.5f);
        };

        // Seven gestures yield five actions. The 10-pixel swipe and the single tap produce
        // nothing, a positive y travel maps to JUMP, and the double tap maps to ACTIVATE.
        swipe(new Vector2(-10f, 0f));
        swipe(new Vector2(-150f, 0f));
        swipe(new Vector2(150f, 0f));
        swipe(new Vector2(0f, 150f));
        swipe(new Vector2(0f, -150f));
        taps(1);
        taps(2);
        Assert.Equal(new[] { InputAction.LEFT, InputAction.RIGHT, InputAction.JUMP, InputAction.SLIDE, InputAction.ACTIVATE }, actions);

        // With a minimum velocity the quick swipe still passes, and a slow drag as long does not.
        foreach (SwipeGesture gesture in scene.Managers.GetComponents<SwipeGesture>()) gesture.m_minVelocity = 500f;
        actions.Clear();
        swipe(new Vector2(-150f, 0f));
        // Covers the same 150 pixels over 49 frames instead of 7, so its speed falls below the 500
        // minimum.
        for (int i = 0; i <= 48; i++)
        {
            Host.SetTouches(centre + new Vector2(150f * i / 48f, 0f));
            Host.Step();
        }
        Host.SetTouches();
        Host.Advance(0.5f);
        Assert.Equal(new[] { InputAction.LEFT }, actions);
    }

    // Job 13 ---------------------------------------------------------------------------------

    [Fact]
    public void CoinsBadgesAndLifeOrbsGoToScoreStarsAndInventory()
    {
        // Gems are set to be worth 5 each.
        BootScene scene = Play(Chunk("<coin position=\"0,4\" end=\"0,8\" steps=\"3\"/><badge position=\"0,11\"/><badge position=\"0,13\"/><lifeorb position=\"0,16\"/>"),
            () => Edit(c => c["player"]["score"]["gems"]["value"] = 5));
        Player player = scene.Player;
        RunTo(player, 19f);
        // Three arc coins at 5 each give a score of 15, and the two badges and one life orb are
        // counted apart from the score.
        Assert.Equal(3, player.Score.GemsCollected);
        Assert.Equal(15, player.Score.Score);
        Assert.Equal(2, scene.Level.Badges);
        Assert.Equal(1, player.Inventory.ItemCount(PickupTypes.LIFEORB));

        RunTo(player, 39f);
        // The chunk's repeat at z 20 takes gems to 6 and orbs to 2, while badges reach 3.
        Assert.Equal(6, player.Score.GemsCollected);
        Assert.Equal(3, scene.Level.Badges);
        Assert.Equal(2, player.Inventory.ItemCount(PickupTypes.LIFEORB));

        // Selecting the level again clears gems and badges, but the inventory keeps its life orbs.
        EventManager.RaiseLevelSelected("world1/level1");
        Assert.Equal(0, player.Score.GemsCollected);
        Assert.Equal(0, scene.Level.Badges);
        Assert.Equal(2, player.Inventory.ItemCount(PickupTypes.LIFEORB));
    }

    [Fact]
    public void MagnetPullsSideLaneCoinsOnlyWithinItsRange()
    {
        // Grassy40 terrain keeps the only coin copy in range at lane 1, z 14. The second goal
        // counts magnet pickups.
        BootScene scene = Play(Chunk("<magnet position=\"0,2\"/><coin position=\"1,14\"/>", "Terrain/Grassy40"), null,
            "[{\"type\":\"distance\",\"target\":1000},{\"type\":\"collection\",\"item\":\"magnet\",\"target\":1}]");
        Player player = scene.Player;
        RunTo(player, 9.5f);
        Assert.True(scene.Level.WinConditions[1].Complete);
        // At z 9.5 the coin, 4.5 ahead in the side lane, is still in place, so the magnet does not
        // reach that far.
        Assert.Contains(Live<PickupCoin>(), c => c.transform.position == new Vector3(1f, 1f, 14f));
        Transform icon = scene.UIRoot.transform.Find("GameScreen/HUD/Powerups/PowerupMagnet");
        Assert.Equal(1f, icon.GetComponent<UISprite>().alpha);
        Assert.Equal(Vector3.zero, icon.localPosition);

        // The gem arrives while the runner is between z 10 and 13 and still in lane 0, so the
        // magnet pulled the coin in.
        Assert.True(Host.StepUntil(() => player.Score.GemsCollected == 1, 1f));
        Assert.InRange(player.transform.position.z, 10f, 13f);
        Assert.Equal(0f, player.transform.position.x);
    }

    [Fact]
    public void MultiplierDoublesGemsAndARepeatRefreshesItInsteadOfStacking()
    {
        // A multiplier value of 1 doubles gems. The second pickup at z 6 falls inside the first
        // one's duration.
        BootScene scene = Play(Chunk("<multiplier position=\"0,2\"/><multiplier position=\"0,6\"/><coin position=\"0,12\"/><coin position=\"0,30\"/>", "Terrain/Grassy40"),
            () => Powerup("multiplier", "{\"duration\":1,\"value\":1}"));
        Player player = scene.Player;
        UISprite icon = scene.UIRoot.transform.Find("GameScreen/HUD/Powerups/PowerupMultiplier").GetComponent<UISprite>();
        RunTo(player, 13f);
        // The single coin at z 12 counts as 2, so the multiplier is still active and was not
        // applied twice.
        Assert.Equal(2, player.Score.GemsCollected);
        Assert.Equal(2, player.Score.Score);
        Assert.Equal(1f, icon.alpha);

        RunTo(player, 31f);
        // By z 30 the multiplier has ended: that coin adds 1 and the icon is hidden.
        Assert.Equal(3, player.Score.GemsCollected);
        Assert.Equal(3, player.Score.Score);
        Assert.Equal(0f, icon.alpha);
    }

    [Fact]
    public void AnIconSignallingItsEndKeepsItsRowFromTheNextPowerupsIcon()
    {
        BootScene scene = Play(Chunk("<multiplier position=\"0,2\"/><magnet position=\"0,17\"/>", "Terrain/Grassy40"),
            () => Powerup("multiplier", "{\"duration\":2,\"value\":1}"));
        PowerupMultiplier multiplier = null;
        bool signalling = false;
        EventManager.OnMultiplierPowerupStarted += m => multiplier = m;
        // Records whether the multiplier is still active but signalling its end when the magnet
        // starts.
        EventManager.OnMagnetPowerupStarted += m => signalling = multiplier.Active && multiplier.Signal;
        RunTo(scene.Player, 18f);
        Assert.True(signalling);
        Transform icons = scene.UIRoot.transform.Find("GameScreen/HUD/Powerups");
        Assert.Equal(Vector3.zero, icons.Find("PowerupMultiplier").localPosition);
        // The ending multiplier keeps row 0, so the magnet icon takes the next row 140 up.
        Assert.Equal(new Vector3(0f, 140f, 0f), icons.Find("PowerupMagnet").localPosition);
    }

    [Fact]
    public void ARestartEndsARunningMultiplier()
    {
        BootScene scene = Play(Chunk("<coin position=\"0,4\"/><multiplier position=\"0,6\"/>"),
            () => Powerup("multiplier", "{\"duration\":10,\"value\":2}"));
        Player player = scene.Player;
        RunTo(player, 7f);
        // A value of 2 makes the multiplier 3, matching value 1 giving double.
        Assert.Equal(3, player.Score.Multiplier);
        Host.PressKey(KeyCode.Escape);
        Host.Step();
        Assert.True(Host.Click(scene.UIRoot.transform.Find("GameScreen/PauseDialog/ButtonRestart").gameObject));
        // After restarting from the pause dialog, the coin at z 4 must score 1, which proves the
        // multiplier ended with the restart.
        Scenes.StartFromBriefing(scene, 5f);
        RunTo(player, 5f);
        Assert.Equal(1, player.Score.Score);
    }

    [Fact]
    public void TimewarpMakesTheRunnerGiantForItsDuration()
    {
        // The magnet is taken first, so the timewarp icon goes to the second row.
        BootScene scene = Play(Chunk("<magnet position=\"0,2\"/><timewarp position=\"0,6\"/>", "Terrain/Grassy40"),
            () => Powerup("timewarp", "{\"duration\":1,\"speed\":16,\"side-speed\":14}"));
        Player player = scene.Player;
        Assert.True(Host.StepUntil(() => player.IsGiant, 2f));
        Assert.InRange(player.transform.position.z, 5f, 7f);
        Host.Advance(0.6f);
        // While giant, the runner has scale 2 and runs at the configured speed of 16.
        Assert.Equal(new Vector3(2f, 2f, 2f), player.transform.localScale);
        Assert.Equal(16f, player.Velocity);
        Transform icon = scene.UIRoot.transform.Find("GameScreen/HUD/Powerups/PowerupTimewarp");
        Assert.Equal(1f, icon.GetComponent<UISprite>().alpha);
        Assert.Equal(new Vector3(0f, 140f, 0f), icon.localPosition);

        Assert.True(Host.StepUntil(() => !player.IsGiant, 2f));
        Assert.Equal(Vector3.one, player.transform.localScale);
        Host.Step();
        // One frame after the timewarp ends, speed is back near the normal 8.
        Assert.InRange(player.Velocity, 8f, 8.5f);
    }

    [Fact]
    public void TeleporterLiftsTheRunnerAndCarriesItForward()
    {
        BootScene scene = Play(Chunk("<teleporter position=\"0,4\"/>", "Terrain/Grassy40"),
            () => Powerup("teleporter", "{\"distance\":30,\"speed\":60}"));
        Player player = scene.Player;
        Renderer model = player.GetComponentInChildren<Renderer>();
        // Hiding the model marks the start of the teleport, and the teleporter is held in the
        // inventory.
        Assert.True(Host.StepUntil(() => !model.enabled, 2f));
        Assert.True(player.Inventory.HasItem(PickupTypes.TELEPORTER));
        float start = player.transform.position.z;
        Assert.True(Host.StepUntil(() => player.transform.position.y >= 2.2f, 1f));
        // The runner first rises to height 2.2 without moving forward.
        Assert.Equal(start, player.transform.position.z, 3);

        Assert.True(Host.StepUntil(() => model.enabled, 2f));
        // It reappears 30 to 32 further on, with Distance matching its z, and then comes down to
        // the ground.
        Assert.InRange(player.transform.position.z - start, 30f, 32f);
        Assert.Equal(player.transform.position.z, player.Distance, 1);
        Assert.True(Host.StepUntil(() => player.transform.position.y == 0f, 1f));
    }

    // Job 23 ---------------------------------------------------------------------------------

    [Fact]
    public void CameraEasesIntoEachStatesPoseAndTheSkyboxCameraTurnsWithIt()
    {
        BootScene.LevelPrefabs();
        Scenes.TestLevel(Chunk("<trampoline position=\"0,30\"/>", "Terrain/Grassy40"), Far);
        BootScene scene = Scenes.Boot();
        Camera main = Camera.main;
        // Field of view is 50 before play. It then eases to the run pose (44.5, z -2, pitch 5.75)
        // over about one second.
        Assert.Equal(50f, main.fieldOfView);
        Scenes.PlayLevel(scene);
        Host.Advance(0.5f);
        Assert.InRange(main.fieldOfView, 44.6f, 46f);
        Host.Advance(0.6f);
        Assert.Equal(44.5f, main.fieldOfView);
        Assert.Equal(-2f, main.transform.localPosition.z);
        Assert.Equal(5.75f, main.transform.localRotation.eulerAngles.x, 3);

        Host.PressKey(KeyCode.DownArrow);
        Host.Advance(0.3f);
        // Sliding poses the camera at z -1.8 and pitch 4. The trampoline at z 30 then brings the
        // launch pose of z -2.6 and field of view 50.
        Assert.Equal(-1.8f, main.transform.localPosition.z);
        Assert.Equal(4f, main.transform.localRotation.eulerAngles.x, 3);
        Assert.True(Host.StepUntil(() => main.transform.localPosition.z == -2.6f, 3f));
        Assert.Equal(50f, main.fieldOfView);
        Assert.InRange(scene.Player.transform.position.z, 30f, 34f);

        Transform sky = scene.Root.transform.Find("SkyboxCamera");
        // The skybox camera copies the main camera's rotation.
        Assert.Equal(main.transform.rotation, sky.rotation);
        Assert.True(RenderSettings.fog);
        Assert.False(scene.Root.transform.Find("IntroCamera").GetComponent<Camera>().enabled);
    }

    [Fact]
    public void TheGiraffePoseUnderACameraHintHoldsUntilTheSlideEnds()
    {
        BootScene scene = Play(Chunk(""));
        // Collider on the CameraHint layer, 3 wide and 3 high, covering z 0 to 200 around the
        // runner's lane.
        GameObject hint = new GameObject("CameraHint");
        hint.layer = LayerMask.NameToLayer("CameraHint");
        BoxCollider area = hint.AddComponent<BoxCollider>();
        area.center = new Vector3(0f, 0f, 100f);
        area.size = new Vector3(3f, 3f, 200f);
        Camera main = Camera.main;
        Host.Advance(1.2f);
        Host.PressKey(KeyCode.DownArrow);
        Host.Advance(0.3f);
        // Sliding inside the hint gives field of view 48.
        Assert.Equal(48f, main.fieldOfView);
        PlayerJumpHandler jump = scene.Player.GetComponent<PlayerJumpHandler>();
        Assert.True(Host.StepUntil(() => !jump.Sliding, 1f));
        Host.Step();
        Host.Step();
        // Two frames after the slide ends, the field of view is already moving back.
        Assert.True(main.fieldOfView < 48f); // back toward the run pose as soon as the runner stands
    }

    [Fact]
    public void ALaunchedRunnerLandingOnGroundWithoutAnEntityBringsTheCameraBackToRun()
    {
        BootScene.LevelPrefabs();
        Scenes.TestLevel(Chunk("<trampoline position=\"0,10\" speed=\"10\"/>", "Terrain/Grassy40"), Far);
        BootScene scene = Scenes.Boot();
        // Platform box whose top lies at height 0.2 and which runs from z 16 to 1000, just past
        // the trampoline at z 10. It is built before play starts.
        GameObject bridge = new GameObject("Bridge");
        bridge.layer = BootScene.Platform;
        BoxCollider top = bridge.AddComponent<BoxCollider>();
        top.center = new Vector3(0f, 0.1f, 508f);
        top.size = new Vector3(3f, 0.2f, 984f);
        Scenes.PlayLevel(scene);
        Camera main = Camera.main;
        // Launch pose first, then back to the run pose after landing.
        Assert.True(Host.StepUntil(() => main.transform.localPosition.z == -2.6f, 3f));
        Assert.True(Host.StepUntil(() => main.transform.localPosition.z == -2f, 2f));
        // Landing on the bridge gives no ground entity, yet the runner stands at its top, y 0.2.
        Assert.Null(scene.Player.GroundObject);
        Assert.Equal(0.2f, scene.Player.transform.position.y, 3);
    }

    [Fact]
    public void SlidingThroughACrystalShakesTheCameraPastTheSlide()
    {
        // A crystal at z 10, which the runner reaches sliding from z 6.
        BootScene scene = Play(Chunk("<crystal position=\"0,10\"/>"));
        Transform shake = Camera.main.transform.parent;
        bool broken = false;
        EventManager.OnObjectBroken += o => broken = true;
        RunTo(scene.Player, 6f);
        Host.PressKey(KeyCode.DownArrow);
        Assert.True(Host.StepUntil(() => broken, 1f));
        // Jumping ends the slide at once, but the shake on the camera's parent outlasts it and is
        // gone within 0.5.
        Host.PressKey(KeyCode.UpArrow);
        Host.Advance(0.05f);
        Assert.False(scene.Player.GetComponent<PlayerJumpHandler>().Sliding);
        Assert.NotEqual(Vector3.zero, shake.localPosition);
        Host.Advance(0.5f);
        Assert.Equal(Vector3.zero, shake.localPosition);
    }
}
