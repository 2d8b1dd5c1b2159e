/*
 * Runs one level's screen as a state machine. It fades in from black, starts the level intro and
 * shows the objectives, then moves between play, pause, revive, tutorial, outro and stats, and
 * finally fades back to black and opens the next screen. States change from three sources:
 * EventManager level events, button clicks in OnClick, and keys polled in Update. SetState is the
 * single entry point; it runs OnStateExit for the old state, restarts the timer, and shows or
 * hides the HUD and dialogs. Where to go next is stored in m_exitAction when EXIT starts, and it
 * is carried out after the fade-out and a short delay.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameScreen : MenuScreen
{
    private const float SCREEN_FADEIN_TIME = 0.5f;
    private const float SCREEN_FADEOUT_TIME = 0.5f;
    private const float OBJECTIVE_DISPLAY_SPACING = 70.0f;
    private const float EXIT_DELAY = 0.25f;

    /// <summary>
    /// Prefab for one objective row; SetupHUDDisplay reads a HUDObjectiveDisplay component from
    /// each instance of it.
    /// </summary>
    public GameObject m_hudObjectivePrefab;

    private GameObjectivesDialog m_objectivesDialog;
    private GameEndDialog m_endDialog;
    private GamePauseDialog m_pauseDialog;
    private GameReviveDialog m_reviveDialog;
    private GameTutorialDialog m_tutorialDialog;
    private HUDPowerupManager m_powerupDisplayManager;
    private Transform m_hudRoot;
    private Transform m_objectivesContainer;
    private Level m_level;
    private UISprite m_overlay;
    /// <summary>
    /// Black overlay colours; the fades lerp between them, so only the alpha changes.
    /// </summary>
    private readonly Color COLOR_OPAQUE = new Color(0f, 0f, 0f, 1f);
    private readonly Color COLOR_TRANSPARENT = new Color(0f, 0f, 0f, 0f);
    /// <summary>
    /// Starts in ENTER, and Show sets it back to ENTER on every showing.
    /// </summary>
    private State m_state = State.ENTER;
    /// <summary>
    /// Seconds spent in the current state, in real time. SetState zeroes it and Update adds the
    /// time since m_timerSample each frame, so fades and delays do not depend on Time.timeScale.
    /// </summary>
    private float m_timer = 0;
    private float m_timerSample = 0;
    /// <summary>
    /// Set by OnClick or Update together with the move to EXIT, and read in EXIT_DELAY to pick the
    /// next screen.
    /// </summary>
    private ExitAction m_exitAction;

    /// <summary>
    /// Rows made by SetupHUDDisplay, one per win or lose condition, kept so TeardownHUDDisplay can
    /// unbind and destroy them.
    /// </summary>
    private List<HUDObjectiveDisplay> m_objectiveDisplayItems;

    AdMediator m_adMediator;

    /// <summary>
    /// Caches the child dialogs and HUD parts once; the objectives container is looked up by path
    /// under the HUD child.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        m_objectivesDialog = GetComponentInChildren<GameObjectivesDialog>();
        m_endDialog = GetComponentInChildren<GameEndDialog>();
        m_pauseDialog = GetComponentInChildren<GamePauseDialog>();
        m_reviveDialog = GetComponentInChildren<GameReviveDialog>();
        m_tutorialDialog = GetComponentInChildren<GameTutorialDialog>();
        m_powerupDisplayManager = GetComponentInChildren<HUDPowerupManager>();
        m_overlay = UnityEx.FindComponentInChild<UISprite>(gameObject, "Overlay");
        m_hudRoot = transform.Find("HUD");
        m_objectivesContainer = m_hudRoot.transform.FindChild("AnchorTopRight/ObjectivesContainer");
        // Found anywhere in the scene rather than under this screen, and used only when STATS is
        // entered.
        m_adMediator = FindObjectOfType(typeof(AdMediator)) as AdMediator;
    }

    /// <summary>
    /// Each subscription here is removed in OnDisable, so level events drive this screen only while
    /// it is enabled.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        EventManager.OnReviveSequenceEnded += HandleReviveSequenceEnded;
        EventManager.OnReviveSequenceStarted += HandleReviveSequenceStarted;
        EventManager.OnLevelOutroStarted += HandleLevelOutroStarted;
        EventManager.OnLevelOutroEnded += HandleLevelOutroEnded;
        EventManager.OnLevelStarted += HandleLevelStarted;
        EventManager.OnTutorialActivated += HandleTutorialActivated;
        EventManager.OnTutorialDismissed += HandleTutorialDismissed;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        EventManager.OnReviveSequenceEnded -= HandleReviveSequenceEnded;
        EventManager.OnReviveSequenceStarted -= HandleReviveSequenceStarted;
        EventManager.OnLevelOutroStarted -= HandleLevelOutroStarted;
        EventManager.OnLevelOutroEnded -= HandleLevelOutroEnded;
        EventManager.OnLevelStarted -= HandleLevelStarted;
        EventManager.OnTutorialActivated -= HandleTutorialActivated;
        EventManager.OnTutorialDismissed -= HandleTutorialDismissed;
    }

    /// <summary>
    /// Looks up the Level on each showing and restarts from ENTER, which builds the objective rows.
    /// Every dialog object is then deactivated, so the screen opens with none of them active.
    /// </summary>
    public override void Show(string param)
    {
        base.Show(param);
        m_level = FindObjectOfType(typeof(Level)) as Level;

        SetState(State.ENTER);
        NGUITools.SetActive(m_objectivesDialog.gameObject, false);
        NGUITools.SetActive(m_endDialog.gameObject, false);
        NGUITools.SetActive(m_pauseDialog.gameObject, false);
        NGUITools.SetActive(m_reviveDialog.gameObject, false);
        NGUITools.SetActive(m_tutorialDialog.gameObject, false);
    }

    void HandleLevelOutroStarted(Level level)
    {
        SetState(State.OUTRO);
    }

    void HandleLevelOutroEnded(Level level)
    {
        SetState(State.STATS);
    }

    /// <summary>
    /// Clears the powerup display, then shows the HUD by entering GAME.
    /// </summary>
    void HandleLevelStarted(Level level)
    {
        m_powerupDisplayManager.HideAll();
        SetState(State.GAME);
    }

    void HandleReviveSequenceStarted(Level level)
    {
        SetState(State.REVIVE);
    }

    /// <summary>
    /// The revive dialog is hidden here, on the event, because OnClick in REVIVE only raises the
    /// revive events and leaves the state alone.
    /// </summary>
    void HandleReviveSequenceEnded(Level level)
    {
        m_reviveDialog.Hide();
        SetState(State.GAME);
    }

    /// <summary>
    /// Unlike the other dialogs, the tutorial dialog is also deactivated after it is hidden.
    /// </summary>
    void HandleTutorialDismissed()
    {
        m_tutorialDialog.Hide();
        NGUITools.SetActive(m_tutorialDialog.gameObject, false);
        SetState(State.GAME);
    }

    /// <summary>
    /// SetState activates and shows the dialog first; SetTutorial then receives the input that
    /// dismisses it.
    /// </summary>
    void HandleTutorialActivated(InputAction dismissAction)
    {
        SetState(State.TUTORIAL);
        m_tutorialDialog.SetTutorial(dismissAction);
    }

    /// <summary>
    /// Clicks are matched by button name, and only in the states listed below. ENTER and EXIT are
    /// turned away early, and any other state, such as OUTRO or EXIT_DELAY, has no case and ignores
    /// clicks.
    /// </summary>
    public override void OnClick(GameObject button)
    {
        if (m_state == State.EXIT || m_state == State.ENTER) {
            return;
        }

        switch (m_state) {
            case State.OBJECTIVES:
                switch (button.name) {
                    case "ButtonStart":
                        SetState(State.OBJECTIVES_EXIT);
                        break;
                }
                break;

            case State.GAME:
                switch (button.name) {
                    case "ButtonPause":
                        SetState(State.PAUSE);
                        break;
                }
                break;

            case State.PAUSE:
                switch (button.name) {
                    // Leaving from pause aborts the running level first; the game stays paused
                    // until EXIT_DELAY calls ResumeGame.
                    case "ButtonRestart":
                        m_level.Abort();
                        m_exitAction = ExitAction.RESTART_LEVEL;
                        SetState(State.EXIT);
                        break;

                    // Resume undoes the PauseGame that SetState ran on entering PAUSE.
                    case "ButtonResume":
                        ResumeGame();
                        m_pauseDialog.Hide();
                        SetState(State.GAME);
                        break;

                    case "ButtonQuit":
                        m_level.Abort();
                        m_exitAction = ExitAction.BACK_TO_MENU;
                        SetState(State.EXIT);
                        break;
                }
                break;

            // These only raise events; the state leaves REVIVE when HandleReviveSequenceEnded or
            // another level event arrives.
            case State.REVIVE:
                switch (button.name) {
                    case "ButtonRevive":
                        EventManager.RaiseReviveConsumed();
                        break;

                    case "ButtonCancel":
                        EventManager.RaiseReviveDeclined();
                        break;
                }
                break;

            // Unlike the exits from PAUSE, these exits do not call Abort.
            case State.STATS:
                switch (button.name) {
                    case "ButtonRestart":
                        m_exitAction = ExitAction.RESTART_LEVEL;
                        SetState(State.EXIT);
                        break;

                    // Without a next level this button leads to world selection, whatever the
                    // level's outcome.
                    case "ButtonNextLevel":
                        if (m_level.HasNextLevel) {
                            m_exitAction = ExitAction.NEXT_LEVEL;
                            SetState(State.EXIT);
                        } else {
                            m_exitAction = ExitAction.BACK_TO_WORLD_SELECTION;
                            SetState(State.EXIT);
                        }
                        break;

                    case "ButtonQuit":
                        m_exitAction = ExitAction.BACK_TO_MENU;
                        SetState(State.EXIT);
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Unity calls this when the app is suspended or resumed. Only a suspend during GAME pauses, so
    /// any dialog already open is left as it is.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused && m_state == State.GAME) {
            SetState(State.PAUSE);
        }
    }

    /// <summary>
    /// Advances the real-time timer, then runs the per-state work: fades in ENTER and EXIT, key
    /// input in the interactive states, and the final screen switch in EXIT_DELAY.
    /// </summary>
    public override void Update()
    {
        base.Update();

        m_timer += Time.realtimeSinceStartup - m_timerSample;
        m_timerSample = Time.realtimeSinceStartup;

        switch (m_state) {
            case State.ENTER:
                {
                    // Clamp01 makes the factor exactly 1 once m_timer reaches 0.5 s. At 0.25 s it
                    // is 0.5, so the overlay is half transparent.
                    float fadeFactor = Mathf.Clamp01(m_timer / SCREEN_FADEIN_TIME);
                    m_overlay.color = Color.Lerp(COLOR_OPAQUE, COLOR_TRANSPARENT, fadeFactor);
                    if (fadeFactor == 1f) {
                        SetState(State.INTRO);
                    }
                }
                break;

            case State.OBJECTIVES:

                // Space acts like ButtonStart. Escape aborts the level before it starts and goes
                // back to the level list.
                if (Input.GetKeyDown(KeyCode.Space)) {
                    SetState(State.OBJECTIVES_EXIT);
                } else if (Input.GetKeyDown(KeyCode.Escape)) {
                    m_level.Abort();
                    m_exitAction = ExitAction.BACK_TO_MENU;
                    SetState(State.EXIT);
                }
                break;

            case State.OBJECTIVES_EXIT:
                // Waits for the objectives dialog to finish hiding; leaving OBJECTIVES_EXIT is
                // what starts the level, through OnStateExit.
                if (!m_objectivesDialog.Visible()) {
                    SetState(State.OBJECTIVES_OUT);
                }
                break;

            case State.GAME:
                if (Input.GetKeyDown(KeyCode.Escape)) {
                    SetState(State.PAUSE);
                }
                break;

            // Escape toggles: it opened PAUSE from GAME, and here it closes pause the same way
            // ButtonResume does.
            case State.PAUSE:
                if (Input.GetKeyDown(KeyCode.Escape)) {
                    ResumeGame();
                    m_pauseDialog.Hide();
                    SetState(State.GAME);
                }
                break;

            // Escape counts as declining the revive.
            case State.REVIVE:
                if (Input.GetKeyDown(KeyCode.Escape)) {
                    EventManager.RaiseReviveDeclined();
                }
                break;

            case State.STATS:
                if (Input.GetKeyDown(KeyCode.Escape)) {
                    m_exitAction = ExitAction.BACK_TO_MENU;
                    SetState(State.EXIT);
                } else if (Input.GetKeyDown(KeyCode.Space)) {
                    // Space picks the next level when the level was won or its data is
                    // COMPLETE, and a next level exists. Won with no next level goes to world
                    // selection. Anything else, such as a failed level not yet complete, restarts
                    // it.
                    if ((m_level.Conclusion == LevelConclusion.WIN ||
                        WorldManager.GetLevelDataByPath(m_level.LevelPath).LockState == LevelLockState.COMPLETE) &&
                        m_level.HasNextLevel) {
                        m_exitAction = ExitAction.NEXT_LEVEL;
                        SetState(State.EXIT);
                    } else if (m_level.Conclusion == LevelConclusion.WIN && !m_level.HasNextLevel) {
                        m_exitAction = ExitAction.BACK_TO_WORLD_SELECTION;
                        SetState(State.EXIT);
                    } else {
                        m_exitAction = ExitAction.RESTART_LEVEL;
                        SetState(State.EXIT);
                    }
                }
                break;

            case State.EXIT:
                {
                    // Mirrors ENTER: SetState made the overlay transparent, and it reaches opaque
                    // black after 0.5 s.
                    float fadeFactor = Mathf.Clamp01(m_timer / SCREEN_FADEOUT_TIME);
                    m_overlay.color = Color.Lerp(COLOR_TRANSPARENT, COLOR_OPAQUE, fadeFactor);
                    if (fadeFactor == 1f) {
                        SetState(State.EXIT_DELAY);
                    }
                }
                break;
            case State.EXIT_DELAY:
                // Runs 0.25 s after the overlay is fully black, so the level end and the screen
                // change happen out of sight.
                if (m_timer >= EXIT_DELAY) {
                    // Resumes first, so a level left from PAUSE does not stay paused for the next
                    // screen.
                    ResumeGame();
                    m_level.EndLevel();
                    TeardownHUDDisplay();
                    switch (m_exitAction) {
                        case ExitAction.BACK_TO_MENU:
                            m_menuManager.SetScreen("LevelSelectScreen", WorldSelectScreen.lastSelectedWorld, true);
                            break;
                        case ExitAction.BACK_TO_WORLD_SELECTION:
                            m_menuManager.SetScreen("WorldSelectScreen", string.Empty, true);
                            break;
                        case ExitAction.NEXT_LEVEL:
                            // HasNextLevel is checked again; without a next level the player is
                            // sent to the level list of the last selected world.
                            if (m_level.HasNextLevel) {
                                // The next level's path is announced before GameScreen is shown
                                // again; RESTART_LEVEL does the same with the current path.
                                EventManager.RaiseLevelSelected(m_level.NextLevelPath);
                                m_menuManager.SetScreen("GameScreen", null, false);
                            } else {
                                m_menuManager.SetScreen("LevelSelectScreen", WorldSelectScreen.lastSelectedWorld, true);
                            }
                            break;
                        case ExitAction.RESTART_LEVEL:
                            EventManager.RaiseLevelSelected(m_level.LevelPath);
                            m_menuManager.SetScreen("GameScreen", null, false);
                            break;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Stacks one row per goal downward from the container's origin, win conditions first, with a
    /// single index running across both lists. With two win conditions and one lose condition, the
    /// rows sit at y 0, -70 and -140, and BindGoal gets true for wins and false for losses.
    /// </summary>
    void SetupHUDDisplay()
    {
        int objectiveDisplayIndex = 0;

        m_objectiveDisplayItems = new List<HUDObjectiveDisplay>();

        foreach (GoalBase goal in m_level.WinConditions) {
            GameObject ui = NGUITools.AddChild(m_objectivesContainer.gameObject, m_hudObjectivePrefab);
            ui.transform.localPosition = Vector3.zero + Vector3.down * OBJECTIVE_DISPLAY_SPACING * objectiveDisplayIndex;
            HUDObjectiveDisplay display = ui.GetComponent<HUDObjectiveDisplay>();
            display.BindGoal(goal, true);
            m_objectiveDisplayItems.Add(display);
            ++objectiveDisplayIndex;
        }
        foreach (GoalBase goal in m_level.LoseConditions) {
            GameObject ui = NGUITools.AddChild(m_objectivesContainer.gameObject, m_hudObjectivePrefab);
            ui.transform.localPosition = Vector3.zero + Vector3.down * OBJECTIVE_DISPLAY_SPACING * objectiveDisplayIndex;
            HUDObjectiveDisplay display = ui.GetComponent<HUDObjectiveDisplay>();
            display.BindGoal(goal, false);
            m_objectiveDisplayItems.Add(display);
            ++objectiveDisplayIndex;
        }
    }

    /// <summary>
    /// Called from EXIT_DELAY after EndLevel; each row is unbound before its object is destroyed.
    /// </summary>
    void TeardownHUDDisplay()
    {
        foreach (HUDObjectiveDisplay display in m_objectiveDisplayItems) {
            display.UnbindGoal();
            Object.Destroy(display.gameObject);
        }
        m_objectiveDisplayItems.Clear();
    }

    /// <summary>
    /// Every state change goes through here, so OnStateExit always sees the old state and the timer
    /// always restarts from zero. States with no case below, such as OBJECTIVES_OUT or EXIT_DELAY,
    /// change nothing else.
    /// </summary>
    void SetState(State state)
    {
        OnStateExit(m_state);
        m_state = state;
        m_timer = 0f;
        m_timerSample = Time.realtimeSinceStartup;

        switch (state) {
            case State.ENTER:
                // The rows are built while the HUD root is inactive and the overlay is opaque, so
                // nothing shows until the fade-in.
                SetupHUDDisplay();
                NGUITools.SetActive(m_hudRoot.gameObject, false);
                m_overlay.color = COLOR_OPAQUE;
                break;

            case State.INTRO:
                // INTRO lasts no frame: after starting the intro, it moves straight on to
                // OBJECTIVES within this same call.
                m_level.StartIntro();
                SetState(State.OBJECTIVES);
                break;

            case State.OBJECTIVES:
                NGUITools.SetActive(m_hudRoot.gameObject, false);
                NGUITools.SetActive(m_objectivesDialog.gameObject, true);
                m_objectivesDialog.Show();
                break;

            case State.OBJECTIVES_EXIT:
                m_objectivesDialog.Hide();
                break;

            case State.GAME:
                NGUITools.SetActive(m_hudRoot.gameObject, true);
                break;

            case State.PAUSE:
                // The game is paused on entry; ButtonResume, Escape and the EXIT_DELAY step are
                // what call ResumeGame.
                PauseGame();
                NGUITools.SetActive(m_hudRoot.gameObject, false);
                NGUITools.SetActive(m_pauseDialog.gameObject, true);
                m_pauseDialog.Show();
                break;

            case State.OUTRO:
                NGUITools.SetActive(m_hudRoot.gameObject, false);
                break;

            case State.REVIVE:
                NGUITools.SetActive(m_hudRoot.gameObject, false);
                NGUITools.SetActive(m_reviveDialog.gameObject, true);
                m_reviveDialog.Show();
                break;

            case State.STATS:
                NGUITools.SetActive(m_hudRoot.gameObject, false);
                NGUITools.SetActive(m_endDialog.gameObject, true);
                m_endDialog.Show();
                // The ad request is keyed by the name "LevelEndScreen".
                m_adMediator.ManualShow("LevelEndScreen");
                break;

            case State.TUTORIAL:
                NGUITools.SetActive(m_hudRoot.gameObject, false);
                NGUITools.SetActive(m_tutorialDialog.gameObject, true);
                m_tutorialDialog.Show();
                break;

            case State.EXIT:
                // The fade-out starts from a fully transparent overlay.
                m_overlay.color = COLOR_TRANSPARENT;
                break;
        }
    }

    /// <summary>
    /// Only leaving OBJECTIVES_EXIT has an effect: the level starts, whichever state comes next.
    /// </summary>
    void OnStateExit(State state)
    {
        switch (state) {
            case State.OBJECTIVES_EXIT:
                m_level.StartLevel();
                break;
        }
    }

    void PauseGame()
    {
        Game.PauseGame();
    }

    void ResumeGame()
    {
        Game.ResumeGame();
    }

    /// <summary>
    /// States of the screen; INTRO and OBJECTIVES_OUT have no per-frame work in Update.
    /// </summary>
    private enum State
    {
        ENTER,
        INTRO,
        OUTRO,
        GAME,
        OBJECTIVES,
        OBJECTIVES_EXIT,
        OBJECTIVES_OUT,
        PAUSE,
        STATS,
        TUTORIAL,
        REVIVE,
        EXIT,
        EXIT_DELAY,
    }

    /// <summary>
    /// Where EXIT_DELAY sends the player once the fade-out is done.
    /// </summary>
    private enum ExitAction
    {
        BACK_TO_MENU,
        BACK_TO_WORLD_SELECTION,
        NEXT_LEVEL,
        RESTART_LEVEL,
    }
}
