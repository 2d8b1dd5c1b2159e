/*
 * Tracks how many pickups of one configured type the player collects. The item name from JSON or
 * XML is lower-cased and mapped to m_targetType, while the constructor subscribes to pickup events
 * and caches the player's score object. Pickups other than coins are counted one event at a time
 * in HandlePickupCollected. Coin goals ignore those events and instead copy the score's gem count
 * on each Update, capped at the target.
 */
using UnityEngine;
using Boomlagoon.JSON;
using System;
using System.Xml;

public class CollectionGoal : GoalBase
{
    private PickupTypes m_targetType = PickupTypes.ERROR;
    private PlayerScore m_playerScore;

    public CollectionGoal()
    {
        EventManager.OnPickupCollected += HandlePickupCollected;
        // This reads Player.m_instance during construction, so the player has to exist before this
        // goal is created.
        m_playerScore = Player.m_instance.Score;
    }

    public override string PositiveSprite
    {
        get
        {
            switch (m_targetType)
            {
                case PickupTypes.MULTIPLIER: return "HUD_icon_Multiplier";
                case PickupTypes.LIFEORB: return "HUD_icon_Life";
                case PickupTypes.MAGNET: return "HUD_icon_Magnet";
                case PickupTypes.TELEPORTER: return "HUD_icon_Teleport";
                case PickupTypes.TIMEWARP: return "HUD_icon_TimeWarp";
                case PickupTypes.COIN: return "HUD_icon_Gem";
                default: return "HUD_icon_Gem";
            }
        }
    }

    /// <summary>
    /// Every pickup type returns the same icon here as in PositiveSprite.
    /// </summary>
    public override string NegativeSprite
    {
        get
        {
            switch (m_targetType)
            {
                case PickupTypes.MULTIPLIER: return "HUD_icon_Multiplier";
                case PickupTypes.LIFEORB: return "HUD_icon_Life";
                case PickupTypes.MAGNET: return "HUD_icon_Magnet";
                case PickupTypes.TELEPORTER: return "HUD_icon_Teleport";
                case PickupTypes.TIMEWARP: return "HUD_icon_TimeWarp";
                case PickupTypes.COIN: return "HUD_icon_Gem";
                default: return "HUD_icon_Gem";
            }
        }
    }

    public override Boolean FromJSON(JSONObject json)
    {
        if (!base.FromJSON(json))
        {
            return false;
        }

        String item = json.GetString("item");
        // The null check keeps ToLower from throwing when the key yields null; a null string then
        // matches no case in ParseItemType.
        ParseItemType(item != null ? item.ToLower() : item);

        return true;
    }

    public override Boolean FromXML(XmlNode node)
    {
        if (!base.FromXML(node))
        {
            return false;
        }

        if (node.Attributes["item"] == default(XmlAttribute))
        {
            return false;
        }

        string item = node.Attributes["item"].InnerText.ToLower();
        ParseItemType(item);

        return true;
    }

    private void ParseItemType(string s)
    {
        // An unknown name leaves m_targetType at ERROR, and that value matches neither the coin
        // path nor, presumably, any real pickup.
        switch (s)
        {
            case "coin":
                m_targetType = PickupTypes.COIN;
                break;
            case "teleporter":
                m_targetType = PickupTypes.TELEPORTER;
                break;
            case "timewarp":
                m_targetType = PickupTypes.TIMEWARP;
                break;
            case "multiplier":
                m_targetType = PickupTypes.MULTIPLIER;
                break;
            case "lifeorb":
                m_targetType = PickupTypes.LIFEORB;
                break;
            case "magnet":
                m_targetType = PickupTypes.MAGNET;
                break;
        }
    }

    public override void Update(float dt)
    {
        // base.Update runs before the copy below, so completion is judged on the gem count from
        // the previous Update and is raised one call later.
        base.Update(dt);

        //This is a special case so that Gem collection goals use the PlayerScore gems collected count
        if (m_targetType == PickupTypes.COIN)
        {
            m_currentValue = m_playerScore.GemsCollected;
            // The clamp keeps the HUD from showing more than the target; for example, 15 gems
            // against a target of 10 is stored as 10.
            if (m_currentValue > m_targetValue)
            {
                m_currentValue = m_targetValue;
            }
        }
    }

    private void HandlePickupCollected(PickupBase pickup)
    {
        if (!m_active) return;

        // Coins are skipped here because Update overwrites m_currentValue from the score's gem
        // count on every call.
        if (m_targetType != PickupTypes.COIN && pickup.PickupType == m_targetType)
        {
            m_currentValue++;
        }
    }
}
