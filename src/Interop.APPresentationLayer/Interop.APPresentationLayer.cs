/*
 * Declares the managed side of a set of COM components, so .NET code can create them and call
 * their members. Each class marked ComImport is created by its Guid, and its extern members have
 * no managed body: the runtime forwards every call to the COM object. Each interface sets the
 * dispatch id of each member through DispId. Three utility classes share the ITaskComUtility
 * members, with dispatch ids 4 through 10, and two of them also implement a second interface of
 * their own. An event provider takes an object, casts it to IConnectionPointContainer, and must
 * have Init run before its connection point and sink list are set.
 */
namespace Interop.APPresentationLayer
{
  using System;
  using System.Collections;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;
  using System.Runtime.InteropServices.ComTypes;


  /// <summary>
  /// Managed sink object for the vendor categorize events, hidden from type library browsers;
  /// m_dwCookie is public so the code that registers this sink can store and read its registration
  /// value.
  /// </summary>
  [ClassInterface(ClassInterfaceType.None)]
  [TypeLibType(TypeLibTypeFlags.FHidden)]
  public sealed class _IVendorCategorizeEvents_SinkHelper : _IVendorCategorizeEvents
  {
    public int m_dwCookie;

    internal _IVendorCategorizeEvents_SinkHelper()
    {
      // Starts at zero, so a freshly built helper carries no registration value.
      this.m_dwCookie = 0;
    }
  }


  internal sealed partial class _IVendorCategorizeEvents_EventProvider : _IVendorCategorizeEvents_Event, IDisposable
  {
    /// <summary>
    /// Set only by the constructor, from the object passed in; Init reads it to find the connection
    /// point.
    /// </summary>
    private IConnectionPointContainer m_ConnectionPointContainer;
    /// <summary>
    /// Stays null until Init runs, and Init replaces it with a new empty list each time.
    /// </summary>
    private ArrayList m_aEventSinkHelpers;
    /// <summary>
    /// Null until Init stores what FindConnectionPoint returned.
    /// </summary>
    private IConnectionPoint m_ConnectionPoint;

    /// <summary>
    /// Looks up one connection point on the container by a fixed interface id, then creates the
    /// sink list. FindConnectionPoint in ComTypes turns a failing HRESULT into an exception, so on
    /// failure neither field below is assigned.
    /// </summary>
    private void Init()
    {
      IConnectionPoint connectionPoint = (IConnectionPoint) null;
      // Guid(byte[]) needs exactly 16 bytes; it reads the first four as a little-endian int, the
      // next two pairs as little-endian shorts, and the last eight in order.
      Guid guid = new Guid(new byte[]
     {
      (byte) 240,
      (byte) 49,
      (byte) 50,
      (byte) 136,
      (byte) 237,
      (byte) 107,
      (byte) 58,
      (byte) 66,
      (byte) 176,
      (byte) 237,
      (byte) 9,
      (byte) 143,
      (byte) 137,
      (byte) 53,
      (byte) 24,
      (byte) 89
     });
      // The id is passed by reference because the interface signature declares it ref; the found
      // point comes back through the out argument.
      this.m_ConnectionPointContainer.FindConnectionPoint(ref guid, out connectionPoint);
      this.m_ConnectionPoint = connectionPoint;
      // Created after the lookup, so a failed lookup leaves the list null.
      this.m_aEventSinkHelpers = new ArrayList();
    }

    /// <summary>
    /// The cast throws InvalidCastException if the object does not implement
    /// IConnectionPointContainer; a null argument passes the cast and fails only when Init calls
    /// FindConnectionPoint.
    /// </summary>
    public _IVendorCategorizeEvents_EventProvider(object RCW)
    {
      this.m_ConnectionPointContainer = (IConnectionPointContainer) RCW;
    }

    /// <summary>
    /// Tells the garbage collector not to finalize this instance; no field is changed.
    /// </summary>
    public void Dispose()
    {
      GC.SuppressFinalize((object) this);
    }
  }

  /// <summary>
  /// COM class created through its Guid; its three members use dispatch ids 1 to 3, the same ids
  /// IAPAttachmentsAndCustomFields declares for them.
  /// </summary>
  [ComImport]
  [TypeLibType((short) 2)]
  [Guid("6A19573D-5F10-4390-96E2-CE7516EE5303")]
  [ClassInterface(ClassInterfaceType.None)]
  public class APAttachmentsAndCustomFieldsClass : IAPAttachmentsAndCustomFields, APAttachmentsAndCustomFields
  {
    /// <summary>
    /// The key arrives as a double, so callers holding integer keys convert them; whole numbers up
    /// to 2^53 convert exactly.
    /// </summary>
    [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void LaunchAttachments([In] double keyID);

    /// <summary>
    /// windowTitle is marshaled as a BSTR and helpId as a 16-bit unsigned value, range 0 to 65535.
    /// </summary>
    [DispId(2)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void LaunchCustomFields([In] double keyID, [In] [MarshalAs(UnmanagedType.BStr)] string windowTitle, [In] ushort helpId);

    /// <summary>
    /// The bool result comes back from the COM call and is converted to a managed bool.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(3)]
    public virtual extern bool AttachmentsExist([In] double keyID);
  }

  /// <summary>
  /// COM class exposing only the ITaskComUtility members, dispatch ids 4 through 10.
  /// </summary>
  [ComImport]
  [Guid("9D5C44E5-2C79-4438-AF39-241AB5D5B208")]
  [TypeLibType((short) 2)]
  [ClassInterface(ClassInterfaceType.None)]
  public class CreditCardComUtilityClass : ITaskComUtility, CreditCardComUtility
	{
    /// <summary>
    /// Unlike the attachments class above, this overload also takes a window handle, passed as a
    /// 32-bit int.
    /// </summary>
    [DispId(4)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void LaunchAttachments([In] double keyID, [In] int hWnd);

    [DispId(5)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void LaunchCustomFields([In] double keyID, [In] [MarshalAs(UnmanagedType.BStr)] string windowTitle, [In] ushort helpId);

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(6)]
    public virtual extern bool AttachmentsExist([In] double keyID);

    /// <summary>
    /// StartTask returns a bool and EndTask returns nothing; both are forwarded unchanged to the
    /// COM object.
    /// </summary>
    [DispId(7)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern bool StartTask();

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(8)]
    public virtual extern void EndTask();

    /// <summary>
    /// Returns a bool; the decision is made entirely by the COM object.
    /// </summary>
    [DispId(9)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern bool IsAuditActivityActive();

    /// <summary>
    /// The XML text is sent as a single BSTR; no checking happens on the managed side.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(10)]
    public virtual extern void WriteAuditActivity([In] [MarshalAs(UnmanagedType.BStr)] string auditActivityXml);
  }

  /// <summary>
  /// Interface with the three attachment and custom field members; a class that exposes them
  /// through it must keep the same dispatch ids 1 to 3.
  /// </summary>
  [TypeLibType((short) 4288)]
  [ComImport]
  [Guid("723AD0A3-0E0C-46D4-9A6B-EA55DD6C7DE3")]
  public interface IAPAttachmentsAndCustomFields
  {
    [DispId(1)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    void LaunchAttachments([In] double keyID);

    [DispId(2)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    void LaunchCustomFields([In] double keyID, [In] [MarshalAs(UnmanagedType.BStr)] string windowTitle, [In] ushort helpId);

    [DispId(3)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    bool AttachmentsExist([In] double keyID);
  }

  /// <summary>
  /// Dispatch ids 17 to 21; the class that implements this interface declares these members without
  /// DispId, so dispatch calls use the ids given here.
  /// </summary>
  [ComImport]
  [Guid("AB52B55C-D30C-4125-ADC8-8B171FFEDDEC")]
  [TypeLibType((short) 4288)]
  public interface ISubComplianceComUtility
  {
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(17)]
    int GetAPMFileNum();

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(18)]
    int GetJCMFileNum();

    /// <summary>
    /// The folder path comes back as a BSTR and becomes a managed string.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(19)]
    [return: MarshalAs(UnmanagedType.BStr)]
    string GetDataFolder();

    /// <summary>
    /// taskId is a 16-bit signed value, so only -32768 to 32767 can be passed.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(20)]
    void SetTaskId(short taskId);

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(21)]
    int GetCMMFileNum();
  }

  /// <summary>
  /// Shared task interface, dispatch ids 4 to 10, implemented by all three utility classes below.
  /// </summary>
  [ComImport]
  [Guid("74DF74EB-7786-4175-80E9-F51F27B41B8A")]
  [TypeLibType((short) 4288)]
  public interface ITaskComUtility
  {
    [DispId(4)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    void LaunchAttachments([In] double keyID, [In] int hWnd);

    [DispId(5)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    void LaunchCustomFields([In] double keyID, [In] [MarshalAs(UnmanagedType.BStr)] string windowTitle, [In] ushort helpId);

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(6)]
    bool AttachmentsExist([In] double keyID);

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(7)]
    bool StartTask();

    [DispId(8)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    void EndTask();

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(9)]
    bool IsAuditActivityActive();

    [DispId(10)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    void WriteAuditActivity([In] [MarshalAs(UnmanagedType.BStr)] string auditActivityXml);
  }

  /// <summary>
  /// Statement balance interface, dispatch ids 12 to 16; ids 11 and below are not declared on it.
  /// </summary>
  [TypeLibType((short) 4288)]
  [ComImport]
  [Guid("6882E771-830F-4299-AB98-B93F12A25F38")]
  public interface IVerifyStatementBalanceComUtility
  {
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(12)]
    void LaunchCreateStatementInvoiceTask([In] [MarshalAs(UnmanagedType.BStr)] string vendor);

    [DispId(13)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    void DoFinalProcessing();

    /// <summary>
    /// The lock and test members take the vendor as a BSTR and return a bool; the unlock member
    /// takes no vendor argument.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(14)]
    bool LockCreditCardVendorLockRecord([In] [MarshalAs(UnmanagedType.BStr)] string vendor);

    [DispId(15)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    void UnlockCreditCardVendorLockRecord();

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(16)]
    bool TestLockCreditCardVendorRecord([In] [MarshalAs(UnmanagedType.BStr)] string vendor);
  }

  /// <summary>
  /// Combines the shared task members with the ISubComplianceComUtility members; only the shared
  /// ones carry DispId on this class.
  /// </summary>
  [TypeLibType((short) 2)]
  [Guid("49885DB4-2319-41B8-89AD-D2A5789111C2")]
  [ClassInterface(ClassInterfaceType.None)]
  [ComImport]
  public class SubComplianceComUtilityClass : ITaskComUtility, SubComplianceComUtility, ISubComplianceComUtility
	{
    [DispId(4)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void LaunchAttachments([In] double keyID, [In] int hWnd);

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(5)]
    public virtual extern void LaunchCustomFields([In] double keyID, [In] [MarshalAs(UnmanagedType.BStr)] string windowTitle, [In] ushort helpId);

    [DispId(6)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern bool AttachmentsExist([In] double keyID);

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(7)]
    public virtual extern bool StartTask();

    [DispId(8)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void EndTask();

    [DispId(9)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern bool IsAuditActivityActive();

    [DispId(10)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void WriteAuditActivity([In] [MarshalAs(UnmanagedType.BStr)] string auditActivityXml);

    /// <summary>
    /// No DispId on this class, so dispatch calls rely on the id 17 declared in
    /// ISubComplianceComUtility.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern int GetAPMFileNum();

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern int GetJCMFileNum();

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [return: MarshalAs(UnmanagedType.BStr)]
    public virtual extern string GetDataFolder();

    /// <summary>
    /// Same 16-bit range as the interface declaration: -32768 to 32767.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void SetTaskId(short taskId);

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern int GetCMMFileNum();
	}

  /// <summary>
  /// ComSourceInterfaces names the event interface by its full type name; the trailing double null
  /// ends the list of names.
  /// </summary>
  [ClassInterface(ClassInterfaceType.None)]
  [Guid("57014012-0B3A-4ECA-BF2B-8602F3853C88")]
  [ComSourceInterfaces("Interop.APPresentationLayer._IVendorCategorizeEvents\0\0")]
  [ComImport]
  [TypeLibType((short) 2)]
  public class VendorCategorizeClass : Interop.ABExtensionInterfaces.ICategorizeContact, VendorCategorize, _IVendorCategorizeEvents_Event, Interop.tsFactoryManager.IRequireFactoryManager, Interop.tsAuthInterfaces.IRequireSecurity
  {
    /// <summary>
    /// Read-only property with dispatch id 1; only a getter is declared.
    /// </summary>
    [DispId(1)]
    public virtual extern bool IsCategorized
    {
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      get;
    }

    /// <summary>
    /// Read-only text property with dispatch id 2, returned as a BSTR.
    /// </summary>
    [DispId(2)]
    public virtual extern string Label
    {
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      [return: MarshalAs(UnmanagedType.BStr)]
      get;
    }

    /// <summary>
    /// Passes the property collection as a COM interface pointer, not as a copy of its contents.
    /// </summary>
    [DispId(3)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void SetPrefill([In] [MarshalAs(UnmanagedType.Interface)] Interop.tsComUtils.PairCollection pProperties);

    /// <summary>
    /// CanCategorize and DoCategorization each return a bool computed by the COM object; no order
    /// between them is enforced on the managed side.
    /// </summary>
    [DispId(4)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern bool CanCategorize();

    [DispId(5)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern bool DoCategorization();

    /// <summary>
    /// Hands the factory object to the COM component as an interface pointer; this member has no
    /// DispId on this class.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void SetFactoryManager([In] [MarshalAs(UnmanagedType.Interface)] Interop.tsObjectFactory.Factory pFactoryManager);

    /// <summary>
    /// Hands the security object over as an interface pointer; like SetFactoryManager, it has no
    /// DispId here.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void SetSecurityManager([In] [MarshalAs(UnmanagedType.Interface)] Interop.tsAuthInterfaces.ISecurity pSecurityManager);
  }

  /// <summary>
  /// Combines the shared task members, ids 4 to 10, with the statement balance members, whose ids
  /// 12 to 16 come from IVerifyStatementBalanceComUtility.
  /// </summary>
  [TypeLibType((short) 2)]
  [ClassInterface(ClassInterfaceType.None)]
  [ComImport]
  [Guid("86CB663F-3E6C-4659-A050-B030197B8FD7")]
  public class VerifyStatementBalanceComUtilityClass : ITaskComUtility, VerifyStatementBalanceComUtility, IVerifyStatementBalanceComUtility
  {
    /// <summary>
    /// Same signature and dispatch id as the shared interface: key as a double and window handle as
    /// an int.
    /// </summary>
    [DispId(4)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void LaunchAttachments([In] double keyID, [In] int hWnd);

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(5)]
    public virtual extern void LaunchCustomFields([In] double keyID, [In] [MarshalAs(UnmanagedType.BStr)] string windowTitle, [In] ushort helpId);

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(6)]
    public virtual extern bool AttachmentsExist([In] double keyID);

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    [DispId(7)]
    public virtual extern bool StartTask();

    [DispId(8)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void EndTask();

    [DispId(9)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern bool IsAuditActivityActive();

    [DispId(10)]
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void WriteAuditActivity([In] [MarshalAs(UnmanagedType.BStr)] string auditActivityXml);

    /// <summary>
    /// Declared without DispId, so dispatch calls use id 12 from the interface; the vendor is sent
    /// as a BSTR.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void LaunchCreateStatementInvoiceTask([In] [MarshalAs(UnmanagedType.BStr)] string vendor);

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void DoFinalProcessing();

    /// <summary>
    /// Returns the bool from the COM lock call; the matching unlock below takes no vendor argument.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern bool LockCreditCardVendorLockRecord([In] [MarshalAs(UnmanagedType.BStr)] string vendor);

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern void UnlockCreditCardVendorLockRecord();

    /// <summary>
    /// Returns the bool from the COM test call; nothing is cached on the managed side between
    /// calls.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
    public virtual extern bool TestLockCreditCardVendorRecord([In] [MarshalAs(UnmanagedType.BStr)] string vendor);
	}
  
}
