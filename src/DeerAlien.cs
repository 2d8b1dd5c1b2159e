/*
 * Obstacle that moves toward negative z every frame at Speed units per second, scaled by
 * Game.localTimeScale; a speed of zero leaves it stationary.
 */
using UnityEngine;

/// 
/// DeerAlien
/// 
/// Spooky deer face alien.
/// 
public class DeerAlien : CollideableBase
{
    /////////////////////////////////////////////////////////////////////////////////////////////////////

    private float m_speed;

	public DeerAlien()
    {
	}

    /////////////////////////////////////////////////////////////////////////////////////////////////////

    public float Speed
    {
        get
        {
            return m_speed;
        }
        set
        {
            m_speed = value;
        }
    }

    public override CollideableType Type
    {
        get
        {
            return CollideableType.ALIEN_DEER;
        }
    }

    /////////////////////////////////////////////////////////////////////////////////////////////////////

    ///
    /// Update callback override
    /// 
    void Update()
    {
        // Translate works in local space by default, so the movement follows the object's own
        // facing.
        transform.Translate(-Vector3.forward * m_speed * Time.deltaTime * Game.localTimeScale);
    }
}
