using System;
using System.Windows.Forms;
using System.Data;
using SeltaTro.Forms;
using SeltaTro.Controls;
using SeltaTro.Template.Forms;
using SeltaTro.Template.Application;
using SeltaTro.Template.Code;

namespace SeltaTro.Template.Admin
{
    public partial class StepEditor : PopupPanel
    {
        /// <summary>
        /// Action code of the panel being shown. Only RefreshPanel sets it, and the four Option
        /// click handlers switch on it, so every code that RefreshPanel lays out also needs a
        /// matching case in those handlers.
        /// </summary>
        int SelectedAction = 0;
        /// <summary>
        /// The MACRO_COMPARE step stores the position in this array in the "Value" column, not the
        /// operator text. Reordering or inserting entries changes the meaning of every saved
        /// compare step.
        /// </summary>
        string[] Comparisons = { "==", "<", "<=", ">", ">=", "!=" };

        public StepEditor()
        {
            InitializeComponent();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            try
            {
                if (Step == null)
                {
                    ErrorDialog.ShowError("Step mising");
                    return;
                }
                string Temp = button3.Text;
                // Cancel leaves the caption unchanged. Any other dialog result is taken as accept.
                if (frmDialog.Instance.GetStringValue("Caption", ref Temp) == DialogResult.Cancel)
                    return;
                button3.Text = Temp;
                Step["Caption"] = Temp;
            }
            catch (Exception exp)
            {
                ErrorDialog.ShowException(exp);
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            try
            {
                if (Step == null)
                {
                    ErrorDialog.ShowError("Step mising");
                    return;
                }
                string Temp = button2.Text;
                if (frmDialog.Instance.GetStringValue("Variable Name", ref Temp) == DialogResult.Cancel)
                    return;
                button2.Text = Temp;
                Step["Variable"] = Temp;
                // A step without a caption takes the variable name as its caption, both in the row
                // and on the button.
                if (String.IsNullOrEmpty(button3.Text))
                {
                    Step["Caption"] = Temp;
                    button3.Text = Temp;
                }
            }
            catch (Exception exp)
            {
                ErrorDialog.ShowException(exp);
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                if (Step == null)
                {
                    ErrorDialog.ShowError("Step mising");
                    return;
                }
                // Empty or non-numeric step text throws here, and the catch below reports it
                // before any dialog is shown.
                double Temp = Convert.ToDouble(button1.Text);
                if (frmDialog.Instance.GetNumericValue("Step Number", ref Temp) == DialogResult.Cancel)
                    return;
                button1.Text = Temp.ToString();
                Caption = String.Format("Step {0}", Temp);
                // The value is stored as a double. The column type decides whether it is kept as
                // typed or converted.
                Step["StepId"] = Temp;
            }
            catch (Exception exp)
            {
                ErrorDialog.ShowException(exp);
            }
        }

        /// <summary>
        /// Copies the row's values onto the buttons. With no Step, the controls keep whatever they
        /// showed before.
        /// </summary>
        private void StepEditor_OnShown()
        {
            try
            {
                if (Step == null)
                    return;
                button1.Text = Step["StepId"].ToString();
                Caption = String.Format("Step {0}", button1.Text);
                if (Step.IsNull("Variable"))
                    button2.Text = String.Empty;
                else
                    button2.Text = Step["Variable"].ToString();
                if (Step.IsNull("Caption"))
                    button3.Text = String.Empty;
                else
                    button3.Text = Step["Caption"].ToString();
                // A step with no stored action is shown with the layout for code 24, but nothing
                // is written to "Action" until an action is picked.
                if (Step.IsNull("Action"))
                    RefreshPanel(24);
                else
                    RefreshPanel(Convert.ToInt32(Step["Action"]));
            }
            catch (Exception exp)
            {
                ErrorDialog.ShowException(exp);
            }
        }

        private void imageBox1_Click(object sender, EventArgs e)
        {
            try
            {
                int Category = ChooseCategory();
                if (Category < 0)
                    return;
                int Action = ChooseAction(Category);
                if (Action < 0)
                    return;
                // The panel is laid out before the code is stored. If RefreshPanel throws, for
                // example on a compare step with a bad index, "Action" keeps its old value.
                RefreshPanel(Action);
                Step["Action"] = Action;
            }
            catch (Exception exp)
            {
                ErrorDialog.ShowException(exp);
            }
        }
        /// <summary>
        /// Offers the action categories. Rows are listed alphabetically by caption, while each
        /// value is the category number that ChooseAction switches on. Returns -1 when the gallery
        /// is dismissed.
        /// </summary>
        private int ChooseCategory()
        {
            using (DataTable Table = new DataTable())
            {
                Table.Columns.Add("Caption", typeof(string));
                Table.Columns.Add("Value", typeof(int));
                Table.Rows.Add("Config", 5);
                Table.Rows.Add("Flow", 4);
                Table.Rows.Add("I/O", 2);
                Table.Rows.Add("Math", 6);
                Table.Rows.Add("Prompts", 0);
                Table.Rows.Add("Scales", 3);
                Table.Rows.Add("Strings", 7);
                Table.Rows.Add("Vars", 1);
                object Selection = frmDialog.Instance.ShowGallery(Table, "Category", "Caption", "Value");
                if (Selection != null)
                    return Convert.ToInt32(Selection);
            }
            return -1;
        }
        /// <summary>
        /// Offers the actions of one category and returns the chosen action code, or -1 on cancel
        /// or an unknown category. The codes must match the cases in RefreshPanel and the Option
        /// click handlers, or the panel shows no parameters for the chosen action.
        /// </summary>
        private int ChooseAction(int Category)
        {
            using (DataTable Table = new DataTable())
            {
                Table.Columns.Add("Caption", typeof(string));
                Table.Columns.Add("Value", typeof(int));
                switch (Category)
                {
                    case 0:
                        Table.Rows.Add("Alpha Kb", 0);
                        Table.Rows.Add("Confirmation", 12);
                        Table.Rows.Add("Dialog", 34);
                        Table.Rows.Add("Dynamic Gallery", 4);
                        Table.Rows.Add("Gallery", 2);
                        Table.Rows.Add("Hide Idle Message", 56);
                        Table.Rows.Add("Menu", 57);
                        Table.Rows.Add("Number Kb", 1);
                        Table.Rows.Add("Pick List", 3);
                        Table.Rows.Add("Show Idle Message", 55);
                        break;
                    case 1:
                        Table.Rows.Add("Assign", 6);
                        Table.Rows.Add("Clear", 5);
                        Table.Rows.Add("Get Next Id", 42);
                        Table.Rows.Add("Is Set", 7);
                        Table.Rows.Add("Load", 8);
                        Table.Rows.Add("Lookup", 22);
                        Table.Rows.Add("Lookup Row", 23);
                        Table.Rows.Add("Save", 9);
                        Table.Rows.Add("Set Next Id", 43);
                        break;
                    case 2:
                        Table.Rows.Add("Activate Setpoint", 63);
                        Table.Rows.Add("Deactivate Setpoint", 64);
                        Table.Rows.Add("Disable Tx", 69);
                        Table.Rows.Add("Enable Tx", 68);
                        Table.Rows.Add("Green Light", 46);
                        Table.Rows.Add("Hide Weight", 70);
                        Table.Rows.Add("Is Active", 14);
                        Table.Rows.Add("Print", 47);
                        Table.Rows.Add("Red Light", 45);
                        Table.Rows.Add("Send Mail", 62);
                        Table.Rows.Add("Send Tx", 44);
                        Table.Rows.Add("Set Output", 13);
                        Table.Rows.Add("Show Weight", 71);
                        Table.Rows.Add("Update Active", 66);
                        Table.Rows.Add("Update Inactive", 67);
                        break;
                    case 3:
                        Table.Rows.Add("Auto Tare", 19);
                        Table.Rows.Add("Get Gross", 15);
                        Table.Rows.Add("Hires Net", 18);
                        Table.Rows.Add("Is Stable", 61);
                        Table.Rows.Add("Manual Tare", 20);
                        Table.Rows.Add("Get Net", 17);
                        Table.Rows.Add("Get Tare", 16);
                        Table.Rows.Add("Zero Scale", 21);
                        break;
                    case 4:
                        Table.Rows.Add("Abort", 24);
                        Table.Rows.Add("Gosub", 26);
                        Table.Rows.Add("Goto", 25);
                        Table.Rows.Add("Goto Line", 60);
                        Table.Rows.Add("Return", 48);
                        break;
                    case 5:
                        Table.Rows.Add("Disable Item", 52);
                        Table.Rows.Add("Enable Item", 51);
                        break;
                    case 6:
                        Table.Rows.Add("Abs", 35);
                        Table.Rows.Add("Add", 36);
                        Table.Rows.Add("Compare", 40);
                        Table.Rows.Add("Divide", 37);
                        Table.Rows.Add("Max", 54);
                        Table.Rows.Add("Min", 53);
                        Table.Rows.Add("Multiply", 38);
                        Table.Rows.Add("Round", 58);
                        Table.Rows.Add("Subtract", 39);
                        Table.Rows.Add("Elapsed Time", 65);
                        break;
                    case 7:
                        Table.Rows.Add("Length", 50);
                        Table.Rows.Add("Substring", 49);
                        Table.Rows.Add("Format", 59);
                        break;
                    default:
                        ErrorDialog.ShowError("Not implemented");
                        return -1;
                }
                object Selection = frmDialog.Instance.ShowGallery(Table, "Category", "Caption", "Value");
                if (Selection != null)
                    return Convert.ToInt32(Selection);
            }
            return -1;
        }
        /// <summary>
        /// Shows one column of the step on a button. "OnFail", "OnSuccess" and "Table" hold record
        /// ids, and the button shows the "Name" of the referenced record instead. An id with no
        /// matching record, such as Guid.Empty, shows as empty text.
        /// </summary>
        private void UpdateButton(Button Option, string ColumnName)
        {
            if (Option == null)
                return;
            if (Step == null || String.IsNullOrEmpty(ColumnName) || Step.IsNull(ColumnName))
            {
                Option.Text = String.Empty;
                return;
            }
            switch (ColumnName)
            {
                case "OnFail":
                case "OnSuccess":
                    if(Step.IsNull(ColumnName))
                    {
                        Option.Text = String.Empty;
                        return;
                    }
                    // A direct cast, so a column holding anything other than a Guid throws here,
                    // and the click or show handler that called this reports it.
                    Guid StepsId = (Guid)Step[ColumnName];
                    DataRow Steps = ZendaliaApplication.Session.FindRecord("Sequences","Oid",StepsId);
                    if (Steps == null)
                    {
                        Option.Text = String.Empty;
                        return;
                    }
                    Option.Text = Steps["Name"].ToString();
                    break;
                case "Table":
                    if(Step.IsNull(ColumnName))
                    {
                        Option.Text = String.Empty;
                        return;
                    }
                    Guid TableId = (Guid)Step[ColumnName];
                    DataRow Table = ZendaliaApplication.Session.FindRecord("Tables","Oid",TableId);
                    if (Table == null)
                    {
                        Option.Text = String.Empty;
                        return;
                    }
                    Option.Text = Table["Name"].ToString();
                    break;
                default:
                    if(Step.IsNull(ColumnName))
                    {
                        Option.Text = String.Empty;
                        return;
                    }
                    Option.Text = Step[ColumnName].ToString();
                    break;
            }
        }
        /// <summary>
        /// Unlike UpdateButton, this does not check Step for null and does not resolve ids to
        /// names.
        /// </summary>
        private void ShowCaption(Button Option,string ColumnName)
        {
            if (Step.IsNull(ColumnName))
            {
                Option.Text = String.Empty;
                return;
            }
            Option.Text = Step[ColumnName].ToString();
        }
        /// <summary>
        /// The current value is passed as the initial filter. Cancelling clears the column to an
        /// empty string rather than keeping the old template.
        /// </summary>
        private void ChooseTemplate(Button Option, string ColumnName)
        {
            string Filter = String.Empty;
            if(!Step.IsNull(ColumnName))
                Filter = Step[ColumnName].ToString();
            DataRow Template = TemplateManager.ChooseTemplate(Filter);
            if (Template == null)
            {
                Step[ColumnName] = String.Empty;
                Option.Text = String.Empty;
            }
            else
            {
                Step[ColumnName] = Template["Name"];
                Option.Text = Template["Name"].ToString();
            }
        }
        /// <summary>
        /// Lays out the parameter area for one action. Labels are cleared first, and at the end
        /// each button's visibility follows its label, so a button appears only when its label is
        /// set in the case below. Button text is not cleared, so a case that sets a label without
        /// setting its button text shows whatever text the button had before.
        /// </summary>
        private void RefreshPanel(int Action)
        {
            SelectedAction = Action;
            Caption = Actions.GetCaption(Action);
            lblOption1.Text = String.Empty;
            lblOption2.Text = String.Empty;
            lblOption3.Text = String.Empty;
            lblOption4.Text = String.Empty;
            switch (Action)
            {
                case 0:
                case 1:
                    lblOption1.Text = "Table";
                    lblOption2.Text = "Field";
                    lblOption3.Text = "Filter";
                    lblOption4.Text = "On Fail";
                    UpdateButton(Option1, "Table");
                    UpdateButton(Option2, "ValueMember");
                    UpdateButton(Option3, "Filter");
                    // Fixed text, because this button opens the sub-sequence editor rather than
                    // showing a stored value.
                    Option4.Text = "Steps";
                    break;
                case 62: //SEND_MAIL
                    lblOption1.Text = "Transmit";
                    lblOption2.Text = "Send To";
                    lblOption3.Text = "Subject";
                    UpdateButton(Option1, "Value");
                    UpdateButton(Option2, "Filter");
                    UpdateButton(Option3, "ValueMember");
                    break;
                case 63://ACTIVATE_SETPOINT
                case 64://DEACTIVATE_SETPOINT
                    lblOption1.Text = "Setpoint";
                    UpdateButton(Option1, "DisplayMember");
                    break;
                case 66://ACTIVE_SETPOINT
                case 67://INACTIVE_SETPOINT
                    lblOption1.Text = "Setpoint";
                    lblOption2.Text = "Weight 1";
                    lblOption3.Text = "Weight 2";
                    UpdateButton(Option1, "DisplayMember");
                    UpdateButton(Option2, "ValueMember");
                    UpdateButton(Option3, "Value");
                    break;
                case 15://GET_GROSS_FROM_SCALE:
                case 16://GET_TARE_FROM_SCALE:
                case 17://GET_NET_FROM_SCALE:
                case 18://GET_HIRES_NET_FROM_SCALE:
                case 19://AUTO_TARE
                case 20://MANUAL_TARE
                case 21://ZERO_SCALE
                    lblOption1.Text = "Scale Name";
                    UpdateButton(Option1, "Value");
                    break;
                case 12://CONFIRMATION
                    lblOption1.Text = "Variables";
                    Option1.Text = "Choose";
                    break;
                case 51://ENABLE_ITEM:
                case 52://DISABLE_ITEM:
                    lblOption1.Text = "Item";
                    UpdateButton(Option1, "Value");
                    break;
                case 2://GALLERY:
                case 3://PICK_LIST:
                case 4://DYNAMIC_GALLERY:
                    lblOption1.Text = "Table";
                    lblOption2.Text = "Display Column";
                    lblOption3.Text = "Filter";
                    lblOption4.Text = "Button Macro";
                    UpdateButton(Option1, "Table");
                    UpdateButton(Option2, "DisplayMember");
                    UpdateButton(Option3, "Filter");
                    UpdateButton(Option4, "OnSuccess");
                    break;
                case 65://COMPARE_TIMES
                    lblOption1.Text = "Time 1";
                    lblOption2.Text = "Time 2";
                    UpdateButton(Option1, "DisplayMember");
                    UpdateButton(Option2, "ValueMember");
                    break;
                case 42://GET_NEXT_ID
                case 43://SET_NEXT_ID
                    lblOption1.Text = "Name";
                    UpdateButton(Option1, "ValueMember");
                    break;
                case 25:    //GOTO
                case 26:    //GOSUB
                    lblOption1.Text = "Macro";
                    UpdateButton(Option1, "OnSuccess");
                    break;
                case 60://GOTO_LINE
                    lblOption1.Text = "Line Number";
                    UpdateButton(Option1, "Value");
                    break;
                case 33:
                    lblOption1.Text = "Comparison";
                    lblOption2.Text = "Value";
                    lblOption3.Text = "On True";
                    lblOption4.Text = "On False";
                    break;
                case 14: //IS_ACTIVE
                    lblOption1.Text = "Input";
                    lblOption3.Text = "On True";
                    lblOption4.Text = "On False";
                    UpdateButton(Option1, "DisplayMember");
                    Option3.Text = "Steps";
                    Option4.Text = "Steps";
                    break;
                case 7: //IS_SET
                    lblOption3.Text = "On True";
                    lblOption4.Text = "On False";
                    Option3.Text = "Steps";
                    Option4.Text = "Steps";
                    break;
                case 61://IS_STABLE
                    lblOption1.Text = "Scale Name";
                    lblOption3.Text = "On True";
                    lblOption4.Text = "On False";
                    Option3.Text = "Steps";
                    Option4.Text = "Steps";
                    UpdateButton(Option1, "Value");
                    break;
                case 22://LOOKUP
                    lblOption1.Text = "Table";
                    lblOption2.Text = "Key value";
                    lblOption3.Text = "Filter";
                    lblOption4.Text = "Column returned";
                    UpdateButton(Option1, "Table");
                    UpdateButton(Option2, "DisplayMember");
                    UpdateButton(Option3, "Filter");
                    UpdateButton(Option4, "ValueMember");
                    break;
                case 23://LOOKUP_ROW
                    lblOption1.Text = "Table";
                    lblOption2.Text = "Key value";
                    lblOption3.Text = "Filter";
                    UpdateButton(Option1, "Table");
                    UpdateButton(Option2, "DisplayMember");
                    UpdateButton(Option3, "Filter");
                    break;
                case 35://MACRO_ABS
                    lblOption1.Text = "Operand 1";
                    UpdateButton(Option1, "DisplayMember");
                    break;
                case 36://MACRO_ADD:
                case 37://MACRO_DIVIDE:
                case 38://MACRO_MULTIPLY:
                case 39://MACRO_SUBTRACT
                case 53://MACRO_MIN
                case 54://MACRO_MAX
                case 58://MACRO_ROUND
                    lblOption1.Text = "Operand 1";
                    lblOption2.Text = "Operand 2";
                    UpdateButton(Option1, "DisplayMember");
                    UpdateButton(Option2, "ValueMember");
                    break;
                case 40://MACRO_COMPARE
                    lblOption1.Text = "Comparison";
                    lblOption2.Text = "Value";
                    lblOption3.Text = "On True";
                    lblOption4.Text = "On False";
                    Option3.Text = "Steps";
                    Option4.Text = "Steps";
                    // A missing comparison is written back as 0, the first entry of Comparisons,
                    // so just showing the panel changes the row. A stored value outside 0 to 5
                    // throws IndexOutOfRangeException on the next line.
                    if (Step.IsNull("Value"))
                        Step["Value"] = 0;
                    int Index = Convert.ToInt32(Step["Value"]);
                    Option1.Text = Comparisons[Index];
                    UpdateButton(Option2, "ValueMember");
                    break;
                case 57://MENU
                    lblOption1.Text = "Items";
                    Option1.Text = "Edit";
                    break;
                case 34://MESSAGE_DIALOG
                    lblOption1.Text = "Message";
                    lblOption2.Text = "Buttons";
                    Option2.Text = "Edit Buttons";
                    UpdateButton(Option1, "Value");
                    break;
                case 47://PRINT
                case 59://FORMAT
                    lblOption1.Text = "Template";
                    UpdateButton(Option1, "Value");
                    break;
                case 10: //REPLACE_VALUE
                case 27: //REPLACE_BOOLEAN
                case 29: //REPLACE_CURRENCY
                case 31: //REPLACE_STRING
                    lblOption1.Text = "Key";
                    lblOption2.Text = "Name";
                    lblOption3.Text = "Value";
                    UpdateButton(Option1, "ValueMember");
                    UpdateButton(Option2, "DisplayMember");
                    UpdateButton(Option3, "Value");
                    break;
                case 44://SEND_TX
                case 68://ENABLE_TRANSMIT
                case 69://DISABLE_TRANSMIT
                    lblOption1.Text = "Transmit";
                    UpdateButton(Option1, "ValueMember");
                    break;
                case 13://SET_OUTPUT
                    lblOption1.Text = "Output";
                    lblOption2.Text = "State";
                    UpdateButton(Option1, "DisplayMember");
                    UpdateButton(Option2, "Value");
                    // SET_OUTPUT always has a state. An empty state becomes "ON" and is written to
                    // the row, which matches the toggle in Option2_Click.
                    if(String.IsNullOrEmpty(Option2.Text))
                    {
                        Option2.Text = "ON";
                        Step["Value"] = "ON";
                    }
                    break;
                case 6://MACRO_ASSIGN
                    lblOption1.Text = "Value";
                    UpdateButton(Option1, "Value");
                    break;
                case 55://SHOW_STATUS
                    lblOption1.Text = "Message";
                    UpdateButton(Option1, "Filter");
                    break;
                case 50://STRING_LENGTH
                    lblOption1.Text = "String";
                    UpdateButton(Option1, "Value");
                    break;
                case 49://SUB_STRING
                    lblOption1.Text = "String";
                    lblOption3.Text = "Start";
                    lblOption4.Text = "Length";
                    UpdateButton(Option1, "Value");
                    UpdateButton(Option3, "DisplayMember");
                    UpdateButton(Option4, "ValueMember");
                    break;
                case 11: //REPLACE_ID
                case 28: //REPLACE_DATE
                case 30: //REPLACE_NUMBER
                case 32: //REPLACE_ENUM
                    lblOption1.Text = "Key";
                    lblOption2.Text = "Name";
                    UpdateButton(Option1, "ValueMember");
                    UpdateButton(Option2, "DisplayMember");
                    break;
            }
            // Each label and its button are shown or hidden together, always keyed on the label
            // text.
            lblOption1.Visible = !String.IsNullOrEmpty(lblOption1.Text);
            lblOption2.Visible = !String.IsNullOrEmpty(lblOption2.Text);
            lblOption3.Visible = !String.IsNullOrEmpty(lblOption3.Text);
            lblOption4.Visible = !String.IsNullOrEmpty(lblOption4.Text);
            Option1.Visible = !String.IsNullOrEmpty(lblOption1.Text);
            Option2.Visible = !String.IsNullOrEmpty(lblOption2.Text);
            Option3.Visible = !String.IsNullOrEmpty(lblOption3.Text);
            Option4.Visible = !String.IsNullOrEmpty(lblOption4.Text);
        }
        /// <summary>
        /// Needs "Table" to be set first, because the column list comes from that table. A DBNull
        /// column turns into an empty string as the current choice, and whatever the chooser
        /// returns, including empty, is stored.
        /// </summary>
        public void ChooseColumn(Button Option,string ColumnName)
        {
            if(Step.IsNull("Table"))
            {
                ErrorDialog.ShowError("Please select a table first");
                return;
            }
            Guid TableId = (Guid)Step["Table"];
            Option.Text = ColumnManager.ChooseColumn(TableId,Step[ColumnName].ToString());
            Step[ColumnName] = Option.Text;
        }
        private void ChooseTable(Button Option)
        {
            DataRow Table = TableManager.ChooseTable(Option.Text);
            if (Table == null)
            {
                // Cancelling stores Guid.Empty, not DBNull. Later, UpdateButton shows this as
                // empty only because no table record has that id.
                Step["Table"] = Guid.Empty;
                Option.Text = String.Empty;
            }
            else
            {
                Step["Table"] = Table["Oid"];
                Option.Text = Table["Name"].ToString();
            }
        }
        private void ChooseSequence(Button Option,string ColumnName)
        {
            // No current sequence is passed, so the chooser opens with nothing preselected.
            // Cancelling stores Guid.Empty in the column.
            DataRow Sequence = SequenceManager.ChooseSequence(null);
            if (Sequence == null)
            {
                Step[ColumnName] = Guid.Empty;
                Option.Text = String.Empty;
            }
            else
            {
                Step[ColumnName] = Sequence["Oid"];
                Option.Text = Sequence["Name"].ToString();
            }
        }
        /// <summary>
        /// The column and the button change only when the dialog returns OK. Any other result
        /// leaves both as they were.
        /// </summary>
        private void EditText(Button Option,string ColumnName,string Caption)
        {
            string Temp = Option.Text;
            if (frmDialog.Instance.GetStringValue(Caption, ref Temp) == DialogResult.OK)
            {
                Option.Text = Temp;
                Step[ColumnName] = Temp;
            }
        }
        /// <summary>
        /// The button text is parsed with the current culture. Non-numeric text throws
        /// FormatException, which the calling click handler reports. Empty text starts the keypad
        /// at 0.
        /// </summary>
        private void EditValue(Button Option,string Caption,string ColumnName)
        {
            double Temp = 0;
            if(!String.IsNullOrEmpty(Option.Text))
                Temp = Convert.ToDouble(Option.Text);
            if(frmDialog.Instance.GetNumericValue(Caption,ref Temp)==DialogResult.OK)
            {
                Option.Text = Temp.ToString();
                Step[ColumnName] = Temp;
            }
        }
        /// <summary>
        /// Opens the sub-sequence behind a branch column. If the column is empty, a new row is
        /// inserted into Sequences straight away and its id is stored in the step, so the sequence
        /// exists in the database even if the step itself is never saved.
        /// </summary>
        private void EditSteps(string ColumnName)
        {
            Guid StepsId;
            if (Step.IsNull(ColumnName))
            {
                StepsId = Guid.NewGuid();
                // The insert sets only Oid, so the new sequence has no name until it is edited
                // elsewhere. Until then, UpdateButton shows the branch button as empty.
                ZendaliaApplication.Session.ExecSQL("INSERT INTO [Sequences] (Oid) VALUES (@Param1)",StepsId);
                Step[ColumnName] = StepsId;
            }
            else
                StepsId = (Guid)Step[ColumnName];
            // ShowPanel is used modally here, and the using block disposes the manager once the
            // sub-sequence editor closes.
            using (StepManager Steps = new StepManager())
            {
                Steps.SequenceId = StepsId;
                Steps.Caption = "Steps";
                PopupDlg.ShowPanel(Steps);
            }
        }
        public void ChooseMathComparison()
        {
            using (DataTable Table = new DataTable("Items"))
            {
                Table.Columns.Add("Caption", typeof(string));
                Table.Columns.Add("Value", typeof(int));
                // Each row's value is the array position, which is what gets stored in "Value".
                for(int Index=0;Index<Comparisons.Length;Index++)
                {
                    Table.Rows.Add(Comparisons[Index],Index);
                }
                object Selection = frmDialog.Instance.ShowGallery(Table, "Comparison", "Caption", "Value");
                if (Selection == null)
                    return;
                int Value = Convert.ToInt32(Selection);
                Step["Value"] = Value;
                // Selection comes from the gallery built above, so Value is always a valid index
                // into Comparisons.
                Option1.Text = Comparisons[Value];
            }
        }
        /// <summary>
        /// Replaces all Items rows keyed by this step's "Oid" with the chosen columns. Only on OK
        /// are the old rows deleted and the new ones inserted with Index 0, 1, 2 and so on in
        /// selection order. A column with no entry in Captions uses its own name.
        /// </summary>
        private void ChooseColumns()
        {
            using (ColumnChooser Chooser = new ColumnChooser())
            {
                Guid StepOid = (Guid)Step["Oid"];
                Chooser.Step = StepOid;
                if (PopupDlg.ShowPanel(Chooser) == DialogResult.OK)
                {
                    // The delete runs before the inserts, so an exception part-way through leaves
                    // only the rows inserted so far.
                    ZendaliaApplication.Session.ExecSQL("DELETE FROM [Items] WHERE [Step]=@Param1",StepOid);
                    System.Collections.Generic.List<string> Selected = Chooser.Selected;
                    for (int Index = 0; Index < Selected.Count; Index++)
                    {
                        string SQL = "INSERT INTO [Items] ([Oid],[Step],[Index],[Caption],[Value]) VALUES (@Param1,@Param2,@Param3,@Param4,@Param5)";
                        string Caption = Selected[Index];
                        if (Chooser.Captions.ContainsKey(Selected[Index]))
                            Caption = Chooser.Captions[Selected[Index]];
                        ZendaliaApplication.Session.ExecSQL(SQL, Guid.NewGuid(), StepOid, Index, Selected[Index], Caption);
                    }
                }
            }
        }
        private void Option1_Click(object sender, EventArgs e)
        {
            try
            {
                // A local copy that hides the field. It is read once, so the switch uses the
                // action in effect when the click began.
                int SelectedAction = this.SelectedAction;
                switch (SelectedAction)
                {
                    case 0://ASK_ALPHA
                    case 1://ASK_NUMERIC
                    case 2://SELECT_FROM_LIST
                    case 3://SELECT_ON_BUTTON
                    case 4://DYNAMIC_GALLERY
                    case 22://LOOKUP
                    case 23://LOOKUP_ROW
                        ChooseTable(Option1);
                        break;
                    case 15:    //GET_GROSS_FROM_SCALE
                    case 16:    //GET_TARE_FROM_SCALE
                    case 17:    //GET_NET_FROM_SCALE
                    case 18:    //GET_HIRES_NET_FROM_SCALE
                    case 19:    //AUTO_TARE
                    case 20:    //MANUAL_TARE
                    case 21:    //ZERO_SCALE
                    case 61://IS_STABLE
                        // Scale names are free text stored in "Value", shared by every scale
                        // action and IS_STABLE.
                        EditText(Option1, "Value", "Scale Name");
                        break;
                    case 12://CONFIRMATION
                        ChooseColumns();
                        break;
                    case 51://ENABLE_ITEM:
                    case 52://DISABLE_ITEM:
                        EditValue(Option1, "Menu Item", "Value");
                        break;
                    case 65://COMPARE_TIMES
                        EditText(Option1, "DisplayMember", "Time 1");
                        break;
                    case 42://GET_NEXT_ID
                    case 43://SET_NEXT_ID
                        EditText(Option1, "ValueMember", "Name");
                        break;
                    case 14://IS_ACTIVE
                        EditValue(Option1, "Input", "DisplayMember");
                        break;
                    case 35://MACRO_ABS
                    case 36://MACRO_ADD:
                    case 37://MACRO_DIVIDE:
                    case 38://MACRO_MULTIPLY:
                    case 39://MACRO_SUBTRACT
                    case 53://MACRO_MIN
                    case 54://MACRO_MAX
                    case 58://MACRO_ROUND
                        EditText(Option1, "DisplayMember", "Operand 1");
                        break;
                    case 40://MACRO_COMPARE
                        ChooseMathComparison();
                        break;
                    case 47://PRINT
                    case 59://FORMAT
                    case 62://SEND_MAIL
                        ChooseTemplate(Option1, "Value");
                        break;
                    case 63://ACTIVATE_SETPOINT
                    case 64://DEACTIVATE_SETPOINT
                    case 66://ACTIVE_SETPOINT
                    case 67://INACTIVE_SETPOINT
                        // Setpoint numbers go through the numeric keypad and are stored as doubles
                        // in "DisplayMember".
                        EditValue(Option1, "Setpoint", "DisplayMember");
                        break;
                    case 13://SET_OUTPUT
                        EditValue(Option1, "Output", "DisplayMember");
                        break;
                    case 6://MACRO_ASSIGN
                        EditText(Option1, "Value", "Value");
                        break;
                    case 55://SHOW_STATUS
                        EditText(Option1, "Filter", "Message");
                        break;
                    case 49://SUB_STRING
                    case 50://STRING_LENGTH
                        EditText(Option1, "Value", "String");
                        break;
                    case 25://GOTO
                    case 26://GOSUB
                        // GOTO and GOSUB keep their target sequence id in "OnSuccess", which
                        // RefreshPanel resolves to a name.
                        ChooseSequence(Option1, "OnSuccess");
                        break;
                    case 60://GOTO_LINE
                        EditText(Option1, "Value", "Line Number");
                        break;
                    case 57://MENU
                        using (ButtonManager Manager = new ButtonManager())
                        {
                            Manager.Caption = "Items";
                            // The manager gets the same row, so items edited there apply directly
                            // to this step.
                            Manager.Step = Step;
                            PopupDlg.ShowPanel(Manager);
                        }
                        break;
                    case 34://MESSAGE_DIALOG
                        EditText(Option1, "Value", "Message");
                        break;
                    case 10: //REPLACE_VALUE
                    case 11: //REPLACE_ID
                    case 27: //REPLACE_BOOLEAN
                    case 28: //REPLACE_DATE
                    case 29: //REPLACE_CURRENCY
                    case 30: //REPLACE_NUMBER
                    case 31: //REPLACE_STRING
                    case 32: //REPLACE_ENUM
                        EditText(Option1, "ValueMember", "Key");
                        break;
                    case 44://SEND_TX
                    case 68://ENABLE_TRANSMIT
                    case 69://DISABLE_TRANSMIT
                        ChooseTransmit();
                        break;
                }
            }
            catch (Exception exp)
            {
                ErrorDialog.ShowException(exp);
            }
        }

        /// <summary>
        /// Unlike the other choosers, cancelling leaves "ValueMember" and the button unchanged. The
        /// transmit's name is stored, not its id.
        /// </summary>
        private void ChooseTransmit()
        {
            string Filter = String.Empty;
            if(!Step.IsNull("ValueMember"))
                Filter = Step["ValueMember"].ToString();
            DataRow Transmit = TransmitManager.ChooseTransmit(Filter);
            if(Transmit!=null)
            {
                Filter = Transmit["Name"].ToString();
                Step["ValueMember"] = Filter;
                Option1.Text = Filter;
            }
        }

        private void Option2_Click(object sender, EventArgs e)
        {
            try
            {
                int SelectedAction = this.SelectedAction;
                switch (SelectedAction)
                {
                    case 0://ASK_ALPHA
                    case 1://ASK_NUMERIC
                        EditText(Option2, "ValueMember", lblOption2.Text);
                        break;
                    case 2://SELECT_FROM_LIST
                    case 3://SELECT_ON_BUTTON
                    case 4://DYNAMIC_GALLERY
                    case 22://LOOKUP
                    case 23://LOOKUP_ROW
                        ChooseColumn(Option2, "DisplayMember");
                        break;
                    case 65://COMPARE_TIMES
                        EditText(Option2, "ValueMember", "Time 2");
                        break;
                    case 7://IS_SET
                        EditSteps("OnFail");
                        break;
                    case 35://MACRO_ABS
                    case 36://MACRO_ADD:
                    case 37://MACRO_DIVIDE:
                    case 38://MACRO_MULTIPLY:
                    case 39://MACRO_SUBTRACT
                    case 40://MACRO_COMPARE
                    case 53://MACRO_MIN
                    case 54://MACRO_MAX
                    case 58://MACRO_ROUND
                        EditText(Option2, "ValueMember", "Operand 2");
                        break;
                    case 34://MESSAGE_DIALOG
                        using (ButtonManager Manager = new ButtonManager())
                        {
                            Manager.Caption = "Buttons";
                            // The buttons are edited against the same row object this editor
                            // changes.
                            Manager.Step = Step;
                            PopupDlg.ShowPanel(Manager);
                        }
                        break;
                    case 10: //REPLACE_VALUE
                    case 11: //REPLACE_ID
                    case 27: //REPLACE_BOOLEAN
                    case 28: //REPLACE_DATE
                    case 29: //REPLACE_CURRENCY
                    case 30: //REPLACE_NUMBER
                    case 31: //REPLACE_STRING
                    case 32: //REPLACE_ENUM
                        EditText(Option2, "DisplayMember", "Name");
                        break;
                    case 62://SEND_MAIL
                        EditText(Option2, "Filter", "Send To");
                        break;
                    case 13://SET_OUTPUT
                        // Any text other than "OFF", including empty, switches to "OFF", so the
                        // state always flips between the two values.
                        if (Option2.Text == "OFF")
                        {
                            Option2.Text = "ON";
                            Step["Value"] = "ON";
                        }
                        else
                        {
                            Option2.Text = "OFF";
                            Step["Value"] = "OFF";
                        }
                        break;
                    case 66://ACTIVE_SETPOINT
                    case 67://INACTIVE_SETPOINT
                        EditText(Option2, "ValueMember", lblOption2.Text);
                        break;
                }
            }
            catch (Exception exp)
            {
                ErrorDialog.ShowException(exp);
            }
        }

        private void Option3_Click(object sender, EventArgs e)
        {
            try
            {
                switch (SelectedAction)
                {
                    case 0://ASK_ALPHA
                    case 1://ASK_NUMERIC
                    case 2://SELECT_FROM_LIST
                    case 3://SELECT_ON_BUTTON
                    case 4://DYNAMIC_GALLERY
                    case 22://LOOKUP
                    case 23://LOOKUP_ROW
                        EditText(Option3, "Filter", lblOption3.Text);
                        break;
                    case 62://SEND_MAIL
                        EditText(Option3, "ValueMember", lblOption3.Text);
                        break;
                    case 7://IS_SET
                    case 14://IS_ACTIVE
                    case 40://MACRO_COMPARE
                    case 61://IS_STABLE
                        EditSteps("OnSuccess");
                        break;
                    case 10://REPLACE_VALUE
                    case 11://REPLACE_ID
                    case 27://REPLACE_BOOLEAN
                    case 28://REPLACE_DATE
                    case 29://REPLACE_CURRENCY
                    case 30://REPLACE_NUMBER
                    case 31://REPLACE_STRING
                    case 32://REPLACE_ENUM
                        EditText(Option3, "Value", "Value");
                        break;
                    case 49://SUB_STRING
                        EditText(Option3, "DisplayMember","Start");
                        break;
                    case 66://ACTIVE_SETPOINT
                    case 67://INACTIVE_SETPOINT
                        EditText(Option3, "Value", lblOption3.Text);
                        break;
                }
            }
            catch (Exception exp)
            {
                ErrorDialog.ShowException(exp);
            }
        }

        private void Option4_Click(object sender, EventArgs e)
        {
            try
            {
                switch (SelectedAction)
                {
                    case 0://ASK_ALPHA
                    case 1://ASK_NUMERIC
                    case 7://IS_SET
                    case 14://IS_ACTIVE
                    case 40://MACRO_COMPARE
                    case 61://IS_STABLE
                        EditSteps("OnFail");
                        break;
                    case 2://SELECT_FROM_LIST
                    case 3://SELECT_ON_BUTTON
                    case 4://DYNAMIC_GALLERY
                        ChooseSequence(Option4, "OnSuccess");
                        break;
                    case 22://LOOKUP
                        ChooseColumn(Option4, "ValueMember");
                        break;
                    case 49://SUB_STRING
                        EditText(Option4, "ValueMember", "Length");
                        break;
                }
            }
            catch (Exception exp)
            {
                ErrorDialog.ShowException(exp);
            }
        }

        /// <summary>
        /// Every editor writes to the Step row as soon as its dialog closes, so there is nothing
        /// left to commit on save.
        /// </summary>
        private void StepEditor_OnSave()
        {
        }
    }
}
