/*
 * Builds fixed-width neighbour tables for meshes given either as Plankton half-edge meshes or as
 * Rhino meshes: three neighbouring faces per face and up to sixteen neighbouring vertices per
 * vertex, with -1 in unused slots. Rows are filled in Parallel.For loops in which each iteration
 * writes its own row, and the finished arrays are assigned to the struct fields only after the
 * loops end. Incremental updates treat indices at or past the old row count as appended vertices.
 * They copy the older rows and rebuild only the new rows and the rows of the new vertices'
 * neighbours. Small helpers give area-weighted vertex normals, a refined square root and closest
 * points on a plane.
 */
using System;
using Plankton;
using PlanktonGh;
using ILGPU;
using ILGPU.Runtime;
using ILGPU.Runtime.CPU;
using ILGPU.Runtime.Cuda;
using ILGPU.Runtime.OpenCL;
using ILGPU.Algorithms;
using Rhino.Geometry;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Grasshopper.Kernel.Types;
using Rhino.Geometry.Collections;
using System.Linq;

namespace PainterlyExpansion.PainterlyTypes
{
    /// <summary>
    /// Holds, for each face, the indices of up to three neighbouring faces in AdjacentFaces[face,
    /// slot], with -1 where a slot has no face.
    /// </summary>
    public struct AdjacentFaceTopology
    {
        public int[,] AdjacentFaces;

        public int[] Count;


        /// <summary>
        /// A struct constructor cannot use this inside a lambda, so rows are written to local
        /// arrays and assigned to the fields after the loop; each iteration writes only row i, so
        /// no locking is needed.
        /// </summary>
        public AdjacentFaceTopology(PlanktonMesh pMesh)
        {
            int[,] _AdjacentFaces = new int[pMesh.Faces.Count, 3];
            int[] _count = new int[pMesh.Faces.Count];

            Parallel.For(0, pMesh.Faces.Count, i =>
            {
                int[] fHalfedges = new int[3];
                // If GetHalfedges throws, the three halfedges are found by stepping NextHalfedge
                // twice from FirstHalfedge, which takes the face to be a triangle.
                try
                {
                    fHalfedges = pMesh.Faces.GetHalfedges(i);
                }
                catch(Exception)
                {
                    fHalfedges[0] = pMesh.Faces[i].FirstHalfedge;
                    fHalfedges[1] = pMesh.Halfedges[pMesh.Faces[i].FirstHalfedge].NextHalfedge;
                    fHalfedges[2] = pMesh.Halfedges[pMesh.Halfedges[pMesh.Faces[i].FirstHalfedge].NextHalfedge].NextHalfedge;
                }

                for (int j = 0; j < 3; j++)
                {
                    if (j < 3)
                    {
                        // A halfedge reported as boundary gets -1; otherwise the face on its
                        // paired halfedge is recorded, so slot j lines up with the face's j-th
                        // halfedge.
                        if (!pMesh.Halfedges.IsBoundary(fHalfedges[j]))
                        {
                            int pairedHalfedge = pMesh.Halfedges.GetPairHalfedge(fHalfedges[j]);
                            _AdjacentFaces[i, j] = pMesh.Halfedges[pairedHalfedge].AdjacentFace;
                        }
                        else
                        {
                            _AdjacentFaces[i, j] = -1;
                        }
                    }
                }
            });

            AdjacentFaces = _AdjacentFaces;
            Count = _count;
        }

        /// <summary>
        /// Rhino's AdjacentFaces list fills the first three slots and the rest are padded with -1.
        /// A face with four neighbours loses the fourth, and a face with one neighbour n gets n,
        /// -1, -1.
        /// </summary>
        public AdjacentFaceTopology(Mesh mesh)
        {
            int[,] _AdjacentFaces = new int[mesh.Faces.Count, 3];

            int[] _count = new int[mesh.Faces.Count];

            Parallel.For(0, mesh.Faces.Count, i =>
            {
                int[] adjacentFaces = mesh.Faces.AdjacentFaces(i);
                for (int j = 0; j < 3; j++)
                {
                    if (j < adjacentFaces.Length)
                    {
                        _AdjacentFaces[i, j] = adjacentFaces[j];
                    }
                    else
                    {
                        _AdjacentFaces[i, j] = -1;
                    }
                }
            });

            AdjacentFaces = _AdjacentFaces;
            Count = _count;
        }

        /// <summary>
        /// Builds a face table for a mesh whose faces at or past split are new. Rows below split
        /// are copied from inputFaces, and rows from split up are recomputed from halfedges. Any
        /// face in splitFaceMap not already recomputed is recomputed as well, which can overwrite a
        /// copied row. inputFaces needs at least split rows, and every splitFaceMap entry must be a
        /// valid face index.
        /// </summary>
        public static void ProcessPartialFaceTopology(PlanktonMesh pMesh, int[,] inputFaces, int[] splitFaceMap, int split, out int[,] _AdjacentFaces)
        {
            int[,] AdjacentFaces = new int[pMesh.Faces.Count, 3];

            Parallel.For(0, split, i =>
            {
                for (int j = 0; j < 3; j++)
                {
                    AdjacentFaces[i, j] = inputFaces[i, j];
                }
            });

            // Get N-Ring 1 Topology

            bool[] visited = new bool[pMesh.Faces.Count];

            // visited marks these rows so that the splitFaceMap pass below does not redo them.
            Parallel.For(split, pMesh.Faces.Count, i =>
            {
                int[] fHalfedges = pMesh.Faces.GetHalfedges(i);
                visited[i] = true;

                for (int j = 0; j < 3; j++)
                {
                    if (j < 3)
                    {
                        if (!pMesh.Halfedges.IsBoundary(fHalfedges[j]))
                        {
                            int pairedHalfedge = pMesh.Halfedges.GetPairHalfedge(fHalfedges[j]);
                            AdjacentFaces[i, j] = pMesh.Halfedges[pairedHalfedge].AdjacentFace;
                        }
                        else
                        {
                            AdjacentFaces[i, j] = -1;
                        }
                    }

                }
            });

            // Get N-Ring 2 Topology

            Parallel.For(0, splitFaceMap.Length, s =>
            {
                // Duplicate entries in splitFaceMap can both pass the visited check, because the
                // check and the set are not atomic; both then write the same row values.
                int i = splitFaceMap[s];

                if (!visited[i])
                {
                    visited[i] = true;
                    int[] fHalfedges = pMesh.Faces.GetHalfedges(i);

                    for (int j = 0; j < 3; j++)
                    {
                        if (j < 3)
                        {
                            if (!pMesh.Halfedges.IsBoundary(fHalfedges[j]))
                            {
                                int pairedHalfedge = pMesh.Halfedges.GetPairHalfedge(fHalfedges[j]);
                                AdjacentFaces[i, j] = pMesh.Halfedges[pairedHalfedge].AdjacentFace;
                            }
                            else
                            {
                                AdjacentFaces[i, j] = -1;
                            }
                        }

                    }
                }

            });

            _AdjacentFaces = AdjacentFaces;

        }

    }



    /// <summary>
    /// Stores up to sixteen neighbour vertex indices per vertex in ConnectedVertices[vertex, slot],
    /// padded with -1, with Count giving the neighbour count. prevVertexCount records how many rows
    /// were built, which the incremental UpdateTopology(PlanktonMesh) uses to tell old rows from
    /// appended ones.
    /// </summary>
    public struct VertexTopology
    {
        public int[,] ConnectedVertices;

        public int[] Count;

        public int prevVertexCount;

        /// <summary>
        /// Count keeps the full length returned by GetConnectedVertices while only the first
        /// sixteen neighbours are stored, so a vertex with 18 neighbours gets Count 18 and a row
        /// with no -1 in it.
        /// </summary>
        public VertexTopology(Mesh mesh)
        {

            int[,] _ConnectedVertices = new int[mesh.Vertices.Count, 16];

            int[] _Count = new int[mesh.Vertices.Count];

            int _prevVertexCount = mesh.Vertices.Count;

            Parallel.For(0, mesh.Vertices.Count, i =>
            {
                int[] connectedVertices = mesh.Vertices.GetConnectedVertices(i);
                int count = connectedVertices.Length;

                _Count[i] = count;

                for (int j = 0; j < 16; j++)
                {
                    if (j < count)
                    {
                        _ConnectedVertices[i, j] = connectedVertices[j];
                    }
                    else
                    {
                        _ConnectedVertices[i, j] = -1;
                    }
                }
            });

            ConnectedVertices = _ConnectedVertices;

            Count = _Count;

            prevVertexCount = _prevVertexCount;
        }

        /// <summary>
        /// Same layout as the Rhino constructor, built from Plankton's GetVertexNeighbours; Count
        /// is again the full neighbour count, even past sixteen.
        /// </summary>
        public VertexTopology(PlanktonMesh mesh)
        {

            int[,] _ConnectedVertices = new int[mesh.Vertices.Count, 16];

            int[]_Count = new int[mesh.Vertices.Count];

            int _prevVertexCount = mesh.Vertices.Count;

            Parallel.For(0, mesh.Vertices.Count, i =>
            {

                try
                {
                    int[] connectedVertices = mesh.Vertices.GetVertexNeighbours(i);
                    int count = connectedVertices.Length;
                    _Count[i] = count;

                    for (int j = 0; j < 16; j++)
                    {
                        if (j < count)
                        {
                            _ConnectedVertices[i, j] = connectedVertices[j];
                        }
                        else
                        {
                            _ConnectedVertices[i, j] = -1;
                        }
                    }

                }
                catch (Exception)
                {
                    // When GetVertexNeighbours throws, slot 0 gets -1 and Count stays 0, so
                    // readers that stop at the first -1 see no neighbours; the other slots stay 0.
                    _ConnectedVertices[i, 0] = -1;
                }

            });

            ConnectedVertices = _ConnectedVertices;
            Count = _Count;
            prevVertexCount = _prevVertexCount;

        }

        /// <summary>
        /// Rows below split are copied from originalTopo. When split equals the vertex count only
        /// the copy is made; when it exceeds the vertex count, the outputs are all zeros.
        /// </summary>
        public static void ProcessPartialTopology(PlanktonMesh pMesh, int[,] originalTopo, int split, out int[] _Count, out int[,] _ConnectedVertices)
        {
            // Results go into fresh arrays returned through the out parameters. Rows for vertices
            // at or past split, and rows of their neighbours, are rebuilt from the mesh, and the
            // remaining rows are copied. originalTopo needs at least split rows of sixteen
            // columns.
            int totalVertCount = pMesh.Vertices.Count;
            int[,] newConnectedVertices = new int[totalVertCount, 16];
            int[] Count = new int[pMesh.Vertices.Count];

            if (split <= pMesh.Vertices.Count)
            {
                Parallel.For(0, split, i =>
                {
                    if (split <= pMesh.Vertices.Count)
                    {
                        for (int j = 0; j < 16; j++)
                        {
                            newConnectedVertices[i, j] = originalTopo[i, j];

                            if (originalTopo[i, j] != -1)
                            {
                                // Ends as one past the last non -1 slot index, so a vertex with n
                                // neighbours gets n here. For example, 4 neighbours in slots
                                // 0..3 give 4.
                                Count[i] = j + 1;
                            }
                        }
                    }
                });

                // visited is shared by the next two loops, so a row rebuilt for a new vertex is
                // not rebuilt again when it turns up as a neighbour.
                bool[] visited = new bool[pMesh.Vertices.Count];

                // Calculate 1-Ring Topology for All New Verts

                Parallel.For(split, pMesh.Vertices.Count, i =>
                {
                    if (i < pMesh.Vertices.Count)
                    {

                        if (!visited[i])
                        {
                            visited[i] = true;
                            int[] connectedVertices = pMesh.Vertices.GetVertexNeighbours(i);
                            int count = connectedVertices.Length;

                            Count[i] = count;

                            for (int j = 0; j < 16; j++)
                            {
                                if (j < count)
                                {
                                    newConnectedVertices[i, j] = connectedVertices[j];
                                }
                                else
                                {
                                    newConnectedVertices[i, j] = -1;
                                }
                            }

                        }

                    }
                });

                // Each neighbour of a new vertex that was not rebuilt above is rebuilt here. The
                // check and the set of visited are not atomic, so a vertex may be rebuilt twice;
                // both passes write the same values.
                Parallel.For(split, pMesh.Vertices.Count, i =>
                {

                    // The walk stops at the first -1, or after sixteen slots when a row is full.
                    // Neighbours below split are rebuilt from the mesh, which replaces the rows
                    // copied from originalTopo.
                    for (int j = 0; j < 16; j++)
                    {

                        if (newConnectedVertices[i, j] == -1)
                        {
                            break;
                        }

                        int index = newConnectedVertices[i, j];

                        if (!visited[index])
                        {
                            visited[index] = true;
                            int[] connectedVertices = pMesh.Vertices.GetVertexNeighbours(index);
                            int count = connectedVertices.Length;

                            Count[index] = count;

                            for (int x = 0; x < 16; x++)
                            {
                                if (x < count)
                                {
                                    newConnectedVertices[index, x] = connectedVertices[x];
                                }
                                else
                                {
                                    newConnectedVertices[index, x] = -1;
                                }
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                });
            }

            _Count = Count;
            _ConnectedVertices = newConnectedVertices;
        }

        /// <summary>
        /// Rebuilds every row from scratch, as the Plankton constructor does, and resets
        /// prevVertexCount to the current vertex count so that a later incremental update starts
        /// from here. The lambda writes locals because a struct instance method cannot use this
        /// inside a lambda.
        /// </summary>
        public void UpdateTopology(PlanktonMesh mesh, bool toggle)
        {
            int[,] _ConnectedVertices = new int[mesh.Vertices.Count, 16];
            int[] _Count = new int[mesh.Vertices.Count];

            Parallel.For(0, mesh.Vertices.Count, i =>
            {
                try
                {
                    int[] connectedVertices = mesh.Vertices.GetVertexNeighbours(i);
                    int count = connectedVertices.Length;
                    _Count[i] = count;

                    for (int j = 0; j < 16; j++)
                    {
                        if (j < count)
                        {
                            _ConnectedVertices[i, j] = connectedVertices[j];
                        }
                        else
                        {
                            _ConnectedVertices[i, j] = -1;
                        }
                    }

                }
                catch (Exception)
                {
                    _ConnectedVertices[i, 0] = -1;
                }

            });

            ConnectedVertices = _ConnectedVertices;
            Count = _Count;
            prevVertexCount = mesh.Vertices.Count;

        }

        /// <summary>
        /// Runs sequentially: rows below prevVertexCount are copied, rows from prevVertexCount up
        /// are built, and every neighbour of an appended vertex is rebuilt. The mesh must not have
        /// fewer vertices than prevVertexCount, or the copy indexes past the new arrays. For
        /// example, with prevVertexCount 100 and one new vertex 100 joined to 5, 7 and 9, row 100
        /// is built, rows 5, 7 and 9 are rebuilt, and prevVertexCount becomes 101.
        /// </summary>
        public void UpdateTopology(PlanktonMesh pMesh)
        {
            int newVertexCount = pMesh.Vertices.Count;

            int[,] tempVertTopo = new int[newVertexCount, 16];
            int[] tempCount = new int[newVertexCount];

            for (int i = 0; i < prevVertexCount; i++)
            {
                for (int j = 0; j < 16; j++)
                {
                    tempVertTopo[i, j] = ConnectedVertices[i, j];
                }

                tempCount[i] = Count[i];
            }

            HashSet<int> affectedVertices = new HashSet<int>();

            // Calculate 1-Ring Topology for All New Verts

            for (int i = prevVertexCount; i < newVertexCount; i++)
            {
                int[] connectedVertices = pMesh.Vertices.GetVertexNeighbours(i);
                // Unlike in the constructors, Count is capped at sixteen here, so it matches the
                // number of stored slots.
                int count = Math.Min(connectedVertices.Length, 16);

                for (int j = 0; j < 16; j++)
                {
                    tempVertTopo[i, j] = (j < count) ? connectedVertices[j] : -1;

                    // The HashSet keeps each affected vertex once, even when several new vertices
                    // share it. New vertices that neighbour each other are added as well and are
                    // rebuilt a second time with the same result.
                    if (j < count) affectedVertices.Add(connectedVertices[j]);

                }

                tempCount[i] = count;
            }

            // Update 1-Ring Topolgy of Affected Verts

            foreach (var vertIndex in affectedVertices)
            {
                int[] connectedVertices = pMesh.Vertices.GetVertexNeighbours(vertIndex);
                int count = Math.Min(connectedVertices.Length, 16);

                for (int j = 0; j < 16; j++)
                {
                    tempVertTopo[vertIndex, j] = (j < count) ? connectedVertices[j] : -1;
                }

                tempCount[vertIndex] = count;
            }

            ConnectedVertices = tempVertTopo;
            Count = tempCount;
            prevVertexCount = newVertexCount;

        }


        /// <summary>
        /// Rows up to the old row count are copied, rows for appended vertices are built, and
        /// existing vertices neighbouring an appended vertex are rebuilt. Count is not
        /// capped here.
        /// </summary>
        public void UpdateTopology(Mesh pMesh)
        {
            // The old row count is taken from ConnectedVertices.GetLength(0), not from
            // prevVertexCount, so the arrays must already exist; a default struct has null arrays
            // here. The mesh's vertex count must not drop below that row count.
            int[,] tempVertTopo = new int[pMesh.Vertices.Count, 16];

            // Instance fields are copied into locals because a lambda in a struct instance method
            // cannot capture this.
            int[,] _ConnectedVertices = this.ConnectedVertices;

            int[] tempCount = new int[pMesh.Vertices.Count];

            int[] _Count = this.Count;

            Parallel.For(0, _ConnectedVertices.GetLength(0), i =>
            {
                for (int j = 0; j < 16; j++)
                {
                    tempVertTopo[i, j] = _ConnectedVertices[i, j];
                }
                tempCount[i] = _Count[i];
            });

            // Rows for the appended vertices are built here; each iteration writes only its own
            // row and Count entry.
            Parallel.For(_ConnectedVertices.GetLength(0), pMesh.Vertices.Count, i =>
            {
                int[] connectedVertices = pMesh.Vertices.GetConnectedVertices(i);
                int count = connectedVertices.Length;

                tempCount[i] = count;
                for (int j = 0; j < 16; j++)
                {
                    if (j < count)
                    {
                        tempVertTopo[i, j] = connectedVertices[j];
                    }
                    else
                    {
                        tempVertTopo[i, j] = -1;
                    }
                }
            });

            HashSet<int> affectedVertices = new HashSet<int>();
            for (int i = _ConnectedVertices.GetLength(0); i < pMesh.Vertices.Count; i++)
            {
                foreach (int v in pMesh.Vertices.GetConnectedVertices(i))
                {
                    // Only existing vertices are collected, because appended neighbours already
                    // received fresh rows in the loop above.
                    if (v < _ConnectedVertices.GetLength(0)) affectedVertices.Add(v);
                }
            }

            foreach (int v in affectedVertices)
            {
                int[] connectedVertices = pMesh.Vertices.GetConnectedVertices(v);
                tempCount[v] = connectedVertices.Length;
                for (int j = 0; j < 16; j++)
                {
                    tempVertTopo[v, j] = (j < connectedVertices.Length) ? connectedVertices[j] : -1;
                }
            }

            ConnectedVertices = tempVertTopo;
            Count = tempCount;
            prevVertexCount = pMesh.Vertices.Count;
        }


    }

    /// <summary>
    /// Holds only static geometry helpers for Plankton meshes.
    /// </summary>
    public struct PlanktonExtensions
    {
        /// <summary>
        /// Sums each adjacent face's unit normal scaled by its area, then normalizes the sum. For
        /// example, a face of area 2 with normal (0,0,1) and a face of area 1 with normal (1,0,0)
        /// give (1,0,2), which normalizes to about (0.447, 0, 0.894). Entries of -1 and indices
        /// greater than the face count are skipped.
        /// </summary>
        public static Vector3 CalculateVertexNormal(PlanktonMesh mesh, int vertexIndex)
        {
            Vector3 normalSum = new Vector3(0, 0, 0);
            int[] adjacentFaces = mesh.Vertices.GetVertexFaces(vertexIndex).ToArray();

            foreach (var faceIndex in adjacentFaces)
            {
                if (faceIndex > mesh.Faces.Count)
                {
                    continue;
                }

                if (faceIndex != -1)
                {
                    Vector3 normal = CalculateFaceNormal(mesh, faceIndex);
                    float area = CalculateFaceArea(mesh, faceIndex);
                    normalSum += normal * area;
                }
            }

            return Vector3.Normalize(normalSum);
        }

        /// <summary>
        /// Uses only the first three face vertices, so a quad's normal comes from its first
        /// triangle. Faces with fewer than three vertices give the zero vector, which adds nothing
        /// to the vertex sum.
        /// </summary>
        private static Vector3 CalculateFaceNormal(PlanktonMesh mesh, int faceIndex)
        {
            int[] faceVertices = mesh.Faces.GetFaceVertices(faceIndex);
            if (faceVertices.Length < 3)
            {
                return new Vector3(0, 0, 0);
            }

            PlanktonVertex v0 = mesh.Vertices[faceVertices[0]];
            PlanktonVertex v1 = mesh.Vertices[faceVertices[1]];
            PlanktonVertex v2 = mesh.Vertices[faceVertices[2]];

            Vector3 vector0 = new Vector3(RhinoSupport.ToPoint3f(v0));
            Vector3 vector1 = new Vector3(RhinoSupport.ToPoint3f(v1));
            Vector3 vector2 = new Vector3(RhinoSupport.ToPoint3f(v2));

            // The winding order of the first three vertices sets the direction of the cross
            // product, and so of the normal.
            Vector3 edge1 = vector1 - vector0;
            Vector3 edge2 = vector2 - vector0;

            return Vector3.Normalize(Vector3.Cross(edge1, edge2));
        }

        /// <summary>
        /// The result is half the cross-product length of the first two edges, which is the area of
        /// the triangle on the first three vertices. For (0,0,0), (2,0,0) and (0,2,0) the cross
        /// product is (0,0,4), giving an area of 2.
        /// </summary>
        private static float CalculateFaceArea(PlanktonMesh mesh, int faceIndex)
        {
            int[] faceVertices = mesh.Faces.GetFaceVertices(faceIndex);
            if (faceVertices.Length < 3)
            {
                return 0;
            }

            PlanktonVertex v0 = mesh.Vertices[faceVertices[0]];
            PlanktonVertex v1 = mesh.Vertices[faceVertices[1]];
            PlanktonVertex v2 = mesh.Vertices[faceVertices[2]];

            Vector3 vector0 = new Vector3(RhinoSupport.ToPoint3f(v0));
            Vector3 vector1 = new Vector3(RhinoSupport.ToPoint3f(v1));
            Vector3 vector2 = new Vector3(RhinoSupport.ToPoint3f(v2));

            Vector3 edge1 = vector1 - vector0;
            Vector3 edge2 = vector2 - vector0;

            return Vector3.Cross(edge1, edge2).Length / 2.0f;
        }
    }

    public struct MathGPU
    {
        /// <summary>
        /// Up to five Newton steps refining XMath.Sqrt(x). For x = 0 the steps are skipped and 0 is
        /// returned.
        /// </summary>
        public static float Sqrt(float x)
        {
            // Leveraging Newton's Method
            float guess = XMath.Sqrt(x);
            // Each step sets guess to (guess + x / guess) / 2; for x = 2, a guess of 1.5 becomes
            // (1.5 + 1.3333) / 2 = 1.41667. The guess > 0 test keeps a zero guess from dividing by
            // zero. A NaN guess, as for negative x, also fails the test and is returned unchanged.
            int i = 0;
            while (guess > 0f && i++ < 5)
            {
                guess = 0.5f * (guess + x / guess);

            }

            return guess;
        }

    }

    /// <summary>
    /// A plane stored as an origin and a unit normal.
    /// </summary>
    public struct PlaneGPU
    {
        public Vector3 Origin;
        public Vector3 Normal;

        public PlaneGPU(Vector3 _Origin, Vector3 _Normal)
        {
            Origin = _Origin;
            // The normal is normalized here because ClosestPoint's dot product is a true distance
            // only for a unit normal. A value assigned directly to the public Normal field skips
            // this step.
            Normal = Vector3.Normalize(_Normal);
        }

        public Vector3 ClosestPoint(Vector3 point)
        {
            // Takes the signed distance from the plane, then moves the point back along the normal
            // by that distance. With origin (0,0,0), normal (0,0,1) and point (1,2,5), the
            // distance is 5 and the result is (1,2,0).
            float distance = Vector3.Dot(point - Origin, Normal);
            return point - Normal * distance;
        }
    }

}
