/*
 * Pickup that reports the MAGNET pickup type; collection follows PickupBase.
 */
using UnityEngine;

public class PickupMagnet : PickupBase
{
	public override PickupTypes PickupType
	{
		get{ return PickupTypes.MAGNET; }
	}
}
