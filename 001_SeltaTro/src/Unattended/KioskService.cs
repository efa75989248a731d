/*
 * Client-side proxies for a remote service named KioskService in the Unattended namespace, built
 * on the RemObjects SDK. KioskService_Proxy makes blocking calls: each method takes a message from
 * the base class and initializes it as a request naming the service, the active interface and the
 * operation. It then writes the arguments by name, finalizes and dispatches the message, reads any
 * result back from that same message and clears it. KioskService_AsyncProxy splits each operation
 * into a Begin method that sends the request and an End method that reads the reply and clears the
 * message. CoKioskService creates the blocking proxy as an IKioskService.
 */
using System;
using System.Windows.Forms;
using RemObjects.SDK.Types;


namespace Unattended
{
  /// <summary>
  /// Implements IKioskService by turning each call into one round trip on the channel given at
  /// construction; it declares no fields, so all state lives in the base Proxy.
  /// </summary>
  public class KioskService_Proxy : RemObjects.SDK.Proxy, IKioskService
  {
    
    public KioskService_Proxy(RemObjects.SDK.IMessage aMessage, RemObjects.SDK.IClientChannel aClientChannel) : base (aMessage, aClientChannel)
    {
    }
    
    /// <summary>
    /// Forwards an explicit interface name to the base class alongside the message and channel.
    /// </summary>
    public KioskService_Proxy(RemObjects.SDK.IMessage aMessage, RemObjects.SDK.IClientChannel aClientChannel, string aOverrideInterfaceName) : base (aMessage, aClientChannel, aOverrideInterfaceName)
    {
    }
    
    public KioskService_Proxy(RemObjects.SDK.IRemoteService aRemoteService) : base (aRemoteService)
    {
    }
    
    public KioskService_Proxy(RemObjects.SDK.IRemoteService aRemoteService, string aOverrideInterfaceName) : base (aRemoteService, aOverrideInterfaceName)
    {
    }
    
    /// <summary>
    /// Returns the service name as a literal; it must match the name the server publishes, and the
    /// async proxy below repeats the same literal.
    /// </summary>
    protected override System.String __GetInterfaceName()
    {
      return "KioskService";
    }
    
    public virtual void CardScanned(Int32 SiteCode, Int32 AccessCode)
    {
      // Each call takes its message from the base class and clears it at the end, so no call's
      // data stays in the message afterwards.
      RemObjects.SDK.IMessage __msg = __GetMessage();
      // The second argument is the service namespace and the last is the operation name; together
      // with the parameter names written next they must match the server's definition, or the
      // request no longer matches that operation.
      __msg.InitializeRequestMessage(__ClientChannel, "Unattended", __GetActiveInterfaceName(), "CardScanned");
      // Both codes go out as 32-bit integers under the names SiteCode and AccessCode, in that
      // order.
      __msg.WriteInt32("SiteCode", SiteCode);
      __msg.WriteInt32("AccessCode", AccessCode);
      // Called only after every parameter is written and before the message is dispatched.
      __msg.FinalizeMessage();
      // Dispatch sends the request over the channel; this operation returns nothing, so no reply
      // value is read.
      __ClientChannel.Dispatch(__msg);
      // Runs only after Dispatch returns; if Dispatch throws, the exception reaches the caller and
      // this line is skipped.
      __msg.Clear();
    }
    
    public virtual void CompleteStep(System.String Entry)
    {
      RemObjects.SDK.IMessage __msg = __GetMessage();
      __msg.InitializeRequestMessage(__ClientChannel, "Unattended", __GetActiveInterfaceName(), "CompleteStep");
      // Entry is streamed with the ANSI string writer, as are the other string parameters of this
      // service.
      __msg.WriteAnsiString("Entry", Entry);
      __msg.FinalizeMessage();
      __ClientChannel.Dispatch(__msg);
      __msg.Clear();
    }
    
    public virtual void Confirmed()
    {
      RemObjects.SDK.IMessage __msg = __GetMessage();
      __msg.InitializeRequestMessage(__ClientChannel, "Unattended", __GetActiveInterfaceName(), "Confirmed");
      // With no arguments the message carries only the service, interface and operation names set
      // above.
      __msg.FinalizeMessage();
      __ClientChannel.Dispatch(__msg);
      __msg.Clear();
    }
    
    public virtual System.String[] GetStationList()
    {
      RemObjects.SDK.IMessage __msg = __GetMessage();
      __msg.InitializeRequestMessage(__ClientChannel, "Unattended", __GetActiveInterfaceName(), "GetStationList");
      __msg.FinalizeMessage();
      __ClientChannel.Dispatch(__msg);
      // The station list is read with the WideString format and cast to string[]; this format must
      // match what the server writes for the array to read back as sent.
      System.String[] Result = (System.String[])__msg.Read("Result", typeof(System.String[]), RemObjects.SDK.StreamingFormat.WideString);
      __msg.Clear();
      return Result;
    }
    
    public virtual System.String GetWeight()
    {
      RemObjects.SDK.IMessage __msg = __GetMessage();
      __msg.InitializeRequestMessage(__ClientChannel, "Unattended", __GetActiveInterfaceName(), "GetWeight");
      __msg.FinalizeMessage();
      __ClientChannel.Dispatch(__msg);
      // The weight comes back as an ANSI string rather than a number, so any parsing is left to
      // the caller.
      System.String Result = __msg.ReadAnsiString("Result");
      __msg.Clear();
      return Result;
    }
    
    public virtual System.Boolean Login(System.String Station)
    {
      RemObjects.SDK.IMessage __msg = __GetMessage();
      __msg.InitializeRequestMessage(__ClientChannel, "Unattended", __GetActiveInterfaceName(), "Login");
      __msg.WriteAnsiString("Station", Station);
      __msg.FinalizeMessage();
      __ClientChannel.Dispatch(__msg);
      // The Boolean Result must be read before Clear on the next line empties the message.
      System.Boolean Result = __msg.ReadBoolean("Result");
      __msg.Clear();
      return Result;
    }
    
    public virtual void LogOut()
    {
      RemObjects.SDK.IMessage __msg = __GetMessage();
      __msg.InitializeRequestMessage(__ClientChannel, "Unattended", __GetActiveInterfaceName(), "LogOut");
      __msg.FinalizeMessage();
      __ClientChannel.Dispatch(__msg);
      __msg.Clear();
    }
    
    public virtual System.Boolean Ping()
    {
      RemObjects.SDK.IMessage __msg = __GetMessage();
      __msg.InitializeRequestMessage(__ClientChannel, "Unattended", __GetActiveInterfaceName(), "Ping");
      __msg.FinalizeMessage();
      __ClientChannel.Dispatch(__msg);
      // Same read-then-clear order as Login: the reply's Result is taken first, then the message
      // is cleared.
      System.Boolean Result = __msg.ReadBoolean("Result");
      __msg.Clear();
      return Result;
    }
    
    public virtual void ProcessCreditCard(System.String Track1, System.String Track2, System.String Track3)
    {
      RemObjects.SDK.IMessage __msg = __GetMessage();
      __msg.InitializeRequestMessage(__ClientChannel, "Unattended", __GetActiveInterfaceName(), "ProcessCreditCard");
      // The three tracks are written as ANSI strings in the order Track1, Track2, Track3, with no
      // check here for empty or null values.
      __msg.WriteAnsiString("Track1", Track1);
      __msg.WriteAnsiString("Track2", Track2);
      __msg.WriteAnsiString("Track3", Track3);
      __msg.FinalizeMessage();
      __ClientChannel.Dispatch(__msg);
      __msg.Clear();
    }
    
    public virtual void Reset()
    {
      RemObjects.SDK.IMessage __msg = __GetMessage();
      __msg.InitializeRequestMessage(__ClientChannel, "Unattended", __GetActiveInterfaceName(), "Reset");
      __msg.FinalizeMessage();
      __ClientChannel.Dispatch(__msg);
      __msg.Clear();
    }
    
    public virtual void SaveSignature(RemObjects.SDK.Types.Binary Signature)
    {
      RemObjects.SDK.IMessage __msg = __GetMessage();
      __msg.InitializeRequestMessage(__ClientChannel, "Unattended", __GetActiveInterfaceName(), "SaveSignature");
      // Binary data uses the generic Write with an explicit type and the default streaming format
      // instead of a typed string or integer writer.
      __msg.Write("Signature", Signature, typeof(RemObjects.SDK.Types.Binary), RemObjects.SDK.StreamingFormat.Default);
      __msg.FinalizeMessage();
      __ClientChannel.Dispatch(__msg);
      __msg.Clear();
    }
    
    public virtual void SendKeys(System.String Keys)
    {
      RemObjects.SDK.IMessage __msg = __GetMessage();
      __msg.InitializeRequestMessage(__ClientChannel, "Unattended", __GetActiveInterfaceName(), "SendKeys");
      // Keys goes out as a single ANSI string under the parameter name Keys.
      __msg.WriteAnsiString("Keys", Keys);
      __msg.FinalizeMessage();
      __ClientChannel.Dispatch(__msg);
      __msg.Clear();
    }
  }
  
  /// <summary>
  /// Factory that returns the blocking proxy typed as IKioskService, so callers depend only on the
  /// interface; each Create call makes a new proxy.
  /// </summary>
  public class CoKioskService
  {
    
    public static IKioskService Create(RemObjects.SDK.IMessage aMessage, RemObjects.SDK.IClientChannel aClientChannel)
    {
      return new KioskService_Proxy(aMessage, aClientChannel);
    }
    
    public static IKioskService Create(RemObjects.SDK.IRemoteService aRemoteService)
    {
      return new KioskService_Proxy(aRemoteService);
    }
  }
  
  /// <summary>
  /// Each Begin method builds and sends a request without waiting and returns the channel's
  /// IAsyncResult; the matching End method must receive that result to read the reply and clear its
  /// message.
  /// </summary>
  public class KioskService_AsyncProxy : RemObjects.SDK.AsyncProxy, IKioskService_Async
  {
    
    public KioskService_AsyncProxy(RemObjects.SDK.IMessage aMessage, RemObjects.SDK.IClientChannel aClientChannel) : base (aMessage, aClientChannel)
    {
    }
    
    public KioskService_AsyncProxy(RemObjects.SDK.IMessage aMessage, RemObjects.SDK.IClientChannel aClientChannel, string aOverrideInterfaceName) : base (aMessage, aClientChannel, aOverrideInterfaceName)
    {
    }
    
    public KioskService_AsyncProxy(RemObjects.SDK.IRemoteService aRemoteService) : base (aRemoteService)
    {
    }
    
    public KioskService_AsyncProxy(RemObjects.SDK.IRemoteService aRemoteService, string aOverrideInterfaceName) : base (aRemoteService, aOverrideInterfaceName)
    {
    }
    
    protected override System.String __GetInterfaceName()
    {
      return "KioskService";
    }
    
    /// <summary>
    /// Writes the same parameters as the blocking CardScanned; the callback and user data go to
    /// AsyncDispatch unchanged.
    /// </summary>
    public virtual System.IAsyncResult BeginCardScanned(System.Int32 SiteCode, System.Int32 AccessCode, System.AsyncCallback __Callback, object __UserData)
    {
      RemObjects.SDK.IMessage __msg = __GetMessage();
      __msg.InitializeRequestMessage(__ClientChannel, "Unattended", __GetActiveInterfaceName(), "CardScanned");
      __msg.WriteInt32("SiteCode", SiteCode);
      __msg.WriteInt32("AccessCode", AccessCode);
      __msg.FinalizeMessage();
      // The message is not cleared here; EndCardScanned clears it, so a Begin call with no
      // matching End leaves it uncleared.
      return __ClientChannel.AsyncDispatch(__msg, __Callback, __UserData);
    }
    
    /// <summary>
    /// Reaches the message through IClientAsyncResult; passing an object that does not implement
    /// that interface fails the cast with InvalidCastException.
    /// </summary>
    public virtual void EndCardScanned(System.IAsyncResult __AsyncResult)
    {
      ((RemObjects.SDK.IClientAsyncResult)__AsyncResult).Message.Clear();
    }
    
    public virtual System.IAsyncResult BeginCompleteStep(System.String Entry, System.AsyncCallback __Callback, object __UserData)
    {
      RemObjects.SDK.IMessage __msg = __GetMessage();
      __msg.InitializeRequestMessage(__ClientChannel, "Unattended", __GetActiveInterfaceName(), "CompleteStep");
      __msg.WriteAnsiString("Entry", Entry);
      __msg.FinalizeMessage();
      return __ClientChannel.AsyncDispatch(__msg, __Callback, __UserData);
    }
    
    public virtual void EndCompleteStep(System.IAsyncResult __AsyncResult)
    {
      ((RemObjects.SDK.IClientAsyncResult)__AsyncResult).Message.Clear();
    }
    
    public virtual System.IAsyncResult BeginConfirmed(System.AsyncCallback __Callback, object __UserData)
    {
      RemObjects.SDK.IMessage __msg = __GetMessage();
      __msg.InitializeRequestMessage(__ClientChannel, "Unattended", __GetActiveInterfaceName(), "Confirmed");
      __msg.FinalizeMessage();
      return __ClientChannel.AsyncDispatch(__msg, __Callback, __UserData);
    }
    
    public virtual void EndConfirmed(System.IAsyncResult __AsyncResult)
    {
      ((RemObjects.SDK.IClientAsyncResult)__AsyncResult).Message.Clear();
    }
    
    public virtual System.IAsyncResult BeginGetStationList(System.AsyncCallback __Callback, object __UserData)
    {
      RemObjects.SDK.IMessage __msg = __GetMessage();
      __msg.InitializeRequestMessage(__ClientChannel, "Unattended", __GetActiveInterfaceName(), "GetStationList");
      __msg.FinalizeMessage();
      return __ClientChannel.AsyncDispatch(__msg, __Callback, __UserData);
    }
    
    public virtual System.String[] EndGetStationList(System.IAsyncResult __AsyncResult)
    {
      // The reply is read from the message carried by the async result, not from a new one taken
      // from the base class.
      RemObjects.SDK.IMessage __msg = ((RemObjects.SDK.IClientAsyncResult)__AsyncResult).Message;
      // Uses the same WideString format as the blocking GetStationList so both proxies decode the
      // array alike.
      System.String[] Result = (System.String[])__msg.Read("Result", typeof(System.String[]), RemObjects.SDK.StreamingFormat.WideString);
      __msg.Clear();
      return Result;
    }
    
    public virtual System.IAsyncResult BeginGetWeight(System.AsyncCallback __Callback, object __UserData)
    {
      RemObjects.SDK.IMessage __msg = __GetMessage();
      __msg.InitializeRequestMessage(__ClientChannel, "Unattended", __GetActiveInterfaceName(), "GetWeight");
      __msg.FinalizeMessage();
      return __ClientChannel.AsyncDispatch(__msg, __Callback, __UserData);
    }
    
    public virtual System.String EndGetWeight(System.IAsyncResult __AsyncResult)
    {
      RemObjects.SDK.IMessage __msg = ((RemObjects.SDK.IClientAsyncResult)__AsyncResult).Message;
      // As in the blocking GetWeight, the weight arrives as an ANSI string.
      System.String Result = __msg.ReadAnsiString("Result");
      __msg.Clear();
      return Result;
    }
    
    public virtual System.IAsyncResult BeginLogin(System.String Station, System.AsyncCallback __Callback, object __UserData)
    {
      RemObjects.SDK.IMessage __msg = __GetMessage();
      __msg.InitializeRequestMessage(__ClientChannel, "Unattended", __GetActiveInterfaceName(), "Login");
      __msg.WriteAnsiString("Station", Station);
      __msg.FinalizeMessage();
      return __ClientChannel.AsyncDispatch(__msg, __Callback, __UserData);
    }
    
    public virtual System.Boolean EndLogin(System.IAsyncResult __AsyncResult)
    {
      RemObjects.SDK.IMessage __msg = ((RemObjects.SDK.IClientAsyncResult)__AsyncResult).Message;
      // Result is read before Clear, in the same order as the blocking Login.
      System.Boolean Result = __msg.ReadBoolean("Result");
      __msg.Clear();
      return Result;
    }
    
    public virtual System.IAsyncResult BeginLogOut(System.AsyncCallback __Callback, object __UserData)
    {
      RemObjects.SDK.IMessage __msg = __GetMessage();
      __msg.InitializeRequestMessage(__ClientChannel, "Unattended", __GetActiveInterfaceName(), "LogOut");
      __msg.FinalizeMessage();
      return __ClientChannel.AsyncDispatch(__msg, __Callback, __UserData);
    }
    
    public virtual void EndLogOut(System.IAsyncResult __AsyncResult)
    {
      ((RemObjects.SDK.IClientAsyncResult)__AsyncResult).Message.Clear();
    }
    
    public virtual System.IAsyncResult BeginPing(System.AsyncCallback __Callback, object __UserData)
    {
      RemObjects.SDK.IMessage __msg = __GetMessage();
      __msg.InitializeRequestMessage(__ClientChannel, "Unattended", __GetActiveInterfaceName(), "Ping");
      __msg.FinalizeMessage();
      return __ClientChannel.AsyncDispatch(__msg, __Callback, __UserData);
    }
    
    public virtual System.Boolean EndPing(System.IAsyncResult __AsyncResult)
    {
      RemObjects.SDK.IMessage __msg = ((RemObjects.SDK.IClientAsyncResult)__AsyncResult).Message;
      // Reads the Boolean reply before clearing, mirroring the blocking Ping.
      System.Boolean Result = __msg.ReadBoolean("Result");
      __msg.Clear();
      return Result;
    }
    
    public virtual System.IAsyncResult BeginProcessCreditCard(System.String Track1, System.String Track2, System.String Track3, System.AsyncCallback __Callback, object __UserData)
    {
      RemObjects.SDK.IMessage __msg = __GetMessage();
      __msg.InitializeRequestMessage(__ClientChannel, "Unattended", __GetActiveInterfaceName(), "ProcessCreditCard");
      // Track strings are written in the same order and format as the blocking ProcessCreditCard.
      __msg.WriteAnsiString("Track1", Track1);
      __msg.WriteAnsiString("Track2", Track2);
      __msg.WriteAnsiString("Track3", Track3);
      __msg.FinalizeMessage();
      return __ClientChannel.AsyncDispatch(__msg, __Callback, __UserData);
    }
    
    public virtual void EndProcessCreditCard(System.IAsyncResult __AsyncResult)
    {
      ((RemObjects.SDK.IClientAsyncResult)__AsyncResult).Message.Clear();
    }
    
    public virtual System.IAsyncResult BeginReset(System.AsyncCallback __Callback, object __UserData)
    {
      RemObjects.SDK.IMessage __msg = __GetMessage();
      __msg.InitializeRequestMessage(__ClientChannel, "Unattended", __GetActiveInterfaceName(), "Reset");
      __msg.FinalizeMessage();
      return __ClientChannel.AsyncDispatch(__msg, __Callback, __UserData);
    }
    
    public virtual void EndReset(System.IAsyncResult __AsyncResult)
    {
      ((RemObjects.SDK.IClientAsyncResult)__AsyncResult).Message.Clear();
    }
    
    public virtual System.IAsyncResult BeginSaveSignature(RemObjects.SDK.Types.Binary Signature, System.AsyncCallback __Callback, object __UserData)
    {
      RemObjects.SDK.IMessage __msg = __GetMessage();
      __msg.InitializeRequestMessage(__ClientChannel, "Unattended", __GetActiveInterfaceName(), "SaveSignature");
      // Signature is streamed with the same explicit Binary type and default format as the
      // blocking SaveSignature.
      __msg.Write("Signature", Signature, typeof(RemObjects.SDK.Types.Binary), RemObjects.SDK.StreamingFormat.Default);
      __msg.FinalizeMessage();
      return __ClientChannel.AsyncDispatch(__msg, __Callback, __UserData);
    }
    
    public virtual void EndSaveSignature(System.IAsyncResult __AsyncResult)
    {
      ((RemObjects.SDK.IClientAsyncResult)__AsyncResult).Message.Clear();
    }
    
    public virtual System.IAsyncResult BeginSendKeys(System.String Keys, System.AsyncCallback __Callback, object __UserData)
    {
      RemObjects.SDK.IMessage __msg = __GetMessage();
      __msg.InitializeRequestMessage(__ClientChannel, "Unattended", __GetActiveInterfaceName(), "SendKeys");
      __msg.WriteAnsiString("Keys", Keys);
      __msg.FinalizeMessage();
      return __ClientChannel.AsyncDispatch(__msg, __Callback, __UserData);
    }
    
    /// <summary>
    /// Like every void End method here it only clears the message, and it is meant to be called
    /// once for each BeginSendKeys result.
    /// </summary>
    public virtual void EndSendKeys(System.IAsyncResult __AsyncResult)
    {
      ((RemObjects.SDK.IClientAsyncResult)__AsyncResult).Message.Clear();
    }
  }
}
