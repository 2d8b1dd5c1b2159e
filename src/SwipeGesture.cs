/*
 * Recognises a single-finger or left-mouse swipe whose direction falls inside a configured angle
 * range. Update drives a state machine from idle through recognizing to valid or invalid, sampling
 * the touch position into a history on each recognizing frame, and Detected reports true while the
 * state is valid. Timing uses real time, so it keeps running while Time.timeScale is 0, and Start
 * scales the distance thresholds by the screen's DPI.
 */
using UnityEngine;

public class SwipeGesture : MonoBehaviour
{
    public enum Direction
    {
        NONE  = -1,
        UP    = 0x0,
        DOWN  = 0x1,
        LEFT  = 0x2,
        RIGHT = 0x3
    };

    /// <summary>
    /// Set as fractions of the screen width. Start multiplies them by the width in inches: for
    /// example, 1080 px at 440 dpi gives 2.45 in, so 0.05 becomes about 0.12 in and 1 becomes 2.45
    /// in.
    /// </summary>
    public float m_minDistance = 0.05f;
    public float m_maxDistance = 1f;
    public float m_minVelocity;
    public float m_minDuration = 0.05f;
    public float m_maxDuration = 1f;
    public float m_angleMin;
    public float m_angleMax;
    public float HISTORY_SAMPLE_TIME = 0.5f;
    public bool m_loopPoint;

    private SwipeGesture.State m_state;
    private float m_time;
    private float m_deltaTime;
    private float m_lastUpdate;
    private History m_touchPositionsHistory;
    /// <summary>
    /// Stays 1 when Screen.dpi is not positive, in which case distances are compared in pixels
    /// rather than inches.
    /// </summary>
    private float m_runTimeDPI = 1f;

    // Use this for initialization
    void Start()
    {
        m_lastUpdate = Time.realtimeSinceStartup;
        m_touchPositionsHistory = new History(128);
        if (Screen.dpi > 0)
        {
            m_runTimeDPI = Screen.dpi;
        }

        // Calculate the minDistance and maxDistance in units based
        // on the Run time dpi
        m_minDistance *= Screen.width / m_runTimeDPI;
        m_maxDistance *= Screen.width / m_runTimeDPI;
    }

    void Update()
    {
        m_deltaTime = Time.realtimeSinceStartup - m_lastUpdate;
        m_lastUpdate = Time.realtimeSinceStartup;
        m_time += m_deltaTime;
        switch (m_state)
        {
            case SwipeGesture.State.IDLE:
                {
                    if (IsTouched())
                    {
                        SetState(SwipeGesture.State.RECOGNIZING);
                    }
                    break;
                }
            case SwipeGesture.State.RECOGNIZING:
                {
                    if (!IsTouched())
                    {
                        SetState(SwipeGesture.State.INVALID);
                    }
                    else
                    {
                        m_touchPositionsHistory.AddElement(Vector2ToVector3(GetTouchPositions()));
                        // A swipe that lasts longer than m_maxDuration is rejected. From
                        // m_minDuration onward, each frame tests the speed, distance and angle
                        // conditions.
                        if (m_time >= m_maxDuration)
                        {
                            SetState(SwipeGesture.State.INVALID);
                        }
                        else if (((m_time >= m_maxDuration) || (m_time >= m_minDuration)) && this.HandleConditions())
                        {
                            SetState(SwipeGesture.State.VALID);
                        }
                    }
                    break;
                }
            case SwipeGesture.State.VALID:
            // Valid and invalid both hold until the touch is released, so Detected stays true
            // across frames unless Reset is called.
            case SwipeGesture.State.INVALID:
                {
                    if (!IsTouched())
                    {
                        SetState(SwipeGesture.State.IDLE);
                    }
                    break;
                }
        }
    }

    private bool HandleConditions()
    {
        Vector3 vector3History = m_touchPositionsHistory.GetAverage(HISTORY_SAMPLE_TIME);
        // Averages the x and y of the history average and divides by the elapsed time. For
        // example, (300, -20) after 0.1 s gives |140 / 0.1| = 1400. Opposite signs cancel, so a
        // swipe along x = -y can score near zero.
        float fVelocity = Mathf.Abs((((vector3History.x + vector3History.y) / 2f) / m_time));
        if (fVelocity >= this.m_minVelocity)
        {
            Vector2 distance = new Vector2(Mathf.Abs(vector3History.x / m_runTimeDPI), Mathf.Abs(vector3History.y / m_runTimeDPI));
            // Passing on either axis is enough: an x within the scaled range accepts the swipe
            // even if y is out of range.
            if ((distance.x >= m_minDistance && distance.x <= m_maxDistance) || (distance.y >= m_minDistance && distance.y <= m_maxDistance))
            {
                Vector2 direction = new Vector2(vector3History.normalized.x, vector3History.normalized.y) * -1f;
                // Negating and adding 180 puts the angle in 0 to 360 degrees, so a leftward swipe
                // is near 0 or 360.
                float fAngle = ((Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg) + 180f);

                // With m_loopPoint, the accepted range wraps through 0/360. For example, min 45
                // and max 315 accept 10 or 330 but reject 180.
                if (m_loopPoint)
                {
                    if ((fAngle >= m_angleMax) || (fAngle <= m_angleMin))
                    {
                        return true;
                    }
                }
                else
                {
                    if ((fAngle >= m_angleMin) && (fAngle <= m_angleMax))
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    private void SetState(SwipeGesture.State state)
    {
        m_lastUpdate = Time.realtimeSinceStartup;
        m_time = 0f;
        m_state = state;
        switch (m_state)
        {
            case SwipeGesture.State.IDLE:
                {
                    return;
                }
            case SwipeGesture.State.RECOGNIZING:
                {
                    // Clears the old samples and seeds the history with the position where
                    // recognition began.
                    m_touchPositionsHistory.Reset();
                    m_touchPositionsHistory.AddElement(Vector2ToVector3(GetTouchPositions()));
                    return;
                }
            case SwipeGesture.State.VALID:
            case SwipeGesture.State.INVALID:
                {
                    return;
                }
        }
    }

    /// <summary>
    /// Goes to invalid rather than idle, so a finger that is still down cannot start a new
    /// recognition until it is lifted.
    /// </summary>
    public void Reset()
    {
        this.SetState(SwipeGesture.State.INVALID);
    }
    
    public bool Detected
    {
        get
        {
            return (m_state == SwipeGesture.State.VALID);
        }
    }

    private enum State
    {
        IDLE,
        RECOGNIZING,
        VALID,
        INVALID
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

    /// <summary>
    /// Exactly one touch counts as touched. A second finger during recognition therefore makes the
    /// attempt invalid, unless the left mouse button is down.
    /// </summary>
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
