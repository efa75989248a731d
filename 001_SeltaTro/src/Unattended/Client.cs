/*
 * Keeps one connection to a remote kiosk service and links it to the local UI. Outgoing actions
 * such as steps, cards, signatures and resets go through Ping before calling the service proxy.
 * Ping logs out and back in once if the proxy call throws. Server events arrive through the
 * IKioskEventSink methods and are passed to the macro runner panel or the dialog form. Dialog work
 * is moved onto the form's thread first. Login must run before any call can reach the server, and
 * Logout clears the channel state so a later Login starts fresh.
 */
using System;
using System.Collections.Generic;
using RemObjects.SDK;
using RemObjects.SDK.Types;
using SeltaTro.Template.Forms;

namespace Unattended
{
  public class Client : IKioskEventSink
  {
    /// <summary>
    /// The channel, proxy and receiver are created together in Login and cleared by Logout. Login
    /// uses a null lClientChannel as its only test for whether to build them.
    /// </summary>
    IpSuperTcpClientChannel lClientChannel = null;
    IKioskService lKiosk = null;
    EventReceiver lReceiver = null;
    /// <summary>
    /// Overwritten by each constructor call, so Instance returns the most recently created Client,
    /// or null if none has been created.
    /// </summary>
    private static Client _Instance = null;
    public static Client Instance { get { return _Instance; } }
    public Client()
    {
      _Instance = this;
    }

    /// <summary>
    /// True only after the server's Login call returned true. Logout and a failed reconnect inside
    /// Ping set it back to false.
    /// </summary>
    public bool Connected { get; protected set; }
    public string Host { get; set; }
    public int Port { get; set; }
    public string Station { get; set; }

    /// <summary>
    /// Does nothing when a channel already exists, so a second call without Logout keeps the first
    /// connection. If the server's Login call throws, lClientChannel stays assigned and later calls
    /// do nothing until Logout clears it.
    /// </summary>
    public void Login()
    {
      if (lClientChannel == null)
      {
        System.Diagnostics.Trace.WriteLine("Log in to server: " + this.Host);

        lClientChannel = new IpSuperTcpClientChannel();

        BinMessage lMessage = new BinMessage();
        lClientChannel.Hostname = this.Host;
        lClientChannel.Port = this.Port;
        lClientChannel.RequestTimeout = 5000;

        lReceiver = new EventReceiver();
        // The receiver and the proxy share one BinMessage instance, so events and calls use the
        // same message format over the same channel.
        lReceiver.Message = lMessage;
        lReceiver.Channel = lClientChannel;
        // This object is registered with the receiver before the login call, so server events can
        // reach the sink methods below.
        lReceiver.RegisterEventHandler(this);

        lKiosk = CoKioskService.Create(lMessage, lClientChannel);
        Connected = lKiosk.Login(this.Station);
      }
    }

    /// <summary>
    /// LogOut is sent only when a channel exists and the session is marked connected, and any
    /// exception from it is traced and dropped. The finally block always deactivates the channel
    /// and clears the flag and references, which lets Login rebuild everything afterwards.
    /// </summary>
    public void Logout()
    {
      try
      {
        if (lClientChannel != null)
        {
          if (Connected)
          {
            System.Diagnostics.Trace.WriteLine("Log out of server");

            lKiosk.LogOut();
          }
        }
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine(ex.ToString());
      }
      finally
      {
        if (lClientChannel != null)
        {
          System.Diagnostics.Trace.WriteLine("Close channel");

          lClientChannel.Active = false;
        }

        System.Diagnostics.Trace.WriteLine("Clean up");

        this.Connected = false;
        lClientChannel = null;
        lKiosk = null;
      }
    }

    /// <summary>
    /// The panel menu is blocked first, whatever the outcome. The server reset is requested only
    /// when Ping succeeds, and any exception is traced and dropped.
    /// </summary>
    public void Reset()
    {
      try
      {
        zendalia.Panels.ucMacroRunner.Instance.BlockMenu();

        if (Ping())
        {
          lKiosk.Reset();
        }
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine(ex.ToString());
      }
    }

    /// <summary>
    /// Returns null, not an empty array, when the server cannot be reached.
    /// </summary>
    public string[] GetStationList()
    {
      if (Ping())
        return lKiosk.GetStationList();
      else
        return null;
    }

    /// <summary>
    /// Returns false without any network call when there is no proxy, for example before Login. A
    /// ping that answers false also returns false with no reconnect. Only an exception triggers one
    /// Logout and Login followed by a second ping. If that also fails, the session is marked
    /// disconnected and false is returned.
    /// </summary>
    public bool Ping()
    {
      try
      {
        return lKiosk != null ? lKiosk.Ping() : false;
      }
      catch
      {
        try
        {
          System.Diagnostics.Trace.WriteLine("Reset server connection");

          Logout();
          Login();

          return lKiosk.Ping();
        }
        catch
        {
          System.Diagnostics.Trace.WriteLine("Failed to reset server connection");

          this.Connected = false;
        }
      }

      return false;
    }

    /// <summary>
    /// True means the entry was sent. False means Ping failed or the call threw, and the exception
    /// has been traced.
    /// </summary>
    public bool CompleteStep(string Entry)
    {
      try
      {
        if (Ping())
        {
          System.Diagnostics.Trace.WriteLine(string.Format("Entry '{0}'", Entry));

          lKiosk.CompleteStep(Entry);
          return true;
        }
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine(ex.ToString());
      }

      return false;
    }

    /// <summary>
    /// An exception from CardScanned is not caught here and reaches the caller, unlike in
    /// CompleteStep.
    /// </summary>
    public bool SendCard(int SiteCode, int AccessCode)
    {
      if (Ping())
      {
        lKiosk.CardScanned(SiteCode, AccessCode);

        return true;
      }

      return false;
    }

    /// <summary>
    /// Only traces the keys; nothing is sent to the server.
    /// </summary>
    public void SendKeys(string Keys)
    {
      try
      {
        System.Diagnostics.Trace.WriteLine(string.Format("SendKeys('{0}')", Keys));
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine(ex.ToString());
      }
    }

    public void SaveSignature(byte[] Signature)
    {
      if (Ping())
      {
        // The bytes are wrapped in a Binary for the call, and the Binary is disposed once the call
        // returns.
        using (Binary Image = new Binary(Signature))
        {
          lKiosk.SaveSignature(Image);
        }
      }
    }
    public void Confirmed()
    {
      try
      {
        if (Ping())
        {
          lKiosk.Confirmed();
        }
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine(ex.ToString());
      }
    }
    #region IKioskEventSink Members

    public void OnStationReset()
    {
    }

    /// <summary>
    /// Forwards the server's menu straight to the macro runner panel; any failure there is traced
    /// and dropped.
    /// </summary>
    public void OnMenu(MenuItem[] Items)
    {
      try
      {
        zendalia.Panels.ucMacroRunner.Instance.ShowMenu(Items);
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine(ex.ToString());
      }
    }

    public void OnStringPrompt(string Caption, string DefaultValue)
    {
      try
      {
        zendalia.Panels.ucMacroRunner.Instance.AlphaKeyboard(Caption, DefaultValue);
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine(ex.ToString());
      }
    }

    public void OnNumberPrompt(string Caption, string DefaultValue)
    {
      try
      {
        zendalia.Panels.ucMacroRunner.Instance.NumberKeyboard(Caption, DefaultValue);
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine(ex.ToString());
      }
    }

    public void OnGallery(string Caption, GalleryItem[] Items)
    {
      try
      {
        System.Diagnostics.Trace.WriteLine(string.Format("Gallery: {0}", Caption));

        // The items are copied into a two-column table whose column names are passed to
        // ShowGallery. Item images are not copied. The table is disposed once ShowGallery returns.
        using (System.Data.DataTable Entries = new System.Data.DataTable("Items"))
        {
          Entries.Columns.Add("Caption", typeof(System.String));
          Entries.Columns.Add("Value", typeof(System.String));

          foreach (GalleryItem item in Items)
          {
            Entries.Rows.Add(item.Caption, item.Value);
          }
          zendalia.Panels.ucMacroRunner.Instance.ShowGallery(Entries, Caption, "Caption", "Value");
        }
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine(ex.ToString());
      }
    }

    /// <summary>
    /// When called off the dialog form's thread, this method calls itself again through Invoke on
    /// that thread. Invoke waits until the dialog work there has finished.
    /// </summary>
    public void OnMessageDialog(string Caption, string Text, MenuItem[] Buttons)
    {
      try
      {
        if (frmDialog.Instance.InvokeRequired)
        {
          frmDialog.Instance.Invoke(new System.Windows.Forms.MethodInvoker(() => OnMessageDialog(Caption, Text, Buttons)));
        }
        else
        {
          System.Diagnostics.Trace.WriteLine(string.Format("Message Dialog: {0}", Caption));

          List<string> captions = new List<string>();

          foreach (MenuItem item in Buttons)
          {
            captions.Add(item.Caption);
          }

          string pressed = frmDialog.Instance.ShowMessage(Caption, Text, captions.ToArray());
          // A null or empty result counts as no choice and resets the station. Otherwise the first
          // button whose caption matches sends its Value. For example, with two buttons both
          // captioned "OK", the first one's Value is sent.
          if (string.IsNullOrEmpty(pressed))
            Reset();
          else
          {
            //Have to find Response because the human interface only returns Cpation.
            foreach (MenuItem item in Buttons)
            {
              if (item.Caption == pressed)
              {
                CompleteStep(item.Value);
                break;
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine(ex.ToString());
      }
    }

    public void OnIdle(string Caption)
    {
    }

    /// <summary>
    /// Runs on the dialog form's thread, as OnMessageDialog does, although the work itself goes to
    /// the macro runner panel.
    /// </summary>
    public void OnConfirm(string Caption, ListItem[] Items)
    {
      try
      {
        if (frmDialog.Instance.InvokeRequired)
        {
          frmDialog.Instance.Invoke(new System.Windows.Forms.MethodInvoker(() => OnConfirm(Caption, Items)));
        }
        else
        {
          // Parallel lists: index i in entries and in values come from the same item. A null Value
          // is still passed on as null; it is only traced with nothing after the colon.
          List<string> entries = new List<string>();
          List<string> values = new List<string>();
          System.Diagnostics.Trace.WriteLine(string.Format("Confirm: {0}", Caption));

          foreach (ListItem item in Items)
          {
            entries.Add(item.Caption);
            values.Add(item.Value);

            if (item.Value != null)
              System.Diagnostics.Trace.WriteLine(string.Format("{0}: {1}", item.Caption, item.Value));
            else
              System.Diagnostics.Trace.WriteLine(string.Format("{0}: ", item.Caption));
          }

          zendalia.Panels.ucMacroRunner.Instance.ConfrimEntries(Caption, entries.ToArray(), values.ToArray());
        }
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine(ex.ToString());
      }
    }

    public void OnSignature(string Caption)
    {
      System.Diagnostics.Trace.WriteLine("Signature not implemented.");
    }

    public void OnWeightChange(string Weight)
    {
      System.Diagnostics.Trace.WriteLine(Weight);
    }

    /// <summary>
    /// Same table building as OnGallery, without the trace line.
    /// </summary>
    public void OnList(string Caption, ListItem[] Items)
    {
      try
      {
        using (System.Data.DataTable Entries = new System.Data.DataTable("Items"))
        {
          Entries.Columns.Add("Caption", typeof(System.String));
          Entries.Columns.Add("Value", typeof(System.String));

          foreach (ListItem item in Items)
          {
            Entries.Rows.Add(item.Caption, item.Value);
          }
          zendalia.Panels.ucMacroRunner.Instance.ShowList(Entries, Caption, "Caption", "Value");
        }
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine(ex.ToString());
      }
    }

    public void OnKeys(string Keys)
    {
    }

    public void OnCreditCard(string Caption)
    {
    }

    public void OnGetInput(string Input)
    {
    }

    public void OnPrint(Binary Data, string FileName, DateTime Date)
    {
    }

    public void OnSetOutput(string Output, bool State)
    {
    }

    /// <summary>
    /// Only records the version the server reports; no check is made against it.
    /// </summary>
    public void OnVersion(string Version)
    {
      try
      {
        System.Diagnostics.Trace.WriteLine(string.Format("API Version {0} detected", Version));
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine(ex.ToString());
      }
    }

    #endregion


  }
}
