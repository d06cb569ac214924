/*
 * Drives the portal's pages over HTTP as guests and the local admin do, against one PortalHost
 * shared by the whole collection. Each test gets a new instance whose constructor resets the
 * portal through the bridge, so client counts start at zero. LogIn registers a paid code and posts
 * the login form built from the page's hidden fields, expecting a redirect to Success.aspx.
 * Assertions read elements by id, redirect targets and status codes, and ask the bridge for client
 * counts, table rows and driver calls. Page scripts run in Jint against minimal window and
 * document objects, and a few tests call controls and config parsing directly in the test's own
 * domain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

/// <summary>
/// xUnit creates the PortalHost once and hands the same instance to every test class in the
/// "portal" collection; with parallel runs off, tests use it in turn.
/// </summary>
[CollectionDefinition("portal")]
public class PortalCollection : ICollectionFixture<PortalHost> { }

/// <summary>
/// The portal's pages over HTTP, through WebExpress, as a guest's browser uses them.
/// </summary>
[Collection("portal")]
public class PortalTests
{
    /// <summary>
    /// Unique names of the login box's code text box and submit button; the button's name goes in
    /// __EVENTTARGET when posting.
    /// </summary>
    const string CodeField = "ctl00$MiddleContent$NPGLoginBox$ctl01", LoginButton = "ctl00$MiddleContent$NPGLoginBox$ctl00";
    readonly PortalHost host;
    readonly PortalBridge bridge;

    /// <summary>
    /// host.Bridge first requests Error.aspx, so the web application has started before the bridge
    /// object is made in its domain.
    /// </summary>
    public PortalTests(PortalHost host)
    {
        this.host = host;
        bridge = host.Bridge;
        // Clears logged-in clients and turns the server connection back on after a test that
        // switched it off.
        bridge.Reset();
    }

    /// <summary>
    /// The GET fetches the hidden fields and session cookie the postback needs; the returned
    /// browser keeps the logged-in session's cookies.
    /// </summary>
    Browser LogIn(string code, double credit)
    {
        bridge.RegisterPaidCode(code, credit);
        var browser = new Browser(host.Url).Get("Login.aspx");
        browser.PostBack("Login.aspx", LoginButton, new Dictionary<string, string> { { CodeField, code } });
        // The page HTML is the failure message, so a refused login shows why.
        Assert.True(browser.Status == 302, browser.Html);
        Assert.EndsWith("Success.aspx", browser.Location);
        return browser;
    }

    [Fact]
    public void LoginFormRulesAndRefusedCode()
    {
        var browser = new Browser(host.Url).Get("Login.aspx");
        Assert.Equal(200, browser.Status);
        // An empty code, blanks only, non-alphanumeric text and a never registered code each get
        // their own message; a fresh browser per case keeps sessions apart.
        foreach (var (code, text) in new[] { ("", "Please enter your code."), ("  ", "Please enter your code."),
            ("AB-12!", "The code may contain letters and digits only."), ("NOTPAID1", "This code is not valid.") })
        {
            var page = new Browser(host.Url).Get("Login.aspx").PostBack("Login.aspx", LoginButton, new Dictionary<string, string> { { CodeField, code } });
            Assert.Equal(text, page.Element("ErrorDiv"));
        }
        // No refused attempt may leave a client behind.
        Assert.Equal(0, bridge.ClientCount());
    }

    [Fact]
    public void PaidCodeLogsInAndSuccessShowsCreditAndTimeLeft()
    {
        // Credit 4 shows as 4.00 EUR and two hours left; the amounts just below, 3.99 and
        // 01:59:xx, pass too.
        var browser = LogIn("PAID1", 4);
        Assert.Equal(1, bridge.ClientCount());
        // Logging in tells the driver to allow the client's address.
        Assert.Contains("Allow 127.0.0.1", bridge.DriverCalls());
        browser.Get("Success.aspx");
        Assert.Contains("Test Hotspot", browser.Element("TitleLbl"));
        Assert.Contains("Images/Gfx/test_logo.gif", browser.Html);
        Assert.Matches(@">3\.99 EUR<|>4\.00 EUR<", browser.Html);
        Assert.Matches(@">01:59:\d\d<|>02:00:00<", browser.Html);
        // Its scripts, run with the time-left cell as the document and the second's timer fired by hand, count down.
        var js = new Jint.Engine().Execute(@"var cell = {}, tick, window = { open: function () {} };
            var document = { referrer: '', forms: {}, getElementById: function () { return cell; } };
            function setTimeout(f, ms) { if (ms == 1000) tick = f; }");
        // Every element lookup returns the same cell, and only the 1000 ms timer is kept in tick,
        // so each tick() runs one second of the countdown.
        js.Execute(File.ReadAllText(Path.Combine(host.Site, "portal.js")));
        foreach (Match script in Regex.Matches(browser.Html, @"<script type=""text/javascript"">(.*?)</script>", RegexOptions.Singleline))
            js.Execute(script.Groups[1].Value);
        // window.onload writes the starting time left into the cell.
        string first = js.Evaluate("window.onload(); cell.innerHTML").ToString();
        Assert.Matches(@"^(01:59:\d\d|02:00:00)$", first);
        // One tick takes a second off, so 02:00:00 becomes 01:59:59.
        Assert.Equal(TimeSpan.Parse(first).Add(TimeSpan.FromSeconds(-1)).ToString(), js.Evaluate("tick(); cell.innerHTML").ToString());
        // Without text Rows counts the Clients table; the login added one row and the logout below
        // removes it.
        Assert.Equal(1, bridge.Rows());

        // The logout button goes in __EVENTTARGET; it redirects to Login.aspx and blocks the
        // address.
        browser.PostBack("Success.aspx", "ctl00$MiddleContent$LogoutBtn");
        Assert.EndsWith("Login.aspx", browser.Location);
        Assert.Equal(0, bridge.ClientCount());
        Assert.Contains("Block 127.0.0.1", bridge.DriverCalls());
        Assert.Equal(0, bridge.Rows());
    }

    [Fact]
    public void ConnectedKioskClientLogsInAutomatically()
    {
        LogIn("PAID2", 1);
        var other = new Browser(host.Url).Get("Login.aspx");
        Assert.EndsWith("Success.aspx", other.Location);
        other = new Browser(host.Url).Get("Login.aspx?origUrl=http%3A%2F%2Fexample.org%2F");
        Assert.Equal("http://example.org/", other.Location);

        // With the server unreachable the login page stops redirecting and shows the connection
        // error; the next test's Reset turns the connection back on.
        bridge.SetConnected(false);
        other = new Browser(host.Url).Get("Login.aspx");
        Assert.Equal(200, other.Status);
        Assert.Equal("Error: The hotspot cannot reach its server.", other.Element("ErrorDiv"));
    }

    [Fact]
    public void CounterPopUpShowsCounterAndLogsOut()
    {
        var browser = LogIn("PAID3", 2);
        // 1.99 is rewritten as 2.00 so either amount passes.
        browser.Get("Counter.aspx");
        Assert.Contains(">2.00 EUR<", browser.Html.Replace("1.99", "2.00"));
        // The pop-up calls CloseIt when its window unloads.
        Assert.Contains("window.onbeforeunload = CloseIt;", browser.Html);
        // Operation=logout in the query logs the client out.
        browser.Get("Counter.aspx?Operation=logout");
        Assert.Equal(0, bridge.ClientCount());
    }

    [Fact]
    public void LogoutScriptAndErrorPage()
    {
        // Error.aspx opened without an earlier error shows its default German text.
        Assert.Contains("unbekannter Fehler", new Browser(host.Url).Get("Error.aspx").Html);
        var browser = LogIn("PAID4", 2);
        // Requesting Scripts/Default.aspx logs the session's client out.
        browser.Get("Scripts/Default.aspx");
        Assert.Equal(200, browser.Status);
        Assert.Equal(0, bridge.ClientCount());

        var refused = new Browser(host.Url).Get("Login.aspx").PostBack("Login.aspx", LoginButton, new Dictionary<string, string> { { CodeField, "NOTPAID2" } });
        // The refused code's message is kept for the session and shown by Error.aspx in ErrorMsg.
        Assert.Equal("This code is not valid.", refused.Get("Error.aspx").Element("ErrorMsg"));
    }

    [Fact]
    public void StatsListsClientsAndDisconnectsBlocksAllows()
    {
        var guest = LogIn("PAID5", 2);
        var admin = new Browser(host.Url).Get("Stats.aspx");
        Assert.Equal(200, admin.Status);
        // Stats lists each client with its code and address, and its info line starts with the
        // gateway.
        Assert.Contains("PAID5", admin.Element("CodeTd"));
        Assert.Equal("127.0.0.1", admin.Element("IPAddressTd"));
        Assert.StartsWith("Gateway: ", admin.Element("InfoDiv"));
        // ctl00 is the repeater's first row, here the only client; disconnecting removes the row.
        admin.PostBack("Stats.aspx", "ctl00$MiddleContent$ClientsRpt$ctl00$DisconnectBtn");
        Assert.Equal(0, bridge.ClientCount());
        Assert.Null(admin.Element("CodeTd"));

        LogIn("PAID5", 2);
        // With a null target the button's name and caption go in as fields, as a click on a submit
        // button sends them.
        admin.Get("Stats.aspx").PostBack("Stats.aspx", null, new Dictionary<string, string> { { "ctl00$MiddleContent$BlockBtn", "Block" } });
        Assert.Equal(0, bridge.ClientCount());
        admin.PostBack("Stats.aspx", null, new Dictionary<string, string> { { "ctl00$MiddleContent$AllowBtn", "Allow all" } });
        Assert.Contains("AllowAll", bridge.DriverCalls());

        // The actions are the local admin's only: one posted from a guest's machine goes to the login page.
        LogIn("PAID5", 2);
        string block = admin.Get("Stats.aspx").Form(null, new Dictionary<string, string> { { "ctl00$MiddleContent$BlockBtn", "Block" } });
        Assert.Equal(302, host.RemotePostBack("Stats.aspx", block));
        Assert.Equal(1, bridge.ClientCount());
    }

    [Fact]
    public void OverdueClientIsDroppedAndStepsAreLogged()
    {
        var browser = LogIn("PAID6", 2);
        // A one-second timeout makes the client overdue almost at once; the config is shared with
        // later tests, so 900 is restored in the finally block.
        bridge.SetClientTimeout(1);
        try
        {
            browser.Get("Success.aspx");
            // Polls up to 100 times 200 ms, 20 seconds, for the client to be dropped.
            for (int i = 0; i < 100 && bridge.ClientCount() > 0; i++) Thread.Sleep(200);
            Assert.Equal(0, bridge.ClientCount());
        }
        finally { bridge.SetClientTimeout(900); }
        // Both the dropping and the client checks leave rows in the Log table.
        Assert.True(bridge.Rows("Clients overdue") > 0);
        Assert.True(bridge.Rows("CheckOrUpdateClient") > 0);
        // The current user file is written in the install's config folder.
        Assert.True(File.Exists(Path.Combine(host.Install, "Config", "Config", "CurrentElriNiaUser.db")));
    }

    [Fact]
    public void ConfigValuesShowOnLoginPage()
    {
        var browser = new Browser(host.Url).Get("Login.aspx");
        // These come from the config file PortalHost wrote: title, logo, and showtermsofuse of -1,
        // which shows the terms-of-use link.
        Assert.Equal("Test Hotspot", browser.Element("TitleLbl"));
        Assert.Contains("Images/Gfx/test_logo.gif", browser.Html);
        Assert.Contains("terms of use", browser.Html);
        Assert.Contains("PrepaidCodeTOUBgCenter", browser.Html);
        // The terms, with their line break and quotes, show in the box the terms-of-use link opens.
        var js = new Jint.Engine().Execute("var els = {}, window = {}, self = {}, document = { body: {}, getElementById: function (id) { return els[id] || (els[id] = { style: {} }); } };");
        // getElementById makes each element on first use and keeps it in els, so what ShowTOU
        // writes can be read back; only scripts naming ShowTOU run.
        foreach (Match script in Regex.Matches(browser.Html, @"<script type=""text/javascript"">(.*?)</script>", RegexOptions.Singleline))
            if (script.Groups[1].Value.Contains("ShowTOU")) js.Execute(script.Groups[1].Value);
        // The line break in the terms shows as "\r<br />" while the double quotes stay as they
        // are.
        Assert.Equal("Terms of use: the hotspot may be used for \"lawful\" purposes only.\r<br />The operator logs the times of use.", js.Evaluate("ShowTOU(true); els.TOUTextDiv.innerHTML").ToString());
    }

    [Fact]
    public void VirtualDirectoryGoesToDefaultPageAndAppRestartsAfterUnload()
    {
        // The virtual directory without a trailing slash redirects to the default page by its full
        // path.
        var browser = new Browser(host.Url.TrimEnd('/')).Get("");
        Assert.Equal(302, browser.Status);
        Assert.Equal("/hotspot/Login.aspx", browser.Location);

        int restarts = host.Restarts;
        // Touching and changing web.config makes ASP.NET unload the application; the host's
        // Unloaded handler starts it again and counts the restart.
        File.SetLastWriteTimeUtc(Path.Combine(host.Site, "web.config"), DateTime.UtcNow);
        File.AppendAllText(Path.Combine(host.Site, "web.config"), " ");
        // Waits up to 20 seconds; exactly one restart must happen, and the restarted application
        // serves the login page.
        for (int i = 0; i < 100 && host.Restarts == restarts; i++) Thread.Sleep(200);
        Assert.Equal(restarts + 1, host.Restarts);
        Assert.Equal(200, new Browser(host.Url).Get("Login.aspx").Status);
    }

    [Fact]
    public void ButtonCaptionClickScriptAndServerValidation()
    {
        // Runs in the test's own domain, where Global.ElriNia is created here when no earlier test
        // did.
        if (Global.ElriNia == null) Global.ElriNia = new k_ElriNia(new WelbeViaClient.WelbeViaClientCom());
        var page = new System.Web.UI.Page();
        var button = new CysaTra.SCButton { ClientOnly = true, OnClientClick = "openCounter('Counter.aspx')" };
        page.Controls.Add(button);
        // Without a TitleID the caption is "Login"; TitleID 40008 gives "Logout".
        Assert.Equal("Login", button.Text);
        button.TitleID = 40008;
        Assert.Equal("Logout", button.Text);

        // With ClientOnly set, rendering appends "return false;" to the click script, so a browser
        // click runs the script and posts nothing.
        typeof(CysaTra.SCButton).GetMethod("AddAttributesToRender", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { new System.Web.UI.HtmlTextWriter(new StringWriter()) });
        Assert.Equal("openCounter('Counter.aspx');return false;", button.Attributes["onclick"]);

        bool valid = false;
        // Page.IsValid throws unless validation has run, so reading true here shows the postback
        // validated the page before raising Click.
        button.Click += (s, e) => valid = page.IsValid;
        ((System.Web.UI.IPostBackEventHandler)button).RaisePostBackEvent("");
        Assert.True(valid);
    }

    [Fact]
    public void ConfigFileParsingRules()
    {
        if (Global.ElriNia == null) Global.ElriNia = new k_ElriNia(new WelbeViaClient.WelbeViaClientCom());
        string file = Path.Combine(host.Install, "Config", "Config", "WelbeViaClientComConfig.config");
        string original = File.ReadAllText(file);
        // Writes the given elements as the whole custom section and parses a new k_Config from the
        // file.
        k_Config Read(string custom)
        {
            File.WriteAllText(file, "<c:WelbeViaClientConfig-configuration xmlns:c=\"urn:schemas-sitekiosk-com:elriniaconfig\"><c:custom>"
                + custom + "</c:custom></c:WelbeViaClientConfig-configuration>");
            return new k_Config();
        }
        // The file is shared with the running portal and later tests, so its original text is put
        // back in the finally block.
        try
        {
            // showtermsofuse of -1 or a missing element turns the terms on; 1 turns them off.
            Assert.True(Read("<showtermsofuse>-1</showtermsofuse>").ShowTermsOfUse);
            Assert.False(Read("<showtermsofuse>1</showtermsofuse>").ShowTermsOfUse);
            Assert.True(Read("").ShowTermsOfUse);
            // A timeout that is not a number falls back to 900 seconds; a number is taken as is.
            Assert.Equal(900, Read("<clienttimeout>soon</clienttimeout>").ClientTimeout);
            Assert.Equal(60, Read("<clienttimeout>60</clienttimeout>").ClientTimeout);
            var defaults = Read("<CurrencySign>CHF</CurrencySign>");
            Assert.Equal("CHF", defaults.CurrencySign);
            // A missing title and logo get defaults while the given currency sign is kept.
            Assert.Equal("WLAN Hotspot", defaults.Title);
            Assert.Equal("wlan_logo_gfx.gif", defaults.CompanyLogo);
            // Without a currency sign the current culture's currency symbol is used.
            Assert.Equal(System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencySymbol, Read("").CurrencySign);
        }
        finally { File.WriteAllText(file, original); }
    }
}
