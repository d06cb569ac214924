// Test helper: runs the setup wizard window in its own folder (it reads files.config beside the
// program) and plays the actions given after the wizard's arguments, printing the wizard's state
// after each: "@next", "@prev", "@cancel-no", "@page=TYPE" and "@loadtype=ASSEMBLY|TYPE".
// Message boxes that show are answered with their OK or No button.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TordaRex.__Installer;

/// <summary>
/// Builds the installer form from the arguments not starting with "@", then replays each "@"
/// argument in order, printing the wizard's state before the first action and after each one. A 100
/// ms timer dismisses modal dialogs that open during an action, so the run doesn't wait for input.
/// The private WizardContainer field and LoadType method are reached through reflection.
/// </summary>
static class WizardDriver
{
    static int Main(string[] args)
    {
        var timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            // Each tick clicks at most one button and then returns. On each form, OkBtn is tried
            // before NoBtn.
            foreach (Form box in Application.OpenForms)
                foreach (string name in new[] { "OkBtn", "NoBtn" })
                    if (box.Modal && box.Controls[name] is Button button && button.Visible) { Console.WriteLine("answered " + name); button.PerformClick(); return; }
        };
        timer.Start();
        k_InstallerForm form;
        // If the constructor throws, the exception type is printed and the program exits with code
        // 1 before any action runs.
        try { form = new k_InstallerForm(new ReadOnlyCollection<string>(args.Where(a => !a.StartsWith("@")).ToList())); }
        catch (Exception e) { Console.WriteLine("error " + e.GetType().Name); return 1; }
        form.Show();
        Print(form);
        foreach (string action in args.Where(a => a.StartsWith("@")))
        {
            Console.WriteLine(action);
            // "@prev" calls the page's PrevClicked instead of clicking PrevBtn. "@cancel-no"
            // enables CancelBtn first, because PerformClick does nothing on a disabled button.
            // "@page" looks up TYPE by full name in the current page's assembly. Other actions are
            // only echoed.
            if (action == "@next") form.NextBtn.PerformClick();
            else if (action == "@prev") Page(form).PrevClicked();
            else if (action == "@cancel-no") { form.CancelBtn.Enabled = true; form.CancelBtn.PerformClick(); }
            else if (action.StartsWith("@page=")) form.ShowAnotherPage(Page(form).GetType().Assembly.GetType(action.Substring(6)));
            else if (action.StartsWith("@loadtype="))
            {
                // An empty assembly part becomes null, so "@loadtype=|Ns.Page" calls
                // LoadType(null, "Ns.Page", IWizardPage). A null result prints "type null".
                string[] parts = action.Substring(10).Split('|');
                try { Console.WriteLine("type " + (typeof(k_InstallerForm).GetMethod("LoadType", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { parts[0] == "" ? null : parts[0], parts[1], typeof(InstallerSettings.IWizardPage) }) ?? "null")); }
                catch (TargetInvocationException e) { Console.WriteLine("type error " + e.InnerException.GetType().Name); }
            }
            Print(form);
        }
        return 0;
    }

    /// <summary>
    /// The current page is the first control in the WizardContainer panel that implements
    /// IWizardPage, or null if there is none.
    /// </summary>
    static InstallerSettings.IWizardPage Page(k_InstallerForm form) =>
        ((Panel)typeof(k_InstallerForm).GetField("WizardContainer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Controls.OfType<InstallerSettings.IWizardPage>().FirstOrDefault();

    /// <summary>
    /// Saved values are printed as key=value pairs joined by semicolons.
    /// </summary>
    static void Print(k_InstallerForm form) =>
        Console.WriteLine("page={0} prev={1} next={2} cancel={3} saved={4}", Page(form)?.GetType().Name ?? "none", form.PrevBtn.Enabled, form.NextBtn.Enabled, form.CancelBtn.Enabled,
            string.Join(";", form.SavedValues.Select(v => v.Key + "=" + v.Value)));
}
