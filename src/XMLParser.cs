/*
 * Reads typed values from named attributes of an XmlNode. Each getter returns true on success. On
 * failure it returns false and leaves zero, false or an empty string, or defaultValue in the
 * overloads that take one. A missing attribute fails because the indexer yields null and reading
 * its InnerText throws. Any other exception, including a parse error or a null node, is caught the
 * same way.
 */
using System.Xml;
using UnityEngine;

public static partial class XMLParser {
    public const char MULTI_VALUE_DELIMITER = ',';

    #region Public API
    /// <summary>
    /// The default overloads still report false even though result then holds a usable value, so
    /// callers can tell a fallback from a real read.
    /// </summary>
    public static bool GetVector3(XmlNode node, string attributeName, out Vector3 result, Vector3 defaultValue) {
        if (GetVector3(node, attributeName, out result)) return true;
        else {
            result = defaultValue;
            return false;
        }
    }

    public static bool GetVector2(XmlNode node, string attributeName, out Vector2 result, Vector2 defaultValue) {
        if (GetVector2(node, attributeName, out result)) return true;
        else {
            result = defaultValue;
            return false;
        }
    }

    public static bool GetFloat(XmlNode node, string attributeName, out float result) {
        result = 0;
        try {
            XmlAttribute attrib = node.Attributes[attributeName];
            // Data is written with a dot decimal, whatever the machine's culture. Empty, malformed
            // or out-of-range text ends as false.
            result = System.Single.Parse(attrib.InnerText, System.Globalization.CultureInfo.InvariantCulture);
        } catch {
            return false;
        }
        return true;
    }

    public static bool GetFloat(XmlNode node, string attributeName, out float result, float defaultValue) {
        if (GetFloat(node, attributeName, out result)) return true;
        else {
            result = defaultValue;
            return false;
        }
    }

    public static bool GetInt(XmlNode node, string attributeName, out int result) {
        result = 0;
        try {
            XmlAttribute attrib = node.Attributes[attributeName];
            // Unlike GetFloat, this parses with the current culture, and text such as "1.5" or a
            // value beyond the int range fails.
            result = System.Int32.Parse(attrib.InnerText);
        } catch {
            return false;
        }
        return true;
    }

    public static bool GetInt(XmlNode node, string attributeName, out int result, int defaultValue) {
        if (GetInt(node, attributeName, out result)) return true;
        else {
            result = defaultValue;
            return false;
        }
    }

    public static bool GetBool(XmlNode node, string attributeName, out bool result) {
        result = false;
        try {
            XmlAttribute attrib = node.Attributes[attributeName];
            // Case is ignored; any other text, including "no" or an empty value, sets false yet
            // still returns true.
            switch (attrib.InnerText.ToLower()) {
                case "yes":
                case "y":
                case "true":
                    result = true;
                    break;
            }
        } catch {
            return false;
        }
        return true;
    }

    /// <summary>
    /// As a result, defaultValue applies only when the attribute cannot be read, never when it
    /// holds an unrecognized word.
    /// </summary>
    public static bool GetBool(XmlNode node, string attributeName, out bool result, bool defaultValue) {
        if (GetBool(node, attributeName, out result)) return true;
        else {
            result = defaultValue;
            return false;
        }
    }

    // This allows access to strings in the XML.
    public static bool GetString(XmlNode node, string attributeName, out string result) {
        result = string.Empty;

        try {
            XmlAttribute attrib = node.Attributes[attributeName];
            // An attribute that is present but empty succeeds with an empty string.
            result = attrib.InnerText;
        } catch {
            return false;
        }
        return true;
    }

    public static bool GetString(XmlNode node, string attributeName, out string result, string defaultValue) {
        if (GetString(node, attributeName, out result)) return true;
        else {
            result = defaultValue;
            return false;
        }
    }
    #endregion
}
