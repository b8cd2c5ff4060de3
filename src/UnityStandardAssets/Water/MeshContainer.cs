/*
 * Keeps a mesh's vertex and normal arrays to edit as plain arrays, which are written back to the
 * mesh by calling Update.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
    public class MeshContainer
    {
        public Mesh mesh;
        public Vector3[] vertices;
        public Vector3[] normals;

        public MeshContainer (Mesh m)
        {
            mesh = m;
            vertices = m.vertices;
            normals = m.normals;
        }

        /// <summary>
        /// Edits to vertices or normals reach the mesh only when this runs.
        /// </summary>
        public void Update()
        {
            mesh.vertices = vertices;
            mesh.normals = normals;
        }
    }
}
