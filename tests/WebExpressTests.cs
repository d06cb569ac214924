/*
 * Tests for the WebExpress service. They check how installer arguments become named parameters,
 * how an application's URL is built from host, port and virtual directory, and which netsh lines a
 * URL reservation produces, as captured by TestSetup.NetshLog. Two tests start real processes, a
 * service through start.sh and a console copy under mono, and poll them over HTTP until they
 * answer. Each process test kills its process in a finally block, so a failed assertion does not
 * leave a server holding the port.
 */
using System;
using System.IO;
using System.Security.Principal;
using Dralevio.WebExpress.Core;
using Dralevio.WebExpress.Core.Utils;
using Dralevio.WebExpress.Svc;
using Xunit;

public class WebExpressTests
{
    [Fact]
    public void InstallerArgumentsAreParsed()
    {
        // Both "/" and "-" prefixes are accepted, and short names map to long keys: u becomes
        // username, p becomes password, depends becomes dependencies and publishcorelib becomes
        // publishCoreLib. A bare "-x" gives an empty value, and "a=b=c" gives "b", so only the
        // text between the first and second '=' is kept.
        var parameters = new k_ProjectInstaller("/install", "/u=svc", "-p=secret", "-x", "a=b=c", "/depends=Tcpip,Dnscache", "/publishcorelib=false").Context.Parameters;
        Assert.Equal("svc", parameters["username"]);
        Assert.Equal("secret", parameters["password"]);
        Assert.Equal("", parameters["x"]);
        Assert.Equal("b", parameters["a"]);
        Assert.Equal("Tcpip,Dnscache", parameters["dependencies"]);
        Assert.Equal("false", parameters["publishCoreLib"]);
        // A switch that is not passed reads back as null rather than a default value.
        Assert.Null(new k_ProjectInstaller("/install").Context.Parameters["publishCoreLib"]);
        // A key given twice rejects the whole argument list instead of letting the last value win.
        Assert.ThrowsAny<ArgumentException>(() => new k_ProjectInstaller("/install", "/k=1", "/k=2"));
    }

    [Fact]
    public void AppUrlIsThePrefixOfTheVirtualDirectory()
    {
        var host = new k_WebHost("127.0.0.1", 8089);
        Assert.Equal("http://127.0.0.1:8089/hotspot/", host.GetAppUrl(new k_WebApplication(host, "hotspot/", "/tmp", "Login.aspx")));
        Assert.Equal("http://127.0.0.1:8089/", host.GetAppUrl(new k_WebApplication(host, "/", "/tmp", "Login.aspx")));
    }

    [Fact]
    public void UrlReservationGoesThroughNetsh()
    {
        // This is the NetworkService SID, S-1-5-20, which appears in the expected SDDL.
        var sid = new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null);
        string log = TestSetup.NetshLog(() =>
        {
            // Passing false adds the reservation and passing true removes it, as the order of the
            // expected log shows.
            k_HttpApiHelper.ChangeExtensionsAce("http://127.0.0.1:8089/hotspot/", sid, false);
            k_HttpApiHelper.ChangeExtensionsAce("http://127.0.0.1:8089/hotspot/", sid, true);
        });
        Assert.Equal(new[] {
            "http add urlacl url=http://127.0.0.1:8089/hotspot/ sddl=D:(A;;GX;;;S-1-5-20)",
            "http delete urlacl url=http://127.0.0.1:8089/hotspot/" }, log.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
    }

    [Fact]
    public void RunsAsAServiceUntilTerminated()
    {
        string root = TestSetup.Repo;
        // The script is run from the repository root, because the lock file path below is relative
        // to it.
        var service = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("bash", "Dralevio.WebExpress.Svc/start.sh service") { WorkingDirectory = root, UseShellExecute = false });
        try
        {
            int status = 0;
            // The loop polls up to 60 times at 500 ms, about 30 seconds in all. A WebException
            // while the server is still starting is ignored and the loop tries again.
            for (int i = 0; i < 60 && status != 200; i++)
            {
                System.Threading.Thread.Sleep(500);
                try { status = new Browser("http://127.0.0.1:8089/hotspot/").Get("Login.aspx").Status; } catch (System.Net.WebException) { }
            }
            Assert.Equal(200, status);
            // Trim removes the trailing newline of the lock file so the PID is a clean argument to
            // kill.
            string pid = File.ReadAllText(Path.Combine(root, "out/portal/webexpress.lock")).Trim();
            // SIGTERM asks the service to stop, and the next assertion requires it to exit on its
            // own within 30 seconds.
            System.Diagnostics.Process.Start("kill", "-TERM " + pid).WaitForExit();
            Assert.True(service.WaitForExit(30000));
        }
        finally { if (!service.HasExited) service.Kill(); }
    }

    /// <summary>
    /// Returns the first status that any response gives, even a redirect, and retries only on
    /// WebException. It returns 0 if nothing answers in 60 tries of 500 ms.
    /// </summary>
    static int Status(int port)
    {
        for (int i = 0; i < 60; i++)
        {
            try { return new Browser("http://127.0.0.1:" + port + "/hotspot").Get("").Status; }
            catch (System.Net.WebException) { System.Threading.Thread.Sleep(500); }
        }
        return 0;
    }

    [Fact]
    public void ConsoleServesAndRestartsWhenItsConfigChanges()
    {
        string root = TestSetup.Repo;
        // The "N" format gives 32 hex digits without hyphens, so parallel runs get separate
        // folders.
        string dir = Path.Combine(TestSetup.Root, "webexpress-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // The build output is copied so the config can be edited without touching the built files.
        foreach (string file in Directory.GetFiles(Path.Combine(root, "Dralevio.WebExpress.Svc/bin/Debug/net48")))
            File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
        string config = Path.Combine(dir, "Dralevio.WebExpress.Svc.exe.config");
        int port = TestSetup.FreePort(), moved = TestSetup.FreePort();
        // The relative site path would not resolve from the copied folder, so it is replaced with
        // an absolute path.
        File.WriteAllText(config, File.ReadAllText(config).Replace("port=\"8089\"", "port=\"" + port + "\"")
            .Replace("../../../../out/site", Path.Combine(root, "out/site")));
        var console = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", "Dralevio.WebExpress.Svc.exe /console") { WorkingDirectory = dir, UseShellExecute = false });
        try
        {
            Assert.Equal(302, Status(port)); // the virtual directory goes to the default page
            // The port is moved only in the file. The 30-second retry window of Status gives the
            // process time to notice the change and listen on the new port.
            File.WriteAllText(config, File.ReadAllText(config).Replace("port=\"" + port + "\"", "port=\"" + moved + "\""));
            Assert.Equal(302, Status(moved));
        }
        finally { console.Kill(); }
    }
}
