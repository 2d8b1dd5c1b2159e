using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using Boomlagoon.JSON;

/******************************************************************
 * This class loads a level from XML and handles the two core functions:
 *
 * 1. Generating new chunks as the player progresses
 * 2. Managing the terrain and chunk pools so that they are not created/destroyed on each generating GenerateChunk
 * 
 **/

public class LevelGenerator
{
	// Member Variables /////////////////////////////////////////////////////////////
	
	private const float GENERATE_START_Z            = 0;
	/// <summary>
	/// Track is kept at least this long ahead of the player, in world units along z.
	/// </summary>
	private const float MINIMUM_TERRAIN_LENGTH      = 60;   // Ensure this is at least 4 length of the minimum chunk, so that the gap at the beginning of the splines can be ignored
	
	private List<string> m_uniqueChunks;
	private List<string> m_uniqueTerrains;
	private ChunkSet m_chunkSet;
    private Dictionary<int, ProbabilitySet> m_chunksForDifficulty;
    private ValueGradient m_difficulty;
    private float m_generatedTerrain;
    
    private float m_activeChunkLength;    
    private int m_activeChunks;
    
    private string m_chunksetId;
    
	// Public Methods /////////////////////////////////////////////////////////////
	
	public LevelGenerator(XmlDocument xml)
	{
		m_generatedTerrain = 0;
		m_activeChunkLength = 0;
		m_activeChunks = 0;
		
		EventManager.OnChunkEntered += HandleChunkEntered;
		EventManager.OnChunkRemoved += HandleChunkRemoved;
		
		FromXML(xml);
		
		// The XML path builds its own start here, while the JSON path leaves that to the caller.
		GenerateStart();		
	}
	
	public LevelGenerator(JSONObject json)
	{
		m_generatedTerrain = 0;
		m_activeChunkLength = 0;
		m_activeChunks = 0;
		
		EventManager.OnChunkEntered += HandleChunkEntered;
		EventManager.OnChunkRemoved += HandleChunkRemoved;
		
		FromJSON(json);		
	}

	
	public List<string> UniqueTerrains
	{ 
		get{ return m_uniqueTerrains; } 
	}
	
	
	// Unregisters any level objects from the JS eventManager so that it can clean itself up
	public void UnregisterEvents()
	{
		EventManager.OnChunkEntered -= HandleChunkEntered;
		EventManager.OnChunkRemoved -= HandleChunkRemoved;
	}
	
	
	// Generates the first few terrain pieces for the game
	public void GenerateStart()
	{		
		// Generate the first chunk as a special case
		Chunk firstChunk = GenerateChunk();
		
		// Keep generating pieces until the minimum terrain length is met
		while (m_activeChunkLength < MINIMUM_TERRAIN_LENGTH)
		{
			GenerateChunk();
		}
		
		// A second pooled copy of the first terrain is placed one length behind the origin, so
		// track is visible behind the player. It is disabled, presumably so it plays no part as a
		// live chunk.
		Chunk first = ResourcePool.GetResource(firstChunk.TerrainID) as Chunk;
		first.transform.position = new Vector3(0, 0, -first.Length);
		first.enabled = false;
	}
	
	
	
	// Private Methods /////////////////////////////////////////////////////////////
	
	private Chunk GenerateChunk()
    {    	
        // The difficulty is looked up from the total distance generated so far and rounded. For
        // example, a gradient value of 2.6 gives difficulty 3.
        int activeDifficulty = Mathf.RoundToInt(m_difficulty.GetValue(m_generatedTerrain)); // get the current difficulty level
		
		// find any set at or below activeDifficulty
		int difficultyLevel = activeDifficulty;
		// This falls back to the nearest lower difficulty that has a set. If none exists at or
		// below it, difficultyLevel ends at -1 and the lookup that follows throws.
		for ( ; difficultyLevel >= 0; difficultyLevel--)
		{
			// if even one is found, break
			if (m_chunksForDifficulty.ContainsKey(difficultyLevel)) break;
		}
		
		// randomly choose a chunk
    	string chunkName = m_chunksForDifficulty[difficultyLevel].GetRandom();
		ChunkData chunkData = m_chunkSet.GetChunkData(chunkName);
	    
	    // Generate the terrain
	    Chunk newChunk = ResourcePool.GetResource(chunkData.TerrainID) as Chunk;
		newChunk.transform.position = new Vector3(0, 0, m_generatedTerrain);
		newChunk.FromData(chunkData);
				
		// increment counts for chunks and terrain
		m_generatedTerrain = m_generatedTerrain + newChunk.Length;
		// m_generatedTerrain only grows and gives the next placement z. m_activeChunkLength is the
		// track still ahead and shrinks in HandleChunkEntered.
		m_activeChunkLength = m_activeChunkLength + newChunk.Length;
		m_activeChunks++;
		
		return newChunk;
    }
    
    
    
    private void HandleChunkEntered(Chunk chunk)
	{
		// Entering a chunk counts its length as used up, so track is topped back up to
		// MINIMUM_TERRAIN_LENGTH.
		m_activeChunkLength -= chunk.Length;
		
		// Keep generating pieces until the minimum terrain length is met
		while (m_activeChunkLength < MINIMUM_TERRAIN_LENGTH)
		{
			GenerateChunk();
		}
	}
	
	
	// triggered immediately when a chunk sends the `triggerexit` gameobject message
	private void HandleChunkRemoved(Chunk chunk)
	{
		m_activeChunks --;
	}
	
	/////////////////////////////////////////////////////////////////////////////////

	// Accepts JSON as an input and populates values
	private void FromJSON(JSONObject json)
	{
		m_uniqueChunks = new List<string>();
		m_uniqueTerrains = new List<string>();
		
		m_chunksetId = json.GetString("chunkset");
		XmlDocument chunkData = XMLManager.GetXML(m_chunksetId);
		ChunksetFromXML(chunkData);
		
		// Difficulty Gradient
		JSONArray gradientJson = json.GetArray("difficulty");
		m_difficulty = new ValueGradient();
		m_difficulty.FromJSON(gradientJson);
		
		JSONArray chunksArray = json.GetArray("chunks");
		ProbabilityFromJSON(chunksArray);
		ProcessUniqueTerrains();
	}
	
	
	
	private void FromXML(XmlDocument xml)
	{
		m_uniqueChunks = new List<string>();
		m_uniqueTerrains = new List<string>();
		
		XmlNode node = xml.SelectSingleNode("Level/Chunkset");
        XMLParser.GetString(node, "id", out m_chunksetId);
		XmlDocument chunkData = XMLManager.GetXML(m_chunksetId);
		ChunksetFromXML(chunkData);
		
		// Probabilities
        node = xml.SelectSingleNode("Level/Chunks");
        ProbabilityFromXML(node);
        
        // Difficulty Gradient
        node = xml.SelectSingleNode("Level/Difficulty");
		m_difficulty = new ValueGradient();
		m_difficulty.FromXML(node);
		
		ProcessUniqueTerrains();
	}
	
	
    
    private void ChunksetFromXML(XmlDocument chunks)
    {
    	m_chunkSet = new ChunkSet();
    	m_chunkSet.FromXML(chunks);
    }
    
    

    
    // Probably Sets
    // A probability set consists of the names of chunks with their associated probability.
    // They are distributed across a range of difficulty settings
    private void ProbabilityFromJSON(JSONArray json)
    {
		m_chunksForDifficulty = new Dictionary<int, ProbabilitySet>();
		
		// process each `difficulty` node
		foreach(JSONValue difficulty in json)
		{
			JSONObject drNode = difficulty.Obj;
			
			int startDifficulty = (int)drNode.GetNumber("start-difficulty");
			int endDifficulty = (int)drNode.GetNumber("end-difficulty");
			
			JSONArray chunksArray = drNode.GetArray("chunks");

			// process each `chunk` node
			foreach(JSONValue chunk in chunksArray)
			{
				JSONObject chunkNode = chunk.Obj;
				
				string chunkID = chunkNode.GetString("id");
				int probability = (int)chunkNode.GetNumber("probability");
				
				// store the unique chunk references
				if (!m_uniqueChunks.Contains(chunkID))
				{
					m_uniqueChunks.Add(chunkID);
				}
				
				// The range is inclusive. A chunk with start 1 and end 3 is added to the sets for
				// 1, 2 and 3.
				for (int i = startDifficulty; i <= endDifficulty; i++)
				{
					if (!m_chunksForDifficulty.ContainsKey(i))
					{
						m_chunksForDifficulty[i] = new ProbabilitySet();
					}
					m_chunksForDifficulty[i].AddItem(chunkID, probability);
				}
			}
		}
    }



    // Probably Sets
    // A probability set consists of the names of chunks with their associated probability.
    // They are distributed across a range of difficulty settings
    private void ProbabilityFromXML(XmlNode node)
    {
		m_chunksForDifficulty = new Dictionary<int, ProbabilitySet>();
		XmlNodeList probabilityNodes = node.SelectNodes("Difficulty");
		
		// process each `difficulty` node
		foreach(XmlNode drNode in probabilityNodes)
		{
			int startDifficulty;
			// A difficulty node without "start" is skipped. A missing "end" defaults to the start
			// value, giving a single level.
			if (!XMLParser.GetInt(drNode, "start", out startDifficulty)) continue;        
			
			int endDifficulty;
			XMLParser.GetInt(drNode, "end", out endDifficulty, startDifficulty);
			
			XmlNodeList chunkNodes = drNode.SelectNodes("Chunk");
			
			// process each `chunk` node
			foreach(XmlNode chunkNode in chunkNodes)
			{
				string chunkID;
				if (!XMLParser.GetString(chunkNode, "id", out chunkID)) continue;
				
				// store the unique chunk references
				if (!m_uniqueChunks.Contains(chunkID))
				{
					m_uniqueChunks.Add(chunkID);
				}
				
				int probability;
				// A missing probability defaults to a weight of 1.
				XMLParser.GetInt(chunkNode, "probability", out probability, 1);
				
				for (int i = startDifficulty; i <= endDifficulty; i++)
				{
					if (!m_chunksForDifficulty.ContainsKey(i))
					{
						m_chunksForDifficulty[i] = new ProbabilitySet();
					}
					m_chunksForDifficulty[i].AddItem(chunkID, probability);
				}
			}
		}
    }
    
    
    
    private void ProcessUniqueTerrains()
    {
    	foreach (string chunk in m_uniqueChunks)
    	{
    		ChunkData data = m_chunkSet.GetChunkData(chunk);
    		if (!m_uniqueTerrains.Contains(data.TerrainID))
    		{
    			m_uniqueTerrains.Add(data.TerrainID);
    		}
    	}
    }
}
