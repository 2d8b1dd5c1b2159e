/*
 * Builds a paged grid of level buttons for the world id passed to Show, lets the player pick a
 * level by clicking it or pressing Space, and fades to black before leaving. Show creates pages of
 * nine buttons and names each button "index%path", so OnClick can recover the path; Hide destroys
 * those pages again. Update runs an ENTER fade-in, IDLE input, an EXIT fade-out and an EXIT_DELAY
 * wait, timed in real seconds. Going back switches screens as soon as the fade ends, while playing
 * a level waits 0.25 s more and then opens StoryScreen for level number 1 or GameScreen for any
 * other.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelSelectScreen : MenuScreen
{
    /// <summary>
    /// Layout of the level grid: pages sit PAGE_WIDTH apart horizontally at height PAGE_TOP, and
    /// each holds ITEMS_PER_PAGE buttons.
    /// </summary>
    private const float PAGE_TOP = 360f;
    private const float PAGE_WIDTH = 570f;
    private const int ITEMS_PER_PAGE = 9;
    private const float SCREEN_FADEIN_TIME = 0.5f;
    private const float SCREEN_FADEOUT_TIME = 0.5f;
    private const float EXIT_DELAY = 0.25f;

    public GameObject m_levelGridPanel;
    public GameObject m_prefGridPage;
    public GameObject m_prefLevelButton;
    private UILabel m_worldName;
    private UIDraggablePanel m_dragPanel;
    private ExitAction m_exitAction;
    /// <summary>
    /// Path of the level that Space opens; set to the world's last unlocked level on ENTER and to
    /// the clicked level on a click.
    /// </summary>
    private string m_selectedLevel;
    private string m_currentWorldId;
    private UISprite m_overlay;
    private readonly Color COLOR_OPAQUE = new Color(0f, 0f, 0f, 1f);
    private readonly Color COLOR_TRANSPARENT = new Color(0f, 0f, 0f, 0f);
    private State m_state = State.ENTER;
    private float m_timer = 0;
    private float m_timerSample = 0;

    public override void Awake()
    {
        base.Awake();
        m_overlay = UnityEx.FindComponentInChild<UISprite>(gameObject, "Overlay");
        m_worldName = UnityEx.FindComponentInChild<UILabel>(gameObject, "AnchorBottom/LabelName");
        m_dragPanel = GetComponentInChildren<UIDraggablePanel>();
    }

    public override void Update()
    {
        base.Update();

        m_timer += Time.realtimeSinceStartup - m_timerSample;
        m_timerSample = Time.realtimeSinceStartup;

        switch (m_state) {
            case State.ENTER:
                {
                    float fadeFactor = Mathf.Clamp01(m_timer / SCREEN_FADEIN_TIME);
                    m_overlay.color = Color.Lerp(COLOR_OPAQUE, COLOR_TRANSPARENT, fadeFactor);
                    if (fadeFactor == 1f) {
                        SetState(State.IDLE);
                    }
                }
                break;

            case State.IDLE:
                // Escape and Space are separate checks, so both can act in one frame.
                if (Input.GetKeyDown(KeyCode.Escape)) {
                    m_exitAction = ExitAction.BACK;
                    SetState(State.EXIT);
                }
                if (Input.GetKeyDown(KeyCode.Space)) {
                    // Space opens m_selectedLevel. A missing world or level ends the frame with no
                    // change, and a locked level only raises the locked-level event.
                    WorldData wd = WorldManager.GetWorldById(m_currentWorldId);
                    if (wd == null) {
                        return;
                    }
                    LevelData ld = wd.GetLevelByPath(m_selectedLevel);
                    if (ld == null) {
                        return;
                    }
                    if (ld.LockState == LevelLockState.LOCKED) {
                        EventManager.RaiseGameLockedLevelSelected(ld);
                    } else {
                        m_exitAction = ExitAction.PLAY_LEVEL;
                        SetState(State.EXIT);
                    }
                }
                break;

            case State.EXIT:
                {
                    float fadeFactor = Mathf.Clamp01(m_timer / SCREEN_FADEOUT_TIME);
                    m_overlay.color = Color.Lerp(COLOR_TRANSPARENT, COLOR_OPAQUE, fadeFactor);
                    if (fadeFactor == 1f) {
                        // BACK switches screens as soon as the fade ends; PLAY_LEVEL waits in
                        // EXIT_DELAY first.
                        switch (m_exitAction) {
                        case ExitAction.BACK:
                            m_menuManager.SetScreen("WorldSelectScreen", null, false);
                            break;
                        case ExitAction.PLAY_LEVEL:
                            SetState(State.EXIT_DELAY);
                            break;
                        }
                    }
                }
                break;

            case State.EXIT_DELAY:
                if (m_timer >= EXIT_DELAY) {
                    switch (m_exitAction) {
                    case ExitAction.PLAY_LEVEL:
                        int levelNumber = WorldManager.GetLevelNumberByPath(m_selectedLevel);
                        // Level number 1 goes through StoryScreen with the level path as its
                        // parameter; any other level is announced and GameScreen is opened.
                        if (levelNumber == 1) {
                            m_menuManager.SetScreen("StoryScreen", m_selectedLevel, false);	
                        } else {
                            EventManager.RaiseLevelSelected(m_selectedLevel);
                            m_menuManager.SetScreen("GameScreen", null, false);
                        }
                        break;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// There is no exit hook here; only ENTER and EXIT set anything besides the state and the
    /// timer.
    /// </summary>
    void SetState(State state)
    {
        m_state = state;
        m_timer = 0f;
        m_timerSample = Time.realtimeSinceStartup;

        switch (state) {
            case State.ENTER:
                m_overlay.color = COLOR_OPAQUE;
                // ENTER preselects the world's last unlocked level, so Space opens it when nothing
                // was clicked.
                m_selectedLevel = WorldManager.GetLastUnlockedLevelPath(m_currentWorldId);
                break;

            case State.EXIT:
                m_overlay.color = COLOR_TRANSPARENT;
                break;
        }
    }

    /// <summary>
    /// Stores the world id, builds the button pages from the world's level list, shows the world
    /// name, and only then enters ENTER, which reads m_currentWorldId to preselect a level.
    /// </summary>
    public override void Show(string param)
    {
        base.Show(param);
        m_currentWorldId = param;
        WorldData wd = WorldManager.GetWorldById(m_currentWorldId);
        List<LevelData> levels = wd.Levels;
        int index = 0;
        int pageNumber = 0;

        // Springs the drag panel back to x 0, showing the first page.
        SpringPanel.Begin(m_dragPanel.gameObject, new Vector3(0, m_dragPanel.transform.position.y, m_dragPanel.transform.position.z), 100f);

        GameObject pageRoot;
        GameObject page = null;
        foreach (LevelData ld in levels) {
            // A new page starts at index 0, 9, 18 and so on. With 20 levels there are three pages,
            // at x 0, 570 and 1140, and index 10 goes on the second page.
            if (index == 0 || index % ITEMS_PER_PAGE == 0) {
                pageRoot = NGUITools.AddChild(m_levelGridPanel, m_prefGridPage);
                pageRoot.transform.localPosition = new Vector3(PAGE_WIDTH * pageNumber, PAGE_TOP, 0.0f);
                Transform gpt = pageRoot.transform.FindChild("Page");
                page = gpt.gameObject;
                ++pageNumber;
            }
            GameObject button = NGUITools.AddChild(page, m_prefLevelButton);
            // The name "index%path", such as "3%" followed by the path, is how OnClick recovers
            // the level.
            button.name = string.Format("{0}%{1}", index, ld.LevelPath);
            LevelSelectButton lsb = button.GetComponent<LevelSelectButton>();
            lsb.SetLevelData(ld, index);
            // The clickable child reports to this screen's OnClick and passes itself, which is why
            // OnClick reads its parent's name.
            UIButtonMessage bm = UnityEx.FindComponentInChild<UIButtonMessage>(button, "Button");
            bm.target = gameObject;
            bm.functionName = "OnClick";
            ++index;
        }
        // Turns the two characters backslash and n in the world name into a real line break.
        m_worldName.text = wd.WorldName.Replace("\\n", "\n");
        SetState(State.ENTER);
    }

    /// <summary>
    /// Destroys the parent object of each UIGrid under the grid panel, removing the pages Show
    /// added, so the next Show does not stack new pages on old ones.
    /// </summary>
    public override void Hide()
    {
        UIGrid[] grids = m_levelGridPanel.GetComponentsInChildren<UIGrid>();
        foreach (UIGrid grid in grids) {
            Object.Destroy(grid.transform.parent.gameObject);
        }
        base.Hide();
    }

    /// <summary>
    /// Clicks count only in IDLE, so they are ignored during both fades and the delay.
    /// </summary>
    public override void OnClick(GameObject button)
    {
        if (m_state != State.IDLE) {
            return;
        }
        base.OnClick(button);

        switch (button.name) {
        case "ButtonBack":
            m_exitAction = ExitAction.BACK;
            SetState(State.EXIT);
            break;

        case "ButtonMoreGames":
            // Has no action here.
            break;

        default:
            // Any other button is a level button: its parent's name is split on '%' into the index
            // and the level path, and the path is looked up in the current world.
            string[] nameTokens = button.transform.parent.name.Split(new [] { '%' });

            WorldData wd = WorldManager.GetWorldById(m_currentWorldId);
            LevelData ld = wd.GetLevelByPath(nameTokens[1]);
            if (ld == null) {
                return;
            }
            // A locked level raises the locked-level event, and the screen stays in IDLE.
            if (ld.LockState == LevelLockState.LOCKED) {
                EventManager.RaiseGameLockedLevelSelected(ld);
            } else {
                m_exitAction = ExitAction.PLAY_LEVEL;
                m_selectedLevel = nameTokens[1];
                SetState(State.EXIT);
            }
            break;
        }
    }

    private enum State
    {
        ENTER,
        IDLE,
        EXIT,
        EXIT_DELAY,
    }

    private enum ExitAction
    {
        PLAY_LEVEL,
        BACK,
    }
}
