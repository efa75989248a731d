/*
 * Popup panel that offers four diagnostics entries for one scale. The entries are added to the
 * gallery when the panel's OnShown event fires. A click maps the entry's integer value to a
 * ScaleManager call, and ScaleName is passed only to the diagnostic view.
 */
using System.Windows.Forms;
using SeltaTro.Controls;
using SeltaTro.Garvevo;
using SeltaTro.Template.Code;

namespace SeltaTro.Scales
{
    public partial class NTEPMenuControl : PopupPanel
    {
        public string ScaleName { get; set; }

        public NTEPMenuControl()
        {
            InitializeComponent();
        }

        private void galleryControl1_ItemClicked(object sender, GalleryItem item)
        {
            // Values 1 to 3 come from NTEPMenuControl_OnShown; value 4, and any other value, falls
            // through to the event logger.
            switch ((int)item.Value)
            {
                case 1: ScaleManager.ShowEvents(); break;
                case 2: ScaleManager.ShowDiagnostic(ScaleName); break;
                case 3: ScaleManager.ShowMetroInfo(); break;
                default: ScaleManager.ShowEventLogger(); break;
            }
        }

        private void NTEPMenuControl_OnShown()
        {
            this.galleryControl1.AddItem("Scale Diagnostic Log", Aurora.Properties.Resources.balance, 1);
            this.galleryControl1.AddItem("Diagnostics", Aurora.Properties.Resources.help, 2);
            this.galleryControl1.AddItem("Metrological Info", Aurora.Properties.Resources.info, 3);
            this.galleryControl1.AddItem("Event Logger", Aurora.Properties.Resources.book, 4);
        }
    }
}
