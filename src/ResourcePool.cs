/*
 * Pools GameEntity instances per resource ID so objects are reused instead of instantiated again.
 * GetResource hands out the first entity whose Alive is false, or instantiates a new one from the
 * ResourceManager prefab. PreloadResource creates dead entities ahead of time. ClearPool destroys
 * every pooled object.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public static class ResourcePool
{	
	static Transform m_resourceParent = null;

	static Dictionary<string, List<GameEntity>> m_entities = new Dictionary<string, List<GameEntity>>();
	
	public static GameEntity GetResource(string id)
	{
		List<GameEntity> list;

		// Creating the list first means every requested ID gets an entry, even when instantiation
		// below fails.
		if (!m_entities.TryGetValue(id, out list))
		{
			list = new List<GameEntity>();
			m_entities[id] = list;
		}

		// Try to get id
		foreach (GameEntity entity in m_entities[id])
		{
			// Any dead entity is reused, and SetActive marks it alive so the same entity is not
			// handed out twice.
			if (!entity.Alive)
			{
				entity.SetActive();

				return entity;
			}
		}

		try
		{
			// Unity's Instantiate throws ArgumentException when the loaded prefab is null; that
			// case is caught below and the method returns null. Other exceptions are not caught.
			GameObject go = UnityEngine.Object.Instantiate(ResourceManager.GetResource(id)) as GameObject;
							
			// Initialize
			GameEntity entity = go.GetComponent<GameEntity>();

			// Initialize on GetResource();
			entity.SetActive();

			// The new entity is created already alive, so it is added to the pool list to be
			// reused after it is set inactive.
			list.Add(entity);
			return entity;
		}
		catch (ArgumentException e)
		{
			Debug.LogWarning("Error instantiating: " + id);
			Debug.LogWarning(e);
		}

		return null;
	}
	
	public static void PreloadResource(string id, int count)
	{
		List<GameEntity> list;
		
		if (!m_entities.TryGetValue(id, out list))
		{
			list = new List<GameEntity>();
			m_entities[id] = list;
		}
		
		try
		{
			// A count of zero or less creates nothing, though the list for the ID is still
			// created.
			for (int i = 0; i < count; i++)
			{
				GameObject go = UnityEngine.Object.Instantiate(ResourceManager.GetResource(id)) as GameObject;
								
				GameEntity entity = go.GetComponent<GameEntity>();

				// SetInactive marks the entity dead, so the next GetResource calls reuse it. It
				// also moves the entity off screen.
				entity.SetInactive();
				
				list.Add(entity);
			}
	    }
		catch (ArgumentException e)
		{
			// Entities created before the failure stay in the list.
			Debug.LogWarning("Error instantiating: " + id);
			Debug.LogWarning(e);
		}
	}


	public static void ClearPool()
	{
		foreach (List<GameEntity> list in m_entities.Values)
		{
			foreach (GameEntity entity in list)
			{
				// Entities that are still alive are destroyed as well, so callers holding them end
				// up with destroyed objects.
				GameObject.Destroy(entity.gameObject);
			}
		}

		m_entities.Clear();
	}
}
