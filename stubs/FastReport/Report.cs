// Stand-in for FastReport's Report (a report designer and renderer that can't be had): it reads the
// parameters of a .frx file and shows the prepared data in a plain window instead of a rendered page.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using FastReport.Data;

namespace FastReport
{
    public class Report : IDisposable
    {
        private readonly List<KeyValuePair<string, DataTable>> data = new List<KeyValuePair<string, DataTable>>();
        private string fileName;
        private string prepared;

        public List<Parameter> Parameters { get; } = new List<Parameter>();

        /// <summary>
        /// Reads the template as XML; every Parameter element with a Name becomes a parameter.
        /// </summary>
        public void Load(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            Parameters.Clear();
            foreach (XmlElement element in doc.GetElementsByTagName("Parameter"))
            {
                if (element.HasAttribute("Name"))
                    Parameters.Add(new Parameter { Name = element.GetAttribute("Name") });
            }
            this.fileName = fileName;
            prepared = null;
        }

        public void RegisterData(DataTable table, string name)
        {
            data.Add(new KeyValuePair<string, DataTable>(name, table));
        }

        /// <summary>
        /// Lists the parameters with their values and the rows of every registered table. Returns
        /// false when no template was loaded.
        /// </summary>
        public bool Prepare()
        {
            if (fileName == null)
                return false;
            StringBuilder sb = new StringBuilder();
            foreach (Parameter param in Parameters)
                sb.AppendFormat("{0} = {1}\r\n", param.Name, param.Value);
            foreach (KeyValuePair<string, DataTable> item in data)
            {
                sb.AppendFormat("\r\n[{0}]\r\n", item.Key);
                List<string> cells = new List<string>();
                foreach (DataColumn column in item.Value.Columns)
                    cells.Add(column.ColumnName);
                sb.AppendLine(string.Join("\t", cells));
                foreach (DataRow row in item.Value.Rows)
                {
                    if (row.RowState != DataRowState.Deleted)
                        sb.AppendLine(string.Join("\t", row.ItemArray));
                }
            }
            prepared = sb.ToString();
            return true;
        }

        /// <summary>
        /// Shows the prepared data in a window and returns when it is closed.
        /// </summary>
        public void ShowPrepared()
        {
            if (prepared == null)
                return;
            using (Form form = new Form())
            {
                form.Text = Path.GetFileNameWithoutExtension(fileName);
                form.StartPosition = FormStartPosition.CenterScreen;
                form.Size = new Size(640, 480);
                TextBox text = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false,
                    Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 10), Text = prepared };
                Button close = new Button { Text = "Close", Dock = DockStyle.Bottom, Height = 48, DialogResult = DialogResult.OK };
                form.Controls.Add(text);
                form.Controls.Add(close);
                form.AcceptButton = close;
                form.ActiveControl = close;
                form.ShowDialog();
            }
        }

        public void Dispose()
        {
            data.Clear();
            prepared = null;
        }
    }
}
