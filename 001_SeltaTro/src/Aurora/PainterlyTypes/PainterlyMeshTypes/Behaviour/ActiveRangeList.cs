/*
 * Keeps one float per vertex in two places: a host array and an ILGPU device buffer uploaded from
 * it. The constructors either upload a zero-filled array of a given length or upload supplied
 * values. updateActiveRangeData frees the current device buffer before uploading a replacement,
 * and Dispose frees it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ILGPU;
using ILGPU.Runtime;
using ILGPU.Algorithms;
using Rhino;
using Rhino.Geometry;
using Plankton;
using PainterlyExpansion.PainterlyTypes;


namespace Aurora.PainterlyTypes.PainterlyMeshTypes.Behaviour
{
    public class ActiveRangeList
    {
        public float[] hostActiveRange;

        public MemoryBuffer1D<float, Stride1D.Dense> deviceActiveRange;

        public ActiveRangeList(int VertexCount,
                               Accelerator accelerator)
        {
            hostActiveRange = new float[VertexCount];
            deviceActiveRange = accelerator.Allocate1D(hostActiveRange);
        }

        public ActiveRangeList(float[] activeRange,
                              Accelerator accelerator)
        {
            // The caller's array is kept by reference, so later edits to it show in
            // hostActiveRange but not on the device.
            hostActiveRange = activeRange;
            deviceActiveRange = accelerator.Allocate1D(activeRange);
        }
        /// <summary>
        /// A null list becomes an empty array, which gives zero-length host and device buffers.
        /// </summary>
        public ActiveRangeList(List<float> activeRange,
                              Accelerator accelerator) : this(activeRange?.ToArray() ?? Array.Empty<float>(), accelerator)
        { }

        public void updateActiveRangeData(List<float> _activeRange,
                                          Accelerator accelerator)
        {
            deviceActiveRange.Dispose();
            deviceActiveRange = accelerator.Allocate1D(_activeRange.ToArray());
            hostActiveRange = _activeRange.ToArray();
        }


        public void Dispose()
        {
            deviceActiveRange.Dispose();
        }
    }
}
