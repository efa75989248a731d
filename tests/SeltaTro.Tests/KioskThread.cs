using System;
using System.Threading;
using System.Windows.Forms;

namespace SeltaTro.Tests
{
    // The kiosk's UI thread, as Form1's: one thread with a message loop where the tests make the
    // kiosk's windows and print. The printer's status window stays with the thread that first
    // shows it, and the test threads change from test to test.
    static class KioskThread
    {
        static readonly Control control = Start();

        static Control Start()
        {
            Control created = null;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                created = new Control();
                IntPtr handle = created.Handle;
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            return created;
        }

        public static void Run(Action action) => control.Invoke(action);

        public static T Run<T>(Func<T> function) => (T)control.Invoke(function);
    }
}
