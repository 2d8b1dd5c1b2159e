/*
 * Lets a pooled object be switched between alive and dead without being destroyed. ResourcePool
 * reuses entities whose Alive flag is false. SetActive and SetInactive toggle that flag and call
 * the OnInstantiated and OnDestroyed hooks. A separate disabled state parks an alive entity off
 * screen and later puts it back.
 */
using UnityEngine;

public class GameEntity : MonoBehaviour
{
	bool             m_isAlive;
	bool             m_isDisabled;
	float            m_dieTime;
	Vector3			 m_disablePosition;

	/// <summary>
	/// Far-off position used to hide dead or disabled entities instead of deactivating their
	/// GameObject.
	/// </summary>
	readonly Vector3 m_outOfScreenPosition = new Vector3(-9999.0f, -9999.0f, -9999.0f);

	public bool Alive
	{
		get { return m_isAlive; }
	}

	public bool Disabled
	{
		get { return m_isDisabled; }
	}

	public float DieTime
	{
		get { return m_dieTime; }
	}

	public void SetActive()
	{
		m_isAlive = true;
		m_isDisabled = false;

		OnInstantiated();
	}

	public void SetInactive()
	{
		// The hook runs before the flag changes and before the transform is moved, so overrides
		// still see the live state and parent.
		OnDestroyed();

		m_isAlive = false;
		m_dieTime = Time.realtimeSinceStartup;
		// The entity is also detached from its parent, so a pooled object does not stay attached
		// to whatever it was placed under.
		transform.position = m_outOfScreenPosition;
		transform.parent = null;
	}
	
	public void SetDisabled()
	{
		// The local position is saved here, and SetEnabled writes it back to localPosition, so the
		// entity returns to the same spot under its parent.
		m_disablePosition = transform.localPosition;
		transform.position = m_outOfScreenPosition;
		m_isDisabled = true;
	}

	public void SetEnabled()
	{
		transform.localPosition = m_disablePosition;
		m_isDisabled = false;
	}

	public virtual void Initialize()
	{
	}	
	
	protected virtual void OnInstantiated()
	{
	}	

	protected virtual void OnDestroyed()
	{
	}
}
