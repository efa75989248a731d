/*
 * Allocates and owns the per-cell arrays of a DimX by DimY by DimZ grid on one ILGPU accelerator:
 * a float density, a pair of int active masks, a pair of float pressures and three float velocity
 * components. Every buffer holds CellCount elements, and Dispose releases all eight.
 */
using System;
using ILGPU;
using ILGPU.Runtime;
using ILGPU.Runtime.CPU;
using ILGPU.Runtime.Cuda;
using ILGPU.Runtime.OpenCL;
using ILGPU.Algorithms;
using ILGPU.Runtime.Cuda.API;
using PainterlyExpansion;
using Plankton;
using System.Collections.Immutable;

namespace PainterlyExpansion.PainterlyGPU
{
    public sealed class EulerianGridBuffers : IDisposable
    {
        /// <summary>
        /// CellCount is the product of the three dimensions; for example, a 64 by 32 by 16 grid has
        /// 32768 cells, which is the length of each buffer.
        /// </summary>
        public int DimX, DimY, DimZ, CellCount;

        // Cell density buffer
        public MemoryBuffer1D<float, Stride1D.Dense> CellDensityBuffer;

        // Active mask buffers
        public MemoryBuffer1D<int, Stride1D.Dense> ActiveMaskA, ActiveMaskB;

        // Pressure buffers
        public MemoryBuffer1D<float, Stride1D.Dense> PressureA, PressureB;

        // Cell-center velocity buffers
        public MemoryBuffer1D<float, Stride1D.Dense> CellVelX, CellVelY, CellVelZ;

        public EulerianGridBuffers(Accelerator accelerator, int dimX, int dimY, int dimZ)
        {
            DimX = dimX;
            DimY = dimY;
            DimZ = dimZ;
            CellCount = dimX * dimY * dimZ;

            CellDensityBuffer = accelerator.Allocate1D<float>(CellCount);

            ActiveMaskA = accelerator.Allocate1D<int>(CellCount);
            ActiveMaskB = accelerator.Allocate1D<int>(CellCount);

            PressureA = accelerator.Allocate1D<float>(CellCount);
            PressureB = accelerator.Allocate1D<float>(CellCount);

            CellVelX = accelerator.Allocate1D<float>(CellCount);
            CellVelY = accelerator.Allocate1D<float>(CellCount);
            CellVelZ = accelerator.Allocate1D<float>(CellCount);
        }

        public void Dispose()
        {
            // The null-conditional calls let Dispose skip any buffer field that has been set to
            // null.
            CellDensityBuffer?.Dispose();
            ActiveMaskA?.Dispose();
            ActiveMaskB?.Dispose();
            PressureA?.Dispose();
            PressureB?.Dispose();
            CellVelX?.Dispose();
            CellVelY?.Dispose();
            CellVelZ?.Dispose();
        }
    }
}
