/*
 * Gives access to text files by path. Files registered through AddFile are stored as Base64 and
 * decoded when read. Any other path is loaded as a TextAsset from the Resources folder under the
 * Schemas prefix.
 */
using System;
using System.Text;
using System.Collections.Generic;

using UnityEngine;

public static class FileManager
{
	private const string SCHEMA_PATH = "Schemas/";
	
	private static Dictionary<string, string> m_files = new Dictionary<string, string>();

	public static void AddFile(string path, string data)
	{
		// Dictionary.Add throws ArgumentException when the path is already registered, so each
		// path can be added only once.
		m_files.Add(path, data);
	}

	public static string GetFile(string path)
	{
		if (m_files.ContainsKey(path))
		{
			return DecodeFromBase64(m_files[path]);
		}
		else
		{
			// Registered files are checked first. A path that was never added falls through to
			// Resources, and that TextAsset is unloaded once its text is copied.
			TextAsset xml = Resources.Load(SCHEMA_PATH + path) as TextAsset;
			string data = xml.text;
			Resources.UnloadAsset(xml);
			return data;
		}
	}

	public static string[] GetFileList()
	{
		// Only the paths added through AddFile are listed; files that exist only in Resources are
		// not.
		string[] files = new string[m_files.Keys.Count];
		m_files.Keys.CopyTo(files, 0);
		return files;
	}

	public static string EncodeToBase64(String decoded) 
	{ 
		byte[] data = Encoding.UTF8.GetBytes(decoded);
		return Convert.ToBase64String(data);
	} 
  
	public static string DecodeFromBase64(String encoded) 
	{ 
		byte[] data = Convert.FromBase64String(encoded); 
		return Encoding.UTF8.GetString(data); 
	} 
}
