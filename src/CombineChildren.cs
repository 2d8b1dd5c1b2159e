using UnityEngine;
using System.Collections;

/// <summary>
/// Attach this script as a parent of some game objects.
/// The script will combine the meshes of all childrens to one single mesh and
/// it will copy their combined material to containing object.
///
/// This is useful for optimization since it will give you less draw calls
/// </summary>

[AddComponentMenu("Mesh/Combine Children")]
public class CombineChildren : MonoBehaviour {
    public bool generateTriangleStrips = true;

	// Use this for initialization
	void Start () {
		// Includes this object's own MeshFilter and only active children.
		MeshFilter[] filters = GetComponentsInChildren<MeshFilter>();
		Matrix4x4 myTransform = transform.worldToLocalMatrix;
		// Keyed by material, so children sharing a material end up in one combined mesh.
		Hashtable materialToMesh = new Hashtable();
		
		for ( int i = 0 ; i < filters.Length ; i++) {
			MeshFilter filter = filters[i];
			Renderer curRenderer = filters[i].renderer;
			MeshCombineUtility.MeshInstance instance = new MeshCombineUtility.MeshInstance ();
			instance.mesh = filter.sharedMesh;
			// Skipped: no renderer, a disabled renderer, or no shared mesh.
			if (curRenderer != null && curRenderer.enabled && instance.mesh != null) {
				// Child-to-world followed by world-to-this-object puts every mesh in this object's
				// local space.
				instance.transform = myTransform * filter.transform.localToWorldMatrix;
				
				Material[] materials = curRenderer.sharedMaterials;
				for (int m=0;m<materials.Length;m++) {
					// Materials beyond the submesh count reuse the last submesh.
					instance.subMeshIndex = System.Math.Min(m, instance.mesh.subMeshCount - 1);
					
					ArrayList objects = (ArrayList)materialToMesh[materials[m]];
					if (objects != null) {
						objects.Add(instance);
					}
					else {
						objects = new ArrayList ();
						objects.Add(instance);
						materialToMesh.Add(materials[m], objects);				
					}
				}

				// Sources are hidden, not destroyed, so their colliders and scripts stay active.
				curRenderer.enabled = false;
			}
		}
			
		// No qualifying children leaves the table empty, and nothing is created.
		foreach (DictionaryEntry de in materialToMesh) {
			ArrayList elements = (ArrayList)de.Value;
			MeshCombineUtility.MeshInstance[] instances = (MeshCombineUtility.MeshInstance[])elements.ToArray(typeof(MeshCombineUtility.MeshInstance));
			
			// We have a maximum of one material, so just attach the mesh to our own game object
			if (materialToMesh.Count == 1) {
				// Make sure we have a mesh filter & renderer

				if (GetComponent(typeof(MeshFilter)) == null)
					gameObject.AddComponent(typeof(MeshFilter));

				if (!GetComponent("MeshRenderer"))
					gameObject.AddComponent("MeshRenderer");
				
				MeshFilter filter = (MeshFilter)GetComponent(typeof(MeshFilter));
                filter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
                renderer.material = (Material)de.Key;
				renderer.enabled = true;	       
			}
			// We have multiple materials to take care of, build one mesh / gameobject for each material
			// and parent it to this object
			else {
				// With an identity local transform, vertices already in this object's space land
				// in place.
				GameObject go = new GameObject("Combined mesh");
				go.transform.parent = transform;
			    go.transform.localScale = Vector3.one;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localPosition = Vector3.zero;
				go.AddComponent(typeof(MeshFilter));
				go.AddComponent("MeshRenderer");
				go.renderer.material = (Material)de.Key;
				MeshFilter filter = (MeshFilter)go.GetComponent(typeof(MeshFilter));
				filter.mesh = MeshCombineUtility.Combine(instances, generateTriangleStrips);
			}
		}
	}
}
