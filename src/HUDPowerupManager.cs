/*
 * Owns three powerup icons, found by child name in Awake, and stacks them in rows as their
 * powerups start. Each start event shows the matching icon with its powerup, then places it in the
 * row chosen by GetFreeDisplayRow, raising it LINE_HEIGHT units per row. The row list is separate
 * from the icon array: it records which icon last took each row, and a row can be reused once its
 * icon is no longer alive. Event handlers stay attached only while the component is enabled.
 */
using UnityEngine;

public class HUDPowerupManager : MonoBehaviour
{
    private enum DisplayItems
    {
        POWERUP_MAGNET = 0,
        POWERUP_MULTIPLIER,
        POWERUP_TIMEWARP,		
		COUNT
    }
	
	private const float LINE_HEIGHT = 140.0f;
	
	private HUDPowerupDisplay[] m_powerupDisplay     = null;
	/// <summary>
	/// Maps a row index to the icon that last occupied it; each slot stays null until it is first
	/// filled.
	/// </summary>
	private HUDPowerupDisplay[] m_powerupDisplayList = null;
	
	// MonoBehaviour //

	private void Awake()
    {
		m_powerupDisplay     = new HUDPowerupDisplay[(int)DisplayItems.COUNT];
		m_powerupDisplayList = new HUDPowerupDisplay[(int)DisplayItems.COUNT];
		
		m_powerupDisplay[(int)DisplayItems.POWERUP_MAGNET]     = gameObject.FindComponentInChild<HUDPowerupDisplay>("PowerupMagnet");
		m_powerupDisplay[(int)DisplayItems.POWERUP_MULTIPLIER] = gameObject.FindComponentInChild<HUDPowerupDisplay>("PowerupMultiplier");
		m_powerupDisplay[(int)DisplayItems.POWERUP_TIMEWARP]   = gameObject.FindComponentInChild<HUDPowerupDisplay>("PowerupTimewarp");
    }
	
	private void Start()
    {
        // Clear puts each icon into HIDDEN with zero alpha and no bound powerup.
        HideAll();
    }
	
	private void OnEnable()
	{
		EventManager.OnMultiplierPowerupStarted += HandleMultiplierPowerupStarted;
		EventManager.OnTimewarpPowerupStarted   += HandleTimewarpPowerupStarted;
		EventManager.OnMagnetPowerupStarted	    += HandleMagnetPowerupStarted;
	}
	
	private void OnDisable()
	{
		EventManager.OnMultiplierPowerupStarted -= HandleMultiplierPowerupStarted;
		EventManager.OnTimewarpPowerupStarted   -= HandleTimewarpPowerupStarted;
		EventManager.OnMagnetPowerupStarted	    -= HandleMagnetPowerupStarted;
	}
	
	// EventManager //
	
	private void HandleTimewarpPowerupStarted(PowerupTimewarp timewarp)
	{
		m_powerupDisplay[(int)DisplayItems.POWERUP_TIMEWARP].Show(timewarp);
		SetDisplayRow(m_powerupDisplay[(int)DisplayItems.POWERUP_TIMEWARP]);
	}
	
	private void HandleMultiplierPowerupStarted(PowerupMultiplier multiplier)
	{
		m_powerupDisplay[(int)DisplayItems.POWERUP_MULTIPLIER].Show(multiplier);
		SetDisplayRow(m_powerupDisplay[(int)DisplayItems.POWERUP_MULTIPLIER]);
	}
	
	private void HandleMagnetPowerupStarted(PowerupMagnet magnet)
	{
		m_powerupDisplay[(int)DisplayItems.POWERUP_MAGNET].Show(magnet);
		SetDisplayRow(m_powerupDisplay[(int)DisplayItems.POWERUP_MAGNET]);
	}
	
	public void HideAll()
	{
		foreach (HUDPowerupDisplay display in m_powerupDisplay)
		{
			display.Clear();
		}	
	}
	
	private void SetDisplayRow(HUDPowerupDisplay displayItem)
	{
		// Show has already bound the powerup, so the search can recognise a row this icon already
		// holds.
		int freeDisplayRow = GetFreeDisplayRow(displayItem.GetBoundPowerup());
		m_powerupDisplayList[freeDisplayRow] = displayItem;
		
		// Row 0 sits at y = 0, and row 2 sits at y = 280.
		displayItem.transform.localPosition = Vector3.up * LINE_HEIGHT * freeDisplayRow;
	}
	
	private int GetFreeDisplayRow(PowerupBase powerup)
	{
		// Scans rows in order and returns the first one that is empty, holds an icon that is no
		// longer alive, or holds the icon bound to this powerup. For example, with magnet in row 0
		// and multiplier in row 1 both alive, a timewarp start passes both rows and takes row 2.
		for (int i = 0; i < m_powerupDisplayList.Length; ++i)
		{
			if (m_powerupDisplayList[i] == null)
			{
				return i;
			}
			
			if (!m_powerupDisplayList[i].IsAlive)
			{
				return i;
			}
			
			if (m_powerupDisplayList[i].CompareBoundPowerup(powerup))
			{
				return i;
			}
		}
		
		// Reached when no row qualifies; the icon is then placed in row 0.
		return 0;
	}
}
