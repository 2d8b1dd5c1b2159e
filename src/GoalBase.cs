/*
 * Holds the shared state of a goal: a float current value, a target, and a signal threshold loaded
 * from JSON or XML. It also provides the HUD strings and progress ratios. Subclasses raise
 * m_currentValue from events or in their Update overrides and call base.Update. That call raises
 * the goal-complete event when the current value reaches the target and then clears m_active,
 * which subclasses check to stop counting.
 */
using UnityEngine;
using System;
using Boomlagoon.JSON;
using System.Xml;

public class GoalBase
{
    const float DEFAULT_SIGNAL_TIME = 0.9f;

    protected float m_currentValue = 0;
    protected float m_targetValue = 0;
    protected float m_signalTime = 0;

    protected bool m_active = true;

    public GoalBase()
    {
    }

    public virtual bool HasSecondaryAttribute
    {
        get{ return false; }
    }

    public virtual string PositiveSecondarySprite
    {
        get { return "UNDEFINED"; }
    }

    public virtual string NegativeSecondarySprite
    {
        get { return "UNDEFINED"; }
    }

    public virtual string PositiveSprite
    {
        get
        {
            return "UNDEFINED"; 
        }
    }

    public virtual string NegativeSprite
    {
        get
        {
            return "UNDEFINED"; 
        }
    }

    public virtual string TargetString
    {
        get
        {
            return m_targetValue.ToString();
        }
    }
    public virtual string ProgressString
    {
        get
        {
            return Mathf.FloorToInt(m_currentValue).ToString();
        }
    }
    
    public virtual string DisplayString
    {
        get
        {
            // Both values are floored, and bracketed markup tags wrap the '/ target' part; for
            // example, 7.8 of 10 becomes '7 [b6bcb7]/ 10[-]'.
            return string.Format("{0} [b6bcb7]/ {1}[-]", Mathf.FloorToInt(m_currentValue), Mathf.FloorToInt(m_targetValue)); 
        }
    }
    
    public float CurrentValue { get { return m_currentValue; } }
    public float TargetValue { get { return m_targetValue; } }
    /// <summary>
    /// With a target of 0, Progress and Signal divide by zero, and as float division this yields
    /// Infinity or NaN instead of throwing.
    /// </summary>
    public float Progress { get { return m_currentValue / m_targetValue; } }
    public Boolean Complete { get { return m_currentValue >= m_targetValue ? true : false; } }
    /// <summary>
    /// Signal becomes true once the fraction passes m_signalTime; with the default 0.9 and a target
    /// of 10, this happens above 9.
    /// </summary>
    public Boolean Signal { get { return m_currentValue / m_targetValue > m_signalTime; } }
    
    public virtual void Update(float dt)
    {
        if (!m_active) return;

        // m_active is cleared right after raising the event, so the event fires only once for each
        // goal.
        if (Complete)
        {
            EventManager.RaiseGoalComplete(this);
            m_active = false;
        }
    }

    public virtual Boolean FromJSON( JSONObject json )
    {
        // Signal is optional, as in XML, and defaults to 0.9.
        m_targetValue = (float)json.GetNumber( "target" ); 
        // Any exception while reading 'signal' falls back to the default, but 'target' has no such
        // guard.
        try { m_signalTime = (float)json.GetNumber( "signal" ); } catch { m_signalTime = DEFAULT_SIGNAL_TIME; }
        return true;
    }
    
    public virtual Boolean FromXML( XmlNode node )
    {
        // A missing target fails the XML load, while signal falls back through the fourth
        // argument.
        if( !XMLParser.GetFloat(node, "target", out m_targetValue) ) {
            return false;
        }

        XMLParser.GetFloat( node, "signal", out m_signalTime, DEFAULT_SIGNAL_TIME );
        
        return true;
    }
}
