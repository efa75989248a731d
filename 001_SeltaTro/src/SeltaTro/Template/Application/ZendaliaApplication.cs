/*
 * Keeps the state of the one open application and drives its lifecycle: an SQL CE session on the
 * application's .sdf file, a table repository, and an in-memory variable dictionary shared by all
 * sequences. StartApplication runs a one-time setup that registers admin dialog callbacks, panels
 * and the gallery handler and creates the repository. It then opens the application: it closes any
 * previous session, creates or updates the definition tables, opens the repository and builds
 * repository tables from the Tables and Columns definitions. Only after a successful open does it
 * start ScaleManager, Transmitter and Scheduler. Admin items run sequences by Guid. Variables are
 * looked up first in memory, then as dotted row columns, then in the persisted Variables table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using SeltaTro.Admin;
using SeltaTro.Garvevo;
using SeltaTro.Controls;
using SeltaTro.Data;
using SeltaTro.Forms;
using SeltaTro.Template.Admin;
using SeltaTro.Template.Code;
using SeltaTro.Template.Data;
using SeltaTro.Template.Forms;
using SeltaTro.Template.Reports;
using SeltaTro.Template.Tasks;
using SeltaTro.Utility;

namespace SeltaTro.Template.Application
{
	/// <summary>
	/// Global application data and methods
	/// </summary>
	public static class ZendaliaApplication
	{
		#region Class objects

		/// <summary>
		/// Keys are always upper-cased by SetValue and GetValue, so names are case-insensitive.
		/// Values can be any object, including a DataRow that GetValue reads for dotted names such
		/// as "TRUCK.NAME".
		/// </summary>
		private static Dictionary<string, object> _Variables = new Dictionary<string, object>();

		#endregion

		#region Variables
		/// <summary>Have we been initialized?</summary>
		private static Boolean IsInitialized = false;

		/// <summary>Database object</summary>
		/// <returns>Returns the session object</returns>
		private static Session _Session;

		/// <summary>Application name</summary>
		/// <returns>Returns the application name</returns>
		private static string _Name;

		/// <summary>Table Repository</summary>
		/// <returns>Returns the Repository object</returns>
		private static Repository _Repository;

		#endregion

		#region Properties

		/// <summary>Database connection</summary>
		/// <returns>Returns the session object</returns>
		public static Session Session
		{
			// Null until the first OpenApplication and again after CloseApplication.
			// CreateSequence and DeleteSequence check for null, while gallery setup, EditTemplate
			// and BuildSchema dereference it directly.
			get { return _Session; }
		}

		/// <summary>Application name</summary>
		/// <returns>Returns the application name</returns>
		public static string Name
		{
			get { return _Name; }
		}

		/// <summary>Location of application files</summary>
		public static string ApplicationFolder
		{
			// Each application is one .sdf file in this folder. Open, clone, delete, rename and
			// list all build their paths from it.
			get { return Path.Combine(ScaleManager.ExternFolder, "Applications"); }
		}

		/// <summary>Table Repository</summary>
		public static Repository Repository
		{
			// Null until StartApplication's first call runs CreateRepository. The same instance is
			// then reused across every close and reopen.
			get { return _Repository; }
		}

		/// <summary>List of Variables</summary>
		public static Dictionary<string, object> Variables
		{
			get { return _Variables; }
		}
		#endregion

		#region Routines

		#region Initialization

		/// <summary>Initialize the class</summary>
		private static void Initialize()
		{
			// All these callbacks go to diade_ExecuteAction, which dispatches on the caption. Each
			// caption string here must match a case in its switch exactly, or the user gets the
			// "not implemented" error.
			IsInitialized = true;
			AdminDialog.RegisterCallback("Ticket", "Copies", AdminGroup.Both, Aurora.Properties.Resources.abacus, new AdminPageItem.CallbackHandler(diade_ExecuteAction));
			AdminDialog.RegisterCallback("Ticket", "Header", AdminGroup.Both, Aurora.Properties.Resources.arrow_up, new AdminPageItem.CallbackHandler(diade_ExecuteAction));
			AdminDialog.RegisterCallback("Ticket", "Footer", AdminGroup.Both, Aurora.Properties.Resources.arrow_down, new AdminPageItem.CallbackHandler(diade_ExecuteAction));
			AdminDialog.RegisterCallback("Ticket", "Templates", AdminGroup.Technician, Aurora.Properties.Resources.document, new AdminPageItem.CallbackHandler(diade_ExecuteAction));
			AdminDialog.RegisterCallback("Reports", "Design", AdminGroup.Both, Aurora.Properties.Resources.document, new AdminPageItem.CallbackHandler(diade_ExecuteAction));
			AdminDialog.RegisterCallback("Reports", "Export", AdminGroup.Both, Aurora.Properties.Resources.export_database, new AdminPageItem.CallbackHandler(diade_ExecuteAction));
			AdminDialog.RegisterCallback("Reports", "Mail Server", AdminGroup.Both, Aurora.Properties.Resources.mail, new AdminPageItem.CallbackHandler(diade_ExecuteAction));
			AdminDialog.RegisterCallback("Reports", "Send", AdminGroup.Both, Aurora.Properties.Resources.edit, new AdminPageItem.CallbackHandler(diade_ExecuteAction));
			AdminDialog.RegisterCallback("I/O", "Interpreters", AdminGroup.Technician, Aurora.Properties.Resources.info, new AdminPageItem.CallbackHandler(diade_ExecuteAction));
			AdminDialog.RegisterCallback("I/O", "Ports", AdminGroup.Technician, Aurora.Properties.Resources.usb, new AdminPageItem.CallbackHandler(diade_ExecuteAction));
			AdminDialog.RegisterCallback("I/O", "Remote Scale", AdminGroup.Technician, Aurora.Properties.Resources.balance, new AdminPageItem.CallbackHandler(diade_ExecuteAction));
			AdminDialog.RegisterCallback("I/O", "Setpoints", AdminGroup.Technician, Aurora.Properties.Resources.aim, new AdminPageItem.CallbackHandler(diade_ExecuteAction));
			AdminDialog.RegisterCallback("I/O", "Transmits", AdminGroup.Technician, Aurora.Properties.Resources.antenna2, new AdminPageItem.CallbackHandler(diade_ExecuteAction));

			// Panels are registered by type and do not pass through diade_ExecuteAction.
			AdminDialog.RegisterPanel("Hardware", "Card Reader", AdminGroup.Technician, Aurora.Properties.Resources.credit_card, typeof(CardReaderSettings));
			AdminDialog.RegisterPanel("Ticket", "Aux Printer", AdminGroup.Both, Aurora.Properties.Resources.print, typeof(AuxPrinterSettings));
			AdminDialog.RegisterPanel("Ticket", "Printer", AdminGroup.Both, Aurora.Properties.Resources.print, typeof(PrinterSettings));

			// Initialize runs only once, guarded by IsInitialized, so this handler is subscribed
			// once and gallery items are not duplicated.
			AdminDialog.OnGallerySetup += new AdminDialog.ItemHandler(AdminDialog_OnGallerySetup);
		}

		/// <summary>Create the admin gallery</summary>
		/// <param name="sender">Object sending the event</param>
		/// <param name="mode">Admin mode setting</param>
		/// <param name="items">List of admin items to build</param>
		static private void AdminDialog_OnGallerySetup(Object sender, AdminGroup mode, List<AdminPageItem> items)
		{
			// The two try blocks are independent, so a failure while listing table items still
			// lets the AdminItems entries be added. Errors are only traced.
			try
			{
				///	Add a new group for each table
				if (mode == AdminGroup.Technician)
				{
					// Each row of Tables can give up to three buttons, one each for its Add, Edit
					// and Delete sequence Guids. CreateItem skips any that are unset.
					DataTable tables = Session.GetAllRecords("Tables");
					foreach (DataRow table in tables.Rows)
					{
						CreateItem(table, "Add", items);
						CreateItem(table, "Edit", items);
						CreateItem(table, "Delete", items);
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.ToString());
			}

			// Get the required items for this admin mode
			try
			{
				// Selects rows whose Mode equals the current admin mode plus every row with Mode
				// 2. Null Name, Group or Macro fields fall back to the defaults below.
				DataTable list = Session.GetRecords("SELECT * FROM [AdminItems] WHERE [Mode]=@Param1 OR [Mode]=2", new Object[] { mode });
				foreach (DataRow row in list.Rows)
				{
					String caption = "No Caption";
					string group = "No Group";
					// A null Macro stays Guid.Empty and is still passed to Sequence.Execute when
					// the item is clicked.
					Guid macro = Guid.Empty;

					if (!row.IsNull("Name"))
					{
						caption = row["Name"].ToString();
					}

					if (!row.IsNull("Group"))
					{
						group = row["Group"].ToString();
					}

					if (!row.IsNull("Macro"))
					{
						macro = (Guid)row["Macro"];
					}

					AdminPageItem item = new AdminPageItem();
					item.Action = AdminPageItem.ItemType.Callback;
					// The query has already filtered these rows by mode, so every resulting item
					// is marked User.
					item.Mode = AdminGroup.User; // Make it general
					item.GroupName = group;
					item.Caption = caption;
					// The macro Guid travels in Data, and item_ExecuteAction casts it back.
					item.Data = macro;
					item.ExecuteAction += new AdminPageItem.CallbackHandler(item_ExecuteAction);
					items.Add(item);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.ToString());
			}

		}

		/// <summary>
		/// Clears all in-memory variables so the macro starts with none left over, then runs the
		/// sequence. EAbort is swallowed silently as a user abort; any other exception is shown in
		/// an error dialog.
		/// </summary>
		private static void item_ExecuteAction(AdminPageItem item)
		{
			try
			{
				ClearVariables();
				Sequence seq = new Sequence();
				seq.Execute((Guid)item.Data);
			}
			catch (EAbort)
			{
			}
			catch (Exception ex)
			{
				ErrorDialog.ShowException(ex);
			}
		}

		/// <summary>
		/// Makes one button for a table's sequence column. For column "Edit" on table "Trucks" with
		/// a non-empty Guid, the caption is "EDIT\rTrucks", the group is "Trucks", and clicking it
		/// runs that sequence through EditTable.
		/// </summary>
		static private void CreateItem(DataRow Table, String ColumnName, List<AdminPageItem> items)
		{
			if (Table.IsNull(ColumnName))
			{
				return;
			}
			// The cast relies on Add, Edit and Delete being Guid columns, as
			// CreateApplicationSchema defines them.
			Guid value = (Guid)Table[ColumnName];
			if (value == Guid.Empty)
			{
				return;
			}
			AdminPageItem item = new AdminPageItem();
			item.Action = AdminPageItem.ItemType.Callback;
			item.Mode = AdminGroup.User;
			item.GroupName = Table["Name"].ToString();
			item.Caption = string.Format("{0}\r{1}", ColumnName.ToUpper(), item.GroupName);
			item.Data = value;
			item.ExecuteAction += new AdminPageItem.CallbackHandler(EditTable);
			items.Add(item);
		}

		/// <summary>
		/// Works the same way as item_ExecuteAction: it clears the variables, runs the sequence
		/// stored in Data, ignores EAbort and shows other errors.
		/// </summary>
		static private void EditTable(AdminPageItem Item)
		{
			try
			{
				Variables.Clear();
				Guid oid = (Guid)Item.Data;
				Sequence s = new Sequence();
				s.Execute(oid);
			}
			catch (EAbort)
			{
			}
			catch (Exception ex)
			{
				ErrorDialog.ShowException (ex);
			}
		}

		static private void diade_ExecuteAction(AdminPageItem item)
		{
			try
			{
				// Every caption registered in Initialize has a case here, so the default branch is
				// reached only for a caption that is registered without a matching case.
				switch (item.Caption)
				{
					case "Copies":
						EditCopies();
						break;
					case "Header":
						EditTemplate("Header");
						break;
					case "Footer":
						EditTemplate("Footer");
						break;
					case "Export":
						ExportReport();
						break;
					case "Design":
						EditReports();
						break;
					case "Remote Scale":
						EditRemoteScales();
						break;
					case "Send":
						SendReport();
						break;
					case "Setpoints":
						EditSetpoints();
						break;
					case "Ports":
						EditPorts();
						break;

					case "Templates":
						EditTemplates();
						break;
					case "Transmits":
						EditTransmits();
						break;
					case "Interpreters":
						EditInterpreters();
						break;
					case "Mail Server":
						ScaleManager.ConfigureEmail();
						break;
					default:
						ErrorDialog.ShowError(String.Format("Item '{0}' not implemented", item.Caption));
						break;
				}
			}
			catch (Exception ex)
			{
				ErrorDialog.ShowException(ex);
			}
		}

		/// <summary>
		/// Public, unlike the other editors. The using block disposes the manager once the panel
		/// returns.
		/// </summary>
		public static void EditRemoteScales()
		{
			using (RemoteManager mgr = new RemoteManager())
			{
				mgr.Caption = "Remote Scales";
				PopupDlg.ShowPanel(mgr);
			}

		}
		static private void EditInterpreters()
		{
			using (InterpreterManager manager = new InterpreterManager())
			{
				manager.Caption = "Interpreters";
				PopupDlg.ShowPanel(manager);
			}
		}

		static private void EditTemplates()
		{
			using (TemplateManager manager = new TemplateManager())
			{
				manager.Caption = "Templates";
				PopupDlg.ShowPanel(manager);
			}
		}


		/// <summary>Edit weight setpoints</summary>
		static private void EditSetpoints()
		{
			using (SetpointManager manager = new SetpointManager())
			{
				manager.Caption = "Setpoints";
				PopupDlg.ShowPanel(manager);
			}
		}

		/// <summary>Edit serial ports</summary>
		static private void EditPorts()
		{
			using (PortManager manager = new PortManager())
			{
				manager.Caption = "Ports";
				manager.Selected = Guid.Empty;
				PopupDlg.ShowPanel(manager);
			}
		}

		static private void EditTransmits()
		{
			using (TransmitManager manager = new TransmitManager())
			{
				manager.Caption = "Transmits";
				PopupDlg.ShowPanel(manager);
			}
		}

		/// <summary>Edit the number of copies to print</summary>
		static private void EditCopies()
		{
			// Defaults to one copy. The value is held as a double because GetNumericValue works on
			// a double, and the int cast truncates, so 2.7 is stored as 2. The setting is written
			// only when the user confirms.
			double value = LocalSettings.ReadInt("Ticket", "Copies", 1);

			if (frmDialog.Instance.GetNumericValue("Ticket Copies", ref value) == DialogResult.OK)
			{
				LocalSettings.WriteInt("Ticket", "Copies", ((int)value));
			}
		}

		/// <summary>Edit the Report Manager</summary>
		static private void EditReports()
		{
			using (ReportManager manager = new ReportManager())
			{
				manager.Caption = "Reports";
				PopupDlg.ShowPanel(manager);
			}
		}

		/// <summary>Export a report</summary>
		static private void ExportReport()
		{
			// A null row means the user cancelled the choice.
			DataRow r = ReportManager.ChooseReport(null);
			if (r == null)
			{
				return;
			}
			String Name = r["Name"].ToString();
			// Path.ChangeExtension replaces any existing extension, so report "Week.1" exports as
			// "Week.csv" at the USB drive root.
			String dest = Path.Combine(ScaleManager.USBDrive, Path.ChangeExtension(Name, ".csv"));
			Exporter.Export(r, dest);
		}

		/// <summary>
		/// Exports the report with no prompts to ExternFolder\Reports as its name with the extension
		/// .csv, the attachment that Send and scheduled reports mail; returns the file's path.
		/// </summary>
		static internal String ExportReportForMail(DataRow r)
		{
			String Name = r["Name"].ToString();
			// The Reports folder is created on demand. The path is returned whether or not
			// SilentExport produced a file, and SendReport checks that.
			String dest = Path.Combine(ScaleManager.ExternFolder, "Reports");
			if (!Directory.Exists(dest))
			{
				Directory.CreateDirectory(dest);
			}
			dest = Path.Combine(dest, Path.ChangeExtension(Name, ".csv"));
			Exporter.SilentExport(r, dest);
			return dest;
		}

		/// <summary>Send a report by e-mail</summary>
		static private void SendReport()
		{
			DataRow r = ReportManager.ChooseReport(null);
			if (r == null)
			{
				return;
			}
			// Prefills the last address used. Cancelling or leaving the field empty stops here
			// without saving.
			String to = LocalSettings.ReadString("Email", "SendTo", string.Empty);
			if (frmDialog.Instance.GetStringValue("Send To", ref to) != DialogResult.OK)
			{
				return;
			}
			if (string.IsNullOrEmpty(to))
			{
				return;
			}
			// The address is saved before sending, so it is remembered even if the mail fails.
			LocalSettings.WriteString("Email", "SendTo", to);
			String Name = r["Name"].ToString();
			String dest = ExportReportForMail(r);
			// If the export left no file, nothing is sent and no message is shown.
			if (File.Exists(dest))
			{
				List<string> attachments = new List<string>();
				attachments.Add(dest);
				if (ScaleManager.SendMail(to, Name, "See attached.", attachments))
				{
					frmDialog.Instance.ShowMessage("Success", String.Format("Report '{0}' sent", Name));
				}
				else
				{
					ErrorDialog.ShowError(String.Format("Report '{0}' not sent", Name));
				}
			}
		}
		/// <summary>
		/// Edits the Templates row with this exact name. Header and Footer use it, and AllowRename
		/// is off, so each always maps to the same row. A missing row or null Template opens the
		/// editor without preset text. On OK it inserts a new row with a fresh Oid or updates the
		/// existing one; both paths set Hidden to 1. Cancel writes nothing.
		/// </summary>
		public static void EditTemplate(String Name)
		{
			using (TextEditor editor = new TextEditor())
			{
				editor.Caption = Name;
				editor.Filename = Name;
				editor.AllowRename = false;
				String sql;
				DataRow r = Session.FindRecord("Templates", "Name", Name);
				if (r != null && !r.IsNull("Template"))
				{
					editor.Template = r["Template"].ToString();
				}
				if (PopupDlg.ShowPanel(editor) == DialogResult.OK)
				{
					if (r == null)
					{
						sql = @"INSERT INTO [Templates] ([Oid], [Name], [Template], [Hidden]) VALUES (@Param1, @Param2, @Param3, 1)";

						Session.ExecSQL(sql, Guid.NewGuid(), Name, editor.Template);
					}
					else
					{
						sql = @"UPDATE [Templates] SET [Name]=@Param1, [Template]=@Param2, [Hidden]=1 WHERE [Oid]=@Param3";
						Session.ExecSQL(sql, Name, editor.Template, r["Oid"]);
					}
				}
			}
		}


		#endregion

		#region Schema and Repository

		/// <summary>Create the application folder</summary>
		private static void CreateApplicationFolder()
		{
			// StartApplication calls this before OpenApplication so the catalog's folder exists.
			// Directory.GetFiles in GetApplications would throw if it did not.
			if (!Directory.Exists(ApplicationFolder))
			{
				Directory.CreateDirectory(ApplicationFolder);
			}
		}

		/// <summary>Create the application schema</summary>
		/// <returns>Returns the application schema</returns>
		private static DataSet CreateApplicationSchema()
		{
			// Builds the definition tables that Session.CreateUpdateSchema applies to every opened
			// application. Each table gets a Guid Oid primary key from CreateTable. A size of -1
			// is ADO.NET's "no maximum length" and is used for long text such as filters, SQL and
			// templates.
			DataSet Result = new DataSet();
			DataTable menu = CreateTable(Result, "Menu");
			AddStringField(menu, "Caption", 50);
			AddGuidField(menu, "Sequence");
			AddImageField(menu, "Icon");
			AddIntField(menu, "Index");
			AddBooleanField(menu, "IsEnabled");

			// BuildSchema defines its own Sequences and Schedule tables with different columns for
			// the repository's session.
			DataTable sequence = CreateTable(Result, "Sequences");
			AddStringField(sequence, "Name", 50);
			AddGuidField(sequence, "Table");
			AddGuidField(sequence, "Template");

			DataTable step = CreateTable(Result, "Steps");
			// DeleteSequence removes Steps by this column before removing the sequence itself.
			AddGuidField(step, "Sequence");
			AddIntField(step, "Action");
			AddStringField(step, "Caption", 50);
			AddIntField(step, "StepId");
			AddStringField(step, "Value", 50);
			AddStringField(step, "Variable", 50);
			AddStringField(step, "DisplayMember", 50);
			AddStringField(step, "ValueMember", 50);
			AddStringField(step, "Filter", -1);
			AddGuidField(step, "Table");
			AddGuidField(step, "OnFail");
			AddGuidField(step, "OnSuccess");
			AddStringField(step, "Comments", 100);

			DataTable item = CreateTable(Result, "Items");
			AddGuidField(item, "Step");
			AddIntField(item, "Index");
			AddStringField(item, "Caption", 50);
			AddStringField(item, "Value", -1);
			AddGuidField(item, "Sequence");

			// Add, Delete and Edit hold sequence Guids that become admin buttons in CreateItem.
			// Name becomes the repository table's name in AddTableToSchema.
			DataTable table = CreateTable(Result, "Tables");
			AddStringField(table, "Name", 50);
			AddBooleanField(table, "AddCustoms");
			AddGuidField(table, "Add");
			AddGuidField(table, "Delete");
			AddGuidField(table, "Edit");
			AddStringField(table, "DisplayField", 50);

			// DataType holds the codes 0 to 6 that AddTableToSchema maps to column types.
			// MaxLength applies only to string columns (code 0).
			DataTable column = CreateTable(Result, "Columns");
			AddGuidField(column, "Table");
			AddStringField(column, "Name", 50);
			AddIntField(column, "DataType");
			AddIntField(column, "MaxLength");

			DataTable templates = CreateTable(Result, "Templates");
			AddStringField(templates, "Name", 50);
			AddStringField(templates, "Template", -1);
			// EditTemplate always writes Hidden as 1 for the templates it saves.
			AddBooleanField(templates, "Hidden", false);

			DataTable reports = CreateTable(Result, "Reports");
			AddStringField(reports, "Name", 50);
			AddGuidField(reports, "Table");
			AddStringField(reports, "SQL", -1);
			AddStringField(reports, "Filter", -1);

			DataTable schedule = CreateTable(Result, "Schedule");
			AddGuidField(schedule, "Report");
			AddDateTimeField(schedule, "Time");
			AddDateTimeField(schedule, "LastExecuted");
			AddStringField(schedule, "SendTo", -1);

			// The gallery query compares Mode with the current AdminGroup value or with 2.
			DataTable adminItems = CreateTable(Result, "AdminItems");
			AddStringField(adminItems, "Name", 50);
			AddStringField(adminItems, "Group", 50);
			AddGuidField(adminItems, "Macro");
			AddIntField(adminItems, "Mode");

			DataTable weights = CreateTable(Result, "Setpoints");
			AddIntField(weights, "Number");
			AddIntField(weights, "Mode");
			AddIntField(weights, "ActiveOn");
			AddIntField(weights, "InactiveOn");
			AddGuidField(weights, "ActiveMacro");
			AddGuidField(weights, "InactiveMacro");
			AddIntField(weights, "ActiveDelay");
			AddIntField(weights, "InactiveDelay");
			AddIntField(weights, "RemoteCommand");
			AddDoubleField(weights, "Weight1");
			AddDoubleField(weights, "Weight2");
			AddDoubleField(weights, "Weight3");
			AddDoubleField(weights, "Weight4");
			AddBooleanField(weights, "IsActive");
			AddStringField(weights, "Scale", 50);
			AddDateTimeField(weights, "ActiveTime");
			AddDateTimeField(weights, "InactiveTime");

			DataTable port = CreateTable(Result, "Ports");
			AddIntField(port, "Port");
			AddStringField(port, "Host", 50);
			AddIntField(port, "Mode");
			AddIntField(port, "Baud");
			AddIntField(port, "DataBits");
			AddIntField(port, "Parity");
			AddBooleanField(port, "Ignore", false);

			DataTable Scale = CreateTable(Result, "Scales");
			AddStringField(Scale, "Name", 50);
			AddGuidField(Scale, "Port");
			AddIntField(Scale, "Model");

			DataTable trans = CreateTable(Result, "Transmits");
			AddStringField(trans, "Name", 50);
			AddGuidField(trans, "Port");
			AddStringField(trans, "Format", -1);
			AddIntField(trans, "Mode");
			AddIntField(trans, "Preamble");
			AddIntField(trans, "Postamble");
			AddIntField(trans, "Model");
			AddStringField(trans, "Scale", 50);
			AddIntField(trans, "Interval");

			DataTable interpreter = CreateTable(Result, "Interpreters");
			AddGuidField(interpreter, "Port");
			AddStringField(interpreter, "Name", 50);
			AddStringField(interpreter, "Preamble", 50);
			AddStringField(interpreter, "Postamble", 50);
			AddStringField(interpreter, "Format", -1);
			AddGuidField(interpreter, "Macro");

			return Result;
		}

		/// <summary>
		/// Every table built here starts with an Oid Guid column that is set as the primary key,
		/// and the table is added to the DataSet before it is returned.
		/// </summary>
		private static DataTable CreateTable(DataSet Schema, String TableName)
		{
			DataTable Result = new DataTable(TableName);
			DataColumn c = Result.Columns.Add("Oid", typeof(Guid));
			Result.PrimaryKey = new DataColumn[] { c };
			Schema.Tables.Add(Result);
			return Result;
		}
		private static void AddBooleanField(DataTable Table, String ColumnName)
		{
			Table.Columns.Add(ColumnName, typeof(Boolean));
		}

		private static void AddBooleanField(DataTable Table, String ColumnName, bool def)
		{
			DataColumn col = new DataColumn();
			col.ColumnName = ColumnName;
			col.DataType = typeof(Boolean);
			col.DefaultValue = false;
			Table.Columns.Add(col);
		}

		private static void AddDateTimeField(DataTable Table, String ColumnName)
		{
			Table.Columns.Add(ColumnName, typeof(DateTime));
		}

		private static void AddDoubleField(DataTable Table, String ColumnName)
		{
			Table.Columns.Add(ColumnName, typeof(Double));
		}

		private static void AddGuidField(DataTable Table, String ColumnName)
		{
			Table.Columns.Add(ColumnName, typeof(Guid));
		}

		private static void AddImageField(DataTable Table, String ColumnName)
		{
			Table.Columns.Add(ColumnName, typeof(byte[]));
		}

		private static void AddIntField(DataTable Table, String ColumnName)
		{
			Table.Columns.Add(ColumnName, typeof(Int32));
		}

		/// <summary>
		/// Size is passed straight to DataColumn.MaxLength, so -1 leaves the column unbounded.
		/// </summary>
		private static void AddStringField(DataTable Table, String ColumnName, Int32 Size)
		{
			DataColumn col = Table.Columns.Add(ColumnName, typeof(String));
			col.MaxLength = Size;
		}

		/// <summary>Create the application Repository</summary>
		private static void CreateRepository()
		{
			// Called once, from StartApplication's first-time branch.
			_Repository = new Repository();
		}
		/// <summary>Build the schema based on the application tables</summary>
		/// <returns>Returns the schema for the application tables</returns>
		private static DataSet BuildSchema()
		{
			// Holds three fixed tables plus one table per row of the application's Tables
			// definition. The Variables table here backs LoadValue and SaveValue.
			DataSet Result = new DataSet();


			DataTable seq = CreateTable(Result, "Sequences");
			AddStringField(seq, "Name", 50);
			AddIntField(seq, "Number");

			DataTable variables = CreateTable(Result, "Variables");
			AddStringField(variables, "Name", 50);
			AddStringField(variables, "Value", -1);

			DataTable schedule = CreateTable(Result, "Schedule");
			AddGuidField(schedule, "Report");
			AddDateTimeField(schedule, "Time");
			AddStringField(schedule, "SendTo", -1);
			AddBooleanField(schedule, "Enabled");

			// Needs Session to be open, because the definitions are read from the application
			// session while the result is applied to the repository's session.
			DataTable tables = Session.GetAllRecords("Tables");
			foreach (DataRow r in tables.Rows)
			{
				AddTableToSchema(r, Result);
			}
			return Result;
		}

		/// <summary>Add a table to the schema</summary>
		/// <param name="Source">Data Table containing column definitions</param>
		/// <param name="Schema">Schema which will contain the new table</param>
		private static void AddTableToSchema(DataRow Source, DataSet Schema)
		{
			// Creates a table with Oid as primary key and an IsActive flag, then adds one column
			// for each Columns row whose Table matches this definition's Oid. For a row with Name
			// "Gross", DataType 4, the table gets a Double column "Gross".
			String TableName = Source["Name"].ToString();
			Guid TableId = (Guid)Source["Oid"];
			DataTable data = new DataTable(TableName);
			Schema.Tables.Add(data);
			AddGuidField(data, "Oid");
			AddBooleanField(data, "IsActive");
			data.PrimaryKey = new DataColumn[] { data.Columns["Oid"] };
			DataTable columns = Session.GetRecords("SELECT * FROM [Columns] WHERE [Table]=@Param1", TableId);
			foreach (DataRow column in columns.Rows)
			{
				String ColumnName = column["Name"].ToString();
				Int32 DataType = Convert.ToInt32(column["DataType"]);
				// Convert.ToInt32 throws on DBNull, so a null DataType or MaxLength fails even for
				// non-string columns.
				Int32 MaxLength = Convert.ToInt32(column["MaxLength"]);

				switch (DataType)
				{
					case 0:
						AddStringField(data, ColumnName, MaxLength);
						break;
					case 1:
						AddGuidField(data, ColumnName);
						break;
					case 2:
						AddBooleanField(data, ColumnName);
						break;
					case 3:
						AddIntField(data, ColumnName);
						break;
					case 4:
						AddDoubleField(data, ColumnName);
						break;
					case 5:
						AddDateTimeField(data, ColumnName);
						break;
					case 6:
						AddImageField(data, ColumnName);
						break;
					default:
						// An unknown code throws out of BuildSchema. OpenDatabase catches it and
						// shows it, and then no repository schema update is made for any table.
						throw new Exception(String.Format("Unsupported type {0} for table {1}, column {2}", DataType, TableName, ColumnName));
				}
			}
		}
		/// <summary>Clone an application</summary>
		/// <param name="Name">Source application name</param>
		/// <param name="Clone">Destination application name</param>
		/// <returns>Returns true if successful</returns>
		public static bool CloneApplication(String Name, String Clone)
		{
			// if closing this app, need to close the Session, copy file then reopen it.
			try
			{
				// Clones by copying the .sdf file. File.Copy does not overwrite, so an existing
				// destination name makes it fail and return false.
				String Source = Path.Combine(ApplicationFolder, Path.ChangeExtension(Name, ".sdf"));
				String Destination = Path.Combine(ApplicationFolder, Path.ChangeExtension(Clone, ".sdf"));
				// For the open application, the session is closed before copying. The finally
				// block reopens it even if the copy throws.
				if (Name == _Name)
				{
					CloseApplication();
					try
					{
						File.Copy(Source, Destination);
					}
					finally
					{
						// CloseApplication clears _Session but keeps _Name, so this reopens the
						// same application.
						OpenApplication(_Name);
					}
				}
				else
				{
					File.Copy(Source, Destination);
				}
				return true;
			}
			catch (Exception ex)
			{
				ErrorDialog.ShowException(ex);
				return false;
			}
		}

		/// <summary>Close the current application</summary>
		public static void CloseApplication()
		{
			// Closes the repository first, then the session, turning KeepOpen off before Close.
			// OpenApplication also calls this when nothing is open yet, which is why Session is
			// checked for null. Repository itself must already exist.
			try
			{
				Repository.Close();
				if (Session != null)
				{
					Session.KeepOpen = false;
					Session.Close();
					Session.Dispose();
				}
			}
			catch (Exception ex)
			{
				ErrorDialog.ShowException(ex);
			}
			finally
			{
				// Runs even if closing failed, so Session is always null after this method.
				_Session = null;
			}
		}

		/// <summary>Create an empty sequence</summary>
		/// <param name="Name">Name of the new sequence</param>
		/// <returns>Returns true if successful</returns>
		public static Boolean CreateSequence(String Name)
		{
			try
			{
				if (Session == null)
				{
					return false;
				}
				// The new row gets a fresh Oid and only a name. This method does not check whether
				// the name already exists.
				Guid id = Guid.NewGuid();
				Session.ExecSQL("INSERT INTO [Sequences](Oid, Name) VALUES(@Param1, @Param2)", id, Name);
				return true;
			}
			catch (Exception ex)
			{
				ErrorDialog.ShowException( ex);
				return false;
			}
		}

		/// <summary>Delete an application</summary>
		/// <param name="Name">Application name</param>
		/// <returns>Returns true if successful</returns>
		public static bool DeleteApplication(String Name)
		{
			try
			{
				// Path.GetFileName strips any folder part, so "sub\Demo" resolves to "Demo.sdf"
				// inside ApplicationFolder. A missing file still counts as success.
				String Destination = Path.Combine(ApplicationFolder, Path.GetFileName(Path.ChangeExtension(Name, ".sdf")));
				if (File.Exists(Destination))
				{
					File.Delete(Destination);
				}
				return true;
			}
			catch (Exception ex)
			{
				ErrorDialog.ShowException( ex);
				return false;
			}
		}

		/// <summary>Delete a sequence</summary>
		/// <param name="Name">Sequence name</param>
		/// <returns>Returns true if successful</returns>
		public static Boolean DeleteSequence(String Name)
		{
			try
			{
				if (Session == null)
				{
					return false;
				}
				// Returns false when no session is open or no sequence has this name.
				DataRow s = Session.FindRecord("Sequences", "Name", Name);
				if (s == null)
				{
					return false;
				}
				Guid id = (Guid)s["Oid"];
				// Steps are deleted before their sequence so none are left pointing at a missing
				// Oid.
				Session.ExecSQL("DELETE FROM [Steps] WHERE [Sequence]=@Param1", id);
				Session.ExecSQL("DELETE FROM [Sequences] WHERE [Oid]=@Param1", id);
				return true;
			}
			catch (Exception ex)
			{
				ErrorDialog.ShowException(ex);
				return false;
			}
		}

		/// <summary>Get the list of applications in the Databases folder</summary>
		/// <returns>Returns the list of applications</returns>
		public static String[] GetApplications()
		{
			// Returns full paths. The nested passes sort them case-insensitively by swapping
			// neighbours that are out of order, so ["b.sdf", "A.sdf"] becomes ["A.sdf", "b.sdf"].
			// With zero or one file, Length - 2 is negative and neither loop runs.
			String[] Result = Directory.GetFiles(ApplicationFolder, "*.sdf");

			for (int outer = 0; outer <= Result.Length - 2; outer++)
			{
				for (int inner = 0; inner <= Result.Length - 2; inner++)
				{
					if (string.Compare(Result[inner], Result[inner + 1], true) > 0)
					{
						String a = Result[inner + 1];
						Result[inner + 1] = Result[inner];
						Result[inner] = a;
					}
				}
			}
			return Result;
		}

		/// <summary>Open the specified application</summary>
		/// <param name="Name">Application name</param>
		/// <returns>Returns true if successful</returns>
		public static bool OpenApplication(String Name)
		{
			try
			{
				// Any previous application is closed first. _Name is set before opening, so it
				// holds the new name even if opening fails.
				CloseApplication();
				_Name = Name;
				String Catalog = Path.Combine(ApplicationFolder, Path.GetFileName(Path.ChangeExtension(Name, ".sdf")));
				_Session = new Session();
				Session.Provider = Session.Providers.SQLCe;
				Session.Catalog = Catalog;
				Session.KeepOpen = true;
				Session.Open();

				////		Create definition tables from schema
				DataSet Schema = CreateApplicationSchema();
				// Definition tables are created or updated on every open, so an older file gains
				// any columns added to CreateApplicationSchema.
				Session.CreateUpdateSchema(Schema);

				/////  Open repository
				OpenDatabase();

				return true;
			}
			catch (Exception ex)
			{
				ErrorDialog.ShowException(ex);
				return false;
			}

		}

		/// <summary>Open Table Repository</summary>
		private static void OpenDatabase()
		{
			try
			{
				Repository.Open();
				///	Check if we are using the business specific schema
				String dbname = LocalSettings.ReadString("Database", "Catalog", Path.ChangeExtension(AppPicker.StartApplication, ".sdf"));
				if (!dbname.EndsWith("_XAF"))
				{
					///	Built schema from tables defined in definition tables
					DataSet Schema = BuildSchema();
					// BuildSchema always adds its three fixed tables, so this count is never zero
					// when the build succeeds.
					if (Schema.Tables.Count > 0)
					{
						Repository.session.CreateUpdateSchema(Schema);
					}
				}
			}
			catch (Exception ex)
			{
				ErrorDialog.ShowException(ex);
			}

		}
		/// <summary>Rename an application</summary>
		/// <param name="Source">Application source name</param>
		/// <param name="Destination">Application new name</param>
		/// <returns>Returns true if successful</returns>
		public static bool RenameApplication(String Source, String Destination)
		{
			try
			{
				// A missing source returns false without a dialog. File.Move throws when the
				// destination exists, and the catch then reports it and returns false.
				String SourceName = Path.Combine(ApplicationFolder, Path.GetFileName(Path.ChangeExtension(Source, ".sdf")));
				String DestinationName = Path.Combine(ApplicationFolder, Path.GetFileName(Path.ChangeExtension(Destination, ".sdf")));
				if (File.Exists(SourceName))
				{
					File.Move(SourceName, DestinationName);
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				ErrorDialog.ShowException(ex);
				return false;
			}
		}

		/// <summary>Start the application</summary>
		/// <param name="Name">Application name</param>
		public static void StartApplication(String Name)
		{
			// One-time setup runs in this order: Initialize registers the admin entries, then
			// CreateRepository makes the repository that OpenApplication needs.
			if (!IsInitialized)
			{
				Initialize();
				CreateRepository();
			}
			CreateApplicationFolder();
			// The scale, transmit and schedule services start only when the application opened.
			if (OpenApplication(Name))
			{
				ScaleManager.Start();
				Transmitter.Start();
				Scheduler.Start();
			}
		}

		/// <summary>Stop the application</summary>
		public static void StopApplicatiion()
		{
			// Stops the services started by StartApplication. The session and repository stay
			// open.
			ScaleManager.Stop();
			Transmitter.Stop();
			Scheduler.Stop();
		}

		/// <summary>Execute a sequence</summary>
		/// <param name="Name">Name of sequence to execute</param>
		public static void ExecuteSequence(String Name)
		{
			// Unlike the admin items, this does not clear variables, so values set by earlier
			// sequences stay visible.
			Sequence s = new Sequence();
			s.Execute(Name);
		}

		/// <summary>Execute a sequence</summary>
		/// <param name="Oid">Sequence ID</param>
		public static void ExecuteSequence(Guid Oid)
		{
			Sequence s = new Sequence();
			s.Execute(Oid);
		}

		/// <summary>Load a saved variable</summary>
		/// <param name="Variable">Name of variable to load</param>
		/// <returns>Returns the stored value</returns>
		public static Object LoadValue(String Variable)
		{
			if (string.IsNullOrEmpty(Variable))
			{
				return null;
			}
			// Looks the name up as given, not upper-cased. A stored null Value comes back as
			// DBNull.Value rather than null.
			DataRow r = Repository.session.FindRecord("Variables", "Name", Variable);
			if (r == null)
			{
				return null;
			}
			return r["Value"];
		}

		/// <summary>Save a variable</summary>
		/// <param name="Variable">Name of variable to save</param>
		public static void SaveValue(String Variable)
		{
			// GetValue falls back to LoadValue, so a name with no in-memory value rewrites its
			// stored value. A name found nowhere returns null and nothing is saved.
			Object Value = GetValue(Variable);
			if (Value == null)
			{
				return;
			}
			Trace.WriteLine(String.Format("Save variable '{0}'", Variable));
			DataRow r = Repository.session.FindRecord("Variables", "Name", Variable);
			if (r == null)
			{
				// Values are stored as text via ToString, so 12.5 becomes "12.5" and LoadValue
				// later returns a string. DBNull.Value is not null and saves as an empty string.
				Repository.session.ExecSQL("INSERT INTO [Variables] ([Oid],[Name],[Value]) VALUES (@Param1,@Param2,@Param3)", Guid.NewGuid(), Variable, Value.ToString());
				return;
			}
			Repository.session.ExecSQL("UPDATE [Variables] SET [Value]=@Param1 WHERE [Oid]=@Param2", Value.ToString(), r["Oid"]);
		}

		/// <summary>Get the value of a variable</summary>
		/// <param name="Name">Name of variable</param>
		/// <returns>Returns the variable value</returns>
		public static Object GetValue(String Name)
		{
			if (string.IsNullOrEmpty(Name))
			{
				return null;
			}
			// Upper-casing makes "Gross" and "GROSS" the same variable.
			String key = Name.ToUpper();
			if (Variables.ContainsKey(key))
			{
				return Variables[key];
			}

			// We may be referencing a table column
			if (key.IndexOf('.') > 0)
			{
				String[] words = key.Split(new char[] { '.' });
				if (words.Length == 2)
				{
					if (Variables.ContainsKey(words[0]))
					{
						DataRow r = (DataRow)Variables[words[0]];
						if (r.Table.Columns.IndexOf(words[1]) >= 0)
						{
							if (r.IsNull(words[1]))
							{
								// A null column yields DBNull.Value rather than null, so SaveValue
								// still treats it as a value.
								return DBNull.Value;
							}
							return r[words[1]];
						}
					}
				}
			}
			// The original-case name is passed on, and LoadValue looks it up without upper-casing.
			return LoadValue(Name);
		}

		/// <summary>Set a variable value</summary>
		/// <param name="Name">Name of variable to set</param>
		/// <param name="Value">Value to assign</param>
		public static void SetValue(String Name, Object Value)
		{
			// An empty name is rejected, but a null value is allowed. A variable set to null then
			// reads back as null from memory, and SaveValue skips it.
			if (string.IsNullOrEmpty(Name))
			{
				throw new Exception("Variable name not specified");
			}

			if (Value == null)
			{
				Trace.WriteLine(String.Format("*{0}=NULL", Name));
			}
			else
			{
				Trace.WriteLine(String.Format("*{0}={1}", Name, Value.ToString()));
			}
			String key = Name.ToUpper();
			if (Variables.ContainsKey(key))
			{
				Variables[key] = Value;
			}
			else
			{
				Variables.Add(key, Value);
			}
		}

		/// <summary>Clear all the variables</summary>
		public static void ClearVariables()
		{
			// Clears memory only. Rows in the persisted Variables table remain, and GetValue still
			// finds them through LoadValue.
			Variables.Clear();
		}

		#endregion

		#endregion
	}
}
