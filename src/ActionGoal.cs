/*
 * Counts how many times the player performs one configured action. FromJSON or FromXML first let
 * the base class read the target and signal, then map the action-type string onto m_targetAction
 * through ParseActionType. The constructor subscribes to the player-action event, so each matching
 * action raised while the goal is active adds one to m_currentValue. GoalBase.Update then detects
 * completion and clears m_active.
 */
using UnityEngine;
using Boomlagoon.JSON;
using System;
using System.Xml;

public class ActionGoal : GoalBase
{
    protected PlayerCharacterActions m_targetAction = PlayerCharacterActions.ERROR;
    protected bool m_anyDirection = false;

	public ActionGoal()
	{
        // The subscription lasts for the object's lifetime; after completion the handler still
        // runs but returns at once because m_active is false.
        EventManager.OnPlayerPerformedAction += HandlePlayerPerformedAction;
	}

    public override string PositiveSprite
    {
        get
        {
            switch (m_targetAction)
            {
                case PlayerCharacterActions.JUMP: return "HUD_icon_Jump_Possitive";
                case PlayerCharacterActions.LAUNCH: return "HUD_icon_Jump_Possitive";
                case PlayerCharacterActions.SLIDE: return "HUD_icon_Roll_Possitive";
                // Only SLIDE gets the roll icon; every other action, including MOVE_LEFT, DROP and
                // an unset ERROR, shows the jump icon.
                default: return "HUD_icon_Jump_Possitive"; 
            }
        }
    }

    public override string NegativeSprite
    {
        get
        {
            switch (m_targetAction)
            {
                case PlayerCharacterActions.JUMP: return "HUD_icon_Jump_Negative";
                case PlayerCharacterActions.LAUNCH: return "HUD_icon_Jump_Negative";
                case PlayerCharacterActions.SLIDE: return "HUD_icon_Roll_Negative";
                default: return "HUD_icon_Jump_Negative"; 
            }
        }
    }

    public override Boolean FromJSON( JSONObject json )
    {
        if( !base.FromJSON(json) ) {
            return false;
        }
        
        // Unlike FromXML, this string is not lower-cased, so only lowercase values can match a
        // case in ParseActionType.
        String type = json.GetString( "action-type" );
        ParseActionType(type);
        
        return true;
    }
    
    public override Boolean FromXML( XmlNode node )
    {
        if( !base.FromXML(node) ) {
            return false;
        }
        
        // XML requires the type attribute, and its absence fails the load; the base values are
        // already set by then.
        if( node.Attributes["type"] == default(XmlAttribute) ) {
            return false;
        }
        
        string type = node.Attributes["type"].InnerText.ToLower();
        ParseActionType(type);

        return true;
    }

    private void ParseActionType(string s)
    {
        // An unrecognised string leaves m_targetAction unchanged, which is ERROR on a fresh goal.
        switch(s)
        {
            case "left":
                m_targetAction = PlayerCharacterActions.MOVE_LEFT;
                break;      
            case "right":
                m_targetAction = PlayerCharacterActions.MOVE_RIGHT;
                break;
            case "move":
                // 'move' stores MOVE_LEFT and sets m_anyDirection, which makes the handler also
                // accept MOVE_RIGHT; for example, the actions left, right, left add 3.
                m_targetAction = PlayerCharacterActions.MOVE_LEFT;
                m_anyDirection = true;
                break;
            case "jump":
                m_targetAction = PlayerCharacterActions.JUMP;
                break;
            case "slide":
                m_targetAction = PlayerCharacterActions.SLIDE;
                break;
            case "drop":
                m_targetAction = PlayerCharacterActions.DROP;
                break;
            case "stumble":
                m_targetAction = PlayerCharacterActions.STUMBLE;
                break; 
        }
    }

    private void HandlePlayerPerformedAction(Player player, PlayerCharacterActions action)
    {
        if(!m_active) return;

        if (action == m_targetAction || (action == PlayerCharacterActions.MOVE_RIGHT && m_anyDirection))
        {
            m_currentValue++;
        }
    }
}
