/*
 * Recognises single and double taps from one finger or the left mouse button and publishes the
 * result through the static Tap property. A touch enters recognizing and counts one tap; lifting
 * it starts a cooldown in which a second touch can begin, and once the cooldown interval passes
 * the state turns valid and sets TAP or DOUBLE_TAP. Moving beyond the distance tolerance or
 * holding past the timeout makes the attempt invalid, and both valid and invalid wait for release
 * before returning to idle.
 */
using UnityEngine;

public class TapGesture : MonoBehaviour
{
    public enum TapMode
    {
        NONE = -1,
        TAP = 0,
        DOUBLE_TAP
    };

    private enum State
    {
        IDLE,
        RECOGNIZING,
        COOLDOWN,
        VALID,
        INVALID
    };

    public float m_tapInterval;
    public float m_tapTimeout;
    public float m_distanceTolerance;

    private TapGesture.State m_state;
    private float m_time;
    private float m_deltaTime;
    private float m_lastUpdate;
    /// <summary>
    /// Static, so every TapGesture instance writes the same value. Each Update first clears it to
    /// NONE, so a result stays visible only until the next Update of any instance.
    /// </summary>
    private static TapGesture.TapMode m_currentTap;
    private Vector3 m_touchOrigin;
    private int m_tapCount;
    private float m_runTimeDPI = 1;
    
    // Use this for initialization
    void Start()
    {
        m_lastUpdate = Time.realtimeSinceStartup;
        if (Screen.dpi > 0)
        {
            m_runTimeDPI = Screen.dpi;
        }

        // Scaled the same way as the swipe distances. For example, 0.02 on a 1080 px, 440 dpi
        // screen becomes about 0.049 in, which is compared against the movement in inches.
        m_distanceTolerance *= Screen.width / m_runTimeDPI;
        SetState(TapGesture.State.IDLE);
    }

    void Update()
    {
        m_deltaTime = Time.realtimeSinceStartup - m_lastUpdate;
        m_lastUpdate = Time.realtimeSinceStartup;
        m_time += m_deltaTime;
        m_currentTap = TapGesture.TapMode.NONE;
        switch (m_state)
        {
            case TapGesture.State.IDLE:
                {
                    if (IsTouched())
                    {
                        SetState(TapGesture.State.RECOGNIZING);
                    }
                    break;
                }
            case TapGesture.State.RECOGNIZING:
                {
                    if (!IsTouched())
                    {
                        SetState(TapGesture.State.COOLDOWN);
                    }
                    // A touch that moves past the tolerance from where it went down is no tap.
                    else if (Vector3.Distance(Vector2ToVector3(GetTouchPositions()), m_touchOrigin) / m_runTimeDPI > m_distanceTolerance)
                    {
                        SetState(TapGesture.State.INVALID);
                    }

                    // SetState zeroes m_time, so after a release or an over-tolerance move in this
                    // frame the timeout no longer fires. It only rejects a touch still held past
                    // m_tapTimeout.
                    if (m_time > m_tapTimeout)
                    {
                        SetState(TapGesture.State.INVALID);
                    }
                    break;
                }
            case TapGesture.State.COOLDOWN:
                {
                    if (m_time >= m_tapInterval)
                    {
                        SetState(TapGesture.State.VALID);
                    }
                    else if (m_tapCount < 2 && IsTouched())
                    {
                        // A third touch while m_tapCount is 2 is ignored here, so the cooldown
                        // still expires into a double tap.
                        SetState(TapGesture.State.RECOGNIZING);
                    }
                    break;
                }
            case TapGesture.State.VALID:
            case TapGesture.State.INVALID:
                {
                    if (!IsTouched())
                    {
                        SetState(TapGesture.State.IDLE);
                    }
                    break;
                }
        }
    }
    private void SetState(TapGesture.State state)
    {
        m_lastUpdate = Time.realtimeSinceStartup;
        m_time = 0f;
        m_state = state;
        switch (state)
        {
            case TapGesture.State.IDLE:
                {
                    // Resetting the count here makes each tap sequence start counting from zero.
                    m_tapCount = 0;
                    break;
                }
            case TapGesture.State.RECOGNIZING:
                {
                    m_tapCount++;
                    m_touchOrigin = Vector2ToVector3(GetTouchPositions());
                    break;
                }
            case TapGesture.State.VALID:
                {
                    // m_tapCount is at least 1 here, because valid is entered only from cooldown
                    // after a recognizing pass. A count of 2 gives DOUBLE_TAP and a count of 1
                    // gives TAP.
                    if (m_tapCount > 1)
                    {
                        m_currentTap = TapGesture.TapMode.DOUBLE_TAP;
                        return;
                    }
                    if (m_tapCount > 0)
                    {
                        m_currentTap = TapGesture.TapMode.TAP;
                        return;
                    }
                    m_currentTap = TapGesture.TapMode.NONE;
                    break;
                }
        }
    }

    public static TapGesture.TapMode Tap
    {
        get
        {
            return m_currentTap;
        }
    }

    private Vector3 Vector2ToVector3(Vector2 pos)
    {
        Vector3 v = Vector3.zero;
        v.x = pos.x;
        v.y = pos.y;
        return v;
    }

    private Vector2 GetTouchPositions()
    {
        if (Input.touchCount > 0)
        {
            return Input.touches[0].position;
        }

        if (Input.GetMouseButton(0))
        {
            return (new Vector2(Input.mousePosition.x, Input.mousePosition.y));
        }

        return Vector2.zero;
    }

    private bool IsTouched()
    {
        if (Input.touchCount == 1)
        {
            return true;
        }

        if (Input.GetMouseButton(0))
        {
            return true;
        }

        return false;
    }

}
