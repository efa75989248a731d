/*
 * Flattens Rhino and Plankton mesh connectivity into plain index arrays for per-element parallel
 * work: three vertices per face, up to 16 faces per vertex padded with -1, two faces and two
 * vertices per edge, and half-edge index records. Each builder allocates a fresh array and fills
 * it in a Parallel.For where every iteration writes only its own row, then hands the array back
 * through fields, out or ref after the loop. The partial variants rebuild after the mesh changes:
 * they copy rows below a split index from the previous arrays, recompute rows at or above it, and
 * also recompute a listed set of lower indices. GetActiveEdges reads the edge-vertex pairs with a
 * per-vertex activity value to pick the edges to update.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plankton;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;

namespace PainterlyExpansion.PainterlyTypes
{

    /// <summary>
    /// Mesh Topology Information - Structure of Arrays.
    /// </summary>
    #region Mesh Topology

    public struct MeshTopology
    {
        public VertexFaceTopology vertexFaceTopology;
        public AdjacentFaceTopology adjacentFaceTopology;
        public FaceVertices faceVertices;
        public VertexTopology vertexTopology;

        /// <summary>
        /// Builds all four tables from the same Rhino mesh. MeshTopology is a struct, so call this
        /// on the stored variable itself, because calling it on a copy leaves the original's fields
        /// unset.
        /// </summary>
        public void CreateMeshTopology(Mesh mesh)
        {
            vertexFaceTopology = new VertexFaceTopology(mesh);
            adjacentFaceTopology = new AdjacentFaceTopology(mesh);
            faceVertices = new FaceVertices(mesh);
            vertexTopology = new VertexTopology(mesh);
        }
    }

    /// <summary>
    /// Half-edge record made of four int indices into the half-edge, vertex and face arrays, so it
    /// holds no object references.
    /// </summary>
    public struct HalfEdgeGPU 
    {
        public int NextHalfEdge;
        public int PrevHalfEdge;
        public int StartVertex;
        public int AdjacentFace;

        /// <summary>
        /// Copies the four connectivity indices of a Plankton half-edge as plain ints, so later
        /// edits to the Plankton mesh do not reach this record.
        /// </summary>
        public HalfEdgeGPU(PlanktonHalfedge halfEdge)
        {
            NextHalfEdge = halfEdge.NextHalfedge;
            PrevHalfEdge = halfEdge.PrevHalfedge;
            StartVertex = halfEdge.StartVertex;
            AdjacentFace = halfEdge.AdjacentFace;
        }

        /// <summary>
        /// Constructor of Halfedge structure from an already existing one.
        /// </summary>
        public HalfEdgeGPU(int nextHalfEdge, int prevHalfEdge, int startVertex, int adjacentFace)
        {
            NextHalfEdge = nextHalfEdge;
            PrevHalfEdge = prevHalfEdge;
            StartVertex = startVertex;
            AdjacentFace = adjacentFace;
        }
    }

    public struct EdgeTopology
    {
        /// <summary>
        /// Fills one row per topology edge: topoFaces gets the two faces sharing the edge and
        /// topoVerts gets its two end vertices. An edge with any other face count, or one whose
        /// lookup throws, gets -1 in both face columns while its topoVerts row stays 0, so check
        /// topoFaces before reading topoVerts.
        /// </summary>
        public static void ConstructEdgeTopology(ref int[,] topoFaces, ref int[,] topoVerts, Mesh mesh)
        {
            int[,] _topoFaces = new int[mesh.TopologyEdges.Count, 2];
            int[,] _topoVerts = new int[mesh.TopologyEdges.Count, 2];
            // Each iteration writes only row i, so the shared arrays need no lock, and the ref
            // parameters are replaced only after the whole loop finishes.
            Parallel.For(0, mesh.TopologyEdges.Count, i =>
            {
                try
                {
                    int[] adjacentFaces = mesh.TopologyEdges.GetConnectedFaces(i);
                    IndexPair adjacentVerts = mesh.TopologyEdges.GetTopologyVertices(i);
                    if (adjacentFaces.Length == 2)
                    {
                        _topoFaces[i, 0] = adjacentFaces[0];
                        _topoFaces[i, 1] = adjacentFaces[1];
                        _topoVerts[i, 0] = adjacentVerts.I;
                        _topoVerts[i, 1] = adjacentVerts.J;
                    }
                    else
                    {
                        _topoFaces[i, 0] = -1;
                        _topoFaces[i, 1] = -1;
                    }

                }
                catch (Exception)
                {
                    _topoFaces[i, 0] = -1;
                    _topoFaces[i, 1] = -1;
                }
            }); // end parallel.for

            topoFaces = _topoFaces;
            topoVerts = _topoVerts;
        }

        /// <summary>
        /// Check which edges are active and need to be updated.
        /// An edge is deemed active if one of the vertices of the edge is active
        /// </summary>
        public static List<int> GetActiveEdges(int[,] topoVerts, List<float> activeRange, List<int> searchList, int edgeCount, int vertCount)
        {
            // Splits the edges into 32 contiguous blocks, one per task, and each task appends to
            // its own list so no lock is needed.
            int numThreads = 32;
            List<int>[] localEdgeBuckets = new List<int>[numThreads];
            for(int i=0; i<numThreads; i++)
            {
                localEdgeBuckets[i] = new List<int>();
            }
            Parallel.For(0, numThreads, t =>
            {
                // Multiplying before dividing makes the blocks meet exactly. With edgeCount 100,
                // block 0 is [0,3), block 1 is [3,6) and block 31 ends at 100, so each edge is
                // checked once.
                int start = t * edgeCount / numThreads;
                int end = (t + 1) * edgeCount / numThreads;
                var current = localEdgeBuckets[t];
                for (int i = start; i < end; i++)
                {
                    // An edge is active when either of its end vertices has an activeRange value
                    // above zero.
                    if (activeRange[topoVerts[i, 0]] > 0 || activeRange[topoVerts[i, 1]] > 0)
                    {
                        current.Add(i);
                    }
                }
            });
            
            // The buckets are joined in block order, so the returned edge indices are in ascending
            // order.
            List<int> activeEdges = new List<int>();
            for(int i=0; i<numThreads; i++)
            {
                activeEdges.AddRange(localEdgeBuckets[i]);
            }

            return activeEdges;
        }
    }

    /// <summary>
    /// One row of three vertex indices per face, so every face is read as a triangle.
    /// </summary>
    public struct FaceVertices
    {
        public int[,] FaceVerts;
        public int FaceCount;

        public FaceVertices(Mesh mesh)
        {
            int[,] _FaceVerts = new int[mesh.Faces.Count, 3];

            Parallel.For(0, mesh.Faces.Count, i =>
            {
                // Only the first three topology vertices of each face go into its row.
                int[] faceVerts = mesh.Faces.GetTopologicalVertices(i);
                for (int j = 0; j < 3; j++)
                {
                    _FaceVerts[i, j] = faceVerts[j];
                }

            }); //end parallel.for

            FaceVerts = _FaceVerts;
            FaceCount = mesh.Faces.Count;
        }

        public FaceVertices(PlanktonMesh pMesh)
        {
            int[,] _FaceVerts = new int[pMesh.Faces.Count, 3];

            Parallel.For(0, pMesh.Faces.Count, i =>
            {
                try
                {
                    int[] faceVerts = pMesh.Faces.GetFaceVertices(i);
                    for (int j = 0; j < 3; j++)
                    {
                        _FaceVerts[i, j] = faceVerts[j];
                    }
                }
                catch (Exception)
                {
                    // Used when GetFaceVertices throws. It walks the face boundary from the face's
                    // first half-edge and takes the start vertex of that half-edge and of the next
                    // two reached through NextHalfedge.
                    _FaceVerts[i, 0] = pMesh.Halfedges[pMesh.Faces[i].FirstHalfedge].StartVertex; 
                    _FaceVerts[i, 1] = pMesh.Halfedges[pMesh.Halfedges[pMesh.Faces[i].FirstHalfedge].NextHalfedge].StartVertex; 
                    _FaceVerts[i, 2] = pMesh.Halfedges[pMesh.Halfedges[pMesh.Halfedges[pMesh.Faces[i].FirstHalfedge].NextHalfedge].NextHalfedge].StartVertex;
                }
                

            }); //end parallel.for

            FaceVerts = _FaceVerts;
            FaceCount = pMesh.Faces.Count;
        }

        /// <summary>
        /// Gives the same table as the Plankton constructor but has no fallback, so an exception
        /// from GetFaceVertices leaves Parallel.For wrapped in an AggregateException.
        /// </summary>
        public static void ProcessFaceVertices(PlanktonMesh pMesh, out int[,] _FaceVerts)
        {
            int[,] FaceVerts = new int[pMesh.Faces.Count, 3];

            Parallel.For(0, pMesh.Faces.Count, i =>
            {
                int[] faceVerts = pMesh.Faces.GetFaceVertices(i);
                for (int j = 0; j < 3; j++)
                {
                    FaceVerts[i, j] = faceVerts[j];
                }

            }); //end parallel.for


            _FaceVerts = FaceVerts;
        }

        /// <summary>
        /// Rebuilds the face table after the mesh changed. Rows below split are copied from
        /// originalFaceVerts, rows from split up to the current face count are read from pMesh, and
        /// faces listed in splitFaceMap are read again even when they lie below split.
        /// originalFaceVerts must have at least split rows.
        /// </summary>
        public static void ProcessPartialFaceVertices(PlanktonMesh pMesh, int[,] originalFaceVerts, int[] splitFaceMap,
            int split, out int[,] _FaceVerts)
        {
            int[,] FaceVerts = new int[pMesh.Faces.Count, 3];
            Parallel.For(0, split, i =>
            {
                for (int j = 0; j < 3; j++)
                {
                    FaceVerts[i, j] = originalFaceVerts[i, j];
                }
            });

            // visited marks rows already recomputed in the second pass, so the splitFaceMap pass
            // skips them. For example, with split 10 and splitFaceMap {4, 12}, face 4 is read
            // again while face 12 was already filled.
            bool[] visited = new bool[pMesh.Faces.Count];
            Parallel.For(split, pMesh.Faces.Count, i =>
            {
                int[] faceVerts = pMesh.Faces.GetFaceVertices(i);
                visited[i] = true;
                for (int j = 0; j < 3; j++)
                {
                    FaceVerts[i, j] = faceVerts[j];
                }
            });

            Parallel.For(0, splitFaceMap.Length, s =>
            {
                int f = splitFaceMap[s];
                if (!visited[f])
                {
                    visited[f] = true;
                    int[] faceVerts = pMesh.Faces.GetFaceVertices(f);
                    for (int j = 0; j < 3; j++)
                    {
                        FaceVerts[f, j] = faceVerts[j];
                    }
                }
            });

            _FaceVerts = FaceVerts;
        }
    }

    /// <summary>
    /// Stores up to 16 incident faces per vertex with unused slots padded with -1, plus each
    /// vertex's incident-face count.
    /// </summary>
    public struct VertexFaceTopology
    {
        public int[,] FaceVertices; // Arary of connected faces to each vertex
        public int[] FaceCount; // Valence of the vertex


        public VertexFaceTopology(PlanktonMesh pMesh)
        {
            ProcessVertexFaces(pMesh, out FaceVertices, out FaceCount);
        }

        public VertexFaceTopology(Mesh mesh)
        {
            ProcessVertexFaces(mesh, out FaceVertices, out FaceCount);
        }

        /// <summary>
        /// Construct Vertex-Face topology
        /// </summary>
        public static void ProcessVertexFaces(Mesh mesh, out int[,] _VertFaces, out int[] _FaceCount)
        {
            // Only the first 16 incident faces are stored, while FaceCount keeps the full count. A
            // vertex with 18 faces gets FaceCount 18 but 16 stored entries.
            int[,] VertFaces = new int[mesh.Vertices.Count, 16]; // Arary of connected faces to each vertex
            int[] FaceCount = new int[mesh.Vertices.Count]; // Valence of the vertex

            Parallel.For(0, mesh.Vertices.Count, i =>
            {
                int[] vertFaces = mesh.Vertices.GetVertexFaces(i);
                int cnt = vertFaces.Length;
                FaceCount[i] = cnt;
                // add valid faces
                for (int j = 0; j < 16; j++)
                {
                    if (j < cnt)
                        VertFaces[i, j] = vertFaces[j];
                    else
                        VertFaces[i, j] = -1;
                        
                }

            }); // end parallel.for

            _VertFaces = VertFaces;
            _FaceCount = FaceCount;
        }

        /// <summary>
        /// Construct Vertex-Face topology
        /// </summary>
        public static void ProcessVertexFaces(PlanktonMesh pMesh, out int[,] _VertFaces, out int[] _FaceCount)
        {
            int[,] VertFaces = new int[pMesh.Vertices.Count, 16]; // Arary of connected faces to each vertex
            int[] FaceCount = new int[pMesh.Vertices.Count]; // Valence of the vertex

            Parallel.For(0, pMesh.Vertices.Count, i =>
            {
                try
                {
                    int[] vertFaces = pMesh.Vertices.GetVertexFaces(i);
                    int cnt = vertFaces.Length;
                    FaceCount[i] = cnt;

                    // add valid faces
                    for (int j = 0; j < 16; j++)
                    {
                        if (j < cnt)
                            VertFaces[i, j] = vertFaces[j];
                        else
                            VertFaces[i, j] = -1;
                    }
                }
                catch (Exception)
                {
                    // If the lookup throws, only slot 0 is set to -1 and FaceCount stays 0, so the
                    // vertex reads as having no faces.
                    VertFaces[i, 0] = -1;
                }
                
                
            }); // end parallel.for

            _VertFaces = VertFaces;
            _FaceCount = FaceCount;
        }

        /// <summary>
        /// Rebuilds after topology edits. Rows below split come from inVertFaces, rows from split
        /// upward are read from pMesh, and every vertex in updateVerts is read again, replacing its
        /// copied row.
        /// </summary>
        public static void ProcessPartialVertexFaces(PlanktonMesh pMesh, int[,] inVertFaces, int[] updateVerts, 
            int split, out int[,] _VertFaces, out int[] _FaceCount)
        {
            int[,] VertFaces = new int[pMesh.Vertices.Count, 16]; // Arary of connected faces to each vertex
            int[] FaceCount = new int[pMesh.Vertices.Count]; // Valence of the vertex

            // When split is above the vertex count, nothing is filled and both arrays come
            // back all zeros.
            if (split <= pMesh.Vertices.Count)
            {
                Parallel.For(0, split,  i =>
                {
                    for (int j = 0; j < 16; j++)
                    {
                        VertFaces[i, j] = inVertFaces[i, j];
                        // For copied rows, FaceCount is one past the last slot that is not -1. A
                        // row starting 5, 9, -1 gives 2.
                        if (inVertFaces[i, j] != -1)
                            FaceCount[i] = j + 1;
                    }
                });
                Parallel.For(split, pMesh.Vertices.Count,  i =>
                {
                    int[] vertFaces = pMesh.Vertices.GetVertexFaces(i);
                    int cnt = vertFaces.Length;
                    FaceCount[i] = cnt;
                    // add valid faces
                    for (int j = 0; j < 16; j++)
                    {
                        if (j < cnt)
                            VertFaces[i, j] = vertFaces[j];
                        else
                            VertFaces[i, j] = -1;
                    }
                });
                // Runs after the first two loops, so the fresh rows for the vertices in
                // updateVerts replace the copied data.
                Parallel.For(0, updateVerts.Length, s =>
                {
                    int i = updateVerts[s];
                    int[] vertFaces = pMesh.Vertices.GetVertexFaces(i);
                    int cnt = vertFaces.Length;
                    FaceCount[i] = cnt;
                    // add valid faces
                    for (int j = 0; j < 16; j++)
                    {
                        if (j < cnt)
                            VertFaces[i, j] = vertFaces[j];
                        else
                            VertFaces[i, j] = -1;
                    }
                });
            }

            _VertFaces = VertFaces;
            _FaceCount = FaceCount;
        }
    }
    #endregion
}
