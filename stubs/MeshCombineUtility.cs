// Stand-in for the engine's standard asset MeshCombineUtility, as CombineChildren uses it.
using UnityEngine;

public class MeshCombineUtility
{
    public struct MeshInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    /// <summary>One mesh holding every instance's vertices, moved by its matrix, in order; strips are not built.</summary>
    public static Mesh Combine(MeshInstance[] combines, bool generateStrips)
    {
        int count = 0;
        foreach (MeshInstance combine in combines)
        {
            if (combine.mesh != null) count += combine.mesh.vertices.Length;
        }
        Vector3[] vertices = new Vector3[count];
        int offset = 0;
        foreach (MeshInstance combine in combines)
        {
            if (combine.mesh == null) continue;
            foreach (Vector3 v in combine.mesh.vertices) vertices[offset++] = combine.transform.MultiplyPoint3x4(v);
        }
        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.subMeshCount = 1;
        return mesh;
    }
}
