/*
 * Builds in code the object hierarchy of the game's boot scene, along with the prefabs that levels
 * fetch by resource path. Build makes an inactive root and fills it with the player, level,
 * managers, UI, screens and camera rig, adding MenuManager last. Each object is made with Child
 * and receives components through Add, whose setup callback fills serialized fields before the
 * root is activated. Template prefabs come from Host.NewPrefab rather than the scene root and are
 * passed to screens as fields, while LevelPrefabs registers its prefabs by path; Main calls
 * LevelPrefabs before Build.
 */
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Does the engine's part for the boot scene: creates its objects with the game's own components,
/// as the scene and its prefabs would lay them out, then activates them so the engine sends Awake
/// and OnEnable in hierarchy order. Components are created in the order their Start and Update must
/// run: the screens hide themselves in Start before the MenuManager shows the first one, and the
/// gestures update before the InputManager reads them. LevelPrefabs registers the content the levels
/// load: blank placeholders with the game's own components and their colliders.
/// </summary>
public class BootScene
{
    /// <summary>
    /// Parent of every scene object; it stays inactive for the whole of Build, so no component
    /// wakes while half set up.
    /// </summary>
    public GameObject Root;
    public GameObject Managers;
    public GameObject UIRoot;
    public Player Player;
    public Level Level;
    public MenuManager Menu;

    /// <summary>
    /// The new object is itself active, but under the inactive Root it stays inactive in the
    /// hierarchy until Build activates Root; assigning transform.parent keeps its world position,
    /// which is the origin.
    /// </summary>
    public static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>
    /// On an inactive hierarchy AddComponent does not yet run Awake, so fields assigned in setup
    /// are in place before the component's Awake and OnEnable read them.
    /// </summary>
    public static T Add<T>(GameObject go, Action<T> setup = null) where T : Component
    {
        T c = go.AddComponent<T>();
        if (setup != null) setup(c);
        return c;
    }

    /// <summary>A button as the UI prefabs have it: an image button with its collider.</summary>
    public static GameObject Button(GameObject parent, string name)
    {
        // The collider matters beyond looks: Main's argument handling finds buttons by searching
        // Root's colliders for a path ending in the argument.
        GameObject go = Child(parent, name);
        Add<BoxCollider>(go);
        Add<UIImageButton>(go);
        return go;
    }

    /// <summary>Builds the scene inactive, then activates it.</summary>
    public static BootScene Build()
    {
        BootScene scene = new BootScene();
        scene.Root = new GameObject("Scene");
        // Deactivated before any child exists, so all Awake and OnEnable calls wait for the single
        // SetActive(true) at the end.
        scene.Root.SetActive(false);
        scene.BuildPlayer();
        scene.BuildLevel();
        scene.BuildManagers();
        scene.BuildUI();
        WorldSelect(scene.UIRoot);
        LevelSelect(scene.UIRoot);
        Story(scene.UIRoot);
        GameScreen(scene.UIRoot);
        // Needs BuildPlayer to have run, since the camera controller is given the player's
        // transform.
        CameraRig(scene.Root, scene.Player.gameObject);
        // The MenuManager sits on the UI root and is added after every screen; firstScreen must
        // equal the name of the LoadingScreen object made in BuildUI.
        scene.Menu = Add<MenuManager>(scene.UIRoot, m => m.firstScreen = "LoadingScreen");
        scene.Root.SetActive(true);
        return scene;
    }

    private void BuildPlayer()
    {
        GameObject player = Child(Root, "Player");
        // Player comes first on its object; the handlers and the animation controller follow in
        // the order their Start and Update run.
        Player = Add<Player>(player);
        Add<PlayerJumpHandler>(player);
        Add<PlayerMoveSideHandler>(player);
        Add<PlayerPowerupHandler>(player);
        Add<PlayerAnimationController>(player);
        Add<AudioSource>(player);

        // The model idles on its looping default clip until the level's intro lands it; the other
        // loops run until the runner's state changes, the clips it lacks end at once.
        GameObject model = Child(player, "Model");
        Add<MeshRenderer>(model);
        Animation animation = Add<Animation>(model);
        // Each pass reassigns animation.clip, so once the loop ends the default clip is the last
        // one, "idle start"; every clip is an empty AnimationClip set to loop.
        foreach (string clip in new[] { "run", "Walk", "jump mid", "dive mid", "idle start" })
        {
            animation.clip = new AnimationClip { name = clip, wrapMode = WrapMode.Loop };
            animation.AddClip(animation.clip, clip);
        }
        // This Animation is given no clips at all.
        Add<Animation>(Child(player, "VFX_Beam"));

        AudioSource loop = Add<AudioSource>(Child(player, "RunAudio"));
        AudioSource single = Add<AudioSource>(Child(player, "ActionAudio"));
        // The two audio sources are separate child objects made before the handler, and the empty
        // event array gives it no per-animation sounds.
        Add<PlayerAudioHandler>(player, a =>
        {
            a.m_loopingAudio = loop;
            a.m_singleAudio = single;
            a.m_animationSounds = new PlayerAudioHandler.AudioAnimationEvent[0];
        });
        Add<PlayerCollectionEmitter>(player, e =>
        {
            // The particle children are created inside setup, so they exist and are assigned
            // before the emitter wakes.
            e.m_coinParticleSystem = Add<ParticleSystem>(Child(player, "CoinParticles"));
            e.m_multiplierParticleSystem = Add<ParticleSystem>(Child(player, "MultiplierParticles"));
            e.m_powerupParticleSystem = Add<ParticleSystem>(Child(player, "PowerupParticles"));
        });

        // The shadow is a sibling of the player under Root rather than its child; it follows
        // through m_target, not through the transform hierarchy.
        GameObject shadow = Child(Root, "Shadow");
        Add<MeshRenderer>(Child(shadow, "ShadowModel"));
        Add<PlayerShadow>(shadow, s => s.m_target = player.transform);
    }

    private void BuildLevel()
    {
        GameObject level = Child(Root, "Level");
        Level = Add<Level>(level);
        // BendHandler must share the Level's object; its Awake looks up the Player built just
        // before.
        Add<BendHandler>(level);
    }

    private void BuildManagers()
    {
        // The managers live on one object named "Game", and each component below is a separate
        // component on it.
        Managers = Child(Root, "Game");
        Add<Game>(Managers);
        Add<GameOpsManager>(Managers);
        Add<StoreManager>(Managers);
        // The background music sources are children named BGM_Menus and BGM_Game, and
        // m_defaultTrack below names the first of them.
        Add<AudioSource>(Child(Managers, "BGM_Menus"));
        Add<AudioSource>(Child(Managers, "BGM_Game"));
        Add<AudioManager>(Managers, a => a.m_defaultTrack = "BGM_Menus");
        Add<ChartboostHandler>(Managers);
        Add<UnityAdsHandler>(Managers);
        Add<AdMediator>(Managers);
        Add<PlayHavenController>(Managers);
        Add<AnalyticsManager>(Managers);
        Add<GameTimer>(Managers);
        Add<TutorialHandler>(Managers);

        // Swipe angles are the direction of the finger's travel, from 0 to 360 degrees plus 180.
        // The left range wraps past 0: with m_loopPoint an angle counts at or below min or at or above max.
        SwipeGesture left = Swipe(45f, 315f, true), right = Swipe(135f, 225f, false);
        // Up and down cover the quarters between the horizontal ranges; for example 90 lies only
        // in down's 45 to 135 range, and 10 only in left's wrapped range.
        SwipeGesture up = Swipe(225f, 315f, false), down = Swipe(45f, 135f, false);
        Add<TapGesture>(Managers, t => { t.m_tapInterval = 0.3f; t.m_tapTimeout = 0.25f; t.m_distanceTolerance = 0.1f; });
        // The gestures are handed over by reference, because four SwipeGesture components on the
        // same object can only be told apart by their fields.
        Add<InputManager>(Managers, i => { i.m_swipeLeft = left; i.m_swipeRight = right; i.m_swipeUp = up; i.m_swipeDown = down; });
    }

    private SwipeGesture Swipe(float min, float max, bool loopPoint)
    {
        // Every call adds one more SwipeGesture to Managers.
        return Add<SwipeGesture>(Managers, s => { s.m_angleMin = min; s.m_angleMax = max; s.m_loopPoint = loopPoint; });
    }

    private void BuildUI()
    {
        UIRoot = Child(Root, "UI Root");
        Add<UIRoot>(UIRoot);
        Add<UIRootAdjustment>(UIRoot);
        GameObject uiCamera = Child(UIRoot, "Camera");
        // Only the UI camera's object is put on the UI layer; the widgets under UIRoot keep the
        // default layer.
        uiCamera.layer = LayerMask.NameToLayer("UI");
        Add<Camera>(uiCamera, c => { c.orthographic = true; c.orthographicSize = 1f; });

        GameObject overlay = Child(UIRoot, "IntroOverlay");
        Add<UISprite>(overlay);
        Add<IntroOverlay>(overlay);

        // This object's name is the string that MenuManager.firstScreen refers to.
        GameObject loading = Child(UIRoot, "LoadingScreen");
        Add<UISprite>(Child(loading, "Overlay"));
        Add<LoadingScreen>(loading);

        GameObject menu = Child(UIRoot, "MainMenuScreen");
        Add<UISprite>(Child(menu, "Overlay"));
        Add<UITexture>(Child(menu, "Background"));
        GameObject credits = Child(menu, "Credits");
        Add<UILabel>(Child(credits, "LabelVersion"));
        foreach (string name in new[] { "ButtonAnyKey", "ButtonAbout", "ButtonSettings" }) Button(menu, name);
        // The more-games button takes an extra component on top of the usual button parts.
        Add<PlayHavenButton>(Button(menu, "ButtonMoreGames"));
        // The nested Child calls create AnchorBottomLeft with SettingsGroup beneath it, and the
        // five settings buttons go under SettingsGroup.
        GameObject settings = Child(Child(menu, "AnchorBottomLeft"), "SettingsGroup");
        foreach (string name in new[] { "ButtonRestorePurchases", "ButtonMusicOn", "ButtonMusicOff", "ButtonSoundOn", "ButtonSoundOff" }) Button(settings, name);
        Button(Child(menu, "AnchorBottomRight"), "ButtonResetProfile");
        GameObject bottom = Child(menu, "AnchorBottom");
        Button(bottom, "ButtonAppStore");
        Button(bottom, "ButtonPlayStore");
        Button(Child(menu, "AnchorTopRight"), "ButtonWalkthrough");
        // Added after all its children exist; it receives a landscape 1024x768 texture and a
        // portrait 768x1024 texture.
        Add<MainMenuScreen>(menu, m => { m.m_webVersionBackground = new Texture2D(1024, 768); m.m_mobileBackground = new Texture2D(768, 1024); });
    }

    // Screens --------------------------------------------------------------------------------

    private static void WorldSelect(GameObject ui)
    {
        GameObject screen = Child(ui, "WorldSelectScreen");
        Add<UISprite>(Child(screen, "Overlay"));
        Add<UIDraggablePanel>(Child(screen, "WorldDraggablePanel"));
        // StoreOverlay is an empty object with no components.
        Child(screen, "StoreOverlay");
        Button(screen, "ButtonBack");

        // The world button template lives outside the UI tree, and the screen is handed it through
        // m_worldButtonPrefab.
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
        // The screen component is added last, after the template it refers to is complete.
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

        // GridPage and LevelButton are templates, but grid is the live object under LevelPanel
        // into which the screen places pages.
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
        // A child tween that lasts 0.2 s, used as a dialog's enter or exit tween.
        return Add<TweenRotation>(Child(parent, name), t => t.duration = 0.2f);
    }

    private static T Tweened<T>(GameObject go, Action<T> setup = null) where T : Component
    {
        // A 0.1 s rotation tween is added before the component, so it comes earlier on the object.
        Add<TweenRotation>(go, t => t.duration = 0.1f);
        return Add(go, setup);
    }

    /// <summary>An objective line of the briefing and the results: icons, text and the result mark, with their tweens.</summary>
    private static void Objectives(GameObject dialog)
    {
        // Both the briefing and the results call this, so each dialog gets its own three objective
        // lines.
        foreach (string name in new[] { "Objective1", "Objective2", "Objective3" })
        {
            GameObject objective = Child(dialog, name);
            foreach (string sprite in new[] { "SpriteIcon", "SpriteSecondaryIcon" }) Add<UISprite>(Child(objective, sprite));
            Add<UILabel>(Child(objective, "LabelObjective"));
            Tweened<UISprite>(Child(objective, "SpriteResult"));
            Tweened<LevelObjectiveDisplay>(objective);
        }
        // A single level label per dialog, placed after its objectives.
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
            // setup runs immediately, so name belongs to the current icon; for instance
            // PowerupMagnet receives signal sprite PowerupMagnet_Signal.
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
        // The Enter and Exit tween objects are created inside setup, as children of the briefing.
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
            // One empty clip for each of the three stars made above.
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

        // HUDObjective is a template that the game screen gets through m_hudObjectivePrefab.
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
        // One ShakeParams value is assigned to all three shake fields.
        CameraShake.ShakeParams shake = new CameraShake.ShakeParams { duration = 0.5f, speed = 2f, magnitude = 0.2f };
        Add<CameraShake>(shaker, s => { s.m_shakeCrushObject = shake; s.m_shakeGiant = shake; s.m_shakeRoll = shake; });
        GameObject main = Child(shaker, "MainCamera");
        // The tag lets Camera.main find this camera.
        main.tag = "MainCamera";
        Add<Camera>(main);
        // The controller moves the rig while CameraShake moves the child it sits on, so shaking
        // offsets the camera relative to the followed position.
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
        // Layer, then collider, then the component with its setup, and only then registration, so
        // the registered prefab is complete.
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
        // m_chunkLength is private, hence the reflection write.
        typeof(Chunk).GetField("m_chunkLength", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(chunk, length);
        GameObject ground = Child(go, "Ground");
        ground.layer = Platform;
        // For length 20 the center is (0, -0.5, 10) and the size is (3, 1, 20): ground from z 0 to
        // 20 with its top at y 0.
        Add<BoxCollider>(ground, b => { b.center = new Vector3(0f, -0.5f, length / 2f); b.size = new Vector3(3f, 1f, length); });
        Add<CollideableBase>(ground, c => c.m_isPlatform = true);
        Host.RegisterResource(path, go);
    }

    public static void Effect(string path)
    {
        GameObject go = Host.NewPrefab(path);
        Add<ParticleSystem>(Child(go, "Particles"));
        // Each effect is an empty particle child plus a TimedVFX whose duration is 0.5 s.
        Add<TimedVFX>(go, v => v.m_duration = 0.5f);
        Host.RegisterResource(path, go);
    }

    public static T Pickup<T>(string path) where T : PickupBase
    {
        // The pickup box is centered on the origin, so it spans y -1.2 to 1.2.
        return Entity<T>(path, Collideable, Vector3.zero, new Vector3(0.8f, 2.4f, 0.8f), p =>
        {
            p.m_isCollectible = true;
            Add<PickupRotateVisual>(Child(p.gameObject, "Visual"));
        });
    }

    /// <summary>An obstacle: a box of the given height from y0 up, reaching depth units along z from half a unit in front of it.</summary>
    public static T Obstacle<T>(string path, int layer, float y0, float height, float depth, Action<T> setup) where T : Component
    {
        // Giraffe: y0 0.3, height 1.7 and depth 1 give center (0, 1.15, 0), spanning y 0.3 to 2.0
        // and z -0.5 to 0.5; the elevated platform, with depth 10, spans z -0.5 to 9.5.
        return Entity(path, layer, new Vector3(0f, y0 + height / 2f, depth / 2f - 0.5f), new Vector3(0.9f, height, depth), setup);
    }

    /// <summary>A sound source and a model whose clips, none of them added here, end at once.</summary>
    private static void Animated(Component entity)
    {
        Add<AudioSource>(entity.gameObject);
        Add<Animation>(Child(entity.gameObject, "Model"));
    }

    /// <summary>The terrain, skyboxes, effects, pickups and obstacles the shipped levels and chunk sets load.</summary>
    public static void LevelPrefabs()
    {
        foreach (string terrain in new[] { "Grassy20", "Rocky20" }) Terrain("Terrain/" + terrain, 20);
        foreach (string terrain in new[] { "Grassy40", "Rocky40" }) Terrain("Terrain/" + terrain, 40);
        // A skybox is only a GameEntity, with no collider and no layer.
        foreach (string sky in new[] { "Skybox/SkyboxGrassy", "Skybox/SkyboxRocky" }) Host.RegisterResource(sky, Host.NewPrefab(sky).AddComponent<GameEntity>().gameObject);
        foreach (string vfx in new[] { "ReviveVFX", "StarBadgePickupVFX", "MagnetGlow", "LifeorbPickupVFX", "TeleporterPickupVFX", "TimewarpPickupVFX" }) Effect("VFX/" + vfx);
        Pickup<PickupCoin>("Pickups/Coin1");
        Pickup<PickupBadge>("Pickups/Badge");
        Pickup<PickupMagnet>("Pickups/Magnet");
        Pickup<PickupMultiplier>("Pickups/Multiplier");
        Pickup<PickupTimeWarp>("Pickups/TimeWarp");
        Pickup<PickupTeleporter>("Pickups/Teleporter");
        Pickup<PickupLifeOrb>("Pickups/LifeOrb");
        // tall belongs to the walls and low to the crystal.
        Vector3 tall = new Vector3(0.9f, 2f, 0.5f), low = new Vector3(0.9f, 1f, 0.5f);
        // Center y 1 with height 2 puts a wall between y 0 and 2.
        foreach (string wall in new[] { "Wall", "WallB" }) Entity<Wall>("Obstacles/" + wall, Collideable, new Vector3(0f, 1f, 0f), tall, w => w.m_isTallObstacle = true);
        // Rocks span y 0 to 0.7.
        foreach (string rock in new[] { "MineralRock", "MineralRockB" }) Entity<MineralRock>("Obstacles/" + rock, Collideable, new Vector3(0f, 0.35f, 0f), new Vector3(0.9f, 0.7f, 0.5f), r => r.m_isCrushable = true);
        Entity<BreakableCrystal>("Obstacles/Crystal", Collideable, new Vector3(0f, 0.5f, 0f), low, c => c.m_isBreakable = true);

        // Aliens move on their own; the giraffe's neck is passed under by sliding, where its camera hint turns the camera.
        Obstacle<RockAlien>("Obstacles/ObstacleRockAlien", Collideable, 0f, 1f, 1f, a => { a.m_isMobile = true; Animated(a); });
        Obstacle<WormAlien>("Obstacles/Worm", Collideable, 0f, 0.5f, 1f, w => w.m_isMobile = true);
        Obstacle<DeerAlien>("Obstacles/Deer", Collideable, 0f, 2f, 1f, d => d.m_isMobile = true);
        Obstacle<GiraffeAlien>("Obstacles/Giraffe", Collideable, 0.3f, 1.7f, 1f, g =>
        {
            g.m_isLowpass = true;
            Animated(g);
            GameObject hint = Child(g.gameObject, "CameraHint");
            hint.layer = LayerMask.NameToLayer("CameraHint");
            // The hint box runs from z -2.5 to 0.5, the stretch leading up to the giraffe and
            // through its neck.
            Add<BoxCollider>(hint, b => { b.center = new Vector3(0f, 0.5f, -1f); b.size = new Vector3(0.9f, 1f, 3f); });
        });
        Obstacle<EruptingZit>("Obstacles/Zit", Collideable, 0f, 1f, 1f, z => z.m_testParticles = Child(z.gameObject, "Particles"));

        // Platforms are stood on; a ramp is run up onto the elephant in front of it.
        Obstacle<HoverPlatform>("Obstacles/HoverPlatform", Platform, 0f, 0.3f, 2f, h => { h.m_isPlatform = true; Add<AudioSource>(h.gameObject); });
        Obstacle<ElevatedPlatform>("Obstacles/ElevatedPlatform", Platform, 0.4f, 0.1f, 10f, e => e.m_isPlatform = true);
        Obstacle<Trampoline>("Obstacles/Trampoline", Platform, 0f, 0.1f, 1f, t => Add<AudioSource>(t.gameObject));
        foreach (string head in new[] { "Larva", "MobileLarva" })
        {
            // m_isMobile is true only for MobileLarva, the head the factory selects when the
            // entry's speed is above 0.
            Obstacle<ElephantAlien>("Obstacles/Larva/" + head, Platform, 0f, 0.25f, 1f, e => { e.m_isPlatform = true; e.m_isMobile = head != "Larva"; Add<AudioSource>(e.gameObject); });
            foreach (string piece in new[] { "Start", "Mid", "End" })
            {
                // Yields paths such as Obstacles/Larva/LarvaStart and
                // Obstacles/Larva/MobileLarvaEnd, which match the factory's segment constants.
                GameObject segment = Host.NewPrefab("Obstacles/Larva/" + head + piece);
                Add<Animation>(Child(segment, "Model"));
                // Registered under the object's name rather than the path string the other prefabs
                // pass.
                Host.RegisterResource(segment.name, Add<AnimatedEntity>(segment).gameObject);
            }
        }
        // The ramp spans y -0.1 to 0.2; the factory places it one unit in front of the head.
        Obstacle<RampPlatform>("Obstacles/Larva/Ramp", Platform, -0.1f, 0.3f, 1f, r => r.m_isRamp = true);
    }
}
