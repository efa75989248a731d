/*
 * Drives a main screen built from a top panel, a bottom caption bar with a password logo button,
 * and a gallery menu in between. The top panel stacks a banner picture and a scale simulator, and
 * visibility and z-order decide which one shows. Password and menu-click events from the child
 * controls are forwarded to this control's own events. Menu items come from the database Menu
 * table, a DataTable or an array, get icons from an Icons folder, and reach the gallery through
 * PopulateGallery. Admin Export and Import copy application files between the application folder
 * and the USB drive, with the running application closed during the copy and reopened afterwards.
 */
using SeltaTro;
using SeltaTro.Garvevo;
using SeltaTro.Controls;
using SeltaTro.Forms;
using SeltaTro.Scales;
using SeltaTro.Template;
using SeltaTro.Template.Admin;
using SeltaTro.Template.Application;
using SeltaTro.Template.Forms;
using SeltaTro.Utility;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;

namespace zendalia.Panels
{
    public partial class ucReMain : UserControl
    {

        /// <summary>
        /// Raised only by forwarding from the logo button's handlers, and only when something is
        /// subscribed.
        /// </summary>
        public event LogoEventHandler AfterPassword;
        public event LogoEventHandler BeforePassword;
        public event MenuItemClickedHandler ItemClicked;

        /// <summary>
        /// Banner picture sharing pnlTop with simulator; HideWeight brings it to the front and
        /// ShowWeight hides it so the simulator shows underneath.
        /// </summary>
        private PictureBox logo;
        private ucSimulator simulator;

        /// <summary>
        /// The setter is marshalled with a synchronous Invoke, so a worker-thread caller waits
        /// until the label shows the new text.
        /// </summary>
        public string Caption
        {
            get
            {
                return label3D1.Text;
            }
            set
            {
                SetCaption(value);
            }
        }

        /// <summary>
        /// From a worker thread this re-invokes itself on the label's thread and returns; the
        /// second call sees InvokeRequired false and sets the text.
        /// </summary>
        private void SetCaption(string Caption)
        {
            if (label3D1.InvokeRequired)
            {
                label3D1.Invoke((MethodInvoker)(() =>
                {
                    SetCaption(Caption);
                }));
                return;
            }
            label3D1.Text = Caption;
        }

        private List<GalleryItem> _Items = new List<GalleryItem>();

        /// <summary>
        /// Assigning a new list redraws the gallery at once, but adding to the list (as AddItem
        /// does) does not, so AddItems and MainMenu call PopulateGallery themselves.
        /// </summary>
        public List<GalleryItem> Items
        {
            get { return _Items; }
            set
            {
                _Items = value;
                ucMainMenu1.PopulateGallery(_Items);
            }
        }

        public bool LocalScale
        {
            get { return true; }
        }

        /// <summary>
        /// Persisted under section "Scale", key "Selected"; the getter returns "A" when nothing is
        /// stored or the stored name fails ScaleManager.IsValidName, while the setter writes
        /// without checking.
        /// </summary>
        public static string ScaleName
        {
            get
            {
                var scale = LocalSettings.ReadString("Scale", "Selected", "A");
                if (ScaleManager.IsValidName(scale))
                    return scale;
                else
                    return "A";
            }
            set
            {
                LocalSettings.WriteString("Scale", "Selected", value);
            }
        }

        public bool Started { get; protected set; }

        /// <summary>
        /// Unlike Caption, the setter is asynchronous: from another thread it is queued with
        /// BeginInvoke and returns before the label changes.
        /// </summary>
        public string Text
        {
            get { return label3D1.Text; }
            set
            {
                SetText(value);
            }
        }

        /// <summary>
        /// DoEvents lets the label repaint at once when called on the UI thread during long work,
        /// but it also runs other queued messages, so handlers can re-enter here.
        /// </summary>
        private void SetText(string Text)
        {
            if (label3D1.InvokeRequired)
            {
                label3D1.BeginInvoke((MethodInvoker)(() =>
                {
                    SetText(Text);
                }));
                return;
            }

            label3D1.Text = Text;

            Application.DoEvents();
        }

        /// <summary>
        /// Logo is added before simulator, and simulator is then brought to the front, so the
        /// simulator starts on top and both fill pnlTop; any failure is only traced, which can
        /// leave the panel partly built.
        /// </summary>
        public ucReMain()
        {
            InitializeComponent();
            try
            {
                logo = new PictureBox();

                // RegisterAdmin is virtual and called from the constructor, so an override in a
                // derived class runs before that class's constructor body.
                RegisterAdmin();

                pnlTop.Controls.Add(logo);
                logo.Parent = pnlTop;
                logo.Dock = DockStyle.Fill;

                logo.Visible = true;

                simulator = new ucSimulator();

                pnlTop.Controls.Add(simulator);
                simulator.Parent = pnlTop;
                simulator.Dock = DockStyle.Fill;

                simulator.Visible = true;

                // Scale changes reported by the simulator come back through scale_OnScaleChanged.
                simulator.OnScaleChanged += scale_OnScaleChanged;

                simulator.BringToFront();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Both callbacks go to diade_ExecuteAction, which dispatches on the item caption, so the
        /// captions registered here must match its switch cases.
        /// </summary>
        protected virtual void RegisterAdmin()
        {
            AdminDialog.RegisterPanel("Application", "Manager", AdminGroup.Secret, null, typeof(AppManager));
            AdminDialog.RegisterPanel("Application", "Startup", AdminGroup.Both, null, typeof(AppPicker));
            AdminDialog.RegisterPanel("SolleNia", "Unattended", AdminGroup.Both, null, typeof(UnattendedSettings));
            AdminDialog.RegisterCallback("Application", "Export", AdminGroup.Both, null, diade_ExecuteAction);
            AdminDialog.RegisterCallback("Application", "Import", AdminGroup.Both, null, diade_ExecuteAction);
        }

        /// <summary>
        /// Unknown captions show an error instead of throwing, and any exception from export or
        /// import is shown in an error dialog.
        /// </summary>
        private void diade_ExecuteAction(AdminPageItem item)
        {
            try
            {

                switch (item.Caption)
                {
                    case "Export":
                        ExportTemplate();
                        break;
                    case "Import":
                        ImportTemplate();
                        break;
                    default:
                        ErrorDialog.ShowError(string.Format("Item '{0}' not implemented", item.Caption));
                        break;
                }
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        /// <summary>
        /// Lists the applications in a gallery with Caption shown and Filename returned; for
        /// "C:\Apps\Bakery.sdf", GetFileName gives "Bakery.sdf", ChangeExtension with "" gives
        /// "Bakery." and the Trim leaves "Bakery".
        /// </summary>
        private void ExportTemplate()
        {
            string[] apps = ZendaliaApplication.GetApplications();

            using (DataTable table = new DataTable())
            {
                table.Columns.Add("Caption", typeof(string));
                table.Columns.Add("Filename", typeof(string));

                foreach (string app in apps)
                {
                    string caption = Path.ChangeExtension(Path.GetFileName(app), "").Trim(new char[] { '.' });
                    table.Rows.Add(new object[] { caption, app });
                }

                object result = frmDialog.Instance.ShowGallery(table, "Application", "Caption", "Filename");

                // A null result means the gallery was cancelled, so nothing is copied.
                if (result == null)
                    return;

                string name = (string)result;

                // The copy keeps the source file name and goes to the root of the USB drive.
                string clone = Path.Combine(ScaleManager.USBDrive, Path.GetFileName(name));

                CloneApplication(name, clone);
            }
        }

        /// <summary>
        /// The application is closed first so its file can be copied; the finally block reopens
        /// ZendaliaApplication.Name on every way out, including a declined overwrite and a failed
        /// copy, and errors are shown rather than rethrown.
        /// </summary>
        public static void CloneApplication(string Name, string Clone)
        {
            try
            {

                ZendaliaApplication.CloseApplication();

                // An existing target is deleted only when the answer is "Yes"; any other answer
                // returns with both files untouched.
                if (File.Exists(Clone))
                {
                    if (frmDialog.Instance.ShowMessage("Please confirm", "Overwrite the existing file?", new string[] { "Yes", "No" }) == "Yes")
                    {
                        File.Delete(Clone);
                    }
                    else
                    {
                        return;
                    }
                }

                // Copy is called without the overwrite flag, so the delete above is what lets an
                // existing target be replaced.
                File.Copy(Name, Clone);
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
            finally
            {
                ZendaliaApplication.OpenApplication(ZendaliaApplication.Name);
            }
        }

        /// <summary>
        /// The picker starts on the USB drive and shows only .sdf files; the chosen file is copied
        /// into ApplicationFolder under its own name, and a cancelled dialog does nothing.
        /// </summary>
        private void ImportTemplate()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {

                dialog.InitialDirectory = ScaleManager.USBDrive;
                dialog.Filter = "Application|*.sdf";
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    string clone = Path.Combine(ZendaliaApplication.ApplicationFolder, Path.GetFileName(dialog.FileName));

                    CloneApplication(dialog.FileName, clone);
                }
            }
        }

        /// <summary>
        /// A name equal to the persisted ScaleName is ignored, so repeated notifications do not
        /// restart the simulator; errors are only traced.
        /// </summary>
        private void scale_OnScaleChanged(string Scale)
        {
            try
            {

                if (Scale != ScaleName)
                {
                    SelectScale(Scale);
                }

            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// The name is persisted before the simulator is started, so it stays saved even if Start
        /// throws; errors are only traced.
        /// </summary>
        private void SelectScale(string Scale)
        {
            try
            {
                ScaleName = Scale;

                simulator.BringToFront();
                simulator.ScaleName = Scale;

                simulator.Start();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
        }

        private void logoButton1_AfterPassword()
        {
            if (AfterPassword != null)
                AfterPassword();
        }

        private void logoButton1_BeforePassword()
        {
            if (BeforePassword != null)
                BeforePassword();
        }

        /// <summary>
        /// Applies the persisted scale, or "A", through SelectScale directly, so unlike a change
        /// event it always restarts the simulator.
        /// </summary>
        public void Start()
        {
            SelectScale(ScaleName);
        }

        public void Stop()
        {

        }

        /// <summary>
        /// Reads banner.jpg from ExternFolder on each call; if the file is missing, the current
        /// image is kept.
        /// </summary>
        private void LoadLogo()
        {
            try
            {
                logo.BringToFront();

                var bannerpath = Path.Combine(ScaleManager.ExternFolder, "banner.jpg");

                if (File.Exists((bannerpath)))
                {
                    logo.Image = new Bitmap(bannerpath);
                }

            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// BeginInvoke returns at once, so the caller may continue before the banner is reloaded
        /// and raised above the simulator.
        /// </summary>
        public void HideWeight()
        {
            if (logo.InvokeRequired)
            {
                logo.BeginInvoke((MethodInvoker)HideWeight);
                return;
            }

            LoadLogo();

            logo.BringToFront();

            logo.Visible = true;

        }

        public delegate void LogoEventHandler();

        public delegate void MenuItemClickedHandler(GalleryItem item);

        /// <summary>
        /// Only hides the banner, which leaves the simulator visible beneath it in pnlTop.
        /// </summary>
        public void ShowWeight()
        {
            if (logo.InvokeRequired)
            {
                logo.BeginInvoke((MethodInvoker)ShowWeight);
                return;
            }

            logo.Visible = false;
        }

        private void ucMainMenu1_ItemClicked(GalleryItem item)
        {
            if (ItemClicked != null)
                ItemClicked(item);
        }

        /// <summary>
        /// The decoded bitmap is copied into a new Bitmap so the returned image stays usable after
        /// the memory stream is disposed; GetIcon follows the same pattern for files.
        /// </summary>
        public Image byteArrayToImage(byte[] byteArrayIn)
        {
            using (var ms = new System.IO.MemoryStream(byteArrayIn))
            {
                using (var bmp = new Bitmap(ms))
                    return new Bitmap(bmp);
            }
        }

        /// <summary>
        /// Removes the first item until the list is empty and disposes each removed item's image,
        /// so images handed to AddItem are disposed here; the gallery is not redrawn.
        /// </summary>
        public void ClearItems()
        {
            while (Items.Count > 0)
            {
                try
                {
                    var item = Items[0];

                    Items.Remove(item);

                    if (item.Image != null)
                        item.Image.Dispose();

                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Builds a separate list that skips entries with a null or empty caption, so three entries
        /// with one blank caption show two tiles; this list goes only to the gallery, not into
        /// Items, and carries no icons.
        /// </summary>
        public void ShowMenu(Unattended.MenuItem[] Items)
        {
            if (this.InvokeRequired)
            {
                this.Invoke((MethodInvoker)(() =>
                {
                    ShowMenu(Items);
                }));
                return;
            }

            ucMainMenu1.Visible = true;
            ClearItems();

            var mainmenu = new List<GalleryItem>();

            foreach (var item in Items)
            {
                if (!string.IsNullOrEmpty(item.Caption))
                {
                    mainmenu.Add(new GalleryItem { Caption = item.Caption, Value = item.Value });
                }
            }

            ucMainMenu1.PopulateGallery(mainmenu);

            this.BringToFront();
        }

        /// <summary>
        /// Appends without redrawing; when no image is given, the Icons file matching the caption
        /// is tried, and the image may stay null.
        /// </summary>
        public void AddItem(string Caption, object Entry, Image Icon)
        {
            try
            {
                var item = new GalleryItem { Caption = Caption, Value = Entry, Image = Icon };

                if (item.Image == null)
                    item.Image = GetIcon(item.Caption);

                Items.Add(item);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// A null display value becomes "Empty" and a null value becomes an empty string; rows are
        /// added to the existing Items and the gallery is redrawn once, so an exception partway
        /// leaves the earlier rows added but not shown.
        /// </summary>
        public void AddItems(string DisplayMember, string ValueMember, DataTable Data)
        {
            try
            {

                foreach (DataRow row in Data.Rows)
                {
                    var item = new GalleryItem();

                    if (!row.IsNull(DisplayMember))
                        item.Caption = row[DisplayMember].ToString();
                    else
                        item.Caption = "Empty";

                    if (!row.IsNull(ValueMember))
                        item.Value = row[ValueMember].ToString();
                    else
                        item.Value = string.Empty;

                    item.Image = GetIcon(item.Caption);

                    Items.Add(item);
                }

                ucMainMenu1.PopulateGallery(Items);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Builds the path from the caption, so "Bread" looks for ExternFolder\Icons\Bread.jpg; a
        /// missing file or a load error returns null.
        /// </summary>
        private Image GetIcon(string Caption)
        {
            try
            {
                var filename = Path.Combine(ScaleManager.ExternFolder, string.Format("Icons\\{0}.jpg", Caption));

                if (File.Exists(filename))
                {
                    using (Stream source = File.OpenRead(filename))
                    {
                        using (var bmp = new Bitmap(source))
                            return new Bitmap(bmp);
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }

            return null;
        }

        /// <summary>
        /// Takes enabled rows and rows whose IsEnabled is null, ordered by Index, and skips rows
        /// without Caption or Sequence; Sequence becomes the item value, and the stored Icon bytes
        /// are used first, with the icon file as a fallback.
        /// </summary>
        public void MainMenu()
        {
            ClearItems();

            string caption = string.Empty;

            Image image;

            DataTable menu = ZendaliaApplication.Session.GetRecords("SELECT * FROM [Menu] WHERE [IsEnabled]=1 OR [IsEnabled] IS NULL ORDER BY [Index]");

            foreach (DataRow row in menu.Rows)
            {
                if (!row.IsNull("Caption") && !row.IsNull("Sequence"))
                {
                    caption = row["Caption"].ToString();
                    image = null;

                    if (!row.IsNull("Icon"))
                        image = byteArrayToImage((byte[])row["Icon"]);

                    AddItem(caption, row["Sequence"], image);
                }
            }

            ucMainMenu1.PopulateGallery(Items);
        }
    }
}
