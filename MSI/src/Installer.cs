using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using InstallerSettings;

namespace MSI
{
    public enum CustomMessageBoxIcon
    {
        Question,
        Information,
        Exclamation,
        Error,
        Antivirus
    }

    /// <summary>
    /// A package that runs an executable and reports its progress while it runs.
    /// </summary>
    public interface IProgressbarProgressor
    {
        bool ExecutableReady { get; }
        int Ticks { get; }
        int ExitCode { get; }
    }

    /// <summary>
    /// Windows Installer's INSTALLMESSAGE types that the library handles: the high byte of a message type.
    /// </summary>
    public enum InstallMessage
    {
        ActionStart = 0x08000000,
        ActionData = 0x09000000,
        Progress = 0x0A000000,
        Terminate = 0x0D000000
    }

    /// <summary>
    /// The calls of msi.dll, Windows Installer.
    /// </summary>
    public static class Installer
    {
        [UnmanagedFunctionPointer(CallingConvention.Winapi, CharSet = CharSet.Ansi)]
        public delegate int UIHandlerDelegate(IntPtr ai_Context, int ai_MessageType, string as_Message);

        [DllImport("msi.dll", CharSet = CharSet.Ansi)]
        public static extern int MsiSetInternalUI(int ai_UILevel, IntPtr ak_Window);

        [DllImport("msi.dll", CharSet = CharSet.Ansi, EntryPoint = "MsiSetExternalUIA")]
        static extern UIHandlerDelegate MsiSetExternalUI(UIHandlerDelegate ak_Handler, int ai_MessageFilter, IntPtr ak_Context);

        [DllImport("msi.dll", CharSet = CharSet.Ansi, EntryPoint = "MsiInstallProductA")]
        internal static extern uint MsiInstallProduct(string as_PackagePath, string as_CommandLine);

        public static UIHandlerDelegate SetExternalUI(UIHandlerDelegate ak_Handler, int ai_MessageFilter, IntPtr ak_Context)
        {
            return MsiSetExternalUI(ak_Handler, ai_MessageFilter, ak_Context);
        }

        /// <summary>
        /// Throws a Win32Exception with a result other than ERROR_SUCCESS.
        /// </summary>
        public static void TR(uint ai_Result)
        {
            if (ai_Result != 0)
            {
                throw new Win32Exception((int)ai_Result);
            }
        }
    }

    /// <summary>
    /// A Windows Installer package file.
    /// </summary>
    public class Package
    {
        private readonly string ms_PackagePath;

        public Package(string as_PackagePath)
        {
            ms_PackagePath = as_PackagePath;
        }

        /// <summary>
        /// Installs the product with the command line's properties, e.g. "REMOVE=ALL" removes it.
        /// </summary>
        public void Install(string as_CommandLine)
        {
            Installer.TR(Installer.MsiInstallProduct(ms_PackagePath, as_CommandLine));
        }
    }

    /// <summary>
    /// Undoes the packages that were finished, newest first.
    /// </summary>
    public class InstallationRollback
    {
        public InstallationRollback(List<k_InstallerSettingsFile> ak_Files, bool ab_Uninstalling, string as_PathToRegistry)
        {
            for (int i = ak_Files.Count - 1; i >= 0; i--)
            {
                ak_Files[i].Rollback(ab_Uninstalling);
            }
        }
    }
}
