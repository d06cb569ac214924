/*
 * Base wizard page that stores its container in InitPage and gives every other page hook an
 * accepting default, plus a helper that shows the install or uninstall variant of its controls.
 */
using System.Windows.Forms;

using InstallerSettings;

namespace MSI
{
    public class k_WizardBase : UserControl, IWizardPage
    {
        protected IWizardContainer mk_Wizard;

        /// <summary>
        /// Controls come in pairs, install variant first: for (a, b, c, d) while installing, a and
        /// c show and b and d hide. Null entries are skipped without counting, which shifts the
        /// pairing; InitPage must run first.
        /// </summary>
        public void DisplayInstallingUnistalling(params Control[] ak_Controls)
        {
            int li_Counter = 0;

            bool lb_Uninstalling = false;

            if (mk_Wizard.SavedValues.ContainsKey("Uninstalling"))
            {
                lb_Uninstalling = mk_Wizard.SavedValues["Uninstalling"] == "1";
            }

            foreach (Control lk_Control in ak_Controls)
            {
                if (mk_Wizard != null && lk_Control != null)
                {
                    lk_Control.Visible = li_Counter % 2 == 0 ? !lb_Uninstalling : lb_Uninstalling;
                    li_Counter++;
                }
            }
        }

        virtual public string Caption { get { return string.Empty; } }
        virtual public string PageName { get { return string.Empty; } }

        virtual public bool InitPage(IWizardContainer ak_Wizard) { mk_Wizard = ak_Wizard; return true; }
        virtual public bool LoadPage() { return true; }

        virtual public bool SaveData() { return true; }
        virtual public bool VerifyPage() { return true; }
        virtual public bool NextClicked() { return true; }
        virtual public bool PrevClicked() { return true; }
        virtual public bool CancelClicked() { return true; }
    }
}
