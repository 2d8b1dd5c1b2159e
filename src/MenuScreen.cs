/*
 * Base behaviour for one menu screen on a UIPanel. In Awake it routes every child button click to
 * its own OnClick and registers itself with the scene's MenuManager under its GameObject name.
 * Show and Hide move the screen forward or back in depth, toggle its GameObject, refresh the
 * panel, pass the call on to registered sub-screens, and raise the matching EventManager events.
 * Update keeps a real-time frame delta in m_deltaTime that subclasses can read.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class MenuScreen : MonoBehaviour
{
    protected MenuManager m_menuManager;
    protected UIPanel m_panel;
    protected float m_lastUpdate;
    protected float m_deltaTime;
    protected List<MenuSubScreen> m_subScreens = new List<MenuSubScreen>();

	public virtual void Awake()
    {
        m_panel = GetComponent<UIPanel>();
        
        AttachButtons();

        // Needs a MenuManager in the loaded scenes at Awake; if none is found, the null result
        // throws at Register.
        m_menuManager = FindObjectOfType(typeof(MenuManager)) as MenuManager;
        m_menuManager.Register(gameObject.name, this);
	}

    public virtual void Start()
    {
        // m_lastUpdate is reset here, in OnEnable and in Show, so the first delta after the screen
        // reappears does not include the time it spent hidden.
        m_lastUpdate = Time.realtimeSinceStartup;
        // Screens start hidden; only SetScreen or Back makes one visible, so a screen the manager
        // already showed stays shown.
        if (m_menuManager.GetCurrentScreen() != this)
        {
            Hide();
        }
    }

    public virtual void OnEnable()
    {
        m_lastUpdate = Time.realtimeSinceStartup;
    }

    public virtual void OnDisable()
    {

    }

    public virtual void Update()
    {
        m_deltaTime = Time.realtimeSinceStartup - m_lastUpdate;
        m_lastUpdate = Time.realtimeSinceStartup;
    }

    public virtual void Show(string param = null)
    {
        m_lastUpdate = Time.realtimeSinceStartup;
        // A z of -50 brings the screen to the front; Hide pushes it back to z = 500.
        transform.localPosition = new Vector3(0.0f, 0.0f, -50.0f);
        NGUITools.SetActive(gameObject, true);
        m_panel.Refresh();

        // Tweeners are gathered after activation, and resetting them lets each one start over
        // every time the screen is shown.
        var tweeners = GetComponentsInChildren<UITweener>();
        foreach (UITweener tweener in tweeners)
        {
            tweener.Reset();
        }

        foreach (MenuSubScreen subScreen in m_subScreens)
        {
            subScreen.Show();
        }

        EventManager.RaiseOnMenuScreenShown(this);
    }

    public virtual void Hide()
    {
        transform.localPosition = new Vector3(0.0f, 0.0f, 500.0f);
        foreach (MenuSubScreen subScreen in m_subScreens)
        {
            subScreen.Hide();
        }
        NGUITools.SetActive(gameObject, false);
        m_panel.Refresh();

        EventManager.RaiseOnMenuScreenHidden(this);
    }

    public virtual void RegisterSubScreen(string name, MenuSubScreen subScreen)
    {
        m_subScreens.Add(subScreen);
    }

    public virtual void OnClick(GameObject button)
    {
        // Buttons are identified only by their GameObject name, so two buttons with the same name
        // cannot be told apart.
        EventManager.RaiseOnMenuButtonPressed(this, button.name);
    }

    protected virtual void SetLabelText(string labelName, string text)
    {
        // Passing true includes inactive labels, so text can be set on parts that are currently
        // hidden. Every label with the given name is updated.
        UILabel[] labels = GetComponentsInChildren<UILabel>(true);
        foreach (UILabel label in labels)
        {
            if (label.name == labelName)
            {
                label.text = text;
            }
        }
    }

    /// <summary>
    /// Runs in Awake, so buttons added later are not wired unless this is called again. An existing
    /// UIButtonMessage is reused and its settings are overwritten, so each button sends OnClick to
    /// this screen.
    /// </summary>
    public void AttachButtons()
    {
        List<MonoBehaviour> buttons = new List<MonoBehaviour>();
        //UIButton is for 2D buttons
        buttons.AddRange(GetComponentsInChildren<UIButton>());
        //UIImageButton is for 3D buttons
        buttons.AddRange(GetComponentsInChildren<UIImageButton>());
        foreach (MonoBehaviour button in buttons)
        {
            UIButtonMessage buttonMessage = button.gameObject.GetComponent<UIButtonMessage>();
            if (buttonMessage == null)
            {
                buttonMessage = button.gameObject.AddComponent<UIButtonMessage>();
            }
            
            buttonMessage.target = gameObject;
            buttonMessage.trigger = UIButtonMessage.Trigger.OnClick;
            buttonMessage.functionName = "OnClick";
        }
    }
}
