/*
 * Parses one chunk description from an XML node: required terrain and id values, optional tutorial
 * settings, and one CollideableData per child node. It returns false if either required string is
 * missing. The collideables are left sorted by ascending Position.y, which Chunk relies on to stop
 * spawning at the first entry that is still too far ahead.
 */
using System.Xml;
using UnityEngine;

public class ChunkData
{
    public bool m_isTutorialChunk;
    public float m_tutorialDistance; 
    public InputAction m_dismissAction;
    private string m_id;
    private string m_terrain;
    private CollideableData[] m_collideables;

    public string ID
    {
        get
        {
            return m_id;
        }
    }

    public string TerrainID
    {
        get
        {
            return m_terrain;
        }
    }

    public CollideableData[] Entities
    {
        get
        {
            return m_collideables;
        }
    }

    public bool FromXML(XmlNode node)
    {      
        if (!XMLParser.GetString(node, "terrain", out m_terrain))
        {
            return false;
        }
        if (!XMLParser.GetString(node, "id", out m_id))
        {
            return false;
        }
        // The chunk counts as a tutorial only when a tutorial_distance float and a recognised
        // tutorial_dismiss value are both present; a missing or unknown value clears the flag.
        m_isTutorialChunk = true;
        if (!XMLParser.GetFloat(node, "tutorial_distance", out m_tutorialDistance))
        {
            m_isTutorialChunk = false;
        }
        string dismissString;
        if (XMLParser.GetString(node, "tutorial_dismiss", out dismissString))
        {
            switch (dismissString)
            {
                default:
                     m_isTutorialChunk = false;
                    break;
                // Each case maps the dismiss string to the input that closes the tutorial; for
                // example, "doubletap" maps to ACTIVATE.
                case "up":          m_dismissAction = InputAction.JUMP;
                    break;
                case "down":        m_dismissAction = InputAction.SLIDE;
                    break;
                case "left":        m_dismissAction = InputAction.LEFT;
                    break;
                case "right":       m_dismissAction = InputAction.RIGHT;
                    break;
                case "doubletap":   m_dismissAction = InputAction.ACTIVATE;
                    break;
            }         
        }
        else
        {
            m_isTutorialChunk = false;
        }

        XmlNodeList nodes = node.ChildNodes;

        m_collideables = new CollideableData[nodes.Count];
        for (int i = 0; i < nodes.Count; i++)
        {
            CollideableData data = new CollideableData();
            data.FromXML(nodes[i]);

            m_collideables[i] = data;
        }

        // Sort collideables by depth.
        bool swapped = true;
        // This is a bubble sort on Position.y; because it swaps only on strictly less-than,
        // entries at equal depth keep their file order.
        while (swapped)
        {
            swapped = false;
            for (int i = 0; i < m_collideables.Length - 1; i++)
            {
                if (m_collideables[i + 1].Position.y < m_collideables[i].Position.y)
                {
                    CollideableData swap = m_collideables[i];
                    m_collideables[i] = m_collideables[i + 1];
                    m_collideables[i + 1] = swap;
                    swapped = true;
                }
            }
        }

        return true;
    }
}
