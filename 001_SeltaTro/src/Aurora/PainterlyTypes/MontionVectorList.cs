using System;
using ILGPU;
using ILGPU.Runtime;
using Plankton;
using PainterlyExpansion.PainterlyTypes;

namespace Aurora.PainterlyTypes
{
    /// <summary>
    /// Per-vertex vectors on the device: motion (accumulated forces, then each step's move), paint
    /// and sculpt vectors from the brush, and the weight each motion vector is averaged by. All
    /// start at zero.
    /// </summary>
    public class MontionVectorList
    {
        public MemoryBuffer1D<Vector3, Stride1D.Dense> deviceMotionVectors;
        public MemoryBuffer1D<Vector3, Stride1D.Dense> devicePaintVectors;
        public MemoryBuffer1D<Vector3, Stride1D.Dense> deviceSculptVectors;
        public MemoryBuffer1D<float, Stride1D.Dense> deviceWeights;

        public MontionVectorList(PlanktonMesh planktonMesh, Accelerator accelerator)
            : this(planktonMesh.Vertices.Count, accelerator)
        {
        }

        public MontionVectorList(int vertexCount, Accelerator accelerator)
        {
            deviceMotionVectors = accelerator.Allocate1D(new Vector3[vertexCount]);
            devicePaintVectors = accelerator.Allocate1D(new Vector3[vertexCount]);
            deviceSculptVectors = accelerator.Allocate1D(new Vector3[vertexCount]);
            deviceWeights = accelerator.Allocate1D(new float[vertexCount]);
        }

        /// <summary>Replaces the motion vectors (the other buffers keep their data).</summary>
        public void updateMotionVectorData(Vector3[] motionVectors, Accelerator accelerator)
        {
            deviceMotionVectors.Dispose();
            deviceMotionVectors = accelerator.Allocate1D(motionVectors);
        }

        /// <summary>Grows every buffer to at least vertexCount entries, keeping the existing values.</summary>
        public void EnsureCapacity(int vertexCount, Accelerator accelerator)
        {
            if (deviceMotionVectors.Length >= vertexCount) return;
            deviceMotionVectors = Grow(deviceMotionVectors, vertexCount, accelerator);
            devicePaintVectors = Grow(devicePaintVectors, vertexCount, accelerator);
            deviceSculptVectors = Grow(deviceSculptVectors, vertexCount, accelerator);
            deviceWeights = Grow(deviceWeights, vertexCount, accelerator);
        }

        static MemoryBuffer1D<T, Stride1D.Dense> Grow<T>(MemoryBuffer1D<T, Stride1D.Dense> buffer, int count, Accelerator accelerator) where T : unmanaged
        {
            T[] values = new T[count];
            Array.Copy(buffer.GetAsArray1D(), values, buffer.Length);
            buffer.Dispose();
            return accelerator.Allocate1D(values);
        }

        public void Dispose()
        {
            deviceMotionVectors.Dispose();
            devicePaintVectors.Dispose();
            deviceSculptVectors.Dispose();
            deviceWeights.Dispose();
        }
    }
}
