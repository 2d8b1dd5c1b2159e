using UnityEngine;

/// <summary>
/// Marker component; PlayHavenController finds these buttons by type to show or hide them.
/// </summary>
public class PlayHavenButton : MonoBehaviour
{
}
