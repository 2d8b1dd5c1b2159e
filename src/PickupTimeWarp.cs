/*
 * Pickup that reports the TIMEWARP pickup type; collection follows PickupBase.
 */
using UnityEngine;

public class PickupTimeWarp : PickupBase
{
	public override PickupTypes PickupType
	{
		get { return PickupTypes.TIMEWARP; }
	}
}
