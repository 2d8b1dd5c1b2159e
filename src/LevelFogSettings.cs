/*
 * Holds a level's fog color, mode, density and linear start and end, beginning from fixed
 * defaults. FromJSON overwrites every field from its keys, while FromXML falls back to the
 * defaults for any value that is missing. Both send the mode string and the color through the same
 * parsers, so unknown modes become exponential squared and color channels are clamped.
 */
using System;
using UnityEngine;
using System.Xml;

// Data container for all level-dependent fog settings
[Serializable]
public class LevelFogSettings {
    /// <summary>
    /// Declared readonly rather than const because a Color struct cannot be a compile-time
    /// constant.
    /// </summary>
    private readonly Color DEFAULT_COLOR = new Color(0.925f, 0.855f, 0.388f, 1.0f);
    private const FogMode DEFAULT_MODE = FogMode.ExponentialSquared;
    private const float DEFAULT_DENSITY = 0.03f;
    private const float DEFAULT_START = 40.0f;
    private const float DEFAULT_END = 60.0f;

    public Color m_fogColor;
    public FogMode m_fogMode;
    public float m_fogDensity;
    public float m_fogStart;
    public float m_fogEnd;

    public LevelFogSettings() {
        m_fogColor = DEFAULT_COLOR;
        m_fogMode = DEFAULT_MODE;
        m_fogDensity = DEFAULT_DENSITY;
        m_fogStart = DEFAULT_START;
        m_fogEnd = DEFAULT_END;
    }
    // Creates a new set of fog settings from the input JSON chunk
    public void FromJSON(Boomlagoon.JSON.JSONObject json) {
        // These JSON reads have no fallback value here; the reader decides what a missing key
        // yields.
        m_fogDensity = (float) json.GetNumber("density");
        m_fogStart = (float) json.GetNumber("start");
        m_fogEnd = (float) json.GetNumber("end");

        // Enumeration
        string mode = json.GetString("mode");
        m_fogMode = ParseFogMode(mode);

        // Color
        float r = (float) json.GetNumber("r"), g = (float) json.GetNumber("g"), b = (float) json.GetNumber("b");
        m_fogColor = ParseColorFromVector3(new Vector3(r, g, b));
    }
    // Creates a new set of fog settings from the XML file
    public void FromXML(XmlNode xml) {
        // Default-able properties
        XMLParser.GetFloat(xml, "density", out m_fogDensity, DEFAULT_DENSITY);
        XMLParser.GetFloat(xml, "start", out m_fogStart, DEFAULT_START);
        XMLParser.GetFloat(xml, "end", out m_fogEnd, DEFAULT_END);

        // Fog mode enumeration
        string mode;
        if (XMLParser.GetString(xml, "mode", out mode)) {
            m_fogMode = ParseFogMode(mode);
        } else {
            m_fogMode = DEFAULT_MODE;
        }

        // Color
        Vector3 col;
        if (XMLParser.GetVector3(xml, "color", out col)) {
            m_fogColor = ParseColorFromVector3(col);
        } else {
            m_fogColor = DEFAULT_COLOR;
        }
    }
    /// <summary>
    /// Accepts a long and a short name for each mode, matched case-sensitively; anything else,
    /// including null, returns the default ExponentialSquared.
    /// </summary>
    private FogMode ParseFogMode(string s) {
        switch (s) {
            case "linear":
            case "lin":
                return FogMode.Linear;
            case "exponential":
            case "exp":
                return FogMode.Exponential;
            case "exponential_squared":
            case "ex2":
                return FogMode.ExponentialSquared;
            default:
                return DEFAULT_MODE;
        }
    }
    /// <summary>
    /// Clamps each channel to [0, 1] and forces opaque alpha, so (1.2, 0.5, -0.1) becomes (1, 0.5,
    /// 0, 1).
    /// </summary>
    private Color ParseColorFromVector3(Vector3 v) {
        Color c = new Color();
        c.r = Mathf.Clamp01(v.x);
        c.g = Mathf.Clamp01(v.y);
        c.b = Mathf.Clamp01(v.z);
        c.a = 1.0f; // Alpha is unused

        return c;
    }
}
