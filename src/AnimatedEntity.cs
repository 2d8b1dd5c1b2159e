/*
 * Game entity that caches the first Animation found on itself or its children when it awakes.
 */
using UnityEngine;

public class AnimatedEntity : GameEntity
{
    public Animation m_animation;

    private void Awake()
    {
        m_animation = GetComponentInChildren<Animation>();
    }
}
