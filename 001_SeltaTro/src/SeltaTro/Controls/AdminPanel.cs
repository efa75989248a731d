using System;
using System.Drawing;
using System.Windows.Forms;
using SeltaTro.Template.Forms;

namespace SeltaTro.Controls
{
    /// <summary>
    /// A PopupPanel that can be a page of the admin dialog. GroupName is the page header and Mode
    /// says who may see it.
    /// </summary>
    public class AdminPanel : PopupPanel
    {
        public string GroupName { get; set; }

        public bool Hidden { get; set; }

        public AdminGroup Mode { get; set; }

        /// <summary>
        /// Adds a setting's caption in row Row and, beside it, the button that shows its value;
        /// the button's Tag is the caption.
        /// </summary>
        protected Button AddSetting(string Caption, int Row, EventHandler Click)
        {
            Label3D label = new Label3D();
            label.Font = new Font("Arial", 12F, FontStyle.Bold);
            label.Location = new Point(3, 3 + Row * 50);
            label.Size = new Size(120, 42);
            label.Text = Caption;
            label.TextPosition = TextAlignment.CenterLeft;
            label.TextStyle = TextStyle.Flat;

            Button button = new Button();
            button.BackColor = Color.Silver;
            button.Font = new Font("Arial", 12F, FontStyle.Bold);
            button.Location = new Point(126, 3 + Row * 50);
            button.Size = new Size(300, 42);
            button.Tag = Caption;
            button.Click += Click;

            Controls.Add(label);
            Controls.Add(button);
            return button;
        }

        /// <summary>
        /// Asks for a setting button's text, captioned by its Tag.
        /// </summary>
        protected void TextSetting_Click(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            string value = button.Text;
            if (frmDialog.Instance.GetStringValue((string)button.Tag, ref value) == DialogResult.OK)
            {
                button.Text = value;
            }
        }

        /// <summary>
        /// Asks for a setting button's whole number, captioned by its Tag.
        /// </summary>
        protected void IntegerSetting_Click(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            double value = Convert.ToDouble(button.Text);
            if (frmDialog.Instance.GetNumericValue((string)button.Tag, ref value) == DialogResult.OK)
            {
                button.Text = ((int)value).ToString();
            }
        }
    }
}
