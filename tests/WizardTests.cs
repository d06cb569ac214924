/*
 * Tests for the installer wizard, done in two ways. Some run WizardDriver.exe under mono and
 * compare the lines it prints after each scripted action. Others host WizardPage_HotspotConfig in
 * a TestWizard inside the test process and read its private controls through reflection. Adapter
 * lets the combo boxes hold known names and ids instead of the machine's cards. The page saves its
 * choices under the registry key Config, so AdapterChoiceRules deletes that key first and the Next
 * test both writes it and reads it back.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using WizardPages;
using Xunit;

public class WizardTests
{
    /// <summary>An adapter of the machine, as the hotspot page lists it.</summary>
    class Adapter : NetworkInterface
    {
        readonly string name, id;
        public Adapter(string name, string id) { this.name = name; this.id = id; }
        public override string Name => name;
        public override string Id => id;
        public override string Description => name;
        public override OperationalStatus OperationalStatus => OperationalStatus.Up;
        public override NetworkInterfaceType NetworkInterfaceType => NetworkInterfaceType.Ethernet;
        public override bool IsReceiveOnly => false;
        public override long Speed => 0;
        public override bool SupportsMulticast => true;
        public override IPInterfaceProperties GetIPProperties() => null;
        public override IPv4InterfaceStatistics GetIPv4Statistics() => null;
        public override PhysicalAddress GetPhysicalAddress() => PhysicalAddress.None;
        public override bool Supports(NetworkInterfaceComponent component) => true;
    }

    const string Config = @"HKEY_LOCAL_MACHINE\SOFTWARE\DRALEVIO\ElriNia\LorsatroConfig";

    /// <summary>
    /// GetField returns null for an unknown name, so a misspelt field fails with
    /// NullReferenceException, and a wrong T fails the cast.
    /// </summary>
    static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

    /// <summary>The hotspot page loaded in a container, listing the machine's adapters.</summary>
    static WizardPage_HotspotConfig LoadedPage()
    {
        var page = new WizardPage_HotspotConfig();
        var container = new TestWizard();
        container.Controls.Add(page);
        // The page is added to a shown container so its combo boxes get a binding context, without
        // which assigning DataSource does not fill their items.
        container.Show();
        // InitPage must come before LoadPage so the page knows its container when it loads.
        page.InitPage(container);
        using (new DialogAnswers("OkBtn")) // "You need an active internet connection", where it shows
            page.LoadPage();
        return page;
    }

    static WizardPage_HotspotConfig HotspotPage(string hotspotId)
    {
        var page = LoadedPage();
        // wlan0 carries the given id and is meant as the hotspot, while eth0 is meant as the
        // internet card.
        var adapters = new NetworkInterface[] { new Adapter("wlan0", hotspotId), new Adapter("eth0", "id-eth0") };
        // Each combo box gets its own clone, because two boxes bound to the same list share one
        // position, and selecting in one would move the other.
        Field<ComboBox>(page, "ChooseLorsatroDrp").DataSource = adapters.Clone();
        Field<ComboBox>(page, "ChooseCardDrp").DataSource = adapters.Clone();
        // Index 1 selects eth0 as the card while the hotspot box stays on wlan0, so the two
        // choices differ.
        Field<ComboBox>(page, "ChooseCardDrp").SelectedIndex = 1;
        return page;
    }

    /// <summary>Runs the wizard window in its own folder, where it reads files.config, and plays the actions.</summary>
    static string[] Wizard(params string[] args)
    {
        string dir = Path.Combine(TestSetup.Repo, "TordaRex.__Installer/bin/Debug/net48");
        // Each argument is wrapped in double quotes so it reaches the driver as one argument.
        var info = new ProcessStartInfo("mono", "WizardDriver.exe " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
        { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true };
        using (var process = Process.Start(info))
        {
            // Standard output is read to the end before WaitForExit, so a full pipe cannot block
            // the child while the test waits for it.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }

    [Fact]
    public void WizardStartsWithItsPagesAndNavigates()
    {
        // Arguments starting with "@" are actions, and the driver echoes each one and then prints
        // the resulting state. In the expected trace, "@next" answers a dialog with OkBtn, and
        // "@cancel-no" answers NoBtn and stays on the GoodBye page.
        var lines = Wizard("@next", "@prev", "@page=WizardPages.WizardPage_GoodBye", "@cancel-no");
        Assert.Equal(new[] {
            "page=WizardPage_Server prev=False next=True cancel=True saved=",
            "@next", "answered OkBtn",
            "page=WizardPage_HotspotConfig prev=False next=True cancel=False saved=",
            "@prev",
            "page=WizardPage_Server prev=False next=True cancel=True saved=",
            "@page=WizardPages.WizardPage_GoodBye",
            "page=WizardPage_GoodBye prev=False next=True cancel=False saved=",
            "@cancel-no", "answered NoBtn",
            "page=WizardPage_GoodBye prev=False next=True cancel=True saved=" }, lines);
    }

    [Fact]
    public void WizardArgumentsAndPageTypes()
    {
        // The repeated "disabled" values are joined as "a,b", and Configure=1 also adds
        // ConfigOnly=1. With startpage=11 no page is shown, while startpage=2 opens the error
        // page, and any other repeated key stops the run with ArgumentException.
        Assert.Equal("page=none prev=True next=True cancel=True saved=disabled=a,b;Configure=1;startpage=11;ConfigOnly=1",
            Wizard("disabled=a", "disabled=b", "Configure=1", "startpage=11")[0]);
        Assert.Equal("page=WizardPage_Error prev=True next=True cancel=True saved=startpage=2", Wizard("startpage=2")[0]);
        Assert.Equal("error ArgumentException", Wizard("key=1", "key=2")[0]);
        // Each action has the form assembly|type. A type that is not a page gives null, a type
        // without an assembly gives TypeLoadException, and an empty pair gives null.
        var types = Wizard("@loadtype=WizardPages.dll|WizardPages.WizardPage_GoodBye", "@loadtype=WizardPages.dll|WizardPages.Properties.Resources",
            "@loadtype=|WizardPages.WizardPage_GoodBye", "@loadtype=|");
        // Only lines starting with "type" are compared, because the state lines and echoed actions
        // are mixed in with them.
        Assert.Equal(new[] { "type WizardPages.WizardPage_GoodBye", "type null", "type error TypeLoadException", "type null" }, types.Where(l => l.StartsWith("type")));
    }

    [Fact]
    public void AdapterChoiceRules()
    {
        // With nothing saved, the hotspot adapter is not the one preselected as the internet card.
        Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\DRALEVIO\ElriNia\LorsatroConfig", false);
        var fresh = LoadedPage();
        Assert.NotEqual(Field<ComboBox>(fresh, "ChooseCardDrp").SelectedValue, Field<ComboBox>(fresh, "ChooseLorsatroDrp").SelectedValue);

        var page = HotspotPage("id-wlan0");
        var pre = Field<RadioButton>(page, "PreRdo");
        var manual = Field<RadioButton>(page, "ManualRdo");
        var change = Field<CheckBox>(page, "ChangChk");
        var card = Field<ComboBox>(page, "ChooseCardDrp");
        // Enabling rules, traced: with Pre checked, the card box follows the change box (off, then
        // on). Choosing Manual disables both. Going back to Pre enables the change box again, and
        // the card box too, because the change box is still checked.
        pre.Checked = true;
        change.Checked = false;
        Assert.False(card.Enabled);
        change.Checked = true;
        Assert.True(card.Enabled);
        manual.Checked = true;
        Assert.False(card.Enabled);
        Assert.False(change.Enabled);
        pre.Checked = true;
        Assert.True(change.Enabled);
        Assert.True(card.Enabled);
    }

    [Fact]
    public void NextConfiguresTheNetworkSavesAndSaysGoodBye()
    {
        var page = HotspotPage("id-wlan0");
        var form = (TestWizard)page.FindForm();
        // NextClicked returns false and the page does not advance by itself. The container's Shown
        // records the page it moved to instead.
        string log = TestSetup.NetshLog(() => Assert.False(page.NextClicked()));
        Assert.Contains("advfirewall firewall add rule name=WebExpress dir=in", log);
        Assert.Contains("advfirewall firewall add rule name=Allow HTTP Connections protocol=TCP dir=in localport=80 action=allow", log);
        Assert.Contains("routing ip autodhcp install", log);
        Assert.Contains("set interface InterfaceName=wlan0 mode=enable", log);
        Assert.Equal(typeof(WizardPage_GoodBye), form.Shown);
        // The registry stores the Manual flag as the text "False" and stores adapters by name, not
        // by id.
        Assert.Equal("False", Registry.GetValue(Config, "Manual", null));
        Assert.Equal("wlan0", Registry.GetValue(Config, "LorsatroDrp", null));
        Assert.Equal("eth0", Registry.GetValue(Config, "CardDrp", null));

        // The next load selects saved adapters again, of the machine's (.ci/run adds two), the card not the first.
        string[] listed = Field<ComboBox>(LoadedPage(), "ChooseCardDrp").Items.Cast<NetworkInterface>().Select(n => n.Name).ToArray();
        Assert.True(listed.Length > 1, "two adapters that are up are needed");
        // The first two listed adapters are saved in reverse roles, so the reload must pick the
        // card by its saved name rather than fall back to the first entry.
        Registry.SetValue(Config, "LorsatroDrp", listed[0]);
        Registry.SetValue(Config, "CardDrp", listed[1]);
        var again = LoadedPage();
        Assert.Equal(listed[1], ((NetworkInterface)Field<ComboBox>(again, "ChooseCardDrp").SelectedItem).Name);
        Assert.Equal(listed[0], ((NetworkInterface)Field<ComboBox>(again, "ChooseLorsatroDrp").SelectedItem).Name);
    }

    [Fact]
    public void FailingSharingStepLeadsToErrorPage()
    {
        var page = HotspotPage("");
        TestSetup.NetshLog(() => page.NextClicked());
        // This test expects Next with this adapter setup to end on the error page rather than on
        // GoodBye.
        Assert.Equal(typeof(WizardPage_Error), ((TestWizard)page.FindForm()).Shown);
    }
}
