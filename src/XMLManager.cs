/*
 * Caches parsed XmlDocuments by ID. It loads their text through FileManager.GetFile on first
 * request and keeps each document until it is unloaded.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

public static class XMLManager
{
	static Dictionary<string, XmlDocument> xmls = new Dictionary<string, XmlDocument>();

	public static XmlDocument GetXML(string id)
	{
		XmlDocument xml;

		if (!xmls.TryGetValue(id, out xml))
		{
			// If loading fails, LoadXML logs the error and stores nothing, so the lookup below
			// throws KeyNotFoundException.
			LoadXML(id);
		}

		return xmls[id];
	}

	public static bool LoadXML(string id)
	{
		try
		{
			string xmlData = FileManager.GetFile(id);
			
			XmlDocument xml = new XmlDocument();
			// With no resolver, external DTDs and entities referenced by the XML are not fetched
			// while parsing.
			xml.XmlResolver = null;
			xml.LoadXml(xmlData);

			// Only a document that parsed successfully is cached; any parse or file error returns
			// false instead.
			xmls[id] = xml;
		}
		catch (Exception e)
		{
			UnityEngine.Debug.Log(e);

			return false;
		}

		return true;
	}

	public static bool UnloadXML(string id)
	{
		if (xmls.ContainsKey(id))
		{
			xmls.Remove(id);
			return true;
		}
		else
		{
			return false;
		}
	}

	public static bool UnloadAll()
	{
		xmls.Clear();

		return true;
	}
}
