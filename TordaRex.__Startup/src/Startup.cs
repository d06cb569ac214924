/*
 * Reads install flags and folders from the registry and either launches one configuration program
 * at once or leaves a window of launch buttons open. The constructor reads the flags, sets the
 * buttons, and stores the install folders and executable paths in fields. It may then start a
 * program through StartProg and set the close flag, and finally applies the not-configured
 * warning. IsServerConfigured decides that warning by loading the manager's XML config. The click
 * handlers later launch from the same stored paths, and the caller reads CloseAfterInit once
 * construction returns.
 */
namespace TordaRex.__Startup
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Configuration;
    using System.Xml;
    using System.IO;

    public class Startup : Form
    {
        /// <summary>
        /// ai_StartConfig is compared with the SERVER, HOTSPOT and TICKETSTATION values; any other
        /// value leaves every decision to the registry flags alone.
        /// </summary>
        public Startup(int ai_StartConfig)
        {
            InitializeComponent();

            // Resource strings replace the designer text on two buttons; the manager button keeps
            // the text set in InitializeComponent.
            HotspotBtn.LabelText = Properties.Resources.HotSpotConfiguration;
            TicketStationBtn.LabelText = Properties.Resources.TicketStationConfiguration;

            // Each flag must be a DWORD; 1 means installed and any other value, or no key at all,
            // counts as not installed.
            int server = (int)(Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\DRALEVIO\\ElriNia", "ServerInstalled", 0) ?? 0);
            int lorsatro = (int)(Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\DRALEVIO\\ElriNia", "LorsaTroInstalled", 0) ?? 0);
            int ticketstation = (int)(Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\DRALEVIO\\ElriNia", "TicketStationInstalled", 0) ?? 0);

            ManagerBtn.AppearDisabled = server != 1;
            HotspotBtn.AppearDisabled = lorsatro != 1;
            TicketStationBtn.AppearDisabled = ticketstation != 1;

            ManagerBtn.Enabled = server == 1;
            HotspotBtn.Enabled = lorsatro == 1;
            TicketStationBtn.Enabled = ticketstation == 1;

            // Paths are read when the part is installed or explicitly requested, so a forced start
            // still has a path. When neither holds, the fields stay null, which
            // ShowServerConfiguredWarning uses to keep a button disabled.
            if (ticketstation == 1 || ai_StartConfig == (int)EStartConfiguration.TICKETSTATION)
            {
                // Registry.GetValue returns the empty default when the value is missing but gives
                // null when the key itself is missing; the click handlers skip only the empty
                // case.
                ms_TicketStationInstallDir = (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\DRALEVIO\\ElriNia", "TicketStationInstallDir", "");
                // The install dir is joined with no separator, so it must end with a backslash:
                // "C:\App\" gives "C:\App\Configure.exe".
                ms_TicketStationExecutable = string.Format("{0}Configure.exe", ms_TicketStationInstallDir);
            }
            if (server == 1 || ai_StartConfig == (int)EStartConfiguration.SERVER)
            {
                ms_ServerInstallDir = (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\DRALEVIO\\ElriNia", "ServerInstallDir", "");
                // For example "D:\ElriNia\" gives "D:\ElriNia\ElriNiaManager.exe".
                ms_ServerExecutable = string.Format("{0}ElriNiaManager.exe", ms_ServerInstallDir);
            }
            if (lorsatro == 1 || ai_StartConfig == (int)EStartConfiguration.HOTSPOT)
            {
                ms_HotspotInstallDir = (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\DRALEVIO\\ElriNia", "LorsaTroInstallDir", "");
                // The client config tool sits one folder down: "C:\Hot\" gives
                // "C:\Hot\Config\ElriNiaClientConfig.exe".
                ms_HotspotExecutable = string.Format("{0}Config\\ElriNiaClientConfig.exe", ms_HotspotInstallDir);
            }

            // Stays false whenever no branch below launches anything, including when a hotspot or
            // ticket station start is held back by an unconfigured server.
            mb_Close = false;

            // Conditions are tested in order, so a server-only install starts the manager even
            // when hotspot or ticket station was requested.
            if ((server == 1 && lorsatro != 1 && ticketstation != 1) || ai_StartConfig == (int)EStartConfiguration.SERVER)
            {
                // A path always exists here, because this branch needs either the server flag or a
                // SERVER request, and both make the block above read the path.
                StartProg(ms_ServerExecutable);
                // The caller reads CloseAfterInit to drop the form. This is set even if StartProg
                // failed silently.
                mb_Close = true;
            }
            else if ((server != 1 && lorsatro == 1 && ticketstation != 1) || ai_StartConfig == (int)EStartConfiguration.HOTSPOT)
            {
                // Hotspot and ticket station start only once the server is configured. Otherwise
                // the form stays open and shows the warning.
                if ( IsServerConfigured)
                {
                    // The path was read above, since this branch needs the hotspot flag or a
                    // HOTSPOT request.
                    StartProg(ms_HotspotExecutable);
                    mb_Close = true;
                }
            }
            else if ((server != 1 && lorsatro != 1 && ticketstation == 1) || ai_StartConfig == (int)EStartConfiguration.TICKETSTATION)
            {
                if (IsServerConfigured)
                {
                    StartProg(ms_TicketStationExecutable);
                    mb_Close = true;
                }
            }

            // Width and height match the 213 by 46 size that k_Button gives itself, so the inner
            // label fills each button exactly.
            int li_StartX = 6;
            int li_StartY = 7;
            int li_ButtonWidth = 213;
            int li_ButtonHeight = 46;
            // A gap of 46 + 7 = 53 places the buttons at y = 7, 60 and 113.
            int li_Gap = li_ButtonHeight + 7;

            ManagerBtn.SetBounds(li_StartX, li_StartY, li_ButtonWidth, li_ButtonHeight); li_StartY += li_Gap;
            HotspotBtn.SetBounds(li_StartX, li_StartY, li_ButtonWidth, li_ButtonHeight); li_StartY += li_Gap;
            TicketStationBtn.SetBounds(li_StartX, li_StartY, li_ButtonWidth, li_ButtonHeight);

            // This runs last and overrides the enabling above: while unconfigured, hotspot and
            // ticket station stay disabled even when installed.
            ShowServerConfiguredWarning(!IsServerConfigured);
        }
        /// <summary>
        /// Rereads the registry on every get. With no server installed there is nothing to
        /// configure, so this reports true.
        /// </summary>
        public bool IsServerConfigured
        {
            get
            {
                // Read again rather than taken from the constructor, so a change made while the
                // form is open is seen on the next get.
                int server = (int)(Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\DRALEVIO\\ElriNia", "ServerInstalled", 0) ?? 0);

                // This check runs first, so a server that is not installed never leads to the
                // config file.
                if (ms_ServerInstallDir == string.Empty || server != 1)
                    return true;

                try
                {
                    XmlDocument x_Doc = new XmlDocument();
                    // Unlike the executable paths, a separator is inserted here before the config
                    // folder.
                    x_Doc.Load(string.Format("{0}\\config\\ElriNiaManager.config", ms_ServerInstallDir));

                    XmlNamespaceManager xnsm = new XmlNamespaceManager(x_Doc.NameTable);
                    // The prefix binds the namespace for XPath; without it, unprefixed names would
                    // match only elements that have no namespace.
                    xnsm.AddNamespace("urn", "urn:schemas-sitekiosk-com:elriniaconfig");

                    // Configured means the manager config holds a Configd element under custom, in
                    // the elriniaconfig namespace.
                    XmlNode configd = x_Doc.SelectSingleNode("//urn:elriniamanager-configuration/urn:custom/urn:Configd", xnsm);

                    if (configd == null)
                        return false;

                    return true;

                }
                // A missing folder or file, or one that cannot be read or parsed, is not configured.
                catch (Exception )
                {
                    return false;
                }

                
            }
        }
        /// <summary>
        /// True only when the constructor launched a program; false means the form is meant to be
        /// shown.
        /// </summary>
        public bool CloseAfterInit { 
            get 
            {
                return mb_Close;
            } 
        }
        /// <summary>
        /// Called with true or false at the end of the constructor, and with false from
        /// ManagerBtn_Click.
        /// </summary>
        private void ShowServerConfiguredWarning(bool ab_ShowWarning)
        {
            WarningNotConfiguredLbl.Visible = ab_ShowWarning;

            if (ab_ShowWarning)
            {
                // The form grows from 292 to 331 to make room for the warning label.
                this.Height = 331;
                HotspotBtn.AppearDisabled = true;
                TicketStationBtn.AppearDisabled = true;

                HotspotBtn.Enabled = false;
                TicketStationBtn.Enabled = false;
            }
            else
            {
                // Buttons follow whether a path was read, not the registry flag, so an explicitly
                // requested part is enabled too.
                HotspotBtn.AppearDisabled = ms_HotspotInstallDir == null;
                TicketStationBtn.AppearDisabled = ms_TicketStationInstallDir == null;

                HotspotBtn.Enabled = ms_HotspotInstallDir != null;
                TicketStationBtn.Enabled = ms_TicketStationInstallDir != null;

                this.Height = 292;
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// ApplyResources sets the sizes, positions and texts from the form's resources; the
        /// constructor later replaces the button bounds with SetBounds and two of the button texts.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Startup));
            this.InfoLbl = new System.Windows.Forms.Label();
            this.ManagerLbl = new System.Windows.Forms.Label();
            this.HotspotLbl = new System.Windows.Forms.Label();
            this.TicketStationLbl = new System.Windows.Forms.Label();
            this.WarningNotConfiguredLbl = new System.Windows.Forms.Label();
            this.InfoBackgroundImg = new System.Windows.Forms.PictureBox();
            this.ManagerBtn = new TordaRex.__Startup.k_Button();
            this.HotspotBtn = new TordaRex.__Startup.k_Button();
            this.TicketStationBtn = new TordaRex.__Startup.k_Button();
            ((System.ComponentModel.ISupportInitialize)(this.InfoBackgroundImg)).BeginInit();
            this.SuspendLayout();
            // 
            // InfoLbl
            // 
            this.InfoLbl.AccessibleDescription = null;
            this.InfoLbl.AccessibleName = null;
            resources.ApplyResources(this.InfoLbl, "InfoLbl");
            this.InfoLbl.BackColor = System.Drawing.Color.Transparent;
            this.InfoLbl.Font = null;
            this.InfoLbl.Name = "InfoLbl";
            // 
            // ManagerLbl
            // 
            this.ManagerLbl.AccessibleDescription = null;
            this.ManagerLbl.AccessibleName = null;
            resources.ApplyResources(this.ManagerLbl, "ManagerLbl");
            this.ManagerLbl.BackColor = System.Drawing.Color.Transparent;
            this.ManagerLbl.Font = null;
            this.ManagerLbl.Name = "ManagerLbl";
            // 
            // HotspotLbl
            // 
            this.HotspotLbl.AccessibleDescription = null;
            this.HotspotLbl.AccessibleName = null;
            resources.ApplyResources(this.HotspotLbl, "HotspotLbl");
            this.HotspotLbl.BackColor = System.Drawing.Color.Transparent;
            this.HotspotLbl.Font = null;
            this.HotspotLbl.Name = "HotspotLbl";
            // 
            // TicketStationLbl
            // 
            this.TicketStationLbl.AccessibleDescription = null;
            this.TicketStationLbl.AccessibleName = null;
            resources.ApplyResources(this.TicketStationLbl, "TicketStationLbl");
            this.TicketStationLbl.BackColor = System.Drawing.Color.Transparent;
            this.TicketStationLbl.Font = null;
            this.TicketStationLbl.Name = "TicketStationLbl";
            // 
            // WarningNotConfiguredLbl
            // 
            this.WarningNotConfiguredLbl.AccessibleDescription = null;
            this.WarningNotConfiguredLbl.AccessibleName = null;
            resources.ApplyResources(this.WarningNotConfiguredLbl, "WarningNotConfiguredLbl");
            this.WarningNotConfiguredLbl.BackColor = System.Drawing.Color.Transparent;
            this.WarningNotConfiguredLbl.Font = null;
            this.WarningNotConfiguredLbl.ForeColor = System.Drawing.Color.Red;
            this.WarningNotConfiguredLbl.Name = "WarningNotConfiguredLbl";
            // 
            // InfoBackgroundImg
            // 
            this.InfoBackgroundImg.AccessibleDescription = null;
            this.InfoBackgroundImg.AccessibleName = null;
            resources.ApplyResources(this.InfoBackgroundImg, "InfoBackgroundImg");
            this.InfoBackgroundImg.BackColor = System.Drawing.Color.Transparent;
            this.InfoBackgroundImg.BackgroundImage = null;
            this.InfoBackgroundImg.Font = null;
            this.InfoBackgroundImg.Image = global::TordaRex.__Startup.Properties.Resources.startup_info_gfx;
            this.InfoBackgroundImg.ImageLocation = null;
            this.InfoBackgroundImg.Name = "InfoBackgroundImg";
            this.InfoBackgroundImg.TabStop = false;
            // 
            // ManagerBtn
            // 
            this.ManagerBtn.AccessibleDescription = null;
            this.ManagerBtn.AccessibleName = null;
            resources.ApplyResources(this.ManagerBtn, "ManagerBtn");
            this.ManagerBtn.AppearDisabled = false;
            this.ManagerBtn.BackColor = System.Drawing.Color.Transparent;
            this.ManagerBtn.BackgroundImage = global::TordaRex.__Startup.Properties.Resources.startup_elrinia_manager_normal_btn;
            this.ManagerBtn.DisabledImage = global::TordaRex.__Startup.Properties.Resources.startup_elrinia_manager_disabled_btn;
            this.ManagerBtn.Font = null;
            this.ManagerBtn.InfoLabel = this.ManagerLbl;
            this.ManagerBtn.LabelText = "ElriNia Manager";
            this.ManagerBtn.Name = "ManagerBtn";
            this.ManagerBtn.NormalImage = global::TordaRex.__Startup.Properties.Resources.startup_elrinia_manager_normal_btn;
            this.ManagerBtn.OverImage = global::TordaRex.__Startup.Properties.Resources.startup_elrinia_manager_over_btn;
            this.ManagerBtn.Click += new System.EventHandler(this.ManagerBtn_Click);
            // 
            // HotspotBtn
            // 
            this.HotspotBtn.AccessibleDescription = null;
            this.HotspotBtn.AccessibleName = null;
            resources.ApplyResources(this.HotspotBtn, "HotspotBtn");
            this.HotspotBtn.AppearDisabled = false;
            this.HotspotBtn.BackColor = System.Drawing.Color.Transparent;
            this.HotspotBtn.BackgroundImage = global::TordaRex.__Startup.Properties.Resources.startup_hotspot_normal_btn;
            this.HotspotBtn.DisabledImage = global::TordaRex.__Startup.Properties.Resources.startup_hotspot_disabled_btn;
            this.HotspotBtn.Font = null;
            this.HotspotBtn.InfoLabel = this.HotspotLbl;
            this.HotspotBtn.LabelText = "HotSpot Configuration";
            this.HotspotBtn.Name = "HotspotBtn";
            this.HotspotBtn.NormalImage = global::TordaRex.__Startup.Properties.Resources.startup_hotspot_normal_btn;
            this.HotspotBtn.OverImage = global::TordaRex.__Startup.Properties.Resources.startup_hotspot_over_btn;
            this.HotspotBtn.Click += new System.EventHandler(this.HotspotBtn_Click);
            // 
            // TicketStationBtn
            // 
            this.TicketStationBtn.AccessibleDescription = null;
            this.TicketStationBtn.AccessibleName = null;
            resources.ApplyResources(this.TicketStationBtn, "TicketStationBtn");
            this.TicketStationBtn.AppearDisabled = false;
            this.TicketStationBtn.BackColor = System.Drawing.Color.Transparent;
            this.TicketStationBtn.BackgroundImage = global::TordaRex.__Startup.Properties.Resources.startup_codestation_normal_btn;
            this.TicketStationBtn.DisabledImage = global::TordaRex.__Startup.Properties.Resources.startup_codestation_disabled_btn;
            this.TicketStationBtn.Font = null;
            this.TicketStationBtn.InfoLabel = this.TicketStationLbl;
            this.TicketStationBtn.LabelText = "TicketStation Configuration";
            this.TicketStationBtn.Name = "TicketStationBtn";
            this.TicketStationBtn.NormalImage = global::TordaRex.__Startup.Properties.Resources.startup_codestation_normal_btn;
            this.TicketStationBtn.OverImage = global::TordaRex.__Startup.Properties.Resources.startup_codestation_over_btn;
            this.TicketStationBtn.Click += new System.EventHandler(this.TicketStationBtn_Click);
            // 
            // Startup
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::TordaRex.__Startup.Properties.Resources.startup_bg_gfx;
            this.Controls.Add(this.ManagerBtn);
            this.Controls.Add(this.HotspotBtn);
            this.Controls.Add(this.TicketStationBtn);
            this.Controls.Add(this.ManagerLbl);
            this.Controls.Add(this.HotspotLbl);
            this.Controls.Add(this.TicketStationLbl);
            this.Controls.Add(this.InfoLbl);
            this.Controls.Add(this.InfoBackgroundImg);
            this.Controls.Add(this.WarningNotConfiguredLbl);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Startup";
            ((System.ComponentModel.ISupportInitialize)(this.InfoBackgroundImg)).EndInit();
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Any start failure is swallowed, so a missing executable just does nothing.
        /// </summary>
        private void StartProg(string as_Prog)
        {
            // Starts the program as its own process without waiting for it, so the form stays
            // responsive.
            try
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo(as_Prog);
                Process.Start(processStartInfo);
            }
            catch (Exception )
            {
            }
        }
        /// <summary>
        /// The manager button is enabled only when the server flag is 1, so the path was read; an
        /// empty registry value makes the click do nothing.
        /// </summary>
        private void ManagerBtn_Click(object sender, System.EventArgs e)
        {
            if (ms_ServerInstallDir != string.Empty)
            {
                StartProg(ms_ServerExecutable);

                // Starting the manager hides the warning and enables the other buttons without
                // rechecking the config file.
                ShowServerConfiguredWarning(false);
            }
        }
        /// <summary>
        /// The button is enabled only when a hotspot path was read or the hotspot flag is set; an
        /// empty path makes the click do nothing.
        /// </summary>
        private void HotspotBtn_Click(object sender, System.EventArgs e)
        {
            if (ms_HotspotInstallDir != string.Empty)
            {
                StartProg(ms_HotspotExecutable);
            }
        }
        /// <summary>
        /// Same rule as the hotspot button, using the ticket station path.
        /// </summary>
        private void TicketStationBtn_Click(object sender, System.EventArgs e)
        {
            if (ms_TicketStationInstallDir != string.Empty)
            {
                StartProg(ms_TicketStationExecutable);
            }
        }
        private ImageList mk_ManagerImageList = new ImageList();

        private IContainer components;
        private Label InfoLbl;
        private Label ManagerLbl;
        private Label HotspotLbl;
        private Label TicketStationLbl;
        private Label WarningNotConfiguredLbl;

        private PictureBox InfoBackgroundImg;
        private k_Button TicketStationBtn;
        private k_Button HotspotBtn;
        private k_Button ManagerBtn;
        /// <summary>
        /// These stay null until the constructor reads them; ShowServerConfiguredWarning enables
        /// the hotspot and ticket station buttons from whether the two matching folders are
        /// non-null.
        /// </summary>
        private string ms_TicketStationInstallDir;
        private string ms_ServerInstallDir;
        private string ms_HotspotInstallDir;
        /// <summary>
        /// Each path is built by joining its install folder with a fixed file name, so it is set
        /// only when that folder was read.
        /// </summary>
        private string ms_TicketStationExecutable;
        private string ms_ServerExecutable;
        private string ms_HotspotExecutable;
        /// <summary>
        /// Written only in the constructor and exposed through CloseAfterInit.
        /// </summary>
        private bool mb_Close;
    }
}
