/*
 * Base for every trackside object the player can hit: flag fields describe how a hit is treated,
 * and the virtual Collided, Landed, Broken and Crushed hooks are overridden per object. Broken and
 * Crushed share one sequence: spawn the pooled VFX at the object, play a random clip, raise the
 * ObjectBroken event, then disable the entity.
 */
using UnityEngine;


[RequireComponent(typeof(Collider))]
public class CollideableBase : GameEntity
{
	public bool							m_isPlatform;
	public bool							m_isRamp;
	public bool							m_isTallObstacle;
	public bool							m_isMobile;
	public bool							m_isLowpass;
	public bool							m_isCollectible;
	public bool							m_isBreakable;
	public bool							m_isCrushable;
	public string						m_crushVFX;
	public string						m_breakVFX;
	public AudioClip[]					m_crushSFX;
	public AudioClip[]					m_breakSFX;
	public AudioClip					m_runSound;



	public virtual CollideableType Type
	{
		get { return CollideableType.UNDEFINED; }
	}

	
	protected virtual void Awake()
	{
		// Makes the collider a trigger, so overlaps are reported without a physical collision
		// response.
		collider.isTrigger = true;
	}

	public virtual void Collided( Player player )
	{
		
	}

	public virtual void Landed( Player player )
	{

	}

	public virtual void Broken( Player player )
	{
		if( m_breakVFX.Length > 0 ){
			GameEntity vfx = ResourcePool.GetResource( m_breakVFX );
			vfx.transform.position = transform.position;
		}

		// play SFX
		if( m_breakSFX.Length > 0 && audio != null ){
			// With sound off the volume is 0, so the clip still plays but silently.
			audio.volume = AudioManager.SoundEnabled ? AudioManager.ENABLED_SOUND_VOLUME : 0f;
			// Random.Range with int bounds excludes the upper one, so the index runs from 0 to
			// Length-1.
			audio.clip = m_breakSFX[Random.Range(0, m_breakSFX.Length)];
			audio.Play();
		}

		EventManager.RaiseObjectBroken( this );

		SetDisabled();
	}

	public virtual void Crushed( Player player )
	{
		if( m_crushVFX.Length > 0 ){
			GameEntity vfx = ResourcePool.GetResource( m_crushVFX );
			vfx.transform.position = transform.position;
		}

		// play SFX
		if( m_crushSFX.Length > 0 && audio != null ){
			audio.volume = AudioManager.SoundEnabled ? AudioManager.ENABLED_SOUND_VOLUME : 0f;
			audio.clip = m_crushSFX[Random.Range(0, m_crushSFX.Length)];
			audio.Play();
		}

		EventManager.RaiseObjectBroken( this );

		SetDisabled();
	}

	private void HandleReviveConsumed()
	{
		transform.parent = null;
		SetInactive();
	}
}
