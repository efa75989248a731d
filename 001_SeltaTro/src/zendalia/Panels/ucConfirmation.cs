/*
 * Hosts a confirmation panel with three parts: a header caption, a grid that shows a DataTable,
 * and an OK/Cancel button bar. Assigning DataSource rebuilds the grid's column styles, on the UI
 * thread if needed. A button press is turned into a DialogResult and passed to OnButtonClick
 * subscribers.
 */
using System.Data;
using System.Windows.Forms;
using SeltaTro;
using SeltaTro.Controls;

namespace zendalia.Panels
{
    public partial class ucConfirmation : UserControl
    {
        private DataTable _DataSource = null;

        public delegate void ButtonClickDelegate(DialogResult Button);

        #region Public properties

        public string Caption
        {
            get { return headerControl1.Text; }
            set { headerControl1.Text = value; }
        }

        public DataTable DataSource
        {
            get { return _DataSource; }
            set
            {
                _DataSource = value;
                UpdateDisplay();
            }
        }

        #endregion

        #region Events

        public event ButtonClickDelegate OnButtonClick;

        #endregion

        /// <summary>
        /// Rebinds from scratch each time: the grid is unbound first, so a null DataSource leaves
        /// it empty. Calls from other threads are re-posted to the UI thread and return at once, so
        /// the grid may not be updated yet when the setter returns.
        /// </summary>
        private void UpdateDisplay()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(UpdateDisplay));
                return;
            }

            dataGrid1.DataSource = null;

            if (DataSource != null)
            {

                dataGrid1.DataSource = DataSource;

                dataGrid1.TableStyles.Clear();

                // A DataGrid only applies a table style whose MappingName matches the bound
                // table's TableName.
                DataGridTableStyle gts = new DataGridTableStyle() { MappingName = DataSource.TableName };
                foreach (DataColumn col in DataSource.Columns)
                {
                    DataGridTextBoxColumn dg = new DataGridTextBoxColumn();
                    // Each column gets half the grid width less 20. For example, a 648-wide grid
                    // gives (648-20)/2 = 314, so two columns fit and a third runs past the visible
                    // width.
                    dg.Width = (dataGrid1.Width - 20) / 2;
                    dg.MappingName = col.ColumnName;
                    dg.HeaderText = col.ColumnName;
                    gts.GridColumnStyles.Add(dg);
                }

                dataGrid1.TableStyles.Add(gts);
            }

        }

        public ucConfirmation()
        {
            InitializeComponent();

            buttonBar1.AddItem("OK");
            buttonBar1.AddItem("Cancel");

        }

        private void buttonBar1_ButtonClick(ButtonBarItem item)
        {
            if (OnButtonClick != null)
            {
                // Only the exact caption Cancel maps to Cancel; any other button reports OK.
                if (item.Caption == "Cancel")
                    OnButtonClick(DialogResult.Cancel);
                else
                    OnButtonClick(DialogResult.OK);
            }
        }

    }
}
