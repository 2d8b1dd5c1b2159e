using System;
using UnityEngine;
using System.Xml;
using Boomlagoon.JSON;

/// <summary>
/// Piecewise-linear curve of Vector3 values over time; stops must be sorted by ascending Time, and
/// GetValue needs at least one stop loaded.
/// </summary>
public class VectorGradient {
    VectorGradientStop[] m_stops = null;
    
    public VectorGradient() {}
    
    public Vector3 GetValue(float time) {

        int i;
        
        // Find the two stops we are interpolating between based on time.
        // Once this is complete, i is the index of the stop BEFORE the time.
        // So if i is 2, then i+1 (3) is the stop after.
        int lastStop = (m_stops.Length-1);
        // With one stop lastStop is 0, so the loop never runs and that stop's value is returned
        // for any time.
        for( i = 0; i < lastStop; i++ ) {
            if( time < m_stops[i+1].Time ) {
                break;
            }
        }
        
        // Both clamps matter: before the first stop the weight would go negative and extrapolate
        // backwards.
        if( i >= lastStop ) {
            // Time is *after* the final stop, so return the last stop's value
            return m_stops[i].Value;
        } else if( i == 0 && time < m_stops[0].Time ) {
            // Time is before the first stop, so return the first stop's value
            return m_stops[0].Value;
        }
        
        // Grab the difference in time between the two stops.
        float timeDifference = m_stops[i+1].Time - m_stops[i].Time;
        
        // Grab the difference in value between the two stops.
        Vector3 valueDifference = m_stops[i+1].Value - m_stops[i].Value;
        
        // Return the first stop's value + a weighted amount towards the value difference
        // depending on how "far" time is between the two time stops.
        time -= m_stops[i].Time;
        // Example: stops (0, A) and (2, B), time 0.5 gives A + 0.25 * (B - A). Two stops with
        // equal Time divide by zero here.
        return m_stops[i].Value + ((time / timeDifference) * valueDifference);
    }

    /// <summary>
    /// Stop order follows the array order; nothing sorts them, and a failing stop throws instead of
    /// returning false.
    /// </summary>
    public Boolean FromJSON(JSONArray json) {
        m_stops = new VectorGradientStop[json.Length];
        
        int index = 0;
        foreach( JSONValue value in json ) {
            VectorGradientStop stop = new VectorGradientStop();
            stop.FromJSON(json[index].Obj);
            m_stops[index] = stop;
            index++;
        }
        
        return true;
    }
    
    /// <summary>
    /// Any exception while reading stops returns false, leaving m_stops partly filled.
    /// </summary>
    public Boolean FromXML(XmlNode node) {
        try {
            XmlNodeList nodeList = node.SelectNodes("Stop");
            m_stops = new VectorGradientStop[nodeList.Count];
            
            int index = 0;
            foreach( XmlNode childNode in nodeList ) {
                VectorGradientStop stop = new VectorGradientStop();
                stop.FromXML(childNode);
                m_stops[index] = stop;
                index++;
            }
            
        } catch {
            return false;
        }
        
        return true;
    }
}
