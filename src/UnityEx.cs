using UnityEngine;

/// <summary>
/// Extensions to target-specific Unity library enties
/// </summary>
public static class UnityEx {
    /// <summary>
    /// Returns a pointer to a component in a child object of a root gameObject.
    /// </summary>
    /// <typeparam name="T">Type of Component to search for</typeparam>
    /// <param name="root">Root game object to search for a child of type T on</param>
    /// <param name="child">Child game object of type T to find</param>
	public static T FindComponentInChild<T>(this GameObject root, string child) where T : Component {
        // FindChild matches a direct child name or a slash-separated path. It does not search
        // deeper descendants by bare name.
        Transform t = root.transform.FindChild(child);

        // if we can't find the object, return null
        if (!t)
            return null;
		// Also null when the child exists but has no T component.
		return t.GetComponent<T>();
	}
}
