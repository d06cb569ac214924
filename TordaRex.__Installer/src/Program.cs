/*
 * Sets the main thread's UI culture from the current user's regional settings in the registry. It
 * then hands the command line to a single-instance application object, which creates and runs the
 * installer form.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Resources;
using System.Globalization;
using System.Threading;

namespace TordaRex.__Installer
{
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {

            // Any failure here falls through to the catch, which then tries the numeric Locale
            // value. Failures include a missing key or value, or a name that no culture matches.
            try
            {

                RegistryKey lk_InternationKey = Registry.CurrentUser.OpenSubKey(@"Control Panel\International");

                string ls_Locale = (string)lk_InternationKey.GetValue(@"LocaleName");

                Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(ls_Locale);
            }
            catch (Exception)
            {
                try
                {
                    RegistryKey lk_InternationKey = Registry.CurrentUser.OpenSubKey(@"Control Panel\International");

                    int li_Locale;

                    // Locale holds hex digits, so "00000409" parses to 1033. A failed parse, or
                    // any exception, leaves the UI culture at its default.
                    if (Int32.TryParse((string)lk_InternationKey.GetValue(@"Locale"), System.Globalization.NumberStyles.AllowHexSpecifier, System.Globalization.NumberFormatInfo.InvariantInfo, out li_Locale))
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(li_Locale);
                    }
                }
                catch (Exception){}
            }


            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Application.ApplicationExit += new EventHandler(Application_ApplicationExit);

            k_SingleInstanceApplication.Application.Run(args);
        }

        static void Application_ApplicationExit(object sender, EventArgs e)
        {
        }
    }
}
