/*
 * Runs an installer wizard whose pages are types loaded by reflection from an assembly named in
 * files.config, kept by page number. The command-line constructor turns name=value arguments into
 * the shared SavedValues dictionary, which pages reach through the IWizardContainer members, and
 * it can start at a chosen page. DisplayPage is the only way pages change: it asks the page being
 * left to verify and save, then swaps the new page into the panel, resets the buttons and title,
 * and records the new page as current. Next, Previous and Cancel first ask the current page
 * through NextClicked, PrevClicked or CancelClicked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Collections.ObjectModel;
using MSI;
using InstallerSettings;
using System.Diagnostics;

namespace TordaRex.__Installer
{
    public partial class k_InstallerForm : Form, IWizardContainer
    {
        /// <summary>
        /// Page number from the config mapped to its page instance. DisplayPage steps by one and
        /// treats Count as one past the last page, so the numbers are meant to run from 0.
        /// </summary>
        private Dictionary<int, IWizardPage> mk_WizardPages;
        /// <summary>
        /// Name/value pairs shared by the form and every page, seeded from the command line.
        /// </summary>
        private Dictionary<string, string> mk_SavedValues;
        /// <summary>
        /// Key of the page now shown. It starts at 0, so the first DisplayPage verifies and saves
        /// page 0 before any page has been shown.
        /// </summary>
        private int mi_CurrentPage;
        public bool CallUninstaller = false;

        /// <summary>
        /// Stays null when files.config does not deserialize.
        /// </summary>
        private k_InstallerSettings mk_Settings;

        public k_InstallerForm()
        {
            InitializeComponent();

            CenterToScreen();

            FormClosed += new FormClosedEventHandler(k_InstallerForm_FormClosed);

            LoadConfig();

            DisplayPage(0);
        }

        private void k_InstallerForm_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        public k_InstallerForm(ReadOnlyCollection<string> ak_CommandLineArgs)
        {
            InitializeComponent();

            LoadConfig();

            foreach (string ls_Argument in ak_CommandLineArgs)
            {
                // Splits at the first '=' only, so "path=a=b" gives the name "path" and the value
                // "a=b". Arguments without '=' are ignored.
                string[] la_Arguments = ls_Argument.Split(new char[] { '=' }, 2);
                if (la_Arguments.Length == 2)
                {
                    if (la_Arguments[0] == "disabled")
                    {
                        if (SavedValues.ContainsKey("disabled"))
                        {
                            // Repeated disabled arguments are joined, so disabled=3 followed by
                            // disabled=5 gives "3,5".
                            SavedValues["disabled"] = string.Format("{0},{1}", SavedValues["disabled"], la_Arguments[1]);
                        }
                        else
                        {
                            SavedValues.Add("disabled", la_Arguments[1]);
                        }
                    }
                    else
                    {
                        SavedValues.Add(la_Arguments[0], la_Arguments[1]);
                    }
                }
            }

            if (SavedValues.ContainsKey("startpage"))
            {
                string ls_StartPage = string.Empty;
                int startpage = 0;
                if (SavedValues.TryGetValue("startpage", out ls_StartPage) && int.TryParse(ls_StartPage, out startpage))
                {
                    // Page number 11 also adds ConfigOnly=1, unless the command line already set
                    // ConfigOnly.
                    if (startpage == 11 && !SavedValues.ContainsKey("ConfigOnly"))
                    {
                        SavedValues.Add("ConfigOnly", "1");
                    }
                    DisplayPage(startpage);
                }
            }

            CenterToScreen();

            FormClosed += new FormClosedEventHandler(k_InstallerForm_FormClosed);
            // Page 0 is shown only when no startpage argument was given, since a given start page
            // was handled above.
            if (!SavedValues.ContainsKey("startpage"))
            {
                DisplayPage(0);
            }
        }

        /// <summary>
        /// Builds the page dictionary. It reads files.config from the executable's folder with
        /// XmlSerializer, then creates one instance of each page type listed in the first
        /// WizardPages entry and stores it under that entry's number.
        /// </summary>
        private void LoadConfig()
        {
            // These types can appear in the settings graph, so the serializer must be told about
            // them in order to read their elements.
            Type[] la_ExtraTypes = new Type[]
                {
                    typeof(k_InstallerSettingsFile),
                    typeof(k_InstallerSettingsGroup),
                    typeof(k_InstallerSettingsWizardPages),
                    typeof(k_InstallerSettingsEXEFile), 
                    typeof(k_InstallerSettingsMSIFile), 
                    typeof(k_RegistryInformation)
                };


            XmlSerializer serializer = new XmlSerializer(typeof(k_InstallerSettings), la_ExtraTypes);

            string ls_Directory = Path.GetDirectoryName(Application.ExecutablePath);

            // Made first, so the constructor finds them even when the file is not read.
            mk_SavedValues = new Dictionary<string, string>();

            mk_WizardPages = new Dictionary<int, IWizardPage>();

            using (XmlReader reader = XmlReader.Create(string.Format(@"{0}\files.config", ls_Directory)))
            {
                // When the root element does not match k_InstallerSettings, an error box is shown
                // and the UI thread is told to exit. mk_Settings stays null, and the constructor's
                // DisplayPage then finds no pages.
                if (!serializer.CanDeserialize(reader))
                {
                    CustomMessageBox.Show("There was an error reading the configuration file!", "Error", MessageBoxButtons.OK, CustomMessageBoxIcon.Error);
                    Application.ExitThread();
                    return;
                }

                mk_Settings = serializer.Deserialize(reader) as k_InstallerSettings;
            }

            // Only the first WizardPages entry is read; any later entries are ignored.
            k_InstallerSettingsWizardPages lk_WizardPages = mk_Settings.WizardPages[0];
            foreach (r_WizardPagesTypes wp in lk_WizardPages.WizardPagesTypes)
            {
                // The type needs a public parameterless constructor. Types that are not found or
                // are not IWizardPage are skipped.
                Type lk_PageType = LoadType(lk_WizardPages.AssemblyToLoadFrom, wp.ms_TypeName, typeof(IWizardPage));
                IWizardPage lk_CurrentPage = lk_PageType != null ? Activator.CreateInstance(lk_PageType, false) as IWizardPage : null;

                if (lk_CurrentPage != null)
                {
                    mk_WizardPages.Add(wp.mi_Number, lk_CurrentPage);
                }
            }
        }

        /// <summary>
        /// Finds a type whose full name is as_Type and that is assignable to ak_BaseType. With an
        /// assembly file, it loads that file and searches its public types, returning null when
        /// none matches. Without a file, Type.GetType resolves the name and throws if the name is
        /// unknown; it also throws if the type is incompatible. A null or empty name gives null.
        /// </summary>
        private Type LoadType(string as_AssemblyFile, string as_Type, Type ak_BaseType)
        {
            if (as_AssemblyFile != null)
            {
                if (!Path.IsPathRooted(as_AssemblyFile))
                {
                    // CodeBase is a file URI, so LocalPath turns it into a file-system path before
                    // its directory is taken.
                    Uri lk_CodeBaseUri = new Uri(Assembly.GetExecutingAssembly().CodeBase);

                    as_AssemblyFile = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(lk_CodeBaseUri.LocalPath), as_AssemblyFile));
                }

                Assembly lk_Assembly = Assembly.LoadFrom(as_AssemblyFile);

                foreach (Type lk_Type in lk_Assembly.GetExportedTypes())
                {
                    // The full name must match exactly, so a short name without its namespace
                    // finds nothing.
                    if (ak_BaseType.IsAssignableFrom(lk_Type) && lk_Type.FullName == as_Type)
                    {
                        return lk_Type;
                    }
                }

                return null;
            }
            else
            {
                if (as_Type != null && as_Type != string.Empty)
                {
                    Type lk_ConfiguredType = Type.GetType(as_Type, true, true);

                    if (ak_BaseType.IsAssignableFrom(lk_ConfiguredType) && lk_ConfiguredType.FullName == as_Type)
                    {
                        return lk_ConfiguredType;
                    }

                    throw new Exception(string.Format("The configured provider type {0} is not compatible with {1}", lk_ConfiguredType, ak_BaseType));
                }
                else
                {
                    return null;
                }
            }
        }

        private void DisplayPage(int ai_Page)
        {
            if (WizardContainer == null) return;

            // With pages 0 to 4, Count is 5, so pressing Next on the last page ends the
            // application. The key check below then returns, because no page 5 exists.
            if (ai_Page == mk_WizardPages.Count)
            {
                Application.Exit();
            }

            if (!mk_WizardPages.ContainsKey(ai_Page)) return;

            // The page being left decides, not the new one: if its VerifyPage returns false, the
            // user stays on it.
            if (!mk_WizardPages[mi_CurrentPage].VerifyPage()) return;

            mk_WizardPages[mi_CurrentPage].SaveData();

            WizardContainer.Controls.Clear();

            // The texts and Enabled states are reset on every change, so anything a page did to
            // the shared buttons lasts only while that page is shown.
            PrevBtn.Text = Ressources.Language.PrevButton;
            NextBtn.Text = Ressources.Language.NextButton;
            CancelBtn.Text = Ressources.Language.CancelButton;

            if (ai_Page == 0)
            {
                PrevBtn.Enabled = false;
            }
            else
            {
                PrevBtn.Enabled = true;
            }

            // With 5 pages, Cancel is disabled on page 4.
            if (ai_Page == mk_WizardPages.Count - 1)
            {
                CancelBtn.Enabled = false;
            }
            else
            {
                CancelBtn.Enabled = true;
            }
            NextBtn.Enabled = true;

            // InitPage runs before the page is added and before mi_CurrentPage moves. LoadPage
            // runs last, so a LoadPage that calls GoToNextPage steps on from this page.
            mk_WizardPages[ai_Page].InitPage(this);
            Text = string.Format("{0} - {1}", Ressources.Language.Title, mk_WizardPages[ai_Page].Caption);
            // Each page must also be a Control, or this cast throws.
            WizardContainer.Controls.Add((Control)mk_WizardPages[ai_Page]);

            mi_CurrentPage = ai_Page;

            mk_WizardPages[ai_Page].LoadPage();
        }

        #region IWizardContainer Members

        /// <summary>
        /// Null when files.config could not be read.
        /// </summary>
        public k_InstallerSettings Settings
        {
            get { return mk_Settings; }
        }

        /// <summary>
        /// The designer buttons are exposed so pages can relabel or disable them while they are
        /// shown.
        /// </summary>
        public Button NextBtn
        {
            get { return NextButton; }
        }

        public Button PrevBtn
        {
            get { return PrevButton; }
        }

        public Button CancelBtn
        {
            get { return CancelButton2; }
        }

        /// <summary>
        /// Goes through DisplayPage, so VerifyPage still applies, but NextClicked is not asked.
        /// </summary>
        public void GoToNextPage()
        {
            DisplayPage(mi_CurrentPage + 1);
        }

        /// <summary>
        /// Only an exact runtime type matches; subclasses do not. If several pages match, each is
        /// displayed in dictionary order, and the last one that passes verification stays shown.
        /// </summary>
        public void ShowAnotherPage(Type ak_Type)
        {
            foreach (KeyValuePair<int, IWizardPage> lk_Pages in mk_WizardPages)
            {
                if (lk_Pages.Value.GetType() == ak_Type)
                {
                    DisplayPage(lk_Pages.Key);
                }
            }
        }

        /// <summary>
        /// The same instance for the form's whole life. The cancel handler checks it for Configure,
        /// InstallationStarted and Uninstalling.
        /// </summary>
        public Dictionary<string, string> SavedValues
        {
            get { return mk_SavedValues; }
        }

        #endregion

        private void PrevButton_Click(object sender, EventArgs e)
        {
            // PrevClicked can keep the user on the page. Previous is disabled on page 0, and
            // DisplayPage ignores a key of -1 in any case.
            if (mk_WizardPages[mi_CurrentPage].PrevClicked())
            {
                DisplayPage(mi_CurrentPage - 1);
            }
        }

        private void CancelButton2_Click(object sender, EventArgs e)
        {
            DialogResult lk_Result = CustomMessageBox.Show(Ressources.Language.CancelDialog, Ressources.Language.CancelTitle, MessageBoxButtons.YesNo, CustomMessageBoxIcon.Exclamation);

            if (lk_Result == DialogResult.Yes)
            {
                // With Configure present, a confirmed cancel exits at once, without asking the
                // page.
                if (mk_SavedValues.ContainsKey("Configure"))
                {
                    Application.Exit();
                    return;
                }

                if (mk_WizardPages[mi_CurrentPage].CancelClicked())
                {
                    // The silent uninstall runs only if neither the InstallationStarted key nor
                    // the Uninstalling key exists. Uninstall.exe is looked up in the current
                    // working directory, which need not be the executable's folder, and a failure
                    // to start it is ignored.
                    if (!this.SavedValues.ContainsKey("InstallationStarted") && !this.SavedValues.ContainsKey("Uninstalling"))
                    {
                        try
                        {
                            ProcessStartInfo lk_StartInfo = new ProcessStartInfo(string.Format(@"{0}\Uninstall.exe", Environment.CurrentDirectory), "/S");

                            System.Diagnostics.Process.Start(lk_StartInfo);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    Application.Exit();
                }
            }
        }

        private void NextButton_Click(object sender, EventArgs e)
        {
            // NextClicked can keep the user on the page. From the last page, the next number
            // equals Count, and DisplayPage then ends the application.
            if (mk_WizardPages[mi_CurrentPage].NextClicked())
            {
                DisplayPage(mi_CurrentPage + 1);
            }
        }

        private void k_InstallerForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing from the title bar or with Alt+F4 is refused. The Application.Exit calls in
            // this form are not UserClosing, so they still close it.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
            }
        }
    }
}
