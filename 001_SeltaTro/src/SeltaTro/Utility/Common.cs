/*
 * LocalSettings keeps one shared in-memory XML settings document. It is loaded lazily from a
 * ".config" file under ExternFolder, and the typed Read and Write helpers pass through ReadString
 * and WriteString. Those two take a mutex, turn a slash path into nested elements (creating any
 * that are missing), store values as "add" elements with "key" and "value" attributes, and save
 * the file after each change. Backup and restore copy that document to and from a removable drive.
 * Scheduler loads report schedules from the database into a task list, and a worker thread polls
 * that list each second, running each task at most once a day at its hour and minute. A Report
 * task stamps its run, exports its CSV and mails it, while Exporter runs a report's SQL with an
 * optional filter and can offer to clear the source table afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using AdminPageItem = SeltaTro.Forms.AdminPageItem;
using ErrorDialog = SeltaTro.Forms.ErrorDialog;
using frmDialog = SeltaTro.Template.Forms.frmDialog;
using MsgDlg = SeltaTro.Forms.MsgDlg;
using ScaleManager = SeltaTro.Garvevo.ScaleManager;

#region LocalSettings

namespace SeltaTro.Utility
{
    /// <summary>
    /// All members are static and share xmlDoc and rootNode. rootNode is the "configuration"
    /// element that every node path is resolved under, and the typed readers and writers convert
    /// their values to strings and go through ReadString or WriteString.
    /// </summary>
    public class LocalSettings
    {
        /// <summary>
        /// The mutex is unnamed, so it only orders threads in this process. The thread that owns it
        /// can acquire it again, and ReadString relies on this when it calls WriteString while
        /// already holding it.
        /// </summary>
        private static System.Threading.Mutex mutex = new System.Threading.Mutex();

        /// <summary>
        /// Runs on the first ReadString or WriteString. xmlDoc must be assigned before
        /// LoadFromConfig() is called, because that method loads into or builds on the existing
        /// instance. Later calls do nothing, so the file is read once unless a restore or a named
        /// load replaces the document.
        /// </summary>
        private static void InitializeXmlDoc()
        {
            if (xmlDoc == null)
            {
                xmlDoc = new System.Xml.XmlDocument();
                LoadFromConfig();
            }
        }
        static System.Xml.XmlDocument xmlDoc;
        static System.Xml.XmlNode rootNode;
        /// <summary>
        /// The setter does not reload anything, so once a document is loaded, a new value only
        /// changes where SaveConfig() writes.
        /// </summary>
        static string _FileName = Path.Combine(ScaleManager.ExternFolder, "LocalSettings.config");
        public static string FileName
        {
            get
            {
                return _FileName;
            }
            set
            {
                _FileName = value;
            }
        }

        /// <summary>
        /// Dispatches an admin page item by its caption. Only "Backup" and "Restore" are handled,
        /// and any other caption shows an error.
        /// </summary>
        private static void diade_ExecuteAction(AdminPageItem item)
        {
            switch (item.Caption)
            {
                case "Backup":
                    BackupSettings();
                    break;
                case "Restore":
                    RestoreSettings();
                    break;
                default:
                    ErrorDialog.ShowError("Unrecognized action");
                    break;
            }
        }
        private static string BackupFileName = @"\Hard disk\LocalSettings.config";
        /// <summary>
        /// Shows the prompt again each time it is dismissed, until the "\Hard disk" folder exists;
        /// the loop ends only when that folder appears.
        /// </summary>
        private static void WaitForHarddisk()
        {
            while (!Directory.Exists(@"\Hard disk"))
            {
                string strMessage = "Please plug-in a USB Flash Drive then click 'OK'. If the Flash Drive is not detected after several tries then please make sure it is formatted as FAT or FAT32 and try again.";
                MsgDlg.Instance.ShowMessage(strMessage);
            }
        }
        /// <summary>
        /// Copies the in-memory document, not the file on disk, and deletes any earlier backup
        /// first. Any exception, including a null document when no setting has been read yet, is
        /// shown in the error dialog rather than thrown.
        /// </summary>
        private static void BackupSettings()
        {
            try
            {
                WaitForHarddisk();
                mutex.WaitOne();
                try
                {
                    if (File.Exists(BackupFileName)) File.Delete(BackupFileName);
                    using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(BackupFileName))
                    {
                        xmlDoc.Save(writer);
                    }
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }
        private static void RestoreSettings()
        {
            try
            {
                // Only an answer of exactly "NO" cancels; any other return goes on to the restore.
                if (frmDialog.Instance.ShowMessage("Restore Settings", "Restore application settings now?", new string[] { "YES", "NO" }) == "NO")
                {
                    return;
                }
                WaitForHarddisk();

                if (File.Exists(BackupFileName))
                {
                    mutex.WaitOne();
                    try
                    {
                        // The loaded backup replaces the shared document, so it becomes the live
                        // settings at once, and SaveConfig() then writes it over the file at
                        // FileName.
                        xmlDoc = new System.Xml.XmlDocument();
                        using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(BackupFileName))
                        {
                            xmlDoc.Load(reader);
                        }
                        rootNode = xmlDoc.SelectSingleNode("configuration");
                        SaveConfig();
                    }
                    finally
                    {
                        mutex.ReleaseMutex();
                    }
                }
                else
                {
                    ErrorDialog.ShowError("Backup file not found.");
                }
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        /// <summary>
        /// Loads Name with its extension changed to ".config" from ExternFolder into the shared
        /// document; for example, "Scale.xml" becomes "Scale.config". A missing file yields an
        /// empty configuration document, which is written out under that name. Errors are shown
        /// rather than thrown. SaveConfig() with no argument still writes to FileName, not to this
        /// file.
        /// </summary>
        public static void LoadFromConfig(string Name)
        {
            try
            {
                var FileName = Path.Combine(ScaleManager.ExternFolder, Path.ChangeExtension(Name, ".config"));
                if (File.Exists(FileName))
                {
                    xmlDoc = new System.Xml.XmlDocument();
                    using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(File.OpenRead(FileName), new System.Xml.XmlReaderSettings { CloseInput = true }))
                    {
                        xmlDoc.Load(reader);
                    }
                    rootNode = xmlDoc.SelectSingleNode("configuration");
                }
                else
                {
                    xmlDoc = new System.Xml.XmlDocument();
                    System.Xml.XmlDeclaration xDecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                    rootNode = xmlDoc.CreateElement("configuration");

                    xmlDoc.InsertBefore(xDecl, xmlDoc.DocumentElement);
                    xmlDoc.AppendChild(rootNode);
                    SaveConfig(Name);
                }
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        /// <summary>
        /// Writes the shared document to the named ".config" file in ExternFolder; nothing is
        /// written while no document exists.
        /// </summary>
        public static void SaveConfig(string Name)
        {
            var FileName = Path.Combine(ScaleManager.ExternFolder, Path.ChangeExtension(Name, ".config"));
            if (xmlDoc != null)
            {
                using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(FileName))
                {
                    xmlDoc.Save(writer);
                }
            }
        }

        /// <summary>
        /// Creates FileName's folder if needed. It then fills the instance already held in xmlDoc
        /// from the file, or gives it a declaration and an empty "configuration" root and saves
        /// that, so the file exists on the next start.
        /// </summary>
        protected static void LoadFromConfig()
        {
            string strFolderName = Path.GetDirectoryName(FileName);
            if (!String.IsNullOrEmpty(strFolderName) && !Directory.Exists(strFolderName)) Directory.CreateDirectory(strFolderName);
            if (File.Exists(FileName))
            {
                // Read from a stream: a path string is taken as a URI, which turns the backslash
                // in the folder's name into a separator on Mono.
                using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(File.OpenRead(FileName), new System.Xml.XmlReaderSettings { CloseInput = true }))
                {
                    xmlDoc.Load(reader);
                }
                rootNode = xmlDoc.SelectSingleNode("configuration");
            }
            else
            {
                System.Xml.XmlDeclaration xDecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                rootNode = xmlDoc.CreateElement("configuration");
                // DocumentElement is still null on the empty document, so InsertBefore appends the
                // declaration, and the root is appended after it.
                xmlDoc.InsertBefore(xDecl, xmlDoc.DocumentElement);
                xmlDoc.AppendChild(rootNode);
                SaveConfig();
            }
        }
        public static void SaveConfig()
        {
            if (xmlDoc != null)
            {
                using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(FileName))
                {
                    xmlDoc.Save(writer);
                }
            }
        }
        /// <summary>
        /// The element is created by the shared document, so parentNode must belong to that
        /// document.
        /// </summary>
        public static System.Xml.XmlNode CreateNode(System.Xml.XmlNode parentNode, string nodeName)
        {
            System.Xml.XmlNode node = xmlDoc.CreateElement(nodeName);
            parentNode.AppendChild(node);
            return node;
        }
        /// <summary>
        /// Resolves a slash-separated path below parentNode one segment at a time and creates each
        /// missing element, so any non-empty path yields a node. For example, "Printer/Serial"
        /// gives firstSlash 7, segment "Printer" and rest "Serial", and the recursion then finds or
        /// creates "Serial" inside "Printer".
        /// </summary>
        public static System.Xml.XmlNode SelectNode(System.Xml.XmlNode parentNode, string path)
        {
            if (parentNode == null)
            {
                // A null parent or an empty path shows a message box and returns null instead of
                // throwing.
                System.Windows.Forms.MessageBox.Show("Parent node can not be null");
                return null;
            }
            if (string.IsNullOrEmpty(path))
            {
                System.Windows.Forms.MessageBox.Show("Node path can not be empty");
                return null;
            }
            System.Xml.XmlNode childNode = null;
            int firstSlash = path.IndexOf('/');
            // A slash at index 0 does not split, so a path starting with "/" is passed whole to
            // SelectSingleNode as XPath.
            if (firstSlash > 0)
            {
                string currentNode = path.Substring(0, firstSlash);
                string pathRest = path.Remove(0, firstSlash + 1);
                System.Xml.XmlNode currentChildNode = parentNode.SelectSingleNode(currentNode);
                if (currentChildNode == null) currentChildNode = CreateNode(parentNode, currentNode);
                childNode = SelectNode(currentChildNode, pathRest);
            }
            else
            {
                // Each segment is also read as an XPath expression by SelectSingleNode.
                childNode = parentNode.SelectSingleNode(path);
                if (childNode == null) childNode = CreateNode(parentNode, path);
            }

            return childNode;

        }
        /// <summary>
        /// Appends an "add" element with "key" and "value" attributes, the shape that KeyExists,
        /// UpdateKey and ReadString look for, and then saves the file. A key already present under
        /// parentNode throws ArgumentException.
        /// </summary>
        public static void AddKey(System.Xml.XmlNode parentNode, string strKey, string strValue)
        {
            try
            {
                if (KeyExists(parentNode, strKey))
                {
                    throw new System.ArgumentException("Key name: <" + strKey + "> already exists in the configuration.");
                }
                System.Xml.XmlNode childNode = xmlDoc.CreateNode(System.Xml.XmlNodeType.Element, "add", string.Empty);
                System.Xml.XmlAttribute keyAttribute = xmlDoc.CreateAttribute("key");
                System.Xml.XmlAttribute valueAttribute = xmlDoc.CreateAttribute("value");
                childNode.Attributes.Append(keyAttribute);
                childNode.Attributes.Append(valueAttribute);
                childNode.Attributes["key"].Value = strKey;
                childNode.Attributes["value"].Value = strValue;
                parentNode.AppendChild(childNode);
                SaveConfig();
            }
            catch (Exception ex)
            {

                throw ex;
            }

        }
        /// <summary>
        /// Sets the value of every child whose key matches and saves. A missing key throws
        /// ArgumentNullException with the parameter name "Key".
        /// </summary>
        public static void UpdateKey(System.Xml.XmlNode parentNode, string strKey, string newValue)
        {

            if (!KeyExists(parentNode, strKey))
            {
                throw new ArgumentNullException("Key", "<" + strKey + "> does not exist in the configuration. Update failed.");
            }

            foreach (System.Xml.XmlNode node in parentNode)
            {
                if (node.Attributes["key"].Value == strKey)
                {
                    node.Attributes["value"].Value = newValue;
                }
            }
            SaveConfig();
        }

        /// <summary>
        /// Removes the children whose key matches and saves. A missing key throws the same
        /// ArgumentNullException as UpdateKey.
        /// </summary>
        public static void DeleteKey(System.Xml.XmlNode parentNode, string strKey)
        {

            if (!KeyExists(parentNode, strKey))
            {
                throw new ArgumentNullException("Key", "<" + strKey + "> does not exist in the configuration. Update failed.");
            }

            foreach (System.Xml.XmlNode node in parentNode)
            {
                if (node.Attributes["key"].Value == strKey)
                {
                    parentNode.RemoveChild(node);
                }
            }
            SaveConfig();
        }

        /// <summary>
        /// Scans only the direct children of parentNode and compares each one's "key" attribute
        /// with ==, which is case-sensitive. A null node or an empty key returns false without
        /// scanning.
        /// </summary>
        public static bool KeyExists(System.Xml.XmlNode parentNode, string strKey)
        {

            if (parentNode != null && !String.IsNullOrEmpty(strKey))
            {
                foreach (System.Xml.XmlNode node in parentNode)
                {
                    if (node.Attributes["key"].Value == strKey)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Takes the mutex, makes sure the document is loaded, finds or creates the element for
        /// strNode, and then updates or adds the key. The helper saves the file and the final
        /// SaveConfig() writes it again, so each call ends with the settings on disk.
        /// </summary>
        public static void WriteString(string strNode, string strKey, string strValue)
        {
            mutex.WaitOne();
            try
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Write: '{0}', '{1}', '{2}'", strNode, strKey, strValue));
                InitializeXmlDoc();
                System.Xml.XmlNode node = SelectNode(rootNode, strNode);
                if (KeyExists(node, strKey))
                {
                    UpdateKey(node, strKey, strValue);
                }
                else
                {
                    AddKey(node, strKey, strValue);
                }
                SaveConfig();
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// An empty node or key name throws before the mutex is taken. A missing key is written
        /// with the default and the default is returned, so reading a setting also creates it in
        /// the file. A stored empty value also returns the default, but without writing it.
        /// </summary>
        public static string ReadString(string strNode, string strKey, string strDefaultValue)
        {

            if (String.IsNullOrEmpty(strNode))
            {
                throw new Exception("Node cannot be an empty string");
            }
            if (String.IsNullOrEmpty(strKey))
            {
                throw new Exception("Key name cannot be an empty string");
            }
            mutex.WaitOne();
            try
            {
                InitializeXmlDoc();
                System.Xml.XmlNode node = SelectNode(rootNode, strNode);
                if (KeyExists(node, strKey))
                {
                    foreach (System.Xml.XmlNode currentNode in node)
                    {
                        if (currentNode.Attributes["key"].Value == strKey)
                        {
                            string strValue = currentNode.Attributes["value"].Value;
                            return string.IsNullOrEmpty(strValue) ? strDefaultValue : strValue;
                        }
                    }
                    return strDefaultValue;
                }
                else
                {
                    // WriteString waits on the mutex this thread already owns. The owner can
                    // acquire it again, and each WaitOne is paired with its own ReleaseMutex.
                    WriteString(strNode, strKey, strDefaultValue);
                    return strDefaultValue;
                }
            }
            finally
            {
                mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Dates are stored with DateTime.ToString and read back with DateTime.Parse, both using
        /// the current culture, so text written under one culture may not parse under another.
        /// </summary>
        public static DateTime ReadDateTime(string strNode, string strKey, DateTime dateDefaultValue)
        {
            string strValue = ReadString(strNode, strKey, dateDefaultValue.ToString());
            return String.IsNullOrEmpty(strValue) ? DateTime.MinValue : DateTime.Parse(strValue);
        }

        public static void WriteDateTime(string strNode, string strKey, DateTime dateValue)
        {
            WriteString(strNode, strKey, dateValue.ToString());
        }

        public static void WriteBool(string strNode, string strKey, bool boolValue)
        {
            WriteString(strNode, strKey, Convert.ToString(boolValue));
        }

        /// <summary>
        /// Booleans are stored as "True" or "False" through Convert. Any other stored text makes
        /// Convert.ToBoolean throw FormatException.
        /// </summary>
        public static bool ReadBool(string strNode, string strKey, bool boolDefaultValue)
        {
            return Convert.ToBoolean(ReadString(strNode, strKey, Convert.ToString(boolDefaultValue)));
        }

        public static void WriteInt(string strNode, string strKey, int intValue)
        {
            WriteString(strNode, strKey, Convert.ToString(intValue));
        }

        /// <summary>
        /// The default is written as text on the first read. Stored text that is not an integer
        /// makes Convert.ToInt32 throw.
        /// </summary>
        public static int ReadInt(string strNode, string strKey, int intDefaultValue)
        {
            return Convert.ToInt32(ReadString(strNode, strKey, intDefaultValue.ToString()));
        }

        public static void WriteDouble(string strNode, string strKey, double dblValue)
        {
            WriteString(strNode, strKey, Convert.ToString(dblValue));
        }

        /// <summary>
        /// Both directions use the current culture; for example, 1.5 under a culture with a comma
        /// decimal separator is stored as "1,5" and parses back under that culture.
        /// </summary>
        public static double ReadDouble(string strNode, string strKey, double dblDefaultValue)
        {
            return Convert.ToDouble(ReadString(strNode, strKey, dblDefaultValue.ToString()));
        }

        /// <summary>
        /// A null or empty list writes nothing, so any stored value is left as it was.
        /// </summary>
        public static void WriteStrings(string strNode, string strKey, List<string> strings)
        {
            if (strings != null && strings.Count > 0)
            {
                WriteStrings(strNode, strKey, strings.ToArray());
            }
        }
        public static void WriteStrings(string strNode, string strKey, string[] strings)
        {
            if (strings != null && strings.Length > 0)
            {
                string strValue = string.Empty;
                for (int i = 0; i < strings.Length; i++)
                {
                    if (i == 0)
                    {
                        strValue = strings[i];
                    }
                    else
                    {
                        strValue = string.Format("{0}\u0003{1}", strValue, strings[i]);
                    }
                }
                WriteString(strNode, strKey, strValue);
            }
        }
        /// <summary>
        /// Reads with an empty default, so a missing key is first created with an empty value. That
        /// empty result then writes defaultValue in joined form and returns it, while a stored
        /// value is split back into its items.
        /// </summary>
        public static string[] ReadStrings(string strNode, string strKey, string[] defaultValue)
        {
            string strValue = ReadString(strNode, strKey, string.Empty);
            if (string.IsNullOrEmpty(strValue))
            {
                WriteStrings(strNode, strKey, defaultValue);
                return defaultValue;
            }
            return strValue.Split('\u0003');
        }
        public static List<string> ReadStrings(string strNode, string strKey, List<string> defaultValue)
        {
            string strValue = ReadString(strNode, strKey, string.Empty);
            if (string.IsNullOrEmpty(strValue))
            {
                WriteStrings(strNode, strKey, defaultValue);
                return defaultValue;
            }
            return new List<string>(strValue.Split('\u0003'));
        }
        /// <summary>
        /// Serializes the whole shared document to a string through a MemoryStream. The document
        /// must already be loaded, because this method does not call InitializeXmlDoc.
        /// </summary>
        public static string ReadSettings()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(ms))
                {
                    xmlDoc.Save(writer);
                }
                // Writing leaves the position at the end, so without this rewind ReadToEnd would
                // return nothing.
                ms.Position = 0;
                using (StreamReader rd = new StreamReader(ms))
                {
                    return rd.ReadToEnd();
                }
            }
        }
        /// <summary>
        /// Loads the given XML text into the existing shared document, rebinds rootNode to its
        /// "configuration" element and saves to FileName. A null or empty string leaves everything
        /// unchanged, and xmlDoc must already exist.
        /// </summary>
        public static void ApplySettings(string Settings)
        {
            if (String.IsNullOrEmpty(Settings)) return;
            using (MemoryStream ms = new MemoryStream())
            {
                // The writer leaves the MemoryStream open, so it can be rewound and read.
                using (StreamWriter writer = new StreamWriter(ms, new System.Text.UTF8Encoding(false), 1024, true))
                {
                    writer.Write(Settings);
                }
                // Rewinds past the text just written, so the reader starts at the first character.
                ms.Position = 0;
                using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(ms))
                {
                    xmlDoc.Load(reader);
                }
                rootNode = xmlDoc.SelectSingleNode("configuration");
            }
            SaveConfig();
        }
    }
    public static class Strings
    {
        /// <summary>
        /// A missing file throws instead of returning empty text.
        /// </summary>
        public static string LoadText(string FileName)
        {
            string Text = string.Empty;
            if (File.Exists(FileName))
            {
                using (StreamReader reader = new StreamReader(FileName))
                {
                    Text = reader.ReadToEnd();
                }
            }
            else
            {
                throw new Exception(string.Format("File '{0}' not found", FileName));
            }
            return Text;
        }
        /// <summary>
        /// Creates the target folder if needed and replaces any existing file with Text.
        /// </summary>
        public static void SaveText(string FileName, string Text)
        {
            string strFolderName = Path.GetDirectoryName(FileName);
            if (!String.IsNullOrEmpty(strFolderName) && !Directory.Exists(strFolderName)) Directory.CreateDirectory(strFolderName);
            if (File.Exists(FileName)) File.Delete(FileName);
            using (StreamWriter writer = new StreamWriter(FileName))
            {
                writer.Write(Text);
            }
        }
    }
}

#endregion

#region Scheduler

namespace SeltaTro.Template.Tasks
{

    #region Reboot
    /// <summary>
    /// Starts SetPowerState with "reboot" only while Enabled is true; a failure to start is traced,
    /// not thrown.
    /// </summary>
    public class Reboot : Task
    {
        public bool Enabled { get; set; }
        public override void Execute()
        {
            try
            {
                if (Enabled)
                {
                    System.Diagnostics.Process.Start("\\Windows\\SetPowerState.exe", "reboot");
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
        }
    }
    #endregion

    #region Report
    public class Report : Task
    {
        /// <summary>
        /// Oid identifies the row in "Reports", and Schedule identifies the row in "Schedule" whose
        /// LastExecuted is updated.
        /// </summary>
        public Guid Oid { get; set; }
        public Guid Schedule { get; set; }
        public string SendTo { get; set; }

        /// <summary>
        /// Exports the report to ExternFolder\Reports and mails it to SendTo, as the "Send" admin
        /// item does. The run is stamped and written back first, so a report with no data is not
        /// tried again that day.
        /// </summary>
        public override void Execute()
        {
            base.Execute();
            var session = SeltaTro.Template.Application.ZendaliaApplication.Session;
            // base.Execute() has just set LastExecuted to now, and writing it to the Schedule row
            // lets LoadReport read it back after a restart. Exceptions from the export or the mail
            // propagate to ScanTask, which traces them.
            session.ExecSQL("UPDATE [Schedule] SET [LastExecuted]=@Param1 WHERE [Oid]=@Param2", LastExecuted, Schedule);
            DataRow report = session.FindRecord("Reports", "Oid", Oid);
            string dest = SeltaTro.Template.Application.ZendaliaApplication.ExportReportForMail(report);
            ScaleManager.SendMail(SendTo, report["Name"].ToString(), "See attached.", new List<string> { dest });
        }
    }
    #endregion

    #region Scheduler
    /// <summary>
    /// A static task list polled by one worker thread. Start fills the list from the database and
    /// starts the thread, and Stop ends the thread and empties the list.
    /// </summary>
    public static class Scheduler
    {
        private static List<Task> _Tasks = new List<Task>();
        public static bool Started
        {
            get
            {
                return _Started;
            }
        }
        public static List<Task> Tasks
        {
            get
            {
                return _Tasks;
            }
        }
        private static System.Threading.Thread worker;
        private static bool _Started;
        /// <summary>
        /// _Started is set before the thread starts because DoWork exits as soon as it reads false.
        /// LoadReports traces its own failures, so the worker still starts with whatever tasks were
        /// added.
        /// </summary>
        public static void Start()
        {
            try
            {
                LoadReports();
                _Started = true;
                worker = new System.Threading.Thread(new System.Threading.ThreadStart(DoWork));
                worker.Start();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
        }
        /// <summary>
        /// Clears the flag that the loops check and aborts the worker. The finally block then
        /// empties Tasks and drops the thread, so a later Start loads the schedules afresh.
        /// </summary>
        public static void Stop()
        {
            try
            {
                _Started = false;
                if (worker != null) worker.Abort();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
            finally
            {
                Tasks.Clear();
                worker = null;
            }
        }
        private static void LoadReports()
        {
            try
            {
                DataTable dt = SeltaTro.Template.Application.ZendaliaApplication.Session.GetAllRecords("Schedule");
                foreach (DataRow Schedule in dt.Rows)
                {
                    LoadReport(Schedule);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
        }
        /// <summary>
        /// Builds a Report task from one Schedule row. A row whose casts or conversions fail is
        /// traced and skipped, and the other rows still load.
        /// </summary>
        private static void LoadReport(DataRow Schedule)
        {
            try
            {
                Report item = new Report();
                item.Oid = (Guid)Schedule["Report"];
                item.Schedule = (Guid)Schedule["Oid"];
                // A DBNull LastExecuted leaves DateTime.MinValue, so the task is due on its first
                // matching minute.
                if (!Schedule.IsNull("LastExecuted")) item.LastExecuted = Convert.ToDateTime(Schedule["LastExecuted"]);
                item.SendTo = Schedule["SendTo"].ToString();
                // ScanTask uses only the hour and minute of Time; the date part is ignored.
                item.Time = Convert.ToDateTime(Schedule["Time"]);
                Tasks.Add(item);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
        }
        /// <summary>
        /// Scans every task about once a second until Started is false. Exceptions from a scan are
        /// traced, so the loop keeps running.
        /// </summary>
        public static void DoWork()
        {
            while (Started)
            {
                try
                {
                    ScanTasks();
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex.ToString());
                }
                System.Threading.Thread.Sleep(1000);
            }
        }
        public static void ScanTasks()
        {
            foreach (Task theTask in Tasks)
            {
                if (Started) ScanTask(theTask);
            }
        }
        /// <summary>
        /// A task is due when its hour and minute match now and it has not run today. Example: with
        /// Time 14:30 and LastExecuted yesterday, the scan at 14:30:03 finds yesterday earlier than
        /// today, and Execute stamps today. The scans from 14:30:04 to 14:30:59 then find equal
        /// dates and skip. If no scan falls inside that minute, the task does not run that day.
        /// </summary>
        public static void ScanTask(Task Item)
        {
            try
            {
                DateTime Now = DateTime.Now;
                if (Item.Time.Hour == Now.Hour)
                {
                    if (Item.Time.Minute == Now.Minute)
                    {
                        if (Item.LastExecuted.Date < Now.Date)
                        {
                            Item.Execute();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
        }
    }
    #endregion

    #region Task
    /// <summary>
    /// Execute only records when it ran, which is the value ScanTask compares against today; Report
    /// calls it first to keep that stamp.
    /// </summary>
    public class Task
    {
        public DateTime LastExecuted { get; set; }
        public DateTime Time { get; set; }
        public virtual void Execute()
        {
            LastExecuted = DateTime.Now;
        }
    }
    #endregion
}

#endregion

#region Exporter

namespace SeltaTro.Template.Reports
{
    /// <summary>
    /// Runs a report's SQL and writes the rows as CSV. The overloads that take a file name delete
    /// any existing file first, because FileMode.CreateNew throws when the file exists.
    /// </summary>
    public static class Exporter
    {
        public static void Export(Guid Oid, string Filename)
        {
            if (File.Exists(Filename)) File.Delete(Filename);
            using (FileStream stream = new FileStream(Filename, FileMode.CreateNew))
            {
                Export(Oid, stream);
            }
        }
        /// <summary>
        /// Looks up the report row by Oid in "Reports" and exports it with the interactive
        /// overload.
        /// </summary>
        public static void Export(Guid Oid, Stream Stream)
        {
            Export(SeltaTro.Template.Application.ZendaliaApplication.Session.FindRecord("Reports", "Oid", Oid), Stream);
        }
        public static void Export(DataRow Report, string Filename)
        {
            if (File.Exists(Filename)) File.Delete(Filename);
            using (FileStream stream = new FileStream(Filename, FileMode.CreateNew))
            {
                Export(Report, stream);
            }
        }
        public static void SilentExport(DataRow Report, string Filename)
        {
            if (File.Exists(Filename)) File.Delete(Filename);
            using (FileStream stream = new FileStream(Filename, FileMode.CreateNew))
            {
                SilentExport(Report, stream);
            }
        }

        /// <summary>
        /// Uses the same query and CSV output as Export(DataRow, Stream), but without the prompt to
        /// clear the table or the completion message, so no user input is needed.
        /// </summary>
        public static void SilentExport(DataRow Report, Stream Stream)
        {
            if (Report.IsNull("SQL")) throw new Exception("Report SQL not set");
            string strSQL = Report["SQL"].ToString();
            // The filter text is appended verbatim after WHERE, so the SQL must not carry its own
            // WHERE clause; for example, "SELECT * FROM [Weights]" with the filter "Shift=2"
            // becomes "SELECT * FROM [Weights] WHERE Shift=2".
            if (!Report.IsNull("Filter") && !string.IsNullOrEmpty(Report["Filter"].ToString()))
            {
                strSQL = string.Format("{0} WHERE {1}", strSQL, Report["Filter"]);
            }
            DataTable dt = SeltaTro.Template.Application.ZendaliaApplication.Repository.session.GetRecords(strSQL);
            // A null or empty result throws before anything is written to the stream, so a file
            // target is left existing but empty.
            if (dt == null || dt.Rows.Count < 1) throw new Exception("No data is ready to export");
            using (SeltaTro.Data.CSVExport csv = new SeltaTro.Data.CSVExport())
            {
                csv.ExportData(dt, Stream);
            }
        }

        /// <summary>
        /// After writing the CSV, this overload offers to delete rows from the report's source
        /// table and then shows a completion message.
        /// </summary>
        public static void Export(DataRow Report, Stream Stream)
        {
            if (Report.IsNull("SQL")) throw new Exception("Report SQL not set");
            string strSQL = Report["SQL"].ToString();
            if (!Report.IsNull("Filter") && !string.IsNullOrEmpty(Report["Filter"].ToString()))
            {
                strSQL = string.Format("{0} WHERE {1}", strSQL, Report["Filter"]);
            }
            DataTable dt = SeltaTro.Template.Application.ZendaliaApplication.Repository.session.GetRecords(strSQL);
            if (dt == null || dt.Rows.Count < 1) throw new Exception("No data is ready to export");
            using (SeltaTro.Data.CSVExport csv = new SeltaTro.Data.CSVExport())
            {
                csv.ExportData(dt, Stream);
            }

            // clear table after export
            if (!Report.IsNull("Table"))
            {
                // The "Table" column holds the Oid of a row in "Tables", and that row's Name is
                // the table to clear.
                DataRow drTable = SeltaTro.Template.Application.ZendaliaApplication.Session.FindRecord("Tables", "Oid", Report["Table"]);
                if (drTable != null)
                {
                    // Only an exact "Yes" reply clears the table.
                    if ("Yes" == frmDialog.Instance.ShowMessage("CLEAR DATA?",
                     string.Format("CLEAR ALL RECORDS FROM TABLE '{0}'?", drTable["Name"]), new string[] { "Yes", "No" }))
                    {
                        // Closing brackets in the name are doubled so it stays inside the
                        // brackets; for example, "A]B" becomes "[A]]B]". The same Filter limits
                        // the delete to matching rows. A DBNull Filter gives an empty string from
                        // ToString, so in that case the whole table is deleted.
                        strSQL = string.Format("DELETE FROM [{0}]", drTable["Name"].ToString().Replace("]", "]]"));
                        if (!string.IsNullOrEmpty(Report["Filter"].ToString()))
                        {
                            strSQL = string.Format("{0} WHERE {1}", strSQL, Report["Filter"]);
                        }
                        SeltaTro.Template.Application.ZendaliaApplication.Repository.session.ExecSQL(strSQL);
                    }
                }
            }

            frmDialog.Instance.ShowMessage("Export Data", "Export complete.", new string[] { "OK" });
        }
    }
}

#endregion
