/*
 * Moves the vertices of a sculpted mesh and copies the results into Rhino meshes. Vertices whose
 * activeRange is above zero are gathered and paired with neighbours within CollisionDistance,
 * through either a GPU-built spatial hash or an RTree. Each close pair adds equal and opposite
 * push-apart moves into totalWeightedMoves and matching weights into totalWeights, and
 * ActiveSmooth divides the two for boundary vertices. The brush methods move vertices near a mouse
 * point, with a linear falloff over mRad and optional damping from edgeRange. The rest rebuild or
 * patch Rhino meshes from a Plankton half-edge mesh and host-side normal buffers, and collect the
 * deduplicated faces around active vertices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Grasshopper;
using ghgl;
using ghio;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Geometry;
using Grasshopper.Kernel.Types;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.HTML;
using PainterlyExpansion;
using Plankton;
using PlanktonGh;
using Eto.Forms;
using Eto.Drawing;
using ILGPU;
using ILGPU.Runtime;
using MeshFace = Rhino.Geometry.MeshFace;
using ILGPU.Algorithms;
using GH_IO.Serialization;

namespace Aurora
{
    public partial class PainterlyBehaviors : GLShaderComponentBase
    {
        public partial class PainterlyExpansionMesh
        {
            /// <summary>
            /// Finds close vertex pairs through the GPU spatial hash and adds their push-apart
            /// moves to the shared totals. It returns the indices of active vertices, so callers
            /// can reuse the same list for later passes.
            /// </summary>
            private List<int> SearchSpatialHash()
            {
                var searchList = new List<int>();

                for (int i = 0; i < Mesh.Vertices.Count; i++)
                    if (activeRange[i] > 0) searchList.Add(i);

                // ptBounds is sized to the vertex count first, so each parallel iteration writes
                // only its own slot.
                ptBounds = new List<Point3d>();
                ptBounds.AddRange(new Point3d[Mesh.Vertices.Count]);
                Parallel.For(0, Mesh.Vertices.Count, i =>
                {
                    ptBounds[i] = Mesh.Vertices[i].ToPoint3d();
                });

                // Scaling by 1.1 about the centre pushes the minimum corner out by 5% of each
                // extent on every side; an extent of 0..10 becomes -0.5..10.5. That corner goes
                // into minBounds[0], and both building and searching the hash use it, so the two
                // must agree.
                var bbox = new BoundingBox(ptBounds);
                bbox.Transform(Transform.Scale(bbox.Center, 1.1));
                var vecMin = new PainterlyExpansion.PainterlyTypes.Vector3(bbox.Min);
                minBounds[0] = vecMin;

                // The hash covers every vertex, active or not, and is built before any search
                // reads it.
                gpuHash.CreateSpatialHash(Mesh, vecMin, (float)CollisionDistance, Mesh.Vertices.Count);

                // bags
                var collisionIndices = new List<int>[searchList.Count];
                for (int i = 0; i < searchList.Count; i++)
                    collisionIndices[i] = new List<int>();

                // Each iteration writes only collisionIndices[i], so the lists need no lock here;
                // only the shared totals below do.
                Parallel.For(0, searchList.Count, i =>
                {
                    collisionIndices[i].AddRange(PainterlyExpansion.PainterlyTypes.SpatialHash.SearchHashGrid(Mesh, gpuHash, new PainterlyExpansion.PainterlyTypes.Vector3(Mesh.Vertices[searchList[i]].ToPoint3d()),
                                                                                           searchList[i], minBounds[0], (float)CollisionDistance, Mesh.Vertices.Count, offsets3D));
                });

                Parallel.For(0, collisionIndices.Length, i =>
                {
                    foreach (var collindex in collisionIndices[i])
                    {
                        var distVec = Mesh.Vertices[collindex].ToPoint3d() - Mesh.Vertices[searchList[i]].ToPoint3d();
                        var dist = distVec.Length;
                        if (dist > CollisionDistance) continue;
                        // The factor is negative or zero because dist is at most
                        // CollisionDistance, so the vector flips to point away from the neighbour.
                        // Its length is CollisionWeight * 0.5 * (CollisionDistance - dist). With
                        // weight 1, distance 1 and a gap of 0.6, each vertex moves 0.2 apart, and
                        // the gap would reach 1.0 if both moves were applied in full.
                        distVec *= CollisionWeight * 0.5 * (dist - CollisionDistance) / dist;

                        // Both ends of a pair get equal and opposite moves, and both get the
                        // weight, so dividing moves by weights later gives an averaged
                        // displacement. Threads with different i can hit the same vertex here,
                        // so these += operations, which are not atomic, run under a lock.
                        lock (collisionIndices)
                        {
                            totalWeightedMoves[searchList[i]] += distVec;
                            totalWeightedMoves[collindex] -= distVec;

                            totalWeights[searchList[i]] += CollisionWeight;
                            totalWeights[collindex] += CollisionWeight;
                        }
                    }
                });
                // Only active vertices are listed, though inactive neighbours also receive moves
                // and weights.
                return searchList;
            }

            /// <summary>
            /// Does the same work as SearchSpatialHash through _rTree, which must already hold each
            /// vertex under its index as id. The tree stores the positions it was built with, but
            /// the distance test below uses current positions, so hits that have since drifted out
            /// of range are dropped there.
            /// </summary>
            private List<int> ProcessRTree(List<Point3d> samples)
            {
                var searchList = new List<int>();

                for (int i = 0; i < Mesh.Vertices.Count; i++)
                    if (activeRange[i] > 0) searchList.Add(i);

                var collisionIndices = new List<int>[searchList.Count];
                for (int i = 0; i < searchList.Count; i++)
                    collisionIndices[i] = new List<int>();

                Parallel.For(0, searchList.Count, i =>
                {
                    this._rTree.Search(new Sphere(Mesh.Vertices[searchList[i]].ToPoint3d(), CollisionDistance), (sender, args) =>
                    {
                        // Only pairs with a higher neighbour id, or with an inactive neighbour
                        // that never searches, are kept, so each pair is handled once and a
                        // vertex never collides with itself. Pairs in which both
                        // vertices are inactive are never visited.
                        if (searchList[i] < args.Id || activeRange[args.Id] <= 0) collisionIndices[i].Add(args.Id);
                    });
                });

                Parallel.For(0, collisionIndices.Length, i =>
                {
                    foreach (var collindex in collisionIndices[i])
                    {
                        Vector3d distVec = Mesh.Vertices[collindex].ToPoint3d() - Mesh.Vertices[searchList[i]].ToPoint3d();
                        double dist = distVec.Length;
                        if (dist > CollisionDistance) continue;

                        distVec *= CollisionWeight * 0.5 * (dist - CollisionDistance) / dist;

                        lock (collisionIndices)
                        {
                            totalWeightedMoves[searchList[i]] += distVec;
                            totalWeightedMoves[collindex] -= distVec;

                            totalWeights[searchList[i]] += CollisionWeight;
                            totalWeights[collindex] += CollisionWeight;
                        }
                    }
                });
                return searchList;
            }

            /// <summary>
            /// Builds a new RTree from the current vertex positions, then runs the same pair search
            /// and push-apart step as ProcessRTree. It also fills mouseIndices with the vertices
            /// near each sample point, which the brush methods can take as their index lists.
            /// </summary>
            private List<int> BuildRTree(List<Point3d> samples)
            {
                RTree rTree = new RTree();
                var searchList = new List<int>();

                // Every vertex goes into the tree so that inactive neighbours can still be found.
                // Only active ones are queued to search.
                for (int i = 0; i < Mesh.Vertices.Count; i++)
                {
                    rTree.Insert(Mesh.Vertices[i].ToPoint3d(), i);
                    if (activeRange[i] > 0) searchList.Add(i);
                }

                var collisionIndices = new List<int>[searchList.Count];
                for (int i = 0; i < searchList.Count; i++)
                    collisionIndices[i] = new List<int>();

                Parallel.For(0, searchList.Count, i =>
                {
                    rTree.Search(new Sphere(Mesh.Vertices[searchList[i]].ToPoint3d(), CollisionDistance), (sender, args) =>
                    {
                        // The same filter as in ProcessRTree keeps each pair once and skips
                        // self-hits.
                        if (searchList[i] < args.Id || activeRange[args.Id] <= 0) collisionIndices[i].Add(args.Id);
                    });
                });

                this.mouseIndices = new List<int>[samples.Count];
                for (int i = 0; i < samples.Count; i++)
                {
                    mouseIndices[i] = new List<int>();
                }
                // This loop runs sequentially. Each sample's list collects every vertex within
                // mRad of it, active or not, and a vertex near two samples appears in both lists.
                for (int i = 0; i < samples.Count; i++)
                {
                    rTree.Search(new Sphere(samples[i], PainterlyBehaviors.mRad), (sender, args) =>
                    {
                        mouseIndices[i].Add(args.Id);
                    });
                }

                Parallel.For(0, collisionIndices.Length, i =>
                {
                    foreach (var collindex in collisionIndices[i])
                    {
                        Vector3d distVec = Mesh.Vertices[collindex].ToPoint3d() - Mesh.Vertices[searchList[i]].ToPoint3d();
                        double dist = distVec.Length;
                        if (dist > CollisionDistance) continue;

                        distVec *= CollisionWeight * 0.5 * (dist - CollisionDistance) / dist;

                        lock (collisionIndices)
                        {
                            totalWeightedMoves[searchList[i]] += distVec;
                            totalWeightedMoves[collindex] -= distVec;

                            totalWeights[searchList[i]] += CollisionWeight;
                            totalWeights[collindex] += CollisionWeight;
                        }
                    }
                });
                return searchList;
            }

            /// <summary>
            /// Returns the active vertices in ascending index order, with no collision work.
            /// </summary>
            private List<int> ProcessSearch()
            {
                var searchList = new List<int>();

                for (int i = 0; i < Mesh.Vertices.Count; i++)
                    if (activeRange[i] > 0) searchList.Add(i);

                return searchList;
            }

            /// <summary>
            /// Moves one vertex toward a smoothed position. The route depends on whether the vertex
            /// touches a naked edge, and the result is scaled by activeRange and, when activeEdge
            /// is set, by distance from the border.
            /// </summary>
            public void ActiveSmooth(int index, double borderDist)
            {
                // Interior vertex: it is pulled toward the average of its neighbours.
                if (Mesh.Vertices.NakedEdgeCount(index) < 1)
                {
                    Point3d weight = new Point3d();
                    var neighbours = Mesh.Vertices.GetVertexNeighbours(index);
                    int neighboursI = 0;
                    foreach (var neighbour in neighbours)
                    {
                        // A -1 entry ends the neighbour list, so neighboursI counts only real
                        // neighbours.
                        if (neighbour == -1) break;
                        weight += Mesh.Vertices[neighbour].ToPoint3d();
                        neighboursI++;
                    }
                    weight /= neighboursI;
                    Vector3d spiderWeight = new Vector3d(0, 0, 0);

                    if (PainterlyBehaviors.activeEdge)
                    {
                        // edgewt is clamped to borderDist and then normalised into 0..1. With
                        // borderDist 2, an edgeRange of 0.5 gives 0.25, and anything from 2 up
                        // gives 1, so vertices near the border move less.
                        double edgewt = edgeRange[index];
                        if (edgewt > borderDist) edgewt = borderDist;
                        edgewt /= borderDist;
                        spiderWeight = (weight - Mesh.Vertices[index].ToPoint3d()) * activeRange[index] * edgewt;
                    }
                    else
                    {
                        spiderWeight = (weight - Mesh.Vertices[index].ToPoint3d()) * activeRange[index];
                    }

                    // Only a quarter of the pull is applied per call. With a neighbour average 4
                    // units away, activeRange 1 and edgewt 0.5, the vertex moves 0.5.
                    Mesh.Vertices.MoveVertex(index, spiderWeight / 4.0);

                    return;
                }

                // Boundary vertex: it takes the mean of its neighbours' averaged collision moves
                // instead of a positional average.
                Point3d sWeight = new Point3d();
                var sNeighbours = Mesh.Vertices.GetVertexNeighbours(index);
                Vector3d restWeightAgregate = new Vector3d(0, 0, 0);

                foreach (var sNeighbour in sNeighbours)
                {
                    sWeight += Mesh.Vertices[sNeighbour].ToPoint3d();
                    // totalWeightedMoves divided by totalWeights is the weighted mean move for
                    // that neighbour, and this call scales it by the activeRange of the vertex
                    // being moved.
                    restWeightAgregate += (totalWeightedMoves[sNeighbour] / totalWeights[sNeighbour]) * activeRange[index];
                }

                sWeight /= sNeighbours.Length;
                restWeightAgregate /= sNeighbours.Length;

                sWeight += restWeightAgregate;

                Vector3d restWeight = new Vector3d(0, 0, 0);

                // With activeEdge, the aggregate is scaled by edgewt. Otherwise it is multiplied
                // by activeRange[index] again, on top of the factor already applied in the loop.
                if (PainterlyBehaviors.activeEdge)
                {
                    double edgewt = edgeRange[index];
                    if (edgewt > borderDist) edgewt = borderDist;
                    edgewt /= borderDist;
                    restWeight = (restWeightAgregate * edgewt);
                }
                else
                {
                    restWeight = (restWeightAgregate * activeRange[index]);
                }

                // A neighbour whose moves and weights are both zero yields NaN from 0/0. IsValid
                // rejects that, and the vertex stays where it is.
                if (!restWeight.IsValid) return;
                // A tenth of the aggregate is applied, which makes boundary motion gentler than
                // the quarter step used for interior vertices.
                Mesh.Vertices.MoveVertex(index, restWeight / 10);
            }

            /// <summary>
            /// Brush smoothing runs in two passes. The first computes every move from the current
            /// positions, and the second applies them, so a vertex moved early does not change the
            /// neighbour averages of later vertices within the same call.
            /// </summary>
            public void LaplacianSmooth(List<int> indexes, Point3d mousePt, int iterations, double borderDist, double sculptForce)
            {
                var indexPoints = new Point3d[indexes.Count];
                var vecs = new Vector3d[indexes.Count];
                // Vertices beyond mRad from the mouse get a zero vector, so the second pass leaves
                // them in place.
                Parallel.For(0, indexes.Count, i =>
                {
                    var dist = mousePt.DistanceTo(Mesh.Vertices[indexes[i]].ToPoint3d());
                    var rad = mRad;
                    if (dist > rad)
                    {
                        vecs[i] = new Vector3d(0, 0, 0);
                        return;
                    }

                    Point3d weight = new Point3d();
                    var neighbours = Mesh.Vertices.GetVertexNeighbours(indexes[i]);
                    foreach (var neighbour in neighbours) weight += Mesh.Vertices[neighbour].ToPoint3d();
                    weight /= neighbours.Length;
                    var spiderWeight = weight - Mesh.Vertices[indexes[i]].ToPoint3d();

                    // uiAdjust is 5 / sculptForce, floored at 1. With sculptForce 2.5, uiAdjust is
                    // 2, and a vertex at half the radius gets intensity 0.25, moving an eighth of
                    // the way to its neighbour average. A force of 5 or more gives full strength.
                    // A force of zero makes uiAdjust infinite, so intensity and the move are 0.
                    double uiAdjust = 5 / sculptForce;
                    if (uiAdjust < 1) uiAdjust = 1.0;

                    var intensity = (1 - dist / rad) / uiAdjust;
                    vecs[i] = (spiderWeight / 2.0) * intensity;
                });

                // When activeEdge is set, the edge factor from edgeRange is applied here, after
                // the falloff, using the same clamp as ActiveSmooth.
                Parallel.For(0, indexes.Count, i =>
                {
                    if (PainterlyBehaviors.activeEdge)
                    {
                        var edgewt = edgeRange[indexes[i]];
                        if (edgewt > borderDist) edgewt = borderDist;
                        edgewt /= borderDist;
                        vecs[i] *= edgewt;
                        Mesh.Vertices.MoveVertex(indexes[i], vecs[i]);
                        return;
                    }

                    Mesh.Vertices.MoveVertex(indexes[i], vecs[i]);
                });
            }

            /// <summary>
            /// Moves vertices within mRad of the mouse along camVec. The size of the move falls off
            /// linearly from the centre and scales with CollisionDistance, sculptForce and the
            /// length of camVec.
            /// </summary>
            public void StandardBrush(List<int> indexes, int key, Point3d mousePt, Vector3d camVec, double borderDist, double sculptForce)
            {
                // At the centre with camVec of length 1, CollisionDistance 1 and sculptForce 10,
                // the move is (1/6) * 0.4 * 1, about 0.067 units.
                sculptForce /= 10.0;

                Parallel.For(0, indexes.Count, i =>
                {
                    var indexPt = Mesh.Vertices[indexes[i]].ToPoint3d();
                    var dist = mousePt.DistanceTo(indexPt);
                    var rad = mRad;
                    if (dist > rad) return;
                    var intensity = (1 - dist / rad) / 6.0;
                    // key 4 reverses the direction, so the brush pushes the opposite way along
                    // camVec.
                    if (key == 4) intensity *= -1.0;

                    if (PainterlyBehaviors.activeEdge)
                    {
                        var edgewt = edgeRange[indexes[i]];
                        if (edgewt > borderDist) edgewt = borderDist;
                        edgewt /= borderDist;
                        var vec = intensity * (camVec * CollisionDistance / 2.5) * edgewt;
                        vec *= sculptForce;
                        Mesh.Vertices.MoveVertex(indexes[i], vec);
                        return;
                    }

                    var myVec = intensity * (camVec * CollisionDistance / 2.5);
                    myVec *= sculptForce;
                    Mesh.Vertices.MoveVertex(indexes[i], myVec);
                });
            }

            /// <summary>
            /// Creates a new Rhino mesh from a Plankton mesh by copying vertex positions, building
            /// faces and computing normals.
            /// </summary>
            public Mesh ToRhinoMesh(PlanktonMesh pMesh)
            {
                var originalMesh = new Mesh();
                var pV = new Rhino.Geometry.Point3f[pMesh.Vertices.Count];

                Parallel.For(0, pMesh.Vertices.Count, i =>
                {
                    pV[i] = pMesh.Vertices[i].ToPoint3f();
                });

                var pFaces = new MeshFace[pMesh.Faces.Count];
                Parallel.For(0, pMesh.Faces.Count, i =>
                {
                    try
                    {
                        // fast path if your version has it
                        int[] fv = pMesh.Faces.GetFaceVertices(i);
                        // Only triangles and quads are written. Any other vertex count leaves the
                        // default MeshFace in that slot.
                        if (fv.Length == 3) pFaces[i] = new MeshFace(fv[0], fv[1], fv[2]);
                        else if (fv.Length == 4) pFaces[i] = new MeshFace(fv[0], fv[1], fv[2], fv[3]);
                    }
                    catch (Exception e)
                    {
                        // fallback: read start vertices directly
                        int a = pMesh.Halfedges[pMesh.Faces[i].FirstHalfedge].StartVertex;
                        // The fallback walks three half-edges from the face's first half-edge, so
                        // it always yields a triangle, even for a quad.
                        int b = pMesh.Halfedges[pMesh.Halfedges[pMesh.Faces[i].FirstHalfedge].NextHalfedge].StartVertex;
                        int c = pMesh.Halfedges[pMesh.Halfedges[pMesh.Halfedges[pMesh.Faces[i].FirstHalfedge].NextHalfedge].NextHalfedge].StartVertex;
                        pFaces[i] = new MeshFace(a, b, c);   // tri example
                    }
                });

                // Vertices are added before faces, so every face index refers to an existing
                // vertex.
                originalMesh.Vertices.AddVertices(pV);
                originalMesh.Faces.AddFaces(pFaces);
                originalMesh.Normals.ComputeNormals();

                return originalMesh;

            }
            
/// <summary>
/// Writes the moved positions and vertex normals of active vertices straight into Rhino's float
/// arrays, and the face normals of PainterlyBehaviors.activeFaces when polish is set. The normals
/// come from the host buffers of pCompute.painterlyMesh rather than being recomputed.
/// </summary>
public unsafe void UpdateMeshUnsafe(PlanktonMesh pMesh, Rhino.Geometry.Mesh rhinoMesh,IReadOnlyList<int> activeVertices, bool polish) 
{
    // The writes below go through the single-precision vertex array, so double-precision vertices
    // are turned off before the lock is taken.
    rhinoMesh.Vertices.UseDoublePrecisionVertices = false;
    // An int[] is used as it stands. Any other list is copied once into an array.
    var vIndices = activeVertices as int[] ?? activeVertices.ToArray();
    int vCountRhino = rhinoMesh.Vertices.Count;
    int vCountPlank = pMesh.Vertices.Count;
    // Only indices below both meshes' vertex counts are written. The unsigned compare rejects
    // negatives in the same test, because -1 becomes 4294967295.
    int maxV = Math.Min(vCountRhino, vCountPlank);

    using (var _own = rhinoMesh.GetUnsafeLock(writeable: true))
    {
        int _len;
        Point3f* vp = _own.VertexPoint3fArray(out _len);
        Vector3f* fn = _own.FaceNormalsArray(ref _len);
        Vector3f* vn = _own.NormalVector3fArray(out _len);
		// ---------- parallel compute ----------
		if (vIndices.Length > 256)
		{
			// Above 256 vertices the work is spread over threads. Below that, the plain loop
			// avoids the scheduling cost.
			Parallel.For(0, vIndices.Length, k =>
			{
				int vi = vIndices[k];
				if ((uint)vi >= (uint)maxV) return;

				var pt = pMesh.Vertices[vi].ToPoint3f();

				// write into Rhino topology-order arrays
				vp[vi] = pt;
				var ptNormal = new Vector3f(pCompute.painterlyMesh.Normals.hostVertexNormals[vi].X, 
                                            pCompute.painterlyMesh.Normals.hostVertexNormals[vi].Y, 
                                            pCompute.painterlyMesh.Normals.hostVertexNormals[vi].Z);

				// A normal that is invalid or zero is skipped, so the vertex keeps its previous
				// normal.
				if (ptNormal.IsValid && !ptNormal.IsZero) vn[vi] = ptNormal;
			});
		} else {
			for (int k = 0; k < vIndices.Length; k++) {
				int vi = vIndices[k];
				if ((uint)vi >= (uint)maxV) continue;

				var pt = pMesh.Vertices[vi].ToPoint3f();

				vp[vi] = pt;
				var ptNormal = new Vector3f(pCompute.painterlyMesh.Normals.hostVertexNormals[vi].X, pCompute.painterlyMesh.Normals.hostVertexNormals[vi].Y, pCompute.painterlyMesh.Normals.hostVertexNormals[vi].Z);

				if (ptNormal.IsValid && !ptNormal.IsZero) vn[vi] = ptNormal;
			};
		}

        if (polish) {
			// Face normals are written only for faces in range, and threads are used above 64
			// faces.
			if (PainterlyBehaviors.activeFaces.Length > 64)
			{
				Parallel.For(0, PainterlyBehaviors.activeFaces.Length, k =>
				{
					int fi = PainterlyBehaviors.activeFaces[k];
					if ((uint)fi >= (uint)rhinoMesh.Faces.Count) return;

					MeshFace f = rhinoMesh.Faces[fi];

					var ptNormal = new Vector3f(pCompute.painterlyMesh.FaceNormals.hostFaceNormals[fi].X, 
                                                pCompute.painterlyMesh.FaceNormals.hostFaceNormals[fi].Y, 
                                                pCompute.painterlyMesh.FaceNormals.hostFaceNormals[fi].Z);
					if (ptNormal.IsValid && !ptNormal.IsZero) fn[fi] = ptNormal;
				});
			} else {
                for (int k = 0; k < PainterlyBehaviors.activeFaces.Length; k++) {
                    int fi = PainterlyBehaviors.activeFaces[k];
                    if ((uint)fi >= (uint)rhinoMesh.Faces.Count) continue;

                    MeshFace f = rhinoMesh.Faces[fi];
                    var ptNormal = new Vector3f(pCompute.painterlyMesh.FaceNormals.hostFaceNormals[fi].X, 
                                                pCompute.painterlyMesh.FaceNormals.hostFaceNormals[fi].Y, 
                                                pCompute.painterlyMesh.FaceNormals.hostFaceNormals[fi].Z);
                    if (ptNormal.IsValid && !ptNormal.IsZero) fn[fi] = ptNormal;
                };
            }
        }
    }
}

/// <summary>
/// Does the same vertex and face-normal writes as the other overload, using the given activeFaces,
/// which are always updated here. It then calls AdjustFaceForWelding on every face touching each
/// active vertex, using the vertex-to-face table in vertexFaceTopology.
/// </summary>
public unsafe void UpdateMeshUnsafe(PlanktonMesh pMesh, Rhino.Geometry.Mesh rhinoMesh, IReadOnlyList<int> activeVertices, int[] activeFaces, PainterlyExpansion.PainterlyTypes.VertexFaceTopology vertexFaceTopology)
{
    rhinoMesh.Vertices.UseDoublePrecisionVertices = false;

    var vertToFaces = vertexFaceTopology.FaceVertices;
	// faceCounts holds how many faces touch each vertex; each row of the table ends at the first -1.
	var faceCounts = vertexFaceTopology.FaceCount;

    var vIndices = activeVertices as int[] ?? activeVertices.ToArray();
    int vCountRhino = rhinoMesh.Vertices.Count;
    int vCountPlank = pMesh.Vertices.Count;
    int maxV = Math.Min(vCountRhino, vCountPlank);

    using (var _own = rhinoMesh.GetUnsafeLock(writeable: true))
    {
        int _len;
        Point3f* vp = _own.VertexPoint3fArray(out _len);
        Vector3f* fn = _own.FaceNormalsArray(ref _len);
        Vector3f* vn = _own.NormalVector3fArray(out _len);
		// ---------- parallel compute ----------
		if (vIndices.Length > 256)
		{
			Parallel.For(0, vIndices.Length, k =>
			{
				int vi = vIndices[k];
				if ((uint)vi >= (uint)maxV) return;

				var pt = pMesh.Vertices[vi].ToPoint3f();

				// write into Rhino topology-order arrays
				vp[vi] = pt;
				var ptNormal = new Vector3f(pCompute.painterlyMesh.Normals.hostVertexNormals[vi].X, pCompute.painterlyMesh.Normals.hostVertexNormals[vi].Y, pCompute.painterlyMesh.Normals.hostVertexNormals[vi].Z);

				if (ptNormal.IsValid && !ptNormal.IsZero) vn[vi] = ptNormal;
			});
		} else {
			for (int k = 0; k < vIndices.Length; k++) {
				int vi = vIndices[k];
				if ((uint)vi >= (uint)maxV) continue;

				var pt = pMesh.Vertices[vi].ToPoint3f();

				vp[vi] = pt;
				var ptNormal = new Vector3f(pCompute.painterlyMesh.Normals.hostVertexNormals[vi].X, pCompute.painterlyMesh.Normals.hostVertexNormals[vi].Y, pCompute.painterlyMesh.Normals.hostVertexNormals[vi].Z);

				if (ptNormal.IsValid && !ptNormal.IsZero) vn[vi] = ptNormal;
			};
		}

		// Face normals are written only when valid and non-zero; other faces keep their earlier
		// normals.
		if (activeFaces.Length > 64)
		{
			Parallel.For(0, activeFaces.Length, k =>
			{
				int fi = activeFaces[k];
				if ((uint)fi >= (uint)rhinoMesh.Faces.Count) return;

				MeshFace f = rhinoMesh.Faces[fi];

				var ptNormal = new Vector3f(pCompute.painterlyMesh.FaceNormals.hostFaceNormals[fi].X, pCompute.painterlyMesh.FaceNormals.hostFaceNormals[fi].Y, pCompute.painterlyMesh.FaceNormals.hostFaceNormals[fi].Z);
				if (ptNormal.IsValid && !ptNormal.IsZero) fn[fi] = ptNormal;
			});
		} else {
			for (int k = 0; k < activeFaces.Length; k++) {
                int fi = activeFaces[k];
                if ((uint)fi >= (uint)rhinoMesh.Faces.Count) continue;

                MeshFace f = rhinoMesh.Faces[fi];
                var ptNormal = new Vector3f(pCompute.painterlyMesh.FaceNormals.hostFaceNormals[fi].X, pCompute.painterlyMesh.FaceNormals.hostFaceNormals[fi].Y, pCompute.painterlyMesh.FaceNormals.hostFaceNormals[fi].Z);
                if (ptNormal.IsValid && !ptNormal.IsZero) fn[fi] = ptNormal;
            };
		}

		// ---------- re-adjust faces in parallel ----------
		if (vIndices.Length > 256)
		{
			// For each active vertex, its row in the table is walked up to faceCounts or the first
			// -1, whichever comes first, and out-of-range face indices are skipped.
			Parallel.For(0, vIndices.Length, k =>
			{
				int vi = vIndices[k];
				if ((uint)vi >= (uint)maxV) return;

				for (int j = 0; j < faceCounts[vi]; j++) {
                    int fi = vertToFaces[vi, j];
                    if (fi == -1) break;
                    // Weld location continuity only; tagging (normals) can differ per face.
                    if ((uint)fi >= (uint)rhinoMesh.Faces.Count) continue;
                    rhinoMesh.Faces.AdjustFaceForWelding(fi, vi, false);
                }
			});
		} else {
			for (int k = 0; k < vIndices.Length; k++) {
				int vi = vIndices[k];
				if ((uint)vi >= (uint)maxV) continue;

				for (int j = 0; j < faceCounts[vi]; j++) {
                    int fi = vertToFaces[vi, j];
                    if (fi == -1) break;
                    // Weld location continuity only; tagging (normals) can differ per face.
                    if ((uint)fi >= (uint)rhinoMesh.Faces.Count) continue;
                    rhinoMesh.Faces.AdjustFaceForWelding(fi, vi, false);
                }
			};
		}
    }
}

/// <summary>
/// Brings a Rhino mesh and its position list pV in line with a Plankton mesh that may have gained
/// vertices and faces. It appends the new vertices and faces, refreshes the positions of the listed
/// vertices, rewrites the faces in splitFaceList, and then recomputes the normals.
/// </summary>
public Mesh UpdateRhinoMesh(PlanktonMesh pMesh, Mesh m, List<Rhino.Geometry.Point3f> pV, List<MeshFace> pF, List<int> searchList)
{
   
	int originalVertexCount = m.Vertices.Count;
    int originalFaceCount = m.Faces.Count;
	int newVertexCount = pMesh.Vertices.Count;
	int newFaceCount = pMesh.Faces.Count;

    int flipTopology = 1;
	Rhino.Geometry.Point3f[] vert = new Rhino.Geometry.Point3f[1];
    // Vertices past the original count are appended to both pV and m, so pV must match m's vertex
    // count on entry for its indices to line up.
    if (newVertexCount > originalVertexCount) {
		vert = new Rhino.Geometry.Point3f[newVertexCount - originalVertexCount];
		Parallel.For(0, newVertexCount - originalVertexCount, i =>
		{   
			int realIndex = originalVertexCount + i;
			vert[i] = pMesh.Vertices[realIndex].ToPoint3f();
		});

		pV.AddRange(vert);
		m.Vertices.AddVertices(vert);
	}

    // Every listed vertex is refreshed in pV. Only the older ones are set on m, because appended
    // vertices already carry their current positions.
    Parallel.For(0, searchList.Count, j =>
	{
		var i = searchList[j];
		
		pV[i] = pMesh.Vertices[i].ToPoint3f();
		if (i < originalVertexCount) m.Vertices.SetVertex(i, pV[i]);
	});

    // flipTopology is fixed at 1, so this face block always runs.
    if (flipTopology != 0) {
        if (newFaceCount > originalFaceCount) {
			// New faces are built as triangles by walking three half-edges from each face's first
			// half-edge.
			MeshFace[] newFaces = new MeshFace[newFaceCount - originalFaceCount];
			Parallel.For(0, newFaceCount - originalFaceCount, i =>
			{   
				int realIndex = originalFaceCount + i;
				try {
					int a = pMesh.Halfedges[pMesh.Faces[realIndex].FirstHalfedge].StartVertex;
					int b = pMesh.Halfedges[pMesh.Halfedges[pMesh.Faces[realIndex].FirstHalfedge].NextHalfedge].StartVertex;
					int c = pMesh.Halfedges[pMesh.Halfedges[pMesh.Halfedges[pMesh.Faces[realIndex].FirstHalfedge].NextHalfedge].NextHalfedge].StartVertex;
					newFaces[i] = new MeshFace(a, b, c);
				} catch (Exception e) {
					// fallback: read start vertices directly
					int a = pMesh.Halfedges[pMesh.Faces[realIndex].FirstHalfedge].StartVertex;
					int b = pMesh.Halfedges[pMesh.Halfedges[pMesh.Faces[realIndex].FirstHalfedge].NextHalfedge].StartVertex;
					int c = pMesh.Halfedges[pMesh.Halfedges[pMesh.Halfedges[pMesh.Faces[realIndex].FirstHalfedge].NextHalfedge].NextHalfedge].StartVertex;
					newFaces[i] = new MeshFace(a, b, c);   // tri example
				}
			});

			m.Faces.AddFaces(newFaces);
		}

		// Faces listed in splitFaceList already exist in m and are overwritten in place with the
		// Plankton face's current vertices.
		Parallel.For(0, splitFaceList.Count, i =>
		{   
			var realIndex = splitFaceList[i];

			try {
				int a = pMesh.Halfedges[pMesh.Faces[realIndex].FirstHalfedge].StartVertex;
				int b = pMesh.Halfedges[pMesh.Halfedges[pMesh.Faces[realIndex].FirstHalfedge].NextHalfedge].StartVertex;
				int c = pMesh.Halfedges[pMesh.Halfedges[pMesh.Halfedges[pMesh.Faces[realIndex].FirstHalfedge].NextHalfedge].NextHalfedge].StartVertex;
				m.Faces.SetFace(realIndex, new MeshFace(a, b, c));
			} catch (Exception e) {
				// fallback: read start vertices directly
				int a = pMesh.Halfedges[pMesh.Faces[realIndex].FirstHalfedge].StartVertex;
				int b = pMesh.Halfedges[pMesh.Halfedges[pMesh.Faces[realIndex].FirstHalfedge].NextHalfedge].StartVertex;
				int c = pMesh.Halfedges[pMesh.Halfedges[pMesh.Halfedges[pMesh.Faces[realIndex].FirstHalfedge].NextHalfedge].NextHalfedge].StartVertex;
				m.Faces.SetFace(realIndex, new MeshFace(a, b, c));
			}
		});
    }
		
	// Face normals and vertex normals are both recomputed after the topology changes.
	m.FaceNormals.ComputeFaceNormals();
	m.Normals.ComputeNormals();
	return m;
}

/// <summary>
/// Returns a fresh stamp for marking faces, so a face counts as visited in the current pass only
/// when its slot equals the current stamp, and nothing has to be cleared between passes.
/// </summary>
private int NextFaceStamp()
{
    int s = Interlocked.Increment(ref _faceStampEpoch);
    // Before the counter can wrap, every slot is zeroed and counting restarts at 1. Old marks then
    // can never equal a new stamp.
    if (s == int.MaxValue)
    {
        Array.Clear(_faceStamp, 0, _faceStamp.Length);
        _faceStampEpoch = 1;
        s = 1;
    }
    return s;
}

/// <summary>
/// Returns each face touching any vertex in searchList once, in an order that depends on thread
/// scheduling. An empty searchList gives an empty array.
/// </summary>
private int[] BuildActiveFacesFast(IReadOnlyList<int> searchList, PainterlyExpansion.PainterlyTypes.VertexFaceTopology vFT, int faceCount)
{
    // A new array starts with all zeros, and stamps start at 1, so no face begins marked.
    if (_faceStamp == null || _faceStamp.Length != faceCount)
        _faceStamp = new int[faceCount];

    int stamp = NextFaceStamp();

    int maxThreads = Math.Max(1, Environment.ProcessorCount);

    // One list per worker => no contention
    var locals = new List<int>[maxThreads];
    for (int t = 0; t < maxThreads; t++)
        locals[t] = new List<int>(256);

    // Each worker takes one contiguous slice, computed in long to avoid overflow. With 10 vertices
    // and 4 workers, the slices are [0,2), [2,5), [5,7) and [7,10).
    Parallel.For(0, maxThreads, new ParallelOptions { MaxDegreeOfParallelism = maxThreads }, t =>
    {
        // chunk the searchList indices manually
        int start = (int)((long)t * searchList.Count / maxThreads);
        int end   = (int)((long)(t + 1) * searchList.Count / maxThreads);

        var localFaces = locals[t];

        for (int i = start; i < end; i++)
        {
            int v = searchList[i];

            // inner loop over k
			for (int k = 0; k < 16; k++)
			{
				// At most 16 entries are read per row, and a -1 ends the row early.
				int f = vFT.FaceVertices[v, k];
				if (f == -1) break; // end of this vertex's incident faces
				if ((uint)f >= (uint)faceCount) continue;

				// Exchange is atomic, so only the first thread to stamp a face sees a different
				// old value. Later threads see the current stamp, and each face lands in just one
				// local list.
				if (Interlocked.Exchange(ref _faceStamp[f], stamp) != stamp)
					localFaces.Add(f);
			}
        }
    });

    // Merge 
    int total = 0;
    // The total size is known first, so the merge copies each list into one exact-sized array.
    for (int t = 0; t < maxThreads; t++) total += locals[t].Count;

    var result = new int[total];
    int pos = 0;
    for (int t = 0; t < maxThreads; t++)
    {
        locals[t].CopyTo(result, pos);
        pos += locals[t].Count;
        locals[t].Clear();
    }

    return result;
}

        }
    }
}
