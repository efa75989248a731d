using System.Drawing;
using System.Windows.Forms;

using SeltaTro.Forms;

namespace SeltaTro.Controls
{
    /// <summary>
    /// This class is intended to be inherited by panels that can be embedded within the popup_panel class
    /// it extends the panel the these panels will inherit all the graphical properties of the popup_panel
    /// it adds events that are platform independent for the framework binding class and provides a properties
    /// interface.
    /// </summary>
    public class PopupPanel : UserControl
    {
        public PopupPanel()
        {
            InitializeComponent();
        }

        #region Events
        /// <summary>
        /// Handlers take no arguments, so they get no sender or data.
        /// </summary>
        public delegate void AdminEventHandler();
        public event AdminEventHandler OnCancel;
        public event AdminEventHandler OnSave;
        public event AdminEventHandler OnShown;

        public PopupDlg Dialog { get; set; }

        #endregion Events


        #region Properties
        private string _Caption;
        /// <summary>
        /// The value is always kept locally, but it is passed to Dialog only if one is set at the
        /// moment of assignment. A Dialog attached later does not get it from this setter.
        /// </summary>
        public string Caption
        {
            set
            {
                _Caption = value;

                if (Dialog != null)
                    Dialog.Caption = value;
            }
            get
            {
                return _Caption;
            }
        }

        public Image Icon { get; set; }

        #endregion


        #region Functions
        /// <summary>
        /// Shown, Cancel and Save only raise their matching event. With no subscribers they do
        /// nothing.
        /// </summary>
        public void Shown()
        {
            if (OnShown != null)
                OnShown();
        }

        public void Cancel()
        {
            if (OnCancel != null)
                OnCancel();
        }

        public void Save()
        {
            if (OnSave != null)
                OnSave();
        }

        /// <summary>
        /// Subclasses can override this to give panel-specific help. This text is the default.
        /// </summary>
        public virtual string GetHelp()
        {
            return "There is no help available for this panel. Please refer to the documentation provided with your software for assistance.";
        }
        #endregion

        #region Component Designer generated code
        
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PopupPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = Color.Gainsboro;
            this.Name = "PopupPanel";
            this.ResumeLayout(false);
        }
        #endregion Component Designer generated code
    }
}
