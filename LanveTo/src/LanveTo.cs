/*
 * Declares the managed side of a COM component so .NET code can create it, call it and receive its
 * events. The class marked ComImport is created by its class GUID, and every call on it goes to
 * the COM object through the runtime with no managed body. Events flow the other way: the
 * component calls the dispinterface methods, and the runtime forwards them to handlers typed by
 * the delegates. The locale manager hands out its language list as an IDispatch that is read
 * through the variant collection interface.
 */
namespace LanveTo
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// It has no InterfaceType attribute, so the runtime treats it as dual. Early-bound calls use
    /// vtable slots in declaration order, so reordering or inserting members here breaks calls even
    /// when the DispIds stay the same.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("B007D6B6-7341-4A05-A9E7-C310CD489D40")]
    public interface IWelbeViaClient
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Activate();
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Deactivate();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
        void Init();
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ShutDown();
        /// <summary>
        /// Both strings cross as BSTRs marked In, so only the caller's values go in. The int is the
        /// method's return value; a failing HRESULT from the component is turned into an exception
        /// by the runtime.
        /// </summary>
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int LoginCode([In, MarshalAs(UnmanagedType.BStr)] string abs_Code, [In, MarshalAs(UnmanagedType.BStr)] string abs_Ip);
        /// <summary>
        /// A bool on a COM interface marshals as VARIANT_BOOL by default, so the component's -1 and
        /// 0 arrive as true and false.
        /// </summary>
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool Logout([In, MarshalAs(UnmanagedType.BStr)] string abs_Ip);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool UpdateCredit([In, MarshalAs(UnmanagedType.BStr)] string abs_Code, [In] double ad_NewValue, [In, MarshalAs(UnmanagedType.BStr)] string abs_Ip);
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        double CurrentCredit([In, MarshalAs(UnmanagedType.BStr)] string abs_Ip);
        [DispId(9), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool IsConnected();
    }

    /// <summary>
    /// This is the interface the class implements. It also adds the error texts, base price and
    /// server interval to what IWelbeViaClient offers.
    /// </summary>
    [ComImport, Guid("687543B7-BADA-4334-B275-2529CB2FD6F0"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IWelbeViaClientCom
    {
        /// <summary>
        /// The same member names as in IWelbeViaClient carry different DispIds here. Init is 50
        /// here and 3 there, and LoginCode is 0x33 (51) against 5, so a late-bound call must use
        /// the ids of the interface it goes through.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        double CurrentCredit([In, MarshalAs(UnmanagedType.BStr)] string abs_Ip);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string LoadErrorString([In] int ai_Id);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        double BasicPrice();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
        int SCGetServerIntervall();
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool IsConnected();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(50)]
        void Init();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x33)]
        int LoginCode([In, MarshalAs(UnmanagedType.BStr)] string abs_Code, [In, MarshalAs(UnmanagedType.BStr)] string abs_Ip);
        [DispId(0x34), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool Logout([In, MarshalAs(UnmanagedType.BStr)] string abs_Ip);
        [DispId(0x35), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool UpdateCredit([In, MarshalAs(UnmanagedType.BStr)] string abs_Code, [In] double ad_NewValue, [In, MarshalAs(UnmanagedType.BStr)] string abs_Ip);
    }

    /// <summary>
    /// FNonExtensible states that its IDispatch exposes only the members listed, so a late-bound
    /// call to any other name fails.
    /// </summary>
    [ComImport, Guid("5BC6E672-4CEA-4CD7-B648-C22663186340"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IWelbeViaClientLocaleManager
    {
        /// <summary>
        /// The getter and setter share DispId 1 and differ only in invoke kind, property get versus
        /// property put.
        /// </summary>
        [DispId(1)]
        uint CurrentLanguage { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)] get; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)] [param: In] set; }
        /// <summary>
        /// The getter returns an IDispatch as a plain object. Cast it to
        /// IWelbeViaClientVariantCollection to enumerate it.
        /// </summary>
        [DispId(2)]
        object Languages { [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.IDispatch)] get; }
        /// <summary>
        /// Each of these returns a BSTR, which the runtime copies into a managed string and then
        /// frees.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(50)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string LoadString([In] uint adw_StringID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x33)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetName([In] uint adw_LangID);
        [DispId(0x34), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetEnglishName([In] uint adw_LangID);
    }

    /// <summary>
    /// The IEnumerable base lets foreach run over the collection, and the member below routes that
    /// loop to the component's own enumerator.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable), Guid("532B0044-7AB8-43DF-A3E4-1FE4F40332F0")]
    public interface IWelbeViaClientVariantCollection : IEnumerable
    {
        /// <summary>
        /// DispId -4 is DISPID_NEWENUM. The custom marshaler wraps the IEnumVARIANT the component
        /// returns in a managed IEnumerator, and new hides IEnumerable.GetEnumerator so foreach
        /// binds to this declaration.
        /// </summary>
        [DispId(-4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();

        [DispId(1)]
        int Count { [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }

        /// <summary>
        /// DispId 0 makes this the default member, so late-bound callers can index the object
        /// directly. Each element comes back as a VARIANT converted to object, so callers must cast
        /// it to the type they expect.
        /// </summary>
        [DispId(0)]
        object this[[In] int Index] { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0)] [return: MarshalAs(UnmanagedType.Struct)] get; }
    }

    /// <summary>
    /// ComImport with a class GUID lets new create the COM object through the runtime.
    /// ClassInterfaceType.None exposes no generated class interface, and ComSourceInterfaces lists
    /// both event interfaces in one string, separated by \0 and ended by a double \0.
    /// </summary>
    [ComImport, Guid("E6C19B37-C3DB-45DB-90A0-4ABDA91A0910"), ClassInterface(ClassInterfaceType.None), ComSourceInterfaces("LanveTo._IWelbeViaClientComEvents\0LanveTo._IWelbeViaClientEvents\0\0"), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class WelbeViaClientComClass : IWelbeViaClientCom, WelbeViaClientCom, _IWelbeViaClientComEvents_Event, _IWelbeViaClientEvents_Event
    {
        /// <summary>
        /// These extern virtual members have no managed body, so calls pass to the COM object. The
        /// DispIds must match IWelbeViaClientCom so that late-bound calls reach the same methods.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public extern virtual double CurrentCredit([In, MarshalAs(UnmanagedType.BStr)] string abs_Ip);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public extern virtual string LoadErrorString([In] int ai_Id);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public extern virtual double BasicPrice();
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public extern virtual int SCGetServerIntervall();
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public extern virtual bool IsConnected();
        [DispId(0x32), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public extern virtual void Init();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x33)]
        public extern virtual int LoginCode([In, MarshalAs(UnmanagedType.BStr)] string abs_Code, [In, MarshalAs(UnmanagedType.BStr)] string abs_Ip);
        [DispId(0x34), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public extern virtual bool Logout([In, MarshalAs(UnmanagedType.BStr)] string abs_Ip);
        [DispId(0x35), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public extern virtual bool UpdateCredit([In, MarshalAs(UnmanagedType.BStr)] string abs_Code, [In] double ad_NewValue, [In, MarshalAs(UnmanagedType.BStr)] string abs_Ip);
        /// <summary>
        /// The events of both source interfaces; COM delivers them through the event providers.
        /// </summary>
        public virtual extern event _IWelbeViaClientComEvents_OnLogonFailedEventHandler OnLogonFailed;
        /// <summary>
        /// Subscribing to one of these goes through the runtime to the component's connection point
        /// for the source interface that defines the event.
        /// </summary>
        public virtual extern event _IWelbeViaClientComEvents_OnBeginSessionEventHandler OnBeginSession;
        public virtual extern event _IWelbeViaClientComEvents_OnEndSessionEventHandler OnEndSession;
        public virtual extern event _IWelbeViaClientComEvents_OnLogonSuccessEventHandler OnLogonSuccess;
        public virtual extern event _IWelbeViaClientComEvents_OnConnectEventHandler OnConnect;
        public virtual extern event _IWelbeViaClientComEvents_OnDisconnectEventHandler OnDisconnect;
        public virtual extern event _IWelbeViaClientComEvents_OnLogoutEventHandler OnLogout;
        /// <summary>
        /// These two belong to _IWelbeViaClientEvents, the second source interface named on the
        /// class.
        /// </summary>
        public virtual extern event _IWelbeViaClientEvents_OnExecuteJavascriptEventHandler OnExecuteJavascript;
        public virtual extern event _IWelbeViaClientEvents_OnCustomMessageEventHandler OnCustomMessage;
    }

    /// <summary>
    /// InterfaceIsIDispatch makes this a pure dispinterface: the component calls in only by DispId.
    /// The ids 0x2710 to 0x2716 (10000 to 10006) must match what the component raises; member order
    /// does not matter.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("E754722C-1CBC-4A94-8389-C121D80D2A10"), TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface _IWelbeViaClientComEvents
    {
        /// <summary>
        /// The error code arrives unsigned, so values at or above 0x80000000 stay positive, for
        /// example 0x80000000 reads as 2147483648 rather than a negative int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x2710)]
        void OnLogonFailed([In] uint adw_ErrorCode);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x2711)]
        void OnBeginSession([In] int ai_SessionIndex);
        [DispId(0x2712), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnEndSession([In] int ai_SessionIndex);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x2713)]
        void OnLogonSuccess();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x2714)]
        void OnConnect();
        [DispId(0x2715), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void OnDisconnect();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x2716)]
        void OnLogout();
    }

    /// <summary>
    /// ComVisible(false) keeps these delegates out of the type library. Each parameter list must
    /// match the event method it handles, here the single int session index that OnBeginSession
    /// passes.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IWelbeViaClientComEvents_OnBeginSessionEventHandler([In] int ai_SessionIndex);

    [ComVisible(false)]
    public delegate void _IWelbeViaClientComEvents_OnConnectEventHandler();

    [ComVisible(false)]
    public delegate void _IWelbeViaClientComEvents_OnDisconnectEventHandler();

    /// <summary>
    /// This has the same signature as OnBeginSession's delegate, so one handler method can serve
    /// both events. The handler can tell them apart only by which event it was attached to.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IWelbeViaClientComEvents_OnEndSessionEventHandler([In] int ai_SessionIndex);
}
