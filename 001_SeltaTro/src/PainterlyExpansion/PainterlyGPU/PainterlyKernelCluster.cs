using System;
using ILGPU;
using ILGPU.Algorithms;
using ILGPU.Runtime;
using PainterlyExpansion.PainterlyTypes;

namespace PainterlyExpansion.PainterlyGPU
{
    /// <summary>
    /// The growth kernels, loaded once per accelerator: face and vertex normals, the spatial hash
    /// (keys, start indices), the collision search, and the edge-spring and bending forces. Forces go
    /// into the motion vectors and weights as the CPU path's totalWeightedMoves and totalWeights do.
    /// </summary>
    public class PainterlyKernelCluster
    {
        public readonly Action<Index1D, ArrayView2D<int, Stride2D.DenseX>, ArrayView<Vector3>, ArrayView<Vector3>, ArrayView<int>, ArrayView<int>> FaceNormalKernel;
        public readonly Action<Index1D, ArrayView<int>, ArrayView2D<int, Stride2D.DenseX>, ArrayView<Vector3>, ArrayView<Vector3>> VertexNormalKernel;
        public readonly Action<Index1D, ArrayView<int>, ArrayView<int>, ArrayView<int>> CompactActiveFaces;
        public readonly Action<Index1D, ArrayView<Vector3>, ArrayView<Vector3>, ArrayView<int>, ArrayView<int>, ArrayView<int>, ArrayView<float>> HashKeyKernel;
        public readonly Action<Index1D, ArrayView<int>, ArrayView<int>, ArrayView<int>> StartIndicesKernel;
        public readonly Action<Index1D, ArrayView<int>, ArrayView<Vector3>, ArrayView<float>> ClearVectorsKernel;
        public readonly Action<Index2D, ArrayView<Vector3>, ArrayView<int>, ArrayView<Vector3>, ArrayView<float>, ArrayView<float>, ArrayView<Vector3>, ArrayView<int>, ArrayView<int>, ArrayView<int>, ArrayView<int3>> LoadedKernel;
        public readonly Action<Index1D, ArrayView<Vector3>, ArrayView<HalfEdgeGPU>, ArrayView<int>, ArrayView<Vector3>, ArrayView<float>, ArrayView<float>, ArrayView<float>> BendingKernel;

        public PainterlyKernelCluster(Accelerator accelerator)
        {
            FaceNormalKernel = accelerator.LoadAutoGroupedStreamKernel<Index1D, ArrayView2D<int, Stride2D.DenseX>, ArrayView<Vector3>, ArrayView<Vector3>, ArrayView<int>, ArrayView<int>>(FaceNormals);
            VertexNormalKernel = accelerator.LoadAutoGroupedStreamKernel<Index1D, ArrayView<int>, ArrayView2D<int, Stride2D.DenseX>, ArrayView<Vector3>, ArrayView<Vector3>>(VertexNormals);
            CompactActiveFaces = accelerator.LoadAutoGroupedStreamKernel<Index1D, ArrayView<int>, ArrayView<int>, ArrayView<int>>(CompactFaces);
            HashKeyKernel = accelerator.LoadAutoGroupedStreamKernel<Index1D, ArrayView<Vector3>, ArrayView<Vector3>, ArrayView<int>, ArrayView<int>, ArrayView<int>, ArrayView<float>>(HashKeys);
            StartIndicesKernel = accelerator.LoadAutoGroupedStreamKernel<Index1D, ArrayView<int>, ArrayView<int>, ArrayView<int>>(StartIndices);
            ClearVectorsKernel = accelerator.LoadAutoGroupedStreamKernel<Index1D, ArrayView<int>, ArrayView<Vector3>, ArrayView<float>>(ClearVectors);
            LoadedKernel = accelerator.LoadAutoGroupedStreamKernel<Index2D, ArrayView<Vector3>, ArrayView<int>, ArrayView<Vector3>, ArrayView<float>, ArrayView<float>, ArrayView<Vector3>, ArrayView<int>, ArrayView<int>, ArrayView<int>, ArrayView<int3>>(Collisions);
            BendingKernel = accelerator.LoadAutoGroupedStreamKernel<Index1D, ArrayView<Vector3>, ArrayView<HalfEdgeGPU>, ArrayView<int>, ArrayView<Vector3>, ArrayView<float>, ArrayView<float>, ArrayView<float>>(EdgeAndBending);
        }

        static void AtomicAdd(ArrayView<Vector3> vectors, int index, Vector3 v)
        {
            Atomic.Add(ref vectors[index].X, v.X);
            Atomic.Add(ref vectors[index].Y, v.Y);
            Atomic.Add(ref vectors[index].Z, v.Z);
        }

        /// <summary>Unit normal of each (triangle) face; a face is flagged when one of its vertices is.</summary>
        static void FaceNormals(Index1D f, ArrayView2D<int, Stride2D.DenseX> faces, ArrayView<Vector3> verts, ArrayView<Vector3> faceNormals, ArrayView<int> vertexFlags, ArrayView<int> faceFlags)
        {
            int a = faces[f, 0], b = faces[f, 1], c = faces[f, 2];
            faceNormals[f] = Vector3.Normalize(Vector3.Cross(verts[b] - verts[a], verts[c] - verts[a]));
            faceFlags[f] = vertexFlags[a] > 0 || vertexFlags[b] > 0 || vertexFlags[c] > 0 ? 1 : 0;
        }

        /// <summary>Unit sum of the normals of the faces around each listed vertex (the face row ends at -1).</summary>
        static void VertexNormals(Index1D i, ArrayView<int> activeVerts, ArrayView2D<int, Stride2D.DenseX> vertexFaces, ArrayView<Vector3> faceNormals, ArrayView<Vector3> vertexNormals)
        {
            int v = activeVerts[i];
            var sum = new Vector3(0, 0, 0);
            for (int j = 0; j < vertexFaces.IntExtent.Y; j++)
            {
                int f = vertexFaces[v, j];
                if (f < 0) break;
                sum += faceNormals[f];
            }
            if (sum.Length > 0) vertexNormals[v] = Vector3.Normalize(sum);
        }

        /// <summary>Appends the index of every flagged face; count[0] must start at 0.</summary>
        static void CompactFaces(Index1D f, ArrayView<int> faceFlags, ArrayView<int> activeFaces, ArrayView<int> count)
        {
            if (faceFlags[f] == 1) activeFaces[Atomic.Add(ref count[0], 1)] = f;
        }

        /// <summary>Hash key of each vertex's cell (cell size cDis[0]); indices start as identity, start indices as -1.</summary>
        static void HashKeys(Index1D i, ArrayView<Vector3> verts, ArrayView<Vector3> min, ArrayView<int> indices, ArrayView<int> keys, ArrayView<int> start, ArrayView<float> cDis)
        {
            int n = (int)keys.Length;
            Vector3 p = (verts[i] - min[0]) / cDis[0];
            keys[i] = SpatialHash.HashCell((int)XMath.Floor(p.X), (int)XMath.Floor(p.Y), (int)XMath.Floor(p.Z), n);
            indices[i] = i;
            start[i] = -1;
        }

        /// <summary>After the key sort: the first position of each key.</summary>
        static void StartIndices(Index1D i, ArrayView<int> indices, ArrayView<int> keys, ArrayView<int> start)
        {
            if (i == 0 || keys[i - 1] != keys[i]) start[keys[i]] = i;
        }

        static void ClearVectors(Index1D i, ArrayView<int> search, ArrayView<Vector3> motion, ArrayView<float> weights)
        {
            motion[search[i]] = new Vector3(0, 0, 0);
            weights[search[i]] = 0;
        }

        /// <summary>
        /// One thread per (search vertex, neighbour cell): every other vertex in that cell nearer than
        /// the collision distance cDis[0] pushes the search vertex away by half the overlap times the
        /// collision weight cDis[1], as ProcessRTree does on the CPU.
        /// </summary>
        static void Collisions(Index2D index, ArrayView<Vector3> verts, ArrayView<int> search, ArrayView<Vector3> motion, ArrayView<float> weights,
            ArrayView<float> cDis, ArrayView<Vector3> min, ArrayView<int> indices, ArrayView<int> keys, ArrayView<int> start, ArrayView<int3> offsets)
        {
            int v = search[index.X];
            int n = (int)keys.Length;
            float cell = cDis[0];
            Vector3 p = verts[v];
            Vector3 c = (p - min[0]) / cell;
            int3 o = offsets[index.Y];
            int cx = (int)XMath.Floor(c.X) + o.X, cy = (int)XMath.Floor(c.Y) + o.Y, cz = (int)XMath.Floor(c.Z) + o.Z;
            int key = SpatialHash.HashCell(cx, cy, cz, n);
            int s = start[key];
            if (s < 0) return;
            for (int j = s; j < n && keys[j] == key; j++)
            {
                int other = indices[j];
                if (other == v) continue;
                Vector3 q = (verts[other] - min[0]) / cell;
                // Another cell with the same key is not this neighbour cell.
                if ((int)XMath.Floor(q.X) != cx || (int)XMath.Floor(q.Y) != cy || (int)XMath.Floor(q.Z) != cz) continue;
                Vector3 d = verts[other] - p;
                float dist = d.Length;
                if (dist <= 0 || dist > cell) continue;
                AtomicAdd(motion, v, d * (cDis[1] * 0.5f * (dist - cell) / dist));
                Atomic.Add(ref weights[v], cDis[1]);
            }
        }

        /// <summary>
        /// For each listed edge (its even half-edge): the edge spring of EdgeForce (weight bendWeights[1],
        /// only edges at least cDis[0] long) and the bending resistance of BendingResistance (weight
        /// bendWeights[0], only edges between two faces).
        /// </summary>
        static void EdgeAndBending(Index1D i, ArrayView<Vector3> verts, ArrayView<HalfEdgeGPU> halfEdges, ArrayView<int> activeHE,
            ArrayView<Vector3> motion, ArrayView<float> weights, ArrayView<float> bendWeights, ArrayView<float> cDis)
        {
            if (i >= activeHE.Length) return;
            int h = activeHE[i];
            HalfEdgeGPU he = halfEdges[h], pair = halfEdges[h + 1];
            int s = he.StartVertex, e = halfEdges[he.NextHalfEdge].StartVertex;
            float springWeight = bendWeights[1];
            Vector3 edge = verts[e] - verts[s];
            if (springWeight != 0 && edge.Length >= cDis[0])
            {
                Vector3 move = edge * (springWeight * 0.5f);
                AtomicAdd(motion, s, move);
                AtomicAdd(motion, e, -move);
                Atomic.Add(ref weights[s], springWeight);
                Atomic.Add(ref weights[e], springWeight);
            }

            if (he.AdjacentFace == -1 || pair.AdjacentFace == -1) return;
            float w = bendWeights[0];
            int a = he.StartVertex, b = pair.StartVertex;
            int c = halfEdges[he.PrevHalfEdge].StartVertex, d = halfEdges[pair.PrevHalfEdge].StartVertex;
            Vector3 pA = verts[a], pB = verts[b], pC = verts[c], pD = verts[d];
            Vector3 ab = pB - pA;
            Vector3 n1 = Vector3.Cross(ab, pC - pA), n2 = Vector3.Cross(pD - pA, ab);
            var plane = new PlaneGPU((pA + pB + pC + pD) * 0.25f, (n1 + n2) / (n1.Length + n2.Length));
            AtomicAdd(motion, a, (plane.ClosestPoint(pA) - pA) * w);
            AtomicAdd(motion, b, (plane.ClosestPoint(pB) - pB) * w);
            AtomicAdd(motion, c, (plane.ClosestPoint(pC) - pC) * w);
            AtomicAdd(motion, d, (plane.ClosestPoint(pD) - pD) * w);
            Atomic.Add(ref weights[a], w);
            Atomic.Add(ref weights[b], w);
            Atomic.Add(ref weights[c], w);
            Atomic.Add(ref weights[d], w);
        }
    }

    /// <summary>Kernels loaded on their own.</summary>
    public static class PainterlyKernel
    {
        /// <summary>
        /// GPU form of Analysis.CalculateCurvature: the mean turn between a vertex normal and its
        /// neighbours' normals, mapped to 0..1.
        /// </summary>
        public static void CalculateCurvature(Index1D index, ArrayView<Vector3> verts, ArrayView<Vector3> normals, ArrayView2D<int, Stride2D.DenseX> topology, ArrayView<int> counts, ArrayView<float> curvature)
        {
            Vector3 normal = normals[index];
            int valence = counts[index];
            float theta = 0;
            for (int i = 0; i < valence && i < topology.IntExtent.Y; i++)
            {
                int other = topology[index, i];
                if (other == -1) continue;
                var plane = new PlaneGPU(verts[index], Vector3.Cross(normal, normals[other]));
                float angle = normal.VectorAngle(normals[other], plane);
                if (angle > 1e-5f) theta += angle / valence;
            }
            float t = MathGPU.Sqrt(theta) / XMath.PI;
            curvature[index] = t > 0.001f ? XMath.Min(t, 1.0f) : 0;
        }

        /// <summary>Scales every vector to unit length.</summary>
        public static void UpdateVecs(Index1D index, ArrayView<Vector3> vecs)
        {
            vecs[index] = Vector3.Normalize(vecs[index]);
        }
    }
}
