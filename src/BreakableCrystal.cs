/*
 * Crystal obstacle that adds nothing to CollideableBase except reporting its type as
 * BREAKABLE_CRYSTAL; any other behaviour is inherited.
 */
using UnityEngine;

/// 
/// BreakableCrystal
/// 
/// Crystal Tower obstacle
/// 
public class BreakableCrystal : CollideableBase
{
    /////////////////////////////////////////////////////////////////////////////////////////////////////

	public BreakableCrystal()
    {
	}

    /////////////////////////////////////////////////////////////////////////////////////////////////////

    public override CollideableType Type
    {
        get
        {
            return CollideableType.BREAKABLE_CRYSTAL;
        }
    }
}
