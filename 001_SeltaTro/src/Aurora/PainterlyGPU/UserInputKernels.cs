using System;
using ILGPU;
using ILGPU.Runtime;
using PainterlyExpansion.PainterlyTypes;

namespace Aurora.PainterlyGPU
{
    /// <summary>
    /// The kernels that turn brush samples into activity and moves, loaded once per accelerator:
    /// ProcessUserInput is PainterlyMouseUtils.MousePaintKernel, CombineVectors is
    /// PainterlyMouseUtils.CombineVectors, and ProcessVectors turns the accumulated forces into each
    /// listed vertex's move.
    /// </summary>
    public class UserInputKernels
    {
        public readonly Action<Index1D, ArrayView<Vector3>, ArrayView<Vector3>, ArrayView<Vector3>, ArrayView<Vector3>, ArrayView<Vector3>, ArrayView<int>, ArrayView<float>,
            ArrayView2D<float, Stride2D.DenseX>, ArrayView2D<int, Stride2D.DenseX>, ArrayView<int>, ArrayView<float>, ArrayView<float>, ArrayView<int>, ArrayView<Vector3>> ProcessUserInput;
        public readonly Action<Index1D, ArrayView<int>, ArrayView<float>, ArrayView<Vector3>, ArrayView<Vector3>, ArrayView<Vector3>, ArrayView<Vector3>, ArrayView<float>, ArrayView<float>> CombineVectors;
        public readonly Action<Index1D, ArrayView<Vector3>, ArrayView<Vector3>, ArrayView<float>, ArrayView<float>, ArrayView2D<int, Stride2D.DenseX>, ArrayView<int>,
            ArrayView<float>, ArrayView<float>, ArrayView<int>, ArrayView<int>> ProcessVectors;

        public UserInputKernels(Accelerator accelerator)
        {
            ProcessUserInput = accelerator.LoadAutoGroupedStreamKernel<Index1D, ArrayView<Vector3>, ArrayView<Vector3>, ArrayView<Vector3>, ArrayView<Vector3>, ArrayView<Vector3>, ArrayView<int>, ArrayView<float>,
                ArrayView2D<float, Stride2D.DenseX>, ArrayView2D<int, Stride2D.DenseX>, ArrayView<int>, ArrayView<float>, ArrayView<float>, ArrayView<int>, ArrayView<Vector3>>(PainterlyMouseUtils.MousePaintKernel);
            CombineVectors = accelerator.LoadAutoGroupedStreamKernel<Index1D, ArrayView<int>, ArrayView<float>, ArrayView<Vector3>, ArrayView<Vector3>, ArrayView<Vector3>, ArrayView<Vector3>, ArrayView<float>, ArrayView<float>>(PainterlyMouseUtils.CombineVectors);
            ProcessVectors = accelerator.LoadAutoGroupedStreamKernel<Index1D, ArrayView<Vector3>, ArrayView<Vector3>, ArrayView<float>, ArrayView<float>, ArrayView2D<int, Stride2D.DenseX>, ArrayView<int>,
                ArrayView<float>, ArrayView<float>, ArrayView<int>, ArrayView<int>>(MoveVectors);
        }

        /// <summary>
        /// For vertex moveList[i]: the accumulated force (motion / weight) as a unit direction times the
        /// push force userParams[5] and the vertex's activity, faded near the border when
        /// userParams[2] is set (border distance userParams[1]), plus the smoothing of
        /// PainterlyMouseUtils.ActiveSmooth(index, move, ...): interior vertices (naked flag 1) go a third
        /// of the way, with the move, toward their neighbours' centre; border vertices follow a third of
        /// their neighbours' mean force (scaled by the activity twice, as there). The result replaces the motion vector.
        /// </summary>
        static void MoveVectors(Index1D i, ArrayView<Vector3> verts, ArrayView<Vector3> motion, ArrayView<float> weights, ArrayView<float> userParams,
            ArrayView2D<int, Stride2D.DenseX> neighbours, ArrayView<int> neighbourCounts, ArrayView<float> activeRange, ArrayView<float> borderRange,
            ArrayView<int> moveList, ArrayView<int> naked)
        {
            int ind = moveList[i];
            if (ind >= verts.Length) return;
            float active = activeRange[ind];
            bool fadeBorder = userParams[2] == 1.0f;
            float border = 1.0f;
            if (fadeBorder && userParams[1] > 0)
                border = borderRange[ind] > userParams[1] ? 1.0f : borderRange[ind] / userParams[1];

            Vector3 move = new Vector3(0, 0, 0);
            if (weights[ind] > 0)
            {
                Vector3 force = motion[ind] / weights[ind];
                float length = force.Length;
                if (length > 0) move = force / length * (userParams[5] * active * border);
            }

            int count = neighbourCounts[ind];
            if (count > neighbours.IntExtent.Y) count = neighbours.IntExtent.Y;
            Vector3 smooth = new Vector3(0, 0, 0);
            if (count > 0)
            {
                Vector3 centre = new Vector3(0, 0, 0);
                Vector3 meanForce = new Vector3(0, 0, 0);
                for (int j = 0; j < count; j++)
                {
                    int other = neighbours[ind, j];
                    centre += verts[other];
                    if (weights[other] > 0) meanForce += motion[other] / weights[other];
                }
                centre /= count;
                meanForce /= count;
                if (naked[ind] == 1)
                    smooth = (centre - verts[ind] + move) * (active * border / 3.0f);
                else
                    smooth = fadeBorder ? meanForce * active * border : meanForce * (active * active / 3.0f);
            }

            Vector3 result = move + smooth;
            if (float.IsNaN(result.X) || float.IsNaN(result.Y) || float.IsNaN(result.Z)) result = new Vector3(0, 0, 0);
            motion[ind] = result;
        }
    }
}
