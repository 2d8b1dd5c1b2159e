/*
 * Menu tests, mostly on the booted scene. Helpers find UI objects by path under UIRoot and step
 * the clock until a screen is current and its fade-in is over. Each test then clicks buttons or
 * presses keys through Host and checks screens, labels, sprites, the profile, and what Billing,
 * the ad providers and GameOps recorded. A few tests build a bare menu or popup by hand to test
 * MenuManager and PopupBase alone. Scenes.Config is called ahead of the boot in each test that
 * changes the config.
 */
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>The menus (main menu, world select and purchase, level select, story), the ads and more games.</summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Path prefix of the settings buttons; the group object itself is this path without its last
    /// slash.
    /// </summary>
    private const string Settings = "MainMenuScreen/AnchorBottomLeft/SettingsGroup/";

    /// <summary>
    /// A wrong path makes Find give null and this line throw, so a missing object fails the test at
    /// once.
    /// </summary>
    private static GameObject Ui(BootScene s, string path) { return s.UIRoot.transform.Find(path).gameObject; }

    private static T Ui<T>(BootScene s, string path) where T : Component { return Ui(s, path).GetComponent<T>(); }

    private static Transform World(BootScene s, string id) { return Ui(s, "WorldSelectScreen/WorldDraggablePanel/" + id).transform; }

    private static GameObject WorldTitle(BootScene s, string id) { return World(s, id).Find("TitleButton").gameObject; }

    /// <summary>
    /// Each grid child is a page holder whose Page child holds the level buttons; page is the grid
    /// index, 0 for the first.
    /// </summary>
    private static Transform Page(BootScene s, int page) { return Ui(s, "LevelSelectScreen/LevelPanel/Grid").transform.GetChild(page).Find("Page"); }

    /// <summary>A level button of the first page, named "index%path" (the path holds a '/', so no Find).</summary>
    private static Transform Level(BootScene s, int index)
    {
        Transform page = Page(s, 0);
        // Index 0 is named 0%world1/level1 and index 2 is 2%world1/level3: the number before %
        // counts from 0 and the level from 1.
        return Enumerable.Range(0, page.childCount).Select(page.GetChild).First(b => b.name == index + "%world1/level" + (index + 1));
    }

    /// <summary>Steps until the screen is current and past its 0.5 s fade-in.</summary>
    private static void Reach<T>(BootScene s) where T : MenuScreen
    {
        Assert.True(Host.StepUntil(() => s.Menu.GetCurrentScreen() is T, 3f));
        // 0.6 s clears the 0.5 s fade-in with a tenth to spare.
        Host.Advance(0.6f);
    }

    /// <summary>Boots to the main menu and past its fade-in.</summary>
    private static BootScene MainMenu()
    {
        // Scenes.Boot returns on the main menu while it is still fading in, hence the extra 0.6 s.
        BootScene scene = Scenes.Boot();
        Host.Advance(0.6f);
        return scene;
    }

    private static BootScene WorldSelect()
    {
        BootScene scene = MainMenu();
        Host.Click(Ui(scene, "MainMenuScreen/ButtonAnyKey"));
        Reach<WorldSelectScreen>(scene);
        return scene;
    }

    /// <summary>
    /// The latest report of that name, so earlier reports from the menus don't match.
    /// </summary>
    private static GameOps.Report Reported(string name) { return GameOps.Reported.Last(r => r.Name == name); }

    // Job 4, 5, 7: the way through the menus and back.
    [Fact]
    public void MenusGoForwardAndBackByButtonsAndKeys()
    {
        BootScene scene = Scenes.Boot();
        UISprite overlay = Ui<UISprite>(scene, "MainMenuScreen/Overlay");
        // Right after the boot the overlay is opaque; after the fade-in it is clear.
        Assert.Equal(1f, overlay.alpha);
        Host.Click(Ui(scene, "MainMenuScreen/ButtonAnyKey")); // still fading in: ignored
        Host.Advance(0.6f);
        Assert.Equal(0f, overlay.alpha);
        Assert.IsType<MainMenuScreen>(scene.Menu.GetCurrentScreen());

        // From here the route alternates buttons and keys: Space or ButtonAnyKey goes forward and
        // ButtonBack or Escape goes back, each checked on more than one screen.
        Host.PressKey(KeyCode.Space);
        Reach<WorldSelectScreen>(scene);
        Host.Click(Ui(scene, "WorldSelectScreen/ButtonBack"));
        Reach<MainMenuScreen>(scene);
        Host.Click(Ui(scene, "MainMenuScreen/ButtonAnyKey"));
        Reach<WorldSelectScreen>(scene);
        Host.PressKey(KeyCode.Escape);
        Reach<MainMenuScreen>(scene);
        Host.PressKey(KeyCode.Space);
        Reach<WorldSelectScreen>(scene);
        Host.Click(WorldTitle(scene, "world1"));
        Reach<LevelSelectScreen>(scene);
        Host.Click(Ui(scene, "LevelSelectScreen/ButtonBack"));
        Reach<WorldSelectScreen>(scene);
        Host.Click(WorldTitle(scene, "world1"));
        Reach<LevelSelectScreen>(scene);
        Host.PressKey(KeyCode.Escape);
        Reach<WorldSelectScreen>(scene);
    }

    // Job 4: a manager that starts before its first screen, which has a sub-screen without an anchor.
    [Fact]
    public void AScreenShownBeforeItsStartStaysShownAndASubScreenWithoutAnAnchorRegisters()
    {
        GameObject ui = Child(null, "UI");
        // Everything is added while the root is inactive, so the manager and its screen first run
        // together when the root is switched on below.
        ui.SetActive(false);
        MenuManager manager = ui.AddComponent<MenuManager>();
        manager.firstScreen = "Screen";
        MenuScreen screen = Child(ui, "Screen").AddComponent<MenuScreen>();
        GameObject sub = Child(screen.gameObject, "Sub");
        sub.AddComponent<UIDraggablePanel>();
        sub.AddComponent<MenuSubScreen>().m_parentScreen = screen;
        ui.SetActive(true);
        Host.Step();
        Assert.Same(screen, manager.GetCurrentScreen());
        // A z of -50 shows the manager's show took effect and was not undone when the screen then
        // started.
        Assert.Equal(-50f, screen.transform.localPosition.z);
        Assert.True(sub.activeInHierarchy);
        screen.Hide();
        Assert.False(sub.activeSelf); // hidden with its screen, so it registered
    }

    // Job 4: the manager outlives a second load of the scene, whose screens register again.
    [Fact]
    public void TheScreensOfTheSceneLoadedAgainReplaceTheEarlierOnesInTheManager()
    {
        GameObject ui = Child(null, "UI");
        MenuManager manager = ui.AddComponent<MenuManager>();
        manager.firstScreen = "Screen";
        MenuScreen first = Child(ui, "Screen").AddComponent<MenuScreen>();
        Host.Step();
        // A step passes between destroying the first screen and adding the second, so the two
        // never exist at once.
        UnityEngine.Object.Destroy(first.gameObject);
        Host.Step();
        MenuScreen again = Child(ui, "Screen").AddComponent<MenuScreen>();
        Host.Step();
        // The manager, built once, now answers the name with the new screen and keeps it as
        // current.
        Assert.Same(again, manager.GetScreen("Screen"));
        Assert.Same(again, manager.GetCurrentScreen());
    }

    // Menus: a popup turns off the controls beneath it while shown, and Hide gives them back.
    [Fact]
    public void APopupShownTwiceStillGivesBackTheControlsBeneathOnHide()
    {
        GameObject screen = Child(null, "Screen");
        BoxCollider button = Child(screen, "Button").AddComponent<BoxCollider>();
        BoxCollider off = Child(screen, "Off").AddComponent<BoxCollider>();
        // This collider is off before the popup shows, so Hide must leave it off rather than turn
        // every collider on.
        off.enabled = false;
        PopupBase popup = new PopupBase(screen, string.Empty);
        popup.Show();
        Assert.False(button.enabled);
        // A second Show while shown must not record the now-disabled button as off, or Hide would
        // leave it disabled.
        popup.Show();
        popup.Hide();
        Assert.True(button.enabled);
        Assert.False(off.enabled);
    }

    // Job 4: credits.
    [Fact]
    public void AboutShowsTheCreditsUntilEscapeOrAnyKey()
    {
        BootScene scene = MainMenu();
        GameObject credits = Ui(scene, "MainMenuScreen/Credits"), about = Ui(scene, "MainMenuScreen/ButtonAbout");
        Assert.False(credits.activeSelf);
        Assert.Equal(Game.Version, Ui<UILabel>(scene, "MainMenuScreen/Credits/LabelVersion").text);

        Host.Click(about);
        Assert.True(credits.activeInHierarchy);
        Host.PressKey(KeyCode.Escape);
        // The key is only read during a step, whereas the click below closes the credits at once.
        Host.Step();
        Assert.False(credits.activeSelf);

        Host.Click(about);
        Host.Click(Ui(scene, "MainMenuScreen/ButtonAnyKey"));
        Assert.False(credits.activeSelf);
        // While the credits are open, ButtonAnyKey only closes them: a second later the main menu
        // is still current.
        Host.Advance(1f);
        Assert.IsType<MainMenuScreen>(scene.Menu.GetCurrentScreen());
    }

    // Job 4: settings, sound and music switches, saved in the profile.
    [Fact]
    public void SettingsSwitchSoundAndMusicAndSaveThem()
    {
        BootScene scene = MainMenu();
        GameObject group = Ui(scene, Settings.TrimEnd('/')), settingsButton = Ui(scene, "MainMenuScreen/ButtonSettings");
        Assert.False(group.activeSelf);
        Host.Click(settingsButton);
        Assert.True(group.activeInHierarchy);
        Assert.True(AudioManager.SoundEnabled && AudioManager.MusicEnabled);

        // Clicks a switch, then flips both flags in memory and reloads the profile; getting the
        // pre-flip values back shows the click saved them.
        void ClickSaved(string button)
        {
            Host.Click(Ui(scene, Settings + button));
            bool sound = AudioManager.SoundEnabled, music = AudioManager.MusicEnabled;
            AudioManager.SoundEnabled = !sound;
            AudioManager.MusicEnabled = !music;
            PlayerProfile.Load();
            Assert.Equal(new[] { sound, music }, new[] { AudioManager.SoundEnabled, AudioManager.MusicEnabled });
        }
        ClickSaved("ButtonSoundOn");
        ClickSaved("ButtonMusicOn");
        Assert.False(AudioManager.SoundEnabled || AudioManager.MusicEnabled);
        // With both off, each On button is hidden and its Off button shown, so the group shows the
        // switch that turns each back on.
        Assert.Equal(new[] { false, true, false, true },
            new[] { "ButtonSoundOn", "ButtonSoundOff", "ButtonMusicOn", "ButtonMusicOff" }.Select(b => Ui(scene, Settings + b).activeSelf));
        ClickSaved("ButtonSoundOff");
        ClickSaved("ButtonMusicOff");
        Assert.True(AudioManager.SoundEnabled && AudioManager.MusicEnabled);
        Assert.True(Ui(scene, Settings + "ButtonSoundOn").activeSelf);
        Host.Click(settingsButton);
        Assert.False(group.activeSelf);
    }

    // Job 4: outside addresses and the store's restore.
    [Fact]
    public void StoreAndWalkthroughButtonsOpenTheirAddressesAndRestoreAsksTheStore()
    {
        BootScene scene = MainMenu();
        foreach (string button in new[] { "AnchorBottom/ButtonAppStore", "AnchorBottom/ButtonPlayStore", "AnchorTopRight/ButtonWalkthrough" })
            Assert.True(Host.Click(Ui(scene, "MainMenuScreen/" + button)));
        // Each button adds one address in click order (App Store, Play Store, walkthrough), three
        // in all.
        Assert.Equal(3, Host.OpenedUrls.Count);
        Assert.Contains("itunes.apple.com", Host.OpenedUrls[0]);
        Assert.Contains("play.google.com", Host.OpenedUrls[1]);
        Assert.Contains("walkthrough", Host.OpenedUrls[2]);

        Host.Click(Ui(scene, "MainMenuScreen/ButtonSettings"));
        Host.Click(Ui(scene, Settings + "ButtonRestorePurchases"));
        // Billing.Asked records each store request; the restore must be the latest one.
        Assert.Equal("restore", Billing.Asked.Last());
    }

    // Job 5: a button per world with its look; only an unlocked world is entered.
    [Fact]
    public void WorldSelectShowsEachWorldAndEntersOnlyAnUnlockedOne()
    {
        BootScene scene = WorldSelect();
        Transform panel = Ui(scene, "WorldSelectScreen/WorldDraggablePanel").transform;
        Assert.Equal(new[] { "world1", "world2", "world3" }, Enumerable.Range(0, panel.childCount).Select(i => panel.GetChild(i).name));
        // Worlds are laid out 464 apart from 0, and the panel starts at 0 on the first world.
        Assert.Equal(new[] { 0f, 464f, 928f }, Enumerable.Range(0, 3).Select(i => panel.GetChild(i).localPosition.x));
        Assert.Equal(0f, panel.localPosition.x);

        Transform w1 = World(scene, "world1"), w2 = World(scene, "world2"), w3 = World(scene, "world3");
        Assert.Equal("Green\nHills", w1.Find("LabelName").GetComponent<UILabel>().text);
        Assert.Equal("WSelect_World_01", w1.Find("SpriteWorld").GetComponent<UISprite>().spriteName);
        Assert.Equal("WSelect_World_Bubble_Open", w1.Find("SpriteLock").GetComponent<UISprite>().spriteName);
        // An unlocked world hides its description; world2 is locked by progress and world3 by
        // price, each with its own text and lock sprite.
        Assert.Equal(0f, w1.Find("LabelDescription").GetComponent<UILabel>().alpha);
        Assert.Equal("Finish Green Hills\nto open", w2.Find("LabelDescription").GetComponent<UILabel>().text);
        Assert.Equal("WSelect_World_Bubble", w2.Find("SpriteLock").GetComponent<UISprite>().spriteName);
        Assert.False(w2.Find("SpriteFlax").gameObject.activeSelf);
        Assert.Equal("WSelect_World_Name_Flax_Locked", w2.Find("TitleButton/Background").GetComponent<UISprite>().spriteName);
        Assert.Equal("purchase for 0.99", w3.Find("LabelDescription").GetComponent<UILabel>().text);
        Assert.Equal("WSelect_World_Bubble_Locked", w3.Find("SpriteLock").GetComponent<UISprite>().spriteName);

        Host.Click(WorldTitle(scene, "world2"));
        // Clicking the locked world2 leaves this screen current a second later and asks the store
        // for no purchase.
        Host.Advance(1f);
        Assert.IsType<WorldSelectScreen>(scene.Menu.GetCurrentScreen());
        Assert.DoesNotContain(Billing.Asked, a => a.StartsWith("purchase"));

        Host.Click(WorldTitle(scene, "world1"));
        Reach<LevelSelectScreen>(scene);
        Assert.Equal("Green\nHills", Ui<UILabel>(scene, "LevelSelectScreen/AnchorBottom/LabelName").text);
    }

    // Job 5 rule: a world for sale is listed only when the store has its product, and leaves no gap.
    [Fact]
    public void WorldForSaleWithoutAStoreProductIsLeftOut()
    {
        Scenes.Config(c =>
        {
            // World2, index 1 of the worlds array, is made a sale item whose product the store
            // lacks.
            c["game"]["worlds"][1]["for_sale"] = true;
            c["game"]["worlds"][1]["product"] = "level_pack_09";
        });
        BootScene scene = WorldSelect();
        Transform panel = Ui(scene, "WorldSelectScreen/WorldDraggablePanel").transform;
        Assert.Equal(2, panel.childCount);
        // World3 moves up to the second slot at 464, so the left-out world leaves no gap.
        Assert.Equal(464f, World(scene, "world3").localPosition.x);
    }

    // Job 5 rule: the screen centres on the last unlocked world, and Space enters it.
    [Fact]
    public void SpaceEntersTheLastUnlockedWorldTheScreenIsCentredOn()
    {
        BootScene scene = MainMenu();
        WorldManager.GetWorldById("world2").Locked = false;
        Host.PressKey(KeyCode.Space);
        Reach<WorldSelectScreen>(scene);
        // -464 is minus world2's x, which brings world2 to where world1 sits when the panel is at
        // 0.
        Assert.Equal(-464f, Ui(scene, "WorldSelectScreen/WorldDraggablePanel").transform.localPosition.x);

        Host.PressKey(KeyCode.Space);
        Reach<LevelSelectScreen>(scene);
        Assert.Equal("Rocky\nRidge", Ui<UILabel>(scene, "LevelSelectScreen/AnchorBottom/LabelName").text);
    }

    // Job 6: an unpaid purchase leaves the world locked and the screen idle.
    [Fact]
    public void UnpaidPurchaseShowsTheStoreOverlayThenLeavesTheWorldLocked()
    {
        BootScene scene = MainMenu();
        GameObject overlay = Ui(scene, "WorldSelectScreen/StoreOverlay");
        bool overlayWhileAsking = false;
        // Subscribed before the screen is shown, so it hears the store's answer before the screen does.
        StoreManager.OnStoreTransactionEnded += (paid, product) => overlayWhileAsking = overlay.activeSelf;
        Host.Click(Ui(scene, "MainMenuScreen/ButtonAnyKey"));
        Reach<WorldSelectScreen>(scene);

        Host.Click(WorldTitle(scene, "world3"));
        // The handler saw the overlay on while the store answered, and the screen has since turned
        // it off.
        Assert.True(overlayWhileAsking);
        Assert.False(overlay.activeSelf);
        Assert.True(WorldManager.GetWorldById("world3").Locked);
        // Args are name-value pairs, here for an unpaid level_pack_01 at 0.99 USD.
        Assert.Equal(new object[] { "success", false, "product", "level_pack_01", "price", "0.99", "currency", "USD" }, Reported("purchase_ended").Args);

        Host.Click(WorldTitle(scene, "world3"));
        // Each click on the locked world asks the store again, so two unpaid requests are
        // recorded.
        Assert.Equal(2, Billing.Asked.Count(a => a == "purchase level_pack_01 unpaid"));
        Assert.IsType<WorldSelectScreen>(scene.Menu.GetCurrentScreen());
    }

    // Job 6: a paid purchase unlocks and saves the world and rebuilds its button.
    [Fact]
    public void PaidPurchaseUnlocksSavesAndRebuildsTheWorld()
    {
        BootScene scene = WorldSelect();
        Billing.PayPurchases(true);
        Host.Click(WorldTitle(scene, "world3"));
        // A step follows the click before the checks on the lock, the report and the rebuilt
        // buttons.
        Host.Step();
        WorldData world3 = WorldManager.GetWorldById("world3");
        Assert.False(world3.Locked);
        Assert.Equal(true, Reported("purchase_ended").Args[1]);
        Assert.Equal(3, Ui(scene, "WorldSelectScreen/WorldDraggablePanel").transform.childCount);
        Assert.Equal("WSelect_World_Bubble_Open", World(scene, "world3").Find("SpriteLock").GetComponent<UISprite>().spriteName);

        // Relocking in memory and loading the profile brings back the unlock, so the purchase was
        // saved.
        world3.Locked = true;
        PlayerProfile.Load();
        Assert.False(world3.Locked);
    }

    // Job 6: a purchase the store restores unlocks its world and rebuilds the buttons.
    [Fact]
    public void RestoredPurchaseUnlocksItsWorldAndRebuilds()
    {
        // Bought before the boot with payments on, then payments turned off, so the store holds
        // the purchase while the booted profile leaves world3 locked.
        Billing.PayPurchases(true);
        Billing.Purchase("level_pack_01", paid => { });
        Billing.PayPurchases(false);
        BootScene scene = WorldSelect();
        Assert.True(WorldManager.GetWorldById("world3").Locked);

        StoreManager.RestorePurchases();
        Host.Step();
        Assert.False(WorldManager.GetWorldById("world3").Locked);
        Assert.Equal("WSelect_World_Bubble_Open", World(scene, "world3").Find("SpriteLock").GetComponent<UISprite>().spriteName);
    }

    // Job 7: pages of 9 with lock state and stars from WorldManager; a locked level is reported.
    [Fact]
    public void LevelSelectPagesShowLockAndStarsAndReportALockedChoice()
    {
        Scenes.Config(c =>
        {
            JsonArray paths = new JsonArray();
            for (int i = 1; i <= 10; i++)
            {
                paths.Add("world1/level" + i);
                // Levels 4 to 10 are copies of level1's data, so the world lists ten levels.
                if (i > 3) c["game"]["levels"]["world1/level" + i] = c["game"]["levels"]["world1/level1"].DeepClone();
            }
            c["game"]["worlds"][0]["levels"] = paths;
        });
        BootScene scene = WorldSelect();
        LevelData first = WorldManager.GetLevelDataByPath("world1/level1");
        first.LockState = LevelLockState.COMPLETE;
        first.Stars = 2;
        WorldManager.GetLevelDataByPath("world1/level2").LockState = LevelLockState.UNLOCKED;
        Host.Click(WorldTitle(scene, "world1"));
        Reach<LevelSelectScreen>(scene);

        // Ten levels at nine a page make two pages, the second starting with level10 as index 9.
        Assert.Equal(2, Ui(scene, "LevelSelectScreen/LevelPanel/Grid").transform.childCount);
        Assert.Equal(9, Page(scene, 0).childCount);
        Assert.Equal(new Vector3(570f, 360f, 0f), Page(scene, 1).parent.localPosition);
        Assert.Equal("9%world1/level10", Page(scene, 1).GetChild(0).name);

        string[] parts = { "Button/Background", "LabelNumber", "SpriteLock", "Star1", "Star2", "Star3" };
        string Look(int i)
        {
            Transform b = Level(scene, i);
            // The code is the background sprite, then 1 or 0 for whether LabelNumber, SpriteLock,
            // Star1, Star2 and Star3 are shown.
            return b.Find(parts[0]).GetComponent<UISprite>().spriteName + " " + string.Concat(parts.Skip(1).Select(p => b.Find(p).gameObject.activeSelf ? "1" : "0"));
        }
        // A complete level with 2 stars shows its number, no lock and the first two stars, 10110;
        // a locked one shows only its lock, 01000.
        Assert.Equal("LSelect_Level_Complete 10110", Look(0));
        Assert.Equal("LSelect_Level_Unlocked 10000", Look(1));
        Assert.Equal("LSelect_Level_Locked 01000", Look(2));
        Assert.Equal("3", Level(scene, 2).Find("LabelNumber").GetComponent<UILabel>().text);

        Host.Click(Level(scene, 2).Find("Button").gameObject);
        // The report numbers levels from 1, so index 2 is level 3.
        Assert.Equal(new object[] { "level", 3 }, Reported("game_locked_level_selected").Args);
        Host.Advance(1f);
        // A locked level is not entered: a second later the level select is still current.
        Assert.IsType<LevelSelectScreen>(scene.Menu.GetCurrentScreen());
    }

    // Job 7 rule: Space plays the last unlocked level; a level past the first skips the story.
    [Fact]
    public void SpacePlaysTheLastUnlockedLevelAndLaterLevelsSkipTheStory()
    {
        BootScene.LevelPrefabs();
        BootScene scene = WorldSelect();
        WorldManager.GetLevelDataByPath("world1/level2").LockState = LevelLockState.UNLOCKED;
        string selected = null;
        bool story = false;
        EventManager.OnLevelSelected += path => selected = path;
        // Story is set if a StoryScreen is shown at any point on the way to the game.
        EventManager.OnMenuScreenShown += screen => story |= screen is StoryScreen;
        Host.Click(WorldTitle(scene, "world1"));
        Reach<LevelSelectScreen>(scene);

        Host.PressKey(KeyCode.Space);
        Assert.True(Host.StepUntil(() => scene.Menu.GetCurrentScreen() is GameScreen, 2f));
        // Space picks world1/level2, the last unlocked of the first two, and goes straight to the
        // game.
        Assert.Equal("world1/level2", selected);
        Assert.False(story);
    }

    // Job 7 and 8: level 1 goes through the story, which ends after 20 s or by Escape, Space or ButtonAnyKey.
    [Theory]
    [InlineData("wait")]
    [InlineData("Escape")]
    [InlineData("Space")]
    [InlineData("ButtonAnyKey")]
    public void FirstLevelShowsTheStoryUntilItEnds(string end)
    {
        BootScene.LevelPrefabs();
        BootScene scene = WorldSelect();
        string selected = null;
        EventManager.OnLevelSelected += path => selected = path;
        Host.Click(WorldTitle(scene, "world1"));
        Reach<LevelSelectScreen>(scene);
        Host.Click(Level(scene, 0).Find("Button").gameObject);
        Reach<StoryScreen>(scene);

        switch (end)
        {
            // Reach already stepped until the story was current plus 0.6 s, and StepUntil below
            // allows 2 s more, so 19 s reaches the 20 s end.
            case "wait": Host.Advance(19f); break;
            case "Escape": Host.PressKey(KeyCode.Escape); break;
            case "Space": Host.PressKey(KeyCode.Space); break;
            default: Host.Click(Ui(scene, "StoryScreen/ButtonAnyKey")); break;
        }
        // Nothing is selected right after the ending input; the selection is there by the time the
        // game screen is current.
        Assert.Null(selected);
        Assert.True(Host.StepUntil(() => scene.Menu.GetCurrentScreen() is GameScreen, 2f));
        Assert.Equal("world1/level1", selected);
    }

    // Job 20: the shipped config shows no ad in the menus on the way to a level, then one at its end.
    [Fact]
    public void LevelEndShowsAnAdAfterMenusThatShowedNone()
    {
        // One chunk and a distance target of 5.
        Scenes.TestLevel("<Chunk id=\"A\" terrain=\"Terrain/Grassy20\"/>", "[{\"type\":\"distance\",\"target\":5}]");
        BootScene.LevelPrefabs();
        BootScene scene = WorldSelect();
        Host.PressKey(KeyCode.Space);
        Reach<LevelSelectScreen>(scene);
        // Under the shipped config, main menu, world select and level select showed no ad.
        Assert.Empty(ChartboostAds.Shown.Concat(UnityAds.Shown));

        Scenes.PlayLevel(scene);
        Assert.True(Host.StepUntil(() => Scenes.Find<GameEndDialog>(scene.UIRoot).gameObject.activeInHierarchy));
        Assert.Equal(new[] { "level_end" }, ChartboostAds.Shown.Concat(UnityAds.Shown));
    }

    // Job 20 rule: each provider shows its own tag; a tag both have is split by weight, a disabled provider gets none.
    [Fact]
    public void ProvidersShowTheirTagsAndShareByWeight()
    {
        Scenes.Config(c =>
        {
            // A frequency of 0 lets every request show an ad, as the 400 shown of 400 below prove.
            c["admediator"]["frequency"] = 0;
            c["chartboost"]["probability"] = 25;
            c["applifier"]["probability"] = 75;
        });
        BootScene scene = WorldSelect();
        Assert.Equal(new[] { "main_menu" }, ChartboostAds.Shown);
        // Main_menu is a tag only Chartboost has and world_select one only Unity Ads has, so each
        // went to its own provider.
        Assert.Equal(new[] { "world_select" }, UnityAds.Shown);

        AdMediator mediator = scene.Managers.GetComponent<AdMediator>();
        for (int i = 0; i < 400; i++) mediator.ManualShow("LevelEndScreen");
        // With weights 25 and 75, Chartboost's share of 400 is about 100; 80 to 120 allows for
        // chance.
        Assert.InRange(ChartboostAds.Shown.Count(t => t == "level_end"), 80, 120);
        Assert.Equal(400, ChartboostAds.Shown.Concat(UnityAds.Shown).Count(t => t == "level_end"));
    }

    // Job 20 rule: a request shows an ad once "frequency" requests went without; a disabled provider neither shows nor counts.
    [Fact]
    public void AdsFollowTheFrequencyAndSkipDisabledProviders()
    {
        Scenes.Config(c => { c["admediator"]["frequency"] = 2; c["chartboost"]["enabled"] = false; });
        BootScene scene = MainMenu();
        AdMediator mediator = scene.Managers.GetComponent<AdMediator>();
        int[] shown = Enumerable.Range(0, 6).Select(i => { mediator.ManualShow("LevelEndScreen"); return UnityAds.Shown.Count; }).ToArray();
        // With frequency 2, the first two requests go without and the third shows; the count then
        // waits two more, so six requests give 0,0,1,1,1,2.
        Assert.Equal(new[] { 0, 0, 1, 1, 1, 2 }, shown);
        // The disabled Chartboost showed nothing, and the main menu's request for it did not count
        // toward the frequency, or the second request would already have shown.
        Assert.Empty(ChartboostAds.Shown);
    }

    // Job 20 rule: a provider without weight gets no ad beside one that has it.
    [Fact]
    public void AProviderWithoutWeightGetsNoAd()
    {
        Scenes.Config(c => { c["admediator"]["frequency"] = 0; c["applifier"]["probability"] = 0; });
        BootScene scene = MainMenu();
        scene.Managers.GetComponent<AdMediator>().ManualShow("LevelEndScreen");
        // Applifier's weight of 0 sends the level_end ad to Chartboost, after the main_menu ad
        // shown during the boot.
        Assert.Equal(new[] { "main_menu", "level_end" }, ChartboostAds.Shown);
        Assert.Empty(UnityAds.Shown);
    }

    // Job 21: the shipped config shows the more-games button, whose click shows the placement;
    // disabled in the config, the button stays hidden, also when the main menu is shown again.
    [Fact]
    public void MoreGamesButtonFollowsTheConfigAndShowsThePlacement()
    {
        BootScene scene = MainMenu();
        Assert.True(Host.Click(Ui(scene, "MainMenuScreen/ButtonMoreGames")));
        Assert.Equal(new[] { "level_complete" }, MoreGames.Shown);

        // Restart keeps only the PlayerPrefs file, so the config change below applies to a fresh
        // boot.
        Restart();
        Scenes.Config(c => c["playhaven"]["more_games"]["enabled"] = false);
        scene = WorldSelect();
        Host.Click(Ui(scene, "WorldSelectScreen/ButtonBack"));
        Reach<MainMenuScreen>(scene);
        Assert.False(Ui(scene, "MainMenuScreen/ButtonMoreGames").activeInHierarchy);
    }
}
