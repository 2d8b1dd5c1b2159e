/*
 * Collideable that reports itself as OBJECT_ROCK and otherwise keeps the base behaviour.
 */
using UnityEngine;

public class MineralRock : CollideableBase
{
	public override CollideableType Type
	{
		get{ return CollideableType.OBJECT_ROCK; }
	}
}
