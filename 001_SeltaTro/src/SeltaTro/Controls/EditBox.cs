using System.Drawing;
using System.Windows.Forms;

namespace SeltaTro.Controls
{
    public enum CursorStyle
    {
        None,
        Vertical
    }

    /// <summary>
    /// The text box the on-screen keyboards type into. An Integer box takes digits only.
    /// </summary>
    public class EditBox : TextBox
    {
        public enum EditValueType
        {
            String,
            Integer
        }

        public enum KeypoardType
        {
            None,
            Alpha
        }

        int _BorderWidth;

        public Color BorderColor { get; set; }

        /// <summary>
        /// A width above zero gives the box a single-line frame, zero none.
        /// </summary>
        public int BorderWidth
        {
            get { return _BorderWidth; }
            set
            {
                _BorderWidth = value;
                BorderStyle = value > 0 ? BorderStyle.FixedSingle : BorderStyle.None;
            }
        }

        public string Caption { get; set; }

        public CursorStyle CursorStyle { get; set; }

        public EditValueType DataType { get; set; }

        public KeypoardType Keyboard { get; set; }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Control characters such as backspace always pass.
            if (DataType == EditValueType.Integer && !char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
                e.Handled = true;
            base.OnKeyPress(e);
        }
    }
}
