/*
 * Edits one setpoint DataRow in place, and every change is written straight into that row. When
 * the panel is shown, null trigger and weight columns are set to zero, and then RefreshDisplay
 * reads the row to set button captions and to show or hide controls by mode and trigger state.
 * Click handlers either prompt through frmDialog and write the row when the result is OK, or cycle
 * a stored index and redraw. Both macro buttons go through EditSteps, which can insert a Sequences
 * record in the database before opening a StepManager popup. Setpoint must be assigned before the
 * panel is shown.
 */
using System;
using System.Data;
using System.Windows.Forms;
using SeltaTro.Controls;
using SeltaTro.Forms;
using SeltaTro.Template.Application;
using SeltaTro.Template.Forms;

namespace SeltaTro.Template.Admin
{
	public partial class SetpointEditor : AdminPanel
	{
		/// <summary>
		/// The row being edited; handlers write into it directly, and this panel never copies it or
		/// commits it.
		/// </summary>
		public DataRow Setpoint
		{
			get;
			set;
		}

		/// <summary>
		/// Cached copy of the Mode column: 0 shows input controls, and any other value shows the
		/// captions for output. Only the value 1 makes the output-only controls visible.
		/// </summary>
		private int mode;
        private double number;

        /// <summary>
        /// ActiveOn and InactiveOn store an index into this array. Indexes 3 to 6 need a first
        /// weight, and 5 and 6 also need a second weight.
        /// </summary>
        private string[] states = new string[] { "Never", "Motion", "Stable", "Above", "Below", "Between", "Outside", "Always" };
        /// <summary>
        /// RemoteCommand stores an index into this array, and btnCommand_Click builds its gallery
        /// from the same entries.
        /// </summary>
        private string[] commands = new string[] { "None", "Zero", "Tare"};
        
		public SetpointEditor()
		{
            InitializeComponent();
		}

        private void SetpointEditor_OnShown()
        {
            // Defaults these six columns to 0 so the later Convert calls and the states lookup
            // have a value. Number, Mode, RemoteCommand and Scale are read as they are.
            if (Setpoint.IsNull("ActiveOn"))
                Setpoint["ActiveOn"] = 0;

            if (Setpoint.IsNull("InactiveOn"))
                Setpoint["InactiveOn"] = 0;

            if (Setpoint.IsNull("Weight1"))
                Setpoint["Weight1"] = 0;

            if (Setpoint.IsNull("Weight2"))
                Setpoint["Weight2"] = 0;

            if (Setpoint.IsNull("Weight3"))
                Setpoint["Weight3"] = 0;

            if (Setpoint.IsNull("Weight4"))
                Setpoint["Weight4"] = 0;

            RefreshDisplay();
        }

        private void RefreshDisplay()
        {
            if (Setpoint == null)
                return;

            number = Convert.ToInt32(Setpoint["Number"]);
            btnNumber.Text = number.ToString();

            mode = Convert.ToInt32(Setpoint["Mode"]);
            if (mode == 0)
                btnMode.Text = "Input";
            else
                btnMode.Text = "Output";

            // Trigger states and scale name only apply when mode is 1, and remote command only
            // applies when mode is 0.
            label3D3.Visible = mode == 1;
            label3D7.Visible = mode == 1;
            btnActiveOn.Visible = mode == 1;
            btnInactiveOn.Visible = mode == 1;
            label3D12.Visible = mode == 1;
            btnScale.Visible = mode == 1;

            label3D11.Visible = mode == 0;
            btnCommand.Visible = mode == 0;

            // For example, ActiveOn 5 (Between) shows Weight1 and Weight2, 3 (Above) shows only
            // Weight1, and 7 (Always) shows neither.
            int ao = Convert.ToInt32(Setpoint["ActiveOn"]);
            int io = Convert.ToInt32(Setpoint["InactiveOn"]);

            // Weight 1 and 3 are required for weight trigger points
            // Wight 2 and 4 are required when using 'between' and 'outside' trigger points

            btnWeight1.Visible = mode == 1 && ao > 2 && ao < 7;
            btnWeight2.Visible = mode == 1 && ao > 4 && ao < 7;
            btnWeight3.Visible = mode == 1 && io > 2 && io < 7;
            btnWeight4.Visible = mode == 1 && io > 4 && io < 7;

            // Weight labels follow the same conditions as their buttons.
            label3D13.Visible = mode == 1 && ao > 4 && ao < 7;
            label3D14.Visible = mode == 1 && io > 4 && io < 7;
            label3D8.Visible = mode == 1 && ao > 2 && ao < 7;
            label3D9.Visible = mode == 1 && io > 2 && io < 7;

            // A stored value outside 0 to 7 makes this lookup throw.
            btnActiveOn.Text = states[Convert.ToInt32(Setpoint["ActiveOn"])];
            btnInactiveOn.Text = states[Convert.ToInt32(Setpoint["InactiveOn"])];

            btnWeight1.Text = Convert.ToDouble(Setpoint["Weight1"]).ToString();
            btnWeight2.Text = Convert.ToDouble(Setpoint["Weight2"]).ToString();
            btnWeight3.Text = Convert.ToDouble(Setpoint["Weight3"]).ToString();
            btnWeight4.Text = Convert.ToDouble(Setpoint["Weight4"]).ToString();

            // Null delays are shown as "0" without writing 0 back to the row.
            if (Setpoint.IsNull("ActiveDelay"))
                btnActiveDelay.Text = "0";
            else
            {
                double value = Convert.ToInt32(Setpoint["ActiveDelay"]);
                btnActiveDelay.Text = value.ToString();
            }

            if (Setpoint.IsNull("InactiveDelay"))
                btnInactiveDelay.Text = "0";
            else
            {
                double value = Convert.ToInt32(Setpoint["InactiveDelay"]);
                btnInactiveDelay.Text = value.ToString();
            }

            btnCommand.Text = commands[Convert.ToInt32(Setpoint["RemoteCommand"])];

            btnScale.Text = Setpoint["Scale"].ToString();

        }

        /// <summary>
        /// Shows the current number as the starting value and updates the cache, the row and the
        /// caption only when the result is OK.
        /// </summary>
        private void btnNumber_Click(object sender, EventArgs e)
		{
			try
			{
				double value = number;

                if (frmDialog.Instance.GetNumericValue("Input / Output Number", ref value) == DialogResult.OK)
				{
					number = value;
					Setpoint["Number"] = value;
					btnNumber.Text = value.ToString();
				}
			}
			catch (Exception ex)
			{
				ErrorDialog.ShowException(ex);
			}
		}

		private void btnMode_Click(object sender, EventArgs e)
		{
			try
			{
				// Toggles between 0 and 1, and any stored value other than 0 becomes 0.
				if (mode == 0)
					mode = 1;
				else
					mode = 0;
	
				Setpoint["Mode"] = mode;
				RefreshDisplay();
			}
			catch (Exception ex)
			{
				ErrorDialog.ShowException(ex);
			}
		}

        private void btnScale_Click(object sender, EventArgs e)
        {
            try
            {
                string value = btnScale.Text;

                DialogResult result = frmDialog.Instance.GetStringValue("Scale Name", ref value);
                // Both a cancelled dialog and an empty entry leave the scale name unchanged.
                if (result == DialogResult.OK && !String.IsNullOrEmpty(value))
                {
                    btnScale.Text = value;
                    Setpoint["Scale"] = value;
                }
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

        private void btnCommand_Click(object sender, EventArgs e)
        {
            // Builds a Caption/Value table whose Value is the array index, so the selected value
            // can be stored in RemoteCommand unchanged.
            using (DataTable table = new DataTable("Items"))
            {
                table.Columns.Add("Caption", typeof(string));
                table.Columns.Add("Value", typeof(int));

                for (int i = 0; i < commands.Length; ++i)
                    table.Rows.Add(commands[i], i);

                object value = frmDialog.Instance.ShowGallery(table, "Remote Command", "Caption", "Value");
                // A null result leaves the row untouched.
                if (value == null)
                    return;
                Setpoint["RemoteCommand"] = value;
                RefreshDisplay();
            }
        }

        private void EditSteps(string ColumnName)
        {
            try
            {
                // A null column and an empty Guid both mean that no sequence exists yet.
                Guid id = Guid.Empty;

                if (!Setpoint.IsNull(ColumnName))
                    id = (Guid)Setpoint[ColumnName];

                // Create a new sequence
                if (id == Guid.Empty)
                {
                    // The insert runs immediately against the session, while the new id only goes
                    // into the in-memory row.
                    id = Guid.NewGuid();
                    // rather than creating the oid in the dataset just do it here
                    // then we can easily display by the guid only
                    ZendaliaApplication.Session.ExecSQL("INSERT INTO [Sequences] (Oid) VALUES (@Param1)", id);
                    Setpoint[ColumnName] = id;
                }

                // StepManager is given the sequence id and is disposed once ShowPanel returns.
                using (StepManager panel = new StepManager())
                {
                    panel.SequenceId = id;
                    panel.Caption = "Steps";
                    PopupDlg.ShowPanel(panel);
                }
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowException(ex);
            }
        }

		private void btnActiveMacro_Click(object sender, EventArgs e)
		{
            EditSteps("ActiveMacro");
		}

		private void btnInactiveMacro_Click(object sender, EventArgs e)
		{
            EditSteps("InactiveMacro");
		}

		private void btnActiveOn_Click(object sender, EventArgs e)
		{
			// Cycles through the states and wraps, so 7 + 1 = 8 reaches states.Length and becomes
			// 0 (Never).
			int value = Convert.ToInt32(Setpoint["ActiveOn"]) + 1;
			if (value >= states.Length)
				value = 0;

			Setpoint["ActiveOn"] = value;
			RefreshDisplay();
		}

		/// <summary>
		/// Same cycle as ActiveOn, applied to the InactiveOn column.
		/// </summary>
		private void btnInactiveOn_Click(object sender, EventArgs e)
		{
			int value = Convert.ToInt32(Setpoint["InactiveOn"]) + 1;
			if (value >= states.Length)
				value = 0;

			Setpoint["InactiveOn"] = value;
			RefreshDisplay();
		}

		/// <summary>
		/// Weights are taken exactly as entered, with no check against each other or against the
		/// trigger state.
		/// </summary>
		private void btnWeight1_Click(object sender, EventArgs e)
		{
			double value = Convert.ToDouble(Setpoint["Weight1"]);

            if (frmDialog.Instance.GetNumericValue("Weight", ref value) == DialogResult.OK)
			{
				btnWeight1.Text = value.ToString();
				Setpoint["Weight1"] = value;
			}
		}

		private void btnWeight2_Click(object sender, EventArgs e)
		{
			double value = Convert.ToDouble(Setpoint["Weight2"]);

            if (frmDialog.Instance.GetNumericValue("Weight", ref value) == DialogResult.OK)
			{
				btnWeight2.Text = value.ToString();
				Setpoint["Weight2"] = value;
			}
		}

		private void btnWeight3_Click(object sender, EventArgs e)
		{
			double value = Convert.ToDouble(Setpoint["Weight3"]);

            if (frmDialog.Instance.GetNumericValue("Weight", ref value) == DialogResult.OK)
			{
				btnWeight3.Text = value.ToString();
				Setpoint["Weight3"] = value;
			}
		}

		private void btnWeight4_Click(object sender, EventArgs e)
		{
			double value = Convert.ToDouble(Setpoint["Weight4"]);

            if (frmDialog.Instance.GetNumericValue("Weight", ref value) == DialogResult.OK)
			{
				btnWeight4.Text = value.ToString();
				Setpoint["Weight4"] = value;
			}
		}

		private void btnActiveDelay_Click(object sender, EventArgs e)
		{
            try
            {
                // A null delay starts the prompt at 0.
                double value = 0;
                if (!Setpoint.IsNull("ActiveDelay"))
                    value = Convert.ToInt32(Setpoint["ActiveDelay"]);

                if (frmDialog.Instance.GetNumericValue("Active Delay", ref value) == DialogResult.OK)
                {
                    btnActiveDelay.Text = value.ToString();
                    // The cast truncates the entry, so 2.7 is shown on the button but 2 is stored.
                    // The next RefreshDisplay then shows 2.
                    Setpoint["ActiveDelay"] = (int)value;
                }
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, only the exception message is shown here.
                ErrorDialog.ShowError(ex.Message);
            }
		}

		/// <summary>
		/// Mirrors btnActiveDelay_Click for the InactiveDelay column, including truncation to int.
		/// </summary>
		private void btnInactiveDelay_Click(object sender, EventArgs e)
		{
            try
            {
                double value = 0;
                if (!Setpoint.IsNull("InactiveDelay"))
                    value = Convert.ToInt32(Setpoint["InactiveDelay"]);

                if (frmDialog.Instance.GetNumericValue("Inactive Delay", ref value) == DialogResult.OK)
                {
                    btnInactiveDelay.Text = value.ToString();
                    Setpoint["InactiveDelay"] = (int)value;
                }
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowError(ex.Message);
            }
		}
	}
}
