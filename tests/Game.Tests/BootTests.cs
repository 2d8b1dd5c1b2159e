/*
 * Boot tests: each builds the boot scene, drives the engine clock through Host and checks the
 * game's statics, reported events and the profile in PlayerPrefs. BootToMenu is the shared way up
 * to the main menu. The profile tests write or save PlayerPrefs and then boot, with Restart
 * keeping only that file between the two boots.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1-3: the boot up to the main menu, the update-required stop, the profile.</summary>
public class BootTests : GameTest
{
    /// <summary>
    /// The PlayerPrefs key the profile is stored under; the unreadable-profile theory writes
    /// straight to it.
    /// </summary>
    private const string PROFILE_KEY = "tallezo_profile";

    private static BootScene BootToMenu()
    {
        BootScene scene = BootScene.Build();
        Assert.True(Host.StepUntil(() => scene.Menu.GetCurrentScreen() is MainMenuScreen));
        return scene;
    }

    [Fact]
    public void BootConfiguresTheGameAndHandsOverToTheMainMenuAfterTwoSeconds()
    {
        BootScene scene = BootScene.Build();
        // After one second the game has loaded but the loading screen is still current, because
        // the hand-over waits for two seconds of real time.
        Host.Advance(1f);
        Assert.True(Game.Loaded);
        Assert.IsType<LoadingScreen>(scene.Menu.GetCurrentScreen());

        Assert.True(Host.StepUntil(() => scene.Menu.GetCurrentScreen() is MainMenuScreen, 3f));
        Assert.True(Time.realtimeSinceStartup >= 2f);
        Assert.Equal(new[] { "game_first_launch", "game_opened" }, GameOps.Reported.Select(r => r.Name));
        Assert.Equal(6f, scene.Player.GetComponent<PlayerJumpHandler>().JumpImpulse);
        Assert.Equal(new[] { "world1", "world2", "world3" }, WorldManager.Worlds.Select(w => w.WorldId));
        Assert.True(scene.Managers.GetComponent<ChartboostHandler>().enabled);
        Assert.True(StoreManager.HasProduct("level_pack_01"));
    }

    [Fact]
    public void DeprecatedVersionShowsTheUpdateMessageAndStopsTheLoad()
    {
        Scenes.Config(c => c["deprecated"] = JsonNode.Parse("{\"status\":true,\"title\":\"New version\",\"message\":\"Get 1.1\"}"));
        BootScene scene = BootScene.Build();
        // Five seconds is well past the two-second hand-over, so a loading screen that is still
        // current here shows the load stopped.
        Host.Advance(5f);

        NativeAlert.Alert alert = Assert.Single(NativeAlert.Shown);
        Assert.Equal("New version", alert.Title);
        Assert.Equal("Get 1.1", alert.Message);
        Assert.False(Game.Loaded);
        Assert.IsType<LoadingScreen>(scene.Menu.GetCurrentScreen());
        Assert.Empty(WorldManager.Worlds);
    }

    [Fact]
    public void ProfileKeepsAudioLifeOrbsAndProgressForTheNextStart()
    {
        BootScene scene = BootToMenu();
        AudioManager.SoundEnabled = false;
        AudioManager.MusicEnabled = false;
        PickupLifeOrb orb = BootScene.Pickup<PickupLifeOrb>("Pickups/LifeOrb");
        EventManager.RaisePickupCollected(orb);
        WorldManager.WorldPurchased("level_pack_01");
        PlayerProfile.Save();

        Restart();
        bool created = false;
        // Restart clears static events, so this handler is attached after it and before the boot
        // it listens to; a saved profile must not raise it.
        EventManager.OnGameProfileCreated += () => created = true;
        scene = BootToMenu();

        Assert.False(created);
        Assert.False(AudioManager.SoundEnabled);
        Assert.False(AudioManager.MusicEnabled);
        Assert.Equal(1, scene.Player.Inventory.ItemCount(PickupTypes.LIFEORB));
        Assert.False(WorldManager.GetWorldById("world3").Locked);
        Assert.Equal(LevelLockState.UNLOCKED, WorldManager.GetLevelDataByPath("world3/level1").LockState);
        Assert.DoesNotContain(GameOps.Reported, r => r.Name == "game_first_launch");
    }

    [Theory]
    [InlineData("not a profile")]
    [InlineData("AQAAAAE=")]
    public void UnreadableProfileIsRecreatedAndReportedAsAFirstLaunch(string stored)
    {
        // Set before the boot, so the game's load meets this value instead of a profile it wrote
        // itself.
        PlayerPrefs.SetString(PROFILE_KEY, stored);
        BootToMenu();

        Assert.Contains(GameOps.Reported, r => r.Name == "game_first_launch");
        Assert.NotEqual(stored, PlayerPrefs.GetString(PROFILE_KEY));
        Assert.True(AudioManager.SoundEnabled);
        Assert.False(WorldManager.GetWorldById("world1").Locked);
    }
}
