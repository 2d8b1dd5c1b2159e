/*
 * Integration tests that boot the game scene, play a level through to its end, and check how the
 * run concludes. Each test builds a level with Play or loads one with Boot. Boot subscribes
 * handlers that store the last crash in m_crash and m_crashZ and append clip and outro events to
 * m_log, which the helpers below share. The test then steps the simulated Host clock until a
 * condition holds, presses keys or clicks UI under GameScreen, and asserts on the player, the
 * level conclusion, dialogs, saved progress and the GameOps.Reported analytics. Restarted runs
 * depend on Briefing clearing m_log before StartRun waits for a new "start".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>How a run ends: obstacles, the win and lose outros with the results, revive, pause, tutorial, analytics.</summary>
public class OutcomeTests : GameTest
{
    /// <summary>
    /// Default win goal: a single distance goal of 300. The analytics test reads this 300 back as
    /// goal_target_0.
    /// </summary>
    private const string Far = "[{\"type\":\"distance\",\"target\":300}]";
    /// <summary>
    /// Set by Boot, so P and L are only usable after Play or Boot. They read through the scene each
    /// time, so after Next L is the newly loaded level.
    /// </summary>
    private BootScene S;
    private Player P { get { return S.Player; } }
    private Level L { get { return S.Level; } }
    /// <summary>
    /// Filled only by the handlers added in Boot and emptied only by Briefing, so between those
    /// calls it holds every earlier run's entries as well.
    /// </summary>
    private readonly List<string> m_log = new List<string>();
    /// <summary>
    /// Null until the first crash and overwritten by each later one. A test sets it back to null
    /// when it needs to wait for a second crash.
    /// </summary>
    private CollideableBase m_crash;
    private float m_crashZ;

    /// <summary>world1/level1 made of chunk A (40 long, at z 0, 40, ...) holding the entities, played up to its start.</summary>
    private void Play(string entities, string win = Far, string limits = "[{\"type\":\"time\",\"target\":120}]")
    {
        // The entities go inside chunk A's markup, and win and limits are JSON arrays of goal
        // objects, one object per goal.
        Scenes.TestLevel("<Chunk id=\"A\" terrain=\"Terrain/Grassy40\">" + entities + "</Chunk>", win, limits);
        Boot("world1/level1");
    }

    /// <summary>
    /// The handlers are added after the scene boots but before PlayLevel, so the first run's start
    /// and outro events already reach m_log.
    /// </summary>
    private void Boot(string level)
    {
        BootScene.LevelPrefabs();
        S = Scenes.Boot();
        // Records the object hit and the player's z at that moment, so tests can check both the
        // obstacle's type and where the runner stopped.
        EventManager.OnPlayerCrashed += (p, o) => { m_crash = o; m_crashZ = p.transform.position.z; };
        EventManager.OnLevelStarted += l => m_log.Add("start");
        EventManager.OnLevelOutroStarted += l => m_log.Add("outro " + l.Conclusion);
        // "run" is left out so the log holds only the other clips; "win1" is logged as "win" so
        // expected sequences can use the short name.
        EventManager.OnPlayerAnimationStarted += clip => { if (clip != "run") m_log.Add(clip == "win1" ? "win" : clip); };
        EventManager.OnPlayerAnimationOutroEnded += () => m_log.Add("outro animation ended");
        EventManager.OnLevelOutroWinEnded += l => m_log.Add("exit");
        EventManager.OnLevelOutroEnded += l => m_log.Add("complete");
        Scenes.PlayLevel(S, level);
    }

    /// <summary>Waits for the level's briefing to show again.</summary>
    private void Briefing()
    {
        // Clearing first means the previous run's "start" cannot satisfy StartRun and cannot shift
        // where Outro begins.
        m_log.Clear();
        Assert.True(Host.StepUntil(() => Ui("ObjectivesDialog").activeSelf, 5f));
        Host.Advance(1f);
    }

    private void StartRun()
    {
        Host.PressKey(KeyCode.Space);
        // Waits up to 10 s for a fresh "start"; this only works because Briefing cleared the log
        // before it.
        Assert.True(Host.StepUntil(() => m_log.Contains("start"), 10f));
    }

    /// <summary>
    /// Transform.Find returns null for a path that does not exist, so a wrong path throws here and
    /// fails the test instead of passing silently.
    /// </summary>
    private GameObject Ui(string path) { return S.UIRoot.transform.Find("GameScreen/" + path).gameObject; }
    private void Click(string path) { Assert.True(Host.Click(Ui(path))); }
    private void Key(KeyCode key) { Host.PressKey(key); Host.Step(); }
    /// <summary>
    /// True once the player's z reaches z within 10 simulated seconds, false on timeout, which is
    /// why callers wrap it in Assert.True.
    /// </summary>
    private bool RunTo(float z) { return Host.StepUntil(() => P.transform.position.z >= z, 10f); }
    private bool Results() { return Host.StepUntil(() => Ui("EndDialog").activeSelf, 12f); }
    /// <summary>
    /// Rows list the win goals first and the limits after them; with two goals and one limit, row 3
    /// is the time limit.
    /// </summary>
    private LevelObjectiveDisplay Result(int i) { return Ui("EndDialog/Objective" + i).GetComponent<LevelObjectiveDisplay>(); }
    private static LevelData Progress(string path) { return WorldManager.GetLevelDataByPath(path); }
    /// <summary>The player's clips and the level's outro events since the run started.</summary>
    private string[] Outro() { return m_log.SkipWhile(e => e != "start").Skip(1).ToArray(); }
    /// <summary>
    /// Takes the most recent report with that name; LINQ's Last throws if no such report exists.
    /// </summary>
    private static object[] Reported(string name) { return GameOps.Reported.Last(r => r.Name == name).Args; }

    /// <summary>The live entity of the kind nearest the start, e.g. the one in the first chunk.</summary>
    private static T Live<T>() where T : GameEntity
    {
        // Only living entities count, and the lowest z wins. With rock aliens at 36 and 38, this
        // returns the one at 36; First throws if none is alive.
        return UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>().Where(e => e.Alive).OrderBy(e => e.transform.position.z).First();
    }

    // Job 14: obstacles -------------------------------------------------------------------------

    [Fact]
    public void ATallWallStopsTheRunnerAndWithoutALifeOrbTheRunGoesStraightToTheLoseOutro()
    {
        Play("<wall position=\"0,30\"/>");
        bool revive = false;
        EventManager.OnReviveSequenceStarted += l => revive = true;

        // The wall sits at z 30 in the first chunk.
        Assert.True(Host.StepUntil(() => m_crash != null, 10f));
        Assert.IsType<Wall>(m_crash);
        Assert.InRange(m_crashZ, 29f, 29.75f); // short of the wall's face
        // The game clock is stopped from the moment of the crash.
        Assert.Equal(0f, Game.localTimeScale);
        Assert.True(Results());
        // With no life orb picked up, no revive sequence starts at all.
        Assert.False(revive);
        Assert.Equal(LevelConclusion.CRASH, L.Conclusion);
        Assert.Equal(new[] { "death static", "outro CRASH", "outro animation ended", "complete" }, Outro());
    }

    [Fact]
    public void SlidingBreaksACrystalAndAGiantCrushesARock()
    {
        // Crystal at 12, a timewarp at 18, and a low rock at 32.
        Play("<crystal position=\"0,12\"/><timewarp position=\"0,18\"/><rock position=\"0,32\"/>");
        List<CollideableBase> broken = new List<CollideableBase>();
        EventManager.OnObjectBroken += o => broken.Add(o);

        Assert.True(RunTo(9f));
        // Sliding begins at z 9, three units before the crystal, so the runner breaks it instead
        // of crashing.
        Host.PressKey(KeyCode.DownArrow);
        Assert.True(RunTo(15f));
        // Exactly one object has broken by z 15.
        Assert.IsType<BreakableCrystal>(Assert.Single(broken));
        Assert.True(RunTo(35f));
        Assert.Null(m_crash);
        Assert.IsType<MineralRock>(broken[1]);
        Assert.True(broken[1].Disabled);
        // The test expects the runner to be giant after passing the timewarp at 18, and the rock
        // at 32 to be broken rather than crashed into.
        Assert.True(P.IsGiant);
    }

    [Fact]
    public void TheRunnerRunsUpARampAndATrampolineLaunchesItOntoAnElevatedPlatform()
    {
        // Ramp at 9, trampoline at 20 with launch speed 10, and a platform at 26.
        Play("<elephant position=\"0,9\" ramp=\"true\"/><trampoline position=\"0,20\" speed=\"10\"/><platform position=\"0,26\"/>");

        float top = 0f;
        // The highest y is tracked on every step, so a brief throw would still raise the recorded
        // peak.
        Assert.True(Host.StepUntil(() => { top = Mathf.Max(top, P.transform.position.y); return P.transform.position.z >= 9f; }, 5f));
        Assert.InRange(top, 0.1f, 0.3f); // up the ramp, not thrown
        Assert.True(Host.StepUntil(() => { top = Mathf.Max(top, P.transform.position.y); return P.transform.position.z >= 33f; }, 5f));
        Assert.True(top > 2f); // a jump reaches 0.9
        Assert.IsType<ElevatedPlatform>(P.GroundObject);
        // The runner ends standing on the platform at height 0.5, compared to three decimals.
        Assert.Equal(0.5f, P.transform.position.y, 3);
        Assert.Null(m_crash);
    }

    [Fact]
    public void AliensZitsAndHoveringPlatformsMoveOnTheirOwn()
    {
        // Two aliens head to z 30 with wake radius 12, one of them with speed 0. A worm heads from
        // 38 to 18, a deer has speed 1, a zit erupts every 0.3 s for 0.3 s, and a platform loops
        // between z 4 and 6.
        Play("<rockalien position=\"-1,36\" target=\"-1,30\" speed=\"6\" radius=\"12\"/><rockalien position=\"1,38\" target=\"1,30\" speed=\"0\" radius=\"12\"/><worm position=\"1,38\" target=\"1,18\" speed=\"1\"/>" +
             "<deer position=\"1,30\" speed=\"1\"/><zit position=\"-1,10\" interval=\"0.3\" duration=\"0.3\"/>" +
             "<hover position=\"-1,4\" target=\"-1,6\" speed=\"4\" interval=\"0.1\" loop=\"true\"/>");
        RockAlien alien = Live<RockAlien>();
        WormAlien worm = Live<WormAlien>();
        DeerAlien deer = Live<DeerAlien>();
        EruptingZit zit = Live<EruptingZit>();
        HoverPlatform hover = Live<HoverPlatform>();
        // Start positions are taken before stepping, so the later range checks measure how far
        // each entity has moved.
        float wormZ = worm.transform.position.z, deerZ = deer.transform.position.z, wokeAt = -1f;
        HashSet<float> heights = new HashSet<float>(), hoverZ = new HashSet<float>();

        // Each step samples the zit's collider height and the platform's z, and notes the player's
        // z on the first step the alien leaves 36. The loop ends when the alien reaches its target
        // of 30.
        Assert.True(Host.StepUntil(() =>
        {
            heights.Add(((BoxCollider)zit.collider).size.y);
            hoverZ.Add(hover.transform.position.z);
            if (wokeAt < 0f && alien.transform.position.z < 36f) wokeAt = P.transform.position.z;
            return alien.transform.position.z < 30.001f;
        }, 8f));
        // The alien is at 36, so a radius of 12 puts the waking point at z 24.
        Assert.InRange(wokeAt, 24f, 25f); // within 12 of the alien
        Assert.Equal(-1f, alien.transform.position.x, 3);
        RockAlien still = UnityEngine.Object.FindObjectsOfType(typeof(RockAlien)).Cast<RockAlien>().Where(a => a.Alive && a.Speed == 0f).OrderBy(a => a.transform.position.z).First();
        Assert.Equal(new Vector3(1f, 0f, 38f), still.transform.position); // woken, but without speed it stays
        // Both the resting and the erupted heights must have been seen.
        Assert.Equal(new HashSet<float> { 1f, 3f }, heights);
        Assert.Contains(4f, hoverZ);
        Assert.Contains(6f, hoverZ);
        // The worm must have moved at least 2 toward 18 without arriving.
        Assert.InRange(worm.transform.position.z, 18.1f, wormZ - 2f);
        // The deer has no target and must have moved at least 2 toward lower z.
        Assert.InRange(deer.transform.position.z, 0f, deerZ - 2f);
        Assert.Null(m_crash);
    }

    // Job 15: level end -------------------------------------------------------------------------

    [Fact]
    public void WinningAllGoalsRunsTheOutroTicksAndStarsTheResultsSavesProgressAndNextBriefsTheNextLevel()
    {
        // The level is won only when the runner has covered 30 and collected one life orb; the orb
        // sits at 36.
        Play("<badge position=\"0,10\"/><badge position=\"0,20\"/><lifeorb position=\"0,36\"/>",
             "[{\"type\":\"distance\",\"target\":30},{\"type\":\"collection\",\"item\":\"lifeorb\",\"target\":1}]");

        Assert.True(RunTo(34f));
        // At z 34 the distance goal is met but the orb is still ahead, so the outro must not have
        // started.
        Assert.DoesNotContain("outro WIN", m_log); // the distance alone does not win
        Assert.True(Results());
        Assert.Equal(LevelConclusion.WIN, L.Conclusion);
        Assert.Equal(new[] { "win", "outro WIN", "up", "exit", "outro animation ended", "complete" }, Outro());
        Assert.Equal(1f, ((IntroOverlay)UnityEngine.Object.FindObjectOfType(typeof(IntroOverlay))).GetComponent<UISprite>().alpha);

        Func<int, float> star = i => Ui("EndDialog/Star" + i).GetComponent<UITweener>().tweenFactor;
        // Star 1 has not begun its tween when the results first appear.
        Assert.Equal(0f, star(1));
        Assert.True(Host.StepUntil(() => star(2) >= 1f, 3f)); // the stars play one by one after the objectives
        Assert.Equal(1f, star(1));
        // Two stars are earned, so star 3 stays hidden, and the save below stores 2.
        Assert.False(Ui("EndDialog/Star3").activeSelf);
        Assert.True(Result(1).CheckStatus && Result(2).CheckStatus && Result(3).CheckStatus); // both goals, time limit kept
        Assert.Equal("Objective_Check", Ui("EndDialog/Objective3/SpriteResult").GetComponent<UISprite>().spriteName);
        Assert.True(Ui("EndDialog/ButtonNextLevel").GetComponent<UIImageButton>().isEnabled);

        Click("EndDialog/ButtonNextLevel");
        Assert.True(Host.StepUntil(() => L.LevelPath == "world1/level2" && Ui("ObjectivesDialog").activeSelf, 5f));
        Assert.Equal("Gem Hunter", Ui("ObjectivesDialog/LabelLevel").GetComponent<UILabel>().text);
        PlayerProfile.Load(); // what the next start reads
        Assert.Equal(LevelLockState.COMPLETE, Progress("world1/level1").LockState);
        Assert.Equal(2, Progress("world1/level1").Stars);
        Assert.Equal(LevelLockState.UNLOCKED, Progress("world1/level2").LockState);
    }

    [Theory]
    [InlineData("ButtonNextLevel")]
    [InlineData("Space")]
    public void WinningAWorldsLastLevelUnlocksTheNextWorldAndNextGoesToTheWorldSelect(string next)
    {
        // Level 3's win goal is replaced by a 0.5 s time goal, so that run wins almost at once.
        Scenes.Config(c => c["game"]["levels"]["world1/level3"]["win"] = System.Text.Json.Nodes.JsonNode.Parse("[{\"type\":\"time\",\"target\":0.5}]"));
        Boot("world1/level3");

        Assert.True(Results());
        // The theory runs once with the Space key and once with a click on Next.
        if (next == "Space") Key(KeyCode.Space); else Click("EndDialog/" + next);
        Assert.True(Host.StepUntil(() => S.Menu.GetCurrentScreen() is WorldSelectScreen, 3f));
        Assert.Equal(LevelLockState.COMPLETE, Progress("world1/level3").LockState);
        Assert.False(WorldManager.GetWorldById("world2").Locked);
        Assert.Equal(LevelLockState.UNLOCKED, Progress("world2/level1").LockState);
        // Only the following world unlocks; world3 stays locked.
        Assert.True(WorldManager.GetWorldById("world3").Locked);
    }

    [Fact]
    public void AnyLimitLosesWithoutProgressAndNextIsOfferedOnlyForACompletedLevel()
    {
        // There are two time limits, and the 1 s one runs out first, ending the run as a loss.
        Play("", Far, "[{\"type\":\"time\",\"target\":100},{\"type\":\"time\",\"target\":1}]");

        Assert.True(Results());
        Assert.Equal(LevelConclusion.LOSE, L.Conclusion);
        Assert.Equal(new[] { "lose", "outro LOSE", "outro animation ended", "complete" }, Outro());
        // The objective rows fill in over time, so the test waits for the last row's result
        // sprite.
        Assert.True(Host.StepUntil(() => Ui("EndDialog/Objective3/SpriteResult").activeSelf, 3f));
        Assert.Equal(new[] { false, true, false }, new[] { 1, 2, 3 }.Select(i => Result(i).CheckStatus)); // distance short, 100 s kept, 1 s run out
        Assert.Equal("Objective_Cross", Ui("EndDialog/Objective3/SpriteResult").GetComponent<UISprite>().spriteName);
        Assert.False(Ui("EndDialog/Star1").activeSelf);
        Assert.False(Ui("EndDialog/ButtonNextLevel").GetComponent<UIImageButton>().isEnabled);

        Click("EndDialog/ButtonRestart");
        Briefing();
        StartRun();
        Assert.Equal("world1/level1", L.LevelPath);
        Assert.Equal(LevelLockState.UNLOCKED, Progress("world1/level1").LockState);
        Assert.Equal(LevelLockState.LOCKED, Progress("world1/level2").LockState);

        // Marks the level complete during the retry, which again runs into the 1 s limit; the lock
        // state alone enables Next.
        Progress("world1/level1").LockState = LevelLockState.COMPLETE; // as an earlier win left it
        Assert.True(Results());
        Assert.True(Ui("EndDialog/ButtonNextLevel").GetComponent<UIImageButton>().isEnabled);
    }

    [Fact]
    public void WinAndLimitReachedInTheSameFrameWin()
    {
        // The win goal and the limit are both 1 s, so both are met on the same frame.
        Play("", "[{\"type\":\"time\",\"target\":1}]", "[{\"type\":\"time\",\"target\":1}]");

        Assert.True(Host.StepUntil(() => m_log.Any(e => e.StartsWith("outro")), 3f));
        Assert.Equal(LevelConclusion.WIN, L.Conclusion);
        // Only one outro starts, and it is the win.
        Assert.Equal(new[] { "outro WIN" }, m_log.Where(e => e.StartsWith("outro ")));
        Assert.True(Results());
        Assert.True(Ui("EndDialog/ButtonNextLevel").GetComponent<UIImageButton>().isEnabled);
    }

    // Job 16: revive ----------------------------------------------------------------------------

    private const string OrbThenWall = "<lifeorb position=\"0,10\"/><wall position=\"0,30\"/>";

    [Fact]
    public void ACrashWithALifeOrbOffersAReviveThatUsesTheOrbAndRunsOnFromTheChunkEnd()
    {
        Play(OrbThenWall);

        Assert.True(Host.StepUntil(() => m_crash != null, 10f));
        Assert.True(Ui("ReviveDialog").activeSelf);
        Assert.Equal("1", Ui("ReviveDialog/LabelRevives").GetComponent<UILabel>().text);
        Host.Advance(2.5f);
        // The timeout is the fraction left: 1 − 2.5/10 = 0.75.
        Assert.InRange(L.ReviveTimeout, 0.74f, 0.76f); // 2.5 of 10 s gone
        Assert.Equal(L.ReviveTimeout, Ui("ReviveDialog/ProgressRevive").GetComponent<UISlider>().value, 2);

        Click("ReviveDialog/ButtonRevive");
        Assert.Equal(0, P.Inventory.ItemCount(PickupTypes.LIFEORB));
        // Chunk A spans 0 to 40 and the crash was near 29, so the runner restarts at 40 − 5 = 35.
        Assert.Equal(35f, P.transform.position.z); // 5 before the end of the chunk it crashed in
        Assert.Equal(new object[] { "level", 1, "accepted", true }, Reported("level_revive_decision"));
        Assert.True(Host.StepUntil(() => !Ui("ReviveDialog").activeSelf, 1f));
        Assert.True(RunTo(38f));
        // The clock, stopped at the crash, runs normally again.
        Assert.Equal(1f, Game.localTimeScale);
        Assert.False(Ui("EndDialog").activeSelf);
    }

    [Fact]
    public void TheReviveOfferEndsInTheResultsKeepingTheOrbWhenItRunsOutAfterTenSecondsOrOnEscape()
    {
        Play(OrbThenWall);

        Assert.True(Host.StepUntil(() => m_crash != null, 10f));
        // 9.8 s after the crash the offer is still open; Results waits out the rest.
        Host.Advance(9.8f);
        Assert.False(Ui("EndDialog").activeSelf);
        Assert.True(Results());
        Assert.Equal(1, P.Inventory.ItemCount(PickupTypes.LIFEORB));
        Assert.Equal(LevelConclusion.CRASH, L.Conclusion);
        Assert.Equal(new object[] { "level", 1, "accepted", false }, Reported("level_revive_decision"));

        Click("EndDialog/ButtonRestart");
        Briefing();
        StartRun();
        // Cleared so the wait below detects the new run's crash and not the old one.
        m_crash = null;
        Assert.True(Host.StepUntil(() => m_crash != null, 10f));
        Key(KeyCode.Escape);
        Assert.True(Host.StepUntil(() => Ui("EndDialog").activeSelf, 1f));
        // The count is 2: the orb kept from the first run plus the one at z 10 picked up again.
        Assert.Equal(2, P.Inventory.ItemCount(PickupTypes.LIFEORB));
    }

    // Job 17: pause -----------------------------------------------------------------------------

    private void Paused(bool paused)
    {
        // The game flag, Unity's time scale and the pause dialog must all agree.
        Assert.Equal(paused, Game.paused);
        Assert.Equal(paused ? 0f : 1f, Time.timeScale);
        Assert.Equal(paused, Ui("PauseDialog").activeInHierarchy);
    }

    [Fact]
    public void PauseStopsTheRunUntilResumedAndRestartOrQuitAbortTheLevel()
    {
        Play("");
        WorldSelectScreen.lastSelectedWorld = "world1"; // the player came through the world select

        Click("HUD/ButtonPause");
        Paused(true);
        float z = P.transform.position.z;
        Host.Advance(0.5f);
        // The position does not change while paused, even though simulated time passes.
        Assert.Equal(z, P.transform.position.z);
        Click("PauseDialog/ButtonResume");
        Paused(false);
        Host.Advance(0.2f);
        Assert.True(P.transform.position.z > z);
        // Escape toggles pause both ways.
        Key(KeyCode.Escape);
        Paused(true);
        Key(KeyCode.Escape);
        Paused(false);
        // Losing application focus during play also pauses the game.
        Host.ApplicationPause(true);
        Paused(true);

        Click("PauseDialog/ButtonRestart");
        Briefing();
        Assert.Equal("True", Reported("LevelEnded").Last()); // is_quit
        Host.ApplicationPause(true); // only while playing, not during the briefing
        Paused(false);
        StartRun();
        Key(KeyCode.Escape);
        Click("PauseDialog/ButtonQuit");
        // Quit returns to the level select and ends the level as ABORT, with pause cleared.
        Assert.True(Host.StepUntil(() => S.Menu.GetCurrentScreen() is LevelSelectScreen, 2f));
        Assert.Equal(LevelConclusion.ABORT, L.Conclusion);
        Paused(false);
    }

    // Job 18: tutorial --------------------------------------------------------------------------

    [Fact]
    public void ATutorialChunkPausesOnItsHintUntilTheRightActionWhichTheRunnerThenDoes()
    {
        Boot("world1/level1"); // the shipped tutorial: T01_Jump from z 20, hint 6 into it
        bool jumped = false;
        EventManager.OnPlayerJumpStarted += p => jumped = true;

        Assert.True(Host.StepUntil(() => Game.paused, 10f));
        Assert.True(Game.tutorial);
        // The chunk starts at 20 and the hint is 6 into it, so the runner stops near z 26.
        Assert.InRange(P.transform.position.z, 26f, 26.5f);
        Assert.True(Ui("TutorialDialog/TutorialArrowUp").activeSelf);
        // A wrong action neither resumes the game nor makes the runner jump.
        Key(KeyCode.DownArrow);
        Host.Advance(0.5f);
        Assert.True(Game.paused && Ui("TutorialDialog/TutorialArrowUp").activeSelf);
        Assert.False(jumped);

        // The right key resumes play, closes the hint and performs the jump.
        Key(KeyCode.UpArrow);
        Assert.False(Game.paused || Game.tutorial);
        Assert.False(Ui("TutorialDialog").activeSelf);
        Assert.True(jumped);
        Assert.True(Host.StepUntil(() => P.transform.position.y > 0.5f, 0.5f));
    }

    // Job 22: analytics -------------------------------------------------------------------------

    [Fact]
    public void TheServiceHearsOfTheStartPowerupsCrashReviveDecisionAndEndWithTheGoalFigures()
    {
        // A life orb at 5, a magnet at 10, and a low rock at 30.
        Play("<lifeorb position=\"0,5\"/><magnet position=\"0,10\"/><rock position=\"0,30\"/>");
        WorldSelectScreen.lastSelectedWorld = "world1";
        Assert.Equal(new object[] { 1 }, Reported("LevelStarted"));

        Assert.True(Host.StepUntil(() => m_crash != null, 10f));
        object[] powerup = Reported("powerup_activated"), crash = Reported("player_crashed");
        // Reports are flat key/value arrays: a level number, then chunk_id and chunk_tile. The
        // tile value at index 5 is the z within the chunk, near the magnet at 10.
        Assert.Equal(new object[] { "level", 1, "chunk_id", "A", "chunk_tile" }, powerup.Take(5));
        Assert.InRange((double)powerup[5], 9.0, 10.0);
        Assert.Equal(new object[] { "powerup", "MAGNET" }, powerup.Skip(6));
        Assert.Equal(new object[] { "level", 1, "chunk_id", "A", "chunk_tile" }, crash.Take(5));
        Assert.InRange((double)crash[5], 29.0, 29.75);
        Assert.Equal(new object[] { "obstacle", "OBJECT_ROCK" }, crash.Skip(6));
        Assert.Contains("death stumble", m_log); // a low rock stumbles the runner

        Click("ReviveDialog/ButtonCancel");
        Assert.Equal(new object[] { "level", 1, "accepted", false }, Reported("level_revive_decision"));
        Assert.True(Results());
        Click("EndDialog/ButtonQuit");
        Assert.True(Host.StepUntil(() => S.Menu.GetCurrentScreen() is LevelSelectScreen, 2f));

        object[] end = Reported("LevelEnded");
        // The goal progress at index 9 is a fraction of 300: about 0.1 means roughly 29 units run,
        // which matches the crash at the rock.
        Assert.Equal(new object[] { 1, false, "level", 1, "goal_type_0", "DistanceGoal", "goal_target_0", 300.0, "goal_progress_0" }, end.Take(9));
        Assert.InRange((double)end[9], 0.09, 0.1);
        Assert.Equal(new object[] { "limit_type_0", "TimeGoal", "limit_target_0", 120.0, "limit_progress_0" }, end.Skip(10).Take(5));
        Assert.Equal(new object[] { "badges_collected", "0", "level_duration" }, end.Skip(16).Take(3));
        // The duration is reported as a string, so it is parsed with the invariant culture.
        Assert.InRange(double.Parse((string)end[19], CultureInfo.InvariantCulture), 3.0, 4.0);
        Assert.Equal(new object[] { "is_quit", "False" }, end.Skip(20));
    }
}
