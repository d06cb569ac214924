using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace InstallerSettings
{
    /// <summary>
    /// A page of the setup wizard.
    /// </summary>
    public interface IWizardPage
    {
        string Caption { get; }
        string PageName { get; }
        bool InitPage(IWizardContainer ak_Wizard);
        bool LoadPage();
        bool SaveData();
        bool VerifyPage();
        bool NextClicked();
        bool PrevClicked();
        bool CancelClicked();
    }

    /// <summary>
    /// The window that shows the wizard's pages.
    /// </summary>
    public interface IWizardContainer
    {
        k_InstallerSettings Settings { get; }
        Button NextBtn { get; }
        Button PrevBtn { get; }
        Button CancelBtn { get; }
        void GoToNextPage();
        void ShowAnotherPage(Type ak_Type);
        Dictionary<string, string> SavedValues { get; }
    }
}
