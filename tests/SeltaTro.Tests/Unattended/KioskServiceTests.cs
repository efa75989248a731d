/*
 * Starts a script-driven kiosk server on a loopback port and talks to it through the generated
 * service proxy. Events come back to Sink through an EventReceiver sharing the proxy's message and
 * channel. Sink queues each event as an array headed by its name, and Next takes them in order. As
 * the test expects, Login sends OnVersion then OnMenu, each CompleteStep moves to the next script
 * line, and Reset returns to the menu.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using RemObjects.SDK;
using RemObjects.SDK.Types;
using Unattended;
using Xunit;

namespace SeltaTro.Tests.Unattended
{
    public class KioskServiceTests
    {
        /// <summary>Records each event with its arguments.</summary>
        class Sink : IKioskEventSink
        {
            /// <summary>
            /// Events may be added on another thread while the test thread blocks in Next.
            /// </summary>
            public readonly BlockingCollection<object[]> Events = new BlockingCollection<object[]>();

            public object[] Next()
            {
                object[] lEvent;
                // Waits up to 10000 ms. A missing event fails the test instead of hanging it.
                Assert.True(Events.TryTake(out lEvent, 10000), "no event from the server");
                return lEvent;
            }

            public void OnConfirm(string Caption, ListItem[] Items) { Events.Add(new object[] { "OnConfirm", Caption, Items }); }
            public void OnCreditCard(string Caption) { Events.Add(new object[] { "OnCreditCard", Caption }); }
            public void OnGallery(string Caption, GalleryItem[] Items) { Events.Add(new object[] { "OnGallery", Caption, Items }); }
            public void OnGetInput(string Input) { Events.Add(new object[] { "OnGetInput", Input }); }
            public void OnIdle(string Caption) { Events.Add(new object[] { "OnIdle", Caption }); }
            public void OnKeys(string Keys) { Events.Add(new object[] { "OnKeys", Keys }); }
            public void OnList(string Caption, ListItem[] Items) { Events.Add(new object[] { "OnList", Caption, Items }); }
            public void OnMenu(MenuItem[] Items) { Events.Add(new object[] { "OnMenu", Items }); }
            public void OnMessageDialog(string Caption, string Text, MenuItem[] Buttons) { Events.Add(new object[] { "OnMessageDialog", Caption, Text, Buttons }); }
            public void OnNumberPrompt(string Caption, string DefaultValue) { Events.Add(new object[] { "OnNumberPrompt", Caption, DefaultValue }); }
            /// <summary>
            /// Only the file name is recorded; the data and date are dropped.
            /// </summary>
            public void OnPrint(Binary Data, string FileName, DateTime Date) { Events.Add(new object[] { "OnPrint", FileName }); }
            public void OnSetOutput(string Output, bool State) { Events.Add(new object[] { "OnSetOutput", Output, State }); }
            public void OnSignature(string Caption) { Events.Add(new object[] { "OnSignature", Caption }); }
            public void OnStationReset() { Events.Add(new object[] { "OnStationReset" }); }
            public void OnStringPrompt(string Caption, string DefaultValue) { Events.Add(new object[] { "OnStringPrompt", Caption, DefaultValue }); }
            public void OnVersion(string Version) { Events.Add(new object[] { "OnVersion", Version }); }
            public void OnWeightChange(string Weight) { Events.Add(new object[] { "OnWeightChange", Weight }); }
        }

        [Fact]
        public void LoginShowsMenuAStepShowsTheScriptedPromptAndResetShowsTheMenu()
        {
            string lFolder = Path.Combine(Path.GetTempPath(), "kiosk-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(lFolder);
            // Arbitrary bytes, compared back byte for byte after the server sends them as an item
            // image.
            byte[] lIcon = { 1, 2, 3, 250 };
            File.WriteAllBytes(Path.Combine(lFolder, "in.png"), lIcon);
            // In a menu line, items are split by ";" and each item is Caption=Value=image file. An
            // item without an image is sent with a null Image.
            File.WriteAllLines(Path.Combine(lFolder, "script.txt"), new[]
            {
                "menu|||Weigh In=IN=in.png;Weigh Out=OUT",
                "gallery|Product||Sand=SAND=in.png",
                "string|Truck number|T1",
            });
            StringWriter lLog = new StringWriter();
            // The server is created with port 0, and its Port is read only after Start.
            KioskServer.Server lServer = new KioskServer.Server(0, Path.Combine(lFolder, "script.txt"), lLog);
            lServer.Start();
            IpSuperTcpClientChannel lChannel = new IpSuperTcpClientChannel { Hostname = "127.0.0.1", Port = lServer.Port, RequestTimeout = 5000 };
            try
            {
                // As Unattended.Client.Login joins them.
                BinMessage lMessage = new BinMessage();
                // Sharing the message and channel with the proxy is how events for this login
                // reach lSink.
                EventReceiver lReceiver = new EventReceiver { Message = lMessage, Channel = lChannel };
                Sink lSink = new Sink();
                lReceiver.RegisterEventHandler(lSink);
                IKioskService lKiosk = CoKioskService.Create(lMessage, lChannel);

                Assert.True(lKiosk.Login("Lane 1"));
                Assert.Equal(new object[] { "OnVersion", "1.0" }, lSink.Next());
                object[] lMenu = lSink.Next();
                Assert.Equal("OnMenu", lMenu[0]);
                MenuItem[] lItems = (MenuItem[])lMenu[1];
                Assert.Equal(new[] { "Weigh In", "IN", "Weigh Out", "OUT" }, new[] { lItems[0].Caption, lItems[0].Value, lItems[1].Caption, lItems[1].Value });
                Assert.Equal(lIcon, lItems[0].Image.ToArray());
                Assert.Null(lItems[1].Image);

                // Choosing "IN" moves the script to its gallery line.
                lKiosk.CompleteStep("IN");
                object[] lGallery = lSink.Next();
                Assert.Equal("OnGallery", lGallery[0]);
                Assert.Equal("Product", lGallery[1]);
                GalleryItem lSand = ((GalleryItem[])lGallery[2])[0];
                Assert.Equal(new[] { "Sand", "SAND" }, new[] { lSand.Caption, lSand.Value });
                Assert.Equal(lIcon, lSand.Image.ToArray());

                lKiosk.CompleteStep("SAND");
                Assert.Equal(new object[] { "OnStringPrompt", "Truck number", "T1" }, lSink.Next());

                // Reset goes back to the menu rather than on to the next script line.
                lKiosk.Reset();
                Assert.Equal("OnMenu", lSink.Next()[0]);
                Assert.True(lKiosk.Ping());
                // The log shows each call tagged with the lane name given at Login.
                Assert.Contains("[Lane 1] CompleteStep Entry=SAND", lLog.ToString());
            }
            finally
            {
                // The channel is shut before the server stops, and the cleanup also runs when an
                // assertion fails.
                lChannel.Active = false;
                lServer.Stop();
                Directory.Delete(lFolder, true);
            }
        }
    }
}
