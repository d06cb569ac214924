/*
 * Runs the installer under the Visual Basic application model with single-instance mode on, so a
 * second launch does not open a second wizard. The base Run calls OnInitialize, which keeps the
 * command line, before OnCreateMainForm passes it to the form constructor.
 */
using System.Windows.Forms;
using Microsoft.VisualBasic.ApplicationServices;
using System.Collections.ObjectModel;

namespace TordaRex.__Installer
{
    internal class k_SingleInstanceApplication : WindowsFormsApplicationBase
    {
        static k_SingleInstanceApplication mk_Application;
        ReadOnlyCollection<string> mk_CommandLineArgs;

        internal static k_SingleInstanceApplication Application
        {
            get
            {
                // Created on first access and reused afterwards.
                if (mk_Application == null)
                {
                    mk_Application = new k_SingleInstanceApplication();
                }

                return mk_Application;
            }
        }
        public k_SingleInstanceApplication()
            : base()
        {
            IsSingleInstance = true;
        }

        protected override void OnCreateMainForm()
        {
            MainForm = new k_InstallerForm(mk_CommandLineArgs);
        }

        protected override bool OnInitialize(ReadOnlyCollection<string> ak_CommandLineArgs)
        {
            mk_CommandLineArgs = ak_CommandLineArgs;

            return base.OnInitialize(ak_CommandLineArgs);
        }
    }
}
