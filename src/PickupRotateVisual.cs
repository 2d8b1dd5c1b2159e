/*
 * Spins the object about world up at 180 degrees per second, starting from a random angle so
 * pickups don't turn in step.
 */
using UnityEngine;

public class PickupRotateVisual : MonoBehaviour
{
	private const float					ROTATION_SPEED = 180;


	void Start()
	{
		transform.RotateAround( transform.position, Vector3.up, Random.Range( 0, 360f ) );
	}

	void FixedUpdate()
	{
		transform.RotateAround( transform.position, Vector3.up, ROTATION_SPEED * Time.deltaTime );
	}
}
