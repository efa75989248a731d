/*
 * Groups the GPU state of one mesh: half-edges, vertices, motion vectors, active range, spatial
 * hash, an input distance field, faces, face normals and vertex normals, plus deviceVerts, a
 * further device copy of the vertex positions. A mesh is built from a PlanktonMesh, from a Rhino
 * Mesh through FromRhinoMesh, or from positions alone, with each list built against the
 * Accelerator passed in. deviceVerts is filled last from Vertices.hostVertices, so the Vertices
 * list has to exist first. updateMeshData either swaps only deviceVerts or disposes and rebuilds
 * everything for a new PlanktonMesh.
 */
using ILGPU;
using ILGPU.Runtime;
using ILGPU.Util;
using Plankton;
using Rhino.Geometry;
using PlanktonGh;
using System.Collections.Generic;
using Aurora.PainterlyTypes.PainterlyMeshTypes.Topology;
using Aurora.PainterlyTypes.PainterlyMeshTypes.Behaviour;
using Aurora.PainterlyTypes.PainterlyMeshTypes.SpatialSearch;
using Aurora.PainterlyTypes.PainterlyMeshTypes.UserInput;
using PainterlyExpansion.PainterlyTypes;
using Rhino;

namespace Aurora.PainterlyTypes
{
    /// <summary>
    /// Represents a simple Painterly polygon mesh.
    /// </summary>
    public class PainterlyMesh
    {
        /// <summary>
        /// Per-mesh buffers, each owning its own device memory. All of them are released by
        /// Dispose.
        /// </summary>
        public PainterlyHalfEdgeList HalfEdges;
        public PainterlyVertexList Vertices;
        public MontionVectorList MotionVectors;
        public ActiveRangeList ActiveRange;
        public SpatialHashList SpatialHash;
        public InputVariables InputVariables;
        public FaceNormals FaceNormals;
        public PainterlyFaceList Faces;
        public Normals Normals;
        #region GPU Device BUffers
        public MemoryBuffer1D<Vector3, Stride1D.Dense> deviceVerts;
        #endregion

        /// <summary>
        /// Leaves every field null; FromRhinoMesh starts from here and assigns each field.
        /// </summary>
        public PainterlyMesh() { }
        /// <summary>
        /// Builds a vertex-only mesh. Every other list stays null.
        /// </summary>
        public PainterlyMesh(Vector3[] verts, Accelerator accelerator)
        {
            // Allocate1D with an array allocates a buffer of the same length and copies the
            // positions into it.
            this.deviceVerts = accelerator.Allocate1D<Vector3>(verts);
        }
        public PainterlyMesh(PlanktonMesh planktonMesh, List<float> activeRange, VertexTopology vertexTopology, Accelerator accelerator)
        {
            this.HalfEdges = new PainterlyHalfEdgeList(planktonMesh, accelerator);
            this.Vertices = new PainterlyVertexList(planktonMesh, vertexTopology, accelerator);
            this.MotionVectors = new MontionVectorList(planktonMesh, accelerator);
            this.ActiveRange = new ActiveRangeList(activeRange, accelerator);
            this.SpatialHash = new SpatialHashList(planktonMesh, accelerator);
            this.InputVariables = new InputVariables(planktonMesh, accelerator);
            this.Faces = new PainterlyFaceList(planktonMesh, accelerator);
            // Sized with a zero-filled array first. The normals are then computed from the host
            // vertex and face arrays, so Vertices and Faces must already be built.
            // calculateFaceNormals replaces these buffers with new ones holding the results.
            this.FaceNormals = new FaceNormals(new Vector3[planktonMesh.Faces.Count], accelerator);
            this.FaceNormals.calculateFaceNormals(this.Vertices, this.Faces, accelerator);
            this.Normals = new Normals(new Vector3[planktonMesh.Vertices.Count], accelerator);
            this.deviceVerts = accelerator.Allocate1D<Vector3>(Vertices.hostVertices);
        }

        /// <summary>
        /// Replaces only the device positions, and every other list keeps its earlier size.
        /// deviceVerts must already be allocated, or the Dispose call throws a
        /// NullReferenceException.
        /// </summary>
        public void updateMeshData(Vector3[] verts, Accelerator accelerator)
        {
            this.deviceVerts.Dispose();
            this.deviceVerts = accelerator.Allocate1D<Vector3>(verts);
        }

        public void updateMeshData(PlanktonMesh planktonMesh, Accelerator accelerator)
        {
            // All per-vertex and per-face lists are rebuilt so they match the new counts.
            Dispose();
            this.HalfEdges = new PainterlyHalfEdgeList(planktonMesh, accelerator);
            this.Vertices = new PainterlyVertexList(planktonMesh, accelerator);
            this.MotionVectors = new MontionVectorList(planktonMesh, accelerator);
            // Unlike the constructor, the active range is sized from the vertex count rather than
            // taken from a supplied list. The vertex list is also built without a vertex topology.
            this.ActiveRange = new ActiveRangeList(planktonMesh.Vertices.Count, accelerator);
            this.SpatialHash = new SpatialHashList(planktonMesh, accelerator);
            this.InputVariables = new InputVariables(planktonMesh, accelerator);
            this.Faces = new PainterlyFaceList(planktonMesh, accelerator);
            this.FaceNormals = new FaceNormals(new Vector3[planktonMesh.Faces.Count], accelerator);
            this.FaceNormals.calculateFaceNormals(this.Vertices, this.Faces, accelerator);
            this.Normals = new Normals(new Vector3[planktonMesh.Vertices.Count], accelerator);
            this.deviceVerts = accelerator.Allocate1D<Vector3>(Vertices.hostVertices);
            RhinoSupport.ToPlanktonMesh(new Mesh());
        }

        // Frees GPU buffers
        public void Dispose()
        {
            // Each call is null-conditional, so a mesh from the vertex-only constructor, where
            // only deviceVerts is set, can be disposed.
            deviceVerts?.Dispose();
            HalfEdges?.Dispose();
            Vertices?.Dispose();
            MotionVectors?.Dispose();
            ActiveRange?.Dispose();
            SpatialHash?.Dispose();
            InputVariables?.Dispose();
            Faces?.Dispose();
            FaceNormals?.Dispose();
            Normals?.Dispose();
        }

        /// <summary>
        /// Builds every list from the vertex and face counts of a Rhino Mesh. topoDepth goes to the
        /// vertex list, mouseSampleDepth sets the column count of the per-vertex distance field,
        /// and TriangleFacesOnly goes to the face list. Face normals are not computed here and stay
        /// zero vectors.
        /// </summary>
        public static PainterlyMesh FromRhinoMesh(Mesh sourceMesh, Accelerator accelerator, int topoDepth = 16, int mouseSampleDepth = 25, bool TriangleFacesOnly = true)
        {
            PainterlyMesh result = new PainterlyMesh();
            Mesh rhMesh = sourceMesh;
            int vertCount = rhMesh.Vertices.Count;
            int faceCount = rhMesh.Faces.Count;

            result.Vertices = new PainterlyVertexList(rhMesh, accelerator, topoDepth);

            result.MotionVectors = new MontionVectorList(vertCount, accelerator);
            result.ActiveRange = new ActiveRangeList(vertCount, accelerator);
            result.InputVariables = new InputVariables(vertCount, accelerator, mouseSampleDepth);
            result.SpatialHash = new SpatialHashList(vertCount, accelerator);

            result.FaceNormals = new FaceNormals(faceCount, accelerator);
            result.Normals = new Normals(vertCount, accelerator);

            result.Faces = new PainterlyFaceList(rhMesh, accelerator, TriangleFacesOnly);


            result.HalfEdges = new PainterlyHalfEdgeList(rhMesh, accelerator, false);

            result.deviceVerts = accelerator.Allocate1D<Vector3>(result.Vertices.hostVertices);

            return result;
        }
    }
}
