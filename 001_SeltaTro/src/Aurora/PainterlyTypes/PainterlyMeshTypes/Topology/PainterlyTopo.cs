/*
 * Converts mesh connectivity from Rhino or Plankton meshes, or from ready-made arrays, into index
 * tables that each exist twice: as a host array and as a buffer allocated on an ILGPU accelerator
 * from that array. PainterlyFaceList holds per-face vertex indices. PainterlyHalfEdgeList holds
 * half-edge records, which it builds from Rhino topology in two parallel passes: the first sets
 * each half-edge's start vertex and face, and the second links the next and previous half-edges
 * around each vertex. The update methods dispose the old device buffer, allocate a new one and
 * swap in the new host array, while Dispose frees only the device buffers.
 */
using ILGPU;
using ILGPU.Runtime;
using ILGPU.Runtime.CPU;
using PainterlyExpansion.PainterlyTypes;
using Plankton;
using Rhino.Geometry;
using System;
using System.Linq;
using System.Threading.Tasks;
using Point3d = Rhino.Geometry.Point3d;
using Rhino;

namespace Aurora.PainterlyTypes.PainterlyMeshTypes.Topology
{
    public class PainterlyFaceList 
    {
        // 2D maps
        public int[,] hostFaces; // faces buffer — [faceIndex, vertexIndex (0..2)]
        /// <summary>
        /// Allocated from hostFaces, so it has the same face count and the same 3 or 4 columns.
        /// </summary>
        public MemoryBuffer2D<int, Stride2D.DenseX> deviceFaces;

        /// <summary>
        /// Builds triangle (or quad) face index lists from a Rhino mesh.
        /// </summary>
        public PainterlyFaceList(Rhino.Geometry.Mesh m, Accelerator accelerator, bool TriangleFacesOnly = true)
        {
            if (m == null) throw new ArgumentNullException(nameof(m));

            Mesh mesh = m;

            if (TriangleFacesOnly)
            {
                // Duplicating first means the quad-to-triangle split never alters the caller's
                // mesh; with TriangleFacesOnly false, the caller's mesh is read directly and left
                // as is.
                mesh = m.DuplicateMesh();
                if (mesh.Faces.QuadCount > 0)
                    mesh.Faces.ConvertQuadsToTriangles();
            }

            int faceCount = mesh.Faces.Count;
            // Triangle mode stores 3 corners per row; otherwise a fourth column holds D for quads
            // and -1 for triangles, so a row like (4, 9, 2, -1) marks a triangle.
            int cols = TriangleFacesOnly ? 3 : 4;

            hostFaces = new int[faceCount, cols];

            // Each iteration writes only its own row i, so the parallel writes never touch the
            // same element.
            Parallel.For(0, faceCount, (i) =>
            {
                MeshFace face = mesh.Faces[i];
                hostFaces[i, 0] = face.A;
                hostFaces[i, 1] = face.B;
                hostFaces[i, 2] = face.C;
                if (!TriangleFacesOnly)
                    hostFaces[i, 3] = face.IsQuad ? face.D : -1;
            });

            deviceFaces = accelerator.Allocate2DDenseX(hostFaces);
        }

        public PainterlyFaceList(int[,] faces, Accelerator accelerator)
        {
            hostFaces = faces;
            deviceFaces = accelerator.Allocate2DDenseX(faces);
        }

        public PainterlyFaceList(Plankton.PlanktonMesh planktonMesh, Accelerator accelerator)
        {
            // Build triangle list (assumes triangle faces); store in hostFaces
            int[,] _FaceVerts = new int[planktonMesh.Faces.Count, 3];
            // Only the first three vertices of each face are stored. If GetFaceVertices throws,
            // the catch walks the halfedge cycle instead, taking the start vertex of the face's
            // first halfedge, then of its next, then of the one after that.
            Parallel.For(0, planktonMesh.Faces.Count, (i) =>
            {
                try
                {
                    var faceIds = planktonMesh.Faces.GetFaceVertices(i);
                    for (int j = 0; j < 3; j++)
                        _FaceVerts[i, j] = faceIds[j];
                }
                catch (Exception)
                {
                    // Handle potential planktonMesh inconsistencies
                    _FaceVerts[i, 0] = planktonMesh.Halfedges[planktonMesh.Faces[i].FirstHalfedge].StartVertex;
                    _FaceVerts[i, 1] = planktonMesh.Halfedges[planktonMesh.Halfedges[planktonMesh.Faces[i].FirstHalfedge].NextHalfedge].StartVertex;
                    _FaceVerts[i, 2] = planktonMesh.Halfedges[planktonMesh.Halfedges[planktonMesh.Halfedges[planktonMesh.Faces[i].FirstHalfedge].NextHalfedge].NextHalfedge].StartVertex;
                }
            });
            hostFaces = _FaceVerts;
            deviceFaces = accelerator.Allocate2DDenseX(hostFaces);
        }

        /// <summary>
        /// Updates existing face buffers with new data (reallocates device buffers).
        /// </summary>
        public void updateFaceData(int[,] faces, Accelerator accelerator)
        {
            // The host array is taken by reference, and its row count may differ from the previous
            // data.
            deviceFaces.Dispose();
            deviceFaces = accelerator.Allocate2DDenseX(faces);
            hostFaces = faces;
        }

        /// <summary>
        /// Updates existing face buffers with new data (reallocates device buffers).
        /// </summary>
        public void updateFaceData(Plankton.PlanktonMesh planktonMesh, Accelerator accelerator)
        {
            // Build triangle list (assumes triangle faces); store in hostFaces
            int[,] _FaceVerts = new int[planktonMesh.Faces.Count, 3];
            // Same extraction as the Plankton constructor; the new array is fully built before the
            // old device buffer is disposed, so an exception thrown out of the loop leaves the
            // current buffers in place.
            Parallel.For(0, planktonMesh.Faces.Count, (i) =>
            {
                try
                {
                    var faceIds = planktonMesh.Faces.GetFaceVertices(i);
                    for (int j = 0; j < 3; j++)
                        _FaceVerts[i, j] = faceIds[j];
                }
                catch (Exception)
                {
                    // Handle potential planktonMesh inconsistencies
                    _FaceVerts[i, 0] = planktonMesh.Halfedges[planktonMesh.Faces[i].FirstHalfedge].StartVertex;
                    _FaceVerts[i, 1] = planktonMesh.Halfedges[planktonMesh.Halfedges[planktonMesh.Faces[i].FirstHalfedge].NextHalfedge].StartVertex;
                    _FaceVerts[i, 2] = planktonMesh.Halfedges[planktonMesh.Halfedges[planktonMesh.Halfedges[planktonMesh.Faces[i].FirstHalfedge].NextHalfedge].NextHalfedge].StartVertex;
                }
            });

            deviceFaces.Dispose();
            deviceFaces = accelerator.Allocate2DDenseX(_FaceVerts);
            hostFaces = _FaceVerts;
        }
        /// <summary>
        /// Frees the device buffer only; hostFaces stays readable afterwards.
        /// </summary>
        public void Dispose()
        {
            deviceFaces.Dispose();   
        }
    }


    public class PainterlyHalfEdgeList
    {
        // 1D 
        public PainterlyExpansion.PainterlyTypes.HalfEdgeGPU[] hostHalfEdge;
        public MemoryBuffer1D<PainterlyExpansion.PainterlyTypes.HalfEdgeGPU, Stride1D.Dense> deviceHalfEdge;

        public PainterlyHalfEdgeList(Rhino.Geometry.Mesh source, Accelerator accelerator, bool preprocessLikePlankton = true)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (accelerator == null)
                throw new ArgumentNullException(nameof(accelerator));

            // This edits the caller's mesh in place, not a copy, so the caller also sees the
            // merged and culled vertex list afterwards.
            if (preprocessLikePlankton)
            {
                // Match existing pipeline expectations (merged duplicates, unused vertices culled).
                source.Vertices.CombineIdentical(true, true);
                source.Vertices.CullUnused();
            }

            int topoEdgeCount = source.TopologyEdges.Count;
            int halfEdgeCount = topoEdgeCount * 2;
            var halfEdges = new PainterlyExpansion.PainterlyTypes.HalfEdgeGPU[halfEdgeCount];

            // Pass 1: per-halfedge start vertex (in topo space) and adjacent face (if any).
            Parallel.For(0, topoEdgeCount, (e) =>
            {
                var pair = source.TopologyEdges.GetTopologyVertices(e);
                int topoFrom = pair.I;
                int topoTo = pair.J;

                int fwd = e * 2;
                int bwd = e * 2 + 1;

                var forward = new PainterlyExpansion.PainterlyTypes.HalfEdgeGPU(
                    prevHalfEdge: -1,
                    adjacentFace: -1,
                    startVertex: topoFrom,
                    nextHalfEdge: -1);

                var backward = new PainterlyExpansion.PainterlyTypes.HalfEdgeGPU(
                    prevHalfEdge: -1,
                    adjacentFace: -1,
                    startVertex: topoTo,
                    nextHalfEdge: -1);

                bool[] onSeam;
                // With a single connected face (an open edge), the other half-edge keeps face -1;
                // faces beyond the second are not assigned.
                int[] adjFaces = source.TopologyEdges.GetConnectedFaces(e, out onSeam);
                if (adjFaces != null && adjFaces.Length > 0)
                {
                    // Only the first face's winding is tested; the second face, if any, goes to
                    // the opposite half-edge without a check. Example: a triangle with topology
                    // vertices (5, 8, 2) and an edge with I=8, J=2 matches v1→v2, so it lands on
                    // the forward half-edge 2e.
                    if (FaceUsesDirectedTopoEdge(source, adjFaces[0], topoFrom, topoTo))
                    {
                        forward.AdjacentFace = adjFaces[0];
                        backward.AdjacentFace = (adjFaces.Length > 1) ? adjFaces[1] : -1;
                    }
                    else
                    {
                        backward.AdjacentFace = adjFaces[0];
                        forward.AdjacentFace = (adjFaces.Length > 1) ? adjFaces[1] : -1;
                    }
                }

                halfEdges[fwd] = forward;
                halfEdges[bwd] = backward;
            });

            // Pass 2: wire NextHalfEdge / PrevHalfEdge from the sorted neighbours at each topo vertex.
            Parallel.For(0, topoEdgeCount, (e) =>
            {
                int fwd = e * 2;
                int bwd = e * 2 + 1;
                // Each iteration writes only half-edges 2e and 2e+1 and reads neighbours from the
                // mesh, not from halfEdges, so iterations do not conflict. The first call sets
                // Next of 2e and Prev of 2e+1 at vertex J; the second does the reverse at vertex
                // I.
                WireNextPrevAtEndVertex(source, ref halfEdges[fwd], ref halfEdges[bwd]);
                WireNextPrevAtEndVertex(source, ref halfEdges[bwd], ref halfEdges[fwd]);
            });

            hostHalfEdge = halfEdges;
            deviceHalfEdge = accelerator.Allocate1D(hostHalfEdge);
        }

        /// <summary>
        /// Maps each face corner from a mesh vertex index to a topology vertex index, because edge
        /// ends are topology indices. It then checks whether any consecutive corner pair in the
        /// face's winding, including the wrap from the last corner back to A, equals
        /// topoFrom→topoTo.
        /// </summary>
        private static bool FaceUsesDirectedTopoEdge(Rhino.Geometry.Mesh m, int faceIndex, int topoFrom, int topoTo)
        {
            var face = m.Faces[faceIndex];
            int n = face.IsQuad ? 4 : 3;
            int v0 = m.TopologyVertices.TopologyVertexIndex(face.A);
            int v1 = m.TopologyVertices.TopologyVertexIndex(face.B);
            int v2 = m.TopologyVertices.TopologyVertexIndex(face.C);
            if (n == 3)
                return (v0 == topoFrom && v1 == topoTo) || (v1 == topoFrom && v2 == topoTo) || (v2 == topoFrom && v0 == topoTo);

            int v3 = m.TopologyVertices.TopologyVertexIndex(face.D);
            return (v0 == topoFrom && v1 == topoTo) || (v1 == topoFrom && v2 == topoTo) || (v2 == topoFrom && v3 == topoTo) || (v3 == topoFrom && v0 == topoTo);
        }

        /// <summary>
        /// At the start vertex of <paramref name="hPair"/>, sets Next for <paramref name="hThis"/> and Prev for
        /// <paramref name="hPair"/> from the sorted neighbours on either side of <paramref name="hThis"/>'s start vertex.
        /// </summary>
        private static void WireNextPrevAtEndVertex(Rhino.Geometry.Mesh m, ref PainterlyExpansion.PainterlyTypes.HalfEdgeGPU hThis, ref PainterlyExpansion.PainterlyTypes.HalfEdgeGPU hPair)
        {
            // hThis runs from viaVertex to endVertex, because its pair starts where it ends.
            int endVertex = hPair.StartVertex;
            int viaVertex = hThis.StartVertex;

            // No neighbours leaves both links at -1, as does a via vertex that is absent from the
            // list.
            var connected = m.TopologyVertices.ConnectedTopologyVertices(endVertex, sorted: true);
            if (connected == null || connected.Length == 0)
            {
                hThis.NextHalfEdge = -1;
                hPair.PrevHalfEdge = -1;
                return;
            }

            int posVia = -1;
            for (int i = 0; i < connected.Length; i++)
            {
                if (connected[i] == viaVertex)
                {
                    posVia = i;
                    break;
                }
            }

            if (posVia < 0)
            {
                hThis.NextHalfEdge = -1;
                hPair.PrevHalfEdge = -1;
                return;
            }

            // Neighbours wrap around the sorted ring. Example: connected = [3, 7, 9] with
            // viaVertex 7 gives prevVia 3 and nextVia 9; with viaVertex 3 at position 0, prevVia
            // is connected[(0 - 1 + 3) % 3] = 9.
            int prevVia = connected[(posVia - 1 + connected.Length) % connected.Length];
            int nextVia = connected[(posVia + 1) % connected.Length];

            // A negative edge index leaves the matching link at -1 below.
            int edgePrev = m.TopologyEdges.GetEdgeIndex(endVertex, prevVia);
            int edgeNext = m.TopologyEdges.GetEdgeIndex(endVertex, nextVia);

            if (edgePrev >= 0)
            {
                var pr = m.TopologyEdges.GetTopologyVertices(edgePrev);
                hThis.NextHalfEdge = (pr.I == endVertex) ? edgePrev * 2 : edgePrev * 2 + 1;
            }
            else
            {
                hThis.NextHalfEdge = -1;
            }

            if (edgeNext >= 0)
            {
                var pr = m.TopologyEdges.GetTopologyVertices(edgeNext);
                // Prev of hPair must arrive at endVertex from nextVia: when J is endVertex, the
                // forward half-edge (I→J) ends there, giving 2·edge, otherwise 2·edge+1.
                hPair.PrevHalfEdge = (pr.J == endVertex) ? edgeNext * 2 : edgeNext * 2 + 1;
            }
            else
            {
                hPair.PrevHalfEdge = -1;
            }
        }

        /// <summary>
        /// Constructs half-edges from the provided data and uploads them to GPU.
        /// </summary>
        public PainterlyHalfEdgeList(PainterlyExpansion.PainterlyTypes.HalfEdgeGPU[] halfEdges, Accelerator accelerator)
        {
            hostHalfEdge = halfEdges;
            deviceHalfEdge = accelerator.Allocate1D(halfEdges);
        }

        /// <summary>
        /// Constructs half-edges from a PlanktonMesh and uploads them to GPU.
        /// </summary>
        public PainterlyHalfEdgeList(Plankton.PlanktonMesh planktonMesh, Accelerator accelerator)
        {
            // One record per Plankton halfedge, keeping Plankton's indexing, so halfedge i here is
            // halfedge i in the source mesh.
            var halfEdges= new PainterlyExpansion.PainterlyTypes.HalfEdgeGPU[planktonMesh.Halfedges.Count];
            Parallel.For(0, planktonMesh.Halfedges.Count, (i) =>
            {
                halfEdges[i] = new PainterlyExpansion.PainterlyTypes.HalfEdgeGPU(planktonMesh.Halfedges[i]);
            });
            hostHalfEdge = halfEdges;
            deviceHalfEdge = accelerator.Allocate1D(hostHalfEdge);
        }

        /// <summary>
        /// Updates existing half-edge buffers with new data (reallocates device buffers).
        /// </summary>
        public void updateHalfEdgeData(PainterlyExpansion.PainterlyTypes.HalfEdgeGPU[] halfEdges, Accelerator accelerator)
        {
            // The old device buffer is disposed before the new one is allocated; the length of
            // halfEdges may differ from the previous array.
            deviceHalfEdge.Dispose();
            deviceHalfEdge = accelerator.Allocate1D(halfEdges);
            hostHalfEdge = halfEdges;
        }

        /// <summary>
        /// Frees only deviceHalfEdge; hostHalfEdge stays usable.
        /// </summary>
        public void Dispose()
        {
            deviceHalfEdge.Dispose();
        }
    }
}
