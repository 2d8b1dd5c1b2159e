/*
 * Coin pickup that starts and stops its spin visual with the entity lifecycle. While enabled, it
 * drifts toward an active magnet's pull point and collects itself on arrival.
 */
using UnityEngine;

public class PickupCoin : PickupBase
{
	private PickupRotateVisual					m_rotateVisual;

	public override PickupTypes PickupType
	{
		get { return PickupTypes.COIN; }
	}

	void Awake()
	{
		m_rotateVisual = GetComponentInChildren<PickupRotateVisual>();
	}

	/// <summary>
	/// Subscribing only while enabled keeps disabled coins from receiving magnet updates.
	/// </summary>
	private void OnEnable()
	{
		EventManager.OnMagnetPullUpdated += HandleMagnetPullUpdated;
	}

	private void OnDisable()
	{
		EventManager.OnMagnetPullUpdated -= HandleMagnetPullUpdated;
	}

	private void HandleMagnetPullUpdated( PowerupMagnet magnet, Vector3 point )
	{
		if( !Alive || Disabled ) return ;

		Vector3 distance = point - transform.position;
		if( distance.magnitude <= magnet.PullDistance ){
			// Moves PullSpeed units per second toward the point; for example, PullSpeed 10 over a
			// 0.02 s frame moves the coin 0.2 units.
			Vector3 delta = distance.normalized * magnet.PullSpeed * Time.deltaTime;
			transform.position += delta;

			// auto-collect coin at magnet position
			Vector3 magnetDistance = point - transform.position;  // calculate updated magnet distance
			// A squared distance of 0.5 is a radius of about 0.71 units; the coin is then
			// collected for the singleton player.
			if (magnetDistance.sqrMagnitude <= .5f) Collided(Player.m_instance);


		}
	}

	protected override void OnInstantiated()
	{
		base.OnInstantiated();

		m_rotateVisual.enabled = true;
	}

	protected override void OnDestroyed()
	{
		base.OnDestroyed();

		m_rotateVisual.enabled = false;
	}

}
