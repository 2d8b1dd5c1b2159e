/*
 * Plays one world's story and then starts its level. Show stores its param as the level id and
 * enters ENTER, where the opaque overlay fades to transparent over SCREEN_FADEIN_TIME. READY lasts
 * until m_storyDuration seconds pass, or Escape or Space is pressed, or ButtonAnyKey is clicked.
 * EXIT then fades the overlay back to opaque, and EXIT_DELAY holds it for EXIT_DELAY seconds
 * before raising the level-selected event and switching to GameScreen.
 */
using UnityEngine;

/// <summary>
/// Story screen - Show for each world prior to showing Level screen.
/// </summary>
public class StoryScreen : MenuScreen 
{
    private const float SCREEN_FADEIN_TIME = 0.5f;
    private const float SCREEN_FADEOUT_TIME = 0.5f;
    private const float EXIT_DELAY = 0.25f;

    private enum State
    {
        ENTER,
        READY,
        EXIT,
        EXIT_DELAY
    }

    /// <summary>
    /// Counted from entering READY, since SetState resets the timer, so the fade-in is not part of
    /// it. A full run is about 0.5 + 20 + 0.5 + 0.25 = 21.25 seconds.
    /// </summary>
    private float m_storyDuration = 20.0f;

    private State m_state;
    
    // Timer for state and animation.
    private float m_timer;
    private float m_timerSample;

    private string m_firstLevel;

    private UISprite m_overlay;

    // Color constants.
    private readonly Color COLOR_OPAQUE = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    private readonly Color COLOR_TRANSPARENT = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    
    // Called once per startup.
    public override void Awake()
    {
        base.Awake();

        m_overlay = UnityEx.FindComponentInChild<UISprite>(this.gameObject, "Overlay");
    }

    // Prepare screen to be seen.
    public override void Show(string param)
    {
        base.Show(param);
        
        // Kept unchanged until EXIT_DELAY hands it to RaiseLevelSelected.
        m_firstLevel = param;

        SetState(State.ENTER);
    }

    /// <summary>
    /// Check for input and cancel the story.
    /// </summary>
    public override void Update()
    {
        base.Update();
        
        // Adds the real time since the last sample. realtimeSinceStartup is not scaled by
        // Time.timeScale, so the story keeps running even when game time is slowed or stopped.
        m_timer += Time.realtimeSinceStartup - m_timerSample;
        m_timerSample = Time.realtimeSinceStartup;
        
        switch (m_state)
        {
            case State.ENTER:
                
                // Fade out.
                
                float alpha = Mathf.Clamp01(m_timer / SCREEN_FADEIN_TIME);
                m_overlay.color = Color.Lerp(COLOR_OPAQUE, COLOR_TRANSPARENT, alpha);
                
                if (alpha == 1.0f)
                {
                    SetState(State.READY);
                }
                
                break;
            case State.READY:

                // All three triggers lead to EXIT. If more than one fires in the same frame,
                // SetState only runs again and resets the timer.
                if (m_timer > m_storyDuration)
                {
                    SetState(State.EXIT);
                }

                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    SetState(State.EXIT);
                }

                if (Input.GetKeyDown(KeyCode.Space))
                {
                    SetState(State.EXIT);
                }

                break;
            case State.EXIT:
                
                // Fade in.
                alpha = Mathf.Clamp01(m_timer / SCREEN_FADEOUT_TIME);
                m_overlay.color = Color.Lerp(COLOR_TRANSPARENT, COLOR_OPAQUE, alpha);

                if (alpha == 1.0f)
                {
                    SetState(State.EXIT_DELAY);
                }
                
                break;
            case State.EXIT_DELAY:

                // The overlay stays opaque here because SetState sets no color for EXIT_DELAY.
                if (m_timer > EXIT_DELAY)
                {
                    EventManager.RaiseLevelSelected(m_firstLevel);
                    m_menuManager.SetScreen("GameScreen");
                }

                break;
        }
    }

    public override void OnClick(GameObject button) 
    {
        // Clicks during the fades or the final delay are ignored, so a late click cannot restart
        // the EXIT fade.
        if (m_state != State.READY)
            return;
    
        switch (button.name)
        {
            case "ButtonAnyKey":
                SetState(State.EXIT);
                return;
        }
    }

    private void SetState(State state)
    {
        m_state = state;
        // Sampling now means the next Update adds only the time after this switch, so each state's
        // timer starts from zero.
        m_timerSample = Time.realtimeSinceStartup;
        m_timer = 0.0f;

        switch (state)
        {
            // READY and EXIT_DELAY keep the overlay as it is: transparent at the end of ENTER, and
            // opaque at the end of EXIT.
            case State.ENTER:
                m_overlay.color = COLOR_OPAQUE;
                break;
            case State.EXIT:
                m_overlay.color = COLOR_TRANSPARENT;
                break;
        }
    }
}
