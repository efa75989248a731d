// Stand-in for the kiosk server that drives unattended kiosks (a server that commands other machines):
// answers the 12 KioskService calls over the RemObjects stand-in's framing, pushes the prompts of a
// small script and logs every call with its arguments.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using RemObjects.SDK;
using RemObjects.SDK.Types;

namespace KioskServer
{
    public static class Program
    {
        /// <summary>KioskServer.exe [port (8185)] [script file (script.txt beside the program)]</summary>
        public static void Main(string[] args)
        {
            int lPort = args.Length > 0 ? int.Parse(args[0]) : 8185;
            string lScript = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "script.txt");
            new Server(lPort, lScript, Console.Out).Start();
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public class Server
    {
        public const string Version = "1.0";
        readonly TcpListener fListener;
        readonly string fScriptFile;
        readonly TextWriter fLog;
        readonly List<TcpClient> fClients = new List<TcpClient>();
        readonly List<string> fStations = new List<string>();
        string[] fScript;

        public Server(int aPort, string aScriptFile, TextWriter aLog)
        {
            fListener = new TcpListener(IPAddress.Loopback, aPort);
            fScriptFile = aScriptFile;
            fLog = TextWriter.Synchronized(aLog);
        }

        public int Port { get { return ((IPEndPoint)fListener.LocalEndpoint).Port; } }

        public void Start()
        {
            fScript = File.ReadAllLines(fScriptFile);
            fListener.Start();
            Log("-", "Listening on 127.0.0.1:" + Port + ", script " + fScriptFile);
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            fListener.Stop();
            lock (fClients)
                fClients.ForEach(c => c.Close());
        }

        internal void Log(string aStation, string aText)
        {
            fLog.WriteLine("{0:HH:mm:ss} [{1}] {2}", DateTime.Now, aStation, aText);
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient lClient = fListener.AcceptTcpClient();
                    lock (fClients)
                        fClients.Add(lClient);
                    new Thread(() => new Session(this, lClient, fScript).Run()) { IsBackground = true }.Start();
                }
            }
            catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException)
            {
            }
        }

        /// <summary>One kiosk connection: where the kiosk stands in the script, and its entries so far.</summary>
        class Session
        {
            readonly Server fServer;
            readonly TcpClient fClient;
            readonly NetworkStream fStream;
            readonly string[] fMenu;
            readonly List<string[]> fPrompts = new List<string[]>();
            readonly List<Item> fEntries = new List<Item>();
            readonly List<BinMessage> fEvents = new List<BinMessage>();
            string fStation = "?";
            int fStep = -1;

            public Session(Server aServer, TcpClient aClient, string[] aScript)
            {
                fServer = aServer;
                fClient = aClient;
                fStream = aClient.GetStream();
                foreach (string lLine in aScript.Where(l => l.Trim().Length > 0 && !l.StartsWith("#")))
                {
                    string[] lFields = lLine.Split('|').Concat(new[] { "", "", "" }).Take(4).ToArray();
                    if (lFields[0] == "menu")
                        fMenu = lFields;
                    else
                        fPrompts.Add(lFields);
                }
            }

            public void Run()
            {
                try
                {
                    BinMessage lRequest;
                    FrameKind lKind;
                    int lId;
                    while ((lRequest = BinMessage.ReadFrom(fStream, out lKind, out lId)) != null)
                    {
                        BinMessage lReply = new BinMessage();
                        lReply.InitializeMessage(lRequest.LibraryName, lRequest.InterfaceName, lRequest.MessageName);
                        try
                        {
                            Answer(lRequest, lReply);
                            lReply.WriteTo(fStream, FrameKind.Response, lId);
                        }
                        catch (Exception ex) when (!(ex is IOException))
                        {
                            fServer.Log(fStation, "Error: " + ex.Message);
                            lReply.Clear();
                            lReply.WriteAnsiString("Message", ex.Message);
                            lReply.WriteTo(fStream, FrameKind.Error, lId);
                        }
                        foreach (BinMessage lEvent in fEvents)
                            lEvent.WriteTo(fStream, FrameKind.Event, 0);
                        fEvents.Clear();
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
                {
                }
                fServer.Log(fStation, "Disconnected");
                fClient.Close();
            }

            void Answer(BinMessage aRequest, BinMessage aReply)
            {
                string lCall = aRequest.MessageName;
                switch (lCall)
                {
                    case "Login":
                        fStation = aRequest.ReadAnsiString("Station");
                        lock (fServer.fStations)
                            if (!fServer.fStations.Contains(fStation))
                                fServer.fStations.Add(fStation);
                        fServer.Log(fStation, "Login Station=" + fStation);
                        aReply.Write("Result", true, typeof(bool), StreamingFormat.Default);
                        Event("OnVersion").WriteAnsiString("Version", Version);
                        Menu();
                        break;
                    case "Ping":
                        aReply.Write("Result", true, typeof(bool), StreamingFormat.Default);
                        break;
                    case "LogOut":
                        fServer.Log(fStation, "LogOut");
                        break;
                    case "GetStationList":
                        fServer.Log(fStation, "GetStationList");
                        lock (fServer.fStations)
                            aReply.Write("Result", fServer.fStations.ToArray(), typeof(string[]), StreamingFormat.WideString);
                        break;
                    case "GetWeight":
                        fServer.Log(fStation, "GetWeight");
                        aReply.WriteAnsiString("Result", "0");
                        break;
                    case "CardScanned":
                        fServer.Log(fStation, string.Format("CardScanned SiteCode={0} AccessCode={1}",
                            aRequest.Read("SiteCode", typeof(int), StreamingFormat.Default), aRequest.Read("AccessCode", typeof(int), StreamingFormat.Default)));
                        break;
                    case "ProcessCreditCard":
                        fServer.Log(fStation, string.Format("ProcessCreditCard Track1={0} Track2={1} Track3={2}",
                            aRequest.ReadAnsiString("Track1"), aRequest.ReadAnsiString("Track2"), aRequest.ReadAnsiString("Track3")));
                        break;
                    case "SaveSignature":
                        Binary lSignature = (Binary)aRequest.Read("Signature", typeof(Binary), StreamingFormat.Default);
                        fServer.Log(fStation, string.Format("SaveSignature Signature={0} bytes", lSignature == null ? 0 : lSignature.Length));
                        break;
                    case "SendKeys":
                        fServer.Log(fStation, "SendKeys Keys=" + aRequest.ReadAnsiString("Keys"));
                        break;
                    case "CompleteStep":
                        string lEntry = aRequest.ReadAnsiString("Entry");
                        fServer.Log(fStation, "CompleteStep Entry=" + lEntry);
                        CompleteStep(lEntry);
                        break;
                    case "Reset":
                        fServer.Log(fStation, "Reset");
                        Menu();
                        break;
                    case "Confirmed":
                        fServer.Log(fStation, "Confirmed " + string.Join(", ", fEntries.Select(e => e.Caption + "=" + e.Value)));
                        Menu();
                        break;
                    default:
                        throw new NotSupportedException("Unknown call " + aRequest.InterfaceName + "." + lCall);
                }
            }

            /// <summary>A press on the menu starts the script; an entry to a prompt moves on to the next.</summary>
            void CompleteStep(string aEntry)
            {
                if (fStep < 0)
                {
                    Item lChoice = Items(fMenu[3], true).FirstOrDefault(i => i.Value == aEntry);
                    if (lChoice == null)
                    {
                        Menu();
                        return;
                    }
                    fEntries.Clear();
                    fEntries.Add(new Item { Caption = "Menu", Value = lChoice.Caption });
                }
                else
                    fEntries.Add(new Item { Caption = fPrompts[fStep][1], Value = aEntry });
                fStep++;
                if (fStep >= fPrompts.Count)
                {
                    fServer.Log(fStation, "Done " + string.Join(", ", fEntries.Select(e => e.Caption + "=" + e.Value)));
                    Menu();
                    return;
                }
                string[] lPrompt = fPrompts[fStep];
                switch (lPrompt[0])
                {
                    case "string":
                    case "number":
                        BinMessage lEvent = Event(lPrompt[0] == "string" ? "OnStringPrompt" : "OnNumberPrompt");
                        lEvent.WriteAnsiString("Caption", lPrompt[1]);
                        lEvent.WriteAnsiString("DefaultValue", lPrompt[2]);
                        break;
                    case "gallery":
                        lEvent = Event("OnGallery");
                        lEvent.WriteAnsiString("Caption", lPrompt[1]);
                        lEvent.Write("Items", Items(lPrompt[3], true), typeof(Item[]), StreamingFormat.Default);
                        break;
                    case "list":
                    case "confirm":
                        lEvent = Event(lPrompt[0] == "list" ? "OnList" : "OnConfirm");
                        lEvent.WriteAnsiString("Caption", lPrompt[1]);
                        lEvent.Write("Items", lPrompt[0] == "list" ? Items(lPrompt[3], false) : fEntries.ToArray(), typeof(Item[]), StreamingFormat.Default);
                        break;
                    case "message":
                        lEvent = Event("OnMessageDialog");
                        lEvent.WriteAnsiString("Caption", lPrompt[1]);
                        lEvent.WriteAnsiString("Text", lPrompt[2]);
                        lEvent.Write("Buttons", Items(lPrompt[3], true), typeof(Item[]), StreamingFormat.Default);
                        break;
                    default:
                        throw new InvalidDataException("Unknown script line kind " + lPrompt[0]);
                }
            }

            void Menu()
            {
                fStep = -1;
                Event("OnMenu").Write("Items", Items(fMenu == null ? "" : fMenu[3], true), typeof(Item[]), StreamingFormat.Default);
            }

            BinMessage Event(string aName)
            {
                BinMessage lEvent = new BinMessage();
                lEvent.InitializeMessage("Unattended", "KioskEventSink", aName);
                fEvents.Add(lEvent);
                return lEvent;
            }

            /// <summary>"Caption=Value[=image];…"; the images are files beside the script.</summary>
            Item[] Items(string aItems, bool aWithImage)
            {
                return aItems.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s =>
                {
                    string[] lParts = s.Split('=');
                    string lImage = lParts.Length > 2 ? Path.Combine(Path.GetDirectoryName(Path.GetFullPath(fServer.fScriptFile)), lParts[2]) : null;
                    return new Item
                    {
                        Caption = lParts[0],
                        Value = lParts.Length > 1 ? lParts[1] : lParts[0],
                        WithImage = aWithImage,
                        Image = lImage != null && File.Exists(lImage) ? new Binary(File.ReadAllBytes(lImage)) : null
                    };
                }).ToArray();
            }
        }

        /// <summary>The wire records: ListItem (Caption, Value), and MenuItem and GalleryItem (with Image).</summary>
        class Item : ComplexType
        {
            public string Caption;
            public string Value;
            public Binary Image;
            public bool WithImage;

            public override void ReadComplex(Serializer aSerializer)
            {
                throw new NotSupportedException();
            }

            public override void WriteComplex(Serializer aSerializer)
            {
                aSerializer.WriteAnsiString("Caption", Caption);
                if (WithImage && !aSerializer.RecordStrictOrder)
                    aSerializer.Write("Image", Image, typeof(Binary), StreamingFormat.Default);
                aSerializer.WriteAnsiString("Value", Value);
                if (WithImage && aSerializer.RecordStrictOrder)
                    aSerializer.Write("Image", Image, typeof(Binary), StreamingFormat.Default);
            }
        }
    }
}
