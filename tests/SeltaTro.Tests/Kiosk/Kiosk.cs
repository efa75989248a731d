using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SeltaTro.Controls;
using SeltaTro.Template.Admin;
using SeltaTro.Template.Application;
using SeltaTro.Template.Forms;
using SeltaTro.Utility;
using Xunit;

namespace SeltaTro.Tests.Kiosk
{
    /// <summary>
    /// The kiosk's UI thread for tests: the prompts' dialog, the runner and the main form are made
    /// and driven here, so every test marshals to the same thread, as the program's workers do.
    /// </summary>
    static class Ui
    {
        static readonly Form host;

        static Ui()
        {
            var ready = new ManualResetEvent(false);
            Form made = null;
            var thread = new Thread(() =>
            {
                var form = new Form();
                form.CreateControl();
                IntPtr handle = form.Handle;
                handle = frmDialog.Instance.Handle;
                made = form;
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            host = made;
        }

        /// <summary>Runs on the UI thread and waits; a prompt left unanswered is cancelled.</summary>
        public static T Run<T>(Func<T> action, int milliseconds = 20000)
        {
            T result = default(T);
            Exception failure = null;
            IAsyncResult done = host.BeginInvoke((MethodInvoker)(() =>
            {
                try { result = action(); }
                catch (Exception ex) { failure = ex; }
            }));
            if (!done.AsyncWaitHandle.WaitOne(milliseconds))
            {
                host.BeginInvoke((MethodInvoker)(() => frmDialog.Instance.DialogResult = DialogResult.Cancel));
                Assert.True(false, "the UI did not answer in time");
            }
            if (failure != null)
                throw new Exception(failure.Message, failure);
            return result;
        }

        public static void Run(Action action, int milliseconds = 20000)
        {
            Run<object>(() => { action(); return null; }, milliseconds);
        }

        /// <summary>Polls a condition on the UI thread.</summary>
        public static bool Until(Func<bool> condition, int milliseconds = 10000)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!Run(condition))
            {
                if (DateTime.Now > end) return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>Answers the next modal prompts in turn, each once its panel is showing.</summary>
        public static void Answer(params Action<frmDialog>[] answers)
        {
            var queue = new Queue<Action<frmDialog>>(answers);
            frmDialog dialog = frmDialog.Instance;
            EventHandler handler = null;
            handler = (s, e) =>
            {
                if (!dialog.Visible || queue.Count == 0) return;
                var answer = queue.Dequeue();
                if (queue.Count == 0) dialog.VisibleChanged -= handler;
                dialog.BeginInvoke((MethodInvoker)(() => answer(dialog)));
            };
            dialog.VisibleChanged += handler;
        }
    }

    /// <summary>Drives the zendalia panels through their own handlers.</summary>
    static class Panels
    {
        /// <summary>The panel in front (child index 0) of the dialog or the runner.</summary>
        public static T Front<T>(Control host) where T : Control
        {
            return Assert.IsType<T>(host.Controls[0]);
        }

        public static T Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                T found = child as T ?? Find<T>(child);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Typed on a hardware keyboard, then Enter.</summary>
        public static void Type(zendalia.Panels.ucKeyboard keyboard, string text)
        {
            foreach (char key in text + "\r")
                keyboard.HandleKeyPress(new KeyPressEventArgs(key));
        }

        /// <summary>A tap on the button of that caption in the panel's button bar.</summary>
        public static void Press(Control panel, string caption)
        {
            ButtonBar bar = Find<ButtonBar>(panel);
            Raise(bar, "ButtonClick", bar.Items.First(i => i.Caption == caption));
        }

        /// <summary>A tap on the tile of that caption in the panel's gallery.</summary>
        public static void Pick(Control panel, string caption)
        {
            GalleryControl gallery = panel as GalleryControl ?? Find<GalleryControl>(panel);
            Raise(gallery, "ItemClicked", gallery, gallery.Items.First(i => i.Caption == caption));
        }

        static void Raise(object control, string name, params object[] args)
        {
            var field = control.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
            ((Delegate)field.GetValue(control)).DynamicInvoke(args);
        }
    }

    /// <summary>
    /// An application of the test's own, made through the program's own start, with rows added as
    /// the editors would; settings go to a file of its own.
    /// </summary>
    class KioskApp : IDisposable
    {
        public readonly string Name = "KioskTest " + Guid.NewGuid().ToString("N");

        public KioskApp()
        {
            LocalSettings.FileName = Path.Combine(Path.GetTempPath(), Name + ".config");
            AppPicker.StartApplication = Name;
            LocalSettings.WriteString("Database", "Catalog", Name + ".sdf");
            // Settings stay in memory from test to test: each test says which mode it runs in.
            LocalSettings.WriteString("Unattended", "Server", string.Empty);
            ZendaliaApplication.StartApplication(Name);
        }

        /// <summary>Inserts a row given as column/value pairs and returns its Oid.</summary>
        public Guid Insert(string table, params object[] pairs)
        {
            Guid oid = Guid.NewGuid();
            var columns = new StringBuilder("[Oid]");
            var names = new StringBuilder("@Param1");
            var values = new List<object> { oid };
            for (int i = 0; i < pairs.Length; i += 2)
            {
                columns.AppendFormat(",[{0}]", pairs[i]);
                values.Add(pairs[i + 1] ?? DBNull.Value);
                names.AppendFormat(",@Param{0}", values.Count);
            }
            ZendaliaApplication.Session.ExecSQL(string.Format("INSERT INTO [{0}] ({1}) VALUES ({2})", table, columns, names), values.ToArray());
            return oid;
        }

        /// <summary>
        /// A sequence with its steps, each given as column/value pairs (StepIds count by 10); returns
        /// the sequence's Oid, then each step's.
        /// </summary>
        public Guid[] Sequence(string name, params object[][] steps)
        {
            Guid oid = Insert("Sequences", "Name", name);
            return new[] { oid }.Concat(steps.Select((step, i) =>
                Insert("Steps", new object[] { "Sequence", oid, "StepId", 10 * (i + 1) }.Concat(step).ToArray()))).ToArray();
        }

        /// <summary>The main form as the program starts it.</summary>
        public static Aurora.Form1 Start(out zendalia.Panels.ucMacroRunner runner)
        {
            var form = Ui.Run(() => { var f = new Aurora.Form1(); f.Show(); return f; });
            // The runner starts once the form is shown, after Show returns.
            runner = Ui.Run(() => Panels.Find<zendalia.Panels.ucMacroRunner>(form));
            return form;
        }

        /// <summary>The captions of the main menu's tiles.</summary>
        public static string[] Menu(zendalia.Panels.ucMacroRunner runner)
        {
            return Panels.Find<GalleryControl>(Panels.Find<zendalia.Panels.ucReMain>(runner)).Items.Select(i => i.Caption).ToArray();
        }

        public static void Close(Aurora.Form1 form)
        {
            Ui.Run(() => { form.Close(); form.Dispose(); });
        }

        public static object Variable(string name)
        {
            return ZendaliaApplication.GetValue(name);
        }

        public void Dispose()
        {
            ZendaliaApplication.StopApplicatiion();
            ZendaliaApplication.CloseApplication();
            ZendaliaApplication.DeleteApplication(Name);
            File.Delete(LocalSettings.FileName);
        }
    }
}
