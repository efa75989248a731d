using System.ComponentModel;
using System.Windows.Forms;

namespace SeltaTro.Controls
{
    public static class ControlExtension
    {
        /// <summary>
        /// True while the control, or any of its parents, is hosted by a designer.
        /// </summary>
        public static bool IsDesignMode(this Control control)
        {
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                return true;

            for (Control c = control; c != null; c = c.Parent)
            {
                if (c.Site != null && c.Site.DesignMode)
                    return true;
            }
            return false;
        }
    }
}
