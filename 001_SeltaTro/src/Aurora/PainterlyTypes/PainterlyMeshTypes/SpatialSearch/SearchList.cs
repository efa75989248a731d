/*
 * Turns a per-vertex activity range into a compact, ascending list of the indices whose value is
 * positive, kept both on the host and in an ILGPU buffer. It also sets up host arrays and matching
 * device buffers for a spatial hash. SearchList scans the range in 32 contiguous slices in
 * parallel, each slice into its own list, then joins the lists in slice order so the indices stay
 * sorted. SpatialHashList sizes its three int arrays to the vertex count and uploads them. Its
 * update and Dispose free the previous device buffers, so those buffers must already exist.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ILGPU;
using ILGPU.Runtime;
using ILGPU.Algorithms;
using Rhino;
using Rhino.Geometry;
using Plankton;
using PainterlyExpansion.PainterlyTypes;

namespace Aurora.PainterlyTypes.PainterlyMeshTypes.SpatialSearch
{
    public class SearchList
    {
        public int[] hostSearchList;
        public MemoryBuffer1D<int, Stride1D.Dense> deviceSearchList;

        /// <summary>
        /// Leaves both fields null, so updateSearchList cannot be the first call on such an
        /// instance: it disposes deviceSearchList before anything else.
        /// </summary>
        public SearchList()
        {
            
        }

        public SearchList(int[] activeRange,
                          Accelerator accelerator)
        {
            //---------------------------------
            //  Creating an indexes from range
            //---------------------------------
            List<int> searchList = new List<int>();
            int totalCount = 0;

            // Create thread-local buckets
            int numThreads = 32;
            // One list per slice, so no two parallel workers ever add to the same List<int>.
            var localSearchBuckets = new List<int>[numThreads];
            for (int t = 0; t < numThreads; t++)
                localSearchBuckets[t] = new List<int>();

            // Distribute into localSearchBuckets list
            Parallel.For(0, numThreads, t =>
            {
                // Integer division splits the range into contiguous slices that cover it exactly.
                // For Length 100, slice 0 is [0,3), slice 1 is [3,6) and slice 31 is [96,100).
                // With fewer than 32 entries, some slices are empty.
                int start = (t * activeRange.Length) / numThreads;
                int end = ((t + 1) * activeRange.Length) / numThreads;

                var localList = localSearchBuckets[t];
                for (int i = start; i < end; i++)
                {
                    // Only strictly positive entries are kept, so zeros and negatives drop out;
                    // for {0, 2, 0, 1} the result is {1, 3}.
                    if (activeRange[i] > 0)
                        localList.Add(i);
                }
            });

            // Flatten to final list
            for (int t = 0; t < numThreads; t++)
                searchList.AddRange(localSearchBuckets[t]);

            // Because the slices are joined in order, searchList holds the selected indices in
            // ascending order. An empty or all-nonpositive range gives a count of 0 and
            // zero-length buffers.
            totalCount = searchList.Count;

            // Create SearchList from data
            int[] searchArray = new int[totalCount];
            // Each iteration writes a distinct slot and only reads searchList, so the copy needs
            // no locking.
            Parallel.For(0, totalCount, i =>
            {
                searchArray[i] = searchList[i];
            });
            deviceSearchList = accelerator.Allocate1D(searchArray);
            hostSearchList = searchArray;
        }

        /// <summary>
        /// Repeats the constructor's selection on a float range, with the same positive-only rule
        /// and the same ascending order.
        /// </summary>
        public void updateSearchList(float[] activeRange,
                                     Accelerator accelerator)
        {
            // Disposing first means deviceSearchList must already exist.
            deviceSearchList.Dispose();

            //---------------------------------
            //  Creating an indexes from range
            //---------------------------------
            List<int> searchList = new List<int>();
            int totalCount = 0;

            // Create thread-local buckets
            int numThreads = 32;
            var localSearchBuckets = new List<int>[numThreads];
            for (int t = 0; t < numThreads; t++)
                localSearchBuckets[t] = new List<int>();

            // Distribute into localSearchBuckets list
            System.Threading.Tasks.Parallel.For(0, numThreads, t =>
            {
                int start = (t * activeRange.Length) / numThreads;
                int end = ((t + 1) * activeRange.Length) / numThreads;

                var localList = localSearchBuckets[t];
                for (int i = start; i < end; i++)
                {
                    if (activeRange[i] > 0)
                        localList.Add(i);
                }
            });

            // Flatten to final list
            for (int t = 0; t < numThreads; t++)
                searchList.AddRange(localSearchBuckets[t]);

            totalCount = searchList.Count;

            // Create SearchList from data
            int[] searchArray = new int[totalCount];
            Parallel.For(0, totalCount, i =>
            {
                searchArray[i] = searchList[i];
            });
            deviceSearchList = accelerator.Allocate1D(searchArray);
            hostSearchList = searchArray;
        }
    }



    /// <summary>
    /// Pairs a SpatialHash's Indices, HashKey and StartIndices arrays with one ILGPU int buffer
    /// each.
    /// </summary>
    public class SpatialHashList
    {
        public SpatialHash hostSpatialHash;

        public MemoryBuffer1D<int, Stride1D.Dense> deviceIndices;
        public MemoryBuffer1D<int, Stride1D.Dense> deviceKey;
        public MemoryBuffer1D<int, Stride1D.Dense> deviceStartIndices;

        /// <summary>
        /// Sizes all three arrays to VertexCount; new int arrays are zero-filled, so the device
        /// buffers start as zeros.
        /// </summary>
        public SpatialHashList(int VertexCount,
                                Accelerator accelerator)
        {
            int numPart = VertexCount;

            SpatialHash spatialHash = new SpatialHash();
            spatialHash.Indices = new int[numPart];
            spatialHash.HashKey = new int[numPart];
            spatialHash.StartIndices = new int[numPart];
            hostSpatialHash = spatialHash;
             deviceIndices = accelerator.Allocate1D(spatialHash.Indices);
             deviceKey = accelerator.Allocate1D(spatialHash.HashKey);
             deviceStartIndices = accelerator.Allocate1D(spatialHash.StartIndices);
        }

        public SpatialHashList(Plankton.PlanktonMesh planktonMesh,
                                Accelerator accelerator)
        {
            SpatialHash spatialHash = new SpatialHash();
            spatialHash.Indices = new int[planktonMesh.Vertices.Count];
            spatialHash.HashKey = new int[planktonMesh.Vertices.Count];
            spatialHash.StartIndices = new int[planktonMesh.Vertices.Count];
            hostSpatialHash = spatialHash;
            deviceIndices = accelerator.Allocate1D(spatialHash.Indices);
            deviceKey = accelerator.Allocate1D(spatialHash.HashKey);
            deviceStartIndices = accelerator.Allocate1D(spatialHash.StartIndices);
        }

        /// <summary>
        /// Uses the given SpatialHash as it is: its arrays are kept by reference on the host and
        /// uploaded with whatever lengths and contents they have.
        /// </summary>
        public SpatialHashList(SpatialHash spatialHash,
                                Accelerator accelerator)
        {
            hostSpatialHash = spatialHash;
            deviceIndices = accelerator.Allocate1D(spatialHash.Indices);
            deviceKey = accelerator.Allocate1D(spatialHash.HashKey);
            deviceStartIndices = accelerator.Allocate1D(spatialHash.StartIndices);
        }

        /// <summary>
        /// Rebuilds zeroed arrays sized to the mesh's current vertex count. The three old device
        /// buffers are freed first, so they must exist.
        /// </summary>
        public void UpdateSpatialHash(Plankton.PlanktonMesh planktonMesh,
                                      Accelerator accelerator) 
        {
            SpatialHash spatialHash = new SpatialHash();
            deviceIndices.Dispose();
            deviceKey.Dispose();
            deviceStartIndices.Dispose();
            spatialHash.Indices = new int[planktonMesh.Vertices.Count];
            spatialHash.HashKey = new int[planktonMesh.Vertices.Count];
            spatialHash.StartIndices = new int[planktonMesh.Vertices.Count];
            hostSpatialHash = spatialHash;
            deviceIndices = accelerator.Allocate1D(spatialHash.Indices);
            deviceKey = accelerator.Allocate1D(spatialHash.HashKey);
            deviceStartIndices = accelerator.Allocate1D(spatialHash.StartIndices);
        }

        /// <summary>
        /// Frees only the three device buffers; hostSpatialHash is left as it was.
        /// </summary>
        public void Dispose()
        {
                 deviceIndices.Dispose();
                 deviceKey.Dispose();
                 deviceStartIndices.Dispose();
        }
    }
}
