/*
 * Builds per-vertex data for GPU work from a Rhino mesh, a Plankton mesh or bare positions. That
 * data covers positions and a copy kept as original, vertex-to-vertex and vertex-to-face
 * adjacency, an interior flag and a distance to the border. Each item is a host array plus an
 * ILGPU buffer uploaded from it. The constructors fill different subsets and leave the remaining
 * buffers null, which is why Dispose checks each one. The Update methods replace host data and
 * reallocate device buffers; those that free the old buffer first need it to exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ILGPU;
using ILGPU.Runtime;
using ILGPU.Algorithms;
using Rhino;
using Rhino.Geometry;
using Plankton;
using PainterlyExpansion.PainterlyTypes;

namespace Aurora.PainterlyTypes.PainterlyMeshTypes.Topology
{
    public class PainterlyVertexList
    {
        public Vector3[] hostVertices;
        public VertexTopology hostVertexTopology;
        /// <summary>
        /// In the Plankton and positions-only paths this is the very same array as hostVertices, so
        /// a host-side edit to one shows in the other.
        /// </summary>
        public Vector3[] hostOriginalVertices;
        public VertexFaceTopology hostVertexFaceTopology;
        /// <summary>
        /// One int per vertex: 1 when the vertex is not on a naked edge, 0 when it is.
        /// </summary>
        public int[] hostNakedVertices;
        /// <summary>
        /// Distance from each vertex to the mesh border; filled only by the Rhino mesh constructor
        /// and the border-range methods.
        /// </summary>
        public float[] hostBorderRange;

        public MemoryBuffer1D<Vector3, Stride1D.Dense> deviceVertices;
        /// <summary>
        /// One row per vertex of neighbouring vertex indices taken from
        /// VertexTopology.ConnectedVertices, with the row lengths in deviceConnectedVertexCounts.
        /// </summary>
        public MemoryBuffer2D<int, Stride2D.DenseX> deviceConnectedVertices;
        public MemoryBuffer1D<int, Stride1D.Dense> deviceConnectedVertexCounts;

        public MemoryBuffer1D<Vector3, Stride1D.Dense> deviceOriginalVertices;
        /// <summary>
        /// One row per vertex of incident face indices, capped at topoDepth in the Rhino path, with
        /// the row lengths in deviceConnectedFaceCounts.
        /// </summary>
        public MemoryBuffer2D<int, Stride2D.DenseX> deviceConnectedFaces;
        public MemoryBuffer1D<int, Stride1D.Dense> deviceConnectedFaceCounts;
        public MemoryBuffer1D<int, Stride1D.Dense> deviceNakedVertices;

        public MemoryBuffer1D<float, Stride1D.Dense> deviceBorderRange;


        // ------------------------------------------------------------
        // Constructors
        // ------------------------------------------------------------

        /// <summary>
        /// Build from a Rhino Mesh.  Vertex‑face adjacency is computed using
        /// the supplied topology depth.
        /// </summary>
        /// <param name="m">Input mesh.</param>
        /// <param name="accelerator">ILGPU accelerator.</param>
        /// <param name="topoDepth">Maximum faces per vertex.</param>
        public PainterlyVertexList(Rhino.Geometry.Mesh m,
                                   Accelerator accelerator,
                                   int topoDepth = 16)
        {
            int vCount = m.Vertices.Count;

            Vector3[] verts = new Vector3[vCount];
            // A second array, so the original positions stay unchanged when hostVertices is edited
            // on the host.
            Vector3[] originalVerts = new Vector3[vCount];

            // ------------------------------------------------------------
            // Convert vertices
            // ------------------------------------------------------------
            bool[] _NakedVertBool = m.GetNakedEdgePointStatus();
            // Defaults to 0; only vertices that GetNakedEdgePointStatus reports as not naked are
            // set to 1 below.
            int[] _NakedVertFlag = new int[vCount];
            Parallel.For(0, vCount, v =>
            {
                // Rhino mesh vertices are single precision, so X, Y and Z go into Vector3 without
                // a cast; each iteration touches only index v.
                verts[v] = new Vector3(m.Vertices[v].X, m.Vertices[v].Y, m.Vertices[v].Z);
                originalVerts[v] = new Vector3(m.Vertices[v].X, m.Vertices[v].Y, m.Vertices[v].Z);
                if (_NakedVertBool[v] == false)
                {
                    _NakedVertFlag[v] = 1;
                }
            });

            // ------------------------------------------------------------
            // Build topology
            // ------------------------------------------------------------
            BuildVertexFaceAdjacency(
                m,
                topoDepth,
                out hostVertexFaceTopology.FaceVertices,
                out hostVertexFaceTopology.FaceCount);

            // The call above writes the adjacency straight into the FaceVertices and FaceCount
            // members of hostVertexFaceTopology. For a vertex in more than topoDepth faces, the
            // extra faces are dropped.
            hostVertices = verts;
            hostOriginalVertices = originalVerts;
            hostVertexTopology = new VertexTopology(m);
            hostNakedVertices = _NakedVertFlag;
            // These distances are measured to the corner points of the naked polylines, found
            // through an RTree.
            hostBorderRange = CalculateDistanceToBorder(m);

            // ------------------------------------------------------------
            // Device allocation
            // ------------------------------------------------------------
            deviceVertices = accelerator.Allocate1D(hostVertices);
            deviceOriginalVertices = accelerator.Allocate1D(hostOriginalVertices);
            deviceConnectedVertices = accelerator.Allocate2DDenseX(hostVertexTopology.ConnectedVertices);
            deviceConnectedVertexCounts = accelerator.Allocate1D(hostVertexTopology.Count);
            deviceConnectedFaces = accelerator.Allocate2DDenseX(hostVertexFaceTopology.FaceVertices);
            deviceConnectedFaceCounts = accelerator.Allocate1D(hostVertexFaceTopology.FaceCount);
            deviceNakedVertices = accelerator.Allocate1D(hostNakedVertices);
            deviceBorderRange = accelerator.Allocate1D(hostBorderRange);
        }

        /// <summary>
        /// Build from vertex positions only.
        /// </summary>
        public PainterlyVertexList(Vector3[] vertices,
                                   Accelerator accelerator)
        {
            // store host copy
            hostVertices = vertices;
            // Only positions are set here. Topology, face, naked-flag and border buffers stay
            // null, and a method that disposes one of them without a null check, such as
            // UpdateNakedVertices, would throw on this instance.
            deviceVertices = accelerator.Allocate1D(vertices);
            // The host fields share one array, while the two device buffers are separate uploads.
            hostOriginalVertices = vertices;
            deviceOriginalVertices = accelerator.Allocate1D(hostOriginalVertices);
        }

        /// <summary>
        /// Build from a Plankton mesh – the mesh already provides adjacency
        /// via <see cref="PlanktonMesh.Vertices"/>.
        /// </summary>
        public PainterlyVertexList(PlanktonMesh planktonMesh,
                                   Accelerator accelerator)
        {
            // ------------------------------------------------------------
            // 1. Convert vertices (Plankton → Vector3)
            // ------------------------------------------------------------
            var vertices = new Vector3[planktonMesh.Vertices.Count];
            // Zero by default; set to 1 only where the vertex has no naked edges.
            hostNakedVertices = new int[planktonMesh.Vertices.Count];
            Parallel.For(0, planktonMesh.Vertices.Count, i =>
            {
                var p = planktonMesh.Vertices[i];
                // Plankton coordinates are cast to float to fit Vector3.
                vertices[i] = new Vector3((float)p.X, (float)p.Y, (float)p.Z);
                if (planktonMesh.Vertices.NakedEdgeCount(i) < 1)
                {
                    hostNakedVertices[i] = 1;
                }
            });

            // ------------------------------------------------------------
            // 2. Assign host and device containers
            // ------------------------------------------------------------
            hostVertices = vertices;
            deviceVertices = accelerator.Allocate1D(hostVertices);
            hostOriginalVertices = vertices;
            deviceOriginalVertices = accelerator.Allocate1D(hostOriginalVertices);
            // Face adjacency comes from VertexFaceTopology's own Plankton constructor. No
            // vertex-to-vertex topology or border range is built here, so those buffers stay null.
            hostVertexFaceTopology = new VertexFaceTopology(planktonMesh);
            deviceConnectedFaces = accelerator.Allocate2DDenseX(hostVertexFaceTopology.FaceVertices);
            deviceConnectedFaceCounts = accelerator.Allocate1D(hostVertexFaceTopology.FaceCount);
            deviceNakedVertices = accelerator.Allocate1D(hostNakedVertices);
        }

        /// <summary>
        /// Recomputes border distances by brute force: for each vertex, it takes the distance to
        /// the closest point on each naked polyline and keeps the smallest. Unlike
        /// CalculateDistanceToBorder, this measures to points along the polyline segments, not just
        /// their corners.
        /// </summary>
        public void UpdateBorderRange(Rhino.Geometry.Mesh m, Accelerator accelerator)
        {
            int vCount = m.Vertices.Count;
            float[] vals = new float[vCount];

            // Precompute naked edge polylines
            Rhino.Geometry.Polyline[] nakedpolylines = m.GetNakedEdges();
            // GetNakedEdges gives null for a mesh with no open edges, and then every distance
            // stays 0.
            if (nakedpolylines != null)
            {
                Parallel.For(0, vCount, i =>
                {
                    float closestDist = float.MaxValue;

                    // Example: a vertex 2 units from one border loop and 5 from another ends with
                    // 2. For an empty polyline array, the value stays float.MaxValue.
                    for (int h = 0; h < nakedpolylines.Length; h++)
                    {
                        float dist = (float)nakedpolylines[h].ClosestPoint(new Point3d(m.Vertices[i])).DistanceTo(new Point3d(m.Vertices[i]));
                        if (dist < closestDist)
                            closestDist = dist;
                    }

                    vals[i] = closestDist;
                });
            }
            hostBorderRange = vals;
            deviceBorderRange = accelerator.Allocate1D(vals);
        }

        /// <summary>
        /// Gives the same border range as the Rhino mesh constructor, for an instance that was
        /// built another way.
        /// </summary>
        public void BuildBorderRange(Rhino.Geometry.Mesh m, Accelerator accelerator)
        {
            hostBorderRange = CalculateDistanceToBorder(m);
            deviceBorderRange = accelerator.Allocate1D(hostBorderRange);
        }

        /// <summary>
        /// Values are narrowed from double to float; an empty list gives zero-length buffers.
        /// </summary>
        public void UpdateBorderRange(List<double> borderRange, Accelerator accelerator)
        {
            float[] _borderRange = new float[borderRange.Count];
            Parallel.For(0, borderRange.Count, i =>
            {
                _borderRange[i] = (float)borderRange[i];
            });

            hostBorderRange = _borderRange;
            deviceBorderRange = accelerator.Allocate1D(_borderRange);
        }

        /// <summary>
        /// The caller's array becomes hostBorderRange by reference, while the device copy is
        /// separate.
        /// </summary>
        public void UpdateBorderRange(float[] borderRange, Accelerator accelerator)
        {
            // Dispose previous buffer
            deviceBorderRange?.Dispose();
            // Allocate and upload the new data
            deviceBorderRange = accelerator.Allocate1D(borderRange);
            // Update the host cache
            hostBorderRange = borderRange;
        }

        /// <summary>
        /// As in the constructors, 1 marks an interior vertex and 0 a border vertex.
        /// </summary>
        public void UpdateNakedVertices(Rhino.Geometry.Mesh m, Accelerator accelerator)
        {
            // Build a fresh one‑bit‑per‑vertex flag array
            hostNakedVertices = new int[m.Vertices.Count];

            // Use Rhino to find open (border) edges; vertices belonging to one are not flagged
            bool[] open = m.GetNakedEdgePointStatus();

            // Parallel fill – 1 = closed (interior) vertex, 0 = open
            Parallel.For(0, m.Vertices.Count, i =>
            {
                if (open[i])
                    hostNakedVertices[i] = 0;
                else
                    hostNakedVertices[i] = 1;
            });

            // Replace the device buffer with the newly computed flags
            deviceNakedVertices.Dispose();                    // free the old GPU buffer
            // The dispose above has no null check, so this method needs deviceNakedVertices to be
            // allocated already, which the positions-only constructor does not do.
            deviceNakedVertices = accelerator.Allocate1D(hostNakedVertices);
        }

        /// <summary>
        /// Plankton counterpart of the Rhino version: a vertex with no naked edges gets 1, any
        /// other vertex gets 0, and every entry is written explicitly.
        /// </summary>
        public void UpdateNakedVertices(Plankton.PlanktonMesh planktonMesh, Accelerator accelerator)
        {
            // Build a fresh one‑bit‑per‑vertex flag array
            hostNakedVertices = new int[planktonMesh.Vertices.Count];

            Parallel.For(0, planktonMesh.Vertices.Count, i =>
            {
                if (planktonMesh.Vertices.NakedEdgeCount(i) < 1)
                {
                    hostNakedVertices[i] = 1;
                }
                else
                {
                    hostNakedVertices[i] = 0;
                }
            });

            deviceNakedVertices.Dispose();                    // free the old GPU buffer
            deviceNakedVertices = accelerator.Allocate1D(hostNakedVertices);
        }

        /// <summary>
        /// Build from a Plankton mesh plus a pre‑computed vertex adjacency.
        /// </summary>
        public PainterlyVertexList(PlanktonMesh planktonMesh,
                                   VertexTopology vertexTopology,
                                   Accelerator accelerator)
        {
            // ------------------------------------------------------------
            // 1. Convert vertices (Plankton → Vector3)
            // ------------------------------------------------------------
            var vertices = new Vector3[planktonMesh.Vertices.Count];
            // Same vertex conversion and interior flags as the Plankton-only constructor.
            hostNakedVertices = new int[planktonMesh.Vertices.Count];
            Parallel.For(0, planktonMesh.Vertices.Count, i =>
            {
                var p = planktonMesh.Vertices[i];
                vertices[i] = new Vector3((float)p.X, (float)p.Y, (float)p.Z);
                if (planktonMesh.Vertices.NakedEdgeCount(i) < 1)
                {
                    hostNakedVertices[i] = 1;
                }
            });

            // ------------------------------------------------------------
            // 2. Assign host and device containers
            // ------------------------------------------------------------
            hostVertices = vertices;
            deviceVertices = accelerator.Allocate1D(hostVertices);
            hostOriginalVertices = vertices;
            deviceOriginalVertices = accelerator.Allocate1D(hostOriginalVertices);
            // The supplied vertexTopology is kept by reference and uploaded; this is the only
            // Plankton path that fills the vertex-to-vertex buffers. No border range is built.
            hostVertexTopology = vertexTopology;
            deviceConnectedVertices = accelerator.Allocate2DDenseX(vertexTopology.ConnectedVertices);
            deviceConnectedVertexCounts = accelerator.Allocate1D(vertexTopology.Count);
            hostVertexFaceTopology = new VertexFaceTopology(planktonMesh);
            deviceConnectedFaces = accelerator.Allocate2DDenseX(hostVertexFaceTopology.FaceVertices);
            deviceConnectedFaceCounts = accelerator.Allocate1D(hostVertexFaceTopology.FaceCount);
            deviceNakedVertices = accelerator.Allocate1D(hostNakedVertices);
        }

        /// <summary>
        /// Does not touch any previous buffers, so it works when deviceConnectedVertices is still
        /// null, as after the Plankton-only constructor. UpdateVertexTopologyData is the variant
        /// that disposes the old pair first.
        /// </summary>
        public void UpdateVertexTopology(VertexTopology vertexTopology, Accelerator accelerator)
        {
            hostVertexTopology = vertexTopology;
            deviceConnectedVertices = accelerator.Allocate2DDenseX(vertexTopology.ConnectedVertices);
            deviceConnectedVertexCounts = accelerator.Allocate1D(vertexTopology.Count);
        }

        /// <summary>
        /// Points both hostVertices and hostOriginalVertices at the caller's array and uploads it
        /// twice. Both old device buffers are disposed first, so they must exist.
        /// </summary>
        public void updateVertexData(Vector3[] vertices, Accelerator accelerator)
        {
            deviceVertices.Dispose();
            deviceVertices = accelerator.Allocate1D(vertices);
            hostVertices = vertices;
            deviceOriginalVertices.Dispose();
            hostOriginalVertices = vertices;
            deviceOriginalVertices = accelerator.Allocate1D(hostOriginalVertices);
        }


        /// <summary>
        /// Both vertex-topology buffers must exist, because they are disposed before the new
        /// upload.
        /// </summary>
        public void UpdateVertexTopologyData(VertexTopology vertexTopology, Accelerator accelerator)
        {
            hostVertexTopology = vertexTopology;
            deviceConnectedVertices.Dispose();
            deviceConnectedVertexCounts.Dispose();
            deviceConnectedVertices = accelerator.Allocate2DDenseX(vertexTopology.ConnectedVertices);
            deviceConnectedVertexCounts = accelerator.Allocate1D(vertexTopology.Count);
        }

        // --- Dispose pattern -------------------------------------------------
        public void Dispose()
        {
            // Each field uses ?. because the constructors leave different sets of buffers null.
            deviceVertices?.Dispose();
            deviceOriginalVertices?.Dispose();
            deviceConnectedVertices?.Dispose();
            deviceConnectedVertexCounts?.Dispose();
            deviceConnectedFaces?.Dispose();
            deviceConnectedFaceCounts?.Dispose();
            deviceNakedVertices?.Dispose();
            deviceBorderRange?.Dispose();
        }

        // *********************************************************************
        // ---------------------------------------------------------------------
        //   Compute for every mesh‑vertex the distance to the nearest boundary 
        //   (naked border endpoint), using a single RTree built from the naked 
        //   vertices. Adaptive initial radius is derived from mesh bounding box. 
        //   Returns array length = mesh.Vertices.Count.
        // ---------------------------------------------------------------------
        public static float[] CalculateDistanceToBorder(Rhino.Geometry.Mesh m, double initialRadius = -1.0)
        {
            int vCount = m.Vertices.Count;
            var result = new float[vCount];

            // 1) Determine naked (boundary) vertices
            bool[] isNakedVertex = m.GetNakedEdgePointStatus();
            // A missing or mismatched mask is replaced by all-false, so no vertex is short-cut to
            // zero and every vertex is searched.
            if (isNakedVertex == null || isNakedVertex.Length != vCount)
            {
                // Fallback: empty mask (no boundary vertices) - but treat as no borders
                isNakedVertex = new bool[vCount];
            }

            Rhino.Geometry.Polyline[] borderPolylines = m.GetNakedEdges();
            // For null or no polylines, every distance is 0, the same as for a border vertex.
            if (borderPolylines == null || borderPolylines.Length == 0)
                return result; // no borders at all

            // 2) Build RTree with boundary vertices only
            var tree = new Rhino.Geometry.RTree();
            var nakedVertexPts = new List<Rhino.Geometry.Point3d>(4096);
            for (int h = 0; h < borderPolylines.Length; h++)
            {
                Rhino.Geometry.Polyline poly = borderPolylines[h];
                int n = poly.Count;
                for (int i = 0; i < n; i++)
                {
                    // Points are appended in insertion order, so each RTree id equals its index in
                    // nakedVertexPts. A point that appears twice only adds an equal candidate.
                    int nakedVertIndex = nakedVertexPts.Count;
                    nakedVertexPts.Add(poly[i]);
                    // A zero-size box at the point lets the RTree index a single point.
                    var bbox = new Rhino.Geometry.BoundingBox(poly[i], poly[i]);
                    tree.Insert(bbox, nakedVertIndex);
                }
            }

            if (nakedVertexPts.Count == 0)
                return result; // no naked vertices -> nothing to compute

            // 3) Adaptive initial search radius (if not provided) based on mesh bbox
            if (initialRadius <= 0.0)
            {
                Rhino.Geometry.BoundingBox meshBBox = m.GetBoundingBox(accurate: true);
                double diag = meshBBox.Diagonal.Length;
                // start small; adapt up if none found
                initialRadius = Math.Max(diag * 0.002, 1e-6);
            }

            // Parallel computation for mesh vertices
            Parallel.For(0, vCount, i =>
            {
                // If the vertex itself is a naked boundary vertex, distance is zero
                if (isNakedVertex[i])
                {
                    result[i] = 0f;
                    return;
                }

                var p = m.Vertices.Point3dAt(i);
                double bestDist = double.MaxValue;
                double searchRadius = initialRadius;
                bool found = false;

                // Up to 16 queries are made, with the radius doubling after each miss; starting
                // from 0.2, the last query uses 0.2 × 2^15 = 6553.6. The loop stops at the first
                // query that returns any candidate.
                for (int attempt = 0; attempt < 16 && !found; attempt++)
                {
                    // Query sphere around p
                    var sphere = new Rhino.Geometry.Sphere(p, searchRadius);
                    // Each vertex builds its own candidate list per query, so no list is shared
                    // across the parallel iterations.
                    var candidates = new List<int>(64);

                    // collect candidate indices (naked vertices index space)
                    tree.Search(sphere, (sender, args) =>
                    {
                        candidates.Add(args.Id);
                    });

                    if (candidates.Count > 0)
                    {
                        // compute minimal distance to candidate naked vertices
                        foreach (int ci in candidates)
                        {
                            var candidatePt = nakedVertexPts[ci];
                            double d = p.DistanceTo(candidatePt);
                            if (d < bestDist) bestDist = d;
                        }
                        found = true;
                        break;
                    }

                    // no candidates: expand radius and retry
                    searchRadius *= 2.0;
                }

                // A vertex with no candidate after 16 queries keeps double.MaxValue and is
                // reported as 0.
                result[i] = bestDist == double.MaxValue ? 0f : (float)bestDist;
            });

            return result;
        }


        // -----------------------------------------------------------------
        //  Build reverse‑lookup: for every vertex keep the indices of the
        //  faces that contain it. The result is stored in the two output
        //  arrays, which will later be copied to the GPU.
        // -----------------------------------------------------------------
        public static void BuildVertexFaceAdjacency(Mesh mesh,
                                                     int topoDepth,
                                                     out int[,] vFaces,
                                                     out int[] vFaceCounts)
        {
            // Throws for a null mesh or a non-positive topoDepth before anything is allocated.
            if (mesh == null) throw new ArgumentNullException(nameof(mesh));
            if (topoDepth <= 0) throw new ArgumentOutOfRangeException(nameof(topoDepth));

            int vCount = mesh.Vertices.Count;
            int fCount = mesh.Faces.Count;

            // allocate the 2D matrix + count array
            vFaces = new int[vCount, topoDepth];
            vFaceCounts = new int[vCount];

            // initialise everything to -1 / 0
            for (int v = 0; v < vCount; v++)
            {
                // Unused slots stay -1, so each row reads as its face indices up to the count,
                // followed by -1 fillers.
                for (int j = 0; j < topoDepth; j++)
                    vFaces[v, j] = -1;
            }

            // walk over every triangle/quad
            for (int fIdx = 0; fIdx < fCount; fIdx++)
            {
                // Faces are visited in index order, so a vertex keeps its lowest face indices.
                // With topoDepth 16 and 20 incident faces, the last 4 are dropped and the count
                // stops at 16.
                var f = mesh.Faces[fIdx];

                // each face contains up to four vertices
                AddFaceToVertex(f.A, fIdx, topoDepth, vFaces, vFaceCounts);
                AddFaceToVertex(f.B, fIdx, topoDepth, vFaces, vFaceCounts);
                AddFaceToVertex(f.C, fIdx, topoDepth, vFaces, vFaceCounts);

                // Triangles report IsQuad as false, so D, which repeats C for a triangle, is
                // skipped and the face is not listed twice for that vertex.
                if (f.IsQuad)
                    AddFaceToVertex(f.D, fIdx, topoDepth, vFaces, vFaceCounts);
            }
        }

        // -----------------------------------------------------------------
        //  Append the face index to the row of a vertex, respecting a hard
        //  limit (capacity) and stopping once the limit is reached.
        // -----------------------------------------------------------------
        private static void AddFaceToVertex(int v,
                                            int faceIndex,
                                            int topoDepth,
                                            int[,] vFaces,
                                            int[] vFaceCounts)
        {
            // cnt is the next free column. Once it reaches topoDepth, further faces are ignored,
            // so vFaceCounts never goes above topoDepth.
            int cnt = vFaceCounts[v];
            if (cnt < topoDepth)          // respect hard capacity
            {
                vFaces[v, cnt] = faceIndex;
                vFaceCounts[v] = cnt + 1;
            }
        }
    }
}
