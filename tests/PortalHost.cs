using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Hosting;
using Dralevio.WebExpress.Core;
using Microsoft.Win32;

/// <summary>
/// The built portal (out/site, copied with this assembly in its bin/) served by WebExpress on a
/// free loopback port, with its install folder, config file and registry value under the tests'
/// scratch folder.
/// </summary>
public class PortalHost : IDisposable
{
    public readonly string Site = Path.Combine(TestSetup.Root, "site");
    public readonly string Install = Path.Combine(TestSetup.Root, "install");
    public readonly k_WebApplication App;
    public readonly string Url;
    public int Restarts;

    public PortalHost()
    {
        string built = Path.Combine(TestSetup.Repo, "out/site");
        foreach (string file in Directory.GetFiles(built, "*", SearchOption.AllDirectories))
        {
            string target = Site + file.Substring(built.Length);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
        }
        File.Copy(typeof(PortalHost).Assembly.Location, Path.Combine(Site, "bin", "Tests.dll"), true);
        Directory.CreateDirectory(Path.Combine(Install, "Config", "Config"));
        File.WriteAllText(Path.Combine(Install, "Config", "Config", "WelbeViaClientComConfig.config"),
            "<c:WelbeViaClientConfig-configuration xmlns:c=\"urn:schemas-sitekiosk-com:elriniaconfig\"><c:custom>" +
            "<title>Test Hotspot</title><CompanyLogo>test_logo.gif</CompanyLogo><showtermsofuse>-1</showtermsofuse>" +
            "<clienttimeout>900</clienttimeout><CurrencySign>EUR</CurrencySign></c:custom></c:WelbeViaClientConfig-configuration>");
        using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\DRALEVIO\ElriNia"))
        {
            key.SetValue("LorsaTroInstallDir", Install);
            key.Flush(); // Mono writes the value out only now; the portal's domain reads it from disk.
        }

        App = new k_WebApplication(new k_WebHost("127.0.0.1", TestSetup.FreePort()), "/hotspot", Site, "Login.aspx");
        App.Unloaded += (s, e) => { App.Start(); Restarts++; };
        App.Start();
        Url = App.WebHost.GetAppUrl(App);
    }

    /// <summary>
    /// An object in the web app's own domain, for what only a test may do there; a first
    /// request has started the application.
    /// </summary>
    public PortalBridge Bridge => new Browser(Url).Get("Error.aspx") == null ? null :
        (PortalBridge)ApplicationManager.GetApplicationManager().CreateObject(App.AppId, typeof(PortalBridge), App.VirtDir, Site, false);

    /// <summary>A postback from another machine on the hotspot, handed to the web app as WebExpress hands it.</summary>
    public int RemotePostBack(string page, string form)
    {
        object aspNet = typeof(k_WebApplication).GetField("mk_AspNetHost", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(App);
        string path = App.VirtDir.TrimEnd('/') + "/" + page;
        byte[] body = Encoding.UTF8.GetBytes(form);
        var request = new k_RequestData { Verb = "POST", Path = path, Query = "", RawUrl = path, Protocol = "HTTP/1.1",
            RemoteAddress = "192.168.137.20", RemotePort = 50000, LocalAddress = "192.168.137.1", LocalPort = 80, Body = body,
            Headers = new[] { new[] { "Content-Type", "application/x-www-form-urlencoded" }, new[] { "Content-Length", body.Length.ToString() } } };
        return ((k_ResponseData)aspNet.GetType().GetMethod("ProcessRequest").Invoke(aspNet, new object[] { request })).Status;
    }

    public void Dispose() => App.Stop();
}

/// <summary>
/// Lives in the portal's domain; reaches the stand-ins and the application there.
/// </summary>
public class PortalBridge : MarshalByRefObject, IRegisteredObject
{
    public PortalBridge() => HostingEnvironment.RegisterObject(this);
    public void Stop(bool immediate) => HostingEnvironment.UnregisterObject(this);
    public override object InitializeLifetimeService() => null;

    public void RegisterPaidCode(string code, double credit) => WelbeViaClient.WelbeViaClientCom.RegisterPaidCode(code, credit);
    public void SetConnected(bool connected) => WelbeViaClient.WelbeViaClientCom.Connected = connected;
    public string[] DriverCalls() => Global.Driver.Calls;
    public int ClientCount() => Global.Clients.Count;
    public void SetClientTimeout(int seconds) => k_Config.Instance.ClientTimeout = seconds;

    /// <summary>No client logged in, neither at the portal nor at the component.</summary>
    public void Reset()
    {
        Global.RemoveAllClients();
        Global.ElriNia.Component.Logout("127.0.0.1");
        WelbeViaClient.WelbeViaClientCom.Connected = true;
    }

    /// <summary>Rows of the Clients table, or, given a text, the Log rows that hold it.</summary>
    public long Rows(string logText = null)
    {
        using (var command = k_Database.Connection.CreateCommand())
        {
            command.CommandText = logText == null ? "SELECT COUNT(*) FROM [Clients]" : "SELECT COUNT(*) FROM [Log] WHERE Description LIKE @Text";
            command.Parameters.AddWithValue("@Text", "%" + logText + "%");
            return (long)command.ExecuteScalar();
        }
    }
}

/// <summary>
/// A browser session: cookies, the last page, and postbacks built from the page's own fields.
/// </summary>
public class Browser
{
    readonly string baseUrl;
    readonly CookieContainer cookies = new CookieContainer();
    public string Html = "";
    public int Status;
    public string Location;

    public Browser(string url) { baseUrl = url; }

    public Browser Get(string page) => Send(page, null);

    /// <summary>Posts the page's form back, as __doPostBack(target) or a click on a submit button.</summary>
    public Browser PostBack(string page, string target, Dictionary<string, string> fields = null) => Send(page, Form(target, fields));

    /// <summary>The page's form as a postback sends it.</summary>
    public string Form(string target, Dictionary<string, string> fields = null)
    {
        var data = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(Html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            data[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
        data["__EVENTTARGET"] = target ?? "";
        data["__EVENTARGUMENT"] = "";
        if (fields != null) foreach (var f in fields) data[f.Key] = f.Value;
        var body = new StringBuilder();
        foreach (var d in data) body.Append(body.Length == 0 ? "" : "&").Append(Uri.EscapeDataString(d.Key)).Append('=').Append(Uri.EscapeDataString(d.Value));
        return body.ToString();
    }

    Browser Send(string page, string body)
    {
        var request = (HttpWebRequest)WebRequest.Create(baseUrl + page);
        request.CookieContainer = cookies;
        request.AllowAutoRedirect = false;
        request.Timeout = 60000;
        if (body != null)
        {
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            using (var stream = request.GetRequestStream()) stream.Write(bytes, 0, bytes.Length);
        }
        HttpWebResponse response;
        try { response = (HttpWebResponse)request.GetResponse(); }
        catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
        using (response)
        using (var reader = new StreamReader(response.GetResponseStream()))
        {
            Status = (int)response.StatusCode;
            Location = response.Headers["Location"];
            Html = reader.ReadToEnd();
        }
        return this;
    }

    /// <summary>The inner HTML of the element with this id (its ClientID ends with it).</summary>
    public string Element(string id)
    {
        var m = Regex.Match(Html, "id=\"(?:[A-Za-z0-9_]*_)?" + id + "(?:_\\d+)?\"[^>]*>(.*?)</", RegexOptions.Singleline);
        return m.Success ? m.Groups[1].Value.Trim() : null;
    }
}
