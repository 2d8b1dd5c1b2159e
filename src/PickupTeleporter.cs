/*
 * Pickup that reports the TELEPORTER pickup type; collection follows PickupBase.
 */
using UnityEngine;

public class PickupTeleporter : PickupBase
{
	public override PickupTypes PickupType
	{
		get { return PickupTypes.TELEPORTER; }
	}
}
