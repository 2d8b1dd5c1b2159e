/*
 * Each instantiation resets the rotation to -35.35 degrees about the x axis, tilting the object
 * into a slope.
 */
using UnityEngine;


public class RampPlatform : CollideableBase
{
	public override CollideableType Type
	{
		get{ return CollideableType.ALIEN_ELEPHANT; }
	}


	protected override void OnInstantiated()
	{
		base.OnInstantiated();

		transform.rotation = Quaternion.Euler( new Vector3( -35.35f, 0f, 0f ) );
	}
}
