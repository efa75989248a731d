/*
 * Tests the Reports pages. Design adds Daily with its SQL and table, copies it under a new name,
 * edits the copy's filter and name, then deletes it, reading the Reports table between stages.
 * Export saves one variable, adds a report over the Variables table, switches the working folder
 * and checks the CSV that the export writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SeltaTro.Template.Admin;
using SeltaTro.Template.Application;
using SeltaTro.Tests.Kiosk;
using Xunit;
using static SeltaTro.Tests.Admin.EditorApp;
using static SeltaTro.Tests.Admin.Settings;

namespace SeltaTro.Tests.Admin
{
    /// <summary>The Reports pages: design (the report editor) and export to the USB drive.</summary>
    public class ReportPagesTests
    {
        const string reports = "SELECT * FROM [Reports]";

        [Fact]
        public void ReportsAreAddedCopiedEditedAndDeleted()
        {
            using (var app = new EditorApp())
            {
                Guid trucks = app.Insert("Tables", "Name", "TRUCKS");
                var seen = new List<string>();
                // Order of replies: the name and SQL on add, the copy's name, the filter on
                // button4, the rename on button3, and Yes for the delete.
                Ui.Answer(Enter("Daily"), Enter("SELECT * FROM [TRUCKS]"), Enter("Weekly"), Enter("[PLATE]='A1'"), Enter("Monthly"), Button("Yes"));
                Open(AdminGroup.User, "Reports", "Design",
                    f => Tap(Page<ReportManager>(f), "imageBox1"),
                    f => { Tap(Page<ReportEditor>(f), "button2"); Tap(Page<ReportEditor>(f), "button1"); },
                    f => { Choose(f, "TRUCKS"); Ok(f); },
                    f => Ok(f),
                    // A copy takes the SQL alone; it is edited next.
                    f => { seen.Add(Rows(reports, "Name", "SQL", "Table", "Filter")); Choose(f, "Daily", "imageBox3"); Choose(f, "Weekly", "imageBox4"); },
                    f => { Tap(Page<ReportEditor>(f), "button4"); Tap(Page<ReportEditor>(f), "button3"); Ok(f); },
                    f => { seen.Add(Rows(reports + " ORDER BY [Name]", "Name", "SQL", "Table", "Filter")); Choose(f, "Monthly", "imageBox2"); seen.Add(Rows(reports, "Name")); Ok(f); });
                string daily = "Daily/SELECT * FROM [TRUCKS]/" + trucks + "/";
                // The copy keeps the SQL but not the table, so its Table is Guid.Empty; ordering
                // by name puts Daily before Monthly.
                Assert.Equal(new[] { daily, daily + ",Monthly/SELECT * FROM [TRUCKS]/" + Guid.Empty + "/[PLATE]='A1'", "Daily" }, seen);
            }
        }

        [Fact]
        public void ExportWritesTheChosenReportAsCsvToTheUsbDrive()
        {
            using (var app = new EditorApp())
            {
                ZendaliaApplication.SetValue("PLATE", "A1");
                ZendaliaApplication.SaveValue("PLATE");
                app.Insert("Reports", "Name", "Variables", "SQL", "SELECT [Name],[Value] FROM [Variables]");
                string folder = Path.Combine(Path.GetTempPath(), app.Name);
                // The working folder is process-wide, so it is restored in the finally block
                // before the temporary folder is deleted.
                string directory = Environment.CurrentDirectory;
                // The USB drive is a folder named "\Hard Disk" under the working folder.
                Directory.CreateDirectory(Path.Combine(folder, @"\Hard Disk"));
                Environment.CurrentDirectory = folder;
                try
                {
                    // The OK answers the prompt that the export raises after the file is written.
                    Ui.Answer(Button("OK"));
                    Open(AdminGroup.User, "Reports", "Export", f => { Choose(f, "Variables"); Ok(f); });
                    // A header row of column names, then one row for the saved PLATE variable,
                    // each line ending in CRLF.
                    Assert.Equal("Name,Value\r\nPLATE,A1\r\n", File.ReadAllText(Path.Combine(folder, @"\Hard Disk", "Variables.csv")));
                }
                finally
                {
                    Environment.CurrentDirectory = directory;
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
