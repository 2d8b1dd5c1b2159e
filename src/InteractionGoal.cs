/*
 * Counts player actions of one configured kind that happen while the player stands on a configured
 * kind of object. FromJSON or FromXML first let the base class load target and signal. They then
 * map an action-type string to m_targetAction and an object string to m_objectTargetType. The
 * constructor subscribes to the player-action event, and a matching action while active counts
 * only if the player's GroundObject has the target type. The HUD shows the object as the main icon
 * and the action as a secondary icon.
 */
using UnityEngine;
using Boomlagoon.JSON;
using System;
using System.Xml;

public class InteractionGoal : GoalBase
{
    protected PlayerCharacterActions m_targetAction = PlayerCharacterActions.ERROR;
    protected bool m_anyDirection = false;
    /// <summary>
    /// This stays NONE unless parsing sets it, so with no object configured only a GroundObject of
    /// type NONE would match.
    /// </summary>
    private CollideableType m_objectTargetType = CollideableType.NONE;  

    public InteractionGoal()
    {
        // Each instance stays subscribed; after completion the handler still runs, but m_active
        // makes it return at once.
        EventManager.OnPlayerPerformedAction += HandlePlayerPerformedAction;
    }

    public override bool HasSecondaryAttribute
    {
        // Returning true tells the HUD to also show the secondary sprites, which describe the
        // action and not the object.
        get { return true; }
    }

    public override string PositiveSecondarySprite
    {
        get
        {
            // These icons use the same action mapping as ActionGoal: SLIDE gets the roll icon and
            // everything else gets the jump icon.
            switch (m_targetAction)
            {
                case PlayerCharacterActions.JUMP: return "HUD_icon_Jump_Possitive";
                case PlayerCharacterActions.LAUNCH: return "HUD_icon_Jump_Possitive";
                case PlayerCharacterActions.SLIDE: return "HUD_icon_Roll_Possitive";
                default: return "HUD_icon_Jump_Possitive";
            }
        }
    }

    public override string NegativeSecondarySprite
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

    public override string PositiveSprite
    {
        get
        {
            // Only the hovering platform has its own icon; every other type, including
            // OBJECT_ELEVATED_PLATFORM and an unset NONE, falls back to the larva icon.
            switch (m_objectTargetType)
            {
                case CollideableType.ALIEN_ROCK: return "HUD_icon_Larva";
                case CollideableType.ALIEN_DEER: return "HUD_icon_Larva";
                case CollideableType.ALIEN_ELEPHANT: return "HUD_icon_Larva";
                case CollideableType.ALIEN_GIRAFFE: return "HUD_icon_Larva";
                case CollideableType.ALIEN_WORM: return "HUD_icon_Larva";
                case CollideableType.OBJECT_HOVERING_PLATFORM: return "HUD_icon_HoveringPlatform";
                case CollideableType.OBJECT_ROCK: return "HUD_icon_Larva";
                case CollideableType.OBJECT_ZIT: return "HUD_icon_Larva";
                default: return "HUD_icon_Larva";
            }
        }
    }

    /// <summary>
    /// This uses the same mapping as PositiveSprite, so the positive and negative icons never
    /// differ.
    /// </summary>
    public override string NegativeSprite
    {
        get
        {
            switch (m_objectTargetType)
            {
                case CollideableType.ALIEN_ROCK: return "HUD_icon_Larva";
                case CollideableType.ALIEN_DEER: return "HUD_icon_Larva";
                case CollideableType.ALIEN_ELEPHANT: return "HUD_icon_Larva";
                case CollideableType.ALIEN_GIRAFFE: return "HUD_icon_Larva";
                case CollideableType.ALIEN_WORM: return "HUD_icon_Larva";
                case CollideableType.OBJECT_HOVERING_PLATFORM: return "HUD_icon_HoveringPlatform";
                case CollideableType.OBJECT_ROCK: return "HUD_icon_Larva";
                case CollideableType.OBJECT_ZIT: return "HUD_icon_Larva";
                default: return "HUD_icon_Larva";
            }
        }
    }

    public override Boolean FromJSON(JSONObject json)
    {
        if (!base.FromJSON(json))
        {
            return false;
        }

        // Unlike FromXML, these strings are not lower-cased, so they must already be lowercase to
        // match the parser cases.
        String type = json.GetString("action-type");
        ParseActionType(type);

        // The object string is parsed after the action, and an unknown or null value leaves
        // m_objectTargetType at NONE.
        String objectType = json.GetString("object");
        ParseObjectType(objectType);

        return true;
    }

    public override Boolean FromXML(XmlNode node)
    {
        if (!base.FromXML(node))
        {
            return false;
        }

        // XML requires both the type and object attributes; a missing one fails the load before
        // either is parsed.
        if (node.Attributes["type"] == default(XmlAttribute))
        {
            return false;
        }

        if (node.Attributes["object"] == default(XmlAttribute))
        {
            return false;
        }

        string type = node.Attributes["type"].InnerText.ToLower();
        ParseActionType(type);

        string objectType = node.Attributes["object"].InnerText.ToLower();
        ParseObjectType(objectType);

        return true;
    }

    private void ParseObjectType(string s)
    {
        switch (s)
        {
            case "worm":
                m_objectTargetType = CollideableType.ALIEN_WORM;
                break;
            case "rockalien":
                m_objectTargetType = CollideableType.ALIEN_ROCK;
                break;
            case "giraffe":
                m_objectTargetType = CollideableType.ALIEN_GIRAFFE;
                break;
            case "deer":
                m_objectTargetType = CollideableType.ALIEN_DEER;
                break;
            case "elephant":
                m_objectTargetType = CollideableType.ALIEN_ELEPHANT;
                break;
            // Both 'rock' and 'rockalien' map to ALIEN_ROCK, so no input string in this parser
            // produces OBJECT_ROCK.
            case "rock":
                m_objectTargetType = CollideableType.ALIEN_ROCK;
                break;
            case "zit":
                m_objectTargetType = CollideableType.OBJECT_ZIT;
                break;
            case "hover":
                m_objectTargetType = CollideableType.OBJECT_HOVERING_PLATFORM;
                break;
            // 'platform' selects the elevated platform, a different type from the hovering
            // platform that 'hover' selects.
            case "platform":
                m_objectTargetType = CollideableType.OBJECT_ELEVATED_PLATFORM;
                break;
            // An unknown name keeps the previous value, which is NONE on a fresh goal.
            default:
                break;
        }
    }

    /// <summary>
    /// This uses the same vocabulary as ActionGoal; 'move' stores MOVE_LEFT and sets
    /// m_anyDirection, so MOVE_RIGHT also matches.
    /// </summary>
    private void ParseActionType(string s)
    {
        switch (s)
        {
            case "left":
                m_targetAction = PlayerCharacterActions.MOVE_LEFT;
                break;
            case "right":
                m_targetAction = PlayerCharacterActions.MOVE_RIGHT;
                break;
            case "move":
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
        // Events after completion are ignored, because base.Update clears m_active once the target
        // is reached.
        if (!m_active) return;

        // Both tests must pass in the same event. For example, with type 'jump' and object 'worm',
        // a jump while GroundObject is a worm adds one. A jump with GroundObject null, or a slide
        // on a worm, adds nothing.
        if (action == m_targetAction || (action == PlayerCharacterActions.MOVE_RIGHT && m_anyDirection))
        {
            //Increment our progress if we were on top of something when the player performed the action
            if (player.GroundObject != null && player.GroundObject.Type == m_objectTargetType)
            {
                m_currentValue++;
            }
        }
    }
}
