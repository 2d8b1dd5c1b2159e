using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps registered screens by name and a stack of visited names; the top of the stack is the
/// visible screen.
/// </summary>
public class MenuManager : MonoBehaviour
{
    public string m_firstScreen = null;
    public string m_firstScreenParam = null;
    Dictionary<string, MenuScreen> m_menuScreens = new Dictionary<string, MenuScreen>();
    Stack<string> m_navigationStack = new Stack<string>();

    public string firstScreen 
    { 
        get
        {
            return m_firstScreen;
        }
        set
        {
            m_firstScreen = value;
        }
    }

    public void Awake()
    {
        // The manager survives scene loads; the screens of a scene loaded again register again and
        // replace the earlier ones of the same name.
        DontDestroyOnLoad(gameObject);
    }

    public void Start()
    {
        // An unset first screen, empty or null as on a manager added at runtime, shows nothing.
        if (!string.IsNullOrEmpty(m_firstScreen))
        {
            SetScreen(m_firstScreen, m_firstScreenParam);
        }
    }

    public void Update()
    {

    }

    public void Register(string name, MenuScreen menuScreen)
    {
        // A later screen of the same name replaces the earlier one.
        m_menuScreens[name] = menuScreen;
    }

    public MenuScreen GetCurrentScreen()
    {
        if (m_navigationStack.Count > 0)
        {
            return m_menuScreens[m_navigationStack.Peek()];
        }
        return null;
    }

    public MenuScreen GetScreen(string name)
    {
        if (m_menuScreens.ContainsKey(name))
        {
            return m_menuScreens[name];
        }
        return null;
    }

    public void SetScreen(string name, string param = null, bool resetNavigation = false)
    {
        if (!m_menuScreens.ContainsKey(name)) { Debug.LogError(string.Format("Trying to navigate to an unregsitered screen ('{0}')", name)); return; }

        string oldScreen = m_navigationStack.Count > 0 ? m_navigationStack.Peek() : null;
        if (oldScreen != null)
        {
            m_menuScreens[oldScreen].Hide();
        }
        // The new screen is shown before the stack is cleared, so resetNavigation leaves only this
        // screen reachable through Back.
        m_menuScreens[name].Show(param);

        if (resetNavigation) 
        { 
            m_navigationStack.Clear();
        }

        m_navigationStack.Push(name);
    }

    public bool Back()
    {
        // The bottom screen is never popped, so Back cannot leave the menu empty.
        if (m_navigationStack.Count <= 1)
        {
            return false;
        }

        m_menuScreens[m_navigationStack.Pop()].Hide();
        // Back passes no parameter, so a screen that depends on its Show param gets null when
        // returned to.
        m_menuScreens[m_navigationStack.Peek()].Show(null);

        return true;
    }

    public bool CanUseBack()
    {
        return true;
    }
}
