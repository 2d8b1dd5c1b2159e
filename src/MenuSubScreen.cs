/*
 * A panel nested inside a MenuScreen. In Awake it forwards its buttons' clicks to the parent
 * screen, disables one anchor, registers with the parent and hides itself, so it becomes visible
 * only when the parent's Show reaches it. m_parentScreen must be assigned before Awake, because
 * both the wiring and the registration use it.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class MenuSubScreen : MonoBehaviour
{
    public MenuScreen m_parentScreen = null;
    protected UIPanel m_panel;

    public virtual void Awake()
    {
        m_panel = GetComponent<UIPanel>();
        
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

            // Clicks go to the parent, so the parent's OnClick handles buttons of its sub-screens
            // as well as its own.
            buttonMessage.target = m_parentScreen.gameObject;
            buttonMessage.trigger = UIButtonMessage.Trigger.OnClick;
            buttonMessage.functionName = "OnClick";
        }

        List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        // Only the first UIAnchor found is disabled; a sub-screen without one adds none.
        UIAnchor anchor = GetComponentInChildren<UIAnchor>();
        if (anchor != null) scripts.Add(anchor);
        foreach (MonoBehaviour script in scripts)
        {
            script.enabled = false;
        }

        m_parentScreen.RegisterSubScreen(gameObject.name, this);
        // Hiding at the end of Awake deactivates the object, so a sub-screen starts hidden
        // whatever its state in the scene.
        Hide();
    }

    public virtual void Start()
    {
    }

    public virtual void OnEnable()
    {

    }

    public virtual void OnDisable()
    {

    }

    public virtual void Update()
    {

    }

    public virtual void Show()
    {
        // Keeps x and y and changes only depth; -50.5 places the sub-screen just in front of the
        // parent screen's -50.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -50.5f);
        NGUITools.SetActive(gameObject, true);
        // Needs a UIDraggablePanel on the same object; ResetPosition runs after the object is
        // activated.
        this.GetComponent<UIDraggablePanel>().ResetPosition();
        m_panel.Refresh();
    }

    public virtual void Hide()
    {
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 500.0f);
        NGUITools.SetActive(gameObject, false);
        m_panel.Refresh();
    }
}
