/*
 * Bridges .NET event subscriptions to a COM connection point: each add method advises a new sink
 * helper carrying one handler, and each remove method finds that helper again, unadvises it and
 * drops it. The COM object is handed to the constructor as a connection point container, and the
 * connection point itself is looked up lazily on the first add. All add, remove and Dispose calls
 * lock on the provider instance, so the connection point and the helper list are never changed by
 * two threads at once. When the last helper is removed, or on Dispose, the connection point is
 * released, and a later add looks it up again.
 */
using System;

namespace LanveTo
{
    #region The _IWelbeViaClientComEvents_EventProvider class

    // This class implements the helper class that provides the Add/Remove [Event] methods of the [_IWelbeViaClientComEvents] interface

    internal sealed partial class _IWelbeViaClientComEvents_EventProvider : _IWelbeViaClientComEvents_Event, IDisposable
    {
        /// <summary>
        /// Set once by the constructor and used only by Init to find the connection point for the
        /// event interface.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds one sink helper per added handler, whatever its event; null before the first add
        /// and again after the last remove or Dispose.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null means "not set up"; every add method checks this and calls Init, so it also drives
        /// re-initialisation after a full teardown.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Runs under the caller's lock from an add method; it replaces both the connection point
        /// and the helper list, so any earlier list is discarded.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;

            // The 16 bytes are read in the byte order of the Guid(byte[]) constructor and must
            // match the interface ID the COM object publishes for these events.
            Guid IID__IWelbeViaClientComEvents = new Guid(new byte[] { 0x2C, 0x72, 0x54, 0xE7, 0xBC, 0x1C, 0x94, 0x4A, 0x83, 0x89, 0xC1, 0x21, 0xD8, 0xD, 0x2A, 0x10 });
            m_ConnectionPointContainer.FindConnectionPoint(ref IID__IWelbeViaClientComEvents, out pCP);
            m_ConnectionPoint = pCP;

            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

		public void add_OnLogonFailed(_IWelbeViaClientComEvents_OnLogonFailedEventHandler handler)
		{
			// Locking on this instance serialises subscriptions with removals and Dispose on the
			// same provider.
			lock(this) 
			{
				// This covers both the very first subscription and a subscription made after the
				// last handler was removed.
				if (m_ConnectionPoint == null)
					Init();

				// Each handler gets its own helper and its own advise; for example, two
				// OnLogonFailed handlers plus one OnConnect handler give three helpers, three
				// advises and three cookies.
				_IWelbeViaClientComEvents_SinkHelper SinkHelper = new _IWelbeViaClientComEvents_SinkHelper();
				int cookie = 0;

				// The cookie returned here is the only handle the connection point accepts in
				// Unadvise, so it is stored on the helper before the helper is kept.
				m_ConnectionPoint.Advise(SinkHelper, out cookie);
				SinkHelper.m_dwCookie = cookie;
				SinkHelper.m_OnLogonFailedDelegate = handler;

				m_aEventSinkHelpers.Add(SinkHelper);
			}
		} //add_OnLogonFailed

		/// <summary>
		/// Searches the helpers in order and removes only the first one whose OnLogonFailed
		/// delegate equals the handler; an unknown handler or an empty provider is a no-op.
		/// </summary>
		public void remove_OnLogonFailed(_IWelbeViaClientComEvents_OnLogonFailedEventHandler handler)
		{
			lock(this)
			{
				if (m_aEventSinkHelpers != null)
				{
					// The count is read before any removal; the loop breaks right after RemoveAt,
					// so the shrunken list is never indexed with it.
					int aCount = m_aEventSinkHelpers.Count;
					for (int i = 0; i < aCount; ++i)
					{
						_IWelbeViaClientComEvents_SinkHelper SinkHelper = (_IWelbeViaClientComEvents_SinkHelper) m_aEventSinkHelpers[i];

						// Delegate equality compares target and method, so the same method on the
						// same object added twice needs two remove calls, each taking out one
						// helper.
						if (SinkHelper.m_OnLogonFailedDelegate != null && SinkHelper.m_OnLogonFailedDelegate.Equals(handler))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							// Stops the connection point from calling this helper, using the
							// cookie saved when it was advised.
							m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

							// A count of 1 means the list is now empty; for example, after a
							// single add and its remove, the connection point is released and both
							// fields are nulled, so the next add runs Init again.
							if (aCount == 1)
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		} //remove_OnLogonFailed

		/// <summary>
		/// Same pattern as add_OnLogonFailed, but the handler is stored in the helper's
		/// OnBeginSession field.
		/// </summary>
		public void add_OnBeginSession(_IWelbeViaClientComEvents_OnBeginSessionEventHandler handler)
		{
			lock(this) 
			{
				if (m_ConnectionPoint == null)
					Init();

				_IWelbeViaClientComEvents_SinkHelper SinkHelper = new _IWelbeViaClientComEvents_SinkHelper();
				int cookie = 0;

				m_ConnectionPoint.Advise(SinkHelper, out cookie);
				SinkHelper.m_dwCookie = cookie;
				SinkHelper.m_OnBeginSessionDelegate = handler;

				m_aEventSinkHelpers.Add(SinkHelper);
			}
		} //add_OnBeginSession

		public void remove_OnBeginSession(_IWelbeViaClientComEvents_OnBeginSessionEventHandler handler)
		{
			lock(this)
			{
				if (m_aEventSinkHelpers != null)
				{
					int aCount = m_aEventSinkHelpers.Count;
					for (int i = 0; i < aCount; ++i)
					{
						_IWelbeViaClientComEvents_SinkHelper SinkHelper = (_IWelbeViaClientComEvents_SinkHelper) m_aEventSinkHelpers[i];

						// Only helpers created by add_OnBeginSession have this field set, so
						// helpers for other events are skipped.
						if (SinkHelper.m_OnBeginSessionDelegate != null && SinkHelper.m_OnBeginSessionDelegate.Equals(handler))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

							if (aCount == 1)
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		} //remove_OnBeginSession

		/// <summary>
		/// Same advise-and-store pattern, filling the OnEndSession field.
		/// </summary>
		public void add_OnEndSession(_IWelbeViaClientComEvents_OnEndSessionEventHandler handler)
		{
			lock(this) 
			{
				if (m_ConnectionPoint == null)
					Init();

				_IWelbeViaClientComEvents_SinkHelper SinkHelper = new _IWelbeViaClientComEvents_SinkHelper();
				int cookie = 0;

				m_ConnectionPoint.Advise(SinkHelper, out cookie);
				SinkHelper.m_dwCookie = cookie;
				SinkHelper.m_OnEndSessionDelegate = handler;

				m_aEventSinkHelpers.Add(SinkHelper);
			}
		} //add_OnEndSession

		public void remove_OnEndSession(_IWelbeViaClientComEvents_OnEndSessionEventHandler handler)
		{
			lock(this)
			{
				if (m_aEventSinkHelpers != null)
				{
					int aCount = m_aEventSinkHelpers.Count;
					for (int i = 0; i < aCount; ++i)
					{
						_IWelbeViaClientComEvents_SinkHelper SinkHelper = (_IWelbeViaClientComEvents_SinkHelper) m_aEventSinkHelpers[i];

						// Matching uses the OnEndSession field alone, so an equal delegate
						// registered for another event is not affected.
						if (SinkHelper.m_OnEndSessionDelegate != null && SinkHelper.m_OnEndSessionDelegate.Equals(handler))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

							if (aCount == 1)
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		} //remove_OnEndSession

		/// <summary>
		/// Same pattern for OnLogonSuccess handlers.
		/// </summary>
		public void add_OnLogonSuccess(_IWelbeViaClientComEvents_OnLogonSuccessEventHandler handler)
		{
			lock(this) 
			{
				if (m_ConnectionPoint == null)
					Init();

				_IWelbeViaClientComEvents_SinkHelper SinkHelper = new _IWelbeViaClientComEvents_SinkHelper();
				int cookie = 0;

				m_ConnectionPoint.Advise(SinkHelper, out cookie);
				SinkHelper.m_dwCookie = cookie;
				SinkHelper.m_OnLogonSuccessDelegate = handler;

				m_aEventSinkHelpers.Add(SinkHelper);
			}
		} //add_OnLogonSuccess

		public void remove_OnLogonSuccess(_IWelbeViaClientComEvents_OnLogonSuccessEventHandler handler)
		{
			lock(this)
			{
				if (m_aEventSinkHelpers != null)
				{
					int aCount = m_aEventSinkHelpers.Count;
					for (int i = 0; i < aCount; ++i)
					{
						_IWelbeViaClientComEvents_SinkHelper SinkHelper = (_IWelbeViaClientComEvents_SinkHelper) m_aEventSinkHelpers[i];

						if (SinkHelper.m_OnLogonSuccessDelegate != null && SinkHelper.m_OnLogonSuccessDelegate.Equals(handler))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

							if (aCount == 1)
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		} //remove_OnLogonSuccess

		/// <summary>
		/// Same pattern for OnConnect handlers.
		/// </summary>
		public void add_OnConnect(_IWelbeViaClientComEvents_OnConnectEventHandler handler)
		{
			lock(this) 
			{
				if (m_ConnectionPoint == null)
					Init();

				_IWelbeViaClientComEvents_SinkHelper SinkHelper = new _IWelbeViaClientComEvents_SinkHelper();
				int cookie = 0;

				m_ConnectionPoint.Advise(SinkHelper, out cookie);
				SinkHelper.m_dwCookie = cookie;
				SinkHelper.m_OnConnectDelegate = handler;

				m_aEventSinkHelpers.Add(SinkHelper);
			}
		} //add_OnConnect

		public void remove_OnConnect(_IWelbeViaClientComEvents_OnConnectEventHandler handler)
		{
			lock(this)
			{
				if (m_aEventSinkHelpers != null)
				{
					int aCount = m_aEventSinkHelpers.Count;
					for (int i = 0; i < aCount; ++i)
					{
						_IWelbeViaClientComEvents_SinkHelper SinkHelper = (_IWelbeViaClientComEvents_SinkHelper) m_aEventSinkHelpers[i];

						if (SinkHelper.m_OnConnectDelegate != null && SinkHelper.m_OnConnectDelegate.Equals(handler))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

							if (aCount == 1)
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		} //remove_OnConnect

		/// <summary>
		/// Same pattern for OnDisconnect handlers.
		/// </summary>
		public void add_OnDisconnect(_IWelbeViaClientComEvents_OnDisconnectEventHandler handler)
		{
			lock(this) 
			{
				if (m_ConnectionPoint == null)
					Init();

				_IWelbeViaClientComEvents_SinkHelper SinkHelper = new _IWelbeViaClientComEvents_SinkHelper();
				int cookie = 0;

				m_ConnectionPoint.Advise(SinkHelper, out cookie);
				SinkHelper.m_dwCookie = cookie;
				SinkHelper.m_OnDisconnectDelegate = handler;

				m_aEventSinkHelpers.Add(SinkHelper);
			}
		} //add_OnDisconnect

		public void remove_OnDisconnect(_IWelbeViaClientComEvents_OnDisconnectEventHandler handler)
		{
			lock(this)
			{
				if (m_aEventSinkHelpers != null)
				{
					int aCount = m_aEventSinkHelpers.Count;
					for (int i = 0; i < aCount; ++i)
					{
						_IWelbeViaClientComEvents_SinkHelper SinkHelper = (_IWelbeViaClientComEvents_SinkHelper) m_aEventSinkHelpers[i];

						if (SinkHelper.m_OnDisconnectDelegate != null && SinkHelper.m_OnDisconnectDelegate.Equals(handler))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

							if (aCount == 1)
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		} //remove_OnDisconnect

		/// <summary>
		/// Same pattern for OnLogout handlers.
		/// </summary>
		public void add_OnLogout(_IWelbeViaClientComEvents_OnLogoutEventHandler handler)
		{
			lock(this) 
			{
				if (m_ConnectionPoint == null)
					Init();

				_IWelbeViaClientComEvents_SinkHelper SinkHelper = new _IWelbeViaClientComEvents_SinkHelper();
				int cookie = 0;

				m_ConnectionPoint.Advise(SinkHelper, out cookie);
				SinkHelper.m_dwCookie = cookie;
				SinkHelper.m_OnLogoutDelegate = handler;

				m_aEventSinkHelpers.Add(SinkHelper);
			}
		} //add_OnLogout

		public void remove_OnLogout(_IWelbeViaClientComEvents_OnLogoutEventHandler handler)
		{
			lock(this)
			{
				if (m_aEventSinkHelpers != null)
				{
					int aCount = m_aEventSinkHelpers.Count;
					for (int i = 0; i < aCount; ++i)
					{
						_IWelbeViaClientComEvents_SinkHelper SinkHelper = (_IWelbeViaClientComEvents_SinkHelper) m_aEventSinkHelpers[i];

						// As in the other remove methods, the teardown below depends on how many
						// helpers of any event remain, not just OnLogout helpers.
						if (SinkHelper.m_OnLogoutDelegate != null && SinkHelper.m_OnLogoutDelegate.Equals(handler))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);

							if (aCount == 1)
							{
								System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
		} //remove_OnLogout


        //constructor
		public _IWelbeViaClientComEvents_EventProvider(object container)
		{
			// For a COM object the cast queries for the container interface and throws if it is
			// not supported; no connection point is looked up until the first add.
			m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer) container;
		}

		/// <summary>
		/// Unadvises the sinks still advised and releases the connection point.
		/// </summary>
		public void Dispose()
		{
			// Takes the same lock as add and remove, so Dispose cannot run in the middle of a
			// subscription change.
			lock(this)
			{
				// A null connection point means nothing is advised (no add yet, or every handler
				// removed), so there is nothing to undo.
				if (m_ConnectionPoint != null)
				{
					// Unadvises every remaining helper regardless of which event it serves.
					foreach (_IWelbeViaClientComEvents_SinkHelper SinkHelper in m_aEventSinkHelpers)
						m_ConnectionPoint.Unadvise(SinkHelper.m_dwCookie);
					System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
					m_ConnectionPoint = null;
					// Both fields are left null, so an add after Dispose would call Init and
					// subscribe again.
					m_aEventSinkHelpers = null;
				}
			}
			// Tells the runtime not to run a finalizer for this object, since its sinks and
			// connection point have already been released here.
			System.GC.SuppressFinalize(this);
        }

    } //_IWelbeViaClientComEvents_EventProvider
    #endregion
}
