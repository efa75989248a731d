/*
 * Supplies per-index worker methods that move mesh data between a Plankton half-edge mesh, a Rhino
 * mesh and raw pointer buffers. It also holds two tasks that prepare the mesh the enclosing class
 * uses for intersection. The worker classes take their inputs from public fields that a caller
 * fills before calling methods with a loop index, and each call writes only the slot its index
 * selects. PlanktonNormalUpdate needs its steps in order: vertex positions, then face normals from
 * those positions, then vertex normals from those face normals. For a valid input, both tasks end
 * by storing a mesh in intersectMesh and setting the warm flags, whether their probes succeed or
 * throw.
 */
namespace Aurora
{
    using System;
    using System.Collections.Generic;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using ghgl;
    using Grasshopper.Kernel;
    using Grasshopper.Kernel.Data;
    using Grasshopper.Kernel.Types;
    using ILGPU.Algorithms;
    using Plankton;
    using PlanktonGh;
    using Rhino;
    using Rhino.Geometry;
    using Rhino.Geometry.Intersect;

    public partial class PainterlyBehaviors : GLShaderComponentBase
    {
        public partial class PainterlyExpansionMesh
        {
            /// <summary>
            /// Updates positions and normals for the listed vertices and faces only, writing
            /// through vp, fn and vn. Those pointers must address buffers that stay valid while the
            /// methods run and are large enough for the highest index used.
            /// </summary>
            internal sealed class PlanktonNormalUpdate
            {
                /// <summary>
                /// vIndices and activeFaces choose which vertices and faces to update. maxV bounds
                /// vertex reads from pMesh, and vCountRhino bounds vertex-normal writes.
                /// </summary>
                public int[] vIndices;
                public int maxV;
                public PlanktonMesh pMesh;
                public int[] activeFaces;
                public Mesh rhinoMesh;
                public int vCountRhino;
                public int[] faceCounts;
                public int[,] vertToFaces;
                public unsafe Point3f* vp;
                public unsafe Vector3f* fn;
                public unsafe Vector3f* vn;
                public PlanktonNormalUpdate()
                {
                }

                internal unsafe void CopyVertex(int k)
                {
                    int vertexIndex = vIndices[k];
                    // The unsigned cast turns a negative index into a huge value, so one
                    // comparison rejects both negative and too-large indices.
                    if ((uint)vertexIndex >= (uint)maxV)
                    {
                        return;
                    }

                    Point3f source = RhinoSupport.ToPoint3f(pMesh.Vertices[vertexIndex]);
                    Point3f* target = vp + vertexIndex;
                    (*target).X = source.X;
                    (*target).Y = source.Y;
                    (*target).Z = source.Z;
                }

                internal unsafe void ComputeFaceNormal(int k)
                {
                    int faceIndex = activeFaces[k];
                    if ((uint)faceIndex >= (uint)rhinoMesh.Faces.Count)
                    {
                        return;
                    }

                    MeshFace face = rhinoMesh.Faces[faceIndex];
                    // Positions are read from vp, so CopyVertex must already have run for these
                    // vertices.
                    Point3f pA = vp[face.A];
                    Point3f pB = vp[face.B];
                    Point3f pC = vp[face.C];
                    // Triangle example: A(0,0,0), B(1,0,0), C(0,1,0) gives (1,0,0) × (0,1,0) =
                    // (0,0,1).
                    Vector3f normal = Vector3f.CrossProduct(pB - pA, pC - pA);
                    if (face.IsQuad)
                    {
                        Point3f pD = vp[face.D];
                        // For a quad, the cross products of triangles ABC and ACD are added before
                        // unitizing, so the larger half counts for more in the result.
                        normal += Vector3f.CrossProduct(pC - pA, pD - pA);
                    }

                    normal.Unitize();
                    fn[faceIndex] = normal;
                }

                internal unsafe void ComputeVertexNormal(int k)
                {
                    int vertexIndex = vIndices[k];
                    if ((uint)vertexIndex >= (uint)vCountRhino)
                    {
                        return;
                    }

                    // faceCounts gives how many columns of vertToFaces are used for this vertex; -1
                    // marks an empty slot inside that range.
                    int faceCount = faceCounts[vertexIndex];
                    Vector3f sum = Vector3f.Zero;
                    // Each fn entry has been unitized, so the sum gives an unweighted average
                    // direction. fn must already be current for the adjacent faces.
                    for (int j = 0; j < faceCount; j++)
                    {
                        if (vertToFaces[vertexIndex, j] != -1)
                        {
                            sum += fn[vertToFaces[vertexIndex, j]];
                        }
                    }

                    sum.Unitize();
                    vn[vertexIndex] = sum;
                }
            }

            /// <summary>
            /// Fills preallocated pVt and pFaces index by index from state.pMesh. Both arrays must
            /// be at least as long as the vertex and face ranges being iterated.
            /// </summary>
            internal sealed class PlanktonToRhinoConverter
            {
                public Point3f[] pVt;

                public MeshFace[] pFaces;

                public ConversionState state;
                public PlanktonToRhinoConverter()
                {
                }

                internal void CopyVertex(int i)
                {
                    pVt[i] = RhinoSupport.ToPoint3f(state.pMesh.Vertices[i]);
                }

                internal void CopyFace(int i)
                {
                    try
                    {
                        int[] vertexIds = state.pMesh.Faces.GetFaceVertices(i);
                        // A face with other than three or four vertices leaves pFaces[i] at its
                        // previous value.
                        if (vertexIds.Length == 3)
                        {
                            pFaces[i] = new MeshFace(vertexIds[0], vertexIds[1], vertexIds[2]);
                        }
                        else if (vertexIds.Length == 4)
                        {
                            pFaces[i] = new MeshFace(vertexIds[0], vertexIds[1], vertexIds[2], vertexIds[3]);
                        }
                    }
                    catch (Exception)
                    {
                        // If reading the face's vertex list throws, the face is rebuilt as a
                        // triangle from the start vertices of the first three half-edges of its
                        // loop.
                        int first = state.pMesh.Halfedges[state.pMesh.Faces[i].FirstHalfedge].StartVertex;
                        int second = state.pMesh.Halfedges[state.pMesh.Halfedges[state.pMesh.Faces[i].FirstHalfedge].NextHalfedge].StartVertex;
                        int third = state.pMesh.Halfedges[state.pMesh.Halfedges[state.pMesh.Halfedges[state.pMesh.Faces[i].FirstHalfedge].NextHalfedge].NextHalfedge].StartVertex;
                        pFaces[i] = new MeshFace(first, second, third);
                    }
                }
            }

            internal sealed class ConversionState
            {
                public PlanktonMesh pMesh;
                public List<int> searchList;
                public List<Point3f> pV;
                public Mesh m;
                public PainterlyExpansionMesh owner;
            }
        }

        private sealed class MeshWarmTask
        {
            public Mesh inputMesh;
            public MeshWarmTask()
            {
            }

            internal void Warm()
            {
                if ((inputMesh != null) && inputMesh.IsValid)
                {
                    Mesh m = inputMesh.DuplicateMesh();
                    try
                    {
                        BoundingBox box = m.GetBoundingBox(false);
                        // The ray runs from the active viewport's camera toward the mesh's
                        // bounding-box centre. A camera at the centre gives a zero vector that
                        // cannot be unitized, so -Z is used instead.
                        Point3d cameraLocation = RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.CameraLocation;
                        Vector3d rayDirection = box.Center - cameraLocation;
                        if (!rayDirection.Unitize())
                        {
                            rayDirection = -Vector3d.ZAxis;
                        }
                        Ray3d scanRay = new Ray3d(cameraLocation, rayDirection);
                        // MeshRay returns a negative distance on a miss, so the point is evaluated
                        // only on a hit; the result is discarded either way.
                        double hitDist = Intersection.MeshRay(m, scanRay);
                        Point3d hitPt = new Point3d();
                        if (hitDist >= 0.0)
                        {
                            _ = scanRay.PointAt(hitDist);
                        }

                        // The closest point to mouseSample is searched within a distance of 50;
                        // the normal at it is read from inputMesh and discarded.
                        _ = inputMesh.NormalAt(m.ClosestMeshPoint(mouseSample, 50.0));
                        _isWarmingMesh = false;
                        intersectMesh = m;
                        _isWarmComplete = true;
                    }
                    catch
                    {
                        // A failure in the probes leaves the same state as success: the duplicate
                        // is stored and the warm is marked complete.
                        _isWarmingMesh = false;
                        intersectMesh = m;
                        _isWarmComplete = true;
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the intersection mesh from the input, either from a fresh duplicate or by
        /// reusing the current intersectMesh object.
        /// </summary>
        private sealed class MeshRefreshTask
        {
            public Mesh inputMesh;
            public bool RebuildMesh;
            public MeshRefreshTask()
            {
            }

            internal void Refresh()
            {
                if ((inputMesh != null) && inputMesh.IsValid)
                {
                    Mesh warmedMesh;
                    // A fresh duplicate is taken when a rebuild is requested or when there is no
                    // valid mesh to reuse; otherwise the existing intersectMesh is reused as is.
                    if (RebuildMesh || (intersectMesh == null) || !intersectMesh.IsValid)
                    {
                        warmedMesh = inputMesh.DuplicateMesh();
                    }
                    else
                    {
                        warmedMesh = intersectMesh;
                    }

                    try
                    {
                        // A rebuild repeats MeshWarmTask's camera-ray probe. Otherwise the mesh,
                        // reused or newly duplicated, is passed with inputMesh to
                        // UpdateMeshVerticesUnsafe.
                        if (RebuildMesh)
                        {
                            BoundingBox box = warmedMesh.GetBoundingBox(false);
                            Point3d cameraLocation = RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport.CameraLocation;
                            Vector3d rayDirection = box.Center - cameraLocation;
                            if (!rayDirection.Unitize())
                            {
                                rayDirection = -Vector3d.ZAxis;
                            }
                            Ray3d scanRay = new Ray3d(cameraLocation, rayDirection);
                            double hitDist = Intersection.MeshRay(warmedMesh, scanRay);
                            Point3d hitPt = new Point3d();
                            if (hitDist >= 0.0)
                            {
                                _ = scanRay.PointAt(hitDist);
                            }
                        }
                        else
                        {
                            UpdateMeshVerticesUnsafe(warmedMesh, inputMesh);
                        }

                        _isWarmingMesh = false;
                        intersectMesh = warmedMesh;
                        _isWarmComplete = true;
                    }
                    catch
                    {
                        _isWarmingMesh = false;
                        intersectMesh = warmedMesh;
                        _isWarmComplete = true;
                    }
                }
            }
        }

        /// <summary>
        /// Copies normals already stored on a Rhino mesh into the pointer buffers instead of
        /// computing them, using the same index lists and bounds as PlanktonNormalUpdate.
        /// </summary>
        private sealed class MeshNormalCopy
        {
            public int[] vIndices;
            public int maxV;
            public Mesh pMesh;
            public int[] activeFaces;
            public Mesh rhinoMesh;
            public int vCountRhino;
            public unsafe Point3f* vp;
            public unsafe Vector3f* fn;
            public unsafe Vector3f* vn;
            public MeshNormalCopy()
            {
            }

            internal unsafe void CopyVertex(int k)
            {
                int vertexIndex = vIndices[k];
                if ((uint)vertexIndex >= (uint)maxV)
                {
                    return;
                }

                Point3f source = pMesh.Vertices[vertexIndex];
                Point3f* target = vp + vertexIndex;
                (*target).X = source.X;
                (*target).Y = source.Y;
                (*target).Z = source.Z;
            }

            internal unsafe void CopyFaceNormal(int k)
            {
                int faceIndex = activeFaces[k];
                if ((uint)faceIndex >= (uint)rhinoMesh.Faces.Count)
                {
                    return;
                }

                // The bound check uses rhinoMesh's face count, so pMesh.FaceNormals must hold an
                // entry for every index that passes it.
                fn[faceIndex] = pMesh.FaceNormals[faceIndex];
            }

            internal unsafe void CopyVertexNormal(int k)
            {
                int vertexIndex = vIndices[k];
                if ((uint)vertexIndex >= (uint)vCountRhino)
                {
                    return;
                }

                vn[vertexIndex] = pMesh.Normals[vertexIndex];
            }
        }

        private sealed class IndexedVertexCopy
        {
            public int[] vIndices;
            public int maxV;
            public Mesh pMesh;
            public unsafe Point3f* vp;
            public IndexedVertexCopy()
            {
            }

            internal unsafe void CopyVertex(int k)
            {
                int vertexIndex = vIndices[k];
                if ((uint)vertexIndex >= (uint)maxV)
                {
                    return;
                }

                Point3f source = pMesh.Vertices[vertexIndex];
                Point3f* target = vp + vertexIndex;
                (*target).X = source.X;
                (*target).Y = source.Y;
                (*target).Z = source.Z;
            }
        }

        /// <summary>
        /// Unindexed variant: the loop index is the vertex index itself, so a loop over 0..maxV−1
        /// copies every vertex.
        /// </summary>
        private sealed class VertexCopy
        {
            public int maxV;
            public Mesh pMesh;
            public unsafe Point3f* vp;
            public VertexCopy()
            {
            }

            internal unsafe void CopyVertex(int k)
            {
                int vertexIndex = k;
                if ((uint)vertexIndex >= (uint)maxV)
                {
                    return;
                }

                Point3f source = pMesh.Vertices[vertexIndex];
                Point3f* target = vp + vertexIndex;
                (*target).X = source.X;
                (*target).Y = source.Y;
                (*target).Z = source.Z;
            }
        }

        private enum DiagnosticsMode
        {
            Off,
            Basic,
            Detailed,
            Extended,
        }
    }
}
