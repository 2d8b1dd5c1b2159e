// Stand-in for the NGUI library, written from the game's calls: the static helpers.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    /// <summary>Volume of interface sounds; about 0 means they are not played.</summary>
    public static float soundVolume = 1f;

    /// <summary>Every clip PlaySound played, in order (for the tests; clear it as needed).</summary>
    public static readonly List<AudioClip> playedSounds = new List<AudioClip>();

    private static AudioSource s_source;

    /// <summary>Plays the clip once on the interface's sound source; null when nothing was played.</summary>
    public static AudioSource PlaySound(AudioClip clip)
    {
        if (clip == null || soundVolume < 0.01f) return null;
        playedSounds.Add(clip);
        if (s_source == null)
        {
            GameObject go = new GameObject("NGUITools Sound");
            s_source = go.AddComponent<AudioSource>();
        }
        s_source.volume = soundVolume;
        s_source.PlayOneShot(clip);
        return s_source;
    }

    /// <summary>A copy of the prefab under the parent, at its origin, unrotated, at scale 1, on its layer.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
        Transform t = go.transform;
        if (parent != null)
        {
            t.parent = parent.transform;
            go.layer = parent.layer;
        }
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        return go;
    }

    /// <summary>The first enabled, active camera whose object is on the layer, or null.</summary>
    public static Camera FindCameraForLayer(int layer)
    {
        foreach (Camera cam in (Camera[])UnityEngine.Object.FindObjectsOfType(typeof(Camera)))
        {
            if (cam.enabled && cam.gameObject.layer == layer) return cam;
        }
        return null;
    }

    /// <summary>
    /// As NGUI under Unity 4: on turns the object on, and its children (by the same rule) only when
    /// none of them is active; off turns the object alone off.
    /// </summary>
    public static void SetActive(GameObject go, bool state)
    {
        if (go == null) return;
        if (state) Activate(go.transform);
        else go.SetActive(false);
    }

    private static void Activate(Transform t)
    {
        t.gameObject.SetActive(true);
        for (int i = 0; i < t.childCount; i++)
        {
            if (t.GetChild(i).gameObject.activeSelf) return;
        }
        for (int i = 0; i < t.childCount; i++) Activate(t.GetChild(i));
    }
}
