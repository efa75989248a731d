/*
 * Edits one data row, Item, through three buttons for its Name, Port and Model columns. On show,
 * RefreshDisplay looks up Item's port in the session's "Ports" records, caches it in port, and
 * sets every caption. Port passes the cached Oid to PortManager.ChoosePort, then refreshes. Model
 * steps through models. Item must be set before showing, since every handler uses it.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace SeltaTro.Template.Admin {
  public partial class RemoteEditor : SeltaTro.Controls.PopupPanel {

    /// <summary>
    /// Set by RefreshDisplay; null when no port matches, so the chooser starts from Guid.Empty.
    /// </summary>
    DataRow port;
    /// <summary>
    /// Index into models, stored as Item["Model"]; a null column reads as 0.
    /// </summary>
    int model;

    String [] models = { "ZENDALIA", "Extended", "Mettler" };
    public System.Data.DataRow Item {
      get;
      set;
    }
    public RemoteEditor() {
      InitializeComponent();
    }

    private void btnName_Click(object sender, EventArgs e) {
      String value = btnName.Text;
      if( Forms.frmDialog.Instance.GetStringValue( "Name", ref value ) == DialogResult.OK ) {
        btnName.Text = value;
        this.Item[ "Name" ] = value;
      }
    }

    private void btnPort_Click(object sender, EventArgs e) {
      try {
        Guid oid = Guid.Empty;
        if (port != null) {
          oid = (Guid)port["Oid"];  //Get the port's existing value
        }
        DataRow result = PortManager.ChoosePort(oid);
        if (result != null) {  //Set the port's new value
          this.Item["Port"] = result["Oid"];
          this.RefreshDisplay();
        }
      }
      catch (Exception ex) {
        SeltaTro.Forms.ErrorDialog.ShowException(ex);
      }
    }

    private void btnModel_Click(object sender, EventArgs e) {
      try {
        // With three names the index runs 0, 1, 2 and then wraps back to 0.
        model++;
        if (model >= models.Length) {
          model = 0;
        }
        btnModel.Text = models[model];
        this.Item["Model"] = model;
      }
      catch (Exception ex) {
        SeltaTro.Forms.ErrorDialog.ShowException(ex);
      }
    }

    private void RemoteEditor_OnShown() {
      this.RefreshDisplay();
    }

    void RefreshDisplay() {
      port = SeltaTro.Template.Application.ZendaliaApplication.Session.FindRecord("Ports", "Oid", this.Item["Port"]);
      if (port == null) {
        btnPort.Text = "Not Selected";
      }
      else {
        int type = Convert.ToInt32(port["Mode"]);
        int value = Convert.ToInt32(port["Port"]);

        // Mode 1 shows "host:port", 2 shows "TCP:port", any other value a COM port; for example,
        // port 3 gives "COM3:".
        switch (type) {
          case 1:  //TCP Client
            btnPort.Text = String.Format("{0}:{1}", port["Host"].ToString(), value);
            break;
          case 2:  //TCP Server
            btnPort.Text = String.Format("TCP:{0}", value);
            break;
          default:  //Serial Port
            btnPort.Text = String.Format("COM{0}:", value);
            break;
        }
      }

      btnName.Text = this.Item[ "Name" ].ToString();

      if (this.Item.IsNull("Model")) {
        model = 0;
      }
      else {
        model = Convert.ToInt32(this.Item["Model"]);
      }
      btnModel.Text = models[model];
    }

  }
  
}
