// Stand-in for the NGUI library, written from the game's calls: panels, scrolling and layout markers.
using UnityEngine;

/// <summary>The root of an interface; UIRootAdjustment rescales its height.</summary>
public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;
}

/// <summary>A group of widgets drawn together; nothing is drawn here, so Refresh has nothing to do.</summary>
public class UIPanel : MonoBehaviour
{
    public void Refresh() { }
}

/// <summary>A scrolling panel, moved by the game through ResetPosition and MoveRelative.</summary>
public class UIDraggablePanel : MonoBehaviour
{
    private bool m_hasStart;
    private Vector3 m_startPosition;

    private void Awake()
    {
        RememberStart();
    }

    /// <summary>Back to the local position the panel had when it awoke.</summary>
    public void ResetPosition()
    {
        RememberStart();
        StopSpring();
        transform.localPosition = m_startPosition;
    }

    public void MoveRelative(Vector3 relative)
    {
        RememberStart();
        StopSpring();
        transform.localPosition += relative;
    }

    private void RememberStart()
    {
        if (m_hasStart) return;
        m_hasStart = true;
        m_startPosition = transform.localPosition;
    }

    // A direct move ends a spring still pulling the panel elsewhere.
    private void StopSpring()
    {
        SpringPanel spring = GetComponent<SpringPanel>();
        if (spring != null) spring.enabled = false;
    }
}

/// <summary>Pulls its object's local position to target in real time, then disables itself.</summary>
public class SpringPanel : MonoBehaviour
{
    public Vector3 target;
    public float strength = 10f;

    private float m_lastTime;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel spring = go.GetComponent<SpringPanel>();
        if (spring == null) spring = go.AddComponent<SpringPanel>();
        spring.target = pos;
        spring.strength = strength;
        spring.m_lastTime = Time.realtimeSinceStartup;
        spring.enabled = true;
        return spring;
    }

    private void OnEnable()
    {
        m_lastTime = Time.realtimeSinceStartup;
    }

    private void Update()
    {
        float now = Time.realtimeSinceStartup;
        float delta = now - m_lastTime;
        m_lastTime = now;
        // The share of the remaining distance covered this frame: 1 - e^(-strength * seconds).
        float share = strength > 0f ? 1f - (float)System.Math.Exp(-strength * delta) : 1f;
        Vector3 position = transform.localPosition;
        position += (target - position) * share;
        bool arrived = (target - position).magnitude < 0.01f;
        transform.localPosition = arrived ? target : position;
        if (arrived) enabled = false;
    }
}

/// <summary>Lays out its children in a grid; the game only finds it to tell pages apart.</summary>
public class UIGrid : MonoBehaviour
{
}

/// <summary>Keeps its object at a screen edge; the game only switches it off.</summary>
public class UIAnchor : MonoBehaviour
{
}

/// <summary>Sizes its object relative to the screen.</summary>
public class UIStretch : MonoBehaviour
{
    public Vector2 relativeSize = Vector2.one;
}

/// <summary>A progress bar: value from 0 to 1.</summary>
public class UISlider : MonoBehaviour
{
    public float value;
}
