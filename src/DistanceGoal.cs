/*
 * Tracks distance covered by copying Player.Distance into the progress value on each active
 * Update, using a Player found once at construction and the base class's parsing.
 */
using UnityEngine;
using Boomlagoon.JSON;
using System;

public class DistanceGoal : GoalBase 
{
    private Player m_player;

    public DistanceGoal()
	{
        m_player = (Player)UnityEngine.Object.FindObjectOfType(typeof(Player)); 
	}

    public override string PositiveSprite
    {
        get
        {
            return "HUD_icon_Distance_Possitive";
        }
    }

    public override string NegativeSprite
    {
        get
        {
            return "HUD_icon_Distance_Negative";
        }
    }

    public override void Update(float dt)
    {
        base.Update(dt);
        if (!m_active) return;

        m_currentValue = m_player.Distance;
    }
}
