using System.Collections.Generic;
using SeltaTro.Forms;

namespace SeltaTro.Controls.Forms
{
    /// <summary>
    /// Orders admin items by group, then caption, so the items of a group stay together.
    /// </summary>
    public class AdminItemComparer : IComparer<AdminPageItem>
    {
        public int Compare(AdminPageItem x, AdminPageItem y)
        {
            return x.CompareTo(y);
        }
    }
}
