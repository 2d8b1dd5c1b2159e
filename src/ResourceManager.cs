/*
 * Caches assets loaded from Resources by their ID. Each asset is loaded on first request, and
 * later requests return the cached object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ResourceManager
{
	static Dictionary<string, UnityEngine.Object> resources = new Dictionary<string, UnityEngine.Object>();

	public static UnityEngine.Object GetResource(string resourceID)
	{
		UnityEngine.Object resource;
		
		if (!resources.TryGetValue(resourceID, out resource))
		{
			// When loading fails, LoadResource stores nothing, so the lookup below throws
			// KeyNotFoundException.
			LoadResource(resourceID);
		}

		return resources[resourceID];
	}

	public static void LoadResource(string resourceID)
	{
		try
		{
			// Resources.Load returns null for a missing asset. That null is cached like any other
			// value and returned on later requests without retrying the load.
			resources[resourceID] = UnityEngine.Resources.Load(resourceID);
		}
		catch (Exception e)
		{
			Debug.Log(e);
		}
	}
}
