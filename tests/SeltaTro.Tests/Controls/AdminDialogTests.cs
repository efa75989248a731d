using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SeltaTro.Controls;
using SeltaTro.Forms;
using Xunit;

namespace SeltaTro.Tests.Controls
{
    public class AdminDialogTests
    {
        [Fact]
        public void ShowsTheModesItemsAGroupAPageAndRunsATappedCallback()
        {
            // Only this test's items: the registry is shared with the application's own pages.
            var registered = AdminDialog.RegisteredPanels.ToList();
            AdminDialog.RegisteredPanels.Clear();
            var called = new List<string>();
            AdminPageItem.CallbackHandler callback = item => called.Add(item.Caption);
            AdminDialog.RegisterCallback("Tests B", "Three", AdminGroup.Technician, null, callback);
            AdminDialog.RegisterCallback("Tests A", "Two", AdminGroup.Both, null, callback);
            AdminDialog.RegisterCallback("Tests A", "One", AdminGroup.Technician, null, callback);
            AdminDialog.RegisterCallback("Tests B", "Users only", AdminGroup.User, null, callback);

            string[] tiles = null;
            string header = null;
            Exception failure = null;
            using (var dialog = new AdminDialog())
            using (var timer = new Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    try
                    {
                        var gallery = dialog.Controls.OfType<GalleryControl>().Single();
                        tiles = gallery.Items.Select(i => i.IsSpacer ? "-" : i.Caption).ToArray();
                        // Two pages, so the tiles sit between the arrow strips: slot 0 is in the
                        // first third of that width and the top half of the height.
                        Touch.Tap(gallery, new Point(gallery.Width - 20, gallery.Height / 2));
                        header = dialog.Controls.OfType<HeaderControl>().Single().Text;
                        Touch.Tap(gallery, new Point(64 + (gallery.Width - 128) / 6, gallery.Height / 4));
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                    }
                    dialog.Close();
                };
                timer.Start();
                dialog.ShowSettings(AdminGroup.Technician);
            }
            AdminDialog.RegisteredPanels.Clear();
            AdminDialog.RegisteredPanels.AddRange(registered);

            Assert.Null(failure);
            // 2 rows of 3: group A fills its page with spacers, so group B starts the next one.
            Assert.Equal(new[] { "One", "Two", "-", "-", "-", "-", "Three" }, tiles);
            Assert.Equal("Tests B", header);
            Assert.Equal(new[] { "Three" }, called.ToArray());
        }
    }
}
