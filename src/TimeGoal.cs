/*
 * Counts elapsed seconds while the goal is active, adding each Update's dt after the base
 * completion check. It shows the current, target and remaining time as minutes and seconds.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class TimeGoal : GoalBase 
{
    public TimeGoal()
	{
	}

    public override string PositiveSprite
    {
        get
        {
            return "HUD_icon_TimeCounter";
        }
    }

    public override string NegativeSprite
    {
        get
        {
            return "HUD_icon_TimeCounter";
        }
    }

    public override string ProgressString
    {
        get
        {
            return PrettyFormatTime(m_currentValue);
        }
    }

    public override string TargetString
    {
        get
        {
            return PrettyFormatTime(m_targetValue);
        }
    }

    public override string DisplayString
    {
        get
        {
            return PrettyFormatTime(m_targetValue - m_currentValue);
        }
    }

    public override void Update(float dt)
    {
        base.Update(dt);
        if (!m_active) return;

        m_currentValue += dt;
    }

    private string PrettyFormatTime(float seconds)
    {
        // Flooring gives whole seconds; for example, 125.7 becomes 2:05. After an overshoot,
        // DisplayString passes a negative remainder such as -65, which gives secs -5 and mins -1,
        // and both are clamped to show 0:00.
        int time = Mathf.FloorToInt(seconds);
        int secs = time % 60;
        int mins = (time - secs) / 60;

        // Can't be negative
        secs = secs < 0 ? 0 : secs;
        mins = mins < 0 ? 0 : mins;

        return string.Format("{0:0}:{1:00}", mins, secs);  
    }
}
