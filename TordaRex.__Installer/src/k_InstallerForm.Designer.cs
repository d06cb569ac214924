namespace TordaRex.__Installer
{
    partial class k_InstallerForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(k_InstallerForm));
            this.WizardContainer = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.CancelButton2 = new System.Windows.Forms.Button();
            this.NextButton = new System.Windows.Forms.Button();
            this.PrevButton = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // WizardContainer
            // 
            this.WizardContainer.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.WizardContainer, "WizardContainer");
            this.WizardContainer.Name = "WizardContainer";
            // 
            // panel1
            // 
            this.panel1.BackgroundImage = global::TordaRex.__Installer.Properties.Resources.install_bottom_gfx;
            this.panel1.Controls.Add(this.CancelButton2);
            this.panel1.Controls.Add(this.NextButton);
            this.panel1.Controls.Add(this.PrevButton);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // CancelButton2
            // 
            this.CancelButton2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.CancelButton2, "CancelButton2");
            this.CancelButton2.Name = "CancelButton2";
            this.CancelButton2.UseVisualStyleBackColor = true;
            this.CancelButton2.Click += new System.EventHandler(this.CancelButton2_Click);
            // 
            // NextButton
            // 
            resources.ApplyResources(this.NextButton, "NextButton");
            this.NextButton.Name = "NextButton";
            this.NextButton.UseVisualStyleBackColor = true;
            this.NextButton.Click += new System.EventHandler(this.NextButton_Click);
            // 
            // PrevButton
            // 
            resources.ApplyResources(this.PrevButton, "PrevButton");
            this.PrevButton.Name = "PrevButton";
            this.PrevButton.UseVisualStyleBackColor = true;
            this.PrevButton.Click += new System.EventHandler(this.PrevButton_Click);
            // 
            // k_InstallerForm
            // 
            this.AcceptButton = this.NextButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelButton2;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.WizardContainer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "k_InstallerForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.k_InstallerForm_FormClosing);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel WizardContainer;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button CancelButton2;
        private System.Windows.Forms.Button NextButton;
        private System.Windows.Forms.Button PrevButton;
    }
}
