using System;
using System.IO;
using System.Security.Principal;
using Dralevio.WebExpress.Core;
using Dralevio.WebExpress.Core.Configuration;
using Dralevio.WebExpress.Core.Utils;
using Dralevio.WebExpress.Svc;
using Xunit;

public class WebExpressTests
{
    [Fact]
    public void InstallerArgumentsAreParsed()
    {
        var parameters = new k_ProjectInstaller("/install", "/u=svc", "-p=secret", "-x", "a=b=c", "/depends=Tcpip,Dnscache", "/publishcorelib=false").Context.Parameters;
        Assert.Equal("svc", parameters["username"]);
        Assert.Equal("secret", parameters["password"]);
        Assert.Equal("", parameters["x"]);
        Assert.Equal("b", parameters["a"]);
        Assert.Equal("Tcpip,Dnscache", parameters["dependencies"]);
        Assert.Equal("false", parameters["publishCoreLib"]);
        Assert.Null(new k_ProjectInstaller("/install").Context.Parameters["publishCoreLib"]);
        Assert.ThrowsAny<ArgumentException>(() => new k_ProjectInstaller("/install", "/k=1", "/k=2"));
    }

    [Fact]
    public void AppUrlIsThePrefixOfTheVirtualDirectory()
    {
        var host = new k_WebHost("127.0.0.1", 8089);
        Assert.Equal("http://127.0.0.1:8089/hotspot/", host.GetAppUrl(new k_WebApplication(host, "hotspot/", "/tmp", "Login.aspx")));
        Assert.Equal("http://127.0.0.1:8089/", host.GetAppUrl(new k_WebApplication(host, "/", "/tmp", "Login.aspx")));
        var section = k_WebExpressSection.Default;
        Assert.Null(section); // the test host's own .config has no webExpress section
    }

    [Fact]
    public void UrlReservationGoesThroughNetsh()
    {
        var sid = new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null);
        string log = Path.Combine(TestSetup.Root, "netsh-" + Guid.NewGuid().ToString("N") + ".log");
        string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/netsh"));
        Environment.SetEnvironmentVariable("NETSH_LOG", log);
        string path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", stubs + ":" + path);
        try
        {
            k_HttpApiHelper.ChangeExtensionsAce("http://127.0.0.1:8089/hotspot/", sid, false);
            k_HttpApiHelper.ChangeExtensionsAce("http://127.0.0.1:8089/hotspot/", sid, true);
        }
        finally { Environment.SetEnvironmentVariable("PATH", path); }
        Assert.Equal(new[] {
            "http add urlacl url=http://127.0.0.1:8089/hotspot/ sddl=D:(A;;GX;;;S-1-5-20)",
            "http delete urlacl url=http://127.0.0.1:8089/hotspot/" }, File.ReadAllLines(log));
    }
}
