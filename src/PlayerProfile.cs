/*
 * Saves and restores the player's progress as a Base64 string in PlayerPrefs. The data is one
 * binary stream: a version int, then the audio settings, the player inventory and the WorldManager
 * data. Load must read these sections in the same order Save writes them. Initialize loads at
 * startup, rebuilds the profile from current state when loading fails, and then saves after every
 * level ends.
 */
using System;
using System.Text;
using System.IO;

using UnityEngine;

public static class PlayerProfile
{
	private const string PROFILE_FILE_NAME = "profile.dat";
	private const int    PROFILE_FILE_VERSION = 1;

	/// <summary>
	/// PlayerPrefs key that holds the Base64 profile string.
	/// </summary>
	private const string PROFILE_REG_KEY = "tallezo_profile";

	public static void Initialize()
	{
		try
		{
			// Any exception from Load, whether bad Base64 or a read failure, leads to re-creating
			// the profile.
			Load();
		}
		catch
		{
			EventManager.RaiseGameProfileCreated();

			Debug.LogWarning("[PROFILE] Could not load player profile, re-creating");

			// Save writes the current in-memory state of the audio manager, inventory and worlds,
			// and Load then reads it back. If this second Load throws, the exception leaves
			// Initialize and the level-end handler is not subscribed.
			Save();
			Load();
		}

		// From here on, Save runs at the end of every level.
		EventManager.OnLevelEnded += HandleLevelEnded;

	}

	public static void Reset()
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter bw = new BinaryWriter(ms);

		// VERSION
		bw.Write(PROFILE_FILE_VERSION);

		// Audio Setting
		bw.Write(0);

		// Gold value
		bw.Write(0);

		// Store items
		bw.Write(true);
		// Two booleans are written for the store items.
		bw.Write(true);

		// Last played world
		bw.Write(0);
		// Last played level
		bw.Write(0);

		bw.Close();
		

		Debug.Log ("[PROFILE] Reset Success");
	}

	public static void Save()
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter bw = new BinaryWriter(ms);

		// VERSION
		bw.Write(PROFILE_FILE_VERSION);

		// Audio Setting
		AudioManager audioManager = AudioManager.Instance;
		// Each section writes its own fields onto the shared writer; the matching ReadFromProfile
		// call in Load must consume exactly the same bytes.
		audioManager.SaveToProfile(bw);

		// Player
		Player player = Player.m_instance;
		PlayerInventory inventory = player.Inventory;
		inventory.SaveToProfile(bw);

		//WorldManager
		WorldManager.SaveToProfile(bw);

		// The whole MemoryStream buffer is Base64-encoded so the binary profile can be stored as a
		// PlayerPrefs string.
		string profile = Convert.ToBase64String(ms.GetBuffer());

		PlayerPrefs.SetString(PROFILE_REG_KEY, profile);
		
		bw.Close();
		

		Debug.Log ("[PROFILE] Save Success");
	}

	public static void Load()
	{
		string profile = PlayerPrefs.GetString(PROFILE_REG_KEY);
		// If the stored string is not valid Base64, this throws before the try block, so the
		// exception reaches the caller without the wrapping below.
		byte[] profileBytes = Convert.FromBase64String(profile);

		MemoryStream ms = new MemoryStream(profileBytes);
		// Reads must start at byte 0 because the version int comes first.
		ms.Seek(0, SeekOrigin.Begin);

		BinaryReader br = new BinaryReader(ms);

		try
		{
			// VERSION
			int version = br.ReadInt32();

			// Audio Setting
			AudioManager audioManager = AudioManager.Instance;
			audioManager.ReadFromProfile(br);

			// Player
			Player player = Player.m_instance;
			PlayerInventory inventory = player.Inventory;
			inventory.ReadFromProfile(br);

			//World Manager
			WorldManager.ReadFromProfile(br);
			

			Debug.Log ("[PROFILE] Load Success");
		}
		catch (Exception e)
		{
			Debug.Log ("[PROFILE] Error loading profile");
			// The original exception is kept as the inner exception, and Initialize catches it to
			// trigger the rebuild.
			throw new Exception("Could not load player profile", e);
		}
		finally
		{
			br.Close();
		}
	}

	private static void HandleLevelEnded(Level level)
	{
		Save();
	}
}
