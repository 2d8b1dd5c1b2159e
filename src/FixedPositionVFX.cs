/*
 * Each frame pins the object to m_position's x and y while keeping its own z.
 */
using UnityEngine;

public class FixedPositionVFX : MonoBehaviour
{
    public Vector3 m_position;

    private void Update()
    {
        m_position.z = transform.position.z;
        transform.position = m_position;
    }
}
