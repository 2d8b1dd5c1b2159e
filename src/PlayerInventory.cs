/*
 * Counts life orbs and teleporters collected through EventManager pickup events, lets callers test
 * and spend them, and stores both counts in a binary profile. It subscribes in its constructor, so
 * counting starts as soon as an instance exists. Teleporter counts reset on each level
 * initialization, while life orbs carry across levels. Each teleporter pickup adds
 * m_teleportersPerPickup, which FromXML can change.
 */
using System.Xml;
using System.IO;

public class PlayerInventory
{
    private const int DEFAULT_TELEPORTERS_PER_PICKUP = 1;

    private int m_teleporterCount;
    private int m_lifeOrbCount;
    private int m_teleportersPerPickup;

    public PlayerInventory()
    {
        EventManager.OnPickupCollected += HandlePickupCollected;
        EventManager.OnLevelInitialized += HandleLevelInitialized;
        m_teleportersPerPickup = DEFAULT_TELEPORTERS_PER_PICKUP;
    }

    private void HandlePickupCollected(PickupBase pickup)
    {
        switch (pickup.PickupType)
        {
            case PickupTypes.LIFEORB:
                m_lifeOrbCount++;
                break;
            case PickupTypes.TELEPORTER:
                // With charges of 3 read from XML, one pickup adds 3.
                m_teleporterCount += m_teleportersPerPickup;
                break;
        }
    }
    private void HandleLevelInitialized(Level level)
    {
        // Only teleporters reset; life orbs are kept between levels.
        m_teleporterCount = 0;
    }

    public bool HasItem(PickupTypes type)
    {
        switch (type)
        {
            case PickupTypes.LIFEORB:
                if (m_lifeOrbCount > 0)
                {
                    return true;
                }
                break;

            case PickupTypes.TELEPORTER:
                if (m_teleporterCount > 0)
                {
                    return true;
                }
                break;
        }
        return false;
    }

    public int ItemCount(PickupTypes type)
    {
        // Only life orbs are counted here; every other type, teleporters included, returns 0.
        switch (type)
        {
            case PickupTypes.LIFEORB:
                return m_lifeOrbCount;
        }

        return 0;
    }

    public bool ConsumeItem(PickupTypes type)
    {
        // Returns false without change when none are held, so this method never takes a count
        // below zero.
        switch (type)
        {
            case PickupTypes.LIFEORB:
                if (m_lifeOrbCount > 0)
                {
                    m_lifeOrbCount--;
                    return true;
                }

                break;

            case PickupTypes.TELEPORTER:
                if (m_teleporterCount > 0)
                {
                    m_teleporterCount--;
                    return true;
                }

                break;
        }

        return false;
    }

    public bool FromXML(XmlNode xml)
    {
        XmlNode teleporterNode = xml.SelectSingleNode("Teleporter");
        // A missing Teleporter node returns false and leaves the per-pickup value unchanged.
        if (teleporterNode == null)
            return false;

        // Reads charges through XMLParser.GetInt, passing the default of 1 as the fallback.
        XMLParser.GetInt(teleporterNode, "charges", out m_teleportersPerPickup, DEFAULT_TELEPORTERS_PER_PICKUP);
        return true;
    }

    public void SaveToProfile(BinaryWriter writer)
    {
        // Writes two 32-bit ints, life orbs first, so ReadFromProfile must read in the same order.
        writer.Write(m_lifeOrbCount);
        writer.Write(m_teleporterCount);
    }

    public void ReadFromProfile(BinaryReader reader)
    {
        // Reads back the 8 bytes written by SaveToProfile; m_teleportersPerPickup is not part of
        // the profile.
        m_lifeOrbCount = reader.ReadInt32();
        m_teleporterCount = reader.ReadInt32();
    }
}
