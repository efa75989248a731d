/*
 * Clicking btnImage lets the user pick a picture, shows a copy of it in imageBox1 and keeps its
 * path in FileName; nothing is written yet. The panel's OnSave event then runs ImageLoader_OnSave,
 * which copies the picture into ExternFolder\Images under its own file name. Any exception in
 * either step is shown with ErrorDialog and not rethrown.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using SeltaTro.Controls;
using SeltaTro.Forms;
using SeltaTro.Garvevo;

namespace SeltaTro.Serial
{
    /// <summary>
    /// Admin page that copies a picture from the USB drive into the Images folder, where ticket
    /// templates print it from by file name ({IMAGE()}). The picture is chosen and previewed first
    /// and copied on save.
    /// </summary>
    public class ImageLoader : AdminPanel
    {
        private System.ComponentModel.IContainer components = null;
        private Label3D label3D1;
        private Button btnImage;
        private ImageBox imageBox1;

        /// <summary>
        /// Path of the chosen picture. It stays null until a picture is chosen, and a save before
        /// that does nothing.
        /// </summary>
        string FileName;

        public ImageLoader()
        {
            InitializeComponent();
        }

        private void btnImage_Click(object sender, EventArgs e)
        {
            try
            {
                using (OpenFileDialog dlg = new OpenFileDialog())
                {
                    dlg.InitialDirectory = ScaleManager.USBDrive;
                    dlg.Filter = "Images|*.png;*.bmp";
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        FileName = dlg.FileName;
                        btnImage.Text = Path.GetFileName(FileName);
                        // The preview is a Bitmap copy, so disposing the loaded image releases the
                        // lock Image.FromFile holds on the source file before the save copies it.
                        using (Image image = Image.FromFile(FileName))
                        {
                            imageBox1.Image = new Bitmap(image);
                        }
                    }
                }
            }
            catch (Exception x) { ErrorDialog.ShowException(x); }
        }

        /// <summary>
        /// The copy goes where PrinterDriver.PrintImage looks for a bare file name. A printer copy
        /// (.eps) of an older picture with the same name is removed, since it would be printed
        /// instead of the new one.
        /// </summary>
        void ImageLoader_OnSave()
        {
            try
            {
                if (string.IsNullOrEmpty(FileName))
                    return;

                // Path.Combine gives ExternFolder\Images\{0}, and Format fills in the bare file
                // name: a chosen D:\pics\logo.png becomes ExternFolder\Images\logo.png.
                string target = string.Format(Path.Combine(ScaleManager.ExternFolder, @"Images\{0}"), Path.GetFileName(FileName));
                // CreateDirectory does nothing when the folder exists, and it lets the first save
                // work when the folder does not exist yet.
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                // The true argument overwrites a picture of the same name.
                File.Copy(FileName, target, true);
                // File.Delete does not throw when there is no .eps file, so a first save goes
                // through.
                File.Delete(Path.ChangeExtension(target, ".eps"));
            }
            catch (Exception x) { ErrorDialog.ShowException(x); }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The designer layout also wires OnSave to ImageLoader_OnSave, and the copy runs only
        /// through that handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.label3D1 = new Label3D();
            this.btnImage = new Button();
            this.imageBox1 = new ImageBox();
            this.SuspendLayout();
            //
            // label3D1
            //
            this.label3D1.BackColor = System.Drawing.Color.Transparent;
            this.label3D1.BorderColor = System.Drawing.Color.Black;
            this.label3D1.BorderWidth = 0;
            this.label3D1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.label3D1.ForeColor = System.Drawing.Color.Black;
            this.label3D1.HighlightColor = System.Drawing.Color.White;
            this.label3D1.Location = new System.Drawing.Point(3, 3);
            this.label3D1.Name = "label3D1";
            this.label3D1.Offset = 2;
            this.label3D1.Rotation = 0;
            this.label3D1.ShadowColor = System.Drawing.Color.DarkGray;
            this.label3D1.Size = new System.Drawing.Size(183, 30);
            this.label3D1.TabIndex = 0;
            this.label3D1.Text = "Image (USB)";
            this.label3D1.TextPosition = TextAlignment.CenterLeft;
            this.label3D1.TextStyle = TextStyle.Flat;
            //
            // btnImage
            //
            this.btnImage.BackColor = System.Drawing.Color.Silver;
            this.btnImage.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
            this.btnImage.Location = new System.Drawing.Point(3, 39);
            this.btnImage.Name = "btnImage";
            this.btnImage.Size = new System.Drawing.Size(183, 42);
            this.btnImage.TabIndex = 1;
            this.btnImage.Click += new System.EventHandler(this.btnImage_Click);
            //
            // imageBox1
            //
            this.imageBox1.BackColor = System.Drawing.Color.White;
            this.imageBox1.BorderColor = System.Drawing.Color.Black;
            this.imageBox1.Location = new System.Drawing.Point(3, 87);
            this.imageBox1.Name = "imageBox1";
            this.imageBox1.Size = new System.Drawing.Size(384, 160);
            this.imageBox1.StretchMode = ImageBox.ImageMode.Center;
            this.imageBox1.TabIndex = 2;
            //
            // ImageLoader
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Caption = "Images";
            this.Controls.Add(this.imageBox1);
            this.Controls.Add(this.label3D1);
            this.Controls.Add(this.btnImage);
            this.GroupName = "Ticket";
            this.Icon = Aurora.Properties.Resources.folder;
            this.Mode = AdminGroup.Technician;
            this.Name = "ImageLoader";
            this.OnSave += new PopupPanel.AdminEventHandler(this.ImageLoader_OnSave);
            this.ResumeLayout(false);
        }
    }
}
