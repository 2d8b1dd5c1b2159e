using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// Holds the worlds and levels of the remote config and the player's progress through them. A
/// level path (e.g. "world1/level1") names a level everywhere: in the config, in the profile and in
/// the level events.
/// </summary>
public static class WorldManager
{
	private static List<WorldData> m_worlds = new List<WorldData>();

	/// <summary>
	/// Worlds in display order, as listed in config.game.worlds.
	/// </summary>
	public static List<WorldData> Worlds
	{
		get { return m_worlds; }
	}

	/// <summary>
	/// Must run before PlayerProfile.Initialize subscribes its save to the same event, so that the
	/// progress is updated before it is saved.
	/// </summary>
	public static void Initialize()
	{
		// Removed first, so a second Initialize does not add the handler twice.
		EventManager.OnLevelEnded -= HandleLevelEnded;
		EventManager.OnLevelEnded += HandleLevelEnded;
	}

	/// <summary>
	/// Reads config.game: "worlds" lists the worlds in order and "levels" holds each level's entry
	/// by path. Every world starts as a new profile has it: the first world unlocked with its first
	/// level UNLOCKED, everything else locked, no stars.
	/// </summary>
	public static void FromJSON(JSONObject game)
	{
		m_worlds = new List<WorldData>();

		JSONObject levels = game.GetObject("levels");
		JSONArray worlds = game.GetArray("worlds");

		foreach (JSONValue value in worlds)
		{
			WorldData world = new WorldData();
			if (value.Obj == null || !world.FromJSON(value.Obj, levels))
			{
				continue;
			}

			// Its levels are new, so LOCKED with no stars.
			world.Locked = true;
			m_worlds.Add(world);
		}

		if (m_worlds.Count > 0)
		{
			UnlockWorld(m_worlds[0]);
		}
	}

	// Lookups /////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Null for an unknown or null id.
	/// </summary>
	public static WorldData GetWorldById(string worldId)
	{
		foreach (WorldData world in m_worlds)
		{
			if (world.WorldId == worldId)
			{
				return world;
			}
		}
		return null;
	}

	/// <summary>
	/// Null for an unknown path.
	/// </summary>
	public static LevelData GetLevelDataByPath(string levelPath)
	{
		WorldData world = GetWorldByLevelPath(levelPath);
		return (world != null) ? world.GetLevelByPath(levelPath) : null;
	}

	/// <summary>
	/// The level's place in its world, counted from 1; 0 for an unknown path.
	/// </summary>
	public static int GetLevelNumberByPath(string levelPath)
	{
		WorldData world = GetWorldByLevelPath(levelPath);
		if (world == null) return 0;

		return world.Levels.IndexOf(world.GetLevelByPath(levelPath)) + 1;
	}

	/// <summary>
	/// The path of the following level in the same world; null after the world's last level and
	/// for an unknown path.
	/// </summary>
	public static string GetNextLevelByPath(string levelPath)
	{
		WorldData world = GetWorldByLevelPath(levelPath);
		if (world == null) return null;

		int index = world.Levels.IndexOf(world.GetLevelByPath(levelPath));
		if (index + 1 < world.Levels.Count)
		{
			return world.Levels[index + 1].LevelPath;
		}
		return null;
	}

	/// <summary>
	/// The path of the last level of the world that is not LOCKED; null if there is none.
	/// </summary>
	public static string GetLastUnlockedLevelPath(string worldId)
	{
		WorldData world = GetWorldById(worldId);
		if (world == null) return null;

		string result = null;
		foreach (LevelData level in world.Levels)
		{
			if (level.LockState != LevelLockState.LOCKED)
			{
				result = level.LevelPath;
			}
		}
		return result;
	}

	/// <summary>
	/// The id of the last world in order that is not locked; null if there is none.
	/// </summary>
	public static string GetLastUnlockedWorldId()
	{
		string result = null;
		foreach (WorldData world in m_worlds)
		{
			if (!world.Locked)
			{
				result = world.WorldId;
			}
		}
		return result;
	}

	// Progress /////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Unlocks the world for sale under the product; an unknown product changes nothing.
	/// </summary>
	public static void WorldPurchased(string productId)
	{
		foreach (WorldData world in m_worlds)
		{
			if (world.ForSale && world.Product == productId)
			{
				UnlockWorld(world);
			}
		}
	}

	/// <summary>
	/// Only a win counts: the level becomes COMPLETE and keeps its best badge count, then the next
	/// level of the world is unlocked, or after the world's last level the next world unless it is
	/// for sale.
	/// </summary>
	private static void HandleLevelEnded(Level level)
	{
		if (level.Conclusion != LevelConclusion.WIN) return;

		WorldData world = GetWorldByLevelPath(level.LevelPath);
		if (world == null) return;

		LevelData levelData = world.GetLevelByPath(level.LevelPath);
		levelData.LockState = LevelLockState.COMPLETE;
		levelData.Stars = Mathf.Max(levelData.Stars, level.Badges);

		int index = world.Levels.IndexOf(levelData);
		if (index + 1 < world.Levels.Count)
		{
			UnlockLevel(world.Levels[index + 1]);
			return;
		}

		int worldIndex = m_worlds.IndexOf(world);
		if (worldIndex + 1 < m_worlds.Count)
		{
			WorldData nextWorld = m_worlds[worldIndex + 1];
			if (!nextWorld.ForSale)
			{
				UnlockWorld(nextWorld);
			}
		}
	}

	private static void UnlockWorld(WorldData world)
	{
		world.Locked = false;
		if (world.Levels.Count > 0)
		{
			UnlockLevel(world.Levels[0]);
		}
	}

	/// <summary>
	/// A COMPLETE level stays COMPLETE.
	/// </summary>
	private static void UnlockLevel(LevelData level)
	{
		if (level.LockState == LevelLockState.LOCKED)
		{
			level.LockState = LevelLockState.UNLOCKED;
		}
	}

	private static WorldData GetWorldByLevelPath(string levelPath)
	{
		foreach (WorldData world in m_worlds)
		{
			if (world.GetLevelByPath(levelPath) != null)
			{
				return world;
			}
		}
		return null;
	}

	// Profile /////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Writes the world count, then per world its id, locked flag and level count, then per level
	/// its path, lock state (Int32) and stars. The read order in ReadFromProfile must match.
	/// </summary>
	public static void SaveToProfile(BinaryWriter writer)
	{
		writer.Write(m_worlds.Count);
		foreach (WorldData world in m_worlds)
		{
			writer.Write(world.WorldId);
			writer.Write(world.Locked);
			writer.Write(world.Levels.Count);
			foreach (LevelData level in world.Levels)
			{
				writer.Write(level.LevelPath);
				writer.Write((int)level.LockState);
				writer.Write(level.Stars);
			}
		}
	}

	/// <summary>
	/// Runs after FromJSON. The whole block is read before anything is applied, so a truncated or
	/// corrupt block throws and changes nothing. Values are matched by world id and level path;
	/// worlds and levels the current config does not have are skipped.
	/// </summary>
	public static void ReadFromProfile(BinaryReader reader)
	{
		Dictionary<string, bool> savedWorlds = new Dictionary<string, bool>();
		Dictionary<string, List<LevelData>> savedLevels = new Dictionary<string, List<LevelData>>();

		int worldCount = reader.ReadInt32();
		if (worldCount < 0) throw new InvalidDataException("Bad world count " + worldCount);

		for (int i = 0; i < worldCount; i++)
		{
			string worldId = reader.ReadString();
			bool locked = reader.ReadBoolean();
			int levelCount = reader.ReadInt32();
			if (levelCount < 0) throw new InvalidDataException("Bad level count " + levelCount);

			List<LevelData> levels = new List<LevelData>();
			for (int j = 0; j < levelCount; j++)
			{
				LevelData level = new LevelData();
				level.LevelPath = reader.ReadString();
				int lockState = reader.ReadInt32();
				if (!Enum.IsDefined(typeof(LevelLockState), lockState))
				{
					throw new InvalidDataException("Bad lock state " + lockState);
				}
				level.LockState = (LevelLockState)lockState;
				level.Stars = reader.ReadInt32();
				levels.Add(level);
			}

			savedWorlds[worldId] = locked;
			savedLevels[worldId] = levels;
		}

		foreach (KeyValuePair<string, bool> saved in savedWorlds)
		{
			WorldData world = GetWorldById(saved.Key);
			if (world == null) continue;

			world.Locked = saved.Value;
			foreach (LevelData savedLevel in savedLevels[saved.Key])
			{
				LevelData level = world.GetLevelByPath(savedLevel.LevelPath);
				if (level == null) continue;

				level.LockState = savedLevel.LockState;
				level.Stars = savedLevel.Stars;
			}
		}
	}
}
