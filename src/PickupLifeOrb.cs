/*
 * Life orb pickup that, when hit, attaches its effect to the player at its local origin before the
 * shared pickup collection runs.
 */
using UnityEngine;

public class PickupLifeOrb : PickupBase
{
	private const string				PICKUP_EFFECT_RESOURCE = "VFX/LifeorbPickupVFX";


	public override PickupTypes PickupType
	{
		get { return PickupTypes.LIFEORB; }
	}

	public override void Collided( Player player )
	{
		GameEntity effect = ResourcePool.GetResource( PICKUP_EFFECT_RESOURCE );
		effect.transform.parent = player.transform;
		effect.transform.localPosition = Vector3.zero;

		base.Collided( player );
	}
}
