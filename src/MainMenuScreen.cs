using UnityEngine;

/// <summary>
/// Handles the main menu screen.
/// </summary>
public class MainMenuScreen : MenuScreen
{
    private const float SCREEN_FADEIN_TIME = 0.5f;
    private const float SCREEN_FADEOUT_TIME = 0.5f;
    
    private const string URL_APPSTORE = "https://itunes.apple.com/us/app/id0000000000?ls=1&mt=8";
    private const string URL_PLAYSTORE = "https://play.google.com/store/apps/details?id=com.example.game";
    private const string URL_WALKTHROUGH = "http://walkthroughs.example/game";

    private enum State
    {
        ENTER,
        IDLE,
        CREDITS,
        EXIT
    }

    // Member data.

    public Texture2D m_webVersionBackground;
    public Texture2D m_mobileBackground;

    private State m_state;

    // Timer for state and animation.
    private float m_timer;
    private float m_timerSample;

    // UI elements.
    private UILabel m_labelVersionString;
    private Transform m_credits;

    private Transform m_buttonMusicOn;
    private Transform m_buttonMusicOff;
    private Transform m_buttonSoundOn;
    private Transform m_buttonSoundOff;
    private Transform m_settingsGroup;
    private UIImageButton m_restorePurchasesButton;

    private Transform m_buttonResetProfile;

    private Transform m_buttonAppstore;
    private Transform m_buttonPlaystore;
    private Transform m_buttonWalkthrough;
    private bool m_displaySettings;

    private UISprite m_overlay;
    private UITexture m_background;

    // Color constants.
    private readonly Color COLOR_OPAQUE = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    private readonly Color COLOR_TRANSPARENT = new Color(1.0f, 1.0f, 1.0f, 0.0f);

    /// <summary>
    /// Get references to UI elements.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        
        UILabel labelVersionString = UnityEx.FindComponentInChild<UILabel>(this.gameObject, "Credits/LabelVersion");
        if (labelVersionString != null)
        {
            labelVersionString.text = Game.Version;
        }

        m_restorePurchasesButton = UnityEx.FindComponentInChild<UIImageButton>(this.gameObject, "AnchorBottomLeft/SettingsGroup/ButtonRestorePurchases");
        m_settingsGroup =          UnityEx.FindComponentInChild<Transform>(this.gameObject, "AnchorBottomLeft/SettingsGroup");
        m_buttonMusicOn =          UnityEx.FindComponentInChild<Transform>(this.gameObject, "AnchorBottomLeft/SettingsGroup/ButtonMusicOn");
        m_buttonMusicOff =         UnityEx.FindComponentInChild<Transform>(this.gameObject, "AnchorBottomLeft/SettingsGroup/ButtonMusicOff");
        m_buttonSoundOn =          UnityEx.FindComponentInChild<Transform>(this.gameObject, "AnchorBottomLeft/SettingsGroup/ButtonSoundOn");
        m_buttonSoundOff =         UnityEx.FindComponentInChild<Transform>(this.gameObject, "AnchorBottomLeft/SettingsGroup/ButtonSoundOff");

        m_buttonResetProfile =     UnityEx.FindComponentInChild<Transform>(this.gameObject, "AnchorBottomRight/ButtonResetProfile");

        m_buttonAppstore =         UnityEx.FindComponentInChild<Transform>(this.gameObject, "AnchorBottom/ButtonAppStore");
        m_buttonPlaystore =        UnityEx.FindComponentInChild<Transform>(this.gameObject, "AnchorBottom/ButtonPlayStore");
        m_buttonWalkthrough =      UnityEx.FindComponentInChild<Transform>(this.gameObject, "AnchorTopRight/ButtonWalkthrough");

        m_overlay =                UnityEx.FindComponentInChild<UISprite>(this.gameObject, "Overlay");
        m_background =             UnityEx.FindComponentInChild<UITexture>(this.gameObject, "Background");

        m_credits =                UnityEx.FindComponentInChild<Transform>(this.gameObject, "Credits");
    }

    /// <summary>
    /// Initialize screen state information.
    /// </summary>
    /// <param name="param">If the string "first" is passed as the screen param, the screen will skip its animations.</param>
    public override void Show(string param)
    {
        base.Show(param);

        SetSettingsDisplay(false);

        m_buttonResetProfile.gameObject.SetActive(false);
 
        #if IS_MOBILE
        
        m_background.mainTexture = m_mobileBackground;
        m_buttonAppstore.gameObject.SetActive(false);
        m_buttonPlaystore.gameObject.SetActive(false);
        m_buttonWalkthrough.gameObject.SetActive(false);
        
        #else
        
        m_background.mainTexture = m_webVersionBackground;
        m_buttonAppstore.gameObject.SetActive(true);
        m_buttonPlaystore.gameObject.SetActive(true);
        m_buttonWalkthrough.gameObject.SetActive(true);
        
        #endif

        if (param == "first")
        {
            SetState(State.IDLE);
        }
        else
        {
            SetState(State.ENTER);
        }
    }

    /// <summary>
    /// Update the state machine. Debug-press of the space key should transition us out of this screen.
    /// </summary>
    public override void Update()
    {
        base.Update();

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
                    SetState(State.IDLE);
                }

                break;
            case State.IDLE:

                // DEBUG
                if (Input.GetKeyDown(KeyCode.Space))
                {
                    SetState(State.EXIT);
                }

                break;
            case State.CREDITS:

                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    SetState(State.IDLE);
                }

                break;
            case State.EXIT:

                // Fade in.
                alpha = Mathf.Clamp01(m_timer / SCREEN_FADEOUT_TIME);
                m_overlay.color = Color.Lerp(COLOR_TRANSPARENT, COLOR_OPAQUE, alpha);

                if (alpha == 1.0f)
                {
                    m_menuManager.SetScreen("WorldSelectScreen");
                }

                break;
        }
    }

    /// <summary>
    /// Setup the internals for each state.
    /// </summary>
    /// <param name="state">The state we wish to be in.</param>
    private void SetState(State state)
    {
        m_state = state;
        m_timer = 0.0f;
        m_timerSample = Time.realtimeSinceStartup;

        switch (state)
        {
            case State.ENTER:
                m_overlay.color = COLOR_OPAQUE;
                NGUITools.SetActive(m_credits.gameObject, false);

                break;
            case State.IDLE:
                m_overlay.color = COLOR_TRANSPARENT;
                NGUITools.SetActive(m_credits.gameObject, false);
                break;
            case State.CREDITS:
                NGUITools.SetActive(m_credits.gameObject, true);
                break;
            case State.EXIT:
                m_overlay.color = COLOR_TRANSPARENT;
                break;
        }
    }

    /// <summary>
    /// Handle button clicks.
    /// </summary>
    /// <param name="button">The button that was clicked.</param>
    public override void OnClick(GameObject button)
    {
        base.OnClick(button);

        Debug.Log(button.name);

        // Handle the events.

        switch (m_state)
        {
            case State.IDLE:
                switch (button.name)
                {
                    case "ButtonPlayStore":
                        Application.OpenURL(URL_PLAYSTORE);
                        return;
                    case "ButtonAppStore":
                        Application.OpenURL(URL_APPSTORE);
                        return;
                    case "ButtonWalkthrough":
                        Application.OpenURL(URL_WALKTHROUGH);
                        return;
                    case "ButtonAbout":
                        SetState(State.CREDITS);
                        return;
                    case "ButtonSettings":
                        ToggleSettingsDisplay();
                        return;
                    case "ButtonSoundOn":
                        AudioManager.SoundEnabled = false;
						PlayerProfile.Save();
                        UpdateSettingsButtonDisplay();
                        return;
                    case "ButtonSoundOff":
                        AudioManager.SoundEnabled = true;
						PlayerProfile.Save();
                        UpdateSettingsButtonDisplay();
                        return;
                    case "ButtonMusicOn":
                        AudioManager.MusicEnabled = false;
						PlayerProfile.Save();
                        UpdateSettingsButtonDisplay();
                        return;
                    case "ButtonMusicOff":
                        AudioManager.MusicEnabled = true;
						PlayerProfile.Save();
                        UpdateSettingsButtonDisplay();
                        return;
                    case "ButtonAnyKey":
                        SetState(State.EXIT);
                        return;
                    case "ButtonRestorePurchases":
                        StoreManager.RestorePurchases();
                        return;
                }
                break;
            case State.CREDITS:
                switch (button.name)
                {
                    case "ButtonAnyKey":
                        SetState(State.IDLE);
                        return;
                }
                break;
        }
    }

    /// <summary>
    /// Toggle the display of the settings buttons.
    /// </summary>
    private void ToggleSettingsDisplay()
    {
        m_displaySettings = !m_displaySettings;
        UpdateSettingsDisplay();
    }
    
    /// <summary>
    /// Set wether the settings buttons should be shown.
    /// </summary>
    /// <param name="show">Wether the settings should be shown or not.</param>
    private void SetSettingsDisplay(bool show)
    {
        m_displaySettings = show;
        UpdateSettingsDisplay();
    }

    /// <summary>
    /// Update the display of the settings buttons.
    /// </summary>
    private void UpdateSettingsDisplay()
    {
        if (m_displaySettings) 
        {
            NGUITools.SetActive(m_settingsGroup.gameObject, true);
            UpdateSettingsButtonDisplay();
        }
        else
        {
            NGUITools.SetActive(m_settingsGroup.gameObject, false);
        }
    }

    /// <summary>
    /// Update the settings buttons display to whatever it needs to be.
    /// </summary>
    private void UpdateSettingsButtonDisplay()
    {
        if (AudioManager.SoundEnabled)
        {
            NGUITools.SetActive(m_buttonSoundOn.gameObject, true);
            NGUITools.SetActive(m_buttonSoundOff.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(m_buttonSoundOn.gameObject, false);
            NGUITools.SetActive(m_buttonSoundOff.gameObject, true);
        }

        if (AudioManager.MusicEnabled)
        {
            NGUITools.SetActive(m_buttonMusicOn.gameObject, true);
            NGUITools.SetActive(m_buttonMusicOff.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(m_buttonMusicOn.gameObject, false);
            NGUITools.SetActive(m_buttonMusicOff.gameObject, true);
        }
    }
}
