using System.Xml;
using UnityEngine;

public static partial class XMLParser {
    #region Public API
    /// <summary>
    /// Reads "x,y,z" split on MULTI_VALUE_DELIMITER. False, with a zero result, when the attribute
    /// is missing or does not hold three numbers.
    /// </summary>
    public static bool GetVector3(XmlNode node, string attributeName, out Vector3 result) {
        result = Vector3.zero;
        float[] values;
        if (!GetFloats(node, attributeName, 3, out values)) return false;
        result = new Vector3(values[0], values[1], values[2]);
        return true;
    }

    /// <summary>
    /// Reads "x,y" split on MULTI_VALUE_DELIMITER. False, with a zero result, when the attribute is
    /// missing or does not hold two numbers.
    /// </summary>
    public static bool GetVector2(XmlNode node, string attributeName, out Vector2 result) {
        result = Vector2.zero;
        float[] values;
        if (!GetFloats(node, attributeName, 2, out values)) return false;
        result = new Vector2(values[0], values[1]);
        return true;
    }
    #endregion

    private static bool GetFloats(XmlNode node, string attributeName, int count, out float[] result) {
        result = null;
        try {
            XmlAttribute attrib = node.Attributes[attributeName];
            string[] parts = attrib.InnerText.Split(MULTI_VALUE_DELIMITER);
            if (parts.Length != count) return false;
            result = new float[count];
            for (int i = 0; i < count; i++) {
                result[i] = System.Single.Parse(parts[i], System.Globalization.CultureInfo.InvariantCulture);
            }
        } catch {
            result = null;
            return false;
        }
        return true;
    }
}
