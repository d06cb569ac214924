/*
 * Runs one page of the setup wizard that prepares the machine as a hotspot. LoadPage lists the
 * usable network adapters in two drop-downs, preselects the internet adapter by finding which
 * local address an outbound connection uses, and then lets LoadValues apply the choices saved in
 * the registry. NextClicked adds two firewall rules and, unless manual mode is chosen, hands the
 * two selected adapters to WorkingThreadProc on the thread pool. That worker calls the native
 * helper and netsh and reports back only through the mb_Error and mb_Completed fields. NextClicked
 * then saves the choices and moves to the finish or error page, or exits in config-only mode.
 */
using MSI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;


namespace WizardPages
{
    /// <summary>
    /// Wizard page that opens firewall rules, picks the internet-facing adapter ("Card") and the
    /// hotspot adapter ("Lorsatro"), enables sharing and routing through the native helper, and saves
    /// the choices to the registry.
    /// </summary>
    public class WizardPage_HotspotConfig : k_WizardBase
    {
        /// <summary>
        /// Set by the worker thread and only ever set to true, so one failed step sends the wizard
        /// to the error page.
        /// </summary>
        private bool mb_Error;
        /// <summary>
        /// Set by the worker thread as its last step; NextClicked polls it.
        /// </summary>
        private bool mb_Completed;

        /// <summary>
        /// Holds designer components; Dispose releases it when it is not null.
        /// </summary>
        private IContainer components;

        private Label label2;

        private Label label1;

        /// <summary>
        /// Items are NetworkInterface objects bound in LoadPage, so SelectedItem is cast back to
        /// NetworkInterface in NextClicked and SaveValues.
        /// </summary>
        private ComboBox ChooseCardDrp;

        private ComboBox ChooseLorsatroDrp;

        private PictureBox AnimWaitPic;

        private Label AnimWaitLbl;

        private Label label3;

        private Label label4;

        private Label label5;

        /// <summary>
        /// The designer checks this button, and ManualRdo is the other choice, so exactly one of
        /// the two is checked.
        /// </summary>
        private RadioButton PreRdo;

        private RadioButton ManualRdo;

        private CheckBox ChangChk;

        /// <summary>
        /// CharSet.Auto marshals the string as Unicode on Windows. Each helper takes the adapter
        /// Id, not its display name.
        /// </summary>
        [DllImport("ElriNiaLorsatroClientCA.dll", EntryPoint = "EnableICSSharingExtern", CharSet = CharSet.Auto)]
        private static extern bool EnableICSSharingExtern(string as_ConnGUID);

        /// <summary>
        /// The private method EnableICSSharingIntern(NetworkInterface) below has the same name. The
        /// compiler picks between the two by argument type: string calls this import, and
        /// NetworkInterface calls the wrapper.
        /// </summary>
        [DllImport("ElriNiaLorsatroClientCA.dll", EntryPoint = "EnableICSSharingIntern", CharSet = CharSet.Auto)]
        private static extern bool EnableICSSharingIntern(string as_ConnGUID);

        [DllImport("ElriNiaLorsatroClientCA.dll", EntryPoint = "EnableLorsatroExtern", CharSet = CharSet.Auto)]
        private static extern bool EnableLorsatroExtern(string as_ConnGUID);

        /// <summary>
        /// The flags start false here, and the worker only ever sets them to true.
        /// </summary>
        public WizardPage_HotspotConfig()
        {
            mb_Error = false;
            mb_Completed = false;
            InitializeComponent();
        }

        /// <summary>
        /// Returns false on every path; the page moves on itself through ShowAnotherPage or
        /// Application.Exit.
        /// </summary>
        public override bool NextClicked()
        {
            AnimWaitLbl.Visible = true;
            AnimWaitPic.Visible = true;
            // Both firewall rules are added every time Next is pressed. Each netsh wait ends after
            // 30 s, and the exit code is not checked.
            ProcessStartInfo processStartInfo = new ProcessStartInfo("netsh.exe", string.Format("advfirewall firewall add rule name=\"WebExpress\" dir=in program=\"{0}\\DRALEVIO\\ElriNia HotSpot\\Service\\Dralevio.WebExpress.Svc.exe\" action=allow", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)));
            // Hidden window and no console, so the netsh calls do not flash windows during setup.
            processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            processStartInfo.CreateNoWindow = true;
            Process process = Process.Start(processStartInfo);
            // Unlike the adapter work, these two netsh calls block the UI thread, for up to 30 s
            // each.
            process.WaitForExit(30000);
            process.Close();
            processStartInfo = new ProcessStartInfo("netsh.exe", "advfirewall firewall add rule name=\"Allow HTTP Connections\" protocol=TCP dir=in localport=80 action=allow");
            processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            processStartInfo.CreateNoWindow = true;
            process = Process.Start(processStartInfo);
            process.WaitForExit(30000);
            process.Close();
            // In manual mode no adapter setup runs, so mb_Error keeps its initial false and the
            // finish page follows.
            if (!ManualRdo.Checked)
            {
                // DoEvents in the wait loop below keeps handling input, so Next and the selection
                // controls are disabled to stop a second run or a changed choice while the worker
                // reads the list.
                base.mk_Wizard.NextBtn.Enabled = false;
                ChooseCardDrp.Enabled = false;
                ChooseLorsatroDrp.Enabled = false;
                ManualRdo.Enabled = false;
                PreRdo.Enabled = false;
                ChangChk.Enabled = false;
                List<NetworkInterface> adapters = new List<NetworkInterface>();
                // The order is a contract with WorkingThreadProc: index 0 is the hotspot adapter
                // and index 1 is the internet adapter. An empty selection adds null, which makes
                // that worker step fail.
                adapters.Add(ChooseLorsatroDrp.SelectedItem as NetworkInterface);
                adapters.Add(ChooseCardDrp.SelectedItem as NetworkInterface);
                // The list is passed as the work-item state, and WorkingThreadProc casts it back.
                ThreadPool.QueueUserWorkItem(WorkingThreadProc, adapters);
                // The worker does the slow native calls. This loop keeps the UI painting with
                // DoEvents until the worker sets mb_Completed.
                while (!mb_Completed)
                {
                    // Polls about every 100 ms. DoEvents pumps the message queue so the wait
                    // picture and label stay drawn.
                    Thread.Sleep(100);
                    Application.DoEvents();
                }
            }
            // Saving comes after the worker has finished and runs in manual mode too.
            SaveValues();
            // In config-only mode the wizard quits after saving instead of showing the finish or
            // error page.
            if (base.mk_Wizard.SavedValues.ContainsKey("ConfigOnly"))
            {
                base.mk_Wizard.CancelBtn.Enabled = true;
                Application.Exit();
                return false;
            }
            // Read only after the worker set mb_Completed, so every step has reported by now.
            if (mb_Error)
            {
                base.mk_Wizard.ShowAnotherPage(typeof(WizardPage_Error));
            }
            else
            {
                base.mk_Wizard.ShowAnotherPage(typeof(WizardPage_GoodBye));
            }
            return false;
        }

        /// <summary>
        /// Any failure, including an empty selection, is swallowed. Values are written in order, so
        /// "Manual" can be saved while the adapter names are not.
        /// </summary>
        private void SaveValues()
        {
            try
            {
                // The bool is stored as the string "True"/"False", which is what LoadValues
                // compares against.
                Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\DRALEVIO\\ElriNia\\LorsatroConfig", "Manual", ManualRdo.Checked);
                Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\DRALEVIO\\ElriNia\\LorsatroConfig", "LorsatroDrp", (ChooseLorsatroDrp.SelectedItem as NetworkInterface).Name);
                Microsoft.Win32.Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\DRALEVIO\\ElriNia\\LorsatroConfig", "CardDrp", (ChooseCardDrp.SelectedItem as NetworkInterface).Name);
            }
            catch
            {
            }
        }

		public override bool PrevClicked()
        {
            base.mk_Wizard.ShowAnotherPage(typeof(WizardPage_Server));
			return false;
        }
		
        /// <summary>
        /// The caption comes from the localized resource text ServerTitle.
        /// </summary>
        public override string Caption
        {
            get
            {
                return Ressources.Language.ServerTitle;
            }
        }
		
        public override string PageName
        {
            get
            {
				return "Hotspot";
            }
        }

        /// <summary>
        /// Returns true even after an error message, so the page is shown with whatever adapters
        /// were collected.
        /// </summary>
        public override bool LoadPage()
        {
            base.mk_Wizard.NextBtn.Enabled = true;
            // Cancel is usable only in config-only mode; CancelClicked does nothing otherwise.
            base.mk_Wizard.CancelBtn.Enabled = base.mk_Wizard.SavedValues.ContainsKey("ConfigOnly");
            base.mk_Wizard.PrevBtn.Enabled = false;
            // A single snapshot of the adapters is taken, so changes made after this point are not
            // seen until the page loads again.
            NetworkInterface[] allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            List<NetworkInterface> adapters = new List<NetworkInterface>();
            // Stays empty when no adapter owns the connected local address, and the check below
            // then skips preselection.
            string cardName = string.Empty;
            try
            {
                // This connects out to learn which local address the OS routes internet traffic
                // through. The adapter that owns that address is preselected as the internet card.
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP))
                {
                    try
                    {
                        // Connect blocks the UI thread until it succeeds or fails. On success the
                        // OS has bound the socket to the local address of the route it chose.
                        socket.Connect("www.google.com", 80);
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // A failed connect is swallowed above; only this message reports it, and
                        // loading continues.
                        if (!socket.Connected)
                        {
                            CustomMessageBox.Show("You need an active internet connection to install ElriNia HotSpot!", FindForm());
                        }
                    }
                    // Null when the connect failed, so no adapter is preselected.
                    IPEndPoint localEndPoint = socket.LocalEndPoint as IPEndPoint;
                    foreach (NetworkInterface networkInterface in allNetworkInterfaces)
                    {
                        // Only adapters that are up and can send are offered; loopback and tunnel
                        // adapters are excluded. Both lists get the same set.
                        if (networkInterface.OperationalStatus == OperationalStatus.Up && !networkInterface.IsReceiveOnly && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                        {
                            // The adapter is listed before its addresses are read, so one whose
                            // GetIPProperties throws still appears, just unmatched.
                            adapters.Add(networkInterface);
                            try
                            {
                                foreach (UnicastIPAddressInformation address in networkInterface.GetIPProperties().UnicastAddresses)
                                {
                                    if (localEndPoint != null && localEndPoint.Address.Equals(address.Address))
                                    {
                                        cardName = networkInterface.Name;
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                    socket.Close();
                }
            }
            catch (Exception ex)
            {
                // Reached when the socket itself cannot be created. The adapters gathered so far
                // are still bound below.
                CustomMessageBox.Show(ex.Message, FindForm());
            }
            try
            {
                ChooseCardDrp.DisplayMember = "Name";
                // With ValueMember set to "Name", SelectedValue is the adapter name, which lets
                // the match found above select its entry.
                ChooseCardDrp.ValueMember = "Name";
                // Each list gets its own array. Two lists bound to one shared source would share a
                // CurrencyManager and move together, but separate arrays let them hold different
                // selections.
                ChooseCardDrp.DataSource = adapters.ToArray();
                if (cardName != string.Empty)
                {
                    // SelectedValue is matched against each item's Name because ValueMember is
                    // "Name".
                    ChooseCardDrp.SelectedValue = cardName;
                }
                ChooseLorsatroDrp.DisplayMember = "Name";
                ChooseLorsatroDrp.ValueMember = "Name";
                ChooseLorsatroDrp.DataSource = adapters.ToArray();
                // When the == check finds both lists on the same selection, the hotspot list moves
                // one item on if one exists. Example: three adapters with both lists at index 0
                // gives hotspot index 1; with one adapter the lists keep the same entry.
                if (ChooseCardDrp.SelectedValue == ChooseLorsatroDrp.SelectedValue && ChooseCardDrp.SelectedIndex != -1 && ChooseLorsatroDrp.Items.Count > ChooseLorsatroDrp.SelectedIndex + 1)
                {
                    ChooseLorsatroDrp.SelectedIndex++;
                }
                // The saved choice is selected once both lists hold the adapters.
                LoadValues();
            }
            catch (Exception ex)
            {
                CustomMessageBox.Show(ex.Message, FindForm());
            }
            return true;
        }

        /// <summary>
        /// Saved names override the preselection from LoadPage. A saved name that matches no listed
        /// adapter leaves that list as it was.
        /// </summary>
        private void LoadValues()
        {
            // A missing value reads as "False", so the preset mode is the default.
            ManualRdo.Checked = ((string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\DRALEVIO\\ElriNia\\LorsatroConfig", "Manual", "False") == "True");
            // Called directly because setting Checked to its current value raises no
            // CheckedChanged, so the radio handlers may not run here.
            SetNetworkDrps();
            // The empty default matches no adapter unless one has an empty Name.
            string lorsatroName = (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\DRALEVIO\\ElriNia\\LorsatroConfig", "LorsatroDrp", string.Empty);
            string cardName = (string)Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\DRALEVIO\\ElriNia\\LorsatroConfig", "CardDrp", string.Empty);
            foreach (NetworkInterface adapter in ChooseLorsatroDrp.Items)
            {
                if (adapter.Name == lorsatroName)
                {
                    ChooseLorsatroDrp.SelectedItem = adapter;
                }
            }
            foreach (NetworkInterface adapter in ChooseCardDrp.Items)
            {
                if (adapter.Name == cardName)
                {
                    ChooseCardDrp.SelectedItem = adapter;
                }
            }
        }

        /// <summary>
        /// Returns false; outside config-only mode nothing happens.
        /// </summary>
        public override bool CancelClicked()
        {
            if (base.mk_Wizard.SavedValues.ContainsKey("ConfigOnly"))
            {
                Application.Exit();
            }
			return false;
		}
		
		
        /// <summary>
        /// Each wrapper passes the adapter's Id to the native import. A null adapter throws here,
        /// and WorkingThreadProc catches that and reports it.
        /// </summary>
        private bool EnableICSSharing(NetworkInterface ak_Interface)
        {
            return EnableICSSharingExtern(ak_Interface.Id);
        }

        private bool EnableICSSharingIntern(NetworkInterface ak_Interface)
        {
            return EnableICSSharingIntern(ak_Interface.Id);
        }

        private bool EnableLorsatro(NetworkInterface ak_Interface)
        {
            return EnableLorsatroExtern(ak_Interface.Id);
        }

        /// <summary>
        /// Runs on a thread-pool thread with the two-item list built in NextClicked: index 0 is the
        /// hotspot adapter, index 1 the internet adapter.
        /// </summary>
        private void WorkingThreadProc(object ak_State)
        {
            List<NetworkInterface> adapters = ak_State as List<NetworkInterface>;
            try
            {
                // Each step has its own try, so later steps still run after an earlier one fails.
                if (!EnableLorsatro(adapters[0]))
                {
                    // A false return from the native call counts as failure without showing a
                    // message; only exceptions show one.
                    mb_Error = true;
                }
            }
            catch (Exception e)
            {
                CustomMessageBox.Show(string.Format("Error: {0} (EnableLorsatro)", e.Message));
                mb_Error = true;
            }
            try
            {
                // The hotspot adapter gets the internal side of sharing, and the internet adapter
                // gets the external side below.
                if (!EnableICSSharingIntern(adapters[0]))
                {
                    mb_Error = true;
                }
            }
            catch (Exception e)
            {
                CustomMessageBox.Show(string.Format("Error: {0} (EnableICSSharingIntern)", e.Message));
                mb_Error = true;
            }
            try
            {
                if (!EnableICSSharing(adapters[1]))
                {
                    mb_Error = true;
                }
            }
            catch (Exception e)
            {
                CustomMessageBox.Show(string.Format("Error: {0} (EnableICSSharing)", e.Message));
                mb_Error = true;
            }
            // Runs even when earlier steps failed. Its outcome never sets mb_Error, and it is not
            // inside a try.
            InstallRouting(adapters[0]);
            // Set last, so NextClicked's loop ends only after routing is installed.
            mb_Completed = true;
        }

        private void InstallRouting(NetworkInterface ak_Interface)
        {
            // Installs the netsh routing DHCP allocator before the interface is switched on below.
            ProcessStartInfo processStartInfo = new ProcessStartInfo("netsh.exe", "routing ip autodhcp install");
            processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            processStartInfo.CreateNoWindow = true;
            Process process = Process.Start(processStartInfo);
            process.WaitForExit(30000);
            process.Close();
            // Skipped when the hotspot list had no selection, so only the install command runs.
            if (ak_Interface != null)
            {
                // Quotes are removed so the name cannot end the quoted netsh argument early.
                processStartInfo = new ProcessStartInfo("netsh.exe", string.Format("set interface InterfaceName=\"{0}\" mode=enable", ak_Interface.Name.Replace("\"", string.Empty)));
                processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                processStartInfo.CreateNoWindow = true;
                process = Process.Start(processStartInfo);
                process.WaitForExit(30000);
                process.Close();
            }
        }

        /// <summary>
        /// Wired to Load by the designer but does nothing.
        /// </summary>
        private void WizardPage_HotspotConfig_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Switching between the radio buttons raises CheckedChanged on both, so SetNetworkDrps can
        /// run twice per switch; the result is the same either way.
        /// </summary>
        private void ManualRdo_CheckedChanged(object sender, EventArgs e)
        {
            SetNetworkDrps();
        }

        private void PreRdo_CheckedChanged(object sender, EventArgs e)
        {
            SetNetworkDrps();
        }

        private void SetNetworkDrps()
        {
            // The adapter lists can be changed only in preset mode with the change box ticked. The
            // box itself is usable only in preset mode, which is why its own handler checks only
            // its state.
            ChooseCardDrp.Enabled = (ChangChk.Checked && PreRdo.Checked);
            ChooseLorsatroDrp.Enabled = (ChangChk.Checked && PreRdo.Checked);
            ChangChk.Enabled = PreRdo.Checked;
        }

        private void ChangChk_CheckedChanged(object sender, EventArgs e)
        {
            ChooseCardDrp.Enabled = ChangChk.Checked;
            ChooseLorsatroDrp.Enabled = ChangChk.Checked;
        }

        /// <summary>
        /// Releases designer components before the base control disposes itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout. PreRdo.Checked is set before the CheckedChanged handlers are
        /// attached, so no handler runs during construction.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardPages.WizardPage_HotspotConfig));
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.ChooseCardDrp = new System.Windows.Forms.ComboBox();
            this.ChooseLorsatroDrp = new System.Windows.Forms.ComboBox();
            this.AnimWaitPic = new System.Windows.Forms.PictureBox();
            this.AnimWaitLbl = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.PreRdo = new System.Windows.Forms.RadioButton();
            this.ManualRdo = new System.Windows.Forms.RadioButton();
            this.ChangChk = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.AnimWaitPic)).BeginInit();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AccessibleDescription = null;
            this.label2.AccessibleName = null;
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Font = null;
            this.label2.Name = "label2";
            // 
            // label1
            // 
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Name = "label1";
            // 
            // ChooseCardDrp
            // 
            this.ChooseCardDrp.AccessibleDescription = null;
            this.ChooseCardDrp.AccessibleName = null;
            resources.ApplyResources(this.ChooseCardDrp, "ChooseCardDrp");
            this.ChooseCardDrp.BackgroundImage = null;
            this.ChooseCardDrp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ChooseCardDrp.Font = null;
            this.ChooseCardDrp.FormattingEnabled = true;
            this.ChooseCardDrp.Name = "ChooseCardDrp";
            // 
            // ChooseLorsatroDrp
            // 
            this.ChooseLorsatroDrp.AccessibleDescription = null;
            this.ChooseLorsatroDrp.AccessibleName = null;
            resources.ApplyResources(this.ChooseLorsatroDrp, "ChooseLorsatroDrp");
            this.ChooseLorsatroDrp.BackgroundImage = null;
            this.ChooseLorsatroDrp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ChooseLorsatroDrp.Font = null;
            this.ChooseLorsatroDrp.FormattingEnabled = true;
            this.ChooseLorsatroDrp.Name = "ChooseLorsatroDrp";
            // 
            // AnimWaitPic
            // 
            this.AnimWaitPic.AccessibleDescription = null;
            this.AnimWaitPic.AccessibleName = null;
            resources.ApplyResources(this.AnimWaitPic, "AnimWaitPic");
            this.AnimWaitPic.BackgroundImage = null;
            this.AnimWaitPic.Font = null;
            this.AnimWaitPic.Image = global::WizardPages.Properties.Resources.progress_ico;
            this.AnimWaitPic.ImageLocation = null;
            this.AnimWaitPic.Name = "AnimWaitPic";
            this.AnimWaitPic.TabStop = false;
            // 
            // AnimWaitLbl
            // 
            this.AnimWaitLbl.AccessibleDescription = null;
            this.AnimWaitLbl.AccessibleName = null;
            resources.ApplyResources(this.AnimWaitLbl, "AnimWaitLbl");
            this.AnimWaitLbl.BackColor = System.Drawing.Color.Transparent;
            this.AnimWaitLbl.Font = null;
            this.AnimWaitLbl.Name = "AnimWaitLbl";
            // 
            // label3
            // 
            this.label3.AccessibleDescription = null;
            this.label3.AccessibleName = null;
            resources.ApplyResources(this.label3, "label3");
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Font = null;
            this.label3.Name = "label3";
            // 
            // label4
            // 
            this.label4.AccessibleDescription = null;
            this.label4.AccessibleName = null;
            resources.ApplyResources(this.label4, "label4");
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Font = null;
            this.label4.Name = "label4";
            // 
            // label5
            // 
            this.label5.AccessibleDescription = null;
            this.label5.AccessibleName = null;
            resources.ApplyResources(this.label5, "label5");
            this.label5.BackColor = System.Drawing.Color.Transparent;
            this.label5.Font = null;
            this.label5.Name = "label5";
            // 
            // PreRdo
            // 
            this.PreRdo.AccessibleDescription = null;
            this.PreRdo.AccessibleName = null;
            resources.ApplyResources(this.PreRdo, "PreRdo");
            this.PreRdo.BackColor = System.Drawing.Color.Transparent;
            this.PreRdo.BackgroundImage = null;
            this.PreRdo.Checked = true;
            this.PreRdo.Font = null;
            this.PreRdo.Name = "PreRdo";
            this.PreRdo.TabStop = true;
            this.PreRdo.UseVisualStyleBackColor = false;
            this.PreRdo.CheckedChanged += new System.EventHandler(this.PreRdo_CheckedChanged);
            // 
            // ManualRdo
            // 
            this.ManualRdo.AccessibleDescription = null;
            this.ManualRdo.AccessibleName = null;
            resources.ApplyResources(this.ManualRdo, "ManualRdo");
            this.ManualRdo.BackColor = System.Drawing.Color.Transparent;
            this.ManualRdo.BackgroundImage = null;
            this.ManualRdo.Font = null;
            this.ManualRdo.Name = "ManualRdo";
            this.ManualRdo.TabStop = true;
            this.ManualRdo.UseVisualStyleBackColor = false;
            this.ManualRdo.CheckedChanged += new System.EventHandler(this.ManualRdo_CheckedChanged);
            // 
            // ChangChk
            // 
            this.ChangChk.AccessibleDescription = null;
            this.ChangChk.AccessibleName = null;
            resources.ApplyResources(this.ChangChk, "ChangChk");
            this.ChangChk.BackColor = System.Drawing.Color.Transparent;
            this.ChangChk.BackgroundImage = null;
            this.ChangChk.Font = null;
            this.ChangChk.Name = "ChangChk";
            this.ChangChk.UseVisualStyleBackColor = false;
            this.ChangChk.CheckedChanged += new System.EventHandler(this.ChangChk_CheckedChanged);
            // 
            // WizardPage_HotspotConfig
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::WizardPages.Properties.Resources.install_2_gfx;
            this.Controls.Add(this.ChangChk);
            this.Controls.Add(this.ManualRdo);
            this.Controls.Add(this.PreRdo);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.AnimWaitLbl);
            this.Controls.Add(this.AnimWaitPic);
            this.Controls.Add(this.ChooseLorsatroDrp);
            this.Controls.Add(this.ChooseCardDrp);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Font = null;
            this.Name = "WizardPage_HotspotConfig";
            this.Load += new System.EventHandler(this.WizardPage_HotspotConfig_Load);
            ((System.ComponentModel.ISupportInitialize)(this.AnimWaitPic)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
