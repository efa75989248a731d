/*
 * Keeps a process-wide static registry of admin page entries, each either a panel type or a
 * callback and each tagged with an access group, and shows them in a paged gallery. The static
 * Register and Unregister methods fill the registry before the dialog is shown. ShowSettings then
 * filters the registry by group and lets OnGallerySetup subscribers edit the result. It sorts the
 * list and lays it out so that every gallery page holds a single group, recording one header
 * string per page in headers. Page changes read headers to set the title, and clicks either open a
 * panel or run a callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using SeltaTro.Controls;
using SeltaTro.Controls.Forms;

namespace SeltaTro.Forms
{
	public class AdminDialog : BaseDialog
	{
		private System.ComponentModel.IContainer components = null;
		private HeaderControl headerControl1;
		private GalleryControl galleryControl1;

		/// <summary>
		/// One entry per gallery page, in page order, giving the group name shown in the header for
		/// that page index.
		/// </summary>
		private List<string> headers = new List<string>();

		private static List<AdminPageItem> _RegisteredPanels = new List<AdminPageItem>();
		public static List<AdminPageItem> RegisteredPanels
		{
			get { return _RegisteredPanels; }
		}

		/// <summary>
		/// Handlers receive the already filtered list and may add or remove entries; their changes
		/// are sorted and laid out with the rest.
		/// </summary>
		public delegate void ItemHandler(object sender, AdminGroup mode, List<AdminPageItem> items);
		public static event ItemHandler OnGallerySetup;

		public AdminDialog()
		{
			InitializeComponent();
		}

		public void ShowSettings(AdminGroup mode)
		{
			SetupGallery(mode);
			this.ShowDialog();
		}

		/// <summary>
		/// Any exception here is only traced, so the gallery can be left partly filled.
		/// </summary>
		private void SetupGallery(AdminGroup mode)
		{
			try
			{
				galleryControl1.ClearAll();

				List<AdminPageItem> items = new List<AdminPageItem>();
				foreach (AdminPageItem item in AdminDialog.RegisteredPanels)
				{
					// Secret mode is the widest view: it also takes Technician and Both items,
					// while every other mode takes only its exact group plus Both.
					if (mode == AdminGroup.Secret)
					{
						if (item.Mode == AdminGroup.Secret || item.Mode == AdminGroup.Technician || item.Mode == AdminGroup.Both)
							items.Add(item);
					}
					else
					{
						if (item.Mode == mode || item.Mode == AdminGroup.Both)
							items.Add(item);
					}
				}

				if (OnGallerySetup != null)
				{
					try
					{
						OnGallerySetup(this, mode, items);
					}
					catch { }
				}
				// With no items, the gallery stays cleared and both headers and the header text
				// keep their earlier values.
				if (items.Count < 1)
					return;
				items.Sort(new Controls.Forms.AdminItemComparer());

				// With the designer's 2 rows and 3 columns, a page holds 6 items.
				int perPage = galleryControl1.Rows * galleryControl1.Columns;
				int pageCnt = 0;
				string currentGroup = items[0].GroupName;
				headers.Clear();
				headers.Add(currentGroup);

				headerControl1.Text = currentGroup;
				for (int i = 0; i < items.Count; i++)
				{
					AdminPageItem item = items[i];
					if (currentGroup != item.GroupName)
					{
						// Pads the rest of the page with spacers so the new group starts on a
						// fresh page. Example: a group of 4 gets 2 spacers to reach 6.
						for (int j = pageCnt; j < perPage; j++)
						{
							AddSpacer();
							++pageCnt;
						}
						currentGroup = item.GroupName;
						pageCnt = 0;
						headers.Add(currentGroup);
					}

					galleryControl1.AddItem(item.Caption, item.Icon, item);
					++pageCnt;

					// Page full: the next group is looked ahead so that a group change on the
					// following item is not seen as a change. Otherwise a whole page of spacers
					// would be added. Example: groups A(6) then B(7) give headers A, B, B.
					if (pageCnt >= perPage)
					{
						pageCnt = 0;
						if (i < items.Count - 1)
							currentGroup = items[i + 1].GroupName;
						headers.Add(currentGroup);
					}
				}
			}
			catch (Exception e)
			{
				System.Diagnostics.Trace.WriteLine(e.Message);
			}
		}

		private void AddSpacer()
		{
			GalleryItem item = new GalleryItem();
			item.IsSpacer = true;
			galleryControl1.Items.Add(item);
		}

		/// <summary>
		/// Returns the index of the first entry with this page type, or -1.
		/// </summary>
		public static int IndexOfRegisteredPanel(System.Type type)
		{
			for (int i = 0; i < AdminDialog.RegisteredPanels.Count; i++)
			{
				if (AdminDialog.RegisteredPanels[i].PageType == type)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// All three fields must match exactly. Returns the first match or null.
		/// </summary>
		public static AdminPageItem LocateCallback(string Group, string Caption, AdminGroup Mode)
		{
			foreach (AdminPageItem item in AdminDialog.RegisteredPanels)
			{
				if (item.GroupName == Group &&
					item.Caption == Caption &&
					item.Mode == Mode)
					return item;
			}
			return null;
		}

		/// <summary>
		/// A repeat registration with the same group, caption and mode is ignored, so its new icon
		/// and callback are dropped.
		/// </summary>
		public static void RegisterCallback(string Group, string Caption, AdminGroup Mode, Image Icon, AdminPageItem.CallbackHandler callback)
		{
			AdminPageItem item = LocateCallback(Group, Caption, Mode);
			if (item == null)
			{
				item = new AdminPageItem();
				item.Action = AdminPageItem.ItemType.Callback;
				item.Mode = Mode;
				item.GroupName = Group;
				item.Caption = Caption;
				item.Icon = Icon;
				item.ExecuteAction += callback;
				AdminDialog.RegisteredPanels.Add(item);
			}
		}

		/// <summary>
		/// Removes only the first matching entry.
		/// </summary>
		public static void UnregisterCallback(string Group, string Caption, AdminGroup Mode)
		{
			AdminPageItem item = LocateCallback(Group, Caption, Mode);
			if (item != null)
			{
				AdminDialog.RegisteredPanels.Remove(item);
			}
		}

		/// <summary>
		/// Adds without any duplicate check, unlike the single-argument overload.
		/// </summary>
		public static void RegisterPanel(string Group, string Caption, AdminGroup Mode, Image Icon, System.Type type)
		{
			AdminDialog.RegisteredPanels.Add(new AdminPageItem(Caption, Group, Icon, type, Mode));
		}

		public static void RegisterPanel(System.Type type)
		{
			foreach (AdminPageItem item in AdminDialog.RegisteredPanels)
			{
				if (item.PageType == type)
					return; // Already registered, do not repeat.
			}
			// The type must have a parameterless constructor and cast to AdminPanel. The instance
			// is created only to read its caption, group, icon and mode, and is disposed right
			// after.
			using (Controls.AdminPanel panel = (Controls.AdminPanel)Activator.CreateInstance(type))
			{
				AdminDialog.RegisteredPanels.Add(new AdminPageItem(panel.Caption, panel.GroupName, panel.Icon, type, panel.Mode));
			}
		}

		private void galleryControl1_PageChanged(object sender)
		{
			// SelectedPage indexes headers directly, relying on the one-header-per-page layout
			// built in SetupGallery.
			if (galleryControl1.SelectedPage >= 0 && galleryControl1.SelectedPage < headers.Count)
			{
				headerControl1.Text = headers[galleryControl1.SelectedPage];
			}
			else
			{
				headerControl1.Text = "Oops";
			}
		}

		private void galleryControl1_ItemClicked(object sender, GalleryItem item)
		{
			// Items with no Value are ignored.
			if (item.Value == null)
				return;

			AdminPageItem adminItem = (AdminPageItem)item.Value;
			if (adminItem.Action == AdminPageItem.ItemType.ShowPanel)
				Forms.PopupDlg.ShowPanel(adminItem.PageType);
			else
				adminItem.DoCallback();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.galleryControl1 = new SeltaTro.Controls.GalleryControl();
			this.headerControl1 = new SeltaTro.Controls.HeaderControl();
			this.SuspendLayout();
			// 
			// galleryControl1
			// 
			this.galleryControl1.ArrowColor = System.Drawing.Color.Black;
			this.galleryControl1.ArrowColorDisabled = System.Drawing.Color.DarkGray;
			this.galleryControl1.ArrowColorPressed = System.Drawing.Color.White;
			this.galleryControl1.BackColor = System.Drawing.Color.Gainsboro;
			this.galleryControl1.BorderColor = System.Drawing.Color.Black;
			this.galleryControl1.BorderWidth = 0;
			this.galleryControl1.ButtonBorderColor = System.Drawing.Color.DarkGray;
			this.galleryControl1.ButtonBorderWidth = 1;
			this.galleryControl1.ButtonColor = System.Drawing.Color.White;
			this.galleryControl1.ButtonColorPressed = System.Drawing.Color.Black;
			this.galleryControl1.Columns = 3;
			this.galleryControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.galleryControl1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.galleryControl1.ForeColor = System.Drawing.Color.Black;
			this.galleryControl1.HighlightColor = System.Drawing.Color.White;
			this.galleryControl1.Images = null;
			this.galleryControl1.Location = new System.Drawing.Point(0, 65);
			this.galleryControl1.MultiSelect = false;
			this.galleryControl1.Name = "galleryControl1";
			this.galleryControl1.Rows = 2;
			this.galleryControl1.SelectedPage = 0;
			this.galleryControl1.ShadowColor = System.Drawing.Color.DimGray;
			this.galleryControl1.ShadowDepth = 2;
			this.galleryControl1.Size = new System.Drawing.Size(640, 415);
			this.galleryControl1.Spacing = 4;
			this.galleryControl1.TabIndex = 2;
			this.galleryControl1.Text = "galleryControl1";
			this.galleryControl1.TextColor = System.Drawing.Color.Black;
			this.galleryControl1.TextColorPressed = System.Drawing.Color.White;
			this.galleryControl1.TextStyle = SeltaTro.Controls.TextStyle.Flat;
			this.galleryControl1.PageChanged += new SeltaTro.Controls.GalleryControl.PageChangeHandler(this.galleryControl1_PageChanged);
			this.galleryControl1.ItemClicked += new SeltaTro.Controls.GalleryControl.ItemClickedHandler(this.galleryControl1_ItemClicked);
			// 
			// headerControl1
			// 
			this.headerControl1.ArrowColor = System.Drawing.Color.Green;
			this.headerControl1.ArrowColorDisabled = System.Drawing.Color.DarkGreen;
			this.headerControl1.ArrowColorPressed = System.Drawing.Color.Chartreuse;
			this.headerControl1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(48)))), ((int)(((byte)(48)))));
			this.headerControl1.BorderColor = System.Drawing.Color.Black;
			this.headerControl1.BorderWidth = 0;
			this.headerControl1.Dock = System.Windows.Forms.DockStyle.Top;
			this.headerControl1.Font = new System.Drawing.Font("Arial", 26F, System.Drawing.FontStyle.Bold);
			this.headerControl1.ForeColor = System.Drawing.Color.White;
			this.headerControl1.HighlightColor = System.Drawing.Color.White;
			this.headerControl1.Icon = null;
			this.headerControl1.Location = new System.Drawing.Point(0, 0);
			this.headerControl1.Name = "headerControl1";
			this.headerControl1.Offset = 2;
			this.headerControl1.Orientation = SeltaTro.Controls.HeaderControl.ButtonBarOrientation.Horizontal;
			this.headerControl1.SelectedItemIndex = 0;
			this.headerControl1.ShadowColor = System.Drawing.Color.DimGray;
			this.headerControl1.ShowCloseButton = true;
			this.headerControl1.Size = new System.Drawing.Size(640, 65);
			this.headerControl1.TabIndex = 1;
			this.headerControl1.Text = "Settings Menu";
			this.headerControl1.TextStyle = SeltaTro.Controls.TextStyle.Flat;
			// 
			// AdminDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(640, 480);
			this.BackColor = System.Drawing.Color.Gainsboro;
			this.Controls.Add(this.galleryControl1);
			this.Controls.Add(this.headerControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "AdminDialog";
			this.Text = "AdminDialog";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
