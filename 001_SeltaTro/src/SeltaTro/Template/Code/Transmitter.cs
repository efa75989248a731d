/*
 * Builds the serial and network links from four configuration tables and keeps them in shared
 * static collections: ports keyed by record Guid, scales by name, interpreters by port Guid, and a
 * list of transmits. Start loads the ports first because scales, transmits and interpreters each
 * look up their port by Guid in Ports while they are created. Transmits fill their placeholders
 * through transmit_OnVarNeeded, which reads traffic-light settings or application values. Stop
 * closes transmits before ports and then empties every collection, so Start can run again.
 */
using SeltaTro.Garvevo;
using SeltaTro.Components;
using SeltaTro.Controls;
using SeltaTro.Forms;
using SeltaTro.Serial;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SeltaTro.Template.Code
{
    public static class Transmitter
    {
        /// <summary>
        /// Each property returns the live collection rather than a copy, so callers see and can
        /// change the same state that Start fills and Stop clears.
        /// </summary>
        public static Dictionary<System.Guid, InputInterpreter> Interpreters
        {
            get
            {
                return _Interpreters;
            }
        }

        public static Dictionary<System.Guid, UniPort> Ports
        {
            get
            {
                return _Ports;
            }
        }

        public static Dictionary<string, RemoteScale> Scales
        {
            get
            {
                return _Scales;
            }
        }

        public static List<CustomTransmit> Transmits
        {
            get
            {
                return _Transmits;
            }
        }

        /// <summary>
        /// Each table sits in its own try block, so a failure reading one table does not stop the
        /// others from loading. Each Create method catches and traces its own per-row errors, so
        /// these outer handlers only see failures from GetAllRecords or the row enumeration.
        /// </summary>
        public static void Start()
        {
            try
            {
                // Ports must be loaded before the next three tables, because their rows bind to a
                // port only if its Guid is already in Ports.
                foreach (System.Data.DataRow ro in global::SeltaTro.Template.Application.ZendaliaApplication.Session.GetAllRecords("Ports").Rows)
                {
                    CreatePort(ro);
                }
            }
            catch (System.Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
            try
            {
                foreach (System.Data.DataRow dr in global::SeltaTro.Template.Application.ZendaliaApplication.Session.GetAllRecords("Scales").Rows)
                {
                    CreateScale(dr);
                }
            }
            catch (System.Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
            try
            {
                foreach (System.Data.DataRow dr in global::SeltaTro.Template.Application.ZendaliaApplication.Session.GetAllRecords("Transmits").Rows)
                {
                    CreateTransmit(dr);
                }
            }
            catch (System.Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
            try
            {
                foreach (System.Data.DataRow dr in global::SeltaTro.Template.Application.ZendaliaApplication.Session.GetAllRecords("Interpreters").Rows)
                {
                    CreateInterpreter(dr);
                }
            }
            catch (System.Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        /// <summary>
        /// Creates one UniPort per record, maps the numeric codes in the row onto port settings and
        /// opens it unless it is marked Ignore. A row whose Oid is already registered is skipped,
        /// so the first record for a Guid wins.
        /// </summary>
        private static void CreatePort(System.Data.DataRow Config)
        {
            try
            {
                System.Guid Key = (System.Guid)Config["Oid"];
                if (Ports.ContainsKey(Key)) return;
                UniPort port = new UniPort();
                // The port is registered before it is configured. If a later conversion throws, it
                // stays in Ports with only the settings applied so far, and it is never opened.
                Ports.Add(Key, port);
                // Mode code 1 selects TCP and 2 selects SERVER. Any other value, including 0,
                // falls back to COM.
                switch (System.Convert.ToInt32(Config["Mode"]))
                {
                    case 1:
                        port.Mode = UniPort.PortMode.TCP;
                        break;

                    case 2:
                        port.Mode = UniPort.PortMode.SERVER;
                        break;

                    default:
                        port.Mode = UniPort.PortMode.COM;
                        break;
                }
                if (!Config.IsNull("Host")) port.Host = Config["Host"].ToString();
                port.Port = System.Convert.ToInt32(Config["Port"]);
                // Codes 0 to 8 step through the listed rates, so 5 gives 9600. Every other value,
                // including 9 or a negative number, gives 115200.
                switch (System.Convert.ToInt32(Config["Baud"]))
                {
                    case 0:
                        port.Baud = UniPort.BaudRate.br300;
                        break;

                    case 1:
                        port.Baud = UniPort.BaudRate.br600;
                        break;

                    case 2:
                        port.Baud = UniPort.BaudRate.br1200;
                        break;

                    case 3:
                        port.Baud = UniPort.BaudRate.br2400;
                        break;

                    case 4:
                        port.Baud = UniPort.BaudRate.br4800;
                        break;

                    case 5:
                        port.Baud = UniPort.BaudRate.br9600;
                        break;

                    case 6:
                        port.Baud = UniPort.BaudRate.br19200;
                        break;

                    case 7:
                        port.Baud = UniPort.BaudRate.br38400;
                        break;

                    case 8:
                        port.Baud = UniPort.BaudRate.br57600;
                        break;

                    default:
                        port.Baud = UniPort.BaudRate.br115200;
                        break;
                }
                // Only 0 means 8 data bits; any nonzero code gives 7.
                if (System.Convert.ToInt32(Config["DataBits"]) == 0)
                {
                    port.DataBits = UniPort.DataWidth.db8;
                }
                else
                {
                    port.DataBits = UniPort.DataWidth.db7;
                }
                switch (System.Convert.ToInt32(Config["Parity"]))
                {
                    case 1:
                        port.Parity = Parity.odd;
                        break;

                    case 2:
                        port.Parity = Parity.even;
                        break;

                    default:
                        port.Parity = Parity.none;
                        break;
                }
                // A null Ignore column counts as false, so the port is opened.
                if (Config["Ignore"] == System.DBNull.Value)
                {
                    port.Ignore = false;
                }
                else
                {
                    port.Ignore = System.Convert.ToBoolean(Config["Ignore"]);
                }
                // An open failure is only traced. The port stays registered, so scales, transmits
                // and interpreters created later still bind to it.
                try
                {
                    if (!port.Ignore) port.Open();
                }
                catch (System.Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.ToString());
                }
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Creates one RemoteScale per distinct name and starts it. Rows without a Name or Port are
        /// skipped, and a repeated name keeps the first scale.
        /// </summary>
        private static void CreateScale(System.Data.DataRow Config)
        {
            try
            {
                if (Config.IsNull("Name") || Config.IsNull("Port")) return;
                RemoteScale rs;
                string name = Config["Name"].ToString();
                if (!Scales.ContainsKey(name))
                {
                    rs = new RemoteScale();
                    Scales.Add(name, rs);
                    System.Guid oid = (System.Guid)Config["Port"];
                    // When the port Guid is not in Ports, the scale is still registered and
                    // started, but without a port assigned.
                    if (Ports.ContainsKey(oid)) rs.port = Ports[oid];
                    if (Config.IsNull("Model"))
                        rs.Model = 0;
                    else
                        rs.Model = System.Convert.ToInt32(Config["Model"]);
                    rs.Start();
                }
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Keeps one InputInterpreter per port Guid. Every row that names the same port adds
        /// another InterpreterString to that one interpreter instead of creating a new one.
        /// </summary>
        private static void CreateInterpreter(System.Data.DataRow Config)
        {
            try
            {
                InputInterpreter ii;
                // A null Port column cannot be unboxed to a Guid. The cast throws, and the catch
                // below traces it and skips the row.
                System.Guid PortID = (System.Guid)Config["Port"];
                if (!Interpreters.ContainsKey(PortID))
                {
                    ii = new InputInterpreter();
                    Interpreters.Add(PortID, ii);
                    // The port is looked up only when the interpreter is first created, so later
                    // rows for the same Guid never rebind it.
                    if (Ports.ContainsKey(PortID)) ii.Port = Ports[PortID];
                }
                else
                {
                    ii = Interpreters[PortID];
                }
                InterpreterString istring = new InterpreterString();
                // Regex.Unescape turns escape sequences stored as text into the actual characters,
                // so the stored text \r\n becomes two control characters. Null columns become
                // empty strings, and a null Macro becomes Guid.Empty.
                if (Config.IsNull("Format"))
                    istring.Format = string.Empty;
                else
                    istring.Format = Regex.Unescape(Config["Format"].ToString());
                if (Config.IsNull("Preamble"))
                    istring.StartsWith = string.Empty;
                else
                    istring.StartsWith = Regex.Unescape(Config["Preamble"].ToString());
                if (Config.IsNull("Postamble"))
                    istring.EndsWith = string.Empty;
                else
                    istring.EndsWith = Regex.Unescape(Config["Postamble"].ToString());
                if (Config.IsNull("Macro"))
                    istring.Macro = System.Guid.Empty;
                else
                    istring.Macro = (System.Guid)Config["Macro"];
                ii.Strings.Add(istring);
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Creates a CustomTransmit for every row, with no duplicate check. Two rows with the same
        /// Oid or Name are both triggered by Execute and SetCyclic.
        /// </summary>
        private static void CreateTransmit(System.Data.DataRow Config)
        {
            try
            {
                CustomTransmit ct = new CustomTransmit();

                // The transmit is added and its handler is attached before any column is read. If
                // a conversion fails, it stays in the list partly configured.
                Transmits.Add(ct);
                ct.OnVarNeeded += new StringFormatter.VarCmdHandler(transmit_OnVarNeeded);
                ct.Oid = (System.Guid)Config["Oid"];
                ct.Name = Config["Name"].ToString();
                // Only Mode 1 makes the transmit cyclic; every other code leaves it triggered by
                // Execute.
                ct.Cyclic = System.Convert.ToInt32(Config["Mode"]) == 1;
                // Null columns fall back to defaults: Interval becomes 250, Model becomes 0 and
                // Scale becomes "A". A null Format leaves TxFormat as the transmit already had it.
                if (Config.IsNull("Interval"))
                {
                    ct.Frequency = 250;
                }
                else
                {
                    ct.Frequency = System.Convert.ToInt32(Config["Interval"]);
                }
                if (Config.IsNull("Model"))
                {
                    ct.OutputFormat = 0;
                }
                else
                {
                    ct.OutputFormat = System.Convert.ToInt32(Config["Model"]);
                }
                if (Config.IsNull("Scale"))
                {
                    ct.ScaleName = "A";
                }
                else
                {
                    ct.ScaleName = Config["Scale"].ToString();
                }
                if (!Config.IsNull("Format"))
                {
                    ct.TxFormat = Config["Format"].ToString();
                }
                // Preamble codes 1 and 2 become the characters with those same code values. Any
                // other code gives char.MinValue.
                switch (System.Convert.ToInt32(Config["Preamble"]))
                {
                    case 1:
                        ct.StartOfText = '\x0001';
                        break;

                    case 2:
                        ct.StartOfText = '\x0002';
                        break;

                    default:
                        ct.StartOfText = char.MinValue;
                        break;
                }
                // Postamble codes 1 to 5 each select one fixed character. Any other code,
                // including 0, gives char.MinValue.
                switch (System.Convert.ToInt32(Config["Postamble"]))
                {
                    case 1:
                        ct.EndOfLine = '\x0004';
                        break;

                    case 2:
                        ct.EndOfLine = '\x0003';
                        break;

                    case 3:
                        ct.EndOfLine = '\x000D';
                        break;

                    case 4:
                        ct.EndOfLine = '\u00ff';
                        break;

                    case 5:
                        ct.EndOfLine = '\x000A';
                        break;

                    default:
                        ct.EndOfLine = char.MinValue;
                        break;
                }
                System.Guid oid = (System.Guid)Config["Port"];
                if (Ports.ContainsKey(oid)) ct.Connection = Ports[oid];
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Supplies the values that transmits ask for while formatting. LIGHT is answered from the
        /// current traffic-light state. Any other name is read from the application, and a null
        /// result becomes an empty string so a missing value still formats as text.
        /// </summary>
        private static void transmit_OnVarNeeded(VarRequestArguments args)
        {
            if (args.Name == "LIGHT")
            {
                // The light text is read per selected scale from local settings, falling back to
                // g, r, y or a space. For example, a Red light with no stored RED entry sends r.
                string scaleName = ScaleManager.Selected;
                switch (ScaleManager.LightState)
                {
                    case TrafficLight.LightState.Green:
                        args.Value = SeltaTro.Utility.LocalSettings.ReadString(scaleName, "GREEN", "g");
                        break;

                    case TrafficLight.LightState.Red:
                        args.Value = SeltaTro.Utility.LocalSettings.ReadString(scaleName, "RED", "r");
                        break;

                    case TrafficLight.LightState.Yellow:
                        args.Value = SeltaTro.Utility.LocalSettings.ReadString(scaleName, "YELLOW", "y");
                        break;

                    default:
                        args.Value = SeltaTro.Utility.LocalSettings.ReadString(scaleName, "OFF", " ");
                        break;
                }
                return;
            }
            object o = global::SeltaTro.Template.Application.ZendaliaApplication.GetValue(args.Name);
            if (o == null)
            {
                args.Value = string.Empty;
            }
            else
            {
                args.Value = o;
            }
        }

        /// <summary>
        /// Transmits are closed before ports because they hold ports as their Connection. Each item
        /// has its own try, so one failing Close or Dispose does not stop the rest.
        /// </summary>
        public static void Stop()
        {
            foreach (CustomTransmit ct in Transmits)
            {
                try
                {
                    ct.Close();
                    ct.Dispose();
                }
                catch (System.Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.ToString());
                }
            }
            foreach (System.Guid oid in Ports.Keys)
            {
                try
                {
                    UniPort port = Ports[oid];
                    port.Close();
                    port.Dispose();
                }
                catch (System.Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.ToString());
                }
            }
            // Scales are cleared here as well, so a later Start creates them again and binds them
            // to the newly created ports.
            Scales.Clear();
            Transmits.Clear();
            Ports.Clear();
            Interpreters.Clear();
        }

        /// <summary>
        /// Runs every transmit whose name matches exactly. If none match, nothing happens.
        /// </summary>
        public static void Execute(string Name)
        {
            foreach (CustomTransmit ct in Transmits)
            {
                if (ct.Name == Name) ct.Execute();
            }
        }

        /// <summary>
        /// Changes the cyclic flag of every transmit with a matching name. Other transmits are left
        /// as they are.
        /// </summary>
        public static void SetCyclic(string Name, bool State)
        {
            foreach (CustomTransmit ct in Transmits)
            {
                if (ct.Name == Name) ct.Cyclic = State;
            }
        }

        /// <summary>
        /// Runs every transmit whose Oid matches. Because CreateTransmit does not check for
        /// duplicates, this can be more than one.
        /// </summary>
        public static void Execute(System.Guid Oid)
        {
            foreach (CustomTransmit ct in Transmits)
            {
                if (ct.Oid == Oid) ct.Execute();
            }
        }

        private static Dictionary<System.Guid, InputInterpreter> _Interpreters = new Dictionary<System.Guid, InputInterpreter>();
        private static Dictionary<System.Guid, UniPort> _Ports = new Dictionary<System.Guid, UniPort>();
        private static Dictionary<string, RemoteScale> _Scales = new Dictionary<string, RemoteScale>();
        private static List<CustomTransmit> _Transmits = new List<CustomTransmit>();
    }
}
