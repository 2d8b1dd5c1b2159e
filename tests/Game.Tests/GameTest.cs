using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh engine, fresh game statics (events, singletons, caches) and a
/// profile file of its own. A script exception that the engine only logged fails the test.
/// </summary>
public abstract class GameTest : IDisposable
{
    private readonly string m_prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");

    protected GameTest()
    {
        Host.Reset();
        ResetStatics();
        Host.PrefsPath = m_prefs;
    }

    public virtual void Dispose()
    {
        Exception[] errors = Host.Exceptions.ToArray();
        Host.Reset();
        ResetStatics();
        File.Delete(m_prefs);
        Assert.Empty(errors);
    }

    /// <summary>Quits and starts again: everything is reset but the PlayerPrefs file.</summary>
    protected void Restart()
    {
        Assert.Empty(Host.Exceptions);
        Host.Reset();
        ResetStatics();
        Host.PrefsPath = m_prefs;
    }

    private static List<KeyValuePair<FieldInfo, object>> s_initial;

    /// <summary>Puts every static field of the game assembly back to its first value; collections are emptied.</summary>
    private static void ResetStatics()
    {
        bool first = s_initial == null;
        if (first)
        {
            s_initial = new List<KeyValuePair<FieldInfo, object>>();
            foreach (Type type in typeof(XMLParser).Assembly.GetTypes())
            {
                if (type.IsGenericTypeDefinition) continue;
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsLiteral) s_initial.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
                }
            }
        }
        foreach (KeyValuePair<FieldInfo, object> initial in s_initial)
        {
            object value = initial.Value;
            MethodInfo clear = value == null || value is Array ? null : value.GetType().GetMethod("Clear", Type.EmptyTypes);
            if (clear != null && !first) clear.Invoke(value, null);
            if (!initial.Key.IsInitOnly) initial.Key.SetValue(null, value);
        }
    }

    /// <summary>A new scene object under the parent, or a root when parent is null.</summary>
    protected static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        return go;
    }
}
