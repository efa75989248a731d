// Stand-in for PlanktonGh: conversions between Rhino meshes and Plankton meshes.
using System.Linq;
using Plankton;
using Rhino.Geometry;

namespace PlanktonGh
{
    public static class RhinoSupport
    {
        /// <summary>
        /// One Plankton vertex per mesh vertex, in the same order, and one face per mesh face, so the
        /// indices of both meshes stay interchangeable.
        /// </summary>
        public static PlanktonMesh ToPlanktonMesh(this Mesh source)
        {
            var pMesh = new PlanktonMesh();
            for (int i = 0; i < source.Vertices.Count; i++)
            {
                Point3f p = source.Vertices[i];
                pMesh.Vertices.Add(p.X, p.Y, p.Z);
            }
            pMesh.AddFaces(Enumerable.Range(0, source.Faces.Count).Select(f =>
            {
                MeshFace face = source.Faces[f];
                return face.IsQuad ? new[] { face.A, face.B, face.C, face.D } : new[] { face.A, face.B, face.C };
            }));
            return pMesh;
        }

        public static Point3d ToPoint3d(this PlanktonVertex vertex) => new Point3d(vertex.X, vertex.Y, vertex.Z);

        public static Point3f ToPoint3f(this PlanktonVertex vertex) => new Point3f(vertex.X, vertex.Y, vertex.Z);

        public static bool SetVertex(this PlanktonVertexList vertices, int index, Point3d position) =>
            vertices.SetVertex(index, (float)position.X, (float)position.Y, (float)position.Z);

        public static bool MoveVertex(this PlanktonVertexList vertices, int index, Vector3d move) =>
            vertices.MoveVertex(index, (float)move.X, (float)move.Y, (float)move.Z);
    }
}

// Namespaces the component imports without using any of their types.
namespace Plankton.GH.Bases { internal static class NamespaceMarker { } }
namespace Plankton.Core { internal static class NamespaceMarker { } }
