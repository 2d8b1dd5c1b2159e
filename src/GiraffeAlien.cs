/*
 * Tall alien obstacle that stays still until it comes within ANIMATION_TRIGGER_RANGE ahead of the
 * player, then plays its "idle" clip. OnInstantiated puts it in IDLE with the animation stopped,
 * and Update checks the distance every frame. ANIMATING has no Update case, so once triggered the
 * giraffe stays in that state until the next instantiation.
 */
using UnityEngine;

///
/// GiraffeAlien
/// 
/// Tall alien giraffe.
/// 
public class GiraffeAlien : CollideableBase
{
    /////////////////////////////////////////////////////////////////////////////////////////////////////

    private enum State
    {
        IDLE = 0,
        ANIMATING,
    }

    /////////////////////////////////////////////////////////////////////////////////////////////////////

    public const float ANIMATION_TRIGGER_RANGE = 60.0f;

    private Animation m_animation;
    private Player m_player;
    private State m_state;

	public GiraffeAlien()
    {
	}

    /////////////////////////////////////////////////////////////////////////////////////////////////////

    public override CollideableType Type
    {
        get
        {
            return CollideableType.ALIEN_GIRAFFE;
        }
    }

    /////////////////////////////////////////////////////////////////////////////////////////////////////

    ///
    /// Awake callback override
    /// 
    private void Awake()
    {
        m_animation = GetComponentInChildren<Animation>();
        m_player = Player.m_instance;
    }

    ///
    /// OnEnable callback override
    /// 
    private void OnEnable()
    {
        EventManager.OnPlayerCrashed += HandlePlayerCrashed;
    }

    ///
    /// OnDisable callback override
    /// 
    private void OnDisable()
    {
        EventManager.OnPlayerCrashed -= HandlePlayerCrashed;
    }

    /// 
    /// Update callback override
    /// 
    private void Update()
    {
        switch (m_state)
        {
            case State.IDLE:
                {
                    // The trigger fires when the giraffe's z is less than the player's z plus 60:
                    // with the player at z=10, a giraffe at z=69 starts but one at z=70 does not.
                    if (transform.position.z < m_player.transform.position.z + ANIMATION_TRIGGER_RANGE)
                    {
                        SetState(State.ANIMATING);
                    }
                }
                break;
        }
    }

    ///
    /// OnInstantiated callback override
    /// 
    protected override void OnInstantiated()
    {
        base.OnInstantiated();

        // Returning to IDLE stops any playing animation and re-arms the distance trigger.
        SetState(State.IDLE);
    }

    /// 
    /// OnDestroyed callback override
    /// 
    protected override void OnDestroyed()
    {
        base.OnDestroyed();
    }

    ///
    /// SetState method
    /// 
    private void SetState(State state)
    {
        m_state = state;

        switch (m_state)
        {
            case State.IDLE:
                {
                    m_animation.Stop();
                }
                break;

            case State.ANIMATING:
                {
                    m_animation.Play("idle");
                }
                break;
        }
    }

    private void HandlePlayerCrashed(Player player, CollideableBase obstacle)
    {
        
    }
}
