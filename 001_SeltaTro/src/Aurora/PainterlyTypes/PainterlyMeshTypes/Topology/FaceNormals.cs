using ILGPU;
using ILGPU.Runtime;
using ILGPU.Runtime.Cuda;
using ILGPU.Algorithms;
using System;
using System.Security.AccessControl;
using System.Threading.Tasks;
using PainterlyExpansion.PainterlyTypes;
using Aurora.Utilities;
using Plankton;
using ILGPU.Runtime.CPU;

namespace Aurora.PainterlyTypes.PainterlyMeshTypes.Topology
{
    /// <summary>
    /// Face normals and per-face flags on host and device. Active-face indices get one slot per
    /// face, plus a single-int count buffer.
    /// </summary>
    public class FaceNormals
    {
        /// <summary>
        /// stored on cpu memory for anything that doesnt care about being fast because making gpu memory is slow
        /// </summary>
        public Vector3[] hostFaceNormals;
        public int[] hostFaceFlags;
        /// <summary>
        ///  Represents the normals of each face in the mesh.
        /// </summary>
        public MemoryBuffer1D<Vector3, Stride1D.Dense> deviceFaceNormals;
        public MemoryBuffer1D<int, Stride1D.Dense> deviceFaceFlags;
        public MemoryBuffer1D<int, Stride1D.Dense> deviceActiveFaceIndices;
        public MemoryBuffer1D<int, Stride1D.Dense> deviceActiveFaceCount;
        public int[] hostActiveFaces;

        public FaceNormals(int FaceCount, Accelerator accelerator)
        {
            this.hostFaceFlags = new int[FaceCount];
            this.deviceFaceFlags = accelerator.Allocate1D<int>(this.hostFaceFlags);

            this.hostFaceNormals = new Vector3[FaceCount]; // Stored on CPU memory
            this.deviceFaceNormals = accelerator.Allocate1D<Vector3>(this.hostFaceNormals); // Stored on GPU memory
            // Allocated with the face count but not initialised. Its contents are undefined until
            // some kernel writes them.
            this.deviceActiveFaceIndices = accelerator.Allocate1D<int>(FaceCount);
            deviceActiveFaceCount = accelerator.Allocate1D<int>(1);
            
        }
        public FaceNormals(Vector3[] faceNormals, Accelerator accelerator)
        {
            this.hostFaceFlags = new int[faceNormals.Length];
            this.deviceFaceFlags = accelerator.Allocate1D<int>(this.hostFaceFlags);
            this.hostFaceNormals = faceNormals; // Stored on CPU memory
            this.deviceFaceNormals = accelerator.Allocate1D<Vector3>(faceNormals);// Stored on GPU memory
            this.deviceActiveFaceIndices = accelerator.Allocate1D<int>(faceNormals.Length);
            deviceActiveFaceCount = accelerator.Allocate1D<int>(1);
        }
        /// <summary>
        /// Updates the face normal data with new face normals.
        /// </summary>
        /// <param name="faceNormals"></param>
        /// <param name="accelerator"></param>
        public void updateFaceNormalData(Vector3[] faceNormals, Accelerator accelerator)
        {
            // Frees and reallocates the normals, flags and active-face indices, resetting the flags to zero.
            // The active-face count buffer keeps its single slot.
            this.deviceFaceNormals.Dispose();
            this.deviceFaceFlags.Dispose(); // Prevent leak
            this.deviceActiveFaceIndices.Dispose();
            this.deviceActiveFaceIndices = accelerator.Allocate1D<int>(faceNormals.Length);
            this.hostFaceFlags = new int[faceNormals.Length];
            this.deviceFaceFlags = accelerator.Allocate1D<int>(this.hostFaceFlags);
            this.deviceFaceNormals = accelerator.Allocate1D<Vector3>(faceNormals); // Stored on GPU memory
            // The host array is kept by reference, not copied. Later edits to the caller's array
            // show on the host side but not on the device.
            this.hostFaceNormals = faceNormals; // Stored on CPU memory
        }

        /// <summary>
        /// Updates the face normal data based on the provided vertex list and face list
        /// </summary>
        /// <param name="vertexList"></param>
        /// <param name="faceList"></param>
        /// <param name="accelerator"></param>

        public void calculateFaceNormals(PainterlyVertexList vertexList, PainterlyFaceList faceList, Accelerator accelerator)
        {
            Vector3[] faceNormals = new Vector3[faceList.hostFaces.GetLength(0)];
            // Only the first three vertex indices of each face are read, so quads and n-gons get
            // the normal of their first triangle. Winding order sets which way the normal points.
            Parallel.For(0, faceList.hostFaces.GetLength(0), i =>
            {
                int v1Index = faceList.hostFaces[i, 0];
                int v2Index = faceList.hostFaces[i, 1];
                int v3Index = faceList.hostFaces[i, 2];

                Vector3 v1 = vertexList.hostVertices[v1Index];
                Vector3 v2 = vertexList.hostVertices[v2Index];
                Vector3 v3 = vertexList.hostVertices[v3Index];

                Vector3 edge1 = v2 - v1;
                Vector3 edge2 = v3 - v1;

                Vector3 faceNormal = Vector3.Cross(edge1, edge2);
                // A degenerate face with a zero cross product normalizes to NaN components.
                faceNormal = Vector3.Normalize(faceNormal);
                faceNormals[i] = faceNormal;
            });
            this.updateFaceNormalData(faceNormals, accelerator);
        }

        private static Vector3[] ComputeFaceNormalsHost(
    Vector3[] verts,
    int[,] faces)
        {
            int faceCount = faces.GetLength(0);
            var faceNormals = new Vector3[faceCount];
            Parallel.For(0, faceCount, i =>
            {
                var v0 = verts[faces[i, 0]];
                var v1 = verts[faces[i, 1]];
                var v2 = verts[faces[i, 2]];
                var normal = Vector3.Cross(v1 - v0, v2 - v0);
                faceNormals[i] = Vector3.Normalize(normal);
            }
    );
            return faceNormals;
        }

        private static Vector3[] ComputeVertexNormalsHost(VertexTopology vTopo, VertexFaceTopology vfTopo, Vector3[] faceNormals, int vertexCount)
        {
            var vertexNormals = new Vector3[vertexCount];

            Parallel.For(0, vertexCount, i =>
            {
                int faceCount = vfTopo.FaceCount[i];
                // An isolated vertex gets +Z so the normal is never zero length.
                if (faceCount <= 0)
                {
                    vertexNormals[i] = new Vector3(0f, 0f, 1f); // Default normal
                    return;
                }

                Vector3 sum = default;
                for (int f = 0; f < faceCount; f++)
                {
                    int fi = vfTopo.FaceVertices[i, f];
                    // Negative entries mark unused slots and are skipped, but they still count in
                    // the division below.
                    if (fi < 0) continue;
                    sum += faceNormals[fi];
                }

                // Dividing by a positive count does not change direction before normalizing. It
                // only scales the length.
                sum /= faceCount;
                vertexNormals[i] = Vector3.Normalize(sum);
            });

            return vertexNormals;
        }

        /// <summary>
        /// Frees the GPU buffers used for face normals. Call when done.
        /// </summary>
        public void Dispose()
        {
            deviceFaceNormals.Dispose();
            deviceFaceFlags.Dispose();
            deviceActiveFaceIndices.Dispose();
            deviceActiveFaceCount.Dispose();
        }
    }

}
