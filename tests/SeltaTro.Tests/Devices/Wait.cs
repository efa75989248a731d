/*
 * Polls a condition on the calling thread every 10 ms until it is true, and returns false once
 * more than the given milliseconds (default 3000) have passed.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace SeltaTro.Tests.Devices
{
    static class Wait
    {
        public static bool Until(Func<bool> condition, int milliseconds = 3000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds) return false;
                Thread.Sleep(10);
            }
            return true;
        }
    }
}
