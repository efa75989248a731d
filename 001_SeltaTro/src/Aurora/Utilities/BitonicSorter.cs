/*
 * Sorts int keys in place with a parallel bitonic network, swapping a values array in step so each
 * value stays with its key. BitonicSort orders the two halves in opposite directions in parallel,
 * then BitonicMerge compare-swaps across them and recurses. The length must be a power of two,
 * which PadToPowerOfTwo can supply.
 */
namespace Aurora.Utilities
{
    using System;
    using System.Threading.Tasks;

    public class BitonicSorter
    {
        public static void Sort(int[] keys, int[] values, bool ascending = true)
        {
            int length = keys.Length;
            // The result is zero only for powers of two and for 0, so an empty array passes and is
            // left unchanged.
            bool isPow2 = (length & length - 1) == 0;
            if (!isPow2)
            {
                throw new ArgumentException("Length must be power of 2");
            }

            BitonicSort(keys, values, 0, length, ascending);
        }

        public static void BitonicSort(int[] keys, int[] values, int low, int count, bool ascending)
        {
            if (count > 1)
            {
                int k = count / 2;
                Parallel.Invoke(() => BitonicSort(keys, values, low, k, true), () => BitonicSort(keys, values, low + k, k, false));
                BitonicMerge(keys, values, low, count, ascending);
            }
        }

        public static void BitonicMerge(int[] keys, int[] values, int low, int count, bool ascending)
        {
            if (count > 1)
            {
                int k = GreatestPowerOfTwoLessThan(count);
                // Ascending example 1,5,7,9,8,6,3,2: the pairs (7,3) and (9,2) swap, giving
                // 1,5,3,2,8,6,7,9, and then each half merges on its own.
                _ = Parallel.For(low, low + count - k, (i) => CompareAndSwap(keys, values, i, i + k, ascending));
                Parallel.Invoke(() => BitonicMerge(keys, values, low, k, ascending), () => BitonicMerge(keys, values, low + k, count - k, ascending));
            }
        }

        public static void CompareAndSwap(int[] keys, int[] values, int i, int j, bool ascending)
        {
            if (ascending && (keys[i] > keys[j]) || !ascending && (keys[i] < keys[j]))
            {
                int key = keys[i];
                keys[i] = keys[j];
                keys[j] = key;
                int value = values[i];
                values[i] = values[j];
                values[j] = value;
            }
        }

        /// <summary>
        /// n = 8 or n = 5 gives 4; n = 1 gives 0.
        /// </summary>
        public static int GreatestPowerOfTwoLessThan(int n)
        {
            int i = 1;
            while (i > 0 && i < n)
            {
                i <<= 1;
            }

            return i >> 1;
        }

        public static int[] PadToPowerOfTwo(int[] input, bool ascending)
        {
            int length = input.Length;
            int nextPow2 = 1;
            while (nextPow2 < length)
            {
                nextPow2 <<= 1;
            }

            // Pads sort to the end: MaxValue for ascending, MinValue for descending. Five keys
            // become eight.
            int pad = ascending ? int.MaxValue : int.MinValue;
            int[] padded = new int[nextPow2];
            Array.Copy(input, padded, length);
            for (int i = length; i < nextPow2; i++)
            {
                padded[i] = pad;
            }

            return padded;
        }
    }
}
