/*
 * Runs the player's movement, collision handling and life cycle in an endless runner. While
 * RUNNING, each frame moves the player forward at a speed taken from the level's speed curve (or a
 * fixed giant speed), eased up from zero after a revive, and casts stacked forward rays to resolve
 * the first collideable hit. A private state machine (SetState plus OnStateExit) turns the jump,
 * sidestep and powerup handlers on and off. Level and teleporter events from EventManager and
 * collision outcomes drive that state machine. Input reaches the handlers only while RUNNING.
 * Tuning values load from JSON or XML with per-field defaults.
 */
using Boomlagoon.JSON;
using System.Xml;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class Player : GameEntity
{
    /// <summary>
    /// Fallback values that FromJSON and FromXML use when a tuning value is missing or can't be
    /// read.
    /// </summary>
    private const float DEFAULT_JUMP_IMPULSE = 5.0f;
    private const float DEFAULT_DROP_IMPULSE = 5.0f;
    private const float DEFAULT_SIDESTEP_VELOCITY = 10f;
    private const float DEFAULT_SLIDE_DURATION = 1f;
    /// <summary>
    /// Seconds over which run speed climbs linearly from zero after Revive.
    /// </summary>
    private const float RUN_EASE_IN_TIME = 1.0f;
    /// <summary>
    /// How far back from the current chunk's far end Revive places the player.
    /// </summary>
    private const float REVIVE_CHUNK_END_OFFSET = 5.0f;

    /// <summary>
    /// Accumulated run distance, which also feeds the level speed curve and so sets speed. Revive
    /// overwrites it with a world z value, and a finished teleport adds to it.
    /// </summary>
    private float m_distance;

    /// <summary>
    /// Update divides this height into thirds to space the collision rays; Reset also pushes it
    /// into the jump handler.
    /// </summary>
    private float m_characterHeight = 0.36f;
    private float m_characterLength = 1f;

    private float m_runVelocity;
    private float m_giantVelocity;

    private Renderer m_renderer;

    private PlayerScore m_score;
    private PlayerInventory m_inventory;

    private PlayerJumpHandler m_jumpHandler;
    private PlayerMoveSideHandler m_moveHandler;
    private PlayerPowerupHandler m_powerupHandler;
    private PlayerAnimationController m_animationController;
    private PlayerShadow m_shadow;

    /// <summary>
    /// Kept so that entering CRASHING can report what was hit through RaisePlayerCrashed.
    /// </summary>
    private CollideableBase m_lastCollision;

    /// <summary>
    /// Captured in Awake; Reset and HandleLevelEnded move the player back here.
    /// </summary>
    private Vector3 m_startingPosition;
    /// <summary>
    /// Position at the end of the last unpaused Update; the distance moved since then lengthens the
    /// collision rays.
    /// </summary>
    private Vector3 m_previousPosition;

    /// <summary>
    /// Set by Revive; cleared once the ease-in time passes or Reset runs.
    /// </summary>
    private bool m_easeRunSpeed;
    private bool m_isGiant;

    private Level m_level;

    /// <summary>
    /// Seconds since the last state change: SetState zeroes it and each unpaused Update adds
    /// Time.deltaTime.
    /// </summary>
    private float m_timer;

    private State m_state;

    /// <summary>
    /// Holds whichever Player ran Awake most recently.
    /// </summary>
    public static Player m_instance;
    public Player()
    {
    }

    public float Distance
    {
        get { return m_distance; }
    }

    public float Velocity
    {
        get { return m_runVelocity; }
        set { m_runVelocity = value; }
    }

    /// <summary>
    /// Curve speed for the current distance, ignoring giant mode and the ease-in that Update
    /// applies.
    /// </summary>
    public float ExpectedVelocity
    {
        get { return m_level.SpeedCurve.GetValue(Distance); }
    }

    public float Gravity
    {
        get { return m_jumpHandler.Gravity; }
        set { m_jumpHandler.Gravity = value; }
    }

    public CollideableBase GroundObject
    {
        get { return m_jumpHandler.GroundObject; }
    }

    public PlayerInventory Inventory
    {
        get { return m_inventory; }
    }

    public PlayerScore Score
    {
        get { return m_score; }
    }

    public bool IsGiant
    {
        get { return m_isGiant; }
        set { m_isGiant = value; }
    }

    public float GiantVelocity
    {
        get { return m_giantVelocity; }
        set { m_giantVelocity = value; }
    }

    /// <summary>
    /// Caches sibling handlers and scene objects that later code uses without null checks, so they
    /// must exist before Start enters IDLE.
    /// </summary>
    void Awake()
    {
        m_renderer = GetComponentInChildren<Renderer>();

        m_startingPosition = transform.position;

        m_jumpHandler = GetComponent<PlayerJumpHandler>();
        m_moveHandler = GetComponent<PlayerMoveSideHandler>();
        m_powerupHandler = GetComponent<PlayerPowerupHandler>();
        m_animationController = GetComponent<PlayerAnimationController>();

        m_level = FindObjectOfType(typeof(Level)) as Level;

        m_inventory = new PlayerInventory();
        m_score = new PlayerScore();

        m_shadow = FindObjectOfType(typeof(PlayerShadow)) as PlayerShadow;

        m_instance = this;
    }

    void Start()
    {
        SetState(State.IDLE);
    }

    /// <summary>
    /// Returns distance, jump handler size and position to their start values and stops any speed
    /// ease-in; entering IDLE calls it.
    /// </summary>
    void Reset()
    {
        m_distance = 0;

        m_jumpHandler.Height = m_characterHeight;
        m_jumpHandler.Length = m_characterLength;

        m_previousPosition = transform.position;
        transform.position = m_startingPosition;

        m_easeRunSpeed = false;
    }

    /// <summary>
    /// Each subscription is paired with a removal in OnDisable, so a disabled player gets no input
    /// or level events.
    /// </summary>
    void OnEnable()
    {
        EventManager.OnInputEvent += HandleInput;
        EventManager.OnTeleporterPowerupStarted += HandleTeleportStarted;
        EventManager.OnTeleporterPowerupEnded += HandleTeleportEnded;
        EventManager.OnLevelSelected += HandleLevelSelected;
        EventManager.OnLevelStarted += HandleLevelStarted;
        EventManager.OnLevelEnded += HandleLevelEnded;
        EventManager.OnLevelOutroStarted += HandleLevelOutroStarted;
    }

    void OnDisable()
    {
        EventManager.OnInputEvent -= HandleInput;
        EventManager.OnTeleporterPowerupStarted -= HandleTeleportStarted;
        EventManager.OnTeleporterPowerupEnded -= HandleTeleportEnded;
        EventManager.OnLevelSelected -= HandleLevelSelected;
        EventManager.OnLevelStarted -= HandleLevelStarted;
        EventManager.OnLevelEnded -= HandleLevelEnded;
        EventManager.OnLevelOutroStarted -= HandleLevelOutroStarted;
    }

    void Update()
    {
        if (Game.paused)
        {
            return;
        }

        m_timer += Time.deltaTime;

        // Sound is muted by setting volume to zero rather than stopping playback.
        audio.volume = AudioManager.SoundEnabled ? AudioManager.ENABLED_SOUND_VOLUME : 0;

        switch (m_state)
        {
            // START_RUN lasts one frame: its entry already enabled the handlers, and moving to
            // RUNNING zeroes m_timer again, so the ease-in counts from the RUNNING entry.
            case State.START_RUN:
                SetState(State.RUNNING);
                break;
            case State.RUNNING:
                // Giant mode overrides the curve with a fixed speed.
                float targetVelocity = m_isGiant ? m_giantVelocity : m_level.SpeedCurve.GetValue(Distance);

                if (m_easeRunSpeed)
                {
                    // The flag clears once the timer reaches the ease time, but this frame still
                    // lerps with a clamped factor of 1, giving the full target.
                    if (m_timer >= RUN_EASE_IN_TIME)
                    {
                        m_easeRunSpeed = false;
                    }
                    // Example: at a timer of 0.4 s the factor is 0.4, so velocity is 40% of the
                    // target; past 1 s the factor is clamped to 1.
                    float val = m_timer / RUN_EASE_IN_TIME;
                    val = val > 1 ? 1 : val;
                    m_runVelocity = Mathf.Lerp(0f, targetVelocity, val);
                }
                else
                {
                    m_runVelocity = targetVelocity;
                }

                // This frame's step, scaled by the game's local time scale so that speed changes
                // affect movement and distance together.
                float d = m_runVelocity * Time.deltaTime * Game.localTimeScale;
                m_distance += d;
                Vector3 moveOffset = transform.forward * d;

                // With the default height of 0.36, hdelta is 0.12 and the rays start 0.12, 0.24
                // and 0.36 above the position. Sliding drops the top ray.
                int rayCount = m_jumpHandler.Sliding ? 2 : 3;
                float hdelta = (m_characterHeight / 3f);

                // The actual distance moved since last frame, including motion by other
                // components, is added to the ray length so fast movement can't carry the player
                // past a thin collider between casts.
                float velocityVisualTrick = (transform.position - m_previousPosition).magnitude;

                for (int rayIndex = 1; rayIndex <= rayCount; rayIndex++)
                {
                    // Visualises the ray from the previous position; the ray actually tested
                    // starts at the current position.
                    Debug.DrawRay(m_previousPosition + transform.up * hdelta * rayIndex, transform.forward * (d * 2f + velocityVisualTrick), Color.red);

                    RaycastHit hit;
                    Ray r = new Ray(transform.position + transform.up * hdelta * rayIndex, transform.forward);
                    // Tests the Collideable and Platform layers together. The length is twice this
                    // frame's step plus last frame's movement, e.g. 0.2 × 2 + 0.2 = 0.6.
                    if (Physics.Raycast(r, out hit, (d * 2) + velocityVisualTrick, 1 << LayerMask.NameToLayer("Collideable") | 1 << LayerMask.NameToLayer("Platform")))
                    {
                        CollideableBase collideable = hit.collider.GetComponent<CollideableBase>();
                        if (collideable)
                        {
                            // Only the first collideable hit per frame is resolved, checking the
                            // lowest ray first.
                            ResolveCollision(collideable);
                            break;
                        }
                    }
                }

                // A collision that caused a crash cancels this frame's forward step; a stumble or
                // pickup still moves the player.
                if (m_state != State.CRASHING)
                {
                    transform.Translate(moveOffset);
                }

                break;
            // STUMBLING also lasts a single frame; entering it already raised the stumble action
            // event.
            case State.STUMBLING:
                SetState(State.RUNNING);
                break;
        }

        // Updated in every unpaused state, so the next frame measures a single frame's movement.
        m_previousPosition = transform.position;
        m_shadow.UpdateShadow();
    }

    public void Launch(float impulse)
    {
        m_jumpHandler.Launch(impulse);
    }

    public void HitWall()
    {
        SetState(State.CRASHING);
    }

    public void StumbleCrash()
    {
        SetState(State.CRASHING);
    }

    public void Stumble()
    {
        SetState(State.STUMBLING);
    }

    public void PlayIntro()
    {
        SetState(State.INTRO);
    }

    /// <summary>
    /// Clears the current chunk's entities and places the player on the centre line near the
    /// chunk's end. Distance is set to that z so the speed curve resumes from there; e.g. a chunk
    /// at z 100 of length 30 gives 125. With no current chunk, only the save and restart run. The
    /// restart goes through START_RUN with speed easing in.
    /// </summary>
    public void Revive()
    {
        Chunk c = m_level.CurrentChunk;
        if (c != null)
        {
            c.RemoveAllEntities();
            float reviveZ = c.transform.position.z + c.Length - REVIVE_CHUNK_END_OFFSET;
            transform.position = new Vector3(0, 0, reviveZ);
            m_distance = reviveZ;
            m_moveHandler.Reset();
        }

        PlayerProfile.Save();
        m_easeRunSpeed = true;
        SetState(State.START_RUN);
    }

    public bool HasItem(PickupTypes item)
    {
        return m_inventory.HasItem(item);
    }

    public bool ConsumeItem(PickupTypes item)
    {
        return m_inventory.ConsumeItem(item);
    }

    /// <summary>
    /// Checks run in priority order: a giant crushes before a slide can break, and ramps are
    /// ignored. Tall obstacles get Collided and cause a wall crash. Other non-collectibles cause a
    /// stumble crash without Collided. Collectibles get only Collided. Both crash paths enter
    /// CRASHING.
    /// </summary>
    private void ResolveCollision(CollideableBase other)
    {
        m_lastCollision = other;

        if (m_isGiant && other.m_isCrushable)
        {
            other.Crushed(this);
        }
        else if (m_jumpHandler.Sliding && other.m_isBreakable)
        {
            other.Broken(this);
        }
        else if (other.m_isRamp)
        {
            // no-op
        }
        else if (other.m_isTallObstacle)
        {
            other.Collided(this);
            HitWall();
        }
        else if (!other.m_isCollectible)
        {
            StumbleCrash();
        }
        else
        {
            other.Collided(this);
        }
    }

    private void HandleLevelSelected(string path)
    {
        SetState(State.IDLE);
    }

    private void HandleLevelStarted(Level level)
    {
        SetState(State.START_RUN);
    }

    private void HandleLevelEnded(Level level)
    {
        transform.position = m_startingPosition;
        SetState(State.IDLE);
    }

    private void HandleLevelOutroStarted(Level level)
    {
        SetState(State.OUTRO);
    }

    /// <summary>
    /// Input is dropped while paused and in every state except RUNNING.
    /// </summary>
    private void HandleInput(InputAction action)
    {
        if (Game.paused)
        {
            return;
        }

        switch (m_state)
        {
            case State.RUNNING:
                ProcessInput(action);
                break;
        }
    }

    private void ProcessInput(InputAction action)
    {
        switch (action)
        {
            case InputAction.JUMP:
                m_jumpHandler.Jump();
                break;
            case InputAction.SLIDE:
                m_jumpHandler.Slide();
                break;
            case InputAction.LEFT:
                m_moveHandler.MoveLeft();
                break;
            case InputAction.RIGHT:
                m_moveHandler.MoveRight();
                break;
        }
    }

    /// <summary>
    /// Hides the player. TELEPORTING disables jump and sidestep but leaves powerups enabled. Update
    /// doesn't move the player in this state, so the teleporter's travelled distance is added when
    /// it ends.
    /// </summary>
    private void HandleTeleportStarted(PowerupTeleporter teleporter)
    {
        m_renderer.enabled = false;
        SetState(State.TELEPORTING);
    }

    /// <summary>
    /// Leaving TELEPORTING through SetState re-enables jump and sidestep in OnStateExit.
    /// </summary>
    private void HandleTeleportEnded(PowerupTeleporter teleporter)
    {
        m_renderer.enabled = true;
        m_distance += teleporter.DistanceTravelled;
        SetState(State.RUNNING);
    }

    /// <summary>
    /// The old state's exit hook runs before the timer reset and the new state's entry actions.
    /// Setting the same state again reruns its entry actions.
    /// </summary>
    private void SetState(State state)
    {
        OnStateExit(m_state);

        m_timer = 0;

        m_state = state;

        switch (m_state)
        {
            case State.IDLE:
                m_jumpHandler.Disable();
                m_powerupHandler.Disable();
                m_moveHandler.Disable();
                m_moveHandler.Reset();
                m_score.Reset();
                Reset();
                break;
            case State.INTRO:
                m_animationController.PlayEnterSequence();
                break;
            case State.START_RUN:
                m_jumpHandler.Enable();
                m_jumpHandler.Reset();
                m_powerupHandler.Enable();
                m_moveHandler.Enable();
                break;
            case State.RUNNING:
                break;
            case State.STUMBLING:
                EventManager.RaisePlayerPerformedAction(this, PlayerCharacterActions.STUMBLE);
                break;
            case State.CRASHING:
                m_jumpHandler.Disable();
                m_powerupHandler.Disable();
                m_moveHandler.Disable();
                EventManager.RaisePlayerCrashed(this, m_lastCollision);
                break;
            case State.TELEPORTING:
                m_jumpHandler.Disable();
                m_moveHandler.Disable();
                break;
            case State.OUTRO:
                m_jumpHandler.Disable();
                m_moveHandler.Disable();
                m_powerupHandler.Disable();
                break;
        }
    }

    /// <summary>
    /// Only TELEPORTING has exit work: it restores the two handlers it disabled, since entering
    /// RUNNING enables nothing.
    /// </summary>
    private void OnStateExit(State state)
    {
        switch (state)
        {
            case State.TELEPORTING:
                m_jumpHandler.Enable();
                m_moveHandler.Enable();
                break;
        }
    }

    /// <summary>
    /// Each action value is parsed in its own try block, so any exception there logs a warning and
    /// falls back to that value's default without affecting the others.
    /// </summary>
    public void FromJSON(JSONObject json)
    {
        JSONObject actions = json.GetObject("actions");

        try
        {
            JSONObject j = actions.GetObject("jump");
            m_jumpHandler.JumpImpulse = (float)j.GetNumber("impulse");
        }
        catch
        {
            Debug.LogWarning("Could not parse `Jump Impulse`, using default value");
            m_jumpHandler.JumpImpulse = DEFAULT_JUMP_IMPULSE;
        }

        try
        {
            JSONObject d = actions.GetObject("drop");
            m_jumpHandler.DropImpulse = (float)d.GetNumber("impulse");
        }
        catch
        {
            Debug.LogWarning("Could not parse `Drop Impulse`, using default value");
            m_jumpHandler.DropImpulse = DEFAULT_DROP_IMPULSE;
        }

        try
        {
            JSONObject s = actions.GetObject("sidestep");
            m_moveHandler.SidestepVelocity = (float)s.GetNumber("velocity");
        }
        catch
        {
            Debug.LogWarning("Could not parse `Sidestep Velocity`, using default value");
            m_moveHandler.SidestepVelocity = DEFAULT_SIDESTEP_VELOCITY;
        }

        // Expected sidestep velocity starts equal to the parsed or default velocity.
        m_moveHandler.SidestepExpectedVelocity = m_moveHandler.SidestepVelocity;

        try
        {
            JSONObject s = actions.GetObject("slide");
            m_jumpHandler.SlideDuration = (float)s.GetNumber("duration");
        }
        catch
        {
            Debug.LogWarning("Could not parse `Slide Time`, using default value");
            m_jumpHandler.SlideDuration = DEFAULT_SLIDE_DURATION;
        }

        // Powerups and score are parsed with no fallback, so their errors propagate to the caller.
        JSONObject powerups = json.GetObject("powerups");
        m_powerupHandler.FromJSON(powerups);

        JSONObject score = json.GetObject("score");
        m_score.FromJSON(score);
    }

    /// <summary>
    /// Passes the defaults to XMLParser.GetFloat instead of catching errors. Unlike FromJSON, it
    /// also loads the inventory from the Powerups node and leaves SidestepExpectedVelocity unset.
    /// </summary>
    private void FromXML(XmlDocument xml)
    {
        float fParam;
        XmlNode node = xml.SelectSingleNode("Player/Actions/Jump");
        XMLParser.GetFloat(node, "impulse", out fParam, DEFAULT_JUMP_IMPULSE);
        m_jumpHandler.JumpImpulse = fParam;

        node = xml.SelectSingleNode("Player/Actions/Drop");
        XMLParser.GetFloat(node, "impulse", out fParam, DEFAULT_DROP_IMPULSE);
        m_jumpHandler.DropImpulse = fParam;

        node = xml.SelectSingleNode("Player/Actions/Sidestep");
        XMLParser.GetFloat(node, "velocity", out fParam, DEFAULT_SIDESTEP_VELOCITY);
        m_moveHandler.SidestepVelocity = fParam;

        node = xml.SelectSingleNode("Player/Actions/Slide");
        XMLParser.GetFloat(node, "duration", out fParam, DEFAULT_SLIDE_DURATION);
        m_jumpHandler.SlideDuration = fParam;

        node = xml.SelectSingleNode("Player/Powerups");
        m_powerupHandler.FromXML(node);
        m_inventory.FromXML(node);

        node = xml.SelectSingleNode("Player/Score");
        m_score.FromXML(node);
    }

    /// <summary>
    /// Records the trampoline's collider so the crash event reports it, then crashes.
    /// </summary>
    public void TrampolineCrash(CollideableBase col)
    {
        m_lastCollision = col;
        StumbleCrash();
    }

    /// <summary>
    /// Update acts on START_RUN, RUNNING and STUMBLING; every state has entry actions in SetState
    /// except RUNNING.
    /// </summary>
    private enum State
    {
        IDLE,
        INTRO,
        START_RUN,
        RUNNING,
        TELEPORTING,
        STUMBLING,
        CRASHING,
        OUTRO
    }
}
