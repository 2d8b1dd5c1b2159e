/*
 * Emits particle bursts on the player when pickups are collected. Coins produce a coin burst, plus
 * a multiplier burst while a multiplier powerup is active, and every non-coin pickup produces a
 * powerup burst. The multiplier flag is set and cleared by the powerup start and end events, and
 * cleared again on level start.
 */
using UnityEngine;

/// 
/// PlayerCollectionEmitter
/// 
/// 
public class PlayerCollectionEmitter : MonoBehaviour 
{
    public int m_coinEmissionCount;
    public int m_multiplierEmissionCount;
    public int m_powerupEmissionCount;
    public ParticleSystem m_coinParticleSystem;
    public ParticleSystem m_multiplierParticleSystem;
    public ParticleSystem m_powerupParticleSystem;

    private bool m_multiplierEnabled;

    /////////////////////////////////////////////////////////////////////////////////////////////////////

	private void Awake() 
    {
        // All three systems are stopped so that particles come from the explicit Emit calls rather
        // than from continuous emission.
        m_coinParticleSystem.Stop();
        m_multiplierParticleSystem.Stop();
        m_powerupParticleSystem.Stop();
	}

    private void OnEnable()
    {
        EventManager.OnPickupCollected += HandlePickupCollected;
        EventManager.OnLevelStarted += HandleLevelStarted;
        EventManager.OnMultiplierPowerupStarted += HandleMultiplierPowerupStarted;
        EventManager.OnMultiplierPowerupEnded += HandleMultiplierPowerupEnded;
    }

    private void OnDisable()
    {
        EventManager.OnPickupCollected -= HandlePickupCollected;
        EventManager.OnLevelStarted -= HandleLevelStarted;
        EventManager.OnMultiplierPowerupStarted -= HandleMultiplierPowerupStarted;
        EventManager.OnMultiplierPowerupEnded -= HandleMultiplierPowerupEnded;
    }

    /////////////////////////////////////////////////////////////////////////////////////////////////////

    private void HandleLevelStarted(Level level)
    {
        // Clearing the flag here keeps a multiplier that was active when the previous level ended
        // from adding multiplier bursts in the new level.
        m_multiplierEnabled = false;
    }

    private void HandleMultiplierPowerupStarted(PowerupMultiplier multiplier)
    {
        m_multiplierEnabled = true;
    }

    private void HandleMultiplierPowerupEnded(PowerupMultiplier multiplier)
    {
        m_multiplierEnabled = false;
    }

    private void HandlePickupCollected(PickupBase pickup)
    {
        // Every pickup type other than COIN falls through to the powerup burst.
        if (pickup.PickupType == PickupTypes.COIN)
        {
            if (m_multiplierEnabled)
            {
                // The multiplier burst is emitted in addition to the coin burst, not instead of
                // it.
                m_multiplierParticleSystem.Emit(m_multiplierEmissionCount);
            }

            m_coinParticleSystem.Emit(m_coinEmissionCount);
        }
        else
        {
            m_powerupParticleSystem.Emit(m_powerupEmissionCount);
        }
    }
}
