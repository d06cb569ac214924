/*
 * Exercises the installer routines end to end. Packages are queued in MSIFiles, and PrepareInstall
 * and StartInstall run them in list order and record them under a registry key. PrepareUninstall,
 * PrepareUpdate and PrepareUninstallWhenFilesAreLeft read that record back to rebuild or trim the
 * list. Every test builds its routines through one helper that logs next, done and error events
 * into a shared list, so assertions can check the order of steps. Windows Installer's progress
 * callback is driven by invoking the private UIHandler with crafted messages, and further tests
 * cover rollback on failure or cancel, the language dialog and skipping an EXE step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using InstallerSettings;
using Microsoft.Win32;
using MSI;
using Xunit;

/// <summary>
/// xUnit makes a new instance for every test, so key, dir and events below are fresh per test and
/// no test sees another's registry record.
/// </summary>
public class MsiTests
{
    /// <summary>A package that notes what is done with it.</summary>
    class Step : k_InstallerSettingsFile
    {
        /// <summary>
        /// One list is shared by all steps of a test, so it holds installs and rollbacks across
        /// packages in the order they happened.
        /// </summary>
        public readonly List<string> Log;
        /// <summary>
        /// Caption and FileName both get the name, which is what the log lines and the events show.
        /// </summary>
        public Step(string name, List<string> log) { Caption = FileName = name; Log = log; }
        /// <summary>
        /// Never asks for a restart and never fails, so a rollback of these steps can come only
        /// from a later package or a cancel.
        /// </summary>
        public override void Install(string commandLine, Dictionary<string, string> extra, out bool restart) { restart = false; Log.Add("install " + Caption); }
        public override void Rollback(bool uninstalling) => Log.Add("rollback " + Caption);
    }

    /// <summary>
    /// The GUID suffix keeps each test's registry record apart under HKLM.
    /// </summary>
    readonly string key = @"SOFTWARE\DRALEVIO\ElriNia\Test" + Guid.NewGuid().ToString("N");
    readonly string dir = Path.Combine(TestSetup.Root, "msi-" + Guid.NewGuid().ToString("N"));
    readonly List<string> events = new List<string>();

    /// <summary>
    /// The container defaults to a new TestWizard, whose SavedValues the routines write and read;
    /// pass one in to preset them. The error handler appends the native code only for a
    /// Win32Exception; otherwise the line ends in a space.
    /// </summary>
    k_InstallationRoutines Routines(TestWizard container = null)
    {
        var routines = new k_InstallationRoutines(new Label(), new Label(), new ProgressBar(), true) { mk_Wizard = container ?? new TestWizard() };
        routines.NextInstallation += f => events.Add("next " + f.Caption);
        routines.InstallationSuccess += f => events.Add("done " + f.Caption);
        routines.InstallationError += (f, e) => events.Add("error " + f.Caption + " " + (e as Win32Exception)?.NativeErrorCode);
        return routines;
    }

    /// <summary>
    /// Reads a value of the test's key as a string, null when the value is absent; the key itself
    /// must exist.
    /// </summary>
    string Value(string name) => Registry.LocalMachine.OpenSubKey(key).GetValue(name)?.ToString();

    /// <summary>
    /// Calls the private UIHandler as Windows Installer would, with a zero context, the message
    /// type as an int and the text, and returns its boxed result.
    /// </summary>
    static object Handle(k_InstallationRoutines routines, InstallMessage type, string message) =>
        typeof(k_InstallationRoutines).GetMethod("UIHandler", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(routines, new object[] { IntPtr.Zero, (int)type, message });

    [Fact]
    public void InstallUpdateAndUninstallThroughWindowsInstaller()
    {
        Directory.CreateDirectory(dir);
        // setup is a shell script that appends one line to setup.log per run, so the log's length
        // counts installs, updates and uninstalls.
        string msi = Path.Combine(dir, "Hotspot.msi"), setup = TestSetup.FakeProgram(Path.Combine(dir, "setup.sh"), Path.Combine(dir, "setup.log"));
        File.WriteAllText(msi, "package");
        var routines = Routines();
        // The comma in the caption checks that captions are escaped in the comma-separated
        // InstalledFiles record.
        var msiStep = new k_InstallerSettingsMSIFile { FileName = msi, Caption = "Hot,spot", Description = "d" };
        msiStep.StartMenuEntrys.Add(new k_StartMenuEntry { Name = "Configure", Target = setup });
        routines.MSIFiles.Add(msiStep);
        routines.MSIFiles.Add(new k_InstallerSettingsEXEFile { FileName = setup, Parameters = "install", UninstallFileName = setup, UninstallParameters = "uninstall", Caption = "Driver", Description = "d" });

        // Extra command-line entries are kept per package path and follow the StartInstall
        // argument in the order they were added.
        k_InstallationRoutines.AddAdditionalCommandline("A=1", msi);
        k_InstallationRoutines.AddAdditionalCommandline("B=2", msi);
        var status = new List<string>();
        routines.InstallStatusLbl.TextChanged += (s, e) => status.Add(routines.InstallStatusLbl.Text);

        // Ties the routines to the registry key and the build number 7 that the record is written
        // with.
        routines.PrepareInstall(key, 7);
        Assert.True(routines.StartInstall("X=0"));
        Assert.Contains(status, t => t.Contains("(X=0 A=1 B=2 USERLANGUAGE=")); // msi.dll's ActionStart names the command line
        // Each package raises NextInstallation before and InstallationSuccess after it, in list
        // order.
        Assert.Equal(new[] { "next Hot,spot", "done Hot,spot", "next Driver", "done Driver" }, events);
        Assert.Equal("1", Value("Installed"));
        Assert.Equal("7", Value("Build"));
        // The record starts with a separator; MSI records hold type, caption, description, path
        // and optional flag, EXE records add the uninstall parameters before the flag, and the
        // caption's comma is stored as the [²³{}] marker.
        Assert.Equal("|MSI,Hot[²³{}]spot,d," + msi + ",False|EXE,Driver,d," + setup + ",uninstall,False", Value("InstalledFiles"));
        // Entries are separated by semicolons, each as "package file name:path"; the first is the
        // created folder, the second the shortcut inside it.
        string[] entries = Value("StartMenuEntrys").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        string folder = entries[0].Split(new[] { ':' }, 2)[1], shortcut = entries[1].Split(new[] { ':' }, 2)[1];
        Assert.Equal("Hotspot.msi:" + Path.Combine(folder, "Configure.lnk"), entries[1]);
        // The shortcut file's first line is its target, the setup script.
        Assert.Equal(setup, File.ReadAllLines(shortcut)[0]);
        Assert.Equal(100, routines.InstallProgressBar.Value);
        Assert.Equal(100, routines.InstallProgressBar.Maximum);
        // An update with an empty command line runs the steps again; the script's second log line
        // comes from here.
        Assert.True(routines.StartUpdate(""));

        var uninstall = Routines();
        uninstall.PrepareUninstall(key);
        // PrepareUninstall rebuilds the list from InstalledFiles in stored order, with the
        // caption's comma restored.
        Assert.Equal(new[] { "Hot,spot", "Driver" }, uninstall.MSIFiles.ConvertAll(f => f.Caption));
        Assert.True(uninstall.StartUninstall("", key));
        // Uninstalling deletes the shortcut and its folder and drops the .lnk paths from the
        // registry value.
        Assert.False(File.Exists(shortcut));
        Assert.False(Directory.Exists(folder));
        Assert.DoesNotContain(".lnk", Value("StartMenuEntrys"));
        Assert.Equal(3, File.ReadAllLines(Path.Combine(dir, "setup.log")).Length); // install, update, uninstall
    }

    [Fact]
    public void ProgressFollowsWindowsInstallerMessages()
    {
        var routines = Routines();
        var bar = routines.InstallProgressBar;
        // Field 1 set to 0 resets the bar: field 2 is the total, 100, and field 3 at 0 means
        // forward, so the bar starts at 0; the handler answers 1.
        Assert.Equal(1, Handle(routines, InstallMessage.Progress, "1: 0 2: 100 3: 0 4: 0 "));
        Assert.Equal(0, bar.Value);
        // Field 1 set to 2 moves the bar by field 2: 0 + 90 = 90.
        Handle(routines, InstallMessage.Progress, "1: 2 2: 90 ");
        Assert.Equal(90, bar.Value);
        // 90 + 20 is 110, which passes the total of 100 by 10.
        Handle(routines, InstallMessage.Progress, "1: 2 2: 20 ");
        Assert.Equal(10, bar.Value); // past the maximum it wraps
        // Field 3 at 1 runs backward: the bar starts at the total, 200, and steps subtract from
        // it.
        Handle(routines, InstallMessage.Progress, "1: 0 2: 200 3: 1 4: 0 ");
        Assert.Equal(200, bar.Value); // backward from the total
        // In backward mode this message takes its field 2 off the bar, 200 − 30 = 170, and the
        // next step of 20 gives 150.
        Handle(routines, InstallMessage.Progress, "1: 1 2: 30 3: 0 ");
        Assert.Equal(170, bar.Value);
        Handle(routines, InstallMessage.Progress, "1: 2 2: 20 ");
        Assert.Equal(150, bar.Value);
        Handle(routines, InstallMessage.Progress, "1: 2 2: 60 ");
        Assert.Equal(10, bar.Value); // the wrap holds backward too

        // ActionData is shown from after its first ": ", so "File: a.dat, Size: 1" becomes "a.dat,
        // Size: 1".
        Handle(routines, InstallMessage.ActionData, "File: a.dat, Size: 1");
        Assert.Equal("a.dat, Size: 1", routines.InstallActionDataLbl.Text);
        // After an action-info message with field 3 set to 1, ActionData no longer changes the
        // label, so b.dat is not shown.
        Handle(routines, InstallMessage.Progress, "1: 1 2: 5 3: 1 ");
        Handle(routines, InstallMessage.ActionData, "File: b.dat");
        Assert.Equal("a.dat, Size: 1", routines.InstallActionDataLbl.Text);

        // ActionStart shows the text after the time stamp's ": " and answers 1.
        Assert.Equal(1, Handle(routines, InstallMessage.ActionStart, "Action 12:00:00: InstallFiles. Copying"));
        Assert.Equal("InstallFiles. Copying", routines.InstallStatusLbl.Text);
        // Terminate answers -1 and puts the success text on the status label.
        Assert.Equal(-1, Handle(routines, InstallMessage.Terminate, ""));
        Assert.Equal("The setup finished successfully.", routines.InstallStatusLbl.Text);
        // An empty Progress message is still answered with 1.
        Assert.Equal(1, Handle(routines, InstallMessage.Progress, ""));
    }

    [Fact]
    public void InstalledFilesRecordsAreReadBack()
    {
        // Four records: one with no type, read as an MSI package from caption, description and
        // path; an optional MSI with an escaped comma; an EXE whose uninstall parameters hold an
        // escaped comma; and an MSI whose path gets a saved value below.
        Registry.LocalMachine.CreateSubKey(key).SetValue("InstalledFiles", "|Old,Desc,/p/old.msi|MSI,A[²³{}]B,D,/p/new.msi,True|EXE,E,F,/p/u.sh,-x[²³{}]y,False|MSI,S,D,/p/skip.msi,False");
        var container = new TestWizard();
        // A saved value of "0" under a package path makes PrepareUninstall leave that package out,
        // so S is missing below.
        container.SavedValues["/p/skip.msi"] = "0";
        var uninstall = Routines(container);
        uninstall.PrepareUninstall(key);
        Assert.Equal(new[] { "Old", "A,B", "E" }, uninstall.MSIFiles.ConvertAll(f => f.Caption));
        Assert.IsType<k_InstallerSettingsMSIFile>(uninstall.MSIFiles[0]);
        Assert.Equal("/p/old.msi", uninstall.MSIFiles[0].FileName);
        Assert.True(uninstall.MSIFiles[1].Optional);
        var exe = Assert.IsType<k_InstallerSettingsEXEFile>(uninstall.MSIFiles[2]);
        Assert.Equal("/p/u.sh", exe.FileName);
        // For uninstalling, the EXE step's Parameters come from the record's uninstall parameters,
        // unescaped.
        Assert.Equal("-x,y", exe.Parameters);

        var update = Routines();
        // This container has no saved values; PrepareUpdate lists the MSI records, S included, and
        // leaves out the EXE record.
        update.PrepareUpdate(key);
        Assert.Equal(new[] { "Old", "A,B", "S" }, update.MSIFiles.ConvertAll(f => f.Caption));

        update.MSIFiles.RemoveAt(0);
        // Written back are the records whose packages are not in the list, in stored form: Old,
        // removed above, and the EXE record, never in it; A,B and S are dropped.
        update.PrepareUninstallWhenFilesAreLeft(key);
        Assert.Equal("|Old,Desc,/p/old.msi|EXE,E,F,/p/u.sh,-x[²³{}]y,False", Value("InstalledFiles"));
    }

    [Fact]
    public void FailingPackageRollsBackTheFinishedOnes()
    {
        var log = new List<string>();
        var routines = Routines();
        // The third package's file does not exist, so it fails after both steps have installed.
        routines.MSIFiles.Add(new Step("one", log));
        routines.MSIFiles.Add(new Step("two", log));
        routines.MSIFiles.Add(new k_InstallerSettingsMSIFile { FileName = Path.Combine(dir, "missing.msi"), Caption = "missing" });
        Assert.False(routines.StartInstall(""));
        // Rollback covers only the finished packages, newest first.
        Assert.Equal(new[] { "install one", "install two", "rollback two", "rollback one" }, log);
        // The failure is reported with the exception's native error code.
        Assert.Equal("error missing 1619", events[events.Count - 1]);
        // The rollback is also noted in the wizard's saved values as "1".
        Assert.Equal("1", ((TestWizard)routines.mk_Wizard).SavedValues["Rollback"]);
    }

    [Fact]
    public void CancelAfterAPackageRollsBack()
    {
        var log = new List<string>();
        var routines = Routines();
        // Sets the cancel flag as soon as the first package reports success, before the second
        // starts.
        routines.InstallationSuccess += f => routines.InstallationCanceled = true;
        routines.MSIFiles.Add(new Step("one", log));
        routines.MSIFiles.Add(new Step("two", log));
        // A cancel still returns true; the second package never installs, the first is rolled
        // back, and the cancel text stays on the action label.
        Assert.True(routines.StartInstall(""));
        Assert.Equal(new[] { "install one", "rollback one" }, log);
        Assert.Equal("Canceling, please wait...", routines.InstallActionDataLbl.Text);
    }

    [Fact]
    public void LanguageSelectKeepsTheCultureWhenNoneIsChosen()
    {
        var thread = System.Threading.Thread.CurrentThread;
        var culture = thread.CurrentCulture;
        var uiCulture = thread.CurrentUICulture;
        thread.CurrentCulture = new System.Globalization.CultureInfo("fi-FI"); // not offered: nothing preselected
        // Only CurrentCulture is changed here, so only it is restored.
        try
        {
            // Clicks OK through its private handler with no language chosen; the UI culture must
            // stay the very same object.
            using (var dialog = new LanguageSelect(typeof(MSI.Resources.Language)))
                typeof(LanguageSelect).GetMethod("OKBtn_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { null, EventArgs.Empty });
            Assert.Same(uiCulture, thread.CurrentUICulture);
        }
        finally { thread.CurrentCulture = culture; }
    }

    [Fact]
    public void ExeStepIsSkippedWhenTheProductIsThere()
    {
        Directory.CreateDirectory(dir);
        string setup = TestSetup.FakeProgram(Path.Combine(dir, "setup.sh"), Path.Combine(dir, "setup.log"));
        // The product's version is recorded as 2.1.0.
        Registry.LocalMachine.CreateSubKey(key).SetValue("Version", "2.1.0");
        var exe = new k_InstallerSettingsEXEFile { FileName = setup, Caption = "Driver", UpgradeRegistryInformation = new k_RegistryInformation { RegistryKey = @"HKEY_LOCAL_MACHINE\" + key, RegistryValueName = "Version", RegistryValue = "2.1" } };
        // With the wanted value 2.1 the step is ready at once without running the script.
        exe.Install("", new Dictionary<string, string>(), out bool restart);
        Assert.True(exe.ExecutableReady);
        exe.UpgradeRegistryInformation.RegistryValue = "3.0";
        // With 3.0 the script runs; Install returns before it ends, so the loop waits for
        // ExecutableReady.
        exe.Install("", new Dictionary<string, string>(), out restart);
        while (!exe.ExecutableReady) System.Threading.Thread.Sleep(50);
        Assert.Equal(0, exe.ExitCode);
        // A single log line shows only the second Install ran the script.
        Assert.Single(File.ReadAllLines(Path.Combine(dir, "setup.log")));

        // A setup that is not there fails the install.
        var routines = Routines();
        // A missing executable makes StartInstall fail; the error event carries no native code, so
        // the line ends after the caption.
        routines.MSIFiles.Add(new k_InstallerSettingsEXEFile { FileName = Path.Combine(dir, "missing.sh"), Caption = "Missing" });
        Assert.False(routines.StartInstall(""));
        Assert.Equal("error Missing ", events[events.Count - 1]);
    }
}
