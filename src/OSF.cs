/*
 * A pooled one-shot UI effect. Init loads a visuals prefab under this object, collects its
 * tweeners and labels, finds the UI camera and parks the object in READY, deactivated. Play is
 * accepted only in READY; it positions the effect, can bind a transform to follow, sets all label
 * texts and starts every tweener. Update returns the effect to READY once no tweener is enabled or
 * the followed object is gone. Entering READY resets position, rotation and tweeners and
 * deactivates the object, which makes it reusable.
 */
using UnityEngine;

public class OSF : MonoBehaviour
{
    private enum State
    {
        INITIAL,
        READY,
        PLAYING
    }

    private State m_state = State.INITIAL;

    private UITweener[] m_tweeners = null;
    private UILabel[] m_labels = null;
    private Transform m_attach = null;
    private bool m_attached = false;

    private Camera m_uiCamera = null;
    private Camera m_gameCamera = null;

    public void Awake()
    {

    }

    public void Start()
    {

    }

    public void Init(string visualPath)
    {
        try
        {
            // With a wrong path, Resources.Load yields null and instantiation throws. The catch
            // logs the path rules and carries on, so setup still completes with whatever children
            // already exist.
            GameObject visualsPrefab = Instantiate(Resources.Load(visualPath) as GameObject) as GameObject;
            visualsPrefab.transform.parent = transform;
            visualsPrefab.transform.localPosition = Vector3.zero;
            visualsPrefab.transform.localScale = Vector3.one;
        }
        catch
        {
            Debug.LogError(string.Format("OSF prefab not found: '{0}'. Make sure that the path:\n* Does not include a file extension\n* Does not start with a '/'", visualPath));
        }
 
        m_tweeners = gameObject.GetComponentsInChildren<UITweener>(true);
        m_labels = gameObject.GetComponentsInChildren<UILabel>(true);

        // Names the object after the last path segment, so "Effects/Coin" gives "Coin". A path
        // without '/' is kept whole because LastIndexOf returns -1.
        gameObject.name = visualPath.Substring(visualPath.LastIndexOf("/") + 1);
        m_uiCamera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("UI"));
        SetState(State.READY); 
    }
    
    public void Update()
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

            case State.PLAYING:
                {
                    if (m_attached)
                    {
                        // An attached effect ends early when the followed transform is destroyed
                        // or its object is inactive; this check runs before the tweener check.
                        if (m_attach == null || m_attach.gameObject == null || !m_attach.gameObject.activeSelf)
                        {
                            SetState(State.READY);
                            break;
                        }
                    }

                    // The effect counts as finished once every tweener has disabled itself, so an
                    // empty tweener array finishes on the first playing frame.
                    bool isFinished = true;
                    foreach (UITweener tweener in m_tweeners)
                    {
                        if (tweener.enabled)
                        {
                            isFinished = false;
                            break;
                        }
                    }

                    if (isFinished)
                    {
                        SetState(State.READY);
                    }
                    else if (m_attach != null)
                    {
                        // Follows the attached transform each frame by projecting its world
                        // position into UI space, and copies its world rotation.
                        transform.localPosition = ConvertWorldToUI(m_attach.position);
                        transform.rotation = m_attach.rotation;
                    }
                    break;
                }
        }
    }

    public bool ready { get { return m_state == State.READY; } }

    public void Play(Vector3 pos, float rotationAngle = 0.0f, Transform attach = null, string text = "")
    {
        // Calls outside READY are ignored, so a playing effect cannot restart until it finishes or
        // is stopped.
        if (m_state != State.READY)
        {
            return;
        }

        // Camera.main is read again on every play, so conversions use the main camera of that
        // moment.
        m_gameCamera = Camera.main;
        gameObject.SetActive(true);
        transform.localRotation = Quaternion.Euler(0.0f, 0.0f, rotationAngle);
        transform.localPosition = pos;

        if (attach == null)
        {
            m_attach = null;
            m_attached = false;
        }
        else
        {
            m_attach = attach;
            m_attached = true;
        }

        // An empty text leaves the labels' current text in place, which may be left over from an
        // earlier play.
        if (text != string.Empty && m_labels != null)
        {
            foreach (UILabel label in m_labels)
            {
                label.text = text;
            }
        }

        SetState(State.PLAYING);
    }

    public void PlayInWorldPosition(Vector3 pos, float rotationAngle = 0.0f, Transform attach = null, string text = "")
    {
        m_gameCamera = Camera.main;
        Play(ConvertWorldToUI(pos), rotationAngle, attach, text);
    }

    public void Stop()
    {
        if (m_state == State.PLAYING)
        {
            SetState(State.READY);
        }
    }

    /// <summary>
    /// Projects the point to screen space with the game camera, back to world space with the UI
    /// camera, then divides by the scale of the UI camera's parent. For example, with a parent
    /// scale of 0.002, a UI-world x of 0.5 becomes 250.
    /// </summary>
    private Vector3 ConvertWorldToUI(Vector3 worldPos)
    {
        Vector3 convertedPos = m_gameCamera.WorldToScreenPoint(worldPos);
        convertedPos = m_uiCamera.ScreenToWorldPoint(convertedPos);
        convertedPos.x /= m_uiCamera.transform.parent.localScale.x;
        convertedPos.y /= m_uiCamera.transform.parent.localScale.y;

        return convertedPos;
    }

    private void SetState(State state)
    {
        m_state = state;
        switch (m_state)
        {
            case State.INITIAL:
                {
                    break;
                }

            case State.READY:
                {
                    m_attach = null;
                    m_attached = false;
                    // Resets world position and rotation, so a reused instance starts from the
                    // origin before Play places it.
                    transform.position = Vector3.zero;
                    transform.rotation = Quaternion.identity;
                    foreach(UITweener tweener in m_tweeners)
                    {
                        tweener.Reset();
                    }
                    gameObject.SetActive(false);
                    break;
                }

            case State.PLAYING:
                {
                    foreach (UITweener tweener in m_tweeners)
                    {
                        // Play(true) runs each tweener forward from the state that READY reset it
                        // to.
                        tweener.Play(true);
                    }
                    break;
                }
        }
    }
}
