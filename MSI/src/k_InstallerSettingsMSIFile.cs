/*
 * Installs or removes one Windows Installer package through Package, treating result code 3010,
 * which asks for a restart, as success. Install adds any extra arguments stored for this file and
 * the UI language to the command line; Rollback either repeats Install or removes the product with
 * REMOVE=ALL.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;

namespace MSI
{
    [XmlRoot(ElementName = "InstallerSettingsMSIFile")]
    public class k_InstallerSettingsMSIFile : InstallerSettings.k_InstallerSettingsFile
    {
        private const int ERROR_SUCCESS_REBOOT_REQUIRED = 3010;

        /// <summary>
        /// ak_AdditionalCommandline must not be null, because its ContainsKey is called; extra
        /// arguments are looked up under this entry's FileName.
        /// </summary>
        public override void Install(string as_CommandLine, Dictionary<string, string> ak_AdditionalCommandline, out bool ab_NeedRestart)
        {
            ab_NeedRestart = false;

            Package lk_Package = new Package(FileName);
            try
            {
                // Example: "A=1" plus an extra entry "B=2" under FileName, with LCID 1031, gives
                // "A=1 B=2 USERLANGUAGE=1031".
                string ls_Commandline = string.Format("{0}{1} USERLANGUAGE={2}", as_CommandLine, ak_AdditionalCommandline.ContainsKey(FileName) ? string.Format(" {0}", ak_AdditionalCommandline[FileName]) : string.Empty, System.Threading.Thread.CurrentThread.CurrentUICulture.LCID);

                lk_Package.Install(ls_Commandline);
            }
            catch(Win32Exception lk_Win32Exception)
            {
                if (lk_Win32Exception.NativeErrorCode != ERROR_SUCCESS_REBOOT_REQUIRED)
                {
                    throw lk_Win32Exception;
                }

                // Install then ends normally, so the caller learns of the restart only through
                // ab_NeedRestart.
                ab_NeedRestart = true;
            }
        }

        public override void Rollback(bool ab_Deinstalling)
        {
            bool lb_NeedReboot;

            if (ab_Deinstalling)
            {
                // Passes an empty dictionary because Install reads it; the command line becomes "
                // USERLANGUAGE=" followed by the LCID.
                Install(string.Empty, new Dictionary<string, string>(), out lb_NeedReboot);
            }
            else
            {
                Package lk_Package = new Package(FileName);
                try
                {
                    lk_Package.Install("REMOVE=ALL");
                }
                catch (Win32Exception lk_Win32Exception)
                {
                    // A removal that only asks for a restart has succeeded.
                    if (lk_Win32Exception.NativeErrorCode != ERROR_SUCCESS_REBOOT_REQUIRED)
                    {
                        throw;
                    }
                }
            }
        }
    }
}
