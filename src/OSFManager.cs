/*
 * Pools OSF effects by resource path. Each path maps to a list of instances made from one template
 * prefab and initialised with that path. Cache creates instances ahead of time, and Play or
 * PlayInWorldPosition take the first ready instance, creating one on demand unless create is
 * false. A path must be cached at least once first, because Play returns null for unknown paths.
 * Stop sends every playing instance back to READY.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class OSFManager : MonoBehaviour
{
    public GameObject m_osfTemplatePrefab = null;
	private Dictionary<string, List<OSF> > m_osfs = null;

    public void Awake()
    {
        m_osfs = new Dictionary<string, List<OSF> >();
    }

    public void Stop()
    {
        foreach (List<OSF> listOsf in m_osfs.Values)
        {
            foreach (OSF osf in listOsf)
            {
                osf.Stop();
            }
        }
    }

    /// <summary>
    /// A maxInstances of zero or less adds exactly one instance on every call, while a positive
    /// value tops the list up to that count. For example, with 2 cached, Cache(path, 5) creates 3
    /// more and Cache(path, 1) creates none.
    /// </summary>
    public void Cache(string path, int maxInstances = 0)
    {
        if (!m_osfs.ContainsKey(path))
        {
            m_osfs[path] = new List<OSF>();
        }

        if (maxInstances <= 0)
        {
            CacheOSFs(path, 1);
        }
        else if (m_osfs[path].Count < maxInstances)
        {
            CacheOSFs(path, maxInstances - m_osfs[path].Count);
        }
    }

    public OSF Play(string path, Vector3 pos = default(Vector3), float rotationAngle = 0.0f, Transform attach = null, string text = "", bool create = true)
    {
        // An unknown path returns null even when create is true; only Cache adds keys.
        if (path == string.Empty || !m_osfs.ContainsKey(path))
        {
            return null;
        }
                
        OSF osf = GetFreeOSF(path, create);
        if (osf != null)
        {
            osf.Play(pos, rotationAngle, attach, text);
        }

        return osf;
    }

    public OSF PlayInWorldPosition(string path, Vector3 pos, float rotationAngle = 0.0f, Transform attach = null, string text = "", bool create = true)
    {
        if (path == string.Empty || !m_osfs.ContainsKey(path))
        {
            return null;
        }

        OSF osf = GetFreeOSF(path, create);
        if (osf != null)
        {
            osf.PlayInWorldPosition(pos, rotationAngle, attach, text);
        }

        return osf;
    }

    private OSF GetFreeOSF(string path, bool create = true)
    {
        OSF freeOSF = null;
        // Scans in creation order, and the first ready instance wins.
        foreach (OSF osf in m_osfs[path])
        {
            if (osf.ready)
            {
                freeOSF = osf;
                break;
            }
        }

        if (freeOSF == null)
        {
            if (create)
            {
                // When no instance is ready, each play adds one more, so the list grows with the
                // number of effects playing at the same time.
                GameObject newOSF = Instantiate(m_osfTemplatePrefab) as GameObject;
                newOSF.transform.parent = transform;
                newOSF.transform.localPosition = Vector3.zero;
                newOSF.transform.localScale = Vector3.one;

                freeOSF = newOSF.GetComponent<OSF>();
                freeOSF.Init(path);
                m_osfs[path].Add(freeOSF);
            }
            else
            {
                return null;
            }
        }
        
        return freeOSF;
    }

    /// <summary>
    /// Each new instance is READY and inactive once Init returns.
    /// </summary>
    private void CacheOSFs(string path, int count)
    {
        for (int i = 0; i < count; ++i)
        {
            GameObject newOSF = Instantiate(m_osfTemplatePrefab) as GameObject;
            newOSF.transform.parent = transform;
            newOSF.transform.localPosition = Vector3.zero;
            newOSF.transform.localScale = Vector3.one;

            OSF freeOSF = newOSF.GetComponent<OSF>();
            freeOSF.Init(path);
            m_osfs[path].Add(freeOSF);
        }
    }
}
