// Stand-in for the NGUI library, written from the game's calls: buttons and their click messages.
using UnityEngine;

/// <summary>Sends functionName, with this button's object, to target when the button is clicked.</summary>
public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger
    {
        OnClick,
        OnMouseOver,
        OnMouseOut,
        OnPress,
        OnRelease,
        OnDoubleClick,
    }

    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;

    // Set while the message is out, so a message named OnClick sent back to this object does not loop.
    private bool m_sending;

    private void OnClick()
    {
        if (!enabled || trigger != Trigger.OnClick || m_sending || string.IsNullOrEmpty(functionName)) return;
        GameObject receiver = target != null ? target : gameObject;
        m_sending = true;
        try
        {
            receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
        finally
        {
            m_sending = false;
        }
    }
}

/// <summary>A button drawn with sprites; off, its collider is off, so it takes no clicks.</summary>
public class UIImageButton : MonoBehaviour
{
    public UISprite target;
    public string normalSprite;
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;

    public bool isEnabled
    {
        get
        {
            Collider c = collider;
            return c == null || c.enabled;
        }
        set
        {
            Collider c = collider;
            // A button with no collider gets one to switch off, as clicks go through colliders.
            if (c == null && !value) c = gameObject.AddComponent<BoxCollider>();
            if (c != null) c.enabled = value;
            if (target != null) target.spriteName = value ? normalSprite : disabledSprite;
        }
    }
}

/// <summary>A plain button; the menus route its clicks through a UIButtonMessage.</summary>
public class UIButton : MonoBehaviour
{
}
