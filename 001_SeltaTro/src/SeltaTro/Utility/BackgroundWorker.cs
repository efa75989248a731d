/*
 * Runs a DoWork handler on a new dedicated thread and then raises WorkComplete. ReportProgress
 * calls are forwarded to ProgressChanged. When InvokeThrough is set and requires invoking, the
 * completion and progress events are sent to that control's thread through a blocking Invoke.
 * IsBusy and CancellationPending are plain bool fields. RunWorkerAsync sets them and the worker
 * thread clears them when it ends. Cancellation is cooperative: DoWork must poll
 * CancellationPending itself. Exceptions from DoWork or the event handlers are written to Trace
 * and do not propagate.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

namespace SeltaTro.Utility
{
    public class BackgroundWorker : System.ComponentModel.Component
    {
        private Thread thread;
        private bool _IsBusy;
        private bool _CancellationPending;

        /// <summary>
        /// When this is null, or no invoke is required, events are raised on the worker thread
        /// itself.
        /// </summary>
        public Control InvokeThrough { get; set; }

        public bool IsBusy
        {
            get
            {
                return _IsBusy;
            }
        }

        public bool CancellationPending
        {
            get
            {
                return _CancellationPending;
            }
        }

        public event ThreadEventHandler DoWork;
        public event ProgressEventHandler ProgressChanged;
        public event ThreadEventHandler WorkComplete;

        private void DoWorkComplete()
        {
            // Invoke blocks the worker until the handler returns. It re-enters this method on the
            // control's thread, where InvokeRequired is false, so the event is raised there.
            if (InvokeThrough != null && InvokeThrough.InvokeRequired)
            {
                InvokeThrough.Invoke(new ThreadEventHandler(DoWorkComplete));
                return;
            }
            if (WorkComplete != null)
                WorkComplete();
        }

        private void DoReportProgress(int progressPercentage, object userState)
        {
            if (InvokeThrough != null && InvokeThrough.InvokeRequired)
            {
                InvokeThrough.Invoke(new ProgressEventHandler(DoReportProgress),
                    new object[] { progressPercentage, userState });
                return;
            }
            if (ProgressChanged != null)
                ProgressChanged(progressPercentage, userState);
        }

        /// <summary>
        /// This only sets the flag. Work stops only if DoWork checks CancellationPending and
        /// returns.
        /// </summary>
        public void CancelAsync()
        {
            _CancellationPending = true;
        }

        /// <summary>
        /// Aborting the thread raises ThreadAbortException inside WorkerThread. It is traced there,
        /// and the finally block clears both flags again.
        /// </summary>
        public void Abort()
        {
            CancelAsync();
            _IsBusy = false;
            thread.Abort();
        }
        
        public delegate void ThreadEventHandler();
        public delegate void ProgressEventHandler(int progressPercentage, object userState);

        private void WorkerThread()
        {
            try
            {
                _IsBusy = true;
                if (DoWork != null)
                    DoWork();
                // This is reached only when DoWork returns normally, so an exception means
                // WorkComplete is never raised.
                DoWorkComplete();
            }
            catch (System.Exception e)
            {
                // Left unhandled on a plain thread, the exception would end the whole process.
                System.Diagnostics.Trace.WriteLine(e.ToString());
            }
            finally
            {
                // Clearing both flags here lets a later RunWorkerAsync call start a new run.
                _CancellationPending = false;
                _IsBusy = false;
            }
        }

        public void ReportProgress(int progressPercentage, object userState)
        {
            DoReportProgress(progressPercentage, userState);
        }
        public void ReportProgress(int progressPercentage)
        {
            DoReportProgress(progressPercentage, null);
        }

        public void RunWorkerAsync()
        {
            // A call made while a run is in progress is ignored without notice.
            if(!IsBusy)
            {
                // Setting both flags before the thread starts means a stale cancel request cannot
                // reach the new run. It also means IsBusy reads true to the caller as soon as this
                // method returns.
                _CancellationPending = false;
                _IsBusy = true;
                thread = new Thread(WorkerThread);
                thread.Start();
            }
        }

        private System.ComponentModel.IContainer components;

        public BackgroundWorker()
        {
            // This call is required by the Windows.Forms Component Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Adding this component to the container lets the container dispose it along with its
        /// other components.
        /// </summary>
        public BackgroundWorker(System.ComponentModel.IContainer container)
        {
            // Required for Windows.Forms Class Composition Designer support
            container.Add(this);

            // This call is required by the Windows.Forms Component Designer.
            InitializeComponent();
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
