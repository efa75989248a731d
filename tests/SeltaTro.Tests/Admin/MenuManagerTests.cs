/*
 * Builds an application's menu through the secret-mode manager. The test opens the application,
 * declines the new builder, and adds Weigh and Tare entries, each with a caption prompt and a
 * sequence picker. It then moves Tare to index 0 and disables it, and deletes Weigh from a
 * caption-sorted grid. The menu is read back after each stage.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SeltaTro.Template.Admin;
using SeltaTro.Tests.Kiosk;
using Xunit;
using static SeltaTro.Tests.Admin.EditorApp;
using static SeltaTro.Tests.Admin.Settings;

namespace SeltaTro.Tests.Admin
{
    public class MenuManagerTests
    {
        [Fact]
        public void TheApplicationsMenuIsAddedOrderedDisabledAndDeleted()
        {
            using (var app = new EditorApp())
            {
                app.Insert("Sequences", "Name", "WEIGH");
                app.Insert("Sequences", "Name", "TARE");
                const string menu = "SELECT [Menu].*, [Sequences].[Name] FROM [Menu] LEFT JOIN [Sequences] ON [Menu].[Sequence]=[Sequences].[Oid] ORDER BY [Index]";
                var seen = new List<string>();
                // Replies in order: the two captions, "0" for the index of Tare in its edit, and
                // Yes for the delete.
                Ui.Answer(Enter("Weigh"), Enter("Tare"), Enter("0"), Button("Yes"));
                // The main screen registers the application pages; the manager is the secret mode's.
                Ui.Run(() => new zendalia.Panels.ucReMain().Dispose());
                Open(AdminGroup.Secret, "Application", "Manager",
                    f => Choose(f, app.Name, "imageBox4"),
                    f => f.DialogResult = System.Windows.Forms.DialogResult.No, // "Use the new builder?"
                    f => Panels.Pick(f, "Menu"),
                    f => Tap(Page<MenuManager>(f), "imageBox1"),
                    f => { Tap(Page<MenuEditor>(f), "button3"); Tap(Page<MenuEditor>(f), "button2"); },
                    f => { Choose(f, "WEIGH"); Ok(f); },
                    f => Ok(f),
                    f => Tap(Page<MenuManager>(f), "imageBox1"),
                    f => { Tap(Page<MenuEditor>(f), "button3"); Tap(Page<MenuEditor>(f), "button2"); },
                    f => { Choose(f, "TARE"); Ok(f); },
                    f => Ok(f),
                    // Tare moves in front of Weigh and is taken off the menu.
                    f => { seen.Add(Rows(menu, "Index", "Caption", "Name", "IsEnabled")); Row(f, 1, "imageBox4"); },
                    f => { Tap(Page<MenuEditor>(f), "button1"); Tap(Page<MenuEditor>(f), "button4"); Ok(f); },
                    // Sorted by caption, as a tap on a column header sorts it, the grid shows Weigh first.
                    f => { seen.Add(Rows(menu, "Index", "Caption", "IsEnabled")); SortedByCaption(f); Row(f, 0, "imageBox2"); seen.Add(Rows(menu, "Caption")); Ok(f); },
                    f => Ok(f),
                    f => Ok(f));
                // Indexes go from 1 and 2 to 0 and 1 once Tare moves first and Weigh follows.
                Assert.Equal(new[] { "1/Weigh/WEIGH/True,2/Tare/TARE/True", "0/Tare/False,1/Weigh/True", "Tare" }, seen);
            }
        }

        /// <summary>
        /// A descending sort puts Weigh before Tare. CurrentRowIndex counts rows in the grid's
        /// view, so row 0 then reaches Weigh.
        /// </summary>
        static void SortedByCaption(System.Windows.Forms.Form popup)
        {
            ((DataTable)((System.Windows.Forms.DataGrid)popup.Controls.Find("dataGrid1", true).Single()).DataSource).DefaultView.Sort = "[Caption] DESC";
        }
    }
}
