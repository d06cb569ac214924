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
        public k_InstallerSettings Settings { get; } = new k_InstallerSettings();
        public Button NextBtn { get; } = new Button();
        public Button PrevBtn { get; } = new Button();
        public Button CancelBtn { get; } = new Button();
        public Dictionary<string, string> SavedValues { get; } = new Dictionary<string, string>();
        public void GoToNextPage() { }
        public void ShowAnotherPage(Type ak_Type) { }
    }

    static class Program
    {
        const string RegistryPath = @"SOFTWARE\DRALEVIO\ElriNia\Example";

        static int Main(string[] args)
        {
            string dir = Path.Combine(Path.GetTempPath(), "msi-example");
            Directory.CreateDirectory(dir);
            string msi = Path.Combine(dir, "ElriNiaHotspot.msi");
            File.WriteAllText(msi, "package");
            string setup = Path.Combine(dir, "setup.sh");
            File.WriteAllText(setup, "#!/bin/sh\necho \"$0 $*\" >> " + Path.Combine(dir, "setup.log") + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + setup).WaitForExit();

            var routines = new k_InstallationRoutines(new Label(), new Label(), new ProgressBar(), true) { mk_Wizard = new Container() };
            routines.NextInstallation += file => Console.WriteLine("next: " + file.Caption);
            routines.InstallationSuccess += file => Console.WriteLine("done: " + file.Caption);
            routines.InstallationError += (file, error) => Console.WriteLine("error: {0}: {1}", file.Caption, error.Message);
            var msiStep = new k_InstallerSettingsMSIFile { FileName = msi, Caption = "ElriNia HotSpot", Description = "The hotspot", StartMenuFolder = "ElriNia HotSpot" };
            msiStep.StartMenuEntrys.Add(new k_StartMenuEntry { Name = "Hotspot Configuration", Target = setup });
            var exeStep = new k_InstallerSettingsEXEFile { FileName = setup, Parameters = "install", UninstallFileName = setup, UninstallParameters = "uninstall", Caption = "Driver", Description = "The hotspot driver" };
            routines.MSIFiles.Add(msiStep);
            routines.MSIFiles.Add(exeStep);
            k_InstallationRoutines.AddAdditionalCommandline("SERVER=127.0.0.1", msi);

            routines.PrepareInstall(RegistryPath, 42);
            Report("install", routines.StartInstall("ALLUSERS=1"), routines);
            Report("update", routines.StartUpdate(string.Empty), routines);
            var uninstall = new k_InstallationRoutines(new Label(), new Label(), new ProgressBar(), true) { mk_Wizard = new Container() };
            uninstall.NextInstallation += file => Console.WriteLine("next: " + file.Caption);
            uninstall.InstallationSuccess += file => Console.WriteLine("done: " + file.Caption);
            uninstall.InstallationError += (file, error) => Console.WriteLine("error: {0}: {1}", file.Caption, error.Message);
            uninstall.PrepareUninstall(RegistryPath);
            Report("uninstall", uninstall.StartUninstall(string.Empty, RegistryPath), uninstall);
            Console.WriteLine("setup.log:\n" + File.ReadAllText(Path.Combine(dir, "setup.log")));

            if (Array.IndexOf(args, "dialogs") >= 0) Dialogs();
            return 0;
        }

        static void Report(string step, bool success, k_InstallationRoutines routines)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryPath);
            Console.WriteLine("== {0}: {1}", step, success ? "succeeded" : "failed");
            foreach (string name in new[] { "Installed", "Build", "InstalledFiles", "StartMenuEntrys" })
                Console.WriteLine("  {0} = {1}", name, key.GetValue(name));
            foreach (string record in ((key.GetValue("StartMenuEntrys") as string) ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string path = record.Split(new[] { ':' }, 2)[1];
                Console.WriteLine("  {0}: {1}", path, File.Exists(path) || Directory.Exists(path) ? "present" : "removed");
            }
            Console.WriteLine("  status '{0}', action '{1}', progress {2}/{3}", routines.InstallStatusLbl.Text, routines.InstallActionDataLbl.Text, routines.InstallProgressBar.Value, routines.InstallProgressBar.Maximum);
        }

        /// <summary>
        /// Opens each dialog and answers it with a click, as a user would.
        /// </summary>
        static void Dialogs()
        {
            var answers = new Queue<string>();
            var timer = new Timer { Interval = 500 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms)
                    if (answers.Count > 0 && form.Controls[answers.Peek()] is Button button && button.Visible)
                    {
                        answers.Dequeue();
                        if (form.Controls["LanguageDrp"] is ComboBox languages && languages.SelectedIndex < 0) languages.SelectedIndex = 0;
                        button.PerformClick();
                        return;
                    }
            };
            timer.Start();
            foreach (CustomMessageBoxIcon icon in Enum.GetValues(typeof(CustomMessageBoxIcon)))
            {
                answers.Enqueue("OkBtn");
                Console.WriteLine("{0} OK: {1}", icon, CustomMessageBox.Show("A message", "Example", MessageBoxButtons.OK, icon));
                answers.Enqueue("YesBtn");
                Console.WriteLine("{0} Yes/No: {1}", icon, CustomMessageBox.Show("A question", "Example", MessageBoxButtons.YesNo, icon));
            }
            answers.Enqueue("OKBtn");
            LanguageSelect.Show(typeof(MSI.Resources.Language));
            Console.WriteLine("language: " + System.Threading.Thread.CurrentThread.CurrentUICulture.Name);
        }
    }
}
