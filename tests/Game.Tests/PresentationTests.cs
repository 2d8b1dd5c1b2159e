/*
 * Tests the audio, interface-effect and platform helpers by building small scenes, stepping the
 * host clock and checking the resulting state. The music and sound tests boot the full scene and
 * toggle the static AudioManager switches, with a Host.Step after each change so the managers can
 * react. The effect, tween, loader, viewport, mesh-combining and VFX tests each build only the
 * objects they need through Child, Host.NewPrefab and Host.RegisterResource. Timings in the
 * assertions follow from the durations the tests set, such as a 0.25 s tween or a 1 s animation
 * clip.
 */
using UnityEngine;
using Xunit;

/// <summary>Jobs 19, 24 and 25: music and sound, the interface effects, the platform helpers.</summary>
public class PresentationTests : GameTest
{
    [Fact]
    public void MenuMusicFadesInThenLevelsCrossfadeToGameMusicAndBack()
    {
        // The level prefabs are registered before the scene is built so that selecting
        // world1/level1 later can load a level.
        BootScene.LevelPrefabs();
        BootScene scene = Scenes.Boot();
        AudioSource menus = scene.Managers.transform.Find("BGM_Menus").GetComponent<AudioSource>();
        AudioSource game = scene.Managers.transform.Find("BGM_Game").GetComponent<AudioSource>();
        // Two seconds is enough for the menu music's fade-in to reach its full volume of 0.6.
        Host.Advance(2f);
        Assert.True(menus.isPlaying);
        Assert.Equal(0.6f, menus.volume, 3);

        // Turning music off must drop the menu track to zero within a single step, and turning it
        // back on must restore it before the crossfade part of the test begins.
        AudioManager.MusicEnabled = false;
        Host.Step();
        Assert.Equal(0f, menus.volume);
        AudioManager.MusicEnabled = true;
        Host.Step();

        EventManager.RaiseLevelSelected("world1/level1");
        Host.Advance(1f);
        // One second into the crossfade, the game track has risen partway and the menu track has
        // fallen partway.
        Assert.InRange(game.volume, 0.1f, 0.5f);
        Assert.InRange(menus.volume, 0.29f, 0.31f); // halfway out from 0.6
        // By 2.5 s after selection the crossfade is done: the menu source has stopped rather than
        // just falling silent.
        Host.Advance(1.5f);
        Assert.True(game.isPlaying);
        Assert.False(menus.isPlaying);

        // FadeOut halves the game track after one second (0.3 of 0.6), and ending the level then
        // crossfades back so that only the menu music is playing.
        AudioManager.Instance.FadeOut();
        Host.Advance(1f);
        Assert.InRange(game.volume, 0.29f, 0.31f);
        scene.Level.EndLevel();
        Host.Advance(2.5f);
        Assert.True(menus.isPlaying);
        Assert.False(game.isPlaying);
    }

    [Fact]
    public void SoundSwitchSilencesTheRunnerAndInterfaceSounds()
    {
        BootScene scene = Scenes.Boot();
        AudioClip click = new AudioClip();
        AudioManager.SoundEnabled = false;
        Host.Step();
        NGUITools.PlaySound(click);
        // With sound off, the runner's audio source is muted and NGUI interface sounds are not
        // recorded at all.
        Assert.Equal(0f, scene.Player.transform.Find("RunAudio").GetComponent<AudioSource>().volume);
        Assert.Empty(NGUITools.playedSounds);

        AudioManager.SoundEnabled = true;
        Host.Step();
        NGUITools.PlaySound(click);
        // With sound back on, the runner's action source returns to 0.6 and the click is recorded
        // exactly once.
        Assert.Equal(0.6f, scene.Player.transform.Find("ActionAudio").GetComponent<AudioSource>().volume);
        Assert.Single(NGUITools.playedSounds);
    }

    /// <summary>
    /// Builds a UI root scaled by 0.5 with an orthographic UI camera, plus a tagged main camera
    /// that world positions are projected through, then an OSFManager under the UI root.
    /// </summary>
    private static OSFManager Effects()
    {
        GameObject ui = Child(null, "UI Root");
        ui.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        GameObject uiCamera = Child(ui, "UICamera");
        uiCamera.layer = LayerMask.NameToLayer("UI");
        uiCamera.AddComponent<Camera>().orthographic = true;
        GameObject main = Child(null, "Main Camera");
        main.tag = "MainCamera";
        main.AddComponent<Camera>();

        GameObject visual = Host.NewPrefab("Effects/Score");
        visual.AddComponent<UILabel>();
        visual.AddComponent<TweenRotation>().duration = 0.25f;
        // Play looks effects up by resource path, so only this path resolves; "Effects/Missing"
        // has no resource and yields null.
        Host.RegisterResource("Effects/Score", visual);
        GameObject template = Host.NewPrefab("OSF");
        template.AddComponent<OSF>();
        GameObject manager = Child(ui, "Effects");
        // The manager is added while its object is inactive, so Unity delays its Awake until
        // activation and the template field is already set by then.
        manager.SetActive(false);
        OSFManager effects = manager.AddComponent<OSFManager>();
        effects.m_osfTemplatePrefab = template;
        manager.SetActive(true);
        return effects;
    }

    [Fact]
    public void EffectsPlayFromTheirPoolAndReturnToItWhenTheirTweensEnd()
    {
        OSFManager effects = Effects();
        // Cache pre-creates two pooled instances under the manager.
        effects.Cache("Effects/Score", 2);
        Assert.Equal(2, effects.GetComponentsInChildren<OSF>(true).Length);
        Assert.Null(effects.Play("Effects/Missing"));

        OSF first = effects.Play("Effects/Score", new Vector3(10f, 20f, 0f), 0f, null, "+5");
        Assert.True(first.gameObject.activeSelf);
        Assert.Equal("+5", first.GetComponentInChildren<UILabel>().text);
        Assert.Equal(new Vector3(10f, 20f, 0f), first.transform.localPosition);
        // The world point is projected through the main camera into UI space; at x = 2 it lands
        // right of centre and at y = 0 on the centre line.
        OSF second = effects.PlayInWorldPosition("Effects/Score", new Vector3(2f, 0f, 10f));
        Assert.NotSame(first, second);
        Assert.True(second.transform.localPosition.x > 0f);
        Assert.Equal(0f, second.transform.localPosition.y, 3);
        // A third play while both cached instances are in use grows the pool to three rather than
        // failing.
        Assert.NotNull(effects.Play("Effects/Score"));
        Assert.Equal(3, effects.GetComponentsInChildren<OSF>(true).Length);

        // After 0.4 s the first effect's 0.25 s tween has ended, so the effect is deactivated and
        // marked ready for reuse.
        Host.Advance(0.4f);
        Assert.True(first.ready);
        Assert.False(first.gameObject.activeSelf);
        effects.Play("Effects/Score");
        // Stop returns every instance to the pool, including the one just played.
        effects.Stop();
        Assert.DoesNotContain(effects.GetComponentsInChildren<OSF>(true), osf => !osf.ready);
    }

    [Fact]
    public void ATweenBatchCompletesWhenItsTweensEndForwardOrInReverse()
    {
        GameObject star = new GameObject("Star");
        star.AddComponent<TweenRotation>().duration = 0.1f;
        TweenBatch batch = star.AddComponent<TweenBatch>();
        batch.PlayForward();
        // The 0.1 s tween must finish within one second when played forward and again when played
        // in reverse; starting the reverse clears Complete right away.
        Assert.True(Host.StepUntil(() => batch.Complete, 1f));
        batch.PlayReverse();
        Assert.False(batch.Complete);
        Assert.True(Host.StepUntil(() => batch.Complete, 1f));
    }

    [Fact]
    public void TextureLoaderPicksTheTextureSetAndFrameRateByMemoryThenLoadsTheGame()
    {
        Texture2D low = new Texture2D(256, 256), high = new Texture2D(1024, 1024);
        Host.RegisterResource("Textures/Low/Rock", low);
        Host.RegisterResource("Textures/High/Rock", high);
        Host.RegisterResource("Textures/High/Menu", high);
        TextureLoader loader = null;
        // Each pass builds a new loader under a different memory size: 600 picks the Low set at 30
        // fps, and 1024 picks the High set at 60 fps.
        foreach (int memory in new[] { 600, 1024 })
        {
            Host.SystemMemorySize = memory;
            loader = Child(null, "Loader").AddComponent<TextureLoader>();
            loader.m_resMaterials = new[] { new Material() };
            loader.m_textures = new[] { "Rock" };
            loader.m_menuResMaterials = new[] { new Material() };
            loader.m_menuTextures = new[] { "Menu" };
            Host.Step();
            Assert.Same(memory < 700 ? low : high, loader.m_resMaterials[0].mainTexture);
            // Menu materials get the High texture at both memory sizes.
            Assert.Same(high, loader.m_menuResMaterials[0].mainTexture);
            Assert.Equal(memory < 700 ? 30 : 60, Application.targetFrameRate);
        }
        // Each loader loads the Game level once, so the two passes record it twice.
        Assert.Equal(new[] { "Game", "Game" }, Host.LoadedLevels);
        Host.ApplicationQuit();
        // On quit the loader clears the textures it assigned.
        Assert.Null(loader.m_resMaterials[0].mainTexture);
    }

    [Fact]
    public void SplashAndViewportHelpersFitTheScreen()
    {
        Host.SetScreen(1024, 768, 160f);
        Child(null, "Splash").AddComponent<Loader>().m_image = new Texture2D(600, 600);
        GameObject root = Child(null, "UI Root");
        root.SetActive(false);
        root.AddComponent<UIRootAdjustment>();
        root.SetActive(true);
        GameObject main = Child(null, "Main Camera");
        main.tag = "MainCamera";
        main.AddComponent<Camera>();
        UIViewport viewport = Child(null, "Viewport").AddComponent<UIViewport>();
        viewport.topLeft = Child(null, "TopLeft").transform;
        viewport.topLeft.position = new Vector3(-1f, 1f, 10f);
        viewport.bottomRight = Child(null, "BottomRight").transform;
        viewport.bottomRight.position = new Vector3(1f, -1f, 10f);
        Host.Step();

        // The 600×600 splash is drawn at the screen height of 768 and centred horizontally: (1024
        // − 768) / 2 = 128.
        Assert.Equal(new Rect(128f, 0f, 768f, 768f), Assert.Single(Host.GuiDraws).Key);
        Assert.Equal(960, root.GetComponent<UIRoot>().manualHeight);
        Camera camera = viewport.GetComponent<Camera>();
        Assert.Equal(0.435f, camera.rect.x, 3);
        Assert.Equal(0.1732f, camera.rect.height, 3);
        // The viewport camera's orthographic size is expected to equal its rect height.
        Assert.Equal(camera.rect.height, camera.orthographicSize);
    }

    /// <summary>
    /// Each part is a two-vertex mesh running from its local origin to one unit up, with its own
    /// renderer and material.
    /// </summary>
    private static MeshFilter Part(GameObject parent, Vector3 position, Material material)
    {
        GameObject go = Child(parent, "Part");
        go.transform.localPosition = position;
        MeshFilter filter = go.AddComponent<MeshFilter>();
        filter.sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.up } };
        go.AddComponent<MeshRenderer>().material = material;
        return filter;
    }

    [Fact]
    public void CombineChildrenMergesMeshesByMaterialAndHidesTheParts()
    {
        Material rock = new Material(), grass = new Material();
        GameObject single = Child(null, "Single");
        single.transform.position = new Vector3(0f, 0f, 5f);
        MeshFilter part = Part(single, new Vector3(1f, 0f, 0f), rock);
        Part(single, new Vector3(-1f, 0f, 0f), rock);
        single.AddComponent<CombineChildren>();
        GameObject mixed = Child(null, "Mixed");
        Part(mixed, Vector3.zero, rock);
        Part(mixed, Vector3.zero, grass);
        mixed.AddComponent<CombineChildren>();
        Host.Step();

        Mesh combined = single.GetComponent<MeshFilter>().mesh;
        // The combined vertices are the parts' vertices offset by the parts' local positions,
        // (1,0,0) and (−1,0,0); the parent's z of 5 does not appear in them.
        Assert.Equal(new[] { new Vector3(1f, 0f, 0f), new Vector3(1f, 1f, 0f), new Vector3(-1f, 0f, 0f), new Vector3(-1f, 1f, 0f) }, combined.vertices);
        Assert.Same(rock, single.renderer.material);
        Assert.False(part.renderer.enabled);
        // The mixed parent has two materials, so two combined meshes are added beside the two
        // parts, giving four active filters.
        Assert.Equal(2, mixed.GetComponentsInChildren<MeshFilter>().Length - 2);
        // Child index 3 is the second combined object, which comes after the two parts.
        Assert.Equal("Combined mesh", mixed.transform.GetChild(3).name);
    }

    [Fact]
    public void EffectsLiveForTheirDurationOrAnimation()
    {
        BootScene.Effect("VFX/Timed");
        GameObject animated = Host.NewPrefab("VFX/Animated");
        GameObject model = Child(animated, "Model");
        model.AddComponent<Animation>().AddClip(new AnimationClip { length = 1f }, "burst");
        model.AddComponent<ParticleSystem>();
        animated.AddComponent<AnimatedVFX>().m_clipName = "burst";
        Host.RegisterResource("VFX/Animated", animated);

        // Both pooled effects start their particle systems as soon as they are taken.
        GameEntity timed = ResourcePool.GetResource("VFX/Timed");
        GameEntity burst = ResourcePool.GetResource("VFX/Animated");
        Assert.True(timed.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.True(burst.GetComponentInChildren<ParticleSystem>().isPlaying);
        // At 0.6 s the timed effect is gone, while the animated one is still kept alive by its 1 s
        // clip; at 1.1 s the clip has ended and that effect has died too.
        Host.Advance(0.6f);
        Assert.False(timed.Alive);
        Assert.True(burst.Alive);
        Host.Advance(0.5f);
        Assert.False(burst.Alive);
        // Taking the expired timed effect again returns the same instance from the pool.
        Assert.Same(timed, ResourcePool.GetResource("VFX/Timed"));
    }
}
