namespace Aurora.Utilities
{
    /// <summary>
    /// Sorts key/value pairs in place by key with the host radix sort RadixSorter.ParallelRadixSort.
    /// The digit width and key limit of the call form are not needed by that binary sort, which
    /// takes its pass count from the keys.
    /// </summary>
    public static class ParallelRadixSort
    {
        public static void Sort(int[] keys, int[] values, int digitBits, int maxKey)
        {
            if (keys.Length == 0) return;
            int[] sortedKeys = keys, sortedValues = values;
            RadixSorter.ParallelRadixSort(ref sortedKeys, ref sortedValues);
            if (sortedKeys != keys) System.Array.Copy(sortedKeys, keys, keys.Length);
            if (sortedValues != values) System.Array.Copy(sortedValues, values, values.Length);
        }
    }
}
