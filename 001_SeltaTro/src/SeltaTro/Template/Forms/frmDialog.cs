using System;
using System.Data;
using System.Windows.Forms;
using SeltaTro.Controls;
using zendalia.Panels;

namespace SeltaTro.Template.Forms
{
    /// <summary>
    /// Full-screen modal prompts: the blocking counterpart of ucMacroRunner's prompt methods,
    /// showing the same panels. Each method returns when a panel reports an answer or a cancel.
    /// </summary>
    public class frmDialog : Form
    {
        private static frmDialog _Instance = null;

        private ucKeyboard Keyboard;
        private ucGallery Gallery;
        private ucList PickList;
        private ucMessageBox MsgBox;
        private ucConfirmation Confirmation;
        private DataTable Entries;
        private object Selection;
        private string Pressed;

        /// <summary>
        /// Made once, on the UI thread (the main form touches it at start), so workers can marshal
        /// through InvokeRequired/Invoke.
        /// </summary>
        public static frmDialog Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new frmDialog();
                }
                return _Instance;
            }
        }

        public frmDialog()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            // Made at start, its window would otherwise stay under every window made later.
            TopMost = true;
            KeyPreview = true;
            KeyPress += frmDialog_KeyPress;

            Entries = new DataTable("Entries");
            Entries.Columns.Add("Caption", typeof(string));
            Entries.Columns.Add("Value", typeof(string));

            Keyboard = AddPanel(new ucKeyboard());
            Keyboard.OnEnter += sender => Answer(DialogResult.OK);
            Keyboard.OnCancel += sender => Answer(DialogResult.Cancel);

            Gallery = AddPanel(new ucGallery());
            Gallery.OnItemSelected += item => { Selection = item.Value; Answer(DialogResult.OK); };
            Gallery.OnCancel += () => Answer(DialogResult.Cancel);

            PickList = AddPanel(new ucList());
            PickList.OnItemSelected += item => { Selection = item; Answer(DialogResult.OK); };
            PickList.OnCancel += () => Answer(DialogResult.Cancel);

            MsgBox = AddPanel(new ucMessageBox());
            MsgBox.OnButtonClick += button => { Pressed = button.Caption; Answer(DialogResult.OK); };
            MsgBox.OnCanceled += () => Answer(DialogResult.Cancel);

            Confirmation = AddPanel(new ucConfirmation());
            Confirmation.OnButtonClick += button => Answer(button);

            // The handle makes InvokeRequired true on other threads before the first prompt.
            CreateHandle();
        }

        private T AddPanel<T>(T panel) where T : Control
        {
            panel.Dock = DockStyle.Fill;
            Controls.Add(panel);
            return panel;
        }

        private void Answer(DialogResult result)
        {
            DialogResult = result;
        }

        /// <summary>
        /// Brings the panel to the front and waits, full screen, for its answer.
        /// </summary>
        private DialogResult ShowPanel(Control panel)
        {
            Selection = null;
            Pressed = string.Empty;
            panel.BringToFront();
            Bounds = Screen.PrimaryScreen.Bounds;
            DialogResult result = ShowDialog();
            // Mono drops the window of a closed modal form; workers still marshal through it.
            if (!IsHandleCreated)
            {
                CreateHandle();
            }
            return result;
        }

        #region Keypad

        public DialogResult GetStringValue(string Caption, ref string value)
        {
            Keyboard.Caption = Caption;
            Keyboard.Mode = ucKeyboard.KeyboardMode.Qwerty;
            Keyboard.Entry = value ?? string.Empty;

            DialogResult result = ShowPanel(Keyboard);
            if (result == DialogResult.OK)
            {
                value = Keyboard.Entry;
            }
            return result;
        }

        public DialogResult GetNumericValue(string Caption, ref double value)
        {
            Keyboard.Caption = Caption;
            Keyboard.Mode = ucKeyboard.KeyboardMode.Numeric;
            Keyboard.Entry = (value > 0) ? value.ToString() : string.Empty;

            DialogResult result = ShowPanel(Keyboard);
            if (result == DialogResult.OK)
            {
                value = string.IsNullOrEmpty(Keyboard.Entry) ? 0 : Convert.ToDouble(Keyboard.Entry);
            }
            return result;
        }

        /// <summary>
        /// Keys typed on a real keyboard go to the keypad while it is showing.
        /// </summary>
        private void frmDialog_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (Controls.GetChildIndex(Keyboard) == 0)
            {
                Keyboard.HandleKeyPress(e);
                e.Handled = true;
            }
        }
        #endregion

        #region Gallery, list, message, confirmation

        /// <summary>
        /// Returns the value of the chosen row (the row itself without a ValueMember), or null if
        /// cancelled.
        /// </summary>
        public object ShowGallery(DataTable Items, string Caption, string DisplayMember, string ValueMember)
        {
            return ShowGallery(Items, Caption, DisplayMember, ValueMember, null);
        }

        public object ShowGallery(DataTable Items, string Caption, string DisplayMember, string ValueMember, object Selected)
        {
            Gallery.Caption = Caption;
            Gallery.AddItems(DisplayMember, ValueMember, Items, Selected);
            return (ShowPanel(Gallery) == DialogResult.OK) ? Selection : null;
        }

        /// <summary>
        /// Returns the chosen value, or null if cancelled or if the MacroName button was pressed.
        /// </summary>
        public object ShowList(DataTable Items, string Caption, string DisplayMember, string ValueMember, object Selected, string MacroName)
        {
            PickList.Caption = Caption;
            PickList.ButtonText = MacroName;
            PickList.AddItems(DisplayMember, ValueMember, Items, Selected);
            return (ShowPanel(PickList) == DialogResult.OK) ? Selection : null;
        }

        /// <summary>
        /// Returns the caption of the pressed button, or an empty string if cancelled.
        /// </summary>
        public string ShowMessage(string Caption, string Message, params string[] Buttons)
        {
            if (Buttons == null || Buttons.Length == 0)
            {
                Buttons = new string[] { "OK" };
            }
            MsgBox.Caption = Caption;
            MsgBox.Text = Message;
            MsgBox.AddButtons(Buttons);
            ShowPanel(MsgBox);
            return Pressed;
        }

        public bool ConfrimEntries(string Caption, string[] Captions, string[] Values)
        {
            Entries.Rows.Clear();
            for (int i = 0; i < Captions.Length; i++)
            {
                Entries.Rows.Add(Captions[i], Values[i]);
            }
            Confirmation.Caption = string.IsNullOrEmpty(Caption) ? "PLEASE CONFIRM" : Caption;
            Confirmation.DataSource = Entries;
            return ShowPanel(Confirmation) == DialogResult.OK;
        }
        #endregion
    }
}
