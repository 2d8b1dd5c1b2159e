/*
 * Waits until Game reports it is loaded and at least two seconds have passed on this screen, then
 * fades a white overlay to opaque over half a second and switches to MainMenuScreen. Timing uses
 * real time sampled each frame, and SetState restarts it for every state.
 */
using UnityEngine;

public class LoadingScreen : MenuScreen
{
    private const float MINIMUM_LOAD_TIME = 2f;
    private const float SCREEN_FADEIN_TIME = 0.5f;
    private const float SCREEN_FADEOUT_TIME = 0.5f;

    private readonly Color COLOR_OPAQUE = new Color(1f, 1f, 1f, 1f);
    private readonly Color COLOR_TRANSPARENT = new Color(1f, 1f, 1f, 0f);
    private State m_state = State.LOADING;
    private UISprite m_overlay;

    /// <summary>
    /// READY waits longer than this many seconds; at 0 it moves to EXIT on the first frame in which
    /// any time has passed.
    /// </summary>
    private float m_idleAfterLoad = 0;
    private float m_timer = 0;
    private float m_timerSample = 0;

    public override void Awake()
    {
        base.Awake();
        m_overlay = UnityEx.FindComponentInChild<UISprite>(gameObject, "Overlay");
    }

    public override void Show(string param)
    {
        base.Show(param);
        SetState(State.LOADING);
    }

    public override void Update()
    {
        base.Update();

        m_timer += Time.realtimeSinceStartup - m_timerSample;
        m_timerSample = Time.realtimeSinceStartup;

        switch (m_state) {
            case State.LOADING:
                // Both conditions must hold, so a load that finishes in 0.5 s still keeps the
                // screen up for 2 s.
                if (Game.Loaded && m_timer >= MINIMUM_LOAD_TIME) {
                    SetState(State.READY);
                }
                break;

            case State.READY:
                if (m_timer > m_idleAfterLoad) {
                    SetState(State.EXIT);
                }
                break;

            case State.EXIT:
                {
                    // At 0.25 s the overlay is half white; at 0.5 s the factor is exactly 1 and
                    // the main menu is opened.
                    float fadeFactor = Mathf.Clamp01(m_timer / SCREEN_FADEIN_TIME);
                    m_overlay.color = Color.Lerp(COLOR_TRANSPARENT, COLOR_OPAQUE, fadeFactor);
                    if (fadeFactor == 1f) {
                        m_menuManager.SetScreen("MainMenuScreen", string.Empty, true);
                    }
                }
                break;
        }
    }

    void SetState(State state)
    {
        m_state = state;
        m_timerSample = Time.realtimeSinceStartup;
        m_timer = 0f;

        switch (state) {
            case State.LOADING:
                m_overlay.color = COLOR_TRANSPARENT;
                break;

            case State.EXIT:
                m_overlay.color = COLOR_TRANSPARENT;
                break;
        }
    }

    private enum State
    {
        LOADING,
        READY,
        EXIT,
    }
}
