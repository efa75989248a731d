/*
 * Declares the kiosk service contract in three forms: the direct calls, the same calls split into
 * Begin/End pairs, and the event sink that the server calls back on. Each of the twelve service
 * methods has a Begin method taking the same arguments plus a callback and user state. That Begin
 * method returns an IAsyncResult, which goes to the matching End method. The End method gives back
 * what the direct call returns, or nothing for void calls. Signatures and print data travel as the
 * RemObjects Binary type.
 */
using System;
using RemObjects.SDK.Types;

namespace Unattended
{
  /// <summary>
  /// The kiosk server's service, as KioskService_Proxy calls it.
  /// </summary>
  public interface IKioskService
  {
    /// <summary>
    /// The card is identified by two 32-bit integers, a site code and an access code.
    /// </summary>
    void CardScanned(Int32 SiteCode, Int32 AccessCode);
    void CompleteStep(System.String Entry);
    void Confirmed();
    System.String[] GetStationList();
    System.String GetWeight();
    System.Boolean Login(System.String Station);
    void LogOut();
    System.Boolean Ping();
    void ProcessCreditCard(System.String Track1, System.String Track2, System.String Track3);
    void Reset();
    /// <summary>
    /// The signature is sent as a Binary, the same type OnPrint receives its data in.
    /// </summary>
    void SaveSignature(Binary Signature);
    void SendKeys(System.String Keys);
  }

  /// <summary>
  /// The same service as Begin/End pairs, as KioskService_AsyncProxy calls it.
  /// </summary>
  public interface IKioskService_Async
  {
    /// <summary>
    /// In the standard Begin/End pattern, the End call with the returned IAsyncResult delivers the
    /// result and rethrows any failure of the call.
    /// </summary>
    IAsyncResult BeginCardScanned(Int32 SiteCode, Int32 AccessCode, AsyncCallback __Callback, object __UserData);
    void EndCardScanned(IAsyncResult __AsyncResult);
    IAsyncResult BeginCompleteStep(System.String Entry, AsyncCallback __Callback, object __UserData);
    void EndCompleteStep(IAsyncResult __AsyncResult);
    IAsyncResult BeginConfirmed(AsyncCallback __Callback, object __UserData);
    void EndConfirmed(IAsyncResult __AsyncResult);
    IAsyncResult BeginGetStationList(AsyncCallback __Callback, object __UserData);
    /// <summary>
    /// EndGetStationList yields the same string array GetStationList returns.
    /// </summary>
    System.String[] EndGetStationList(IAsyncResult __AsyncResult);
    IAsyncResult BeginGetWeight(AsyncCallback __Callback, object __UserData);
    System.String EndGetWeight(IAsyncResult __AsyncResult);
    IAsyncResult BeginLogin(System.String Station, AsyncCallback __Callback, object __UserData);
    /// <summary>
    /// EndLogin carries Login's Boolean answer.
    /// </summary>
    System.Boolean EndLogin(IAsyncResult __AsyncResult);
    IAsyncResult BeginLogOut(AsyncCallback __Callback, object __UserData);
    void EndLogOut(IAsyncResult __AsyncResult);
    IAsyncResult BeginPing(AsyncCallback __Callback, object __UserData);
    System.Boolean EndPing(IAsyncResult __AsyncResult);
    IAsyncResult BeginProcessCreditCard(System.String Track1, System.String Track2, System.String Track3, AsyncCallback __Callback, object __UserData);
    void EndProcessCreditCard(IAsyncResult __AsyncResult);
    IAsyncResult BeginReset(AsyncCallback __Callback, object __UserData);
    void EndReset(IAsyncResult __AsyncResult);
    IAsyncResult BeginSaveSignature(Binary Signature, AsyncCallback __Callback, object __UserData);
    void EndSaveSignature(IAsyncResult __AsyncResult);
    IAsyncResult BeginSendKeys(System.String Keys, AsyncCallback __Callback, object __UserData);
    void EndSendKeys(IAsyncResult __AsyncResult);
  }

  /// <summary>
  /// The events the kiosk server pushes, as KioskEventSink_EventSinkInvoker hands them on.
  /// </summary>
  public interface IKioskEventSink
  {
    /// <summary>
    /// Every sink method returns void, so no answer goes back to the server through the sink
    /// itself.
    /// </summary>
    void OnConfirm(string Caption, ListItem[] Items);
    void OnCreditCard(string Caption);
    void OnGallery(string Caption, GalleryItem[] Items);
    void OnGetInput(string Input);
    void OnIdle(string Caption);
    void OnKeys(string Keys);
    void OnList(string Caption, ListItem[] Items);
    void OnMenu(MenuItem[] Items);
    void OnMessageDialog(string Caption, string Text, MenuItem[] Buttons);
    /// <summary>
    /// The number prompt's default arrives as a string, just like the string prompt's.
    /// </summary>
    void OnNumberPrompt(string Caption, string DefaultValue);
    /// <summary>
    /// A print job arrives as Binary data with a file name and a DateTime.
    /// </summary>
    void OnPrint(Binary Data, string FileName, DateTime Date);
    void OnSetOutput(string Output, bool State);
    void OnSignature(string Caption);
    void OnStationReset();
    void OnStringPrompt(string Caption, string DefaultValue);
    void OnVersion(string Version);
    void OnWeightChange(string Weight);
  }
}
