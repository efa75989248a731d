// Stand-in for the Plankton half-edge mesh library, written from how the Painterly component uses it.
// Each edge is a pair of half-edges 2k and 2k+1; a half-edge with no face (-1) lies on the border,
// and a border vertex's outgoing half-edge is its border one, so walks around a vertex see every edge.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Plankton
{
    public class PlanktonVertex
    {
        public float X, Y, Z;
        public int OutgoingHalfedge = -1;

        public PlanktonVertex(float x, float y, float z)
        {
            X = x; Y = y; Z = z;
        }
    }

    public class PlanktonHalfedge
    {
        public int StartVertex, AdjacentFace = -1, NextHalfedge = -1, PrevHalfedge = -1;
    }

    public class PlanktonFace
    {
        public int FirstHalfedge = -1;
    }

    public class PlanktonMesh
    {
        public PlanktonMesh()
        {
            Vertices = new PlanktonVertexList(this);
            Halfedges = new PlanktonHalfEdgeList(this);
            Faces = new PlanktonFaceList(this);
        }

        public PlanktonVertexList Vertices { get; }
        public PlanktonHalfEdgeList Halfedges { get; }
        public PlanktonFaceList Faces { get; }

        /// <summary>
        /// Builds the half-edges of faces given as vertex loops. Faces that would walk an edge the
        /// same way as a face already there (non-manifold or mis-oriented) are rejected.
        /// </summary>
        public void AddFaces(IEnumerable<int[]> loops)
        {
            var edgeOf = new Dictionary<(int, int), int>();
            for (int h = 0; h < Halfedges.Count; h += 2)
            {
                int a = Halfedges[h].StartVertex, b = Halfedges[h + 1].StartVertex;
                edgeOf[(Math.Min(a, b), Math.Max(a, b))] = h;
            }
            foreach (int[] loop in loops)
            {
                int f = Faces.Count;
                var face = new PlanktonFace();
                Faces.Items.Add(face);
                var hs = new int[loop.Length];
                for (int k = 0; k < loop.Length; k++)
                {
                    int u = loop[k], w = loop[(k + 1) % loop.Length];
                    if (!edgeOf.TryGetValue((Math.Min(u, w), Math.Max(u, w)), out int h))
                    {
                        h = Halfedges.Count;
                        Halfedges.Items.Add(new PlanktonHalfedge { StartVertex = u });
                        Halfedges.Items.Add(new PlanktonHalfedge { StartVertex = w });
                        edgeOf[(Math.Min(u, w), Math.Max(u, w))] = h;
                    }
                    if (Halfedges[h].StartVertex != u) h ^= 1;
                    if (Halfedges[h].AdjacentFace != -1)
                        throw new InvalidOperationException($"Edge {u}-{w} is used twice in the same direction.");
                    Halfedges[h].AdjacentFace = f;
                    hs[k] = h;
                }
                for (int k = 0; k < hs.Length; k++)
                {
                    Halfedges[hs[k]].NextHalfedge = hs[(k + 1) % hs.Length];
                    Halfedges[hs[k]].PrevHalfedge = hs[(k + hs.Length - 1) % hs.Length];
                }
                face.FirstHalfedge = hs[0];
            }
            LinkBorder();
        }

        /// <summary>Links the border half-edges into loops and points each vertex at an outgoing half-edge.</summary>
        internal void LinkBorder()
        {
            var borderFrom = new Dictionary<int, int>();
            for (int h = 0; h < Halfedges.Count; h++)
                if (Halfedges[h].AdjacentFace == -1) borderFrom[Halfedges[h].StartVertex] = h;
            for (int h = 0; h < Halfedges.Count; h++)
            {
                PlanktonHalfedge he = Halfedges[h];
                if (he.AdjacentFace != -1) continue;
                // A border half-edge runs on to the border half-edge leaving its end vertex.
                if (borderFrom.TryGetValue(Halfedges[h ^ 1].StartVertex, out int next))
                {
                    he.NextHalfedge = next;
                    Halfedges[next].PrevHalfedge = h;
                }
            }
            foreach (PlanktonVertex v in Vertices.Items) v.OutgoingHalfedge = -1;
            for (int h = 0; h < Halfedges.Count; h++)
            {
                PlanktonVertex v = Vertices[Halfedges[h].StartVertex];
                if (v.OutgoingHalfedge == -1 || Halfedges[h].AdjacentFace == -1) v.OutgoingHalfedge = h;
            }
        }

        /// <summary>Drops vertices that no half-edge leaves and renumbers the rest.</summary>
        public void Compact()
        {
            var newIndex = new int[Vertices.Count];
            var kept = new List<PlanktonVertex>();
            for (int i = 0; i < Vertices.Count; i++)
            {
                newIndex[i] = Vertices[i].OutgoingHalfedge == -1 ? -1 : kept.Count;
                if (newIndex[i] != -1) kept.Add(Vertices[i]);
            }
            if (kept.Count == Vertices.Count) return;
            foreach (PlanktonHalfedge h in Halfedges.Items) h.StartVertex = newIndex[h.StartVertex];
            Vertices.Items.Clear();
            Vertices.Items.AddRange(kept);
        }
    }

    public class PlanktonVertexList
    {
        readonly PlanktonMesh _mesh;
        internal readonly List<PlanktonVertex> Items = new List<PlanktonVertex>();

        internal PlanktonVertexList(PlanktonMesh mesh) { _mesh = mesh; }

        public int Count => Items.Count;
        public PlanktonVertex this[int index] => Items[index];

        public int Add(float x, float y, float z)
        {
            Items.Add(new PlanktonVertex(x, y, z));
            return Items.Count - 1;
        }

        public bool SetVertex(int index, float x, float y, float z)
        {
            PlanktonVertex v = Items[index];
            v.X = x; v.Y = y; v.Z = z;
            return true;
        }

        public bool MoveVertex(int index, float dx, float dy, float dz)
        {
            PlanktonVertex v = Items[index];
            v.X += dx; v.Y += dy; v.Z += dz;
            return true;
        }

        /// <summary>The half-edges leaving a vertex, turning around it (next of the pair).</summary>
        public int[] GetHalfedges(int index)
        {
            var result = new List<int>();
            int first = Items[index].OutgoingHalfedge, h = first;
            if (h == -1) return new int[0];
            do
            {
                result.Add(h);
                h = _mesh.Halfedges[h ^ 1].NextHalfedge;
            } while (h != first && h != -1 && result.Count <= _mesh.Halfedges.Count);
            return result.ToArray();
        }

        public int[] GetVertexNeighbours(int index) =>
            GetHalfedges(index).Select(h => _mesh.Halfedges[h ^ 1].StartVertex).ToArray();

        /// <summary>The faces around a vertex (the border gaps are left out).</summary>
        public int[] GetVertexFaces(int index) =>
            GetHalfedges(index).Select(h => _mesh.Halfedges[h].AdjacentFace).Where(f => f != -1).ToArray();

        /// <summary>How many of the vertex's edges lie on the border.</summary>
        public int NakedEdgeCount(int index) =>
            GetHalfedges(index).Count(h => _mesh.Halfedges.IsBoundary(h) || _mesh.Halfedges.IsBoundary(h ^ 1));
    }

    public class PlanktonHalfEdgeList
    {
        readonly PlanktonMesh _mesh;
        internal readonly List<PlanktonHalfedge> Items = new List<PlanktonHalfedge>();

        internal PlanktonHalfEdgeList(PlanktonMesh mesh) { _mesh = mesh; }

        public int Count => Items.Count;
        public PlanktonHalfedge this[int index] => Items[index];

        public int GetPairHalfedge(int index) => index ^ 1;

        public bool IsBoundary(int index) => Items[index].AdjacentFace == -1;

        public int[] GetVertices(int index) => new[] { Items[index].StartVertex, Items[index ^ 1].StartVertex };

        public double GetLength(int index)
        {
            PlanktonVertex a = _mesh.Vertices[Items[index].StartVertex], b = _mesh.Vertices[Items[index ^ 1].StartVertex];
            double dx = b.X - a.X, dy = b.Y - a.Y, dz = b.Z - a.Z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        /// <summary>
        /// Puts a new vertex (appended last, at the midpoint) on the edge of half-edge index (A to B).
        /// Afterwards index runs A to M, its pair M to A, and the new half-edge pair M to B / B to M.
        /// Returns the new half-edge that leaves M toward B.
        /// </summary>
        public int SplitEdge(int index)
        {
            int pair = index ^ 1;
            PlanktonHalfedge h = Items[index], p = Items[pair];
            int a = h.StartVertex, b = p.StartVertex;
            PlanktonVertex va = _mesh.Vertices[a], vb = _mesh.Vertices[b];
            int m = _mesh.Vertices.Add((va.X + vb.X) / 2, (va.Y + vb.Y) / 2, (va.Z + vb.Z) / 2);
            int n = Items.Count;
            var mb = new PlanktonHalfedge { StartVertex = m, AdjacentFace = h.AdjacentFace };
            var bm = new PlanktonHalfedge { StartVertex = b, AdjacentFace = p.AdjacentFace };
            Items.Add(mb);
            Items.Add(bm);
            // index: A->M, then M->B continues to the old next.
            mb.NextHalfedge = h.NextHalfedge; mb.PrevHalfedge = index;
            if (h.NextHalfedge != -1) Items[h.NextHalfedge].PrevHalfedge = n;
            h.NextHalfedge = n;
            // The pair side: B->M, then the pair (now M->A) follows.
            bm.PrevHalfedge = p.PrevHalfedge; bm.NextHalfedge = pair;
            if (p.PrevHalfedge != -1) Items[p.PrevHalfedge].NextHalfedge = n + 1;
            p.PrevHalfedge = n + 1;
            p.StartVertex = m;
            _mesh.Vertices[m].OutgoingHalfedge = p.AdjacentFace == -1 ? pair : n;
            if (_mesh.Vertices[b].OutgoingHalfedge == pair) _mesh.Vertices[b].OutgoingHalfedge = n + 1;
            return n;
        }
    }

    public class PlanktonFaceList
    {
        readonly PlanktonMesh _mesh;
        internal readonly List<PlanktonFace> Items = new List<PlanktonFace>();

        internal PlanktonFaceList(PlanktonMesh mesh) { _mesh = mesh; }

        public int Count => Items.Count;
        public PlanktonFace this[int index] => Items[index];

        public int[] GetHalfedges(int index)
        {
            var result = new List<int>();
            int first = Items[index].FirstHalfedge, h = first;
            do
            {
                result.Add(h);
                h = _mesh.Halfedges[h].NextHalfedge;
            } while (h != first && result.Count <= _mesh.Halfedges.Count);
            return result.ToArray();
        }

        public int[] GetFaceVertices(int index) =>
            GetHalfedges(index).Select(h => _mesh.Halfedges[h].StartVertex).ToArray();

        /// <summary>
        /// Splits the face holding half-edges 'to' and 'from' with a new edge from the start of 'from'
        /// to the start of 'to'. The part from 'to' onward becomes a new face (appended last); returns
        /// the new half-edge that lies in it.
        /// </summary>
        public int SplitFace(int to, int from)
        {
            PlanktonHalfEdgeList hl = _mesh.Halfedges;
            int f = hl[to].AdjacentFace;
            if (f == -1 || hl[from].AdjacentFace != f || to == from) return -1;
            int n = hl.Count, g = Items.Count;
            // n: start(to) -> start(from), closing the loop that keeps face f;
            // n+1: start(from) -> start(to), closing the loop from 'to' up to 'from' as face g.
            var keep = new PlanktonHalfedge { StartVertex = hl[to].StartVertex, AdjacentFace = f };
            var added = new PlanktonHalfedge { StartVertex = hl[from].StartVertex, AdjacentFace = g };
            hl.Items.Add(keep);
            hl.Items.Add(added);
            int beforeTo = hl[to].PrevHalfedge, beforeFrom = hl[from].PrevHalfedge;
            hl[beforeTo].NextHalfedge = n; keep.PrevHalfedge = beforeTo;
            keep.NextHalfedge = from; hl[from].PrevHalfedge = n;
            hl[beforeFrom].NextHalfedge = n + 1; added.PrevHalfedge = beforeFrom;
            added.NextHalfedge = to; hl[to].PrevHalfedge = n + 1;
            Items.Add(new PlanktonFace { FirstHalfedge = n + 1 });
            for (int h = to; h != n + 1; h = hl[h].NextHalfedge) hl[h].AdjacentFace = g;
            Items[f].FirstHalfedge = n;
            return n + 1;
        }
    }
}
