using System;
using System.Windows.Forms;
using System.Threading;
using Microsoft.Win32;
using Microsoft.VisualBasic.ApplicationServices;
using System.Globalization;

namespace TordaRex.__Startup
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                //method 1, uses the new "LocaleName"
                //by default causes an error on Windows XP and below
                RegistryKey k = Registry.CurrentUser.OpenSubKey("Control Panel\\International");
                //0x0E Regional locale
                string s = (string)k.GetValue("LocaleName");
                k.Close();
                Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(s);

            }
            catch (Exception ex1)
            {
                // Reached when LocaleName is missing or the key cannot be opened, which throws
                // when the value is null or unknown.
                try
                {
                    //method 2, works without error on XP and below.
                    //uses the "Locale" string, which is an old hex Locale code
                    RegistryKey k = Registry.CurrentUser.OpenSubKey("Control Panel\\International");
                    int lcid;
                    string ls_Locale = (string)k.GetValue("Locale");
                    k.Close();

                    // The Locale value is hex text, so it is parsed as hex with invariant rules;
                    // an unparsable value leaves the culture unchanged.
                    if (int.TryParse(ls_Locale, System.Globalization.NumberStyles.AllowHexSpecifier, System.Globalization.NumberFormatInfo.InvariantInfo, out lcid))
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(lcid);

                    }

                }
                catch (Exception ex2)
                {                
                    //this will usually leave it as en_US if machine is Vista+ and the registry query fails
                }
            }

            // Visual styles and text rendering must be set before any form is created, so this
            // comes before Run.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            //ElriNia 2.0
            SingleInstanceApplication.Application.Run(args);
        }
    }

    class SingleInstanceApplication : WindowsFormsApplicationBase
    {
        // using http://www.codeproject.com/Articles/9843/How-To-Launch-a-Single-Instance-Application-in-VB/

        static SingleInstanceApplication mk_Application = null;
        /// <summary>
        /// Created on first use, and only from the UI thread at startup, so there is no locking.
        /// </summary>
        internal static SingleInstanceApplication Application {
            get 
            {
                if (mk_Application == null)
                {
                    mk_Application = new SingleInstanceApplication();
                }

                return mk_Application;
            }
        }

        public SingleInstanceApplication()
        {
            // With this set, a second launch does not raise Startup again, so only the first
            // instance builds a Startup form.
            IsSingleInstance = true;
            Startup += new StartupEventHandler(SingleInstanceApplication_Startup);
        }

        private void SingleInstanceApplication_Startup(object sender, StartupEventArgs e)
        {
            int startconfig = -1;

            // Only a single argument that parses as an integer picks the part to start
            // (EStartConfiguration); anything else starts with -1, none.
            if (e.CommandLine.Count == 1 && Int32.TryParse(e.CommandLine[0], out  startconfig))
            {
                //the part to start is given as an argument
                MainForm = new Startup(startconfig);
            }
            else
            {
                //first instance run
                MainForm = new Startup(-1);
            }

            // Startup's constructor can ask to close straight away; cancelling here ends the
            // application before the main form is shown.
            if ((MainForm as Startup).CloseAfterInit)
            {
                e.Cancel = true;
            }
        }
    }
}
