/*
 * Runs an external setup program for one installer entry on a thread-pool thread and exposes
 * Ticks, ExitCode and ExecutableReady for polling. Install resets that state, then either marks
 * the entry ready at once, when the configured registry value already matches, or queues
 * StartExecutable, which launches the program, counts ticks while it runs and stores its exit
 * code. ExecutableReady is set last, so ExitCode should be read only after it turns true.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Threading;

namespace MSI
{
    /// <summary>
    /// Names a registry value to test for a substring; Install skips running the program when the
    /// test passes.
    /// </summary>
    public class k_RegistryInformation
    {
        private string ms_RegistryKey;
        private string ms_RegistryValue;
        private string ms_RegistryValueName;

        public string RegistryKey
        {
            get { return ms_RegistryKey; }
            set { ms_RegistryKey = value; }
        }
        public string RegistryValue
        {
            get { return ms_RegistryValue; }
            set { ms_RegistryValue = value; }
        }
        public string RegistryValueName
        {
            get { return ms_RegistryValueName; }
            set { ms_RegistryValueName = value; }
        }

        public bool IsAvailable()
        {
            try
            {
                // A missing value name yields the empty-string default, but a missing key yields
                // null and a non-string value fails the cast; both then throw and end in false.
                string ls_Value = (string)Microsoft.Win32.Registry.GetValue(RegistryKey, RegistryValueName, string.Empty);

                // Substring test, not equality: a stored "2.1.5" matches a RegistryValue of "2.1",
                // and an empty RegistryValue matches any string value.
                return ls_Value.Contains(ms_RegistryValue);
            }
            catch
            {
                return false;
            }
        }
    }

    [XmlRoot(ElementName = "InstallerSettingsEXEFile")]
    public class k_InstallerSettingsEXEFile : InstallerSettings.k_InstallerSettingsFile, IProgressbarProgressor
    {
        private int mi_Ticks;
        private int mi_ExitCode;
        private bool mb_ExecutableReady;

        private string ms_Parameters;
        private string ms_UninstallFileName;
        private string ms_UninstallParameters;
        private k_RegistryInformation mk_UpgradeRegistryInformation;

        public int ExitCode
        {
            get { return mi_ExitCode; }
        }

        public int Ticks
        {
            get { return mi_Ticks; }
        }

        public bool ExecutableReady
        {
            get { return mb_ExecutableReady; }

        }

        public k_RegistryInformation UpgradeRegistryInformation
        {
            get { return mk_UpgradeRegistryInformation; }
            set { mk_UpgradeRegistryInformation = value; }

        }

        public string Parameters
        {
            get
            {
                // Null reads as empty; otherwise environment variables are expanded on every read,
                // so %TEMP% in the stored text becomes the current temp path.
                if (ms_Parameters == null)
                {
                    return string.Empty;
                }

                return Environment.ExpandEnvironmentVariables(ms_Parameters);
            }

            set { ms_Parameters = value; }
        }
        /// <summary>
        /// Same null-to-empty and expansion rule as Parameters.
        /// </summary>
        public string UninstallFileName
        {
            get
            {
                if (ms_UninstallFileName == null)
                {
                    return string.Empty;
                }

                return Environment.ExpandEnvironmentVariables(ms_UninstallFileName);
            }
            set { ms_UninstallFileName = value; }
        }
        public string UninstallParameters
        {
            get 
            {
                if (ms_UninstallParameters == null)
                {
                    return string.Empty;
                }

                return Environment.ExpandEnvironmentVariables(ms_UninstallParameters); 
            }

            set { ms_UninstallParameters = value; }
        }

        public override void Install(string as_CommandLine, Dictionary<string, string> ak_AdditionalCommandline, out bool ab_NeedRestart)
        {
            ab_NeedRestart = false;

            // Reset before the early return and before queueing, so tick and ready values from an
            // earlier run are cleared first.
            mi_Ticks = 2;
            mb_ExecutableReady = false;

            if (mk_UpgradeRegistryInformation != null && mk_UpgradeRegistryInformation.IsAvailable())
            {
                mb_ExecutableReady = true;

                return;
            }

            // Returns at once; the program runs on a pool thread and ExecutableReady turns true
            // when it ends or fails to start.
            ThreadPool.QueueUserWorkItem(new WaitCallback(StartExecutable));
        }

        public override void Rollback(bool ab_Deinstalling)
        {
            if (ab_Deinstalling)
            {
                bool lb_NeedReboot;

                // Runs the program again through Install; the empty command line and null
                // dictionary are not read there.
                Install(string.Empty, null, out lb_NeedReboot);
            }
        }

        private void StartExecutable(object ak_StateInfo)
        {
            try
            {
                System.Diagnostics.ProcessStartInfo lk_ProcessStartInfo = new System.Diagnostics.ProcessStartInfo(FileName, Parameters);
                lk_ProcessStartInfo.CreateNoWindow = false;
                lk_ProcessStartInfo.UseShellExecute = true;
                // Starts the program in the host application's startup folder.
                lk_ProcessStartInfo.WorkingDirectory = System.Windows.Forms.Application.StartupPath;

                System.Diagnostics.Process lk_Process = new System.Diagnostics.Process();
                lk_Process.StartInfo = lk_ProcessStartInfo;
                lk_Process.Start();

                // Each pass waits at most two seconds, so Ticks climbs by one per two seconds from
                // 2: a program running 7 seconds makes four passes and leaves Ticks at 6.
                while (!lk_Process.HasExited)
                {   
                    lk_Process.WaitForExit(2000);

                    mi_Ticks++;

                    System.Windows.Forms.Application.DoEvents();
                }

                mi_ExitCode = lk_Process.ExitCode;
                lk_Process.Dispose();
            }
            catch (Exception)
            {
                // A setup that cannot start counts as failed; the exception would end the whole
                // installer on this pool thread.
                mi_ExitCode = -1;
            }
            finally
            {
                // Marked ready even when the start throws, so a poller does not wait forever.
                mb_ExecutableReady = true; 
            }
        }

    }
}
