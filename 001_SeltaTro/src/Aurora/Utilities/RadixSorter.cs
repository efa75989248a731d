/*
 * Sorts int keys together with int values by radix. ParallelRadixSort is the complete host
 * routine: a binary radix sort, lowest bit first, that on each pass marks keys with a zero bit and
 * exclusive-scans those marks. It then scatters zeros before ones in their original order,
 * swapping source and destination arrays between passes. The other methods are ILGPU kernel bodies
 * for device variants: digit extraction and histograms, scatters driven by bucket offsets, per-bit
 * flags, and a chunked exclusive scan (BlockScanKernel, then running block sums, then
 * AddOffSetKernel or the blockSums OffsetScatterKernel).
 */
using ILGPU;
using ILGPU.Runtime;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Aurora.Utilities
{
    public  static class RadixSorter
    {
        /// <summary>
        /// Computes the digit inline and writes to bucketOff[b] + localIdx[i]. So bucketOff must
        /// hold each bucket's start index, and localIdx each element's rank within its bucket.
        /// Example: shift 4, mask 15, key 53 gives digit 3.
        /// </summary>
        static public void FusedScatterKernel(Index1D idx, ArrayView<int> srcKeys, ArrayView<int> srcVals, ArrayView<int> localIdx, ArrayView<int> bucketOff, int shift, int mask, ArrayView<int> dstKeys, ArrayView<int> dstVals)
        {
            int i = (int)idx;
            int k = srcKeys[i];
            int b = (k >> shift) & mask;
            int dest = bucketOff[b] + localIdx[i];
            dstKeys[dest] = k;
            dstVals[dest] = srcVals[i];
        }
        /// <summary>
        /// Here localIdxBuf already holds absolute destinations, as LocalIdxKernel produces when
        /// its prefixBuf starts as the bucket start offsets.
        /// </summary>
        static public void FusedScatterKernel(Index1D idx, ArrayView<int> srcKeys, ArrayView<int> srcVals, ArrayView<int> localIdxBuf, ArrayView<int> dstKeys, ArrayView<int> dstVals)
        {
            int i = (int)idx;                  // one thread per element
            int destIndex = localIdxBuf[i];
            dstKeys[destIndex] = srcKeys[i];
            dstVals[destIndex] = srcVals[i];
        }
        /// <summary>
        /// Each Atomic.Add advances prefixBuf[k], so after the launch it holds bucket ends and a
        /// new copy is needed for the next pass. The slot order inside a bucket follows thread
        /// execution order, not input order.
        /// </summary>
        public static void LocalIdxKernel(
            Index1D idx,
            ArrayView<int> digitBuf,   // precomputed digits
            ArrayView<int> prefixBuf,  // copied bucket prefix sums
            ArrayView<int> localIdxBuf) // per-element placement offsets
        {
            int k = digitBuf[idx];                      // this element’s digit
            int pos = Atomic.Add(ref prefixBuf[k], 1);  // claim next free slot in bucket
            localIdxBuf[idx] = pos;                     // where we’ll write it
        }
        /// <summary>
        /// Adds to hist without clearing it, so hist must be zeroed before each pass and have mask
        /// + 1 entries.
        /// </summary>
        static public void HistogramKernel(Index1D idx, ArrayView<int> srcKeys, ArrayView<int> hist, int shift, int mask)
        {
            int i = idx;
            int k = srcKeys[i];
            int b = (k >> shift) & mask;
            Atomic.Add(ref hist[b], 1);
        }

        /// <summary>
        /// Same placement as the inline-digit FusedScatterKernel, but the digit is read from
        /// digitBuf. Input order within a bucket is kept only if the localIdx ranks follow it.
        /// </summary>
        public static void StableScatterKernel(Index1D idx, ArrayView<int> srcKeys, ArrayView<int> srcVals, ArrayView<int> digitBuf, ArrayView<int> localIdx, ArrayView<int> bucketOff, ArrayView<int> dstKeys, ArrayView<int> dstVals)
        {
            int i = (int)idx;
            int b = digitBuf[i];
            int dest = bucketOff[b] + localIdx[i];
            dstKeys[dest] = srcKeys[i];
            dstVals[dest] = srcVals[i];
        }
        public static void ComputeDigitKernel(Index1D idx, ArrayView<int> srcKeys, ArrayView<int> digitBuf, int shift, int mask)
        {
            int i = idx;
            int k = srcKeys[i];
            digitBuf[i] = (k >> shift) & mask;
        }

        /// <summary>
        /// bucketOff is consumed like prefixBuf in LocalIdxKernel: it must start as bucket starts
        /// and is left at bucket ends.
        /// </summary>
        public static void AtomicScatterKernel(Index1D idx, ArrayView<int> srcKeys, ArrayView<int> srcVals, ArrayView<int> digitBuf, ArrayView<int> bucketOff, ArrayView<int> dstKeys, ArrayView<int> dstVals)
        {
            int digit = digitBuf[idx];
            int dest = Atomic.Add(ref bucketOff[digit], 1);
            dstKeys[dest] = srcKeys[idx];
            dstVals[dest] = srcVals[idx];
        }
        /// <summary>
        /// flags and zeroMask are complements per element. zeroMask is the array to exclusive-scan,
        /// giving each zero its destination.
        /// </summary>
        public static void BuildFlagsKernel(Index1D index, ArrayView<int> srcKeys, ArrayView<int> flags, ArrayView<int> zeroMask, int bitMask)
        {
            var zero = (srcKeys[index] & bitMask) == 0;
            flags[index] = zero ? 0 : 1;
            zeroMask[index] = zero ? 1 : 0;
        }

        public static void ScatterKernel(Index1D index, ArrayView<int> srcKeys, ArrayView<int> srcVals, ArrayView<int> isZero, ArrayView<int> flags, ArrayView<int> dstKeys, ArrayView<int> dstVals, int zeroCount)
        {
            // A zeroCount of -1 makes the kernel write nothing.
            if (zeroCount != -1)
            {
                // Zeros go to their scanned index and ones to zeroCount plus the number of ones
                // before them. Example: flags 0, 1, 0 with isZero scanned to 0, 1, 1 and zeroCount
                // 2 place the elements at 0, 2, 1.
                int dstIdx =
    (flags[index] == 0)
        ? isZero[index]
        : (int)(zeroCount + ((index - isZero[index])));

                dstKeys[dstIdx] = srcKeys[index];
                dstVals[dstIdx] = srcVals[index];
            }
        }
        /// <summary>
        /// The sorted data can end in the caller's arrays or in the scratch arrays, so both arrays
        /// are passed by ref and reassigned. With two or more passes, the caller's original arrays
        /// also serve as scratch and are overwritten. values must be at least as long as keys.
        /// </summary>
        public static void ParallelRadixSort(
    ref int[] keys,
    ref int[] values)
        {
            int n = keys.Length;
            int[] srcKeys = keys;
            int[] srcValues = values;
            int[] dstKeys = new int[n];
            int[] dstValues = new int[n];

            int[] flags = new int[n];
            int[] isZero = new int[n];

            // Max() throws on an empty array. The bit count comes from the largest key, or covers
            // all 32 bits when any key is negative. Example:
            // maxKey 10 gives floor(log2 10)=3, so bits 0 to 3 are sorted.
            int maxKey = srcKeys.Max();
            // For maxKey 0 with no negative keys, no pass is made. For
            // maxKey 1 it gives 0, so a single pass is made.
            int maxBit = srcKeys.Min() < 0 ? 31 : (maxKey > 0 ? (int)Math.Floor(Math.Log(maxKey, 2)) : -1);

            for (int bit = 0; bit <= maxBit; bit++)
            {
                int bitMask = 1 << bit;

                Parallel.For(0, n, i =>
                {
                    // The sign bit is inverted so negative keys go first.
                    bool isZero0 = ((srcKeys[i] & bitMask) == 0) != (bit == 31);
                    flags[i] = isZero0 ? 0 : 1;
                    isZero[i] = isZero0 ? 1 : 0;
                });

                // After the scan, isZero[i] counts the zero-bit keys before i, which is i's
                // destination if its own bit is zero.
                ParallelExclusiveScan(isZero);

                // The scan is exclusive, so the last element's own mark is added back. Example:
                // marks 1, 0, 1, 1 scan to 0, 1, 1, 2, and the last key is a zero, giving 3.
                int zeroCount = isZero[n - 1] + (flags[n - 1] == 0 ? 1 : 0);
                Parallel.For(0, n, i =>
                {
                    int dstIdx =
        (flags[i] == 0)
            ? isZero[i]
            : zeroCount + (i - isZero[i]);

                    dstKeys[dstIdx] = srcKeys[i];
                    dstValues[dstIdx] = srcValues[i];
                });
                // This pass's output becomes the next pass's input, so after the final swap
                // srcKeys holds the sorted data.
                Swap(ref srcKeys, ref dstKeys);
                Swap(ref srcValues, ref dstValues);
            }

            keys = srcKeys;
            values = srcValues;
        }

        public static void Swap(
    ref int[] a,
    ref int[] b)
        {
            int[] tmp = a;
            a = b;
            b = tmp;
        }
        /// <summary>
        /// Scans in place in three steps: each of ProcessorCount chunks is scanned locally while
        /// its total is kept, the totals are summed in order, and each chunk after the first adds
        /// the sum of the chunks before it. Example: n 10 on 4 processors gives chunks of 3, 3, 3
        /// and 1.
        /// </summary>
        public static void ParallelExclusiveScan(int[] data)
        {
            int n = data.Length;
            int p = Environment.ProcessorCount;
            int chunkSize = (n + p - 1) / p;

            int[] sums = new int[p];

            Parallel.For(0, p, t =>
            {
                int start = t * chunkSize;
                int end = Math.Min(start + chunkSize, n);

                int sum = 0;
                for (int i = start; i < end; i++)
                {
                    int value = data[i];
                    data[i] = sum;
                    sum += value;
                }

                sums[t] = sum;
            });

            // After this loop sums[t] is the total of chunks 0 to t, so sums[t - 1] is the offset
            // for chunk t.
            for (int t = 1; t < p; t++)
                sums[t] += sums[t - 1];

            Parallel.For(1, p, t =>
            {
                int offset = sums[t - 1];

                int start = t * chunkSize;
                int end = Math.Min(start + chunkSize, n);

                for (int i = start; i < end; i++)
                    data[i] += offset;
            });
        }

        public static void ExclusiveScan(
            Accelerator accel,
            ArrayView<int> isZero,
            int length)
        {
        }

        /// <summary>
        /// One thread scans one chunk serially. Its total goes to blockSums, which must become
        /// running sums before AddOffSetKernel or the blockSums overload of OffsetScatterKernel
        /// reads it.
        /// </summary>
        public static void BlockScanKernel(Index1D index, ArrayView<int> isZero, ArrayView<int> blockSums, int chunkSize)
        {
            int n = (int)isZero.Length;
            int blockId = index.X;
            int start = blockId * chunkSize;
            int end = Min(start + chunkSize, n);

            int sum = 0;
            for (int i = start; i < end; i++)
            {
                int v = isZero[i];   // local to block
                isZero[i] = sum;
                sum += v;
            }

            // write block total
            blockSums[blockId] = sum;
        }

        public static void ScanBlockSums()
        {
            }

        /// <summary>
        /// Block 0 already holds final values. Block b adds blockSums[b - 1], the total of every
        /// earlier block once blockSums holds running sums.
        /// </summary>
        public static void AddOffSetKernel(Index1D index, ArrayView<int> isZero, ArrayView<int> blockSums, int chunkSize)
        {
            int blockId = index.X;
            if (blockId == 0) return;

            int n = (int)isZero.Length;
            int offset = blockSums[blockId - 1];

            int start = blockId * chunkSize;
            int end = Min(start + chunkSize, n);

            for (int i = start; i < end; i++)
            {
                isZero[i] += offset;
            }
        }

        public static void OffsetScatterKernel(
    Index1D idx,
    ArrayView<int> srcKeys,
    ArrayView<int> srcVals,
    ArrayView<int> zeroMask,
    ArrayView<int> flags,
    ArrayView<int> dstKeys,
    ArrayView<int> dstVals,
    int zeroCount)
        {
            int i = (int)idx;

            int dstIdx = (flags[i] == 0)
                ? zeroMask[i]
                : (zeroCount + (i - zeroMask[i]));

            dstKeys[dstIdx] = srcKeys[i];
            dstVals[dstIdx] = srcVals[i];
        }

        /// <summary>
        /// Runs one thread per element and adds its block's offset itself, so no separate
        /// AddOffSetKernel launch is needed. chunkSize must match the one BlockScanKernel used.
        /// </summary>
        public static void OffsetScatterKernel(Index1D index, ArrayView<int> srcKeys, ArrayView<int> srcVals, ArrayView<int> isZero, ArrayView<int> flags, ArrayView<int> blockSums, int chunkSize, ArrayView<int> dstKeys, ArrayView<int> dstVals, int zeroCount)
        {
            int i = index.X;
            int n = (int)isZero.Length;
            int blockId = i / chunkSize;
            int offset = 0;
            if (blockId > 0) offset = blockSums[blockId - 1];
            int scanVal = isZero[i] + offset;

            if (flags[i] == 0)
            {
                int dst = scanVal;
                dstKeys[dst] = srcKeys[i];
                dstVals[dst] = srcVals[i];
            }
            else
            {
                int onesBefore = i - scanVal; // # of ones before this position
                int dst = zeroCount + onesBefore;
                dstKeys[dst] = srcKeys[i];
                dstVals[dst] = srcVals[i];
            }
        }

        /// <summary>
        /// Clips the last chunk to the array length in the block kernels.
        /// </summary>
        public static int Min(int a, int b)
        {
            return a < b ? a : b;
        }


    }
}
