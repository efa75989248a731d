/*
 * Polls a named scale on a background thread and reports changes in stability. Start takes an
 * initial reading, and the worker then compares each new reading with the previous one every
 * Interval milliseconds. Going to stable calls DoOnStable and going to motion calls DoOnMotion,
 * while repeated equal readings call neither.
 */
using System.Threading;
using SeltaTro.Garvevo;

namespace SeltaTro.Template.Application
{
    public class ScaleMonitor
    {
        private Thread worker;

        //The interval, in milliseconds, betweem checks of the motion status.
        public int Interval { get; set; }

        //The name of the scalePLC object
        public string ScaleName { get; set; }

        //True is the worker threat has been started
        public bool Started { get; protected set; }

        /// <summary>
        /// Last reading, so the handlers fire on transitions and not on every poll.
        /// </summary>
        private bool IsStable;

        private void CheckMotionStatus()
        {
            bool NewIsStable = ScaleManager.IsStable(ScaleName);

            if (NewIsStable && !IsStable)
            {
                DoOnStable();
            }

            if (IsStable && !NewIsStable)
            {
                DoOnMotion();
            }

            IsStable = NewIsStable;
        }

        public void Start()
        {
            Started = true;
            IsStable = ScaleManager.IsStable(ScaleName);
            worker = new Thread(MonitorSetpoints);
            worker.Start();
        }

        public void Stop()
        {
            // Only clears the flag; the worker exits after its current sleep, without being
            // joined.
            Started = false;
        }

        private void MonitorSetpoints()
        {
            while (Started)
            {
                // A failed reading is swallowed so the loop keeps running, and IsStable keeps its
                // old value until a reading succeeds.
                try
                {
                    CheckMotionStatus();
                }
                catch
                {
                }
                Thread.Sleep(Interval);
            }
        }
               
        private void DoOnStable()
        {
        }

        public void DoOnMotion()
        {
        }
    }
}
