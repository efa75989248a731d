/*
 * Hosts a PopupPanel editor inside a full-screen modal dialog, with a header that shows the
 * panel's caption and icon and an OK/CANCEL button bar. ShowPanel either creates the panel from a
 * type or takes an existing instance. It then docks the panel into panelClient, calls the panel's
 * Shown method and runs the dialog modally. OK routes to the panel's Save and any other button to
 * its Cancel before DialogResult is set, which ends the modal loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;

using SeltaTro.Utility;
using SeltaTro.Controls;

namespace SeltaTro.Forms
{
    public class PopupDlg : Form
    {
        private SeltaTro.Controls.PopupPanel editor;
        private System.ComponentModel.IContainer components;
        private SeltaTro.Controls.HeaderControl headerControl1;
        private SeltaTro.Controls.ButtonBar buttonBar1;
        private System.Windows.Forms.Panel panelClient;
        public string Caption
        {
            get
            {
                return this.headerControl1.Text;
            }
            set
            {
                this.headerControl1.Text = value;
            }
        }
        /// <summary>
        /// If adding the buttons throws, the error is only traced and the dialog is built without
        /// them.
        /// </summary>
        public PopupDlg()
        {
            InitializeComponent();
            try
            {
                this.buttonBar1.AddItem("OK");
                this.buttonBar1.AddItem("CANCEL");
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }
        /// <summary>
        /// Setting DialogResult closes the dialog while it is shown modally, so code holding the
        /// dialog can end it without the buttons.
        /// </summary>
        public void Confirm()
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }
        public void Cancel()
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }
        /// <summary>
        /// The type must be PopupPanel or derive from it; otherwise an exception is thrown before
        /// anything is shown. The panel created here stays in panelClient, so disposing the dialog
        /// also disposes it.
        /// </summary>
        public static DialogResult ShowPanel(System.Type panel)
        {
            PopupDlg popup = new PopupDlg();
            try
            {
                if (typeof(SeltaTro.Controls.PopupPanel).IsAssignableFrom(panel))
                {
                    popup.editor = (SeltaTro.Controls.PopupPanel)Activator.CreateInstance(panel);
                    popup.editor.Parent = popup.panelClient;
                    popup.panelClient.Controls.Add(popup.editor);
                    popup.editor.Dock = DockStyle.Fill;
                    popup.editor.Visible = true;
                    popup.headerControl1.Text = popup.editor.Caption;
                    popup.headerControl1.Icon = popup.editor.Icon;
                    popup.editor.Shown();
                }
                else
                {
                    throw new Exception("Panel must descend from AdminPanel");
                }
                return popup.ShowDialog();
            }
            finally
            {
                popup.Dispose();
            }
        }
        /// <summary>
        /// Before the panel is shown, it gets a reference back to this dialog through its Dialog
        /// property.
        /// </summary>
        public static DialogResult ShowPanel(SeltaTro.Controls.PopupPanel panel)
        {
            PopupDlg popup = new PopupDlg();
            try
            {
                panel.Dialog = popup;
                popup.editor = panel;
                popup.editor.Parent = popup.panelClient;
                popup.panelClient.Controls.Add(popup.editor);
                popup.editor.Dock = DockStyle.Fill;
                popup.editor.Visible = true;
                popup.Caption = panel.Caption;
                popup.headerControl1.Icon = popup.editor.Icon;
                popup.editor.Shown();
                return popup.ShowDialog();
            }
            finally
            {
                // Removing the caller's panel and clearing its Parent before Dispose takes it out
                // of the dialog's control tree. Disposing the dialog then leaves the panel alive,
                // and the caller can keep using it.
                popup.panelClient.Controls.Remove(panel);
                panel.Parent = null;
                popup.Dispose();
            }
        }

        /// <summary>
        /// Only the exact caption "OK" saves, and every other button cancels. If Save or Cancel
        /// throws, the exception is traced and DialogResult is never set, so the dialog stays open.
        /// </summary>
        private void buttonBar1_ButtonClick(SeltaTro.Controls.ButtonBarItem item)
        {
            try
            {
                if (item.Caption == "OK")
                {
                    this.editor.Save();
                    this.DialogResult = System.Windows.Forms.DialogResult.OK;
                }
                else
                {
                    this.editor.Cancel();
                    this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        private void headerControl1_OnIconClicked()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// panelClient is added before the button bar and the header, so it is first in the z-order
        /// and its Fill dock takes only the space the top- and bottom-docked controls leave.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PopupDlg));
            this.buttonBar1 = new SeltaTro.Controls.ButtonBar();
            this.headerControl1 = new SeltaTro.Controls.HeaderControl();
            this.panelClient = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // buttonBar1
            // 
            this.buttonBar1.ArrowColor = System.Drawing.Color.Green;
            this.buttonBar1.ArrowColorDisabled = System.Drawing.Color.DarkGray;
            this.buttonBar1.ArrowColorPressed = System.Drawing.Color.Chartreuse;
            this.buttonBar1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(48)))), ((int)(((byte)(48)))));
            this.buttonBar1.BorderColor = System.Drawing.Color.Black;
            this.buttonBar1.BorderWidth = ((byte)(0));
            this.buttonBar1.ButtonColorPressed = System.Drawing.Color.Empty;
            this.buttonBar1.ButtonsPerPage = 2;
            this.buttonBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonBar1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.buttonBar1.ForeColor = System.Drawing.Color.White;
            this.buttonBar1.HighlightColor = System.Drawing.Color.White;
            this.buttonBar1.Location = new System.Drawing.Point(0, 415);
            this.buttonBar1.Name = "buttonBar1";
            this.buttonBar1.Offset = 1;
            this.buttonBar1.Orientation = SeltaTro.Controls.ButtonBar.ButtonBarOrientation.Horizontal;
            this.buttonBar1.ShadowColor = System.Drawing.Color.DimGray;
            this.buttonBar1.Size = new System.Drawing.Size(640, 65);
            this.buttonBar1.TabIndex = 6;
            this.buttonBar1.Text = "buttonBar1";
            this.buttonBar1.TextColorPressed = System.Drawing.Color.Black;
            this.buttonBar1.TextStyle = SeltaTro.Controls.TextStyle.Shadow;
            this.buttonBar1.ButtonClick += new SeltaTro.Controls.ButtonBar.ButtonClickEventHandler(this.buttonBar1_ButtonClick);
            // 
            // headerControl1
            // 
            this.headerControl1.ArrowColor = System.Drawing.Color.Green;
            this.headerControl1.ArrowColorDisabled = System.Drawing.Color.DarkGray;
            this.headerControl1.ArrowColorPressed = System.Drawing.Color.Chartreuse;
            this.headerControl1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(48)))), ((int)(((byte)(48)))));
            this.headerControl1.BorderColor = System.Drawing.Color.Black;
            this.headerControl1.BorderWidth = ((byte)(0));
            this.headerControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerControl1.Font = new System.Drawing.Font("Arial", 26F, System.Drawing.FontStyle.Bold);
            this.headerControl1.ForeColor = System.Drawing.Color.White;
            this.headerControl1.HighlightColor = System.Drawing.Color.White;
            this.headerControl1.Icon = ((System.Drawing.Image)(resources.GetObject("headerControl1.Icon")));
            this.headerControl1.Location = new System.Drawing.Point(0, 0);
            this.headerControl1.Name = "headerControl1";
            this.headerControl1.Offset = 1;
            this.headerControl1.Orientation = SeltaTro.Controls.HeaderControl.ButtonBarOrientation.Horizontal;
            this.headerControl1.SelectedItemIndex = 0;
            this.headerControl1.ShadowColor = System.Drawing.Color.DimGray;
            this.headerControl1.ShowCloseButton = false;
            this.headerControl1.Size = new System.Drawing.Size(640, 65);
            this.headerControl1.TabIndex = 4;
            this.headerControl1.Text = "headerControl1";
            this.headerControl1.TextStyle = SeltaTro.Controls.TextStyle.Flat;
            this.headerControl1.OnIconClicked += new SeltaTro.Controls.HeaderControl.IconClickedEventHandler(this.headerControl1_OnIconClicked);
            // 
            // panelClient
            // 
            this.panelClient.BackColor = System.Drawing.Color.Gainsboro;
            this.panelClient.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelClient.Location = new System.Drawing.Point(0, 65);
            this.panelClient.Name = "panelClient";
            this.panelClient.Size = new System.Drawing.Size(640, 350);
            // 
            // PopupDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.DodgerBlue;
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.ControlBox = false;
            this.Controls.Add(this.panelClient);
            this.Controls.Add(this.buttonBar1);
            this.Controls.Add(this.headerControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "PopupDlg";
            this.Text = "PopupDlg";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);
        }

        #endregion
    }
}
