using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SeltaTro.Controls;
using SeltaTro.Forms;
using SeltaTro.Template.Application;
using SeltaTro.Template.Forms;
using SeltaTro.Tests.Kiosk;
using zendalia.Panels;
using Xunit;

namespace SeltaTro.Tests.Admin
{
    /// <summary>
    /// The settings menu as a technician uses it: it opens in a mode, a tile is tapped, and each
    /// full-screen form (the menu, the popup editors) gets the next step when it comes to the top:
    /// when it opens, or when the form above it closes. frmDialog's prompts go to Ui.Answer.
    /// </summary>
    static class Settings
    {
        static Exception failure;

        /// <summary>Opens the settings menu in the mode and taps the group's tile; the steps follow.</summary>
        public static void Open(AdminGroup mode, string group, string tile, params Action<Form>[] steps)
        {
            Show(() => { using (var admin = new AdminDialog()) admin.ShowSettings(mode); },
                new Action<Form>[] { f =>
                {
                    var gallery = Panels.Find<GalleryControl>(f);
                    var item = gallery.Items.First(i => i.Caption == tile && ((AdminPageItem)i.Value).GroupName == group);
                    ((Delegate)typeof(GalleryControl).GetField("ItemClicked", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(gallery)).DynamicInvoke(gallery, item);
                    f.Close();
                } }.Concat(steps).ToArray());
        }

        public static void Show(Action show, params Action<Form>[] steps)
        {
            failure = null;
            try { Ui.Run(() => { Forms(steps); show(); }); }
            catch
            {
                // A form left waiting is closed, so the next test finds the UI free.
                Ui.Run(CloseAll);
                throw;
            }
            if (failure != null)
                throw new Exception(failure.Message, failure);
        }

        /// <summary>Gives each form that comes to the top the next step; a failed step closes them all.</summary>
        public static void Forms(params Action<Form>[] steps)
        {
            var queue = new Queue<Action<Form>>(steps);
            Form top = null, seen = null;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form now = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f != frmDialog.Instance);
                // A form counts once it is still on top at the next tick: one that is closing
                // can show the form below it for a moment.
                if (now != seen)
                {
                    seen = now;
                    return;
                }
                if (now == null || now == top) return;
                top = now;
                var step = queue.Dequeue();
                if (queue.Count == 0) timer.Dispose();
                now.BeginInvoke((MethodInvoker)(() =>
                {
                    try { step(now); }
                    catch (Exception ex)
                    {
                        failure = failure ?? ex;
                        timer.Dispose();
                        CloseAll();
                    }
                }));
            };
            timer.Start();
        }

        static void CloseAll()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible).Reverse().ToArray())
                form.DialogResult = DialogResult.Cancel;
        }

        /// <summary>The page a popup shows.</summary>
        public static T Page<T>(Form popup) where T : Control
        {
            var page = Panels.Find<SeltaTro.Controls.PopupPanel>(popup);
            // Anything else that came up, such as an error, is told by its texts.
            Assert.True(page != null, popup.GetType().Name + ": " + Texts(popup));
            return Assert.IsAssignableFrom<T>(page);
        }

        static string Texts(Control control)
        {
            return string.Join(" ", new[] { control.Text }.Concat(control.Controls.Cast<Control>().Select(Texts)).Where(t => t != ""));
        }

        /// <summary>A tap on the page's button of that name.</summary>
        public static void Tap(Control page, string name)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(page.Controls.Find(name, true).Single(), new object[] { EventArgs.Empty });
        }

        /// <summary>Selects the list's entry, then taps the button.</summary>
        public static void Choose(Form popup, string entry, string button = null)
        {
            var list = (ListBox)popup.Controls.Find("listBox1", true).Single();
            list.SelectedIndex = list.Items.IndexOf(entry);
            if (button != null)
                Tap(Page<Control>(popup), button);
        }

        /// <summary>Makes the grid's row the current one, then taps the button.</summary>
        public static void Row(Form popup, int row, string button)
        {
            ((DataGrid)popup.Controls.Find("dataGrid1", true).Single()).CurrentRowIndex = row;
            Tap(Page<Control>(popup), button);
        }

        public static void Ok(Form popup)
        {
            Panels.Press(popup, "OK");
        }

        /// <summary>Answers a keypad prompt with a new entry.</summary>
        public static Action<frmDialog> Enter(string text)
        {
            return d =>
            {
                var keypad = Panels.Front<ucKeyboard>(d);
                keypad.Entry = string.Empty;
                Panels.Type(keypad, text);
            };
        }

        public static Action<frmDialog> Tile(string caption)
        {
            return d => Panels.Pick(d.Controls[0], caption);
        }

        public static Action<frmDialog> Button(string caption)
        {
            return d => Panels.Press(d.Controls[0], caption);
        }
    }

    /// <summary>An application of the editor tests' own (see KioskApp), whose rows they read back.</summary>
    class EditorApp : KioskApp
    {
        /// <summary>The rows as "column/column" entries, in the order given.</summary>
        public static string Rows(string sql, params string[] columns)
        {
            return string.Join(",", ZendaliaApplication.Session.GetRecords(sql).Rows.Cast<DataRow>()
                .Select(r => string.Join("/", columns.Select(c => r[c].ToString()))));
        }
    }
}
