/*
 * Two sealed sink classes each implement an event interface by forwarding each incoming call to a
 * matching public delegate field, with the arguments passed through unchanged. When that field is
 * null, the call returns without effect, so events nobody subscribed to are dropped silently. Both
 * classes start with all delegate fields null and a cookie of zero. Code in the same assembly
 * creates them through the internal constructors and then fills in the fields. The first class
 * covers nine events; the second covers seven, leaving out the script and custom-message calls.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace LanveTo
{
    /// <summary>
    /// ClassInterfaceType.None stops COM interop from generating a class interface, so COM clients
    /// reach the object only through the event interface it implements. FHidden hides the type from
    /// type-library browsers.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _IWelbeViaClientEvents_SinkHelper : _IWelbeViaClientEvents
    {
        /// <summary>
        /// Each delegate field is public so the code that creates the sink can assign or combine
        /// handlers directly. If handlers are combined into a multicast delegate, firing the event
        /// runs each one in order.
        /// </summary>
        public _IWelbeViaClientEvents_OnConnectEventHandler m_OnConnectDelegate;

        public _IWelbeViaClientEvents_OnDisconnectEventHandler m_OnDisconnectDelegate;

        public _IWelbeViaClientEvents_OnLogonFailedEventHandler m_OnLogonFailedDelegate;

        public _IWelbeViaClientEvents_OnBeginSessionEventHandler m_OnBeginSessionDelegate;

        public _IWelbeViaClientEvents_OnEndSessionEventHandler m_OnEndSessionDelegate;

        public _IWelbeViaClientEvents_OnExecuteJavascriptEventHandler m_OnExecuteJavascriptDelegate;

        public _IWelbeViaClientEvents_OnCustomMessageEventHandler m_OnCustomMessageDelegate;

        public _IWelbeViaClientEvents_OnLogonSuccessEventHandler m_OnLogonSuccessDelegate;

        public _IWelbeViaClientEvents_OnLogoutEventHandler m_OnLogoutDelegate;

        /// <summary>
        /// Holds an integer that the owning code keeps with the sink. It starts at zero, and
        /// nothing in this class reads or changes it after construction.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Every event method has the same shape: invoke the delegate if set, otherwise do nothing.
        /// An exception thrown by a handler is not caught and travels back out to whoever called
        /// the event method.
        /// </summary>
        public void OnConnect()
        {
            if (m_OnConnectDelegate != null)
            {
                m_OnConnectDelegate();
                return;
            }
        }

        public void OnDisconnect()
        {
            if (m_OnDisconnectDelegate != null)
            {
                m_OnDisconnectDelegate();
                return;
            }
        }

        /// <summary>
        /// The error code reaches the handler exactly as received, as an unsigned value, with no
        /// mapping or range check.
        /// </summary>
        public void OnLogonFailed(uint errorCode)
        {
            if (m_OnLogonFailedDelegate != null)
            {
                m_OnLogonFailedDelegate(errorCode);
                return;
            }
        }

        /// <summary>
        /// The session id is forwarded as given; nothing here pairs begin and end calls or checks
        /// that an id was seen before.
        /// </summary>
        public void OnBeginSession(int sessionId)
        {
            if (m_OnBeginSessionDelegate != null)
            {
                m_OnBeginSessionDelegate(sessionId);
                return;
            }
        }

        public void OnEndSession(int sessionId)
        {
            if (m_OnEndSessionDelegate != null)
            {
                m_OnEndSessionDelegate(sessionId);
                return;
            }
        }

        /// <summary>
        /// The three arguments reach the handler unchanged and in the same order. A null script
        /// string is passed through too, since only the delegate is tested for null.
        /// </summary>
        public void OnExecuteJavascript(string script, bool flag, int code)
        {
            if (m_OnExecuteJavascriptDelegate != null)
            {
                m_OnExecuteJavascriptDelegate(script, flag, code);
                return;
            }
        }

        /// <summary>
        /// Message id and text are forwarded as received; a null message is not filtered.
        /// </summary>
        public void OnCustomMessage(int messageId, string message)
        {
            if (m_OnCustomMessageDelegate != null)
            {
                m_OnCustomMessageDelegate(messageId, message);
                return;
            }
        }

        public void OnLogonSuccess()
        {
            if (m_OnLogonSuccessDelegate != null)
            {
                m_OnLogonSuccessDelegate();
                return;
            }
        }

        public void OnLogout()
        {
            if (m_OnLogoutDelegate != null)
            {
                m_OnLogoutDelegate();
                return;
            }
        }

        /// <summary>
        /// Internal, so only code in this assembly can create a sink. The explicit assignments give
        /// the same state the field defaults would.
        /// </summary>
        internal _IWelbeViaClientEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_OnConnectDelegate = null;
            m_OnDisconnectDelegate = null;
            m_OnLogonFailedDelegate = null;
            m_OnBeginSessionDelegate = null;
            m_OnEndSessionDelegate = null;
            m_OnExecuteJavascriptDelegate = null;
            m_OnCustomMessageDelegate = null;
            m_OnLogonSuccessDelegate = null;
            m_OnLogoutDelegate = null;
        }
    }

    /// <summary>
    /// Follows the same forwarding pattern for the interface without the script and custom-message
    /// events. Its delegate types are separate types from the first class's, so a delegate instance
    /// of one type cannot be stored in the other class's field.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _IWelbeViaClientComEvents_SinkHelper : _IWelbeViaClientComEvents
    {
        public _IWelbeViaClientComEvents_OnLogonFailedEventHandler m_OnLogonFailedDelegate;

        public _IWelbeViaClientComEvents_OnBeginSessionEventHandler m_OnBeginSessionDelegate;

        public _IWelbeViaClientComEvents_OnEndSessionEventHandler m_OnEndSessionDelegate;

        public _IWelbeViaClientComEvents_OnLogonSuccessEventHandler m_OnLogonSuccessDelegate;

        public _IWelbeViaClientComEvents_OnConnectEventHandler m_OnConnectDelegate;

        public _IWelbeViaClientComEvents_OnDisconnectEventHandler m_OnDisconnectDelegate;

        public _IWelbeViaClientComEvents_OnLogoutEventHandler m_OnLogoutDelegate;

        /// <summary>
        /// Plays the same cookie role as in the first class, starting at zero and untouched here.
        /// </summary>
        public int m_dwCookie;

        public void OnLogonFailed(uint errorCode)
        {
            if (m_OnLogonFailedDelegate != null)
            {
                m_OnLogonFailedDelegate(errorCode);
                return;
            }
        }

        public void OnBeginSession(int sessionId)
        {
            if (m_OnBeginSessionDelegate != null)
            {
                m_OnBeginSessionDelegate(sessionId);
                return;
            }
        }

        public void OnEndSession(int sessionId)
        {
            if (m_OnEndSessionDelegate != null)
            {
                m_OnEndSessionDelegate(sessionId);
                return;
            }
        }

        public void OnLogonSuccess()
        {
            if (m_OnLogonSuccessDelegate != null)
            {
                m_OnLogonSuccessDelegate();
                return;
            }
        }

        public void OnConnect()
        {
            if (m_OnConnectDelegate != null)
            {
                m_OnConnectDelegate();
                return;
            }
        }

        public void OnDisconnect()
        {
            if (m_OnDisconnectDelegate != null)
            {
                m_OnDisconnectDelegate();
                return;
            }
        }

        public void OnLogout()
        {
            if (m_OnLogoutDelegate != null)
            {
                m_OnLogoutDelegate();
                return;
            }
        }

        /// <summary>
        /// Leaves all seven handlers unset, so every event is ignored until the owning code assigns
        /// delegates.
        /// </summary>
        internal _IWelbeViaClientComEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_OnLogonFailedDelegate = null;
            m_OnBeginSessionDelegate = null;
            m_OnEndSessionDelegate = null;
            m_OnLogonSuccessDelegate = null;
            m_OnConnectDelegate = null;
            m_OnDisconnectDelegate = null;
            m_OnLogoutDelegate = null;
        }
    }
}
