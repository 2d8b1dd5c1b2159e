// Stand-in for the NGUI library, written from the game's calls: tweens that run in real time.
using UnityEngine;

/// <summary>
/// Runs tweenFactor from 0 to 1 (forward) or 1 to 0 (reverse) over duration seconds of real time,
/// so it also runs while Time.timeScale is 0. An enabled tweener plays by itself; at the end it
/// clamps the factor exactly, samples it and disables itself.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    /// <summary>Seconds, real time.</summary>
    public float duration = 1f;

    private float m_factor;
    private bool m_forward = true;
    // The factor and the real time the current run is measured from.
    private float m_startFactor;
    private float m_startTime;

    public float tweenFactor { get { return m_factor; } }

    public void Play(bool forward)
    {
        m_forward = forward;
        Restart();
        enabled = true;
    }

    public void PlayForward() { Play(true); }

    public void PlayReverse() { Play(false); }

    /// <summary>Back to the start of the current direction, sampled there; enabled is left as it is.</summary>
    public void Reset()
    {
        m_factor = m_forward ? 0f : 1f;
        Restart();
        OnUpdate(m_factor, false);
    }

    /// <summary>Applies the factor to the object.</summary>
    protected abstract void OnUpdate(float factor, bool isFinished);

    private void Restart()
    {
        m_startFactor = m_factor;
        m_startTime = Time.realtimeSinceStartup;
    }

    private void OnEnable()
    {
        Restart();
    }

    private void Update()
    {
        float elapsed = Time.realtimeSinceStartup - m_startTime;
        float step = duration > 0f ? elapsed / duration : 1f;
        float factor = m_forward ? m_startFactor + step : m_startFactor - step;
        bool finished = m_forward ? factor >= 1f : factor <= 0f;
        m_factor = finished ? (m_forward ? 1f : 0f) : factor;
        OnUpdate(m_factor, finished);
        if (finished) enabled = false;
    }
}

/// <summary>Turns the object's local rotation from one set of Euler angles to another.</summary>
public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor));
    }
}
