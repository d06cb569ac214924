using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using IWshRuntimeLibrary;
using Microsoft.Win32;

namespace InstallerSettings
{
    /// <summary>
    /// The root of files.config.
    /// </summary>
    [XmlRoot(ElementName = "InstallerSettings")]
    public class k_InstallerSettings
    {
        [XmlElement("WizardPages")]
        public List<k_InstallerSettingsWizardPages> WizardPages = new List<k_InstallerSettingsWizardPages>();
    }

    /// <summary>
    /// The wizard's pages: the assembly they come from and each page's type and number.
    /// </summary>
    public class k_InstallerSettingsWizardPages
    {
        public string AssemblyToLoadFrom;

        [XmlElement("WizardPage")]
        public List<r_WizardPagesTypes> WizardPagesTypes = new List<r_WizardPagesTypes>();
    }

    public struct r_WizardPagesTypes
    {
        [XmlAttribute("Type")]
        public string ms_TypeName;

        [XmlAttribute("Number")]
        public int mi_Number;
    }

    /// <summary>
    /// Packages installed together.
    /// </summary>
    public class k_InstallerSettingsGroup
    {
    }

    /// <summary>
    /// A start-menu shortcut of a package.
    /// </summary>
    public class k_StartMenuEntry
    {
        [XmlAttribute]
        public string Name;

        [XmlAttribute]
        public string Target;
    }

    /// <summary>
    /// One package of the setup.
    /// </summary>
    public abstract class k_InstallerSettingsFile
    {
        public string FileName;
        public string Caption;
        public string Description;
        public bool Optional;

        [XmlArrayItem("StartMenuEntry")]
        public List<k_StartMenuEntry> StartMenuEntrys = new List<k_StartMenuEntry>();

        public abstract void Install(string as_CommandLine, Dictionary<string, string> ak_AdditionalCommandline, out bool ab_NeedRestart);

        public abstract void Rollback(bool ab_Deinstalling);

        /// <summary>
        /// Creates the package's start-menu folder (its caption) and shortcuts and records them,
        /// folder first, as "file:path;" records in the StartMenuEntrys value under the key.
        /// </summary>
        public void CreateStartMenuEntrys(string as_PathToRegistry)
        {
            if (StartMenuEntrys.Count == 0)
            {
                return;
            }

            WshShell lk_Shell = new WshShell();
            object lk_Programs = "Programs";
            string ls_Folder = Path.Combine((string)lk_Shell.SpecialFolders.Item(ref lk_Programs), Caption);
            Directory.CreateDirectory(ls_Folder);

            string ls_File = Path.GetFileName(FileName);
            RegistryKey lk_Key = Registry.LocalMachine.CreateSubKey(as_PathToRegistry);
            StringBuilder lk_Records = new StringBuilder(lk_Key.GetValue("StartMenuEntrys", string.Empty) as string);
            lk_Records.AppendFormat("{0}:{1};", ls_File, ls_Folder);

            foreach (k_StartMenuEntry lk_Entry in StartMenuEntrys)
            {
                string ls_Link = Path.Combine(ls_Folder, lk_Entry.Name + ".lnk");
                IWshShortcut lk_Shortcut = (IWshShortcut)lk_Shell.CreateShortcut(ls_Link);
                lk_Shortcut.TargetPath = System.Environment.ExpandEnvironmentVariables(lk_Entry.Target ?? string.Empty);
                lk_Shortcut.WorkingDirectory = Application.StartupPath;
                lk_Shortcut.Save();
                lk_Records.AppendFormat("{0}:{1};", ls_File, ls_Link);
            }

            lk_Key.SetValue("StartMenuEntrys", lk_Records.ToString());
        }
    }
}
