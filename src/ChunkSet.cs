/*
 * Loads chunk definitions from an XML document into a dictionary keyed by chunk id, skipping any
 * chunk whose required values are missing. FromXML returns false if parsing throws, for example
 * when Dictionary.Add meets a duplicate id; chunks added before the failure stay in the set.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

///
/// ChunkSet class
/// 
/// Contains an XML-derived set of gameplay chunks.
/// 
public class ChunkSet
{
    /// Private

    private Dictionary<string, ChunkData> m_chunks;

    ///
    /// Contructor
    /// 
    public ChunkSet()
    {
        m_chunks = new Dictionary<string, ChunkData>();
    }

    ///
    /// Count method
    /// 
    public int Count
    {
        get
        {
            return (m_chunks != null) ? m_chunks.Keys.Count : 0;
        }
    }

    ///
    /// GetChunkData method
    /// 
    public ChunkData GetChunkData(string id)
    {
        if (m_chunks.ContainsKey(id))
        {
            return m_chunks[id];
        }

        // Unknown ids return null rather than throwing.
        return null;
    }

    public bool FromXML(XmlDocument xml)
    {
        try
        {
            XmlNodeList chunks = xml.SelectNodes("Chunks/Chunk");
        
            foreach (XmlNode node in chunks)
            {

                ChunkData data = new ChunkData();
                if (data.FromXML(node))
                {
                    m_chunks.Add(data.ID, data);
                }
            }
        }
        catch
        {
            return false;
        }

        return true;
    }
}
