using ILGPU;
using ILGPU.Runtime;
using ILGPU.Runtime.CPU;
using PainterlyExpansion.PainterlyTypes;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Aurora.PainterlyTypes.PainterlyMeshTypes.Topology
{
    /// <summary>
    /// Holds per-vertex normals and an int flag per vertex on the host, each mirrored by a device
    /// buffer of the same length.
    /// </summary>
    public class Normals
    {
        public PainterlyExpansion.PainterlyTypes.Vector3[] hostVertexNormals;
        public int[] hostVertexNormalFlags;
        public MemoryBuffer1D<PainterlyExpansion.PainterlyTypes.Vector3, Stride1D.Dense> deviceVertexNormals;
        public MemoryBuffer1D<int, Stride1D.Dense> deviceVertexNormalFlags;

        /// <summary>
        /// Both arrays start zeroed, so the device buffers are uploaded as all-zero normals and
        /// flags.
        /// </summary>
        public Normals(int VertexCount, Accelerator accelerator)
        {
            int vertCount = VertexCount;
            hostVertexNormalFlags = new int[vertCount];
            deviceVertexNormalFlags = accelerator.Allocate1D(hostVertexNormalFlags);
            hostVertexNormals = new PainterlyExpansion.PainterlyTypes.Vector3[vertCount];
            deviceVertexNormals = accelerator.Allocate1D(hostVertexNormals);
        }

        /// <summary>
        /// Constructs vertex normals from the provided data and uploads them to GPU.
        /// </summary>
        public Normals(PainterlyExpansion.PainterlyTypes.Vector3[] vertexNormals, Accelerator accelerator)
        {
            hostVertexNormalFlags = new int[vertexNormals.Length];
            deviceVertexNormalFlags = accelerator.Allocate1D(hostVertexNormalFlags);
            // The caller's array is kept by reference, so later changes to it reach the host side
            // but not the device buffer.
            hostVertexNormals = vertexNormals;
            deviceVertexNormals = accelerator.Allocate1D(vertexNormals);
        }

        /// <summary>
        /// Updates existing vertex normals buffers with new data (reallocates device buffers).
        /// </summary>
        public void updateVertexNormalData(PainterlyExpansion.PainterlyTypes.Vector3[] vertexNormals, Accelerator accelerator)
        {
            // Old device buffers are released before reallocating; the flags are reset to zero
            // because the vertex count may have changed.
            deviceVertexNormals.Dispose();
            deviceVertexNormalFlags.Dispose();
            deviceVertexNormals = accelerator.Allocate1D(vertexNormals);
            hostVertexNormals = vertexNormals;
            hostVertexNormalFlags = new int[vertexNormals.Length];
            deviceVertexNormalFlags = accelerator.Allocate1D(hostVertexNormalFlags);
        }

        /// <summary>
        /// Calculates per-vertex normals by averaging the normals of the faces attached to each vertex.
        /// Uses vertexList.hostVertexFaceTopology.FaceCount[i] and hostVertexFaceTopology.FaceVertices[i,j]
        /// for the per-vertex adjacency, and faceNormals.hostFaceNormals for the face normals.
        /// </summary>
        public void calculateVertexNormals(PainterlyVertexList vertexList, PainterlyFaceList faceList, FaceNormals faceNormals, Accelerator accelerator)
        {
            var vertexNormals = new PainterlyExpansion.PainterlyTypes.Vector3[vertexList.hostVertices.Length];

            // For each vertex compute normal by summing the normals of attached faces
            Parallel.For(0, vertexList.hostVertices.Length, (i) =>
            {
                // FaceVertices[i, j] is used here as a face index into hostFaceNormals, not as a
                // vertex index.
                int faceIndex = 0;

                var faceCount = vertexList.hostVertexFaceTopology.FaceCount[i];
                // A vertex with no attached faces gets +Z instead of a zero vector, which
                // Normalize could not handle.
                if (faceCount <= 0)
                {
                    vertexNormals[i] = new PainterlyExpansion.PainterlyTypes.Vector3(0f, 0f, 1f);
                    return;
                }

                PainterlyExpansion.PainterlyTypes.Vector3 normalSum = new PainterlyExpansion.PainterlyTypes.Vector3();

                for (int j = 0; j < faceCount; j++)
                {
                    faceIndex = vertexList.hostVertexFaceTopology.FaceVertices[i, j];
                    // Negative entries are padding and are skipped, but they still count toward
                    // the divisor below; the later Normalize removes that scaling.
                    if (faceIndex < 0) continue;

                    normalSum += faceNormals.hostFaceNormals[faceIndex];
                }

                // Normalize accumulated sum into current vertex normal
                normalSum /= faceCount;
                // The division only scales the sum, so the direction comes from the sum itself;
                // opposite face normals that cancel give a zero sum.
                vertexNormals[i] = PainterlyExpansion.PainterlyTypes.Vector3.Normalize(normalSum);
            });

            // Persist new normals (dispose old buffers and upload)
            updateVertexNormalData(vertexNormals, accelerator);
        }

        public void Dispose()
        {
            deviceVertexNormals.Dispose();
            deviceVertexNormalFlags.Dispose();
        }
    }
};
