using System;
using UnityEngine;

/// <summary>
/// Does the engine's part for the boot scene: creates its objects with the game's own components,
/// as the scene and its prefabs would lay them out, then activates them so the engine sends Awake
/// and OnEnable in hierarchy order. Components are created in the order their Start and Update must
/// run: the screens hide themselves in Start before the MenuManager shows the first one, and the
/// gestures update before the InputManager reads them.
/// </summary>
public class BootScene
{
    public GameObject Root;
    public GameObject Managers;
    public GameObject UIRoot;
    public Player Player;
    public Level Level;
    public MenuManager Menu;

    public static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    public static T Add<T>(GameObject go, Action<T> setup = null) where T : Component
    {
        T c = go.AddComponent<T>();
        if (setup != null) setup(c);
        return c;
    }

    /// <summary>A button as the UI prefabs have it: an image button with its collider.</summary>
    public static GameObject Button(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        Add<BoxCollider>(go);
        Add<UIImageButton>(go);
        return go;
    }

    /// <summary>Builds the scene inactive; extend adds more objects before it is activated.</summary>
    public static BootScene Build(Action<BootScene> extend = null)
    {
        BootScene scene = new BootScene();
        scene.Root = new GameObject("Scene");
        scene.Root.SetActive(false);
        scene.BuildPlayer();
        scene.BuildLevel();
        scene.BuildManagers();
        scene.BuildUI();
        if (extend != null) extend(scene);
        scene.Menu = Add<MenuManager>(scene.UIRoot, m => m.firstScreen = "LoadingScreen");
        scene.Root.SetActive(true);
        return scene;
    }

    private void BuildPlayer()
    {
        GameObject player = Child(Root, "Player");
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
        foreach (string clip in new[] { "run", "Walk", "jump mid", "dive mid", "idle start" })
        {
            animation.clip = new AnimationClip { name = clip, wrapMode = WrapMode.Loop };
            animation.AddClip(animation.clip, clip);
        }
        Add<Animation>(Child(player, "VFX_Beam"));

        AudioSource loop = Add<AudioSource>(Child(player, "RunAudio"));
        AudioSource single = Add<AudioSource>(Child(player, "ActionAudio"));
        Add<PlayerAudioHandler>(player, a =>
        {
            a.m_loopingAudio = loop;
            a.m_singleAudio = single;
            a.m_animationSounds = new PlayerAudioHandler.AudioAnimationEvent[0];
        });
        Add<PlayerCollectionEmitter>(player, e =>
        {
            e.m_coinParticleSystem = Add<ParticleSystem>(Child(player, "CoinParticles"));
            e.m_multiplierParticleSystem = Add<ParticleSystem>(Child(player, "MultiplierParticles"));
            e.m_powerupParticleSystem = Add<ParticleSystem>(Child(player, "PowerupParticles"));
        });

        GameObject shadow = Child(Root, "Shadow");
        Add<MeshRenderer>(Child(shadow, "ShadowModel"));
        Add<PlayerShadow>(shadow, s => s.m_target = player.transform);
    }

    private void BuildLevel()
    {
        GameObject level = Child(Root, "Level");
        Level = Add<Level>(level);
        Add<BendHandler>(level);
    }

    private void BuildManagers()
    {
        Managers = Child(Root, "Game");
        Add<Game>(Managers);
        Add<GameOpsManager>(Managers);
        Add<StoreManager>(Managers);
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
        SwipeGesture up = Swipe(225f, 315f, false), down = Swipe(45f, 135f, false);
        Add<TapGesture>(Managers, t => { t.m_tapInterval = 0.3f; t.m_tapTimeout = 0.25f; t.m_distanceTolerance = 0.1f; });
        Add<InputManager>(Managers, i => { i.m_swipeLeft = left; i.m_swipeRight = right; i.m_swipeUp = up; i.m_swipeDown = down; });
    }

    private SwipeGesture Swipe(float min, float max, bool loopPoint)
    {
        return Add<SwipeGesture>(Managers, s => { s.m_angleMin = min; s.m_angleMax = max; s.m_loopPoint = loopPoint; });
    }

    private void BuildUI()
    {
        UIRoot = Child(Root, "UI Root");
        Add<UIRoot>(UIRoot);
        Add<UIRootAdjustment>(UIRoot);
        GameObject uiCamera = Child(UIRoot, "Camera");
        uiCamera.layer = LayerMask.NameToLayer("UI");
        Add<Camera>(uiCamera, c => { c.orthographic = true; c.orthographicSize = 1f; });

        GameObject overlay = Child(UIRoot, "IntroOverlay");
        Add<UISprite>(overlay);
        Add<IntroOverlay>(overlay);

        GameObject loading = Child(UIRoot, "LoadingScreen");
        Add<UISprite>(Child(loading, "Overlay"));
        Add<LoadingScreen>(loading);

        GameObject menu = Child(UIRoot, "MainMenuScreen");
        Add<UISprite>(Child(menu, "Overlay"));
        Add<UITexture>(Child(menu, "Background"));
        GameObject credits = Child(menu, "Credits");
        Add<UILabel>(Child(credits, "LabelVersion"));
        foreach (string name in new[] { "ButtonAnyKey", "ButtonAbout", "ButtonSettings" }) Button(menu, name);
        Add<PlayHavenButton>(Button(menu, "ButtonMoreGames"));
        GameObject settings = Child(Child(menu, "AnchorBottomLeft"), "SettingsGroup");
        foreach (string name in new[] { "ButtonRestorePurchases", "ButtonMusicOn", "ButtonMusicOff", "ButtonSoundOn", "ButtonSoundOff" }) Button(settings, name);
        Button(Child(menu, "AnchorBottomRight"), "ButtonResetProfile");
        GameObject bottom = Child(menu, "AnchorBottom");
        Button(bottom, "ButtonAppStore");
        Button(bottom, "ButtonPlayStore");
        Button(Child(menu, "AnchorTopRight"), "ButtonWalkthrough");
        Add<MainMenuScreen>(menu, m => { m.m_webVersionBackground = new Texture2D(1024, 768); m.m_mobileBackground = new Texture2D(768, 1024); });
    }
}
