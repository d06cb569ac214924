/*
 * Declares the kiosk component's interop surface. WelbeViaClientCom lets C# create the coclass
 * with new and reach both its methods and its events, and two dispinterfaces describe the source
 * interfaces the component fires events on. Delegates type the handlers. The two _Event interfaces
 * are bound to provider classes through ComEventInterface, so .NET code can subscribe with += and
 * -=. Each provider routes a subscription to its add_/remove_ pair, and Finalize unadvises every
 * sink helper still held on the connection point. The shared events use the
 * _IWelbeViaClientComEvents delegate types in both _Event interfaces, so one handler type fits
 * either source.
 */
using System.Runtime.InteropServices;

namespace LanveTo
{
    /// <summary>
    /// The coclass interface: COM creates WelbeViaClientComClass when this interface is created.
    /// </summary>
    [ComImport, Guid("687543B7-BADA-4334-B275-2529CB2FD6F0"), CoClass(typeof(WelbeViaClientComClass))]
    public interface WelbeViaClientCom : IWelbeViaClientCom, _IWelbeViaClientComEvents_Event
    {
    }

    /// <summary>
    /// The second events interface of the component; like _IWelbeViaClientComEvents, a
    /// dispinterface whose events arrive by DispId from 0x2710 on.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), Guid("6AEBDAA7-1A0E-4681-837F-92769DE79100"), TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface _IWelbeViaClientEvents
    {
        /// <summary>
        /// Calls come through IDispatch::Invoke and are matched by these ids, not by method order
        /// or name, so each id must equal the one the component fires; the nine ids run
        /// consecutively from 0x2710 to 0x2718.
        /// </summary>
        [DispId(0x2710)]
        void OnConnect();
        [DispId(0x2711)]
        void OnDisconnect();
        /// <summary>
        /// The error code arrives as an unsigned 32-bit value, the same type both OnLogonFailed
        /// delegates take.
        /// </summary>
        [DispId(0x2712)]
        void OnLogonFailed([In] uint adw_ErrorCode);
        /// <summary>
        /// Begin and end of a session carry the session index as a signed 32-bit value.
        /// </summary>
        [DispId(0x2713)]
        void OnBeginSession([In] int ai_SessionIndex);
        [DispId(0x2714)]
        void OnEndSession([In] int ai_SessionIndex);
        /// <summary>
        /// The script text comes as a BSTR and is marshaled to a .NET string; the flag and code
        /// follow it in this order.
        /// </summary>
        [DispId(0x2715)]
        void OnExecuteJavascript([In, MarshalAs(UnmanagedType.BStr)] string abs_Script, [In] bool ab_Flag, [In] int ai_Code);
        /// <summary>
        /// The message id precedes the BSTR text; the handler delegate keeps the same order and
        /// types.
        /// </summary>
        [DispId(0x2716)]
        void OnCustomMessage([In] int ai_MessageId, [In, MarshalAs(UnmanagedType.BStr)] string abs_Message);
        /// <summary>
        /// Success and logout carry no arguments, like connect and disconnect.
        /// </summary>
        [DispId(0x2717)]
        void OnLogonSuccess();
        [DispId(0x2718)]
        void OnLogout();
    }

    /// <summary>
    /// ComVisible(false) keeps the handler delegates out of what COM sees; they serve only .NET
    /// subscribers.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IWelbeViaClientEvents_OnConnectEventHandler();

    [ComVisible(false)]
    public delegate void _IWelbeViaClientEvents_OnDisconnectEventHandler();

    /// <summary>
    /// Its parameter list must match OnLogonFailed in the dispinterface for the event to be
    /// forwarded with its argument.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IWelbeViaClientEvents_OnLogonFailedEventHandler([In] uint adw_ErrorCode);

    [ComVisible(false)]
    public delegate void _IWelbeViaClientEvents_OnBeginSessionEventHandler([In] int ai_SessionIndex);

    [ComVisible(false)]
    public delegate void _IWelbeViaClientEvents_OnEndSessionEventHandler([In] int ai_SessionIndex);

    /// <summary>
    /// Used directly by the ExecuteJavascript event, which exists only on _IWelbeViaClientEvents.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IWelbeViaClientEvents_OnExecuteJavascriptEventHandler([In, MarshalAs(UnmanagedType.BStr)] string abs_Script, [In] bool ab_Flag, [In] int ai_Code);

    [ComVisible(false)]
    public delegate void _IWelbeViaClientEvents_OnCustomMessageEventHandler([In] int ai_MessageId, [In, MarshalAs(UnmanagedType.BStr)] string abs_Message);

    [ComVisible(false)]
    public delegate void _IWelbeViaClientEvents_OnLogonSuccessEventHandler();

    [ComVisible(false)]
    public delegate void _IWelbeViaClientEvents_OnLogoutEventHandler();

    /// <summary>
    /// The _IWelbeViaClientComEvents delegates below are the handler types both _Event interfaces
    /// expose for the shared events.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IWelbeViaClientComEvents_OnLogonFailedEventHandler([In] uint adw_ErrorCode);

    [ComVisible(false)]
    public delegate void _IWelbeViaClientComEvents_OnLogonSuccessEventHandler();

    [ComVisible(false)]
    public delegate void _IWelbeViaClientComEvents_OnLogoutEventHandler();

    /// <summary>
    /// ComEventInterface names the source interface and the provider type the runtime creates when
    /// a handler is added on the component's runtime callable wrapper.
    /// </summary>
    [ComVisible(false), ComEventInterface(typeof(_IWelbeViaClientComEvents), typeof(_IWelbeViaClientComEvents_EventProvider))]
    public interface _IWelbeViaClientComEvents_Event
    {
        /// <summary>
        /// Seven events; this source offers no ExecuteJavascript or CustomMessage event.
        /// </summary>
        event _IWelbeViaClientComEvents_OnLogonFailedEventHandler OnLogonFailed;
        event _IWelbeViaClientComEvents_OnBeginSessionEventHandler OnBeginSession;
        event _IWelbeViaClientComEvents_OnEndSessionEventHandler OnEndSession;
        event _IWelbeViaClientComEvents_OnLogonSuccessEventHandler OnLogonSuccess;
        event _IWelbeViaClientComEvents_OnConnectEventHandler OnConnect;
        event _IWelbeViaClientComEvents_OnDisconnectEventHandler OnDisconnect;
        event _IWelbeViaClientComEvents_OnLogoutEventHandler OnLogout;
    }

    /// <summary>
    /// The events both source interfaces share use the _IWelbeViaClientComEvents delegates, so one
    /// event of WelbeViaClientComClass serves both interfaces; the provider wraps them.
    /// </summary>
    [ComVisible(false), ComEventInterface(typeof(_IWelbeViaClientEvents), typeof(_IWelbeViaClientEvents_EventProvider))]
    public interface _IWelbeViaClientEvents_Event
    {
        /// <summary>
        /// Only these interface's two extra events use _IWelbeViaClientEvents delegate types; the
        /// seven shared ones use the ComEvents types.
        /// </summary>
        event _IWelbeViaClientComEvents_OnConnectEventHandler OnConnect;
        event _IWelbeViaClientComEvents_OnDisconnectEventHandler OnDisconnect;
        event _IWelbeViaClientComEvents_OnLogonFailedEventHandler OnLogonFailed;
        event _IWelbeViaClientComEvents_OnBeginSessionEventHandler OnBeginSession;
        event _IWelbeViaClientComEvents_OnEndSessionEventHandler OnEndSession;
        /// <summary>
        /// This event and OnCustomMessage exist only on this interface, so they take their own
        /// delegate types.
        /// </summary>
        event _IWelbeViaClientEvents_OnExecuteJavascriptEventHandler OnExecuteJavascript;
        event _IWelbeViaClientEvents_OnCustomMessageEventHandler OnCustomMessage;
        event _IWelbeViaClientComEvents_OnLogonSuccessEventHandler OnLogonSuccess;
        event _IWelbeViaClientComEvents_OnLogoutEventHandler OnLogout;
    }

    /// <summary>
    /// The events of _IWelbeViaClientComEvents_Event, each joined to its add_/remove_ pair.
    /// </summary>
    internal sealed partial class _IWelbeViaClientComEvents_EventProvider
    {
        /// <summary>
        /// Implemented explicitly, so these events are reachable only through the _Event interface.
        /// </summary>
        event _IWelbeViaClientComEvents_OnLogonFailedEventHandler _IWelbeViaClientComEvents_Event.OnLogonFailed
        {
            add { add_OnLogonFailed(value); }
            remove { remove_OnLogonFailed(value); }
        }

        event _IWelbeViaClientComEvents_OnBeginSessionEventHandler _IWelbeViaClientComEvents_Event.OnBeginSession
        {
            add { add_OnBeginSession(value); }
            remove { remove_OnBeginSession(value); }
        }

        event _IWelbeViaClientComEvents_OnEndSessionEventHandler _IWelbeViaClientComEvents_Event.OnEndSession
        {
            add { add_OnEndSession(value); }
            remove { remove_OnEndSession(value); }
        }

        event _IWelbeViaClientComEvents_OnLogonSuccessEventHandler _IWelbeViaClientComEvents_Event.OnLogonSuccess
        {
            add { add_OnLogonSuccess(value); }
            remove { remove_OnLogonSuccess(value); }
        }

        event _IWelbeViaClientComEvents_OnConnectEventHandler _IWelbeViaClientComEvents_Event.OnConnect
        {
            add { add_OnConnect(value); }
            remove { remove_OnConnect(value); }
        }

        event _IWelbeViaClientComEvents_OnDisconnectEventHandler _IWelbeViaClientComEvents_Event.OnDisconnect
        {
            add { add_OnDisconnect(value); }
            remove { remove_OnDisconnect(value); }
        }

        event _IWelbeViaClientComEvents_OnLogoutEventHandler _IWelbeViaClientComEvents_Event.OnLogout
        {
            add { add_OnLogout(value); }
            remove { remove_OnLogout(value); }
        }

    }

    /// <summary>
    /// The events of _IWelbeViaClientEvents_Event, each joined to its add_/remove_ pair.
    /// </summary>
    internal sealed partial class _IWelbeViaClientEvents_EventProvider
    {
        event _IWelbeViaClientComEvents_OnConnectEventHandler _IWelbeViaClientEvents_Event.OnConnect
        {
            // Each call builds a new wrapper around the same handler; two wrappers of one handler
            // have the same target and Invoke method, so they compare equal and the wrapper given
            // to remove_ matches the one given to add_.
            add { add_OnConnect(new _IWelbeViaClientEvents_OnConnectEventHandler(value)); }
            remove { remove_OnConnect(new _IWelbeViaClientEvents_OnConnectEventHandler(value)); }
        }

        event _IWelbeViaClientComEvents_OnDisconnectEventHandler _IWelbeViaClientEvents_Event.OnDisconnect
        {
            add { add_OnDisconnect(new _IWelbeViaClientEvents_OnDisconnectEventHandler(value)); }
            remove { remove_OnDisconnect(new _IWelbeViaClientEvents_OnDisconnectEventHandler(value)); }
        }

        event _IWelbeViaClientComEvents_OnLogonFailedEventHandler _IWelbeViaClientEvents_Event.OnLogonFailed
        {
            add { add_OnLogonFailed(new _IWelbeViaClientEvents_OnLogonFailedEventHandler(value)); }
            remove { remove_OnLogonFailed(new _IWelbeViaClientEvents_OnLogonFailedEventHandler(value)); }
        }

        event _IWelbeViaClientComEvents_OnBeginSessionEventHandler _IWelbeViaClientEvents_Event.OnBeginSession
        {
            add { add_OnBeginSession(new _IWelbeViaClientEvents_OnBeginSessionEventHandler(value)); }
            remove { remove_OnBeginSession(new _IWelbeViaClientEvents_OnBeginSessionEventHandler(value)); }
        }

        event _IWelbeViaClientComEvents_OnEndSessionEventHandler _IWelbeViaClientEvents_Event.OnEndSession
        {
            add { add_OnEndSession(new _IWelbeViaClientEvents_OnEndSessionEventHandler(value)); }
            remove { remove_OnEndSession(new _IWelbeViaClientEvents_OnEndSessionEventHandler(value)); }
        }

        event _IWelbeViaClientEvents_OnExecuteJavascriptEventHandler _IWelbeViaClientEvents_Event.OnExecuteJavascript
        {
            // No wrapping is needed: the event's delegate type is already the one add_ and remove_
            // take.
            add { add_OnExecuteJavascript(value); }
            remove { remove_OnExecuteJavascript(value); }
        }

        event _IWelbeViaClientEvents_OnCustomMessageEventHandler _IWelbeViaClientEvents_Event.OnCustomMessage
        {
            add { add_OnCustomMessage(value); }
            remove { remove_OnCustomMessage(value); }
        }

        event _IWelbeViaClientComEvents_OnLogonSuccessEventHandler _IWelbeViaClientEvents_Event.OnLogonSuccess
        {
            add { add_OnLogonSuccess(new _IWelbeViaClientEvents_OnLogonSuccessEventHandler(value)); }
            remove { remove_OnLogonSuccess(new _IWelbeViaClientEvents_OnLogonSuccessEventHandler(value)); }
        }

        event _IWelbeViaClientComEvents_OnLogoutEventHandler _IWelbeViaClientEvents_Event.OnLogout
        {
            add { add_OnLogout(new _IWelbeViaClientEvents_OnLogoutEventHandler(value)); }
            remove { remove_OnLogout(new _IWelbeViaClientEvents_OnLogoutEventHandler(value)); }
        }

        /// <summary>
        /// Unadvises every sink still advised and releases the connection point, as Dispose asks.
        /// </summary>
        private void Finalize()
        {
            // The lock on this instance is held for the whole teardown.
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint != null)
                {
                    // Every helper is unadvised by the cookie it carries.
                    foreach (_IWelbeViaClientEvents_SinkHelper helper in m_aEventSinkHelpers)
                        m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                    // Releases this wrapper's reference to the connection point.
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    // Nulling both fields turns any later call into a no-op, because of the null
                    // check above.
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // The lock is released whatever happened above, since the catch swallows any
                // exception.
                System.Threading.Monitor.Exit(this);
            }
        }
    }
}
