/*
 * Shows a rendered ticket image with Print and Cancel buttons. Assigning Image sizes the picture
 * box to the image, centres it inside panel5 when it fits, and otherwise shows the matching scroll
 * bar; the scroll handlers move the picture by a negative offset. Print passes Copies, Format and
 * Variables to Printer and then raises OnPrintClicked, so those should be set before the button
 * can be pressed. Cancel only raises OnCloseClicked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SeltaTro.Serial
{
    public partial class TicketPreview : UserControl
    {
        /// <summary>
        /// Handlers receive only the control that raised the event and no other data.
        /// </summary>
        public delegate void PreviewButtonClicked(object sender);

        public event PreviewButtonClicked OnCloseClicked;
        public event PreviewButtonClicked OnPrintClicked;

        public TicketPreview()
        {
            InitializeComponent();

        }


        /// <summary>
        /// Copies, Format and Variables are passed unchanged to Printer.Print when Print is
        /// clicked, and nothing here checks them.
        /// </summary>
        public int Copies { get; set; }

        public string Format { get; set; }

        public Image Image
        {
            get
            {
                return pictureBox1.Image;
            }
            set
            {
                // A null value only hides the picture box; the held image, its position and the
                // scroll bars keep their last state, so the getter still returns the previous
                // image.
                if (value == null)
                {
                    this.pictureBox1.Visible = false;
                    return;
                }

                this.pictureBox1.Visible = true;
                this.pictureBox1.Image = value;
                this.pictureBox1.Width = value.Width;
                this.pictureBox1.Height = value.Height;

                // panel3 is toggled rather than hScrollBar1 because the bar sits inside it, and
                // hiding panel3 gives the bottom strip back to the docked panel5.
                this.panel3.Visible = this.pictureBox1.Width > this.panel5.Width;
                this.vScrollBar1.Visible = this.pictureBox1.Height > this.panel5.Height;

                // Example: panel5 456 wide and an image 326 wide give Left = 228 - 163 = 65, which
                // centres the image.
                if (value.Width < this.panel5.Width)
                {
                    this.pictureBox1.Left = this.panel5.Width / 2 - value.Width / 2;
                }
                else
                {
                    this.pictureBox1.Left = 0;
                }
                if (value.Height < this.panel5.Height)
                {
                    this.pictureBox1.Top = this.panel5.Height / 2 - value.Height / 2;
                }
                else
                {
                    this.pictureBox1.Top = 0;
                }
                // The reachable scroll values span the part of the image beyond panel5 in pixels;
                // the ValueChanged handlers shift the picture by that many pixels.
                this.hScrollBar1.Maximum = Math.Max(0, this.pictureBox1.Width - this.panel5.Width) + this.hScrollBar1.LargeChange - 1;
                // Example: an image 700 high in a panel5 516 high leaves 184 pixels, so the
                // highest Value is 184 and the vertical handler sets Top to -184.
                this.vScrollBar1.Maximum = Math.Max(0, this.pictureBox1.Height - this.panel5.Height) + this.vScrollBar1.LargeChange - 1;
            }
        }

        public Printer Printer { get; set; }

        /// <summary>
        /// panel2 is docked left and holds both buttons, so hiding it lets panel5 widen.
        /// </summary>
        public bool ShowButtons
        {
            get
            {
                return this.panel2.Visible;
            }
            set
            {
                this.panel2.Visible = value;
            }
        }

        public Dictionary<string, object> Variables { get; set; }

        private void imageButton1_Click(object sender, EventArgs e)
        {
            // With no Printer, clicking Print does nothing and OnPrintClicked is not raised.
            if (this.Printer != null)
            {
                this.Printer.Print(this.Copies, this.Format, this.Variables);
                // After printing, OnPrintClicked is raised so the host can close the preview.
                if (this.OnPrintClicked != null)
                {
                    this.OnPrintClicked(this);
                }
            }

        }

        private void imageButton2_Click(object sender, EventArgs e)
        {
            if (this.OnCloseClicked != null)
            {
                this.OnCloseClicked(this);
            }
        }

        private void vScrollBar1_ValueChanged(object sender, EventArgs e)
        {
            this.pictureBox1.Top = 0 - this.vScrollBar1.Value;
        }

        private void hScrollBar1_ValueChanged(object sender, EventArgs e)
        {
            this.pictureBox1.Left = 0 - this.hScrollBar1.Value;
        }
    }
}
