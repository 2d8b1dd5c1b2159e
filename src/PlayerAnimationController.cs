/*
 * Drives the player's legacy Animation component as a state machine fed by EventManager events.
 * Level and player events call SetState, which plays the clip for the new state. Update then
 * watches the jump and slide flags and clip completion to move on, for example from LAND to INTRO
 * or from FALLING_OVER back to RUNNING. Every clip started through PlayAnimation or
 * CrossfadeAnimation is announced with RaisePlayerAnimationStarted, which PlayerAudioHandler uses
 * to pick sounds. Outro states ease the transform toward m_animatedTargetPoint, which the outro
 * and crash handlers fill in before switching state, and they raise an outro-ended event when
 * their clip stops.
 */
using System;
using UnityEngine;

public class PlayerAnimationController : MonoBehaviour
{
    /// <summary>
    /// Clip names passed to Animation.Play or CrossFade, so each must match a clip on the child
    /// Animation component. The entry runs the fall clip in LAND, the idle loop in INTRO, and then
    /// SEQ_INTRO_START on the first entry into RUNNING.
    /// </summary>
    private const string SEQ_INTRO_ENTER = "fall";
    private const string SEQ_INTRO_LOOP = "idle start";
    private const string SEQ_INTRO_START = "idle end";
    private const string SEQ_OUTRO_EXIT = "up";
    private const string SEQ_OUTRO_LOSE = "lose";
    private const string SEQ_STUMBLE = "stumble";

    /// <summary>
    /// Normal-size running clips; the walk set below replaces them while Player.IsGiant is true.
    /// </summary>
    private const string SEQ_RUN_LOOP = "run";
    private const string SEQ_RUN_LEFT = "left";
    private const string SEQ_RUN_RIGHT = "right";

    private const string SEQ_WALK_LOOP = "Walk";
    private const string SEQ_WALK_LEFT = "WalkLeft";
    private const string SEQ_WALK_RIGHT = "WalkRight";

    private const string SEQ_ROLL_START = "dive start";
    private const string SEQ_ROLL_LOOP = "dive mid";
    private const string SEQ_ROLL_END = "dive end";

    private const string SEQ_JUMP_LAUNCH = "JumpFan";
    private const string SEQ_JUMP_LOOP = "jump mid";
    private const string SEQ_JUMP_END = "jump end";

    private const string SEQ_DEATH_MOBILE = "death moving";
    private const string SEQ_DEATH_LOWPASS = "death giraffe";
    private const string SEQ_DEATH_TALL = "death static";
    private const string SEQ_DEATH_LOW = "death stumble";

    /// <summary>
    /// Pools read with UnityEngine.Random.Range(0, Length), whose integer upper bound is exclusive,
    /// so every entry can be chosen: index 0 through 3 for jump starts, 0 or 1 for wins.
    /// </summary>
    private readonly string[] SEQ_OUTRO_WIN = { "win", "win1" };
    private readonly string[] SEQ_JUMP_START = { "jump start", "JumpStart1", "JumpStart2", "JumpStart3" };

    /// <summary>
    /// Degrees of roll about Z per unit of move direction while in ROLLING; see ApplyTilt.
    /// </summary>
    private const float ROLL_SIDE_TILT_AMOUNT = 25.0f;

    private Animation m_animation;
    private Transform m_vfxBeam;
    private PlayerJumpHandler m_playerJumpHandler;
    private PlayerMoveSideHandler m_playerMoveHandler;
    private Player m_player;
    private PlayerShadow m_shadow;

    /// <summary>
    /// Set by PlayEnterSequence so that the next entry into RUNNING plays the intro-ending
    /// crossfade instead of the run loop; that entry clears it.
    /// </summary>
    private bool m_introTransition;
    /// <summary>
    /// IsGiant value that the current run or walk loop was chosen for; Update restarts RUNNING when
    /// it no longer matches Player.IsGiant.
    /// </summary>
    private bool m_giantSequence;
    /// <summary>
    /// World point that the outro and crash states lerp the transform toward; it is written before
    /// those states are entered.
    /// </summary>
    private Vector3 m_animatedTargetPoint;
    private State m_state;

    private enum State
    {
        LAND,
        EXIT,
        INTRO,
        RUNNING,

        ROLLING_START,
        ROLLING,
        ROLLING_OVER,

        LAUNCHED,
        JUMPING,
        FALLING,
        FALLING_OVER,

        OUTRO_WIN,
        OUTRO_LOSE,
        OUTRO_DEATH_STATIC,
        OUTRO_DEATH_MOBILE,
        OUTRO_DEATH_GIRAFFE,
        OUTRO_DEATH_STUMBLE,

        IDLE,
    }

    /// <summary>
    /// The handlers and Player are looked up on the same GameObject, the Animation on it or a
    /// child, and the beam as a direct child named VFX_Beam. The shadow is found anywhere in the
    /// scene.
    /// </summary>
    void Awake()
    {
        m_playerJumpHandler = GetComponent<PlayerJumpHandler>();
        m_playerMoveHandler = GetComponent<PlayerMoveSideHandler>();
        m_player = GetComponent<Player>();
        m_animation = GetComponentInChildren<Animation>();
        m_shadow = FindObjectOfType(typeof(PlayerShadow)) as PlayerShadow;
        m_vfxBeam = transform.FindChild("VFX_Beam");
    }

    /// <summary>
    /// Each subscription here is paired with a removal in OnDisable, so a disabled controller
    /// receives no events.
    /// </summary>
    void OnEnable()
    {
        EventManager.OnLevelInitialized += HandleLevelInitialized;
        EventManager.OnLevelOutroStarted += HandleLevelOutroStarted;
        EventManager.OnLevelOutroWinEnded += HandleLevelOutroWinEnded;
        EventManager.OnLevelStarted += HandleLevelStarted;
        EventManager.OnLevelEnded += HandleLevelEnded;

        EventManager.OnPlayerPerformedAction += HandlePlayerPerformedAction;
        EventManager.OnPlayerJumpStarted += HandlePlayerJumpStarted;
        EventManager.OnPlayerCrashed += HandlePlayerCrashed;
    }

    void OnDisable()
    {
        EventManager.OnLevelInitialized -= HandleLevelInitialized;
        EventManager.OnLevelOutroStarted -= HandleLevelOutroStarted;
        EventManager.OnLevelOutroWinEnded -= HandleLevelOutroWinEnded;
        EventManager.OnLevelStarted -= HandleLevelStarted;
        EventManager.OnLevelEnded -= HandleLevelEnded;

        EventManager.OnPlayerPerformedAction -= HandlePlayerPerformedAction;
        EventManager.OnPlayerJumpStarted -= HandlePlayerJumpStarted;
        EventManager.OnPlayerCrashed -= HandlePlayerCrashed;
    }

    /// <summary>
    /// Per-frame transition checks. States without a case, such as INTRO and IDLE, change only
    /// through event handlers.
    /// </summary>
    void Update()
    {
        switch (m_state)
        {
            case State.LAND:
                // LAND waits for the fall clip to finish before handing over to the intro loop.
                if (!m_animation.isPlaying)
                {
                    SetState(State.INTRO);
                }
                break;

            case State.RUNNING:
                {
                    // Leaving the ground without a jump event drops straight to the falling loop.
                    if (m_playerJumpHandler.Airborne == true)
                    {
                        SetState(State.FALLING);
                    }
                    else if (m_giantSequence != m_player.IsGiant)
                    {
                        // Re-entering RUNNING re-reads IsGiant and swaps between the walk and run
                        // loops when giant status flips.
                        SetState(State.RUNNING);
                    }
                    else if (!m_animation.isPlaying)
                    {
                        // When a non-looping clip played during RUNNING ends (the intro end, a
                        // stumble or a side-step crossfade), re-entering RUNNING resumes the run
                        // or walk loop.
                        SetState(State.RUNNING);
                    }
                }
                break;

            case State.LAUNCHED:
            case State.JUMPING:
                {
                    // Touching down with no jump in progress plays the landing clip.
                    if ((m_playerJumpHandler.Airborne == false) && (m_playerJumpHandler.Jumping == false))
                    {
                        SetState(State.FALLING_OVER);
                    }

                    // Once the launch or jump-start clip finishes, the airborne loop takes over.
                    if (!m_animation.isPlaying)
                        SetState(State.FALLING);
                }
                break;

            case State.FALLING:
                {
                    if ((m_playerJumpHandler.Airborne == false) && (m_playerJumpHandler.Jumping == false))
                    {
                        SetState(State.FALLING_OVER);
                    }
                }
                break;

            case State.FALLING_OVER:
                // The landing clip must finish before running resumes.
                if (!m_animation.isPlaying)
                {
                    SetState(State.RUNNING);
                }
                break;

            case State.ROLLING_START:
                // The dive-start clip leads into the looping dive.
                if (!m_animation.isPlaying)
                {
                    SetState(State.ROLLING);
                }
                break;

            case State.ROLLING:
                {
                    // Tilt is reapplied every frame while rolling, and SetState resets the
                    // rotation on leaving.
                    ApplyTilt();

                    // Rolling lasts as long as the jump handler reports Sliding.
                    if (!m_playerJumpHandler.Sliding)
                    {
                        SetState(State.ROLLING_OVER);
                    }
                }
                break;

            case State.ROLLING_OVER:
                if (!m_animation.isPlaying)
                {
                    SetState(State.RUNNING);
                }
                break;

            case State.OUTRO_DEATH_STUMBLE:
                RaycastHit hit;
                // The probe starts half a unit above and ahead of the target and reaches 1 unit
                // down, so only ground within about half a unit below the target counts.
                Ray ray = new Ray(m_animatedTargetPoint + Vector3.up * 0.5f + Vector3.forward * 0.5f, Vector3.down);

                // Shift binds tighter than |, so the mask has both the Platform and Collideable
                // bits set.
                if (!Physics.Raycast(ray, out hit, 1.0f, 1 << LayerMask.NameToLayer("Platform") | 1 << LayerMask.NameToLayer("Collideable")))
                {
                    // With no ground found, the target sinks at 1 unit per second while its height
                    // is positive.
                    if (m_animatedTargetPoint.y > 0.0f)
                    {
                        m_animatedTargetPoint = new Vector3(m_animatedTargetPoint.x, m_animatedTargetPoint.y - Time.deltaTime, m_animatedTargetPoint.z);
                    }
                }
                else
                {
                    // When ground is found, the target height snaps to the surface.
                    m_animatedTargetPoint.y = hit.point.y;
                }

                // A lerp factor of deltaTime * 5 covers about 8% of the remaining gap per frame at
                // 60 fps (0.0167 * 5), so the body eases in rather than snapping.
                transform.position = Vector3.Lerp(transform.position, m_animatedTargetPoint, Time.deltaTime * 5.0f);

                if (!m_animation.isPlaying)
                {
                    // The outro ends when the death clip stops; IDLE then leaves the pose
                    // untouched.
                    EventManager.RaisePlayerAnimationOutroEnded();
                    SetState(State.IDLE);
                }
                break;

            case State.OUTRO_DEATH_GIRAFFE:
                transform.position = Vector3.Lerp(transform.position, m_animatedTargetPoint, Time.deltaTime * 5.0f);
                if (!m_animation.isPlaying)
                {
                    EventManager.RaisePlayerAnimationOutroEnded();
                    SetState(State.IDLE);
                }
                break;

            case State.OUTRO_DEATH_STATIC:
                transform.position = Vector3.Lerp(transform.position, m_animatedTargetPoint, Time.deltaTime * 5.0f);
                if (!m_animation.isPlaying)
                {
                    EventManager.RaisePlayerAnimationOutroEnded();
                    SetState(State.IDLE);
                }
                break;

            case State.OUTRO_DEATH_MOBILE:
                // Mobile deaths do not move the transform, and HandlePlayerCrashed sets no target
                // point for them.
                if (!m_animation.isPlaying)
                {
                    EventManager.RaisePlayerAnimationOutroEnded();
                    SetState(State.IDLE);
                }
                break;

            case State.OUTRO_WIN:
                // Win and lose use twice the death easing rate, about 17% of the gap per frame at
                // 60 fps.
                transform.position = Vector3.Lerp(transform.position, m_animatedTargetPoint, Time.deltaTime * 10.0f);
                if (!m_animation.isPlaying)
                {
                    EventManager.RaisePlayerAnimationOutroEnded();
                    SetState(State.IDLE);
                }
                break;

            case State.OUTRO_LOSE:
                transform.position = Vector3.Lerp(transform.position, m_animatedTargetPoint, Time.deltaTime * 10.0f);
                if (!m_animation.isPlaying)
                {
                    EventManager.RaisePlayerAnimationOutroEnded();
                    SetState(State.IDLE);
                }
                break;

            case State.EXIT:
                if (!m_animation.isPlaying)
                {
                    // The body and beam are moved out of view before the exit-ended event goes
                    // out.
                    HideTallezo();

                    EventManager.RaisePlayerAnimationExitEnded();
                    SetState(State.IDLE);
                }
                break;
        }
    }

    /// <summary>
    /// Starts the entry by making the model visible, arming the intro transition and playing the
    /// fall clip with the beam effect. LAND then advances itself to INTRO in Update.
    /// </summary>
    public void PlayEnterSequence()
    {
        ShowTallezo();

        m_introTransition = true;
        SetState(State.LAND);
    }

    private void ApplyTilt()
    {
        // Rotation is about Z only, opposite in sign to Direction: a Direction of 1 gives -25
        // degrees and -1 gives +25. It overwrites the whole rotation of the Animation transform.
        m_animation.transform.rotation = Quaternion.Euler(0, 0, ROLL_SIDE_TILT_AMOUNT * -m_playerMoveHandler.Direction);
    }

    private void SetState(State state)
    {
        m_state = state;
        // Clearing the tilt on every state change keeps the roll lean from carrying into later
        // clips.
        m_animation.transform.rotation = Quaternion.identity;

        switch (state)
        {
            case State.LAND:
                PlayAnimation(SEQ_INTRO_ENTER);
                // The beam effect plays on both entry and exit.
                m_vfxBeam.animation.Play();
                break;

            case State.INTRO:
                CrossfadeAnimation(SEQ_INTRO_LOOP, 0.1f);
                // The enter-ended event is raised as soon as the idle loop starts, not when it
                // finishes.
                EventManager.RaisePlayerAnimationEnterEnded();
                break;

            case State.RUNNING:
                if (m_introTransition)
                {
                    m_introTransition = false;
                    // The first RUNNING after the intro plays the idle-end clip. When it finishes,
                    // Update re-enters RUNNING, this branch is skipped, and the run or walk loop
                    // starts.
                    CrossfadeAnimation(SEQ_INTRO_START, 0.1f);
                }
                else
                {
                    // Recorded so Update can spot a later IsGiant change.
                    m_giantSequence = m_player.IsGiant;

                    if (m_player.IsGiant)
                        PlayAnimation(SEQ_WALK_LOOP);
                    else
                        PlayAnimation(SEQ_RUN_LOOP);
                }
                break;

            case State.LAUNCHED:
                PlayAnimation(SEQ_JUMP_LAUNCH);
                break;

            case State.JUMPING:
                // Each jump picks one of the four start clips at random.
                PlayAnimation(SEQ_JUMP_START[UnityEngine.Random.Range(0, SEQ_JUMP_START.Length)]);
                break;

            case State.FALLING:
                PlayAnimation(SEQ_JUMP_LOOP);
                break;

            case State.FALLING_OVER:
                PlayAnimation(SEQ_JUMP_END);
                break;

            case State.ROLLING_START:
                PlayAnimation(SEQ_ROLL_START);
                break;

            case State.ROLLING:
                PlayAnimation(SEQ_ROLL_LOOP);
                break;

            case State.ROLLING_OVER:
                PlayAnimation(SEQ_ROLL_END);
                break;

            case State.OUTRO_WIN:
                PlayAnimation(SEQ_OUTRO_WIN[UnityEngine.Random.Range(0, SEQ_OUTRO_WIN.Length)]);
                break;

            case State.OUTRO_LOSE:
                PlayAnimation(SEQ_OUTRO_LOSE);
                break;

            case State.OUTRO_DEATH_GIRAFFE:
                PlayAnimation(SEQ_DEATH_LOWPASS);
                break;

            case State.OUTRO_DEATH_MOBILE:
                PlayAnimation(SEQ_DEATH_MOBILE);
                break;

            case State.OUTRO_DEATH_STATIC:
                PlayAnimation(SEQ_DEATH_TALL);
                break;

            case State.OUTRO_DEATH_STUMBLE:
                PlayAnimation(SEQ_DEATH_LOW);
                break;

            case State.EXIT:
                PlayAnimation(SEQ_OUTRO_EXIT);
                m_vfxBeam.animation.Play();
                break;
        }
    }

    private void PlayAnimation(string clipName)
    {
        // Play starts the clip immediately and cuts off whatever was playing; the started event
        // lets audio react to the clip name.
        m_animation.Play(clipName);
        EventManager.RaisePlayerAnimationStarted(clipName);
    }

    private void CrossfadeAnimation(string clipName, float fadeDuration)
    {
        // StopAll fades out every other clip over fadeDuration seconds while the new one fades in.
        m_animation.CrossFade(clipName, fadeDuration, PlayMode.StopAll);
        EventManager.RaisePlayerAnimationStarted(clipName);
    }

    private void HandleLevelStarted(Level level)
    {
        // Level start moves from the intro loop into RUNNING, which consumes m_introTransition if
        // PlayEnterSequence set it.
        SetState(State.RUNNING);
    }

    private void HandleLevelEnded(Level level)
    {
        SetState(State.IDLE);
    }

    private void HandleLevelInitialized(Level level)
    {
        // Hides the model at level setup; it stays hidden until PlayEnterSequence calls
        // ShowTallezo.
        HideTallezo();
    }

    private void HandleLevelOutroStarted(Level level)
    {
        // Crashes keep the target point set by HandlePlayerCrashed, while other outros aim at the
        // ground beneath the player.
        if (level.Conclusion != LevelConclusion.CRASH)
        {
            // Fallback when no platform is hit: the player's x and z at height 0.
            m_animatedTargetPoint = new Vector3(transform.position.x, 0.0f, transform.position.z);

            // Casts from 10 units above, down to 100 units, against the Platform layer only.
            Ray ray = new Ray(transform.position + Vector3.up * 10, Vector3.down);
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit, 100.0f, 1 << LayerMask.NameToLayer("Platform")))
            {
                m_animatedTargetPoint = hit.point;
            }
        }

        // Only WIN and LOSE change state here; any other conclusion leaves the current state, such
        // as a crash death clip, in place.
        switch (level.Conclusion)
        {
            case LevelConclusion.WIN:
                SetState(State.OUTRO_WIN);
                break;

            case LevelConclusion.LOSE:
                SetState(State.OUTRO_LOSE);
                break;
        }
    }

    private void HandleLevelOutroWinEnded(Level level)
    {
        // Exit follows the win outro by playing the rise clip and the beam, and Update hides the
        // model once the clip ends.
        SetState(State.EXIT);
    }

    private void HandlePlayerJumpStarted(Player player)
    {
        // Every jump start restarts the jump sequence, whatever the current state.
        SetState(State.JUMPING);
    }

    private void HandlePlayerPerformedAction(Player player, PlayerCharacterActions action)
    {
        switch (action)
        {
            case PlayerCharacterActions.SLIDE:
                SetState(State.ROLLING_START);
                break;

            case PlayerCharacterActions.STUMBLE:
                // A stumble plays over the run loop without changing state, and Update resumes the
                // loop when it ends. Outside RUNNING it is ignored.
                if (m_state == State.RUNNING)
                    PlayAnimation(SEQ_STUMBLE);
                break;

            case PlayerCharacterActions.LAUNCH:
                SetState(State.LAUNCHED);
                break;

            case PlayerCharacterActions.MOVE_LEFT:
                // Side-step clips also play only while running, crossfading in over 0.05 s, and
                // giants use the walk variants.
                if (m_state == State.RUNNING)
                {
                    if (m_player.IsGiant)
                        CrossfadeAnimation(SEQ_WALK_LEFT, 0.05f);
                    else
                        CrossfadeAnimation(SEQ_RUN_LEFT, 0.05f);
                }
                break;

            case PlayerCharacterActions.MOVE_RIGHT:
                if (m_state == State.RUNNING)
                {
                    if (m_player.IsGiant)
                        CrossfadeAnimation(SEQ_WALK_RIGHT, 0.05f);
                    else
                        CrossfadeAnimation(SEQ_RUN_RIGHT, 0.05f);
                }
                break;
        }
    }

    private void HandlePlayerCrashed(Player player, CollideableBase other)
    {
        // The mobile flag is checked before the lowpass and tall flags, so it wins when several
        // are set.
        if (other.m_isMobile)
        {
            SetState(State.OUTRO_DEATH_MOBILE);
        }
        else
        {
            if (other.m_isLowpass)
            {
                // Static deaths ease toward the obstacle's pivot position.
                m_animatedTargetPoint = other.transform.position;
                SetState(State.OUTRO_DEATH_GIRAFFE);
            }
            else if (other.m_isTallObstacle)
            {
                m_animatedTargetPoint = other.transform.position;
                SetState(State.OUTRO_DEATH_STATIC);
            }
            else
            {
                // The default target is the obstacle pivot, refined below to its top surface.
                m_animatedTargetPoint = other.transform.position;

                // The ray tests only this obstacle's collider, from 10 units above and 0.1 ahead
                // of its pivot, so the stumble target lands on top of it.
                Ray ray = new Ray(other.transform.position + Vector3.up * 10 + Vector3.forward * 0.1f, Vector3.down);
                RaycastHit hit;

                if (other.collider.Raycast(ray, out hit, 100.0f))
                {
                    m_animatedTargetPoint = hit.point;
                }

                SetState(State.OUTRO_DEATH_STUMBLE);
            }
        }
    }

    private void HideTallezo()
    {
        // Hides the model by disabling the shadow and parking the model and beam -9999 units along
        // each local axis; the model and beam objects themselves stay active.
        m_shadow.gameObject.SetActive(false);
        m_animation.transform.localPosition = Vector3.one * -9999.0f;
        m_vfxBeam.transform.localPosition = Vector3.one * -9999.0f;
    }

    private void ShowTallezo()
    {
        // Reverses HideTallezo by reactivating the shadow and restoring both local offsets to
        // zero.
        m_shadow.gameObject.SetActive(true);
        m_animation.transform.localPosition = Vector3.zero;
        m_vfxBeam.transform.localPosition = Vector3.zero;
    }
}
