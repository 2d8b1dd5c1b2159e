/*
 * Common collectible behaviour: a hit raises the PickupCollected event for this pickup and then
 * disables it, while subclasses mostly just report their pickup type.
 */
using UnityEngine;

public class PickupBase : CollideableBase
{
	public AudioClip[]					m_pickupSound;



	public virtual PickupTypes PickupType
	{
		get{ return PickupTypes.GENERIC; }
	}
	
	public override CollideableType Type
	{
		get{ return CollideableType.COLLECTIBLE; }
	}
	

	public override void Collided( Player player )
	{
		base.Collided( player );
		
		EventManager.RaisePickupCollected( this );
		
		SetDisabled();
	}
}
