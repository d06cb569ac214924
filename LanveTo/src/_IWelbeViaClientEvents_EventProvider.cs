/*
 * Connects .NET event handlers to a COM object's connection point for one event interface, with
 * add and remove methods for nine events. The constructor stores the wrapped object as a
 * connection point container. The first add calls Init, which looks up the connection point and
 * creates the helper list. Each add then registers a fresh sink helper with Advise and keeps its
 * cookie. Each remove finds the matching helper, calls Unadvise, and when the last helper goes it
 * releases the connection point and resets both fields to null. Every add and remove holds a lock
 * on this instance, so registrations from different threads run one at a time.
 */
namespace LanveTo {
    
    
    /// <summary>
    ///Wrapper class for event provider for the COM interface _IWelbeViaClientEvents 
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class _IWelbeViaClientEvents_EventProvider : global::LanveTo._IWelbeViaClientEvents_Event, global::System.IDisposable {
        
        /// <summary>
        /// Set once by the constructor and used only by Init to look up the connection point, so it
        /// must hold a valid container before any add method runs.
        /// </summary>
        private global::System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// Holds one sink helper for each handler added so far, across all nine events. It is null
        /// until the first add calls Init, and it becomes null again after the last helper is
        /// removed.
        /// </summary>
        private global::System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// A null value means Init has not run, or that everything was removed and the connection
        /// point was released. The add methods use this null check to decide whether to call Init.
        /// </summary>
        private global::System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Runs lazily from an add method while the lock is held. It sets both m_ConnectionPoint
        /// and m_aEventSinkHelpers, which every later add and remove relies on.
        /// </summary>
        private void Init() {
            global::System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
            // The sixteen bytes form the interface identifier that FindConnectionPoint uses to
            // select the matching connection point on the container.
            global::System.Guid tmp = new global::System.Guid(new byte[] {
                        167,
                        218,
                        235,
                        106,
                        14,
                        26,
                        129,
                        70,
                        131,
                        127,
                        146,
                        118,
                        157,
                        231,
                        145,
                        0});
            // Through the ComTypes interop declaration, a failing HRESULT surfaces as an
            // exception. In that case m_ConnectionPoint stays null and the calling add method
            // registers nothing.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tmp, out pCP);
            this.m_ConnectionPoint = pCP;
            // The list is created fresh on every Init, so after a full teardown the next add
            // starts with an empty list.
            this.m_aEventSinkHelpers = new global::System.Collections.ArrayList();
        }
        
        /// <summary>
        ///Adds the OnConnect event handler 
        ///</summary>
        public void add_OnConnect(_IWelbeViaClientEvents_OnConnectEventHandler handler) {
            // Locks on the instance itself. The lazy Init, the Advise call and the list update
            // happen as one step with respect to every other add and remove on this provider.
            global::System.Threading.Monitor.Enter(this);
            try {
                // This covers the first subscription and any subscription that comes after the
                // last remove tore the connection down.
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                // Each call gets its own helper and its own Advise registration. Adding the same
                // handler twice creates two subscriptions, which need two removes.
                global::LanveTo._IWelbeViaClientEvents_SinkHelper helper = new global::LanveTo._IWelbeViaClientEvents_SinkHelper();
                int cookie = 0;
                // Registers the helper as a sink on the connection point. The returned cookie
                // identifies this single registration for a later Unadvise.
                this.m_ConnectionPoint.Advise(helper, out cookie);
                // The cookie is kept on the helper because the remove methods only have the helper
                // to find it.
                helper.m_dwCookie = cookie;
                helper.m_OnConnectDelegate = handler;
                // The helper joins the list only after Advise has returned. If Advise throws,
                // nothing is recorded and the finally block still releases the lock.
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally {
                // Releasing the lock in finally keeps the provider usable even when Init or Advise
                // throws.
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        ///Removes the OnConnect event handler 
        ///</summary>
        public void remove_OnConnect(_IWelbeViaClientEvents_OnConnectEventHandler handler) {
            // Uses the same lock as the add methods, so a removal cannot interleave with an Init
            // or an Advise.
            global::System.Threading.Monitor.Enter(this);
            try {
                // When no handler has been added, or all were removed, the list is null and the
                // call does nothing. Removing a handler that was never added is likewise a silent
                // no-op.
                if ((this.m_aEventSinkHelpers != null)) {
                    // The count is read before the loop. Every path that removes an element breaks
                    // right away, so the index never passes the shrunken list.
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; (i < count); i = (i + 1)) {
                        global::LanveTo._IWelbeViaClientEvents_SinkHelper helper = ((global::LanveTo._IWelbeViaClientEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        // Helpers created for other events leave this delegate field unset, so the
                        // null check skips them. Delegate Equals matches by target and method, not
                        // only by reference. Only the first matching helper is removed.
                        if (((helper.m_OnConnectDelegate != null) 
                                    && helper.m_OnConnectDelegate.Equals(handler))) {
                            // The helper comes off the list before Unadvise. If Unadvise throws,
                            // the helper is already gone and the lock is still released by
                            // finally.
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            // The saved cookie tells the connection point which registration to
                            // drop.
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Here count is the size before removal. With three helpers, count is
                            // 3, so one match leaves two and the loop stops with the connection
                            // point still held.
                            if ((count > 1)) {
                                break;
                            }
                            else {
                                // Reached only when count was 1, so the helper just removed was
                                // the last one and the COM reference to the connection point can
                                // be released.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                // Nulling both fields returns the provider to its first state. The
                                // next add of any event calls Init again and looks up a new
                                // connection point.
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        ///Adds the OnDisconnect event handler 
        ///</summary>
        public void add_OnDisconnect(_IWelbeViaClientEvents_OnDisconnectEventHandler handler) {
            // Follows the same sequence as add_OnConnect. Helpers for all events share one list
            // and one connection point, so an OnDisconnect helper can sit beside OnConnect
            // helpers.
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    // The connection point may have been released by any event's remove, not just
                    // OnDisconnect's, so this check runs on every add.
                    this.Init();
                }
                global::LanveTo._IWelbeViaClientEvents_SinkHelper helper = new global::LanveTo._IWelbeViaClientEvents_SinkHelper();
                int cookie = 0;
                // Each event handler is a separate sink registration. Adding one handler to each
                // of the nine events gives nine Advise calls and nine cookies.
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                // Only the OnDisconnect slot of this helper is assigned, which is what lets the
                // matching remove method tell its helpers apart from the others.
                helper.m_OnDisconnectDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        ///Removes the OnDisconnect event handler 
        ///</summary>
        public void remove_OnDisconnect(_IWelbeViaClientEvents_OnDisconnectEventHandler handler) {
            global::System.Threading.Monitor.Enter(this);
            try {
                // A null list means the provider is in its initial or fully torn-down state.
                if ((this.m_aEventSinkHelpers != null)) {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; (i < count); i = (i + 1)) {
                        global::LanveTo._IWelbeViaClientEvents_SinkHelper helper = ((global::LanveTo._IWelbeViaClientEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        // If the same handler was added twice, the first of the two helpers in
                        // list order is removed, and a second call removes the other one.
                        if (((helper.m_OnDisconnectDelegate != null) 
                                    && helper.m_OnDisconnectDelegate.Equals(handler))) {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // Example: with one OnConnect helper and one OnDisconnect helper,
                            // removing the OnDisconnect handler sees count 2, so the OnConnect
                            // subscription and the connection point survive.
                            if ((count > 1)) {
                                break;
                            }
                            else {
                                // This branch runs only when the removed helper was the sole entry
                                // in the list, whichever event it belonged to.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        ///Adds the OnLogonFailed event handler 
        ///</summary>
        public void add_OnLogonFailed(_IWelbeViaClientEvents_OnLogonFailedEventHandler handler) {
            // Same locking and lazy Init as the other add methods. Only the delegate slot assigned
            // below differs.
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                global::LanveTo._IWelbeViaClientEvents_SinkHelper helper = new global::LanveTo._IWelbeViaClientEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                // Only the OnLogonFailed slot of the helper is set here.
                helper.m_OnLogonFailedDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        ///Removes the OnLogonFailed event handler 
        ///</summary>
        public void remove_OnLogonFailed(_IWelbeViaClientEvents_OnLogonFailedEventHandler handler) {
            global::System.Threading.Monitor.Enter(this);
            try {
                // Removing before any add, or after a full teardown, leaves state unchanged.
                if ((this.m_aEventSinkHelpers != null)) {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; (i < count); i = (i + 1)) {
                        global::LanveTo._IWelbeViaClientEvents_SinkHelper helper = ((global::LanveTo._IWelbeViaClientEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        // The comparison runs only against helpers whose OnLogonFailed slot is
                        // set.
                        if (((helper.m_OnLogonFailedDelegate != null) 
                                    && helper.m_OnLogonFailedDelegate.Equals(handler))) {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // When count is 1 the else branch runs, and the provider drops the
                            // connection point, not just the helper.
                            if ((count > 1)) {
                                break;
                            }
                            else {
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        ///Adds the OnBeginSession event handler 
        ///</summary>
        public void add_OnBeginSession(_IWelbeViaClientEvents_OnBeginSessionEventHandler handler) {
            // Each subscription gets its own helper and its own Advise registration on the shared
            // connection point.
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                global::LanveTo._IWelbeViaClientEvents_SinkHelper helper = new global::LanveTo._IWelbeViaClientEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                // The OnBeginSession slot is the only delegate assigned on this helper.
                helper.m_OnBeginSessionDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        ///Removes the OnBeginSession event handler 
        ///</summary>
        public void remove_OnBeginSession(_IWelbeViaClientEvents_OnBeginSessionEventHandler handler) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; (i < count); i = (i + 1)) {
                        global::LanveTo._IWelbeViaClientEvents_SinkHelper helper = ((global::LanveTo._IWelbeViaClientEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        // Helpers belonging to other events are skipped because this slot is null
                        // on them.
                        if (((helper.m_OnBeginSessionDelegate != null) 
                                    && helper.m_OnBeginSessionDelegate.Equals(handler))) {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((count > 1)) {
                                break;
                            }
                            else {
                                // Releasing here matches the lazy Init in the add methods, so one
                                // connection point is held while at least one helper exists.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        ///Adds the OnEndSession event handler 
        ///</summary>
        public void add_OnEndSession(_IWelbeViaClientEvents_OnEndSessionEventHandler handler) {
            // Same pattern as the other add methods: lock, lazy Init, Advise, record the cookie
            // and delegate, then append.
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                global::LanveTo._IWelbeViaClientEvents_SinkHelper helper = new global::LanveTo._IWelbeViaClientEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                // Only the OnEndSession slot of this helper is assigned.
                helper.m_OnEndSessionDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        ///Removes the OnEndSession event handler 
        ///</summary>
        public void remove_OnEndSession(_IWelbeViaClientEvents_OnEndSessionEventHandler handler) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; (i < count); i = (i + 1)) {
                        global::LanveTo._IWelbeViaClientEvents_SinkHelper helper = ((global::LanveTo._IWelbeViaClientEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        // Only the first helper whose OnEndSession delegate equals the handler is
                        // unadvised in this call.
                        if (((helper.m_OnEndSessionDelegate != null) 
                                    && helper.m_OnEndSessionDelegate.Equals(handler))) {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((count > 1)) {
                                break;
                            }
                            else {
                                // Reached when the list held exactly one helper before this
                                // removal.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        ///Adds the OnExecuteJavascript event handler 
        ///</summary>
        public void add_OnExecuteJavascript(_IWelbeViaClientEvents_OnExecuteJavascriptEventHandler handler) {
            // Registers a sink for the OnExecuteJavascript event in the same way as the other add
            // methods.
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                global::LanveTo._IWelbeViaClientEvents_SinkHelper helper = new global::LanveTo._IWelbeViaClientEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                // Only the OnExecuteJavascript slot of this helper is assigned.
                helper.m_OnExecuteJavascriptDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        ///Removes the OnExecuteJavascript event handler 
        ///</summary>
        public void remove_OnExecuteJavascript(_IWelbeViaClientEvents_OnExecuteJavascriptEventHandler handler) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; (i < count); i = (i + 1)) {
                        global::LanveTo._IWelbeViaClientEvents_SinkHelper helper = ((global::LanveTo._IWelbeViaClientEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        // Matching uses delegate equality on this event's slot alone.
                        if (((helper.m_OnExecuteJavascriptDelegate != null) 
                                    && helper.m_OnExecuteJavascriptDelegate.Equals(handler))) {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // With count greater than 1, other helpers remain, so only this
                            // registration is dropped.
                            if ((count > 1)) {
                                break;
                            }
                            else {
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        ///Adds the OnCustomMessage event handler 
        ///</summary>
        public void add_OnCustomMessage(_IWelbeViaClientEvents_OnCustomMessageEventHandler handler) {
            // Registers a sink for the OnCustomMessage event on the shared connection point.
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                global::LanveTo._IWelbeViaClientEvents_SinkHelper helper = new global::LanveTo._IWelbeViaClientEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                // Only the OnCustomMessage slot is assigned, which is the slot the matching remove
                // method checks.
                helper.m_OnCustomMessageDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        ///Removes the OnCustomMessage event handler 
        ///</summary>
        public void remove_OnCustomMessage(_IWelbeViaClientEvents_OnCustomMessageEventHandler handler) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; (i < count); i = (i + 1)) {
                        global::LanveTo._IWelbeViaClientEvents_SinkHelper helper = ((global::LanveTo._IWelbeViaClientEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        // Helpers registered for other events have a null OnCustomMessage slot and
                        // are passed over.
                        if (((helper.m_OnCustomMessageDelegate != null) 
                                    && helper.m_OnCustomMessageDelegate.Equals(handler))) {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((count > 1)) {
                                break;
                            }
                            else {
                                // After this release and the two null assignments, the next add of
                                // any event triggers Init again.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        ///Adds the OnLogonSuccess event handler 
        ///</summary>
        public void add_OnLogonSuccess(_IWelbeViaClientEvents_OnLogonSuccessEventHandler handler) {
            // Registers a sink for the OnLogonSuccess event using the same lock and lazy Init.
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                global::LanveTo._IWelbeViaClientEvents_SinkHelper helper = new global::LanveTo._IWelbeViaClientEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                // Only the OnLogonSuccess slot of the helper is set.
                helper.m_OnLogonSuccessDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        ///Removes the OnLogonSuccess event handler 
        ///</summary>
        public void remove_OnLogonSuccess(_IWelbeViaClientEvents_OnLogonSuccessEventHandler handler) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; (i < count); i = (i + 1)) {
                        global::LanveTo._IWelbeViaClientEvents_SinkHelper helper = ((global::LanveTo._IWelbeViaClientEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        // A handler that does not match any helper leaves the list and the
                        // connection point untouched.
                        if (((helper.m_OnLogonSuccessDelegate != null) 
                                    && helper.m_OnLogonSuccessDelegate.Equals(handler))) {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            if ((count > 1)) {
                                break;
                            }
                            else {
                                // Example: when one OnLogonSuccess helper is left, count is 1, so
                                // the connection point is released and both fields become null.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        ///Adds the OnLogout event handler 
        ///</summary>
        public void add_OnLogout(_IWelbeViaClientEvents_OnLogoutEventHandler handler) {
            // Registers a sink for the OnLogout event in the same way as the other add methods.
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                global::LanveTo._IWelbeViaClientEvents_SinkHelper helper = new global::LanveTo._IWelbeViaClientEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                // Only the OnLogout slot of this helper is assigned.
                helper.m_OnLogoutDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        ///Removes the OnLogout event handler 
        ///</summary>
        public void remove_OnLogout(_IWelbeViaClientEvents_OnLogoutEventHandler handler) {
            global::System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int i = 0; (i < count); i = (i + 1)) {
                        global::LanveTo._IWelbeViaClientEvents_SinkHelper helper = ((global::LanveTo._IWelbeViaClientEvents_SinkHelper)(this.m_aEventSinkHelpers[i]));
                        // Only helpers whose OnLogout slot holds an equal delegate qualify for
                        // removal.
                        if (((helper.m_OnLogoutDelegate != null) 
                                    && helper.m_OnLogoutDelegate.Equals(handler))) {
                            this.m_aEventSinkHelpers.RemoveAt(i);
                            this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                            // When other helpers remain, the method stops after the single removal
                            // and keeps the connection point.
                            if ((count > 1)) {
                                break;
                            }
                            else {
                                // Reached only when the removed helper was the last entry, so no
                                // subscription of any event remains.
                                global::System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                global::System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Accepts the COM object that raises the events. No connection point is looked up until
        /// the first add method runs.
        /// </summary>
        public _IWelbeViaClientEvents_EventProvider(object typedObjectToWrap) {
            // The cast throws InvalidCastException when the object does not implement
            // IConnectionPointContainer, so a bad argument fails at construction.
            this.m_ConnectionPointContainer = ((global::System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(typedObjectToWrap));
        }
        
        /// <summary>
        /// Hands cleanup to Finalize, so explicit disposal and finalization take the same path.
        /// </summary>
        public void Dispose() {
            Finalize();
            // Because cleanup has just run, this stops the runtime from finalizing the object a
            // second time.
            global::System.GC.SuppressFinalize(this);
        }
    }
}
