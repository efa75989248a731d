// Stand-in for Grasshopper's document: it holds the objects and runs solutions. Expired objects are solved
// when a solution is requested; scheduled callbacks run just before the solution they schedule. The host
// program calls ProcessSolutions from its own loop, which stands in for Rhino's message loop.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Rhino;

namespace Grasshopper.Kernel
{
    public class GH_Document
    {
        public delegate void GH_ScheduleDelegate(GH_Document document);

        readonly object _lock = new object();
        readonly List<GH_DocumentObject> _objects = new List<GH_DocumentObject>();
        readonly List<(long due, GH_ScheduleDelegate callback)> _scheduled = new List<(long, GH_ScheduleDelegate)>();
        bool _solutionRequested;

        public bool AddObject(GH_DocumentObject obj, bool update)
        {
            obj.Document = this;
            _objects.Add(obj);
            obj.AddedToDocument(this);
            if (update) RequestSolution();
            return true;
        }

        public void RemoveObject(GH_DocumentObject obj, bool update)
        {
            if (!_objects.Remove(obj)) return;
            obj.RemovedFromDocument(this);
            obj.Document = null;
            if (update) RequestSolution();
        }

        /// <summary>Asks for a solution in 'milliseconds'; the callback runs right before it.</summary>
        public void ScheduleSolution(int milliseconds, GH_ScheduleDelegate callback)
        {
            lock (_lock)
            {
                _scheduled.Add((Stopwatch.GetTimestamp() + milliseconds * Stopwatch.Frequency / 1000, callback));
                Monitor.PulseAll(_lock);
            }
        }

        internal void RequestSolution()
        {
            lock (_lock)
            {
                _solutionRequested = true;
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>Solves every expired object, in the order they were added.</summary>
        public void NewSolution(bool expireAllObjects)
        {
            lock (_lock) _solutionRequested = false;
            foreach (GH_DocumentObject obj in _objects.ToList())
            {
                if (expireAllObjects) obj.Expired = true;
                if (!obj.Expired) continue;
                // A component may expire itself again while it solves; that stays for the next solution.
                if (obj is GH_Component component) component.ComputeData();
                else obj.Expired = false;
            }
        }

        /// <summary>
        /// Waits up to waitMilliseconds for a requested or scheduled solution and runs it, raising
        /// RhinoApp.Idle while there is nothing to do. Returns whether a solution ran.
        /// </summary>
        public bool ProcessSolutions(int waitMilliseconds)
        {
            long end = Stopwatch.GetTimestamp() + waitMilliseconds * Stopwatch.Frequency / 1000;
            while (true)
            {
                List<GH_ScheduleDelegate> due;
                bool run;
                lock (_lock)
                {
                    long now = Stopwatch.GetTimestamp();
                    due = _scheduled.Where(s => s.due <= now).Select(s => s.callback).ToList();
                    _scheduled.RemoveAll(s => s.due <= now);
                    run = _solutionRequested || due.Count > 0;
                    if (!run)
                    {
                        if (now >= end) return false;
                        Monitor.Wait(_lock, 2);
                    }
                }
                if (run)
                {
                    foreach (GH_ScheduleDelegate callback in due) callback(this);
                    NewSolution(false);
                    return true;
                }
                RhinoApp.RaiseIdle();
            }
        }
    }
}
