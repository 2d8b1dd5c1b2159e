/*
 * Maps a distance to a value by linear interpolation between stops read from JSON or XML.
 * ValueGradientStop holds one float at one distance, and ValueGradient keeps an array of them;
 * FromJSON or FromXML must fill that array before GetValue is called. VectorGradientStop parses a
 * Vector3 at a distance in the same way.
 */
using UnityEngine;
using System.Xml;
using Boomlagoon.JSON;

/*** Gradient Classes **************************************
 * These classes are used to take a distance value based 
 * gradient for the purposes of changing parameters based 
 * solely on distance in the world from the player
 * 
 */

public class ValueGradientStop
{
	private float m_v;
	private float m_t;

	public ValueGradientStop() { }
	public ValueGradientStop(float val, float time)
	{
		m_v = val;
		m_t = time;
	}
	
	public float Value { get { return m_v; } }
	public float Time { get { return m_t; } }
	
	public bool FromJSON(JSONObject json)
	{
		m_v = (float)json.GetNumber("value");
		// The JSON "distance" key becomes the stop's Time.
		m_t = (float)json.GetNumber("distance");
		
		return true;
	}
	
	public bool FromXML(XmlNode node)
	{
		// Returns false at the first attribute that fails, so m_v may already be set when m_t is
		// not.
		if (!XMLParser.GetFloat(node, "value", out m_v)) return false;
		if (!XMLParser.GetFloat(node, "distance", out m_t)) return false;

		return true;
	}
}

public class ValueGradient
{
	private ValueGradientStop[] m_stops;

	public ValueGradient()
	{
	}
	
	public float GetValue(float time)
	{
		int stopIndex;
		// GetValue needs at least one stop, and stops sorted by rising Time; with an empty array
		// the m_stops[0] read below throws.
		int maxStopIndex = m_stops.Length - 1;
		
		// find out which stops we are between
		for (stopIndex = 0; stopIndex < maxStopIndex; stopIndex++)
		{
			if (time < m_stops[stopIndex + 1].Time) break;
		}

		if (stopIndex >= maxStopIndex) 
		{
			// A time at or past the last stop's Time leaves stopIndex at the last index and
			// returns that stop's value.
			return m_stops[stopIndex].Value;
		}
		else if (stopIndex == 0 && (time < m_stops[0].Time))
		{
			// A time before the first stop returns the first stop's value.
			return m_stops[0].Value;
		}

		float stopValueDif = m_stops[stopIndex + 1].Value - m_stops[stopIndex].Value;
		float stopTimeDif = m_stops[stopIndex + 1].Time - m_stops[stopIndex].Time;
		
		time = time - m_stops[stopIndex].Time;

		// Example: stops (value 0 at 0) and (value 10 at 100), time 25: 0 + (25 / 100) * 10 = 2.5.
		return m_stops[stopIndex].Value + ((time / stopTimeDif) * stopValueDif);
	}

	public bool FromJSON(JSONArray json)
	{
		// Parse the stops
		m_stops = new ValueGradientStop[json.Length];
		for (int i = 0; i < json.Length; i++)
		{
			ValueGradientStop newGrad = new ValueGradientStop();
			newGrad.FromJSON(json[i].Obj);
			m_stops[i] = newGrad;
		}

		return true;
	}
	
	public bool FromXML(XmlNode node)
	{
		// Parse the stops
		try
		{
			// A null node makes SelectNodes throw, and the catch turns that into false.
			XmlNodeList gradientStops = node.SelectNodes("Stop");
			m_stops = new ValueGradientStop[gradientStops.Count];
			// Create the gradients
			for (int i = 0; i < gradientStops.Count; i++)
			{
				ValueGradientStop newGrad = new ValueGradientStop();
				newGrad.FromXML(gradientStops[i]);
				m_stops[i] = newGrad;
			}
		}
		catch { return false; }

		return true;
	}
}

public class VectorGradientStop
{
	private Vector3 m_v;
	private float m_t;

	public VectorGradientStop() { }
	public VectorGradientStop(Vector3 val, float time)
	{
		m_v = val;
		m_t = time;
	}

	public Vector3 Value { get { return m_v; } }
	public float Time { get { return m_t; } }
	
	public bool FromJSON(JSONObject json)
	{
		float valX = (float)json.GetNumber("x");
		float valY = (float)json.GetNumber("y");
		float valZ = (float)json.GetNumber("z");

		m_v = new Vector3(valX, valY, valZ);
		m_t = (float)json.GetNumber("distance");
		
		return true;
	}
	
	public bool FromXML(XmlNode node)
	{
		if (!XMLParser.GetVector3(node, "value", out m_v)) return false;
		if (!XMLParser.GetFloat(node, "distance", out m_t)) return false;

		return true;
	}
}
