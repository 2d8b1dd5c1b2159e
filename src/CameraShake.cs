/*
 * Moves the camera's local position by a noise-driven offset in three modes: a timed shake when
 * any object breaks, and continuous rumbles while the player is giant or sliding. Update runs a
 * small state machine, and SetState records the state, zeroes the timer and, on IDLE, restores the
 * pose captured in Start. The ShakeParams for each mode are found by casting the state to an int
 * and indexing m_params, so that array's order must match the State enum. Level start and end
 * events force IDLE.
 */
using UnityEngine;

///
/// Camera Shake
/// 
/// Handles the little vibrations rendered in the game based on various gameplay states.
/// 
public class CameraShake : MonoBehaviour
{
    /// <summary>
    /// These values double as indices into m_params, so reordering members changes which
    /// ShakeParams each state uses.
    /// </summary>
    private enum State
    {
        IDLE = 0,
        SHAKING,
        RUMBLING_GIANT,
        RUMBLING_ROLL,
    }

    [System.Serializable]
    public class ShakeParams
    {
        public float duration;
        public float speed;
        public float magnitude;
    }

    public ShakeParams m_shakeCrushObject;
    public ShakeParams m_shakeRoll;
    public ShakeParams m_shakeGiant;

    private State m_state;
    private float m_timer;
    private Vector3 m_originalPosition;
    private Quaternion m_originalRotation;
    private PlayerJumpHandler m_jumpHandler;
    private Player m_player;

    private ShakeParams[] m_params;

    private static readonly Vector3 SHAKE_POSITION_RANDOM_SEED = new Vector3(0.0f, 0.0f, 0.0f);

    public void Awake()
    {
        m_player = Player.m_instance;
        m_jumpHandler = m_player.GetComponent<PlayerJumpHandler>();

        // Index 0 is IDLE, which never shakes; SHAKING then uses the crush params, RUMBLING_GIANT
        // the giant ones and RUMBLING_ROLL the roll ones, matching the enum order.
        m_params = new ShakeParams[] { null, m_shakeCrushObject, m_shakeGiant, m_shakeRoll };
    }

    public void Start()
    {
        m_originalPosition = transform.localPosition;
        m_originalRotation = transform.localRotation;
    }

    public void OnEnable()
    {
        EventManager.OnLevelStarted += HandleLevelStarted;
        EventManager.OnLevelEnded += HandleLevelEnded;
        EventManager.OnObjectBroken += HandleObjectBroken;
    }

    public void OnDisable()
    {
        EventManager.OnLevelStarted -= HandleLevelStarted;
        EventManager.OnLevelEnded -= HandleLevelEnded;
        EventManager.OnObjectBroken -= HandleObjectBroken;
    }

    public void Update()
    {
        switch (m_state)
        {
            case State.IDLE:
                // Giant takes priority: if the player is both giant and sliding, the giant rumble
                // is chosen.
                if (m_player.IsGiant)
                {
                    SetState(State.RUMBLING_GIANT);
                }
                else if (m_jumpHandler.Sliding)
                {
                    SetState(State.RUMBLING_ROLL);
                }
                break;

            case State.SHAKING:
                {
                    UpdateShake();

                    m_timer += Time.deltaTime;
                    // A one-off shake ends here; back in IDLE, the next frame may start a rumble
                    // if the player is giant or sliding.
                    if (m_timer >= m_params[(int)m_state].duration)
                        SetState(State.IDLE);
                }
                break;

            case State.RUMBLING_GIANT:
                {
                    UpdateShake();

                    m_timer += Time.deltaTime;
                    // Rumbles loop: resetting the timer restarts the magnitude easing curve every
                    // duration for as long as the condition holds.
                    if (m_timer >= m_params[(int)m_state].duration)
                        m_timer = 0.0f;

                    if (!m_player.IsGiant)
                    {
                        SetState(State.IDLE);
                    }
                }
                break;

            case State.RUMBLING_ROLL:
                {
                    UpdateShake();

                    m_timer += Time.deltaTime;
                    if (m_timer >= m_params[(int)m_state].duration)
                        m_timer = 0.0f;

                    if (!m_jumpHandler.Sliding)
                    {
                        SetState(State.IDLE);
                    }
                }
                break;
        }
    }

    private void UpdateShake()
    {
        // m_timer divided by duration runs from 0 to 1 over a cycle, so speed sets how far along
        // the noise each cycle travels. The two angles pick a point on the unit sphere, so the
        // offset has length 1 before scaling; with an eased magnitude of 0.2 the camera sits 0.2
        // units from its original local position.
        ShakeParams shake = m_params[(int)m_state];
        float magnitude = Easing.Apply(shake.magnitude, 0.0f, m_timer, shake.duration, EasingType.OUT_CUBIC);
        float angle1 = 2.0f * Mathf.PI * Mathf.PerlinNoise(SHAKE_POSITION_RANDOM_SEED.x + shake.speed * (m_timer/shake.duration), 0.0f);
        float angle2 = 2.0f * Mathf.PI * Mathf.PerlinNoise(0.0f, SHAKE_POSITION_RANDOM_SEED.y + shake.speed * (m_timer/shake.duration));

        Vector3 pos = new Vector3(Mathf.Cos(angle1) * Mathf.Sin(angle2),
                                  Mathf.Sin(angle1) * Mathf.Sin(angle2),
                                  Mathf.Cos(angle2));

        transform.localPosition = m_originalPosition + pos * magnitude;
    }

    private void HandleObjectBroken(CollideableBase obj)
    {
        // A break overrides any rumble in progress and restarts the timer, even if a shake is
        // already running.
        SetState(State.SHAKING);
    }

    private void HandleLevelStarted(Level level)
    {
        SetState(State.IDLE);
    }

    private void HandleLevelEnded(Level level)
    {
        SetState(State.IDLE);
    }

    private void SetState(State state)
    {
        m_state = state;
        m_timer = 0.0f;

        switch (m_state)
        {
            case State.IDLE:
                {
                    // UpdateShake runs only in the non-idle states, so restoring the pose here
                    // clears whatever offset was left behind.
                    transform.localPosition = m_originalPosition;
                    transform.localRotation = m_originalRotation;
                }
                break;

            case State.SHAKING:
                {
                }
                break;
        }
    }
}
