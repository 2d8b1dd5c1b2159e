/*
 * A plain popup controller that is not a MonoBehaviour. The constructor records every collider
 * under the parent, creates an inactive "Popup" container under it and, given a prefab path,
 * instantiates that prefab into the container with its buttons sending OnClick to the parent.
 * Showing saves each collider's enabled flag, disables them all and activates the container;
 * hiding restores the saved flags and deactivates it. The owner must call Update with a delta,
 * because Unity does not drive this class.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupBase
{
    protected enum State
    {
        INITIAL,
        READY,
        SHOWING
    }

    protected State m_state = State.INITIAL;
    protected float m_timer = 0.0f;
    protected GameObject m_parent = null;
    protected GameObject m_container = null;
    /// <summary>
    /// Maps each collider to the enabled flag that Hide restores. The key set is fixed at
    /// construction, before the container and prefab exist, so colliders created later are never
    /// disabled.
    /// </summary>
    protected Dictionary<Collider, bool> m_colliders = null;

    public PopupBase(GameObject parent, string prefabPath)
    {
        m_parent = parent;
        m_colliders = new Dictionary<Collider, bool>();
        // Passing true includes colliders on inactive objects.
        foreach (Collider collider in m_parent.GetComponentsInChildren<Collider>(true))
        {
            m_colliders.Add(collider, false);
        }

        m_container = new GameObject();
        m_container.transform.parent = parent.transform;
        m_container.transform.localPosition = Vector3.zero;
        m_container.transform.localScale = Vector3.one;
        m_container.name = "Popup";

        // An empty path leaves the container empty and wires no buttons.
        if (prefabPath != string.Empty)
        {
            GameObject popupInstance = Object.Instantiate(Resources.Load(prefabPath) as GameObject) as GameObject;
            popupInstance.transform.parent = m_container.transform;
            popupInstance.transform.localPosition = Vector3.zero;
            popupInstance.transform.localScale = Vector3.one;

            RegisterButtons();
        }

        // INITIAL records the current collider states, so a Hide before any Show restores them
        // unchanged.
        SetState(State.INITIAL);
    }

    public virtual void Show()
    {
        // A second Show keeps the states saved by the first, so Hide still restores them.
        if (m_state != State.SHOWING)
        {
            SetState(State.SHOWING);
        }
    }

    public virtual void Hide()
    {
        SetState(State.READY);
    }

    public virtual void Update(float dt)
    {
        switch (m_state)
        {
            case State.INITIAL:
                {
                    break;
                }

            case State.READY:
                {
                    break;
                }

            case State.SHOWING:
                {
                    break;
                }
        }
    }

    public virtual bool showing { get { return m_state == State.SHOWING; } }

    protected void RegisterButtons()
    {
        List<MonoBehaviour> buttons = new List<MonoBehaviour>();
        //UIButton is for 2D buttons
        buttons.AddRange(m_container.GetComponentsInChildren<UIButton>(true));
        //UIImageButton is for 3D buttons
        buttons.AddRange(m_container.GetComponentsInChildren<UIImageButton>(true));
        foreach (MonoBehaviour button in buttons)
        {
            UIButtonMessage buttonMessage = button.gameObject.GetComponent<UIButtonMessage>();
            if (buttonMessage == null)
            {
                buttonMessage = button.gameObject.AddComponent<UIButtonMessage>();
            }

            // Clicks reach the parent. The popup's own buttons are not among the recorded
            // colliders, so they stay clickable while everything else under the parent is
            // disabled.
            buttonMessage.target = m_parent;
            buttonMessage.trigger = UIButtonMessage.Trigger.OnClick;
            buttonMessage.functionName = "OnClick";
        }
    }

    protected void SetState(State state)
    {
        m_state = state;
        m_timer = 0.0f;
        switch (m_state)
        {
            case State.INITIAL:
                {
                    // Iterates a copy of the keys, because assigning dictionary values while
                    // enumerating its Keys can invalidate the enumeration.
                    foreach (Collider collider in new List<Collider>(m_colliders.Keys))
                    {
                        m_colliders[collider] = collider.enabled;
                    }
                    m_container.SetActive(false);
                    break;
                }

            case State.READY:
                {
                    foreach (Collider collider in new List<Collider>(m_colliders.Keys))
                    {
                        collider.enabled = m_colliders[collider];
                    }
                    m_container.SetActive(false);
                    break;
                }

            case State.SHOWING:
                {
                    foreach (Collider collider in new List<Collider>(m_colliders.Keys))
                    {
                        // Saves the flag before disabling, so Hide leaves colliders that were
                        // already off still off.
                        m_colliders[collider] = collider.enabled;
                        collider.enabled = false;
                    }
                    m_container.SetActive(true);
                    break;
                }
        }
    }
}
