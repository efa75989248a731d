/*
 * Base user control for editing one step row. Assigning Step stores the row and then calls the
 * overridable LoadStep, and any exception from that load appears in a message box rather than
 * leaving the setter. Builder and Session are not read here; the subclasses use them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;

using SeltaTro.Data;

namespace Aurora.Desktop
{
    public class BlankEditorControl : UserControl
    {
        private DataRow _Step;
        private IContainer components;
        public ApplicationBuilder Builder { get; set; }
        public Session Session { get; set; }
        public DataRow Step{
            get { return _Step; }
            set { 
                _Step = value;
                try
                {
                    // This runs after _Step is assigned, so an override can already read Step.
                    LoadStep();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
        public BlankEditorControl()
        {
            InitializeComponent();
        }

        protected virtual void LoadStep()
        {
            
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
