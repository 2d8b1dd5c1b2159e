// Stand-in for the NGUI library, written from the game's calls: the widgets (state only, nothing is drawn).
using UnityEngine;

/// <summary>Something drawn on the interface: a tint and its alpha.</summary>
public class UIWidget : MonoBehaviour
{
    [SerializeField] private Color m_color = Color.white;

    public Color color
    {
        get { return m_color; }
        set { m_color = value; }
    }

    public float alpha
    {
        get { return m_color.a; }
        set { m_color.a = value; }
    }
}

/// <summary>A widget showing one sprite of an atlas, by name.</summary>
public class UISprite : UIWidget
{
    [SerializeField] private string m_spriteName;

    public string spriteName
    {
        get { return m_spriteName; }
        set { m_spriteName = value; }
    }
}

/// <summary>A widget showing text.</summary>
public class UILabel : UIWidget
{
    [SerializeField] private string m_text = string.Empty;

    public string text
    {
        get { return m_text; }
        set { m_text = value; }
    }
}

/// <summary>A widget showing a whole texture.</summary>
public class UITexture : UIWidget
{
    [SerializeField] private Texture m_mainTexture;

    public Texture mainTexture
    {
        get { return m_mainTexture; }
        set { m_mainTexture = value; }
    }
}
