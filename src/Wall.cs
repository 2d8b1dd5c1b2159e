/*
 * Obstacle that reports itself as OBJECT_WALL and keeps every base behaviour.
 */
using UnityEngine;


public class Wall : CollideableBase
{
	public override CollideableType Type
	{
		get{ return CollideableType.OBJECT_WALL; }
	}
}
