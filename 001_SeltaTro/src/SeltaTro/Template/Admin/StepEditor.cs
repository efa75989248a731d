/*
 * Edits one step of a sequence, held in the DataRow Step, which the host must assign before the
 * panel is shown. OnShown copies StepId, Variable and Caption onto the three top buttons and calls
 * RefreshPanel with the stored Action. Clicking the image picks a category and then an action
 * through two galleries. RefreshPanel relabels the four option slots for that action, hides unused
 * slots and records SelectedAction. The four OptionN_Click handlers switch on SelectedAction to
 * pick which Step column to edit and which dialog or chooser to open, writing each value into Step
 * straight away; EditSteps and ChooseColumns also write to the database through ExecSQL.
 */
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
        /// Set only by RefreshPanel; it keeps 0 until then. Every OptionN_Click switches on it, so
        /// the option buttons act for whichever action the panel last showed, not for what
        /// Step["Action"] currently holds.
        /// </summary>
        int SelectedAction = 0;
        /// <summary>
        /// For Math_Comparison, Step["Value"] holds an index into this array rather than the
        /// operator text, so index 2 shows as "&lt;=" and 5 as "!=". Stored rows depend on this
        /// order, so reordering or inserting entries changes the meaning of existing steps.
        /// </summary>
        string[] Comparisons = { "==", "<", "<=", ">", ">=", "!=" };

        /// <summary>
        /// InitializeComponent also subscribes StepEditor_OnShown and StepEditor_OnSave; Step is
        /// still null here, so nothing is loaded until OnShown runs.
        /// </summary>
        public StepEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Edits the step's Caption column through a text dialog; the button text and the row are
        /// updated together so they stay in step.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            try
            {
                // Every top-button handler starts with this guard because they all write to Step;
                // without it the indexer would throw on null and only the generic exception dialog
                // would appear.
                if (Step == null)
                {
                    ErrorDialog.ShowError("Step mising");
                    return;
                }
                // Temp starts as the current button text so the dialog opens showing the existing
                // value; the dialog updates it through ref.
                string Temp = button3.Text;
                // Only Cancel aborts here; any other DialogResult falls through and writes Temp
                // back.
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

        /// <summary>
        /// Edits the Variable column. When the caption button is still blank, the caption is filled
        /// in from the variable name as well; for example, entering "Weight" with no caption sets
        /// both Variable and Caption to "Weight".
        /// </summary>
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
                // Tests the button text rather than Step["Caption"], so a caption that is blank on
                // screen is overwritten even if the row holds a value.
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

        /// <summary>
        /// Edits StepId through a numeric dialog and also retitles the panel, for example "Step 3"
        /// after entering 3.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                if (Step == null)
                {
                    ErrorDialog.ShowError("Step mising");
                    return;
                }
                // The button text must parse as a number; an empty or non-numeric text throws here
                // and is reported by the catch below, and no dialog opens.
                double Temp = Convert.ToDouble(button1.Text);
                if (frmDialog.Instance.GetNumericValue("Step Number", ref Temp) == DialogResult.Cancel)
                    return;
                button1.Text = Temp.ToString();
                Caption = String.Format("Step {0}", Temp);
                // StepId is written as a double, the type the numeric dialog returns.
                Step["StepId"] = Temp;
            }
            catch (Exception exp)
            {
                ErrorDialog.ShowException(exp);
            }
        }

        /// <summary>
        /// Runs when the panel is shown and copies the row into the controls; nullable columns
        /// become empty button text instead of failing.
        /// </summary>
        private void StepEditor_OnShown()
        {
            try
            {
                // With no Step the designer defaults stay on screen, and the option panel is not
                // refreshed.
                if (Step == null)
                    return;
                button1.Text = Step["StepId"].ToString();
                // RefreshPanel below sets Caption again to the action's caption, so this title is
                // replaced before the method returns.
                Caption = String.Format("Step {0}", button1.Text);
                if (Step.IsNull("Variable"))
                    button2.Text = String.Empty;
                else
                    button2.Text = Step["Variable"].ToString();
                if (Step.IsNull("Caption"))
                    button3.Text = String.Empty;
                else
                    button3.Text = Step["Caption"].ToString();
                // A null Action is shown as Abort, but only on screen; nothing is written to Step
                // until a user picks an action through the image.
                if (Step.IsNull("Action"))
                    RefreshPanel(Actions.Abort);
                else
                    RefreshPanel(Convert.ToInt32(Step["Action"]));
            }
            catch (Exception exp)
            {
                ErrorDialog.ShowException(exp);
            }
        }

        /// <summary>
        /// Two-step choice: ChooseCategory returns a category number, and ChooseAction lists the
        /// actions of that category. A negative result from either means the gallery returned
        /// nothing, and the step is left unchanged.
        /// </summary>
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
                // The panel is rebuilt before Action is stored. Other Step columns are not
                // cleared, so values entered for an earlier action show up under the new action's
                // labels wherever the same column is used.
                RefreshPanel(Action);
                Step["Action"] = Action;
            }
            catch (Exception exp)
            {
                ErrorDialog.ShowException(exp);
            }
        }
        /// <summary>
        /// Builds a gallery of categories, listed alphabetically by caption. The Value numbers are
        /// the case labels of ChooseAction's switch, so picking "Scales" returns 3 and opens the
        /// scale actions. Returns -1 when the gallery returns null.
        /// </summary>
        private int ChooseCategory()
        {
            using (DataTable Table = new DataTable())
            {
                Table.Columns.Add("Caption", typeof(string));
                Table.Columns.Add("Value", typeof(int));
                // The numbers here and the cases in ChooseAction must stay paired; changing one
                // without the other opens the wrong action list.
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
        /// Lists the actions of one category as Caption/Value rows, with Value taken from the
        /// Actions constants, and returns the chosen value, or -1 when nothing is chosen or the
        /// category is unknown.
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
                        Table.Rows.Add("Alpha Kb", Actions.AddAlpha);
                        Table.Rows.Add("Confirmation", Actions.Confirm);
                        Table.Rows.Add("Dialog", Actions.Message);
                        Table.Rows.Add("Dynamic Gallery", Actions.Fetch);
                        Table.Rows.Add("Gallery", Actions.Gallery);
                        Table.Rows.Add("Hide Idle Message", Actions.HideMessage);
                        Table.Rows.Add("Menu", Actions.MenuItems);
                        Table.Rows.Add("Number Kb", Actions.ManualEntry);
                        Table.Rows.Add("Pick List", Actions.Picklist);
                        Table.Rows.Add("Show Idle Message", Actions.ShowIdle);
                        break;
                    case 1:
                        Table.Rows.Add("Assign", Actions.Assign);
                        Table.Rows.Add("Clear", Actions.Clear);
                        Table.Rows.Add("Get Next Id", Actions.GetId);
                        Table.Rows.Add("Is Set", Actions.IfSet);
                        Table.Rows.Add("Load", Actions.Load);
                        Table.Rows.Add("Lookup", Actions.Lookup);
                        Table.Rows.Add("Lookup Row", Actions.LookupRow);
                        Table.Rows.Add("Save", Actions.Save);
                        Table.Rows.Add("Set Next Id", Actions.SetId);
                        break;
                    case 2:
                        Table.Rows.Add("Activate Setpoint", Actions.ActivateSetpoint);
                        Table.Rows.Add("Deactivate Setpoint", Actions.DeactivateSetpoint);
                        Table.Rows.Add("Disable Tx", Actions.DisableTransmission);
                        Table.Rows.Add("Enable Tx", Actions.EnableTransmission);
                        Table.Rows.Add("Green Light", Actions.GreenON);
                        Table.Rows.Add("Hide Weight", Actions.HideWeight);
                        Table.Rows.Add("Is Active", Actions.IfActive);
                        Table.Rows.Add("Print", Actions.Print);
                        Table.Rows.Add("Red Light", Actions.RedON);
                        Table.Rows.Add("Send Mail", Actions.SendMail);
                        Table.Rows.Add("Send Tx", Actions.Transmit);
                        Table.Rows.Add("Set Output", Actions.PowerOutput);
                        Table.Rows.Add("Show Weight", Actions.ShowWeight);
                        Table.Rows.Add("Update Active", Actions.UpdateActive);
                        Table.Rows.Add("Update Inactive", Actions.UpdateInactive);
                        break;
                    case 3:
                        Table.Rows.Add("Auto Tare", Actions.AutoTare);
                        Table.Rows.Add("Get Gross", Actions.Gross);
                        Table.Rows.Add("Hires Net", Actions.HiresNet);
                        Table.Rows.Add("Is Stable", Actions.IfStable);
                        Table.Rows.Add("Manual Tare", Actions.ManualTare);
                        Table.Rows.Add("Get Net", Actions.Net);
                        Table.Rows.Add("Get Tare", Actions.Tare);
                        Table.Rows.Add("Zero Scale", Actions.Zero);
                        break;
                    case 4:
                        Table.Rows.Add("Abort", Actions.Abort);
                        Table.Rows.Add("Gosub", Actions.Gosub);
                        Table.Rows.Add("Goto", Actions.Goto);
                        Table.Rows.Add("Goto Line", Actions.GotoLine);
                        Table.Rows.Add("Return", Actions.Return);
                        break;
                    case 5:
                        Table.Rows.Add("Disable Item", Actions.DisableMenuItem);
                        Table.Rows.Add("Enable Item", Actions.EnableMenuItem);
                        break;
                    case 6:
                        Table.Rows.Add("Abs", Actions.Math_Abs);
                        Table.Rows.Add("Add", Actions.Math_Add);
                        Table.Rows.Add("Compare", Actions.Math_Comparison);
                        Table.Rows.Add("Divide", Actions.Math_Divide);
                        Table.Rows.Add("Max", Actions.Math_Max);
                        Table.Rows.Add("Min", Actions.Math_Min);
                        Table.Rows.Add("Multiply", Actions.Math_Multiply);
                        Table.Rows.Add("Round", Actions.Math_Round);
                        Table.Rows.Add("Subtract", Actions.Math_Subtract);
                        Table.Rows.Add("Elapsed Time", Actions.ElapsedTime);
                        break;
                    case 7:
                        Table.Rows.Add("Length", Actions.StrLength);
                        Table.Rows.Add("Substring", Actions.Substring);
                        Table.Rows.Add("Format", Actions.FormatString);
                        break;
                    // ChooseCategory only produces 0 to 7, so this branch is reached only by other
                    // callers; it reports the error and returns -1 without opening a gallery.
                    default:
                        ErrorDialog.ShowError("Not implemented");
                        return -1;
                }
                // The gallery title "Category" is the same as in ChooseCategory, even though this
                // list holds actions.
                object Selection = frmDialog.Instance.ShowGallery(Table, "Category", "Caption", "Value");
                if (Selection != null)
                    return Convert.ToInt32(Selection);
            }
            return -1;
        }
        /// <summary>
        /// Shows the value of one Step column on a button. Sequence references (OnFail, OnSuccess)
        /// and Table hold Guids and are shown as the Name of the matching Sequences or Tables
        /// record; other columns are shown as their raw text. A null button is ignored.
        /// </summary>
        private void UpdateButton(Button Option, string ColumnName)
        {
            if (Option == null)
                return;
            // A null Step, a blank column name or a null cell all give an empty button, so
            // RefreshPanel can call this freely before any value exists.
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
                    // The cell must hold a Guid or the cast throws. When no Sequences record
                    // matches, for example for the Guid.Empty that ChooseSequence stores, the
                    // button is blanked instead of showing the id.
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
                    // Tables is searched by Oid, the same key that ChooseTable stores into
                    // Step["Table"].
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
        /// Copies a column's text onto a button, or an empty string when the cell is null; Step
        /// must not be null.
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
        /// Opens the template chooser filtered by the stored template name and stores the chosen
        /// template's Name, not an id, in the column.
        /// </summary>
        private void ChooseTemplate(Button Option, string ColumnName)
        {
            string Filter = String.Empty;
            if(!Step.IsNull(ColumnName))
                Filter = Step[ColumnName].ToString();
            DataRow Template = TemplateManager.ChooseTemplate(Filter);
            // When nothing is chosen the column is set to an empty string rather than DBNull, so
            // the previous template reference is removed, not kept.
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
        /// Rebuilds the option area for an action. It records SelectedAction, sets the panel
        /// caption, clears all four labels, fills labels and button texts in the switch, and then
        /// shows only the slots whose label ended up non-empty.
        /// </summary>
        private void RefreshPanel(int Action)
        {
            SelectedAction = Action;
            Caption = Actions.GetCaption(Action);
            // Clearing first matters because labels otherwise keep text from the previous action
            // and would show slots the new action does not use. Button texts are not cleared; a
            // stale one stays hidden only while its label is empty.
            lblOption1.Text = String.Empty;
            lblOption2.Text = String.Empty;
            lblOption3.Text = String.Empty;
            lblOption4.Text = String.Empty;
            switch (Action)
            {
                case Actions.AddAlpha:
                case Actions.ManualEntry:
                    lblOption1.Text = "Table";
                    lblOption2.Text = "Field";
                    lblOption3.Text = "Filter";
                    lblOption4.Text = "On Fail";
                    UpdateButton(Option1, "Table");
                    UpdateButton(Option2, "ValueMember");
                    UpdateButton(Option3, "Filter");
                    // A fixed text: clicking this slot opens the OnFail sequence through EditSteps
                    // and does not show the sequence name.
                    Option4.Text = "Steps";
                    break;
                // Slot 1 holds the template name in Value (picked through ChooseTemplate), slot 2
                // the recipient in Filter, and slot 3 the subject in ValueMember.
                case Actions.SendMail:
                    lblOption1.Text = "Transmit";
                    lblOption2.Text = "Send To";
                    lblOption3.Text = "Subject";
                    UpdateButton(Option1, "Value");
                    UpdateButton(Option2, "Filter");
                    UpdateButton(Option3, "ValueMember");
                    break;
                case Actions.ActivateSetpoint:
                case Actions.DeactivateSetpoint:
                    lblOption1.Text = "Setpoint";
                    UpdateButton(Option1, "DisplayMember");
                    break;
                case Actions.UpdateActive:
                case Actions.UpdateInactive:
                    lblOption1.Text = "Setpoint";
                    lblOption2.Text = "Weight 1";
                    lblOption3.Text = "Weight 2";
                    UpdateButton(Option1, "DisplayMember");
                    UpdateButton(Option2, "ValueMember");
                    UpdateButton(Option3, "Value");
                    break;
                case Actions.Gross:
                case Actions.Tare:
                case Actions.Net:
                case Actions.HiresNet:
                case Actions.AutoTare:
                case Actions.ManualTare:
                case Actions.Zero:
                    lblOption1.Text = "Scale Name";
                    UpdateButton(Option1, "Value");
                    break;
                // The button only opens ChooseColumns; the chosen variables live in the Items
                // table, not in a Step column, so there is no value to show.
                case Actions.Confirm:
                    lblOption1.Text = "Variables";
                    Option1.Text = "Choose";
                    break;
                case Actions.EnableMenuItem:
                case Actions.DisableMenuItem:
                    lblOption1.Text = "Item";
                    UpdateButton(Option1, "Value");
                    break;
                // OnSuccess holds a sequence Oid, which UpdateButton shows by name; Option4_Click
                // picks it with ChooseSequence.
                case Actions.Gallery:
                case Actions.Picklist:
                case Actions.Fetch:
                    lblOption1.Text = "Table";
                    lblOption2.Text = "Display Column";
                    lblOption3.Text = "Filter";
                    lblOption4.Text = "Button Macro";
                    UpdateButton(Option1, "Table");
                    UpdateButton(Option2, "DisplayMember");
                    UpdateButton(Option3, "Filter");
                    UpdateButton(Option4, "OnSuccess");
                    break;
                case Actions.ElapsedTime:
                    lblOption1.Text = "Time 1";
                    lblOption2.Text = "Time 2";
                    UpdateButton(Option1, "DisplayMember");
                    UpdateButton(Option2, "ValueMember");
                    break;
                case Actions.GetId:
                case Actions.SetId:
                    lblOption1.Text = "Name";
                    UpdateButton(Option1, "ValueMember");
                    break;
                case Actions.Goto:
                case Actions.Gosub:
                    lblOption1.Text = "Macro";
                    UpdateButton(Option1, "OnSuccess");
                    break;
                case Actions.GotoLine:
                    lblOption1.Text = "Line Number";
                    UpdateButton(Option1, "Value");
                    break;
                case 33:
                    lblOption1.Text = "Comparison";
                    lblOption2.Text = "Value";
                    lblOption3.Text = "On True";
                    lblOption4.Text = "On False";
                    break;
                case Actions.IfActive:
                    lblOption1.Text = "Input";
                    lblOption3.Text = "On True";
                    lblOption4.Text = "On False";
                    UpdateButton(Option1, "DisplayMember");
                    Option3.Text = "Steps";
                    Option4.Text = "Steps";
                    break;
                case Actions.IfSet:
                    lblOption3.Text = "On True";
                    lblOption4.Text = "On False";
                    Option3.Text = "Steps";
                    Option4.Text = "Steps";
                    break;
                case Actions.IfStable:
                    lblOption1.Text = "Scale Name";
                    lblOption3.Text = "On True";
                    lblOption4.Text = "On False";
                    Option3.Text = "Steps";
                    Option4.Text = "Steps";
                    UpdateButton(Option1, "Value");
                    break;
                case Actions.Lookup:
                    lblOption1.Text = "Table";
                    lblOption2.Text = "Key value";
                    lblOption3.Text = "Filter";
                    lblOption4.Text = "Column returned";
                    UpdateButton(Option1, "Table");
                    UpdateButton(Option2, "DisplayMember");
                    UpdateButton(Option3, "Filter");
                    UpdateButton(Option4, "ValueMember");
                    break;
                case Actions.LookupRow:
                    lblOption1.Text = "Table";
                    lblOption2.Text = "Key value";
                    lblOption3.Text = "Filter";
                    UpdateButton(Option1, "Table");
                    UpdateButton(Option2, "DisplayMember");
                    UpdateButton(Option3, "Filter");
                    break;
                case Actions.Math_Abs:
                    lblOption1.Text = "Operand 1";
                    UpdateButton(Option1, "DisplayMember");
                    break;
                case Actions.Math_Add:
                case Actions.Math_Divide:
                case Actions.Math_Multiply:
                case Actions.Math_Subtract:
                case Actions.Math_Min:
                case Actions.Math_Max:
                case Actions.Math_Round:
                    lblOption1.Text = "Operand 1";
                    lblOption2.Text = "Operand 2";
                    UpdateButton(Option1, "DisplayMember");
                    UpdateButton(Option2, "ValueMember");
                    break;
                // The true and false branches are sequences edited through EditSteps from slots 3
                // and 4; slot 1 shows the operator chosen by ChooseMathComparison.
                case Actions.Math_Comparison:
                    lblOption1.Text = "Comparison";
                    lblOption2.Text = "Value";
                    lblOption3.Text = "On True";
                    lblOption4.Text = "On False";
                    Option3.Text = "Steps";
                    Option4.Text = "Steps";
                    // A null Value is set to 0 in the row so that the index lookup below has a
                    // value; merely showing the panel therefore changes Step, and the step then
                    // shows "==".
                    if (Step.IsNull("Value"))
                        Step["Value"] = 0;
                    // The stored number is used directly as an index into Comparisons, so it has
                    // to stay between 0 and 5.
                    int Index = Convert.ToInt32(Step["Value"]);
                    Option1.Text = Comparisons[Index];
                    UpdateButton(Option2, "ValueMember");
                    break;
                case Actions.MenuItems:
                    lblOption1.Text = "Items";
                    Option1.Text = "Edit";
                    break;
                // Slot 1 holds the message text in Value; slot 2 opens ButtonManager on the whole
                // Step row, so its button carries a fixed label instead of a stored value.
                case Actions.Message:
                    lblOption1.Text = "Message";
                    lblOption2.Text = "Buttons";
                    Option2.Text = "Edit Buttons";
                    UpdateButton(Option1, "Value");
                    break;
                case Actions.Print:
                case Actions.FormatString:
                    lblOption1.Text = "Template";
                    UpdateButton(Option1, "Value");
                    break;
                case 10: //REPLACE_VALUE
                case 27: //REPLACE_BOOLEAN
                case 29: //REPLACE_CURRENCY
                case 31: //REPLACE_STRING
                    // Key, Name and Value map to the ValueMember, DisplayMember and Value columns,
                    // the same columns the Option1 to Option3 handlers edit for these cases.
                    lblOption1.Text = "Key";
                    lblOption2.Text = "Name";
                    lblOption3.Text = "Value";
                    UpdateButton(Option1, "ValueMember");
                    UpdateButton(Option2, "DisplayMember");
                    UpdateButton(Option3, "Value");
                    break;
                case Actions.Transmit:
                case Actions.EnableTransmission:
                case Actions.DisableTransmission:
                    lblOption1.Text = "Transmit";
                    UpdateButton(Option1, "ValueMember");
                    break;
                // Output number is in DisplayMember and the state text ("ON" or "OFF") is in
                // Value.
                case Actions.PowerOutput:
                    lblOption1.Text = "Output";
                    lblOption2.Text = "State";
                    UpdateButton(Option1, "DisplayMember");
                    UpdateButton(Option2, "Value");
                    // An empty state is replaced by "ON" and written back into the row, so after a
                    // refresh the step never keeps a blank state.
                    if(String.IsNullOrEmpty(Option2.Text))
                    {
                        Option2.Text = "ON";
                        Step["Value"] = "ON";
                    }
                    break;
                case Actions.Assign:
                    lblOption1.Text = "Value";
                    UpdateButton(Option1, "Value");
                    break;
                case Actions.ShowIdle:
                    lblOption1.Text = "Message";
                    UpdateButton(Option1, "Filter");
                    break;
                case Actions.StrLength:
                    lblOption1.Text = "String";
                    UpdateButton(Option1, "Value");
                    break;
                case Actions.Substring:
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
            // Each slot's visibility follows its label, including the buttons: Option1 is shown
            // only when lblOption1 has text. For IfSet, for example, only labels 3 and 4 are set,
            // so only the "On True" and "On False" slots are shown.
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
        /// Picks a column of the step's table and writes the result into the given column. A table
        /// must be chosen first, because the column chooser is keyed by the table's Guid.
        /// </summary>
        public void ChooseColumn(Button Option,string ColumnName)
        {
            if(Step.IsNull("Table"))
            {
                ErrorDialog.ShowError("Please select a table first");
                return;
            }
            Guid TableId = (Guid)Step["Table"];
            // A null cell gives an empty current value here, since DBNull converts to an empty
            // string. The chooser's result is always written back, even when empty.
            Option.Text = ColumnManager.ChooseColumn(TableId,Step[ColumnName].ToString());
            Step[ColumnName] = Option.Text;
        }
        /// <summary>
        /// Passes the current button text (the table's name) to the chooser. When nothing is
        /// chosen, Step["Table"] becomes Guid.Empty instead of staying at its old value.
        /// </summary>
        private void ChooseTable(Button Option)
        {
            DataRow Table = TableManager.ChooseTable(Option.Text);
            if (Table == null)
            {
                Step["Table"] = Guid.Empty;
                Option.Text = String.Empty;
            }
            else
            {
                // The table is stored by Oid and shown by Name, matching how UpdateButton resolves
                // the "Table" column.
                Step["Table"] = Table["Oid"];
                Option.Text = Table["Name"].ToString();
            }
        }
        /// <summary>
        /// Opens the sequence chooser with no filter and stores the chosen sequence's Oid; when
        /// nothing is chosen, Guid.Empty is stored and the button is blanked.
        /// </summary>
        private void ChooseSequence(Button Option,string ColumnName)
        {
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
        /// Generic text editor for one column: the row and the button change only when the dialog
        /// returns OK. Inside this method Caption is the parameter, not the panel's Caption
        /// property.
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
        /// The parameter order (Caption before ColumnName) differs from EditText, so calls such as
        /// EditValue(Option1, "Menu Item", "Value") write to the Value column.
        /// </summary>
        private void EditValue(Button Option,string Caption,string ColumnName)
        {
            double Temp = 0;
            // An empty button starts the dialog at 0; non-numeric text throws here and reaches the
            // caller's catch. The stored value is a double.
            if(!String.IsNullOrEmpty(Option.Text))
                Temp = Convert.ToDouble(Option.Text);
            if(frmDialog.Instance.GetNumericValue(Caption,ref Temp)==DialogResult.OK)
            {
                Option.Text = Temp.ToString();
                Step[ColumnName] = Temp;
            }
        }
        /// <summary>
        /// Opens the step list of the sequence referenced by ColumnName (OnSuccess or OnFail). When
        /// the reference is null, a new Sequences row is inserted in the database first and its Oid
        /// is stored in Step, so later clicks reopen the same sequence.
        /// </summary>
        private void EditSteps(string ColumnName)
        {
            Guid StepsId;
            if (Step.IsNull(ColumnName))
            {
                StepsId = Guid.NewGuid();
                // The INSERT runs at once through the session, independently of when the Step row
                // itself is saved.
                ZendaliaApplication.Session.ExecSQL("INSERT INTO [Sequences] (Oid) VALUES (@Param1)",StepsId);
                Step[ColumnName] = StepsId;
            }
            else
                StepsId = (Guid)Step[ColumnName];
            // StepManager is configured with the sequence id before it is shown and disposed once
            // ShowPanel returns.
            using (StepManager Steps = new StepManager())
            {
                Steps.SequenceId = StepsId;
                Steps.Caption = "Steps";
                PopupDlg.ShowPanel(Steps);
            }
        }
        /// <summary>
        /// Offers the Comparisons entries with their indices as values and stores the chosen index
        /// in Step["Value"]; picking "&gt;" stores 3 and shows "&gt;". Returning null leaves the
        /// step unchanged.
        /// </summary>
        public void ChooseMathComparison()
        {
            using (DataTable Table = new DataTable("Items"))
            {
                Table.Columns.Add("Caption", typeof(string));
                Table.Columns.Add("Value", typeof(int));
                for(int Index=0;Index<Comparisons.Length;Index++)
                {
                    Table.Rows.Add(Comparisons[Index],Index);
                }
                object Selection = frmDialog.Instance.ShowGallery(Table, "Comparison", "Caption", "Value");
                if (Selection == null)
                    return;
                int Value = Convert.ToInt32(Selection);
                Step["Value"] = Value;
                Option1.Text = Comparisons[Value];
            }
        }
        /// <summary>
        /// Edits the list of variables that belong to this step, kept as rows of the Items table
        /// keyed by the step's Oid.
        /// </summary>
        private void ChooseColumns()
        {
            using (ColumnChooser Chooser = new ColumnChooser())
            {
                // Step["Oid"] must hold a Guid; a null Oid makes this cast throw before the
                // chooser opens.
                Guid StepOid = (Guid)Step["Oid"];
                Chooser.Step = StepOid;
                if (PopupDlg.ShowPanel(Chooser) == DialogResult.OK)
                {
                    // Only on OK are all existing Items of the step deleted and rebuilt from the
                    // selection. Cancel keeps the old rows, and an empty selection leaves none.
                    ZendaliaApplication.Session.ExecSQL("DELETE FROM [Items] WHERE [Step]=@Param1",StepOid);
                    System.Collections.Generic.List<string> Selected = Chooser.Selected;
                    for (int Index = 0; Index < Selected.Count; Index++)
                    {
                        // Index records the position in the selection, so the saved order follows
                        // the chooser's order, starting at 0.
                        string SQL = "INSERT INTO [Items] ([Oid],[Step],[Index],[Caption],[Value]) VALUES (@Param1,@Param2,@Param3,@Param4,@Param5)";
                        string Caption = Selected[Index];
                        if (Chooser.Captions.ContainsKey(Selected[Index]))
                            Caption = Chooser.Captions[Selected[Index]];
                        // Following the parameter order, the selected entry goes into [Caption]
                        // and its looked-up caption (or the entry itself when none exists) goes
                        // into [Value].
                        ZendaliaApplication.Session.ExecSQL(SQL, Guid.NewGuid(), StepOid, Index, Selected[Index], Caption);
                    }
                }
            }
        }
        /// <summary>
        /// Handles the first option slot according to the current action. Actions without a case do
        /// nothing, and any exception, such as a bad number or a missing Step, is shown through
        /// ErrorDialog.
        /// </summary>
        private void Option1_Click(object sender, EventArgs e)
        {
            try
            {
                int SelectedAction = this.SelectedAction;
                switch (SelectedAction)
                {
                    case Actions.AddAlpha:
                    case Actions.ManualEntry:
                    case Actions.Gallery:
                    case Actions.Picklist:
                    case Actions.Fetch:
                    case Actions.Lookup:
                    case Actions.LookupRow:
                        // For these actions slot 1 is the table, stored as an Oid; the column
                        // choosers on slots 2 and 4 need it to be set first.
                        ChooseTable(Option1);
                        break;
                    case Actions.Gross:
                    case Actions.Tare:
                    case Actions.Net:
                    case Actions.HiresNet:
                    case Actions.AutoTare:
                    case Actions.ManualTare:
                    case Actions.Zero:
                    case Actions.IfStable:
                        EditText(Option1, "Value", "Scale Name");
                        break;
                    case Actions.Confirm:
                        ChooseColumns();
                        break;
                    case Actions.EnableMenuItem:
                    case Actions.DisableMenuItem:
                        EditValue(Option1, "Menu Item", "Value");
                        break;
                    case Actions.ElapsedTime:
                        EditText(Option1, "DisplayMember", "Time 1");
                        break;
                    case Actions.GetId:
                    case Actions.SetId:
                        EditText(Option1, "ValueMember", "Name");
                        break;
                    case Actions.IfActive:
                        EditValue(Option1, "Input", "DisplayMember");
                        break;
                    case Actions.Math_Abs:
                    case Actions.Math_Add:
                    case Actions.Math_Divide:
                    case Actions.Math_Multiply:
                    case Actions.Math_Subtract:
                    case Actions.Math_Min:
                    case Actions.Math_Max:
                    case Actions.Math_Round:
                        EditText(Option1, "DisplayMember", "Operand 1");
                        break;
                    case Actions.Math_Comparison:
                        ChooseMathComparison();
                        break;
                    case Actions.Print:
                    case Actions.FormatString:
                    case Actions.SendMail:
                        ChooseTemplate(Option1, "Value");
                        break;
                    case Actions.ActivateSetpoint:
                    case Actions.DeactivateSetpoint:
                    case Actions.UpdateActive:
                    case Actions.UpdateInactive:
                        EditValue(Option1, "Setpoint", "DisplayMember");
                        break;
                    case Actions.PowerOutput:
                        EditValue(Option1, "Output", "DisplayMember");
                        break;
                    case Actions.Assign:
                        EditText(Option1, "Value", "Value");
                        break;
                    case Actions.ShowIdle:
                        EditText(Option1, "Filter", "Message");
                        break;
                    case Actions.Substring:
                    case Actions.StrLength:
                        EditText(Option1, "Value", "String");
                        break;
                    case Actions.Goto:
                    case Actions.Gosub:
                        ChooseSequence(Option1, "OnSuccess");
                        break;
                    case Actions.GotoLine:
                        EditText(Option1, "Value", "Line Number");
                        break;
                    case Actions.MenuItems:
                        // ButtonManager receives the Step row itself and edits the items through
                        // it; nothing here reads a result from it.
                        using (ButtonManager Manager = new ButtonManager())
                        {
                            Manager.Caption = "Items";
                            Manager.Step = Step;
                            PopupDlg.ShowPanel(Manager);
                        }
                        break;
                    case Actions.Message:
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
                    case Actions.Transmit:
                    case Actions.EnableTransmission:
                    case Actions.DisableTransmission:
                        // All three transmit actions keep the transmit name in ValueMember.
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
        /// Opens the transmit chooser filtered by the stored name. Unlike ChooseTemplate, choosing
        /// nothing leaves both the row and the button unchanged.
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

        /// <summary>
        /// Handles the second option slot. Where lblOption2.Text is passed, the slot's label
        /// becomes the dialog title, so "Field" or "Weight 1" titles the prompt.
        /// </summary>
        private void Option2_Click(object sender, EventArgs e)
        {
            try
            {
                int SelectedAction = this.SelectedAction;
                switch (SelectedAction)
                {
                    case Actions.AddAlpha:
                    case Actions.ManualEntry:
                        EditText(Option2, "ValueMember", lblOption2.Text);
                        break;
                    case Actions.Gallery:
                    case Actions.Picklist:
                    case Actions.Fetch:
                    case Actions.Lookup:
                    case Actions.LookupRow:
                        // Needs Step["Table"] to be set, as ChooseColumn checks; the chosen column
                        // name is stored in DisplayMember.
                        ChooseColumn(Option2, "DisplayMember");
                        break;
                    case Actions.ElapsedTime:
                        EditText(Option2, "ValueMember", "Time 2");
                        break;
                    case Actions.IfSet:
                        EditSteps("OnFail");
                        break;
                    case Actions.Math_Abs:
                    case Actions.Math_Add:
                    case Actions.Math_Divide:
                    case Actions.Math_Multiply:
                    case Actions.Math_Subtract:
                    case Actions.Math_Comparison:
                    case Actions.Math_Min:
                    case Actions.Math_Max:
                    case Actions.Math_Round:
                        EditText(Option2, "ValueMember", "Operand 2");
                        break;
                    case Actions.Message:
                        using (ButtonManager Manager = new ButtonManager())
                        {
                            Manager.Caption = "Buttons";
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
                    case Actions.SendMail:
                        EditText(Option2, "Filter", "Send To");
                        break;
                    // Toggles the state: "OFF" becomes "ON" and any other text, including "ON",
                    // becomes "OFF"; the button and Step["Value"] are always updated together.
                    case Actions.PowerOutput:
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
                    case Actions.UpdateActive:
                    case Actions.UpdateInactive:
                        EditText(Option2, "ValueMember", lblOption2.Text);
                        break;
                }
            }
            catch (Exception exp)
            {
                ErrorDialog.ShowException(exp);
            }
        }

        /// <summary>
        /// Handles the third option slot; for the conditional actions this is the "On True" branch,
        /// stored in OnSuccess.
        /// </summary>
        private void Option3_Click(object sender, EventArgs e)
        {
            try
            {
                switch (SelectedAction)
                {
                    case Actions.AddAlpha:
                    case Actions.ManualEntry:
                    case Actions.Gallery:
                    case Actions.Picklist:
                    case Actions.Fetch:
                    case Actions.Lookup:
                    case Actions.LookupRow:
                        EditText(Option3, "Filter", lblOption3.Text);
                        break;
                    case Actions.SendMail:
                        EditText(Option3, "ValueMember", lblOption3.Text);
                        break;
                    case Actions.IfSet:
                    case Actions.IfActive:
                    case Actions.Math_Comparison:
                    case Actions.IfStable:
                        // For IfSet, IfActive, IfStable and Math_Comparison, OnSuccess holds the
                        // sequence run on true; EditSteps creates it on first use.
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
                    case Actions.Substring:
                        EditText(Option3, "DisplayMember","Start");
                        break;
                    case Actions.UpdateActive:
                    case Actions.UpdateInactive:
                        EditText(Option3, "Value", lblOption3.Text);
                        break;
                }
            }
            catch (Exception exp)
            {
                ErrorDialog.ShowException(exp);
            }
        }

        /// <summary>
        /// Handles the fourth option slot. For the conditional actions and for AddAlpha and
        /// ManualEntry it opens the OnFail sequence; for galleries it picks an OnSuccess sequence.
        /// </summary>
        private void Option4_Click(object sender, EventArgs e)
        {
            try
            {
                switch (SelectedAction)
                {
                    case Actions.AddAlpha:
                    case Actions.ManualEntry:
                    case Actions.IfSet:
                    case Actions.IfActive:
                    case Actions.Math_Comparison:
                    case Actions.IfStable:
                        EditSteps("OnFail");
                        break;
                    case Actions.Gallery:
                    case Actions.Picklist:
                    case Actions.Fetch:
                        ChooseSequence(Option4, "OnSuccess");
                        break;
                    case Actions.Lookup:
                        // Stores the name of the column that Lookup returns; this needs a table to
                        // be chosen in slot 1 first.
                        ChooseColumn(Option4, "ValueMember");
                        break;
                    case Actions.Substring:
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
        /// Every option handler writes its value into Step as soon as it is confirmed, so the row
        /// is already current when OnSave is raised.
        /// </summary>
        private void StepEditor_OnSave()
        {
        }
    }
}
