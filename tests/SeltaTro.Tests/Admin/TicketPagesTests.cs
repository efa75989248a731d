/*
 * Tests the Ticket pages. Templates adds a template through the text editor, renames it there,
 * copies it and deletes the original, reading the table after each stage. Header saves twice and
 * checks that one hidden row named Header holds the last text. Copies stores the entered number in
 * the local settings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SeltaTro.Template.Admin;
using SeltaTro.Tests.Kiosk;
using SeltaTro.Utility;
using Xunit;
using static SeltaTro.Tests.Admin.EditorApp;
using static SeltaTro.Tests.Admin.Settings;

namespace SeltaTro.Tests.Admin
{
    /// <summary>The Ticket pages: templates and their text, header and footer, copies.</summary>
    public class TicketPagesTests
    {
        /// <summary>
        /// Ordered by name so a snapshot of several rows has a fixed order.
        /// </summary>
        const string templates = "SELECT * FROM [Templates] ORDER BY [Name]";

        [Fact]
        public void TemplatesAreAddedRenamedInTheTextEditorCopiedAndDeleted()
        {
            using (new EditorApp())
            {
                var seen = new List<string>();
                Ui.Answer(Enter("Ticket"), Enter("Load"), Enter("Copy"), Button("Yes"));
                Open(AdminGroup.Technician, "Ticket", "Templates",
                    f => Tap(Page<TemplateManager>(f), "imageBox1"),
                    f => { Page<TextEditor>(f).Template = "{GROSS}"; Ok(f); },
                    f => { seen.Add(Rows(templates, "Name", "Template", "Hidden")); Choose(f, "Ticket", "imageBox4"); },
                    f =>
                    {
                        Tap(Page<TextEditor>(f), "button1");
                        // The rename shows at once in the editor's caption, before the template is
                        // saved.
                        Assert.Equal("Load", Page<TextEditor>(f).Caption);
                        Page<TextEditor>(f).Template = "{NET}";
                        Ok(f);
                    },
                    f =>
                    {
                        seen.Add(Rows(templates, "Name", "Template"));
                        Choose(f, "Load", "imageBox3");
                        // The list is read directly to show the copy next to its source.
                        seen.Add(string.Join(",", ((ListBox)f.Controls.Find("listBox1", true).Single()).Items.Cast<string>()));
                        Choose(f, "Load", "imageBox2");
                        seen.Add(Rows(templates, "Name"));
                        Ok(f);
                    });
                // Ordinary templates are stored with Hidden False; the header below is stored with
                // Hidden True.
                Assert.Equal(new[] { "Ticket/{GROSS}/False", "Load/{NET}", "Copy,Load", "Copy" }, seen);
            }
        }

        [Fact]
        public void HeaderIsAHiddenTemplateKeptUnderItsNameAndCopiesASetting()
        {
            using (new EditorApp())
            {
                // Saving twice leaves a single row, so the second save replaces the first.
                foreach (string text in new[] { "ACME", "ACME SCALES" })
                    Open(AdminGroup.User, "Ticket", "Header", f =>
                    {
                        Assert.False(Page<TextEditor>(f).AllowRename);
                        Page<TextEditor>(f).Template = text;
                        Ok(f);
                    });
                Assert.Equal("Header/ACME SCALES/True", Rows(templates, "Name", "Template", "Hidden"));

                Ui.Answer(Enter("3"));
                // The Copies tile raises only the keypad prompt, so no steps are passed. The
                // default of 1 cannot match the asserted 3.
                Open(AdminGroup.User, "Ticket", "Copies");
                Assert.Equal(3, LocalSettings.ReadInt("Ticket", "Copies", 1));
            }
        }
    }
}
