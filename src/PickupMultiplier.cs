/*
 * Pickup that reports the MULTIPLIER pickup type; collection follows PickupBase.
 */
using UnityEngine;

public class PickupMultiplier : PickupBase
{
	public override PickupTypes PickupType
	{
		get { return PickupTypes.MULTIPLIER; }
	}
}
