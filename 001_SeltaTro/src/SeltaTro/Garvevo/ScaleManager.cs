/*
 * Static hub the rest of the program uses to reach the scales by name, drive setpoints and
 * outputs, and send mail. Weight, tare, zero and unit calls look the name up in Transmitter.Scales
 * and fall back to zero, lb or false for unknown names; commands that change a scale are written
 * to a bounded in-memory event log. Start loads the Setpoints table; ActivateSetpoint and
 * DeactivateSetpoint then switch matching rows, honouring any configured delay, setting the output
 * and running the row's macro sequence. Inputs, outputs and lights are held only in memory and
 * logged.
 */
using SeltaTro.Template.Code;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Threading;

namespace SeltaTro.Garvevo
{
    class ScaleManager
    {
        public static string Selected
        {
            // Each get and set goes straight to the Scale section of the local settings; nothing
            // is held in this class.
            get { return Utility.LocalSettings.ReadString("Scale", "Selected", string.Empty); }
            set { Utility.LocalSettings.WriteString("Scale", "Selected", value); }
        }

        public static string ExternFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"ZENDALIA Scales LLC\Aurora"); }
        }

        public static bool IsStandAlone
        {
            get;
            set;
        }

        /// <summary>
        /// Keyed by input or output name and locked on every read and write, so copies and updates
        /// from different threads don't interleave.
        /// </summary>
        static Dictionary<string, bool> InputList = new Dictionary<string, bool>();
        static Dictionary<string, bool> OutputList = new Dictionary<string, bool>();
        public static string RootFolder
        {
            get { return @"\NAND_FLASH\"; }
        }
        /// <summary>
        /// Start sets this to true before loading, so it stays true even if loading fails; Stop
        /// sets it back to false.
        /// </summary>
        static bool _Started = false;
        public static bool Started
        {
            get { return _Started; }
        }

        public static string USBDrive
        {
            get { return @"\Hard Disk"; }
        }

        /// <summary>
        /// Loaded by Start and disposed by Stop; the setpoint methods walk it without a null check,
        /// so they need Start to have run and Stop not to have run since.
        /// </summary>
        static DataTable setpoints;
        static Thread worker = null;

        static SeltaTro.Controls.TrafficLight.LightState _LightState = Controls.TrafficLight.LightState.Off;

        /// <summary>
        /// The setter logs through UpdateLights only when the state changes; assigning the current
        /// state does nothing.
        /// </summary>
        public static SeltaTro.Controls.TrafficLight.LightState LightState
        {
            get
            {
                return _LightState;
            }
            set
            {
                if (value != _LightState)
                {
                    _LightState = value;
                    UpdateLights();
                }
            }
        }

        public static string ProgramFolder
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }
        public static void ActivateSetpoint(string Setpoint)
        {
            ChangeSetpoint(Setpoint, true);
        }
        public static void AutoTare(string ScaleName)
        {
            if (IsValidName(ScaleName))
            {
                Transmitter.Scales[ScaleName].AutoTare();
                LogEvent(ScaleName, "Auto tare");
            }
        }
        public static void DeactivateSetpoint(string Setpoint)
        {
            ChangeSetpoint(Setpoint, false);
        }
        /// <summary>
        /// Only rows with a Number and Mode 1 are switched. A row whose Mode is null or not numeric
        /// makes Convert throw, and since this loop has no catch, the loop stops and the exception
        /// reaches the caller.
        /// </summary>
        static void ChangeSetpoint(string Setpoint, bool State)
        {
            foreach (DataRow dr in setpoints.Rows)
            {
                if (!(dr.IsNull("Number"))
                    )
                {
                    int mode = Convert.ToInt32(dr["Mode"]);
                    string number = dr["Number"].ToString();
                    if (mode == 1 && number == Setpoint)
                    {
                        ChangeSetpoint(dr, State);
                    }
                }
            }
        }

        /// <summary>
        /// Applies a change now or after a delay, using ActiveTime or InactiveTime as a pending
        /// deadline. Example with State true and ActiveDelay 5: the first call finds no ActiveTime,
        /// stores now + 5 s and returns; a call before then returns again; the first call at or
        /// after it clears ActiveTime and switches the row. A delayed change therefore happens only
        /// if something calls again after the deadline. With no deadline and no delay, the change
        /// applies at once.
        /// </summary>
        static void ChangeSetpoint(DataRow Setpoint, bool State)
        {
            try
            {
                DateTime? Time = null;
                int delay = 0;

                if (Setpoint.IsNull("Number"))
                    return;
                string number = Setpoint["Number"].ToString();
                if (State)
                {
                    if (!Setpoint.IsNull("ActiveTime"))
                        Time = (DateTime)Setpoint["ActiveTime"];
                    if (!Setpoint.IsNull("ActiveDelay"))
                        delay = Convert.ToInt32(Setpoint["ActiveDelay"]);
                }
                else
                {
                    if (!Setpoint.IsNull("InactiveTime"))
                        Time = (DateTime)Setpoint["InactiveTime"];
                    if (!Setpoint.IsNull("InactiveDelay"))
                        delay = Convert.ToInt32(Setpoint["InactiveDelay"]);
                }

                if (!Time.HasValue)
                {
                    if (delay > 0)
                    {
                        Time = DateTime.Now.AddSeconds(delay);
                        if (State)
                            Setpoint["ActiveTime"] = Time;
                        else
                            Setpoint["InactiveTime"] = Time;

                        return;
                    }
                }
                else
                {
                    // Clearing the deadline lets the next change in the same direction start a
                    // fresh delay.
                    if (DateTime.Now < Time)
                        return;
                    if (State)
                        Setpoint["ActiveTime"] = DBNull.Value;
                    else
                        Setpoint["InactiveTime"] = DBNull.Value;
                }
                // IsActive is set before Number is parsed, so a Number that is not an integer
                // still marks the row, then throws into the outer catch, which skips the output
                // and the macro.
                Setpoint["IsActive"] = State;
                int OutNum = Convert.ToInt32(number);
                // A Number of 0 or less switches no output but still runs the macro.
                if (OutNum > 0)
                    SetOutput(OutNum, State);
                if (State)
                {
                    // EAbort from the macro is ignored; other errors are only traced, so a failing
                    // macro never undoes the change already made.
                    try
                    {
                        OnActivated(Setpoint);
                    }
                    catch (EAbort)
                    {

                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message);
                    }
                }
                else
                {
                    try
                    {
                        OnDeactivated(Setpoint);
                    }
                    catch (EAbort)
                    {

                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        public static void ChangeUnits(string ScaleName)
        {
            if (IsValidName(ScaleName))
            {
                Transmitter.Scales[ScaleName].ChangeUnits();
                LogEvent(ScaleName, "Change units");
            }
        }
        public static bool CheckForTare(string ScaleName)
        {
            // True for any non-zero tare, negative ones included; an unknown scale gives 0 and so
            // false.
            return Tare(ScaleName) != 0;
        }
        public static void ClearTare(string ScaleName)
        {
            if (IsValidName(ScaleName))
            {
                Transmitter.Scales[ScaleName].ClearTare();
                LogEvent(ScaleName, "Clear tare");
            }
        }

        /// <summary>
        /// The mail server settings page (section "Email" of the local settings).
        /// </summary>
        public static void ConfigureEmail()
        {
            SeltaTro.Forms.PopupDlg.ShowPanel(typeof(SeltaTro.Admin.EmailSettings));
        }
        public static Dictionary<string, bool> GetInputs()
        {
            // Returns a copy taken under the lock, so the caller can enumerate it while other
            // threads change the list.
            lock (InputList)
                return new Dictionary<string, bool>(InputList);
        }

        /// <summary>
        /// The indicators send no capacity, so none is known.
        /// </summary>
        public static double GetMaxLoad(string ScaleName)
        {
            return 0;
        }

        public static Dictionary<string, bool> GetOutputs()
        {
            lock (OutputList)
                return new Dictionary<string, bool>(OutputList);
        }
        public static string GetUnits(string ScaleName)
        {
            if (IsValidName(ScaleName))
                return Transmitter.Scales[ScaleName].Units;
            // Unknown scales report lb, the same fallback UnitList uses.
            return "lb";
        }





        /// <summary>
        /// Guid.Empty means no macro and runs nothing; any other id is run by a new Sequence.
        /// </summary>
        static void Gosub(Guid Sequence)
        {
            if (Sequence != Guid.Empty)
            {
                Sequence seq = new Sequence();
                seq.Execute(Sequence);
            }
        }

        public static double Gross(string ScaleName)
        {
            if (IsValidName(ScaleName) && Transmitter.Scales.ContainsKey(ScaleName))
                return Transmitter.Scales[ScaleName].Gross;
            return 0.0;
        }
        /// <summary>
        /// The indicators send the weight at display resolution only, so this is the net weight.
        /// </summary>
        public static double HiResNet(string ScaleName)
        {
            if (IsValidName(ScaleName))
                return Transmitter.Scales[ScaleName].Net;
            return 0;
        }

        public static bool IsStable(string ScaleName)
        {
            return IsValidName(ScaleName) && Transmitter.Scales[ScaleName].IsStable;
        }

        /// <summary>
        /// A name is valid only if Transmitter.Scales holds it as a key; the per-scale methods
        /// check this before indexing the collection.
        /// </summary>
        public static bool IsValidName(string ScaleName)
        {
            if (Transmitter.Scales.ContainsKey(ScaleName))
                return true;
            return false;
        }
        public static bool IsValidWeight(string ScaleName)
        {
            return IsValidName(ScaleName) && Transmitter.Scales[ScaleName].IsValid;
        }

        /// <summary>
        /// Narrowed to float, so some precision can be lost; HiResNet returns the same value as a
        /// double.
        /// </summary>
        public static float Net(string ScaleName)
        {
            if (IsValidName(ScaleName))
                return (float)Transmitter.Scales[ScaleName].Net;
            return 0;
        }

        /// <summary>
        /// Runs the row's ActiveMacro sequence when it has one; the column must hold a Guid, or the
        /// cast throws into ChangeSetpoint's handler.
        /// </summary>
        static void OnActivated(DataRow Setpoint)
        {
            if (Setpoint.IsNull("ActiveMacro"))
                return;
            Gosub((Guid)Setpoint["ActiveMacro"]);
        }

        static void OnDeactivated(DataRow Setpoint)
        {
            if (Setpoint.IsNull("InactiveMacro"))
                return;
            Gosub((Guid)Setpoint["InactiveMacro"]);
        }

        /// <summary>
        /// No input device can be had, so an input is off until the list holds it as on.
        /// </summary>
        public static bool ReadInput(string Input)
        {
            bool state;
            lock (InputList)
                return InputList.TryGetValue(Input, out state) && state;
        }
        /// <summary>
        /// Adds a panel type to the admin dialog; Administration.ShowAdmin calls it once, on its
        /// first run.
        /// </summary>
        public static void Register()
        {
            SeltaTro.Forms.AdminDialog.RegisterPanel(typeof(SeltaTro.Serial.PrinterStatusEmail));
        }




        public static string[] ScaleList()
        {
            List<string> list = new List<string>();
            foreach (string ScaleName in Transmitter.Scales.Keys)
                list.Add(ScaleName);
            return list.ToArray();
        }
        public static string SelectScale(string Default)
        {
            string[] items = ScaleList();
            DataTable dt = new DataTable();
            dt.Columns.Add("Caption", typeof(string));
            foreach (string s in items)
            {
                DataRow dr = dt.NewRow();
                dr["Caption"] = s;
                dt.Rows.Add(dr);
            }
            // Caption is both the shown text and the returned value, so the result is the scale
            // name; a null result from the gallery gives Default instead.
            object obj = SeltaTro.Template.Forms.frmDialog.Instance.ShowGallery(dt, "Scales", "Caption", "Caption");
            if (obj == null)
                return Default;
            return obj.ToString();
        }

        /// <summary>
        /// Sends through the SMTP server of the "Email" settings. With no recipient nothing is sent
        /// and the result is false; a failed send throws.
        /// </summary>
        public static bool SendMail(List<string> msgTo, string msgSubject, string msgText, List<string> Attachements)
        {
            // A null or empty list returns false before any SMTP client is created.
            if (msgTo == null || msgTo.Count < 1)
                return false;
            // Disposing the message also releases the attachment files it opened.
            using (MailMessage message = new MailMessage())
            using (SmtpClient client = new SmtpClient(SeltaTro.Admin.EmailSettings.Host, SeltaTro.Admin.EmailSettings.Port))
            {
                message.From = new MailAddress(SeltaTro.Admin.EmailSettings.From);
                foreach (string to in msgTo)
                    message.To.Add(to);
                message.Subject = msgSubject;
                message.Body = msgText;
                if (Attachements != null)
                    foreach (string file in Attachements)
                        message.Attachments.Add(new Attachment(file));
                client.EnableSsl = SeltaTro.Admin.EmailSettings.Ssl;
                // Logs in only when a user name is set; otherwise mail is sent without
                // credentials.
                if (!string.IsNullOrEmpty(SeltaTro.Admin.EmailSettings.User))
                    client.Credentials = new NetworkCredential(SeltaTro.Admin.EmailSettings.User, SeltaTro.Admin.EmailSettings.Password);
                client.Send(message);
            }
            return true;
        }
        /// <summary>
        /// A comma-separated list names several recipients.
        /// </summary>
        public static bool SendMail(string msgTo, string msgSubject, string msgText, List<string> Attachements)
        {
            List<string> list = new List<string>();
            // A null or empty msgTo gives an empty list, so the call returns false.
            if (!string.IsNullOrEmpty(msgTo))
                list.Add(msgTo);
            return SendMail(list, msgSubject, msgText, Attachements);
        }
        public static bool SendMail(string msgTo, string msgSubject, string msgText)
        {
            return SendMail(msgTo, msgSubject, msgText, null);
        }
        /// <summary>
        /// No output device can be had: the state is kept here and logged.
        /// </summary>
        public static void SetOutput(string Output, bool State)
        {
            // Any name is accepted, and GetOutputs shows it from then on; the log line is written
            // after the lock is released.
            lock (OutputList)
                OutputList[Output] = State;
            LogEvent(null, string.Format("Output {0} {1}", Output, State ? "ON" : "OFF"));
        }
        public static void SetOutput(int Output, bool State)
        {
            try
            {
                // Zero and negative numbers are ignored, and any exception is swallowed so an
                // output never stops a setpoint change.
                if (Output > 0)
                    SetOutput(Output.ToString(), State);
            }
            catch
            {
                // don't sweat it 
            }

        }
        public static void SetTareWeight(string ScaleName, double value)
        {
            if (IsValidName(ScaleName))
            {
                Transmitter.Scales[ScaleName].SetTare(value);
                LogEvent(ScaleName, string.Format("Manual tare {0}", value));
            }
        }

        /// <summary>
        /// What the indicator's last line told: weights, units, stability and whether it could be
        /// read.
        /// </summary>
        public static void ShowDiagnostic(string ScaleName)
        {
            string text = string.Format("Scale '{0}' is not connected", ScaleName);
            if (IsValidName(ScaleName))
            {
                RemoteScale scale = Transmitter.Scales[ScaleName];
                // {4} is used three times so that the unit follows each weight.
                text = string.Format("Port: {0}\nGross: {1} {4}\nTare: {2} {4}\nNet: {3} {4}\nStable: {5}\nValid: {6}",
                    scale.port == null ? "none" : string.Format("{0}:{1} {2}", scale.port.Host, scale.port.Port, scale.port.IsOpen ? "open" : "closed"),
                    scale.Gross, scale.Tare, scale.Net, scale.Units, scale.IsStable, scale.IsValid);
            }
            SeltaTro.Template.Forms.frmDialog.Instance.ShowMessage("Diagnostics", text);
        }

        public static void ShowEmailSettings()
        {
            ConfigureEmail();
        }

        /// <summary>
        /// The zero, tare, unit and output commands given since the start, newest last.
        /// </summary>
        public static void ShowEventLogger()
        {
            lock (events)
                SeltaTro.Template.Forms.frmDialog.Instance.ShowMessage("Event Logger", string.Join("\n", events.ToArray()));
        }

        public static void ShowEvents()
        {
            ShowEventLogger();
        }

        /// <summary>
        /// Each scale with its indicator model and units.
        /// </summary>
        public static void ShowMetroInfo()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, RemoteScale> scale in Transmitter.Scales)
                lines.Add(string.Format("{0}: model {1}, {2}", scale.Key, scale.Value.Model, scale.Value.Units));
            SeltaTro.Template.Forms.frmDialog.Instance.ShowMessage("Metrological Info", string.Join("\n", lines.ToArray()));
        }

        static List<string> events = new List<string>();
        static void LogEvent(string ScaleName, string Event)
        {
            // A null ScaleName leaves that field blank, as in the output and light lines.
            string line = string.Format("{0:G} {1} {2}", DateTime.Now, ScaleName, Event);
            Trace.WriteLine(line);
            lock (events)
            {
                events.Add(line);
                // Keeps only the newest 100 lines: adding the 101st drops the oldest.
                if (events.Count > 100)
                    events.RemoveAt(0);
            }
        }
        public static void Start()
        {
            try
            {
                _Started = true;
                // The field is set to Off first, so the setter below sees a change to Red and logs
                // it even if the state was already Red from an earlier Start.
                _LightState = Controls.TrafficLight.LightState.Off;
                LightState = Controls.TrafficLight.LightState.Red;
                setpoints = Template.Application.ZendaliaApplication.Session.GetAllRecords("Setpoints");
            }
            catch (Exception ex)
            {
                SeltaTro.Forms.ErrorDialog.ShowException(ex);
            }
        }

        public static void Stop()
        {
            try
            {
                _Started = false;

                // Pending delay deadlines stored in the rows are lost here; a later Start loads
                // the rows again.
                if (setpoints != null)
                    setpoints.Dispose();
                setpoints = null;
            }
            catch (Exception ex)
            {
                SeltaTro.Forms.ErrorDialog.ShowException(ex);
            }
        }
        public static float Tare(string ScaleName)
        {
            if (IsValidName(ScaleName))
                return (float)Transmitter.Scales[ScaleName].Tare;
            return (float)0.0;
        }

        public static string[] UnitList(string ScaleName)
        {
            List<string> list = new List<string>();
            // The result always has exactly one entry: the scale's current unit, or lb for an
            // unknown name.
            if (Transmitter.Scales.ContainsKey(ScaleName))
                list.Add(Transmitter.Scales[ScaleName].Units);
            else
                list.Add("lb");
            return list.ToArray();
        }

        public static void UpdateActiveWeight(string Setpoint, double Weight1, double Weight2)
        {
            foreach (DataRow dr in setpoints.Rows)
            {
                try
                {
                    // Mode 0 rows are skipped; a row whose Mode cannot be converted is only
                    // traced, and the loop goes on.
                    if (Convert.ToInt32(dr["Mode"]) == 0)
                        continue;
                    if (Setpoint == dr["Number"].ToString())
                    {
                        // Every matching row is updated, not only the first.
                        dr["Weight1"] = Weight1;
                        dr["Weight2"] = Weight2;
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.ToString());
                }
            }
        }
        public static void UpdateInactiveWeight(string Setpoint, double Weight1, double Weight2)
        {
            foreach (DataRow dr in setpoints.Rows)
            {
                try
                {
                    if (Convert.ToInt32(dr["Mode"]) == 0)
                        continue;
                    if (Setpoint == dr["Number"].ToString())
                    {
                        // The inactive pair is stored in Weight3 and Weight4, apart from the
                        // active pair in Weight1 and Weight2.
                        dr["Weight3"] = Weight1;
                        dr["Weight4"] = Weight2;
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// No light device can be had: the state is kept in LightState and logged.
        /// </summary>
        static void UpdateLights()
        {
            LogEvent(null, string.Format("Lights {0}", _LightState));
        }
        public static void Zero(string ScaleName)
        {
            if (IsValidName(ScaleName) && Transmitter.Scales.ContainsKey(ScaleName))
            {
                Transmitter.Scales[ScaleName].ZeroScale();
                LogEvent(ScaleName, "Zero");
            }
        }

    }
}
