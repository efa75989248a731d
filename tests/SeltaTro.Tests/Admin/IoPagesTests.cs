/*
 * Drives each technician I/O editor through the settings menu against an EditorApp database.
 * Ui.Answer queues the replies to keypad and Yes prompts in the order the pages raise them. Open
 * taps the tile and hands each popup that comes to the top the next step. In each test imageBox1
 * adds an entry, imageBox4 opens the chosen one in its editor and imageBox2 deletes it once Yes is
 * answered. The table is read after the add, the edit and the delete.
 */
using System.Collections.Generic;
using SeltaTro.Template.Admin;
using SeltaTro.Tests.Kiosk;
using Xunit;
using static SeltaTro.Tests.Admin.EditorApp;
using static SeltaTro.Tests.Admin.Settings;

namespace SeltaTro.Tests.Admin
{
    /// <summary>The technician's I/O pages: each adds a row, edits it and deletes it.</summary>
    public class IoPagesTests
    {
        [Fact]
        public void RemoteScalesAreAddedEditedAndDeleted()
        {
            using (new EditorApp())
            {
                const string scales = "SELECT * FROM [Scales]";
                var seen = new List<string>();
                // "Scale A" names the new scale when it is added, "Scale B" answers the btnName
                // prompt and Yes confirms the delete.
                Ui.Answer(Enter("Scale A"), Enter("Scale B"), Button("Yes"));
                Open(AdminGroup.Technician, "I/O", "Remote Scale",
                    f => Tap(Page<RemoteManager>(f), "imageBox1"),
                    f => { Tap(Page<RemoteEditor>(f), "btnModel"); Ok(f); },
                    f => { seen.Add(Rows(scales, "Name", "Model")); Choose(f, "Scale A", "imageBox4"); },
                    f => { Tap(Page<RemoteEditor>(f), "btnName"); Ok(f); },
                    f => { seen.Add(Rows(scales, "Name", "Model")); Choose(f, "Scale B", "imageBox2"); seen.Add(Rows(scales, "Name")); Ok(f); });
                // The three snapshots are one per stage; the last is empty because no row is left.
                Assert.Equal(new[] { "Scale A/1", "Scale B/1", "" }, seen);
            }
        }

        [Fact]
        public void InterpretersAreAddedEditedAndDeleted()
        {
            using (new EditorApp())
            {
                const string interpreters = "SELECT * FROM [Interpreters]";
                var seen = new List<string>();
                // The format entered on add is kept through the rename, as the second snapshot
                // shows.
                Ui.Answer(Enter("Plates"), Enter("P{PLATE}"), Enter("Cards"), Button("Yes"));
                Open(AdminGroup.Technician, "I/O", "Interpreters",
                    f => Tap(Page<InterpreterManager>(f), "imageBox1"),
                    f => { Tap(Page<InterpreterEditor>(f), "btnFormat"); Ok(f); },
                    f => { seen.Add(Rows(interpreters, "Name", "Format")); Choose(f, "Plates", "imageBox4"); },
                    f => { Tap(Page<InterpreterEditor>(f), "btnName"); Ok(f); },
                    f => { seen.Add(Rows(interpreters, "Name", "Format")); Choose(f, "Cards", "imageBox2"); seen.Add(Rows(interpreters, "Name")); Ok(f); });
                Assert.Equal(new[] { "Plates/P{PLATE}", "Cards/P{PLATE}", "" }, seen);
            }
        }

        [Fact]
        public void PortsAreAddedEditedAndDeleted()
        {
            using (new EditorApp())
            {
                const string ports = "SELECT * FROM [Ports]";
                var seen = new List<string>();
                // The two tiles answer the two btnMode prompts, storing modes 1 and 2. The list
                // shows the port as ":4001" after the first mode and as "TCP:4001" after the
                // second, so each Choose uses the text shown at that point.
                Ui.Answer(Enter("4001"), Tile("TCP Client"), Tile("TCP Server"), Button("Yes"));
                Open(AdminGroup.Technician, "I/O", "Ports",
                    f => Tap(Page<PortManager>(f), "imageBox1"),
                    f => { Tap(Page<PortEditor>(f), "btnMode"); Ok(f); },
                    f => { seen.Add(Rows(ports, "Port", "Mode")); Choose(f, ":4001", "imageBox4"); },
                    f => { Tap(Page<PortEditor>(f), "btnMode"); Ok(f); },
                    f => { seen.Add(Rows(ports, "Port", "Mode")); Choose(f, "TCP:4001", "imageBox2"); seen.Add(Rows(ports, "Port")); Ok(f); });
                Assert.Equal(new[] { "4001/1", "4001/2", "" }, seen);
            }
        }

        [Fact]
        public void TransmitsTakeAFormatFromTheTextEditorAndAPort()
        {
            using (var app = new EditorApp())
            {
                const string transmits = "SELECT * FROM [Transmits]";
                // Mode 2 makes the picker list this port as "TCP:4002". The returned Oid is what
                // the transmit's Port column holds in the first snapshot.
                System.Guid port = app.Insert("Ports", "Port", 4002, "Mode", 2, "Host", "", "Baud", 0, "DataBits", 0, "Parity", 0);
                var seen = new List<string>();
                Ui.Answer(Enter("Ticket"), Enter("Weight"), Button("Yes"));
                // Each popup opened from the editor comes to the top as its own form. The editor's
                // Ok is therefore a separate step, taken once the picker has closed.
                Open(AdminGroup.Technician, "I/O", "Transmits",
                    f => Tap(Page<TransmitManager>(f), "imageBox1"),
                    f => Tap(Page<TransmitEditor>(f), "btnFormat"),
                    f => { Page<TextEditor>(f).Template = "{GROSS}"; Ok(f); },
                    f => Tap(Page<TransmitEditor>(f), "btnPort"),
                    f => { Choose(f, "TCP:4002"); Ok(f); },
                    f => Ok(f),
                    f => { seen.Add(Rows(transmits, "Name", "Format", "Port")); Choose(f, "Ticket", "imageBox4"); },
                    f => { Tap(Page<TransmitEditor>(f), "btnName"); Ok(f); },
                    f => { seen.Add(Rows(transmits, "Name")); Choose(f, "Weight", "imageBox2"); seen.Add(Rows(transmits, "Name")); Ok(f); });
                Assert.Equal(new[] { "Ticket/{GROSS}/" + port, "Weight", "" }, seen);
            }
        }

        [Fact]
        public void SetpointsAreAddedEditedAndDeleted()
        {
            using (new EditorApp())
            {
                const string setpoints = "SELECT * FROM [Setpoints]";
                var seen = new List<string>();
                // "2" answers btnNumber and "B" answers btnScale; btnMode raises no prompt and
                // stores mode 1. Setpoints are listed in a grid, so Row picks by index.
                Ui.Answer(Enter("2"), Enter("B"), Button("Yes"));
                Open(AdminGroup.Technician, "I/O", "Setpoints",
                    f => Tap(Page<SetpointManager>(f), "imageBox1"),
                    f => { Tap(Page<SetpointEditor>(f), "btnNumber"); Tap(Page<SetpointEditor>(f), "btnMode"); Ok(f); },
                    f => { seen.Add(Rows(setpoints, "Number", "Mode", "Scale")); Row(f, 0, "imageBox4"); },
                    f => { Tap(Page<SetpointEditor>(f), "btnScale"); Ok(f); },
                    f => { seen.Add(Rows(setpoints, "Number", "Mode", "Scale")); Row(f, 0, "imageBox2"); seen.Add(Rows(setpoints, "Number")); Ok(f); });
                Assert.Equal(new[] { "2/1/", "2/1/B", "" }, seen);
            }
        }
    }
}
