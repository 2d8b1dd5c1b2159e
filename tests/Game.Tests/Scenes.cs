using System;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// The objects the engine would load for the jobs past the main menu: the other screens and the
/// game screen with its dialogs and HUD, the camera rig, the prefabs a level instantiates, and the
/// remote config and chunk sets with a test's own edits. Everything goes through the game's classes.
/// </summary>
public static class Scenes
{
    public const float Frame = 1f / 60f;

    private static GameObject Child(GameObject parent, string name) { return BootScene.Child(parent, name); }
    private static T Add<T>(GameObject go, Action<T> setup = null) where T : Component { return BootScene.Add(go, setup); }
    private static GameObject Button(GameObject parent, string name) { return BootScene.Button(parent, name); }

    /// <summary>The boot scene with every screen and the camera rig, stepped up to the main menu.</summary>
    public static BootScene Boot(bool toMainMenu = true)
    {
        BootScene scene = BootScene.Build(s =>
        {
            WorldSelect(s.UIRoot);
            LevelSelect(s.UIRoot);
            Story(s.UIRoot);
            GameScreen(s.UIRoot);
            CameraRig(s.Root, s.Player.gameObject);
        });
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
        bool started = false;
        EventManager.OnLevelStarted += level => started = true;
        EventManager.RaiseLevelSelected(path);
        scene.Menu.SetScreen("GameScreen");
        GameObjectivesDialog briefing = Find<GameObjectivesDialog>(scene.UIRoot);
        Assert.True(Host.StepUntil(() => briefing.gameObject.activeInHierarchy));
        Host.Advance(1f);
        Host.PressKey(KeyCode.Space);
        Assert.True(Host.StepUntil(() => started, 10f));
    }

    // Screens --------------------------------------------------------------------------------

    private static void WorldSelect(GameObject ui)
    {
        GameObject screen = Child(ui, "WorldSelectScreen");
        Add<UISprite>(Child(screen, "Overlay"));
        Add<UIDraggablePanel>(Child(screen, "WorldDraggablePanel"));
        Child(screen, "StoreOverlay");
        Button(screen, "ButtonBack");

        GameObject button = Host.NewPrefab("WorldButton");
        foreach (string label in new[] { "LabelName", "LabelDescription" }) Add<UILabel>(Child(button, label));
        foreach (string sprite in new[] { "SpriteFlax", "SpriteWorld" }) Add<UISprite>(Child(button, sprite));
        GameObject spriteLock = Child(button, "SpriteLock");
        Add<UISprite>(spriteLock);
        Add<TweenRotation>(spriteLock);
        GameObject title = Button(button, "TitleButton");
        Add<UIButtonMessage>(title);
        Add<UISprite>(Child(title, "Background"));
        Add<WorldSelectButton>(button);
        Add<WorldSelectScreen>(screen, s => s.m_worldButtonPrefab = button);
    }

    private static void LevelSelect(GameObject ui)
    {
        GameObject screen = Child(ui, "LevelSelectScreen");
        Add<UISprite>(Child(screen, "Overlay"));
        Add<UILabel>(Child(Child(screen, "AnchorBottom"), "LabelName"));
        GameObject panel = Child(screen, "LevelPanel");
        Add<UIDraggablePanel>(panel);
        GameObject grid = Child(panel, "Grid");
        Button(screen, "ButtonBack");

        GameObject page = Host.NewPrefab("GridPage");
        Add<UIGrid>(Child(page, "Page"));
        GameObject button = Host.NewPrefab("LevelButton");
        Add<UILabel>(Child(button, "LabelNumber"));
        Add<UISprite>(Child(button, "SpriteLock"));
        GameObject inner = Button(button, "Button");
        Add<UIButtonMessage>(inner);
        Add<UISprite>(Child(inner, "Background"));
        foreach (string star in new[] { "Star1", "Star2", "Star3" }) Add<UISprite>(Child(button, star));
        Add<LevelSelectButton>(button);
        Add<LevelSelectScreen>(screen, s => { s.m_levelGridPanel = grid; s.m_prefGridPage = page; s.m_prefLevelButton = button; });
    }

    private static void Story(GameObject ui)
    {
        GameObject screen = Child(ui, "StoryScreen");
        Add<UISprite>(Child(screen, "Overlay"));
        Button(screen, "ButtonAnyKey");
        Add<StoryScreen>(screen);
    }

    private static UITweener Tween(GameObject parent, string name)
    {
        return Add<TweenRotation>(Child(parent, name), t => t.duration = 0.2f);
    }

    private static T Tweened<T>(GameObject go, Action<T> setup = null) where T : Component
    {
        Add<TweenRotation>(go, t => t.duration = 0.1f);
        return Add(go, setup);
    }

    /// <summary>An objective line of the briefing and the results: icons, text and the result mark, with their tweens.</summary>
    private static void Objectives(GameObject dialog)
    {
        foreach (string name in new[] { "Objective1", "Objective2", "Objective3" })
        {
            GameObject objective = Child(dialog, name);
            foreach (string sprite in new[] { "SpriteIcon", "SpriteSecondaryIcon" }) Add<UISprite>(Child(objective, sprite));
            Add<UILabel>(Child(objective, "LabelObjective"));
            Tweened<UISprite>(Child(objective, "SpriteResult"));
            Tweened<LevelObjectiveDisplay>(objective);
        }
        Add<UILabel>(Child(dialog, "LabelLevel"));
    }

    private static void GameScreen(GameObject ui)
    {
        GameObject screen = Child(ui, "GameScreen");
        Add<UISprite>(Child(screen, "Overlay"));

        GameObject hud = Child(screen, "HUD");
        Child(Child(hud, "AnchorTopRight"), "ObjectivesContainer");
        Button(hud, "ButtonPause");
        GameObject powerups = Child(hud, "Powerups");
        foreach (string name in new[] { "PowerupMagnet", "PowerupMultiplier", "PowerupTimewarp" })
        {
            GameObject icon = Child(powerups, name);
            Add<UISprite>(icon);
            Add<HUDPowerupDisplay>(icon, d => { d.m_spriteName = name; d.m_signalSpriteName = name + "_Signal"; });
        }
        Add<HUDPowerupManager>(powerups);
        GameObject vignette = Child(hud, "TimewarpVignette");
        Add<UISprite>(vignette);
        Add<UIStretch>(vignette);
        Add<TimewarpVignette>(vignette);

        GameObject briefing = Child(screen, "ObjectivesDialog");
        Objectives(briefing);
        Button(briefing, "ButtonStart");
        Add<GameObjectivesDialog>(briefing, d => { d.m_enterTween = Tween(briefing, "Enter"); d.m_exitTween = Tween(briefing, "Exit"); });

        GameObject results = Child(screen, "EndDialog");
        Objectives(results);
        foreach (string name in new[] { "ButtonNextLevel", "ButtonRestart", "ButtonQuit" }) Button(results, name);
        foreach (string name in new[] { "Star1", "Star2", "Star3" })
        {
            GameObject star = Child(results, name);
            Add<UISprite>(star);
            Tweened<TweenBatch>(star);
        }
        Add<GameEndDialog>(results, d =>
        {
            d.m_enterTween = Tween(results, "Enter");
            d.m_exitTween = Tween(results, "Exit");
            d.m_soundObjectiveStar = new[] { new AudioClip(), new AudioClip(), new AudioClip() };
        });

        GameObject pause = Child(screen, "PauseDialog");
        foreach (string name in new[] { "ButtonResume", "ButtonRestart", "ButtonQuit" }) Button(pause, name);
        Add<GamePauseDialog>(pause);

        GameObject revive = Child(screen, "ReviveDialog");
        Add<UILabel>(Child(revive, "LabelRevives"));
        Add<UISlider>(Child(revive, "ProgressRevive"));
        foreach (string name in new[] { "ButtonRevive", "ButtonCancel" }) Button(revive, name);
        Add<GameReviveDialog>(revive);

        GameObject tutorial = Child(screen, "TutorialDialog");
        foreach (string kind in new[] { "Swipe", "Arrow" })
            foreach (string way in new[] { "Down", "Up", "Left", "Right" }) Child(tutorial, "Tutorial" + kind + way);
        Child(tutorial, "TutorialDoubleTap");
        Add<GameTutorialDialog>(tutorial);

        GameObject objective = Host.NewPrefab("HUDObjective");
        foreach (string sprite in new[] { "SpriteIcon", "SpriteMark" }) Add<UISprite>(Child(objective, sprite));
        Add<UILabel>(Child(objective, "LabelProgress"));
        Add<HUDObjectiveDisplay>(objective);
        Add<GameScreen>(screen, s => s.m_hudObjectivePrefab = objective);
    }

    private static void CameraRig(GameObject root, GameObject player)
    {
        GameObject rig = Child(root, "CameraRig");
        GameObject shaker = Child(rig, "Shake");
        CameraShake.ShakeParams shake = new CameraShake.ShakeParams { duration = 0.5f, speed = 2f, magnitude = 0.2f };
        Add<CameraShake>(shaker, s => { s.m_shakeCrushObject = shake; s.m_shakeGiant = shake; s.m_shakeRoll = shake; });
        GameObject main = Child(shaker, "MainCamera");
        main.tag = "MainCamera";
        Add<Camera>(main);
        Add<CameraController>(rig, c => c.m_target = player.transform);
        GameObject sky = Child(root, "SkyboxCamera");
        Add<Camera>(sky);
        Add<SkyboxCamera>(sky);
        GameObject intro = Child(root, "IntroCamera");
        Add<Camera>(intro);
        Add<IntroCamera>(intro);
    }

    // Prefabs --------------------------------------------------------------------------------

    public static readonly int Platform = LayerMask.NameToLayer("Platform");
    public static readonly int Collideable = LayerMask.NameToLayer("Collideable");

    /// <summary>A prefab under a Resources path: a box collider on the layer, and the component.</summary>
    public static T Entity<T>(string path, int layer, Vector3 center, Vector3 size, Action<T> setup = null) where T : Component
    {
        GameObject go = Host.NewPrefab(path);
        go.layer = layer;
        Add<BoxCollider>(go, b => { b.center = center; b.size = size; });
        T entity = Add(go, setup);
        Host.RegisterResource(path, go);
        return entity;
    }

    /// <summary>A terrain chunk of the given length with its ground on the Platform layer.</summary>
    public static void Terrain(string path, int length)
    {
        GameObject go = Host.NewPrefab(path);
        Chunk chunk = Add<Chunk>(go);
        typeof(Chunk).GetField("m_chunkLength", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(chunk, length);
        GameObject ground = Child(go, "Ground");
        ground.layer = Platform;
        Add<BoxCollider>(ground, b => { b.center = new Vector3(0f, -0.5f, length / 2f); b.size = new Vector3(3f, 1f, length); });
        Add<CollideableBase>(ground, c => c.m_isPlatform = true);
        Host.RegisterResource(path, go);
    }

    public static void Effect(string path)
    {
        GameObject go = Host.NewPrefab(path);
        Add<ParticleSystem>(Child(go, "Particles"));
        Add<TimedVFX>(go, v => v.m_duration = 0.5f);
        Host.RegisterResource(path, go);
    }

    public static T Pickup<T>(string path) where T : PickupBase
    {
        return Entity<T>(path, Collideable, Vector3.zero, new Vector3(0.8f, 2.4f, 0.8f), p =>
        {
            p.m_isCollectible = true;
            Add<PickupRotateVisual>(Child(p.gameObject, "Visual"));
        });
    }

    /// <summary>The terrain, skyboxes, effects, pickups and plain obstacles the shipped levels use.</summary>
    public static void LevelPrefabs()
    {
        foreach (string terrain in new[] { "Grassy20", "Rocky20" }) Terrain("Terrain/" + terrain, 20);
        foreach (string terrain in new[] { "Grassy40", "Rocky40" }) Terrain("Terrain/" + terrain, 40);
        foreach (string sky in new[] { "Skybox/SkyboxGrassy", "Skybox/SkyboxRocky" }) Host.RegisterResource(sky, Host.NewPrefab(sky).AddComponent<GameEntity>().gameObject);
        foreach (string vfx in new[] { "ReviveVFX", "StarBadgePickupVFX", "MagnetGlow", "LifeorbPickupVFX", "TeleporterPickupVFX", "TimewarpPickupVFX" }) Effect("VFX/" + vfx);
        Pickup<PickupCoin>("Pickups/Coin1");
        Pickup<PickupBadge>("Pickups/Badge");
        Pickup<PickupMagnet>("Pickups/Magnet");
        Pickup<PickupMultiplier>("Pickups/Multiplier");
        Pickup<PickupTimeWarp>("Pickups/TimeWarp");
        Pickup<PickupTeleporter>("Pickups/Teleporter");
        Pickup<PickupLifeOrb>("Pickups/LifeOrb");
        Vector3 tall = new Vector3(0.9f, 2f, 0.5f), low = new Vector3(0.9f, 1f, 0.5f);
        Entity<Wall>("Obstacles/Wall", Collideable, new Vector3(0f, 1f, 0f), tall, w => w.m_isTallObstacle = true);
        Entity<MineralRock>("Obstacles/MineralRock", Collideable, new Vector3(0f, 0.35f, 0f), new Vector3(0.9f, 0.7f, 0.5f), r => r.m_isCrushable = true);
        Entity<BreakableCrystal>("Obstacles/Crystal", Collideable, new Vector3(0f, 0.5f, 0f), low, c => c.m_isBreakable = true);
    }
}
