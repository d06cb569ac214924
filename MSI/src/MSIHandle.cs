/*
 * Holds one native MSI handle and releases it with MsiCloseHandle when Dispose is called, passing
 * the returned code to Installer.TR.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.Win32.SafeHandles;

namespace MSI
{
    class MSIHandle : IDisposable
    {
        [DllImport("msi.dll", CharSet=CharSet.Auto)]
        static extern uint MsiCloseHandle(IntPtr handle);

        IntPtr m_handle = IntPtr.Zero;

        public MSIHandle(IntPtr handle)
        {
             m_handle = handle;
        }
        ~MSIHandle()
        {
            Dispose(false);
        }

        public IntPtr Handle
        {
            get { return m_handle; }
            // Replacing the handle does not close the old one; Dispose closes whatever value is
            // held at that moment.
            set { m_handle = value; }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                GC.SuppressFinalize(this);
                if (m_handle != IntPtr.Zero)
                {
                    Installer.TR(MsiCloseHandle(m_handle));
                }
                // Zeroed so that a second Dispose call skips the close.
                m_handle = IntPtr.Zero;
            }
        }
    }
}
