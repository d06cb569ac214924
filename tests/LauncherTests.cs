/*
 * Checks the launcher form against installed parts and the server's configuration. Each test gets
 * its own folder with fake programs that write to a run log. It sets the registry flags and
 * install folders and writes a manager config with or without Configd before building the form. It
 * then checks which program starts at once, whether the form closes, the buttons' states and the
 * form's height, and it calls private click and hover handlers by reflection.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using TordaRex.__Startup;
using Xunit;

public class LauncherTests
{
    /// <summary>
    /// Each test instance gets a fresh folder below the shared root, so one test's programs, config
    /// and run log never reach another.
    /// </summary>
    readonly string dir = Path.Combine(TestSetup.Root, "launcher-" + Guid.NewGuid().ToString("N"));
    string Log => Path.Combine(dir, "ran.log");

    /// <summary>
    /// Each int is written as a part's registry flag, 1 installed and 0 not. configd picks the
    /// manager config: null for none, false for one without Configd, true for one with Configd set
    /// to 1. arg is the start argument, -1 for none. The form is built last, so it sees all of
    /// this.
    /// </summary>
    Startup Start(int server, int hotspot, int ticket, bool? configd, int arg = -1)
    {
        string srv = dir + "/server/", hs = dir + "/hotspot/", ts = dir + "/ticket/";
        // The tests look for the started program's path in the run log, so each fake program is
        // given that log.
        TestSetup.FakeProgram(srv + "ElriNiaManager.exe", Log);
        TestSetup.FakeProgram(hs + "Config/ElriNiaClientConfig.exe", Log);
        TestSetup.FakeProgram(ts + "Configure.exe", Log);
        Registry.SetValue(TestSetup.ElriNia, "ServerInstalled", server);
        Registry.SetValue(TestSetup.ElriNia, "LorsaTroInstalled", hotspot);
        Registry.SetValue(TestSetup.ElriNia, "TicketStationInstalled", ticket);
        Registry.SetValue(TestSetup.ElriNia, "ServerInstallDir", srv);
        Registry.SetValue(TestSetup.ElriNia, "LorsaTroInstallDir", hs);
        Registry.SetValue(TestSetup.ElriNia, "TicketStationInstallDir", ts);
        Directory.CreateDirectory(srv + "config");
        string config = srv + "config/ElriNiaManager.config";
        if (configd == null) File.Delete(config);
        else File.WriteAllText(config, "<elriniamanager-configuration xmlns=\"urn:schemas-sitekiosk-com:elriniaconfig\"><custom>"
            + (configd.Value ? "<Configd>1</Configd>" : "") + "</custom></elriniamanager-configuration>");
        return new Startup(arg);
    }

    /// <summary>
    /// Reads a private instance field by name; with a wrong name GetField returns null and the test
    /// fails with a NullReferenceException.
    /// </summary>
    static T Field<T>(object o, string name) =>
        (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

    /// <summary>
    /// Invokes a private instance method, here the forms' event handlers, with the given sender and
    /// event arguments.
    /// </summary>
    static void Call(object o, string name, params object[] args) =>
        o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);

    [Fact]
    public void SinglePartOrArgumentStartsAtOnceAndCloses()
    {
        // With only the server installed and configured, the launcher starts the manager itself
        // and asks to close. The log is then deleted so the next check sees only later runs.
        Assert.True(Start(1, 0, 0, true).CloseAfterInit);
        Assert.EndsWith("ElriNiaManager.exe\n", TestSetup.WaitForLog(Log));
        File.Delete(Log);
        // The hotspot waits while the server is not configured.
        Assert.False(Start(1, 1, 0, false, (int)EStartConfiguration.HOTSPOT).CloseAfterInit);
        Assert.False(File.Exists(Log));
        // A start argument picks its part directly: TICKETSTATION starts the ticket station's
        // configuration program even though all three parts are installed.
        Assert.True(Start(1, 1, 1, true, (int)EStartConfiguration.TICKETSTATION).CloseAfterInit);
        Assert.EndsWith("ticket/Configure.exe\n", TestSetup.WaitForLog(Log));
    }

    [Fact]
    public void ButtonsFollowFlagsAndConfiguration()
    {
        // Server and hotspot are installed and the server is configured, so the ticket station
        // button stays disabled, is drawn disabled, and the form keeps its short height with no
        // warning.
        var form = Start(1, 1, 0, true);
        Assert.True(form.IsServerConfigured);
        Assert.False(form.CloseAfterInit);
        Assert.True(Field<k_Button>(form, "ManagerBtn").Enabled);
        Assert.True(Field<k_Button>(form, "HotspotBtn").Enabled);
        Assert.False(Field<k_Button>(form, "TicketStationBtn").Enabled);
        Assert.True(Field<k_Button>(form, "TicketStationBtn").AppearDisabled);
        Assert.False(Field<Label>(form, "WarningNotConfiguredLbl").Visible);
        Assert.Equal(292, form.Height);
    }

    [Fact]
    public void UnconfiguredServerShowsWarningAndDisablesOthers()
    {
        foreach (bool? configd in new bool?[] { false, null })
        {
            var form = Start(1, 1, 1, configd);
            Assert.False(form.IsServerConfigured);
            // The warning adds 39 pixels: 331 against 292.
            Assert.Equal(331, form.Height);
            Assert.False(Field<k_Button>(form, "HotspotBtn").Enabled);
            Assert.False(Field<k_Button>(form, "TicketStationBtn").Enabled);
            Assert.True(Field<k_Button>(form, "ManagerBtn").Enabled);
            // Starting the manager hides the warning again.
            Call(form, "ManagerBtn_Click", form, EventArgs.Empty);
            Assert.Equal(292, form.Height);
            Assert.True(Field<k_Button>(form, "HotspotBtn").Enabled);
        }
        // A server that is not installed does not hold the other parts back, even with no manager
        // config at all.
        Assert.True(Start(0, 1, 1, null).IsServerConfigured);

        // A manager config that cannot be read counts as not configured, as a missing one does.
        var broken = Start(1, 1, 1, true);
        File.WriteAllText(dir + "/server/config/ElriNiaManager.config", "<elriniamanager-configuration");
        // The file changed after the form was built, so the form reads the config again on each
        // call instead of keeping the value from its start.
        Assert.False(broken.IsServerConfigured);
        Directory.Delete(dir + "/server/config", true);
        Assert.False(broken.IsServerConfigured);
    }

    [Fact]
    public void ButtonsStartTheirProgramsAndHoverShowsInfo()
    {
        var form = Start(1, 1, 1, true);
        Call(form, "HotspotBtn_Click", form, EventArgs.Empty);
        Assert.Contains("hotspot/Config/ElriNiaClientConfig.exe", TestSetup.WaitForLog(Log));

        // Shown so the info label can report Visible as true; a control on a form that was never
        // shown reports false.
        form.Show();
        var button = Field<k_Button>(form, "HotspotBtn");
        var label = Field<Label>(button, "mk_ButtonLbl");
        // The handlers sit on the inner label, so the label is passed as sender, as a real mouse
        // event would do.
        Call(button, "mk_ButtonLbl_MouseEnter", label, EventArgs.Empty);
        Assert.True(button.InfoLabel.Visible);
        Assert.Same(button.OverImage, button.BackgroundImage);
        Call(button, "mk_ButtonLbl_MouseLeave", label, EventArgs.Empty);
        Assert.False(button.InfoLabel.Visible);
        Assert.Same(button.NormalImage, button.BackgroundImage);

        button.AppearDisabled = true;
        // A button drawn disabled shows its disabled image on hover instead of the over image.
        Call(button, "mk_ButtonLbl_MouseEnter", label, EventArgs.Empty);
        Assert.Same(button.DisabledImage, button.BackgroundImage);
        form.Close();
    }
}
