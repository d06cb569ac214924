/*
 * Shows a branded modal dialog with a message, a title, one picture picked by the icon value and
 * either an OK button or Yes and No buttons, and returns the button the user clicked. The static
 * Show overloads fill in defaults and chain to the six-argument overload. That overload builds a
 * fresh form, sets its content and, if given a form, attaches it as owner and centers it. It then
 * blocks in ShowDialog and disposes the form afterwards. The button handlers set DialogResult and
 * close, and the help button hands the stored link to Process.Start.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using MSI.Resources;

namespace MSI
{
    /// <summary>
    /// Branded replacement for MessageBox. Each Show overload builds a new instance and shows it
    /// modally.
    /// </summary>
    public class CustomMessageBox : Form
    {
        private IContainer components;

        private PictureBox WarnPic;
        private PictureBox InfoPic;
        private PictureBox QuestPic;
        private Label MessageText;
        private Button OkBtn;
        private Button YesBtn;
        private Button NoBtn;
        private Button HelpBtn;
        private PictureBox AntivirPic;

        /// <summary>
        /// Backing field that HelpBtn_Click reads directly, bypassing the property.
        /// </summary>
        private string ms_HelpLink;
        private string HelpLink
        {
            get 
            { 
                return ms_HelpLink; 
            }
            set
            {
                ms_HelpLink = value;

                // Only the empty string hides the help button; any other value, null included,
                // shows it.
                HelpBtn.Visible = ms_HelpLink != string.Empty;
            }
        }

        /// <summary>
        /// InitializeComponent must run first, because the HelpLink setter touches HelpBtn, which
        /// is null until then.
        /// </summary>
        public CustomMessageBox()
        {
            InitializeComponent();

            // Starts with the help button hidden.
            HelpLink = string.Empty;
        }

        /// <summary>
        /// Defaults are the Language.Error title, an OK button and the exclamation picture.
        /// </summary>
        public static DialogResult Show(string as_text, Form ak_Form)
        {
            return Show(as_text, Language.Error, MessageBoxButtons.OK, CustomMessageBoxIcon.Exclamation, string.Empty, ak_Form);
        }

        /// <summary>
        /// Without an owner the dialog is not centered on any form.
        /// </summary>
        public static DialogResult Show(string as_text)
        {
            return Show(as_text, Language.Error, MessageBoxButtons.OK, CustomMessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// An empty help link keeps the help button hidden.
        /// </summary>
        public static DialogResult Show(string as_Text, string as_Title, MessageBoxButtons ak_Buttons, CustomMessageBoxIcon ak_Icon)
        {
            return Show(as_Text, as_Title, ak_Buttons, ak_Icon, string.Empty);
        }

        public static DialogResult Show(string as_Text, string as_Title, MessageBoxButtons ak_Buttons, CustomMessageBoxIcon ak_Icon, Form ak_Form)
        {
            return Show(as_Text, as_Title, ak_Buttons, ak_Icon, string.Empty, ak_Form);
        }

        /// <summary>
        /// A null owner skips the owner and centering step in the final overload.
        /// </summary>
        public static DialogResult Show(string as_Text, string as_Title, MessageBoxButtons ak_Buttons, CustomMessageBoxIcon ak_Icon, string as_HelpLink)
        {
            return Show(as_Text, as_Title, ak_Buttons, ak_Icon, as_HelpLink, null);
        }
        /// <summary>
        /// All other overloads end here.
        /// </summary>
        public static DialogResult Show(string as_Text, string as_Title, MessageBoxButtons ak_Buttons, CustomMessageBoxIcon ak_Icon, string as_HelpLink, Form ak_Form)
        {
            // Each call makes a new form, so no text, picture or button state carries over between
            // calls.
            CustomMessageBox lk_MessageBox = new CustomMessageBox();
            lk_MessageBox.HelpLink = as_HelpLink;

            lk_MessageBox.Text = as_Title;
            lk_MessageBox.MessageText.Text = as_Text;

            // Exactly one picture shows per icon value. Error shares the warning picture, and any
            // other value shows none.
            lk_MessageBox.QuestPic.Visible = ak_Icon == CustomMessageBoxIcon.Question;
            lk_MessageBox.InfoPic.Visible = ak_Icon == CustomMessageBoxIcon.Information;
            lk_MessageBox.WarnPic.Visible = ak_Icon == CustomMessageBoxIcon.Exclamation || ak_Icon == CustomMessageBoxIcon.Error;
            lk_MessageBox.AntivirPic.Visible = ak_Icon == CustomMessageBoxIcon.Antivirus;

            // Only OK and YesNo are mapped. Any other MessageBoxButtons value leaves all three
            // buttons hidden.
            lk_MessageBox.OkBtn.Visible = ak_Buttons == MessageBoxButtons.OK;
            lk_MessageBox.YesBtn.Visible = ak_Buttons == MessageBoxButtons.YesNo;
            lk_MessageBox.NoBtn.Visible = ak_Buttons == MessageBoxButtons.YesNo;

            // Centering needs an owner, so without a form the default start position applies.
            if (ak_Form != null)
            {
                // An owned form also stays above its owner while shown.
                lk_MessageBox.Owner = ak_Form;
                lk_MessageBox.CenterToParent();
            }

            // Blocks until a button handler sets DialogResult.
            try { return lk_MessageBox.ShowDialog(); }
            finally { lk_MessageBox.Dispose(); }
        }

        private void CustomMessageBox_Load(object sender, EventArgs e)
        {
        }

        private void OkBtn_Click(object sender, EventArgs e)
        {
            // This value is what ShowDialog returns to the caller of Show.
            DialogResult = DialogResult.OK;

            // Setting DialogResult on a modal form already ends ShowDialog, so Close does not
            // change the returned value.
            Close();
        }
        private void NoBtn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.No;

            Close();
        }
        private void YesBtn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Yes;

            Close();
        }
        private void HelpBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // The link goes to the shell, so a URL opens in the default browser. Any failure
                // is swallowed and the click does nothing.
                Process.Start(ms_HelpLink);
            }
            catch { }
        }

        /// <summary>
        /// Show's finally block calls this through Dispose() once ShowDialog returns.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds designer-created items and may be null.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates each control, then loads its layout and text from this form's resource file
        /// through ApplyResources, keyed by the control name. It sets the pictures from project
        /// resources and wires the click and load handlers. BeginInit and SuspendLayout defer
        /// layout until the matching EndInit and ResumeLayout calls at the end. ControlBox false
        /// removes the title bar's close button, and a FixedDialog border with no maximize or
        /// minimize box keeps the size fixed.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager lk_Resources = new ComponentResourceManager(typeof(CustomMessageBox));
            WarnPic = new PictureBox();
            InfoPic = new PictureBox();
            QuestPic = new PictureBox();
            MessageText = new Label();
            OkBtn = new Button();
            YesBtn = new Button();
            NoBtn = new Button();
            HelpBtn = new Button();
            AntivirPic = new PictureBox();
            ((ISupportInitialize)WarnPic).BeginInit();
            ((ISupportInitialize)InfoPic).BeginInit();
            ((ISupportInitialize)QuestPic).BeginInit();
            ((ISupportInitialize)AntivirPic).BeginInit();
            SuspendLayout();

            lk_Resources.ApplyResources(WarnPic, "WarnPic");
            WarnPic.BackColor = Color.Transparent;
            WarnPic.Image = MSI.Properties.Resources.warning_ico;
            WarnPic.Name = "WarnPic";
            WarnPic.TabStop = false;

            lk_Resources.ApplyResources(InfoPic, "InfoPic");
            InfoPic.BackColor = Color.Transparent;
            InfoPic.Image = MSI.Properties.Resources.info_ico;
            InfoPic.Name = "InfoPic";
            InfoPic.TabStop = false;

            lk_Resources.ApplyResources(QuestPic, "QuestPic");
            QuestPic.BackColor = Color.Transparent;
            QuestPic.Image = MSI.Properties.Resources.question_ico;
            QuestPic.Name = "QuestPic";
            QuestPic.TabStop = false;

            lk_Resources.ApplyResources(MessageText, "MessageText");
            MessageText.BackColor = Color.Transparent;
            MessageText.Name = "MessageText";

            lk_Resources.ApplyResources(OkBtn, "OkBtn");
            OkBtn.Name = "OkBtn";
            OkBtn.UseVisualStyleBackColor = true;
            OkBtn.Click += new EventHandler(OkBtn_Click);

            lk_Resources.ApplyResources(YesBtn, "YesBtn");
            YesBtn.BackColor = SystemColors.Control;
            YesBtn.Name = "YesBtn";
            YesBtn.UseVisualStyleBackColor = true;
            YesBtn.Click += new EventHandler(YesBtn_Click);

            lk_Resources.ApplyResources(NoBtn, "NoBtn");
            NoBtn.BackColor = SystemColors.Control;
            NoBtn.Name = "NoBtn";
            NoBtn.UseVisualStyleBackColor = true;
            NoBtn.Click += new EventHandler(NoBtn_Click);

            lk_Resources.ApplyResources(HelpBtn, "HelpBtn");
            HelpBtn.BackColor = SystemColors.Control;
            HelpBtn.Name = "HelpBtn";
            HelpBtn.UseVisualStyleBackColor = true;
            HelpBtn.Click += new EventHandler(HelpBtn_Click);

            lk_Resources.ApplyResources(AntivirPic, "AntivirPic");
            AntivirPic.BackColor = Color.Transparent;
            AntivirPic.Image = MSI.Properties.Resources.antivir_ico;
            AntivirPic.Name = "AntivirPic";
            AntivirPic.TabStop = false;

            lk_Resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.DimGray;
            BackgroundImage = MSI.Properties.Resources.intall_dlg_gfx;
            ControlBox = false;
            Controls.Add(HelpBtn);
            Controls.Add(NoBtn);
            Controls.Add(YesBtn);
            Controls.Add(OkBtn);
            Controls.Add(MessageText);
            Controls.Add(QuestPic);
            Controls.Add(InfoPic);
            Controls.Add(WarnPic);
            Controls.Add(AntivirPic);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CustomMessageBox";
            ShowIcon = false;
            ShowInTaskbar = false;
            Load += new EventHandler(CustomMessageBox_Load);
            ((ISupportInitialize)WarnPic).EndInit();
            ((ISupportInitialize)InfoPic).EndInit();
            ((ISupportInitialize)QuestPic).EndInit();
            ((ISupportInitialize)AntivirPic).EndInit();
            ResumeLayout(false);
        }
    }
}
