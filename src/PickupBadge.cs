/*
 * Badge pickup that, when hit, attaches a star effect to the player at its local origin before the
 * shared pickup collection runs.
 */
using UnityEngine;

public class PickupBadge : PickupBase
{
	private const string				PICKUP_EFFECT_RESOURCE = "VFX/StarBadgePickupVFX";


	public override PickupTypes PickupType
	{
		get{ return PickupTypes.BADGE; }
	}


	public override void Collided( Player player )
	{
		GameEntity effect = ResourcePool.GetResource( PICKUP_EFFECT_RESOURCE );
		effect.transform.parent = player.transform;
		effect.transform.localPosition = Vector3.zero;

		base.Collided( player );
	}
}
