using System.Windows.Forms;
using MSI;

namespace WizardPages
{
    /// <summary>
    /// A wizard page that shows a caption and a text.
    /// </summary>
    public class k_TextPage : k_WizardBase
    {
        private readonly string ms_Caption;

        public k_TextPage(string as_Caption, string as_Text)
        {
            ms_Caption = as_Caption;
            Size = new System.Drawing.Size(560, 360);
            Controls.Add(new Label { Text = as_Text, Location = new System.Drawing.Point(20, 20), Size = new System.Drawing.Size(520, 300) });
        }

        public override string Caption { get { return ms_Caption; } }
        public override string PageName { get { return GetType().Name; } }
    }

    /// <summary>
    /// The page before the hotspot configuration: the server the hotspot works with.
    /// </summary>
    public class WizardPage_Server : k_TextPage
    {
        public WizardPage_Server() : base("Server", "The hotspot works with the ElriNia server installed on this computer. Next configures the hotspot's network.") { }
    }

    /// <summary>
    /// The end of the setup; Next finishes the wizard.
    /// </summary>
    public class WizardPage_GoodBye : k_TextPage
    {
        public WizardPage_GoodBye() : base("Finished", "The hotspot is configured. Next closes the setup.") { }

        // Reached only once the configuration ran; the page before it by number is the Error page.
        public override bool LoadPage()
        {
            base.mk_Wizard.PrevBtn.Enabled = false;
            return true;
        }
    }

    /// <summary>
    /// Shown when a step of the configuration failed; Next ends the setup.
    /// </summary>
    public class WizardPage_Error : k_TextPage
    {
        public WizardPage_Error() : base("Error", "A step of the hotspot configuration failed. Please run the setup again.") { }

        public override bool NextClicked()
        {
            Application.Exit();
            return false;
        }
    }
}
