// Stand-in for the RhinoCommon Mesh members that Rhino3dm 8.32.0 lacks, computed from the mesh's own
// vertices, faces and topology.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rhino.Geometry.Collections;
using Rhino.Runtime.InteropWrappers;

namespace Rhino.Geometry
{
    public static class MeshExtensions
    {
        static readonly ConstructorInfo MeshPointCtor = typeof(MeshPoint).GetConstructor(
            BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(Mesh), typeof(MeshPointDataStruct) }, null);

        static Point3d[] Points(Mesh mesh)
        {
            var pts = new Point3d[mesh.Vertices.Count];
            for (int i = 0; i < pts.Length; i++) pts[i] = mesh.Vertices[i];
            return pts;
        }

        /// <summary>The triangles of each face: one for a triangle, two (A,B,C and A,C,D) for a quad.</summary>
        internal static IEnumerable<(int face, int a, int b, int c)> Triangles(Mesh mesh)
        {
            for (int f = 0; f < mesh.Faces.Count; f++)
            {
                MeshFace face = mesh.Faces[f];
                yield return (f, face.A, face.B, face.C);
                if (face.IsQuad) yield return (f, face.A, face.C, face.D);
            }
        }

        static double Length(Vector3d v) => Math.Sqrt(v.X * v.X + v.Y * v.Y + v.Z * v.Z);

        /// <summary>
        /// Closest point on triangle a,b,c to p, with its barycentric weights (the region tests of the
        /// usual closest-point-on-triangle construction).
        /// </summary>
        static Point3d ClosestOnTriangle(Point3d p, Point3d a, Point3d b, Point3d c, out double wa, out double wb, out double wc)
        {
            Vector3d ab = b - a, ac = c - a, ap = p - a;
            double d1 = ab * ap, d2 = ac * ap;
            if (d1 <= 0 && d2 <= 0) { wa = 1; wb = 0; wc = 0; return a; }
            Vector3d bp = p - b;
            double d3 = ab * bp, d4 = ac * bp;
            if (d3 >= 0 && d4 <= d3) { wa = 0; wb = 1; wc = 0; return b; }
            double vc = d1 * d4 - d3 * d2;
            if (vc <= 0 && d1 >= 0 && d3 <= 0) { double v = d1 / (d1 - d3); wa = 1 - v; wb = v; wc = 0; return a + ab * v; }
            Vector3d cp = p - c;
            double d5 = ab * cp, d6 = ac * cp;
            if (d6 >= 0 && d5 <= d6) { wa = 0; wb = 0; wc = 1; return c; }
            double vb = d5 * d2 - d1 * d6;
            if (vb <= 0 && d2 >= 0 && d6 <= 0) { double w = d2 / (d2 - d6); wa = 1 - w; wb = 0; wc = w; return a + ac * w; }
            double va = d3 * d6 - d5 * d4;
            if (va <= 0 && (d4 - d3) >= 0 && (d5 - d6) >= 0)
            {
                double w = (d4 - d3) / ((d4 - d3) + (d5 - d6));
                wa = 0; wb = 1 - w; wc = w; return b + (c - b) * w;
            }
            double denom = 1.0 / (va + vb + vc);
            wb = vb * denom; wc = vc * denom; wa = 1 - wb - wc;
            return a + ab * wb + ac * wc;
        }

        /// <summary>The point of the mesh closest to testPoint, or null when it is farther than maximumDistance (when that is positive).</summary>
        public static MeshPoint ClosestMeshPoint(this Mesh mesh, Point3d testPoint, double maximumDistance)
        {
            Point3d[] pts = Points(mesh);
            double best = double.MaxValue;
            var data = new MeshPointDataStruct();
            foreach (var (f, a, b, c) in Triangles(mesh))
            {
                Point3d q = ClosestOnTriangle(testPoint, pts[a], pts[b], pts[c], out double wa, out double wb, out double wc);
                double d = q.DistanceTo(testPoint);
                if (d >= best) continue;
                best = d;
                MeshFace face = mesh.Faces[f];
                double[] t = new double[4];
                int[] corners = { face.A, face.B, face.C, face.D };
                // Weights are stored per face corner, A to D, as MeshPoint.T reports them.
                for (int k = 0; k < 4; k++)
                {
                    if (corners[k] == a) t[k] += wa;
                    else if (corners[k] == b) t[k] += wb;
                    else if (corners[k] == c) t[k] += wc;
                    if (!face.IsQuad && k == 2) break;
                }
                data.m_face_index = f;
                data.m_ci_type = (uint)ComponentIndexType.MeshFace;
                data.m_ci_index = f;
                data.m_edge_index = -1;
                data.m_t0 = t[0]; data.m_t1 = t[1]; data.m_t2 = t[2]; data.m_t3 = t[3];
                data.m_Px = q.X; data.m_Py = q.Y; data.m_Pz = q.Z;
            }
            if (best == double.MaxValue || (maximumDistance > 0 && best > maximumDistance))
                return null;
            return (MeshPoint)MeshPointCtor.Invoke(new object[] { mesh, data });
        }

        /// <summary>The vertex normals blended with the mesh point's corner weights (the face normal when there are none).</summary>
        public static Vector3d NormalAt(this Mesh mesh, MeshPoint meshPoint)
        {
            if (meshPoint == null) throw new ArgumentNullException(nameof(meshPoint));
            MeshFace face = mesh.Faces[meshPoint.FaceIndex];
            double[] t = meshPoint.T;
            Vector3d n;
            if (mesh.Normals.Count == mesh.Vertices.Count)
            {
                n = (Vector3d)mesh.Normals[face.A] * t[0] + (Vector3d)mesh.Normals[face.B] * t[1] + (Vector3d)mesh.Normals[face.C] * t[2];
                if (face.IsQuad) n += (Vector3d)mesh.Normals[face.D] * t[3];
            }
            else
            {
                Point3d a = mesh.Vertices[face.A], b = mesh.Vertices[face.B], c = mesh.Vertices[face.C];
                n = Vector3d.CrossProduct(b - a, c - a);
            }
            double len = Length(n);
            return len > 0 ? n / len : Vector3d.Unset;
        }

        /// <summary>The naked edges joined into polylines, or null when the mesh has none.</summary>
        public static Polyline[] GetNakedEdges(this Mesh mesh)
        {
            MeshTopologyEdgeList edges = mesh.TopologyEdges;
            MeshTopologyVertexList tv = mesh.TopologyVertices;
            var atVertex = new Dictionary<int, List<int>>();
            for (int e = 0; e < edges.Count; e++)
            {
                if (edges.GetConnectedFaces(e).Length != 1) continue;
                IndexPair ij = edges.GetTopologyVertices(e);
                foreach (int v in new[] { ij.I, ij.J })
                {
                    if (!atVertex.TryGetValue(v, out var list)) atVertex[v] = list = new List<int>();
                    list.Add(e);
                }
            }
            if (atVertex.Count == 0) return null;

            var used = new HashSet<int>();
            var result = new List<Polyline>();
            // Walks unused naked edges from vertex 'from', appending each far end to the chain.
            List<int> Walk(int from)
            {
                var chain = new List<int>();
                int v = from;
                while (atVertex[v].Any(e => !used.Contains(e)))
                {
                    int next = atVertex[v].First(e => !used.Contains(e));
                    used.Add(next);
                    IndexPair ij = edges.GetTopologyVertices(next);
                    v = ij.I == v ? ij.J : ij.I;
                    chain.Add(v);
                }
                return chain;
            }
            // Open chains start at a vertex with one naked edge; closed loops anywhere.
            foreach (int start in atVertex.Keys.OrderBy(v => atVertex[v].Count == 1 ? 0 : 1).ToList())
            {
                if (atVertex[start].All(e => used.Contains(e))) continue;
                var chain = new List<int> { start };
                chain.AddRange(Walk(start));
                var pl = new Polyline();
                foreach (int v in chain) pl.Add(tv[v]);
                result.Add(pl);
            }
            return result.ToArray();
        }

        /// <summary>Turns faces so that neighbours cross each shared edge in opposite directions; returns how many were turned.</summary>
        public static int UnifyNormals(this Mesh mesh)
        {
            MeshTopologyVertexList tv = mesh.TopologyVertices;
            int faceCount = mesh.Faces.Count;
            var faces = new int[faceCount][];
            var edgeFaces = new Dictionary<(int, int), List<int>>();
            for (int f = 0; f < faceCount; f++)
            {
                MeshFace face = mesh.Faces[f];
                int[] vs = face.IsQuad ? new[] { face.A, face.B, face.C, face.D } : new[] { face.A, face.B, face.C };
                faces[f] = vs.Select(v => tv.TopologyVertexIndex(v)).ToArray();
                for (int k = 0; k < vs.Length; k++)
                {
                    int u = faces[f][k], w = faces[f][(k + 1) % vs.Length];
                    var key = (Math.Min(u, w), Math.Max(u, w));
                    if (!edgeFaces.TryGetValue(key, out var list)) edgeFaces[key] = list = new List<int>();
                    list.Add(f);
                }
            }
            bool Crosses(int f, int u, int w)
            {
                int[] vs = faces[f];
                for (int k = 0; k < vs.Length; k++)
                    if (vs[k] == u && vs[(k + 1) % vs.Length] == w) return true;
                return false;
            }
            var flipped = new bool[faceCount];
            var seen = new bool[faceCount];
            int count = 0;
            for (int seed = 0; seed < faceCount; seed++)
            {
                if (seen[seed]) continue;
                seen[seed] = true;
                var queue = new Queue<int>();
                queue.Enqueue(seed);
                while (queue.Count > 0)
                {
                    int f = queue.Dequeue();
                    int[] vs = faces[f];
                    for (int k = 0; k < vs.Length; k++)
                    {
                        // The edge as face f walks it once its own turn is applied.
                        int u = vs[k], w = vs[(k + 1) % vs.Length];
                        if (flipped[f]) (u, w) = (w, u);
                        foreach (int g in edgeFaces[(Math.Min(u, w), Math.Max(u, w))])
                        {
                            if (seen[g]) continue;
                            seen[g] = true;
                            // A neighbour that walks the edge the same way as f is turned.
                            flipped[g] = Crosses(g, u, w);
                            queue.Enqueue(g);
                        }
                    }
                }
            }
            for (int f = 0; f < faceCount; f++)
            {
                if (!flipped[f]) continue;
                MeshFace face = mesh.Faces[f];
                mesh.Faces.SetFace(f, face.IsQuad ? new MeshFace(face.A, face.D, face.C, face.B) : new MeshFace(face.A, face.C, face.B));
                count++;
            }
            return count;
        }

        /// <summary>Drops the stored normals and computes face and vertex normals again from the faces.</summary>
        public static bool RebuildNormals(this Mesh mesh)
        {
            mesh.Normals.Clear();
            mesh.FaceNormals.Clear();
            return mesh.FaceNormals.ComputeFaceNormals() && mesh.Normals.ComputeNormals();
        }

        /// <summary>
        /// Takes out the faces that make an edge non-manifold (shared by more than two faces): all of
        /// them, or with selective only those beyond the first two. Returns them as a mesh, or null when
        /// every edge is manifold.
        /// </summary>
        public static Mesh ExtractNonManifoldEdges(this Mesh mesh, bool selective)
        {
            MeshTopologyEdgeList edges = mesh.TopologyEdges;
            var take = new SortedSet<int>();
            for (int e = 0; e < edges.Count; e++)
            {
                int[] f = edges.GetConnectedFaces(e);
                if (f.Length > 2)
                    foreach (int fi in selective ? f.Skip(2) : f) take.Add(fi);
            }
            if (take.Count == 0) return null;
            var extracted = new Mesh();
            extracted.Vertices.AddVertices(Enumerable.Range(0, mesh.Vertices.Count).Select(i => mesh.Vertices[i]));
            extracted.Faces.AddFaces(take.Select(fi => mesh.Faces[fi]));
            extracted.Vertices.CullUnused();
            mesh.Faces.DeleteFaces(take);
            return extracted;
        }

        public static MeshUnsafeLock GetUnsafeLock(this Mesh mesh, bool writeable) => new MeshUnsafeLock(mesh, writeable);

        /// <summary>
        /// Inside an unsafe lock: corners of the face that stood where vertexIndex stood (unwelded
        /// copies) follow it to its new place, and take its normal too when copyNormal is set.
        /// Returns whether the face uses the vertex or such a copy.
        /// </summary>
        public static bool AdjustFaceForWelding(this MeshFaceList faces, int faceIndex, int vertexIndex, bool copyNormal)
        {
            MeshFace face = faces[faceIndex];
            int[] corners = face.IsQuad ? new[] { face.A, face.B, face.C, face.D } : new[] { face.A, face.B, face.C };
            if (!MeshUnsafeLock.Active.TryGetValue(faces, out MeshUnsafeLock held))
                return corners.Contains(vertexIndex);
            bool touches = false;
            foreach (int c in corners)
            {
                if (c == vertexIndex) { touches = true; continue; }
                if (held.Original[c] != held.Original[vertexIndex]) continue;
                held.Vertices[c] = held.Vertices[vertexIndex];
                if (copyNormal) held.Normals[c] = held.Normals[vertexIndex];
                touches = true;
            }
            return touches;
        }
    }
}
