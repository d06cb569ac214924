// Example of the MSI library: a k_InstallationRoutines over an MSI step and an EXE step installs,
// updates and uninstalls; with "dialogs" it also opens CustomMessageBox and LanguageSelect and
// answers them. Its packages are files it makes in a scratch folder (msi.dll is a stand-in here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using InstallerSettings;
using Microsoft.Win32;
using MSI;

namespace MSI.Example
{
    /// <summary>
    /// The wizard window the library's caller hands in: here only its buttons and saved values.
    /// </summary>
    class Container : IWizardContainer
    {
        public k_InstallerSettings Settings { get { return mk_Settings; } }
        public Button NextBtn { get { return mk_NextBtn; } }
        public Button PrevBtn { get { return mk_PrevBtn; } }
        public Button CancelBtn { get { return mk_CancelBtn; } }
        public Dictionary<string, string> SavedValues { get { return mk_SavedValues; } }
        /// <summary>
        /// Both navigation calls do nothing; the routines only use CancelBtn, which Install
        /// disables before the last package, and SavedValues, which gets the NeedRestart and
        /// Rollback flags.
        /// </summary>
        public void GoToNextPage() { }
        public void ShowAnotherPage(Type ak_Type) { }

        private k_InstallerSettings mk_Settings = new k_InstallerSettings();
        private Button mk_NextBtn = new Button(), mk_PrevBtn = new Button(), mk_CancelBtn = new Button();
        private Dictionary<string, string> mk_SavedValues = new Dictionary<string, string>();
    }

    static class Program
    {
        /// <summary>
        /// Every step reads or writes this one key under HKEY_LOCAL_MACHINE, so the example needs
        /// rights to write there.
        /// </summary>
        const string RegistryPath = @"SOFTWARE\DRALEVIO\ElriNia\Example";

        static int Main(string[] args)
        {
            string ls_Dir = Path.Combine(Path.GetTempPath(), "msi-example");
            Directory.CreateDirectory(ls_Dir);
            string ls_Msi = Path.Combine(ls_Dir, "ElriNiaHotspot.msi");
            File.WriteAllText(ls_Msi, "package");
            string ls_Setup = Path.Combine(ls_Dir, "setup.sh");
            // Each run of the script appends its own path and arguments to setup.log, so the log
            // shows every call made by the EXE step.
            File.WriteAllText(ls_Setup, "#!/bin/sh\necho \"$0 $*\" >> " + Path.Combine(ls_Dir, "setup.log") + "\n");
            // WaitForExit makes sure the script is executable before any step starts it.
            System.Diagnostics.Process.Start("chmod", "+x " + ls_Setup).WaitForExit();

            k_InstallationRoutines lk_Routines = Routines();
            k_InstallerSettingsMSIFile lk_MsiStep = new k_InstallerSettingsMSIFile { FileName = ls_Msi, Caption = "ElriNia HotSpot", Description = "The hotspot" };
            // This shortcut is recorded only after every package of a run succeeds.
            lk_MsiStep.StartMenuEntrys.Add(new k_StartMenuEntry { Name = "Hotspot Configuration", Target = ls_Setup });
            lk_Routines.MSIFiles.Add(lk_MsiStep);
            // The registry record of this step stores UninstallFileName and UninstallParameters,
            // which PrepareUninstall reads back as the step's FileName and Parameters.
            lk_Routines.MSIFiles.Add(new k_InstallerSettingsEXEFile { FileName = ls_Setup, Parameters = "install", UninstallFileName = ls_Setup, UninstallParameters = "uninstall", Caption = "Driver", Description = "The hotspot driver" });
            k_InstallationRoutines.AddAdditionalCommandline("SERVER=127.0.0.1", ls_Msi);

            // This must come after both steps are added, since InstalledFiles is written from
            // MSIFiles; it also sets Installed to 1 and Build to 42.
            lk_Routines.PrepareInstall(RegistryPath, 42);
            Report("install", lk_Routines.StartInstall("ALLUSERS=1"), lk_Routines);
            // The same steps run again with "REINSTALLMODE=vomus UPGRADINGPRODUCTCODE=1 " as the
            // command line, and their shortcut records are appended a second time.
            Report("update", lk_Routines.StartUpdate(string.Empty), lk_Routines);
            // A fresh instance is used because PrepareUninstall rebuilds its list from
            // InstalledFiles; its new Container has empty SavedValues, so no package is left out.
            k_InstallationRoutines lk_Uninstall = Routines();
            lk_Uninstall.PrepareUninstall(RegistryPath);
            // "REMOVE=ALL " is passed, and shortcuts are deleted only if every step succeeds.
            Report("uninstall", lk_Uninstall.StartUninstall(string.Empty, RegistryPath), lk_Uninstall);
            Console.WriteLine("setup.log:\n" + File.ReadAllText(Path.Combine(ls_Dir, "setup.log")));

            if (Array.IndexOf(args, "dialogs") >= 0) Dialogs();
            return 0;
        }

        /// <summary>
        /// Routines over window controls of their own that print each step.
        /// </summary>
        static k_InstallationRoutines Routines()
        {
            // Passing true hooks Windows Installer messages: ActionData text goes to the first
            // label, ActionStart text to the second.
            k_InstallationRoutines lk_Routines = new k_InstallationRoutines(new Label(), new Label(), new ProgressBar(), true);
            // Install reads the wizard's buttons and SavedValues whenever MSIFiles is not empty.
            lk_Routines.mk_Wizard = new Container();
            // Install calls these three handlers directly, so all of them are attached before any
            // run.
            lk_Routines.NextInstallation += new k_InstallationRoutines.OnNextInstallation(NextInstallation);
            lk_Routines.InstallationSuccess += new k_InstallationRoutines.OnInstallationSuccess(InstallationSuccess);
            lk_Routines.InstallationError += new k_InstallationRoutines.OnInstallationError(InstallationError);
            return lk_Routines;
        }

        static void NextInstallation(k_InstallerSettingsFile ak_File) { Console.WriteLine("next: " + ak_File.Caption); }
        static void InstallationSuccess(k_InstallerSettingsFile ak_File) { Console.WriteLine("done: " + ak_File.Caption); }
        static void InstallationError(k_InstallerSettingsFile ak_File, Exception ak_Error) { Console.WriteLine("error: {0}: {1}", ak_File.Caption, ak_Error.Message); }

        static void Report(string as_Step, bool ab_Success, k_InstallationRoutines ak_Routines)
        {
            RegistryKey lk_Key = Registry.LocalMachine.OpenSubKey(RegistryPath);
            Console.WriteLine("== {0}: {1}, status '{2}', progress {3}/{4}", as_Step, ab_Success ? "succeeded" : "failed", ak_Routines.InstallStatusLbl.Text, ak_Routines.InstallProgressBar.Value, ak_Routines.InstallProgressBar.Maximum);
            foreach (string ls_Name in new string[] { "Installed", "Build", "InstalledFiles", "StartMenuEntrys" })
                Console.WriteLine("  {0} = {1}", ls_Name, lk_Key.GetValue(ls_Name));
            // Records have the form "file:path;", with the folder recorded before its shortcuts.
            foreach (string ls_Record in ((string)lk_Key.GetValue("StartMenuEntrys", "")).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Splitting into at most two parts keeps the drive-letter colon, e.g. "a.msi:C:\M"
                // gives "C:\M".
                string ls_Path = ls_Record.Split(new char[] { ':' }, 2)[1];
                Console.WriteLine("  {0}: {1}", ls_Path, File.Exists(ls_Path) || Directory.Exists(ls_Path) ? "present" : "removed");
            }
        }

        /// <summary>
        /// Opens each dialog and answers it with a click, as a user would.
        /// </summary>
        static void Dialogs()
        {
            // A Windows Forms timer ticks on the UI thread, which the modal dialogs' message loops
            // keep pumping.
            Timer lk_Timer = new Timer();
            lk_Timer.Interval = 500;
            lk_Timer.Tick += new EventHandler(Answer);
            lk_Timer.Start();
            // One Yes/No box is shown for each of the five icons, and each answer is printed.
            foreach (CustomMessageBoxIcon lk_Icon in Enum.GetValues(typeof(CustomMessageBoxIcon)))
            {
                Console.WriteLine("{0}: {1}", lk_Icon, CustomMessageBox.Show("A question", "Example", MessageBoxButtons.YesNo, lk_Icon));
            }
            LanguageSelect.Show(typeof(MSI.Resources.Language));
            Console.WriteLine("language: " + System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
        }

        /// <summary>
        /// Clicks Yes, or OK once a language is picked, of the dialog that shows.
        /// </summary>
        private static void Answer(object sender, EventArgs e)
        {
            // Each tick answers at most one form: the first one with a visible button.
            foreach (Form lk_Form in Application.OpenForms)
            {
                ComboBox lk_Languages = lk_Form.Controls["LanguageDrp"] as ComboBox;
                // The first language is selected when none is, so that OK can then be clicked.
                if (lk_Languages != null && lk_Languages.SelectedIndex < 0) lk_Languages.SelectedIndex = 0;
                foreach (string ls_Name in new string[] { "YesBtn", "OKBtn" })
                {
                    Button lk_Button = lk_Form.Controls[ls_Name] as Button;
                    // Returning right after the click stops the loop, since the click closes the
                    // form while OpenForms is being walked.
                    if (lk_Button != null && lk_Button.Visible) { lk_Button.PerformClick(); return; }
                }
            }
        }
    }
}
