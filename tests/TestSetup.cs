using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}

/// <summary>
/// Runs before any test: Mono keeps HKLM in the folder MONO_REGISTRY_PATH names, so every test run
/// gets a registry of its own; a scratch folder holds what the tests write.
/// </summary>
static class TestSetup
{
    public static string Root = Environment.GetEnvironmentVariable("HOTSPOT_TESTS_ROOT");
    public const string ElriNia = @"HKEY_LOCAL_MACHINE\SOFTWARE\DRALEVIO\ElriNia";
    public static readonly string Repo = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Init()
    {
        // The portal's domain loads this assembly too: there the process's settings stand.
        if (Root != null) return;
        Root = Path.Combine(Path.GetTempPath(), "hotspot-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("HOTSPOT_TESTS_ROOT", Root);
        Directory.CreateDirectory(Root);
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
        if (Environment.GetEnvironmentVariable("DISPLAY") == null)
            Environment.SetEnvironmentVariable("DISPLAY", ":99");
    }

    /// <summary>A program that only notes in its log that it ran.</summary>
    public static string FakeProgram(string path, string log)
    {
        if (File.Exists(path)) return path; // it may be running
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, "#!/bin/sh\necho \"$0\" >> " + log + "\n");
        System.Diagnostics.Process.Start("chmod", "+x " + path).WaitForExit();
        return path;
    }

    /// <summary>Runs the action with the netsh stand-in on PATH; returns what it logged.</summary>
    public static string NetshLog(Action action)
    {
        string log = Path.Combine(TestSetup.Root, "netsh-" + Guid.NewGuid().ToString("N") + ".log");
        string stubs = Path.Combine(Repo, "stubs/netsh");
        string path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("NETSH_LOG", log);
        Environment.SetEnvironmentVariable("PATH", stubs + ":" + path);
        try { action(); }
        finally { Environment.SetEnvironmentVariable("PATH", path); }
        return File.Exists(log) ? File.ReadAllText(log) : "";
    }

    public static int FreePort()
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static string WaitForLog(string log)
    {
        for (int i = 0; i < 50 && !File.Exists(log); i++) System.Threading.Thread.Sleep(100);
        return File.Exists(log) ? File.ReadAllText(log) : "";
    }
}

/// <summary>
/// Answers the dialogs a test opens: clicks the named buttons, in order, as they show up.
/// </summary>
class DialogAnswers : IDisposable
{
    readonly System.Collections.Generic.Queue<string> answers;
    readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
    public int Clicked;

    public DialogAnswers(params string[] buttons)
    {
        answers = new System.Collections.Generic.Queue<string>(buttons);
        timer.Tick += (s, e) =>
        {
            foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms)
                if (answers.Count > 0 && form.Modal && form.Controls[answers.Peek()] is System.Windows.Forms.Button button && button.Visible)
                {
                    answers.Dequeue();
                    Clicked++;
                    button.PerformClick();
                    return;
                }
        };
        timer.Start();
    }

    public void Dispose() => timer.Dispose();
}

/// <summary>The wizard window around the page: its buttons, saved values and the page it was sent to.</summary>
class TestWizard : System.Windows.Forms.Form, InstallerSettings.IWizardContainer
{
    public InstallerSettings.k_InstallerSettings Settings { get; } = new InstallerSettings.k_InstallerSettings();
    public System.Windows.Forms.Button NextBtn { get; } = new System.Windows.Forms.Button();
    public System.Windows.Forms.Button PrevBtn { get; } = new System.Windows.Forms.Button();
    public System.Windows.Forms.Button CancelBtn { get; } = new System.Windows.Forms.Button();
    public System.Collections.Generic.Dictionary<string, string> SavedValues { get; } = new System.Collections.Generic.Dictionary<string, string>();
    public Type Shown;
    public void GoToNextPage() { }
    public void ShowAnotherPage(Type type) => Shown = type;
}
