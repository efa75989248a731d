/*
 * Edits one administration row (Name, Group, Mode) and its linked macro, a Sequences row plus the
 * Steps shown in a MacroStepEditor. EditItem must be called to load everything and show the form,
 * and it creates the sequence row if none exists. User edits go straight into the row, and closing
 * the form saves them through the session.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SeltaTro.Data;

namespace Aurora.Desktop
{
  public class AdminItemEditor : Form
  {
    private Session session;
    private DataRow AdminItem;
    private DataRow Macro;
    private DataTable Steps;

    private IContainer components;
    private Panel panel1;
    private Splitter splitter1;
    private Panel panel2;
    private TextBox tbCaption;
    private Label label3;
    private ComboBox cbMode;
    private Label label2;
    private TextBox tbGroup;
    private Label label1;
    private MacroStepEditor macroStepEditor1;

    public AdminItemEditor()
    {
      InitializeComponent();
    }

    public void EditItem(Session Session, DataRow AdminItem, DataTable Modes)
    {
      try
      {
        session = Session;
        this.AdminItem = AdminItem;
        macroStepEditor1.Session = Session;
        // These names replace the "Oid" value member set in InitializeComponent, so Modes needs
        // Name and Value columns.
        cbMode.DataSource = Modes;
        cbMode.DisplayMember = "Name";
        cbMode.ValueMember = "Value";

        tbCaption.Text = AdminItem.IsNull("Name") ? string.Empty : (string) AdminItem["Name"];
        tbGroup.Text = AdminItem.IsNull("Group") ? string.Empty : (string) AdminItem["Group"];
        cbMode.SelectedValue = AdminItem.IsNull("Mode") ? 0 : Convert.ToInt32(AdminItem["Mode"]);
        
        // With no macro, a new Guid names a fresh sequence; a missing row is added with that id as
        // its first column, saved at once, and linked to the item.
        Guid id = (AdminItem.IsNull("Macro") ? Guid.NewGuid() : (Guid)AdminItem["Macro"]);
        DataTable sequences = session.GetRecords("SELECT * FROM [Sequences] WHERE Oid=@Param1", id);
        if (sequences.Rows.Count < 1)
        {
          sequences.Rows.Add(id);
          session.ApplyUpdates(sequences);
          // Marks the inserted row unchanged, so the save on close does not treat it as new again.
          sequences.AcceptChanges();
          if (AdminItem.IsNull("Macro"))
            AdminItem["Macro"] = id;
        }
        Macro = sequences.Rows[0];
        Steps = session.GetRecords("SELECT * FROM [Steps] WHERE [Sequence]=@Param1", id);
        macroStepEditor1.MacroId = id;
        macroStepEditor1.Steps = Steps;

        this.Show();
      }
      catch (Exception E)
      {
        MessageBox.Show(E.Message);
      }
    }

    private void cbMode_SelectedValueChanged(object sender, EventArgs e)
    {
      // The focus check keeps the loads in EditItem from writing back into the row.
      if(cbMode.Focused)
        AdminItem["Mode"] = (int)cbMode.SelectedValue;
    }

    private void AdminItemEditor_FormClosing(object sender, FormClosingEventArgs e)
    {
      try
      {
        SaveTables();
      }
      catch (Exception E)
      {
        MessageBox.Show(E.Message);
        // A failed save keeps the form open, except during Windows shutdown.
        e.Cancel = e.CloseReason != CloseReason.WindowsShutDown;
      }
    }

    private void SaveTables()
    {
      // Macro is still null if EditItem failed before loading the sequence.
      if (Macro != null)
      {
        session.ApplyUpdates(Macro.Table);
        session.ApplyUpdates(Steps);
      }
      session.ApplyUpdates(AdminItem.Table);
    }

    private void tbGroup_TextChanged(object sender, EventArgs e)
    {
      if(tbGroup.Focused)
        AdminItem["Group"] = tbGroup.Text;
    }

    private void tbCaption_TextChanged(object sender, EventArgs e)
    {
      if(tbCaption.Focused)
        AdminItem["Name"] = tbCaption.Text;
    }

    private void AdminItemEditor_Shown(object sender, EventArgs e)
    {
      this.Width = 1000;
      this.Height = 500;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(AdminItemEditor));
      this.panel1 = new Panel();
      this.tbCaption = new TextBox();
      this.label3 = new Label();
      this.cbMode = new ComboBox();
      this.label2 = new Label();
      this.tbGroup = new TextBox();
      this.label1 = new Label();
      this.splitter1 = new Splitter();
      this.panel2 = new Panel();
      this.macroStepEditor1 = new MacroStepEditor();
      this.panel1.SuspendLayout();
      this.panel2.SuspendLayout();
      this.SuspendLayout();

      // panel1
      this.panel1.Controls.Add(this.tbCaption);
      this.panel1.Controls.Add(this.label3);
      this.panel1.Controls.Add(this.cbMode);
      this.panel1.Controls.Add(this.label2);
      this.panel1.Controls.Add(this.tbGroup);
      this.panel1.Controls.Add(this.label1);
      this.panel1.Dock = DockStyle.Top;
      this.panel1.Location = new Point(0, 0);
      this.panel1.Name = "panel1";
      this.panel1.Size = new Size(990, 73);
      this.panel1.TabIndex = 0;

      // tbCaption
      this.tbCaption.Location = new Point(337, 35);
      this.tbCaption.Name = "tbCaption";
      this.tbCaption.Size = new Size(315, 22);
      this.tbCaption.TabIndex = 22;
      this.tbCaption.TextChanged += new EventHandler(this.tbCaption_TextChanged);

      // label3
      this.label3.AutoSize = true;
      this.label3.Location = new Point(333, 9);
      this.label3.Name = "label3";
      this.label3.Size = new Size(53, 16);
      this.label3.TabIndex = 21;
      this.label3.Text = "Caption";

      // cbMode
      this.cbMode.DisplayMember = "Name";
      this.cbMode.FormattingEnabled = true;
      this.cbMode.Location = new Point(658, 35);
      this.cbMode.Name = "cbMode";
      this.cbMode.Size = new Size(114, 24);
      this.cbMode.TabIndex = 20;
      this.cbMode.ValueMember = "Oid";
      this.cbMode.SelectedValueChanged += new EventHandler(this.cbMode_SelectedValueChanged);

      // label2
      this.label2.AutoSize = true;
      this.label2.Location = new Point(654, 9);
      this.label2.Name = "label2";
      this.label2.Size = new Size(42, 16);
      this.label2.TabIndex = 19;
      this.label2.Text = "Mode";

      // tbGroup
      this.tbGroup.Location = new Point(16, 35);
      this.tbGroup.Name = "tbGroup";
      this.tbGroup.Size = new Size(315, 22);
      this.tbGroup.TabIndex = 18;
      this.tbGroup.TextChanged += new EventHandler(this.tbGroup_TextChanged);

      // label1
      this.label1.AutoSize = true;
      this.label1.Location = new Point(12, 9);
      this.label1.Name = "label1";
      this.label1.Size = new Size(44, 16);
      this.label1.TabIndex = 17;
      this.label1.Text = "Group";

      // splitter1
      this.splitter1.Dock = DockStyle.Top;
      this.splitter1.Location = new Point(0, 73);
      this.splitter1.Name = "splitter1";
      this.splitter1.Size = new Size(990, 3);
      this.splitter1.TabIndex = 2;
      this.splitter1.TabStop = false;

      // panel2
      this.panel2.Controls.Add(this.macroStepEditor1);
      this.panel2.Dock = DockStyle.Fill;
      this.panel2.Location = new Point(0, 76);
      this.panel2.Name = "panel2";
      this.panel2.Size = new Size(990, 381);
      this.panel2.TabIndex = 6;

      // macroStepEditor1
      this.macroStepEditor1.Dock = DockStyle.Fill;
      this.macroStepEditor1.Font = new Font("Times New Roman", 10.2F, FontStyle.Regular, GraphicsUnit.Point, 0);
      this.macroStepEditor1.Location = new Point(0, 0);
      this.macroStepEditor1.MacroId = Guid.Empty;
      this.macroStepEditor1.Margin = new Padding(3, 4, 3, 4);
      this.macroStepEditor1.Name = "macroStepEditor1";
      this.macroStepEditor1.Size = new Size(990, 381);
      this.macroStepEditor1.Steps = null;
      this.macroStepEditor1.TabIndex = 0;

      // AdminItemEditor
      this.AutoScaleDimensions = new SizeF(8F, 16F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.ClientSize = new Size(990, 457);
      this.Controls.Add(this.panel2);
      this.Controls.Add(this.splitter1);
      this.Controls.Add(this.panel1);
      this.Icon = (Icon)resources.GetObject("$this.Icon");
      this.MinimumSize = new Size(1000, 500);
      this.Name = "AdminItemEditor";
      this.Text = "Administration Item";
      this.FormClosing += new FormClosingEventHandler(this.AdminItemEditor_FormClosing);
      this.Shown += new EventHandler(this.AdminItemEditor_Shown);
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.panel2.ResumeLayout(false);
      this.ResumeLayout(false);
    }
  }
}
