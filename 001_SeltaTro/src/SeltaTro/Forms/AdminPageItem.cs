/*
 * Holds one admin page entry: caption, group, icon, page type, mode and optional data, with an
 * action kind that defaults to ShowPanel. Items sort by group name, then caption, and DoCallback
 * runs the ExecuteAction handlers, passing the item itself.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace SeltaTro.Forms
{
    public class AdminPageItem : IComparable<AdminPageItem>
    {  
        public AdminPageItem()
        {
            this.Action = ItemType.ShowPanel;
        }

        /// <summary>
        /// An empty caption falls back to the type's name, so type must not be null then; an empty
        /// group becomes "Default".
        /// </summary>
        public AdminPageItem(string caption, string group, System.Drawing.Image image, Type type, AdminGroup mode)
        {
            if (string.IsNullOrEmpty(caption))
                this.Caption = type.Name;
            else
                this.Caption = caption;

            if (string.IsNullOrEmpty(group))
                this.GroupName = "Default";
            else
                this.GroupName = group;

            this.Action = ItemType.ShowPanel;

            this.Icon = image;
            this.Mode = mode;
            this.PageType = type;
        }

        public ItemType Action { get; set; }

        public string Caption { get; set; }

        public object Data { get; set; }

        public string GroupName { get; set; }

        public System.Drawing.Image Icon { get; set; }

        public AdminGroup Mode { get; set; }

        public Type PageType { get; set; }

        public void DoCallback()
        {
            // Any exception from a handler is written to the trace output, not rethrown; a
            // throwing handler stops any later handlers in the event.
            try
            {
                if (this.ExecuteAction != null)
                    this.ExecuteAction(this);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("{0}", ex.ToString()));
            }
        }

        /// <summary>
        /// GroupName and Caption must be set on this item, since the parameterless constructor
        /// leaves them null; e.g. group "Default" sorts before "Tools", and ties compare by
        /// caption.
        /// </summary>
        public int CompareTo(AdminPageItem other)
        {
            int val = this.GroupName.CompareTo(other.GroupName);
            if (val == 0)
                val = this.Caption.CompareTo(other.Caption);
            return val;
        }

        public event CallbackHandler ExecuteAction;

        public delegate void CallbackHandler(AdminPageItem item);

        public enum ItemType
        {
            ShowPanel,
            Callback,
        }
    }
}
