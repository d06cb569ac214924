using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using MSI.Properties;
using MSI.Resources;

namespace MSI
{
	/// <summary>
	/// Lets the user pick the UI culture for the setup; closing it any way other than OK ends this
	/// thread's message loop.
	/// </summary>
	public class LanguageSelect : Form
	{
		bool mb_OKButtonClosing = false;

		public LanguageSelect(Type ak_RessourceType)
		{
			this.InitializeComponent();

			ResourceManager rm = new ResourceManager(ak_RessourceType);

			CultureInfo[] cis = CultureInfo.GetCultures(CultureTypes.NeutralCultures);

			List<CultureInfo> lCIs = new List<CultureInfo>();

			// The neutral English culture is always listed first, whether or not resources are
			// found for it.
			lCIs.Add(CultureInfo.GetCultureInfo(1033).Parent);
			
			foreach (CultureInfo ci in cis)
			{
				// If -no- resources of this `CultureInfo` are found, `GetResourceSet()` will return null
				if ((rm.GetResourceSet(ci, true, false) != null) && (ci.LCID != 127) /* "I." = "Invariant Language (Invariant Country)" */)
				{
					lCIs.Add(ci);
				}
			}

			LanguageDrp.Items.AddRange(lCIs.ToArray());
			// Preselects only when the current culture's neutral parent is offered; otherwise
			// nothing is selected.
			if (LanguageDrp.Items.Contains(Thread.CurrentThread.CurrentCulture.Parent))
			{
				LanguageDrp.SelectedItem = Thread.CurrentThread.CurrentCulture.Parent;
			}

			this.FormClosing += this.LanguageSelect_FormClosing;
		}

		void LanguageSelect_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (!this.mb_OKButtonClosing)
			{
				// Cancel or the window's close box ends this thread's message loop, which aborts
				// the setup.
				Application.ExitThread();
			}
		}

		public static void Show(Type ak_RessourceType)
		{
			using (LanguageSelect ls = new LanguageSelect(ak_RessourceType))
				ls.ShowDialog();
		}

		void OKBtn_Click(object sender, EventArgs e)
		{
			// Only the calling thread's UI culture changes; resources looked up afterwards on this
			// thread use it. With nothing chosen it stays as it is.
			Thread.CurrentThread.CurrentUICulture = this.LanguageDrp.SelectedItem as CultureInfo ?? Thread.CurrentThread.CurrentUICulture;

			// Must be set before Close, because Close raises FormClosing before it returns.
			this.mb_OKButtonClosing = true;

			this.Close();
		}

		void button1_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Bereinigen aller verwendeten Ressourcen.
		/// </summary>
		/// <param name="disposing">True wenn verwaltete Ressourcen gelöscht werden sollen.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Vom Windows Form-Designer generierter Code

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
		    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LanguageSelect));
			this.OKBtn = new System.Windows.Forms.Button();
			this.LanguageDrp = new System.Windows.Forms.ComboBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.button1 = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// OKBtn
			// 
			this.OKBtn.Location = new System.Drawing.Point(105, 71);
			this.OKBtn.Name = "OKBtn";
			this.OKBtn.Size = new System.Drawing.Size(84, 22);
			this.OKBtn.TabIndex = 0;
			this.OKBtn.Text = "OK";
			this.OKBtn.UseVisualStyleBackColor = true;
			this.OKBtn.Click += new System.EventHandler(this.OKBtn_Click);
			// 
			// LanguageDrp
			// 
			this.LanguageDrp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.LanguageDrp.FormattingEnabled = true;
			this.LanguageDrp.Location = new System.Drawing.Point(85, 39);
			this.LanguageDrp.Name = "LanguageDrp";
			this.LanguageDrp.Size = new System.Drawing.Size(259, 21);
			this.LanguageDrp.TabIndex = 1;
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox1.Image = global::MSI.Properties.Resources.tordarex_install_b;
			this.pictureBox1.InitialImage = null;
			this.pictureBox1.Location = new System.Drawing.Point(12, 12);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(48, 48);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 2;
			this.pictureBox1.TabStop = false;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(195, 71);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(96, 22);
			this.button1.TabIndex = 3;
			this.button1.Text = "Cancel";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Location = new System.Drawing.Point(82, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(303, 13);
			this.label1.TabIndex = 4;
			this.label1.Text = "Select the language for this installation from the choices below.";
			// 
			// LanguageSelect
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = global::MSI.Properties.Resources.intall_dlg_gfx;
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.ClientSize = new System.Drawing.Size(394, 109);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.LanguageDrp);
			this.Controls.Add(this.OKBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "LanguageSelect";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Choose Setup Language";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		IContainer components;

		Button OKBtn;
		ComboBox LanguageDrp;
		PictureBox pictureBox1;
		Button button1;
		Label label1;
	}
}
