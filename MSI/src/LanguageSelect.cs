/*
 * Shows a modal dialog that lets the user pick the UI language before setup continues. The
 * constructor fills the drop-down with neutral cultures for which the given resource type has
 * resources. Show wraps creation and ShowDialog. OK sets the thread's UI culture, while any other
 * way of closing ends the thread's message loop.
 */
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
	public class LanguageSelect : Form
	{
		bool mb_OKButtonClosing = false;

		public LanguageSelect(Type ak_RessourceType)
		{
			this.InitializeComponent();

			ResourceManager rm = new ResourceManager(ak_RessourceType);

			CultureInfo[] cis = CultureInfo.GetCultures(CultureTypes.NeutralCultures);

			List<CultureInfo> lCIs = new List<CultureInfo>();

			// The neutral parent of LCID 1033 is always the first entry, whether or not the
			// resource lookup below finds it.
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
			// Preselection uses the parent of the formatting culture, e.g. de-DE gives de. If that
			// culture is not listed, nothing is selected and OK keeps the current UI culture.
			if (LanguageDrp.Items.Contains(Thread.CurrentThread.CurrentCulture.Parent))
			{
				LanguageDrp.SelectedItem = Thread.CurrentThread.CurrentCulture.Parent;
			}

			this.FormClosing += this.LanguageSelect_FormClosing;
		}

		void LanguageSelect_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The flag is set only by OK, so Cancel or the window's close box end the calling
			// thread's message loop instead of returning to the caller.
			if (!this.mb_OKButtonClosing)
			{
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

			this.mb_OKButtonClosing = true;

			this.Close();
		}

		void CancelBtn_Click(object sender, EventArgs e)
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
			this.LogoPic = new System.Windows.Forms.PictureBox();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.InfoLbl = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.LogoPic)).BeginInit();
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
			// LogoPic
			// 
			this.LogoPic.BackColor = System.Drawing.Color.Transparent;
			this.LogoPic.Image = global::MSI.Properties.Resources.tordarex_install_b;
			this.LogoPic.InitialImage = null;
			this.LogoPic.Location = new System.Drawing.Point(12, 12);
			this.LogoPic.Name = "LogoPic";
			this.LogoPic.Size = new System.Drawing.Size(48, 48);
			this.LogoPic.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.LogoPic.TabIndex = 2;
			this.LogoPic.TabStop = false;
			// 
			// CancelBtn
			// 
			this.CancelBtn.Location = new System.Drawing.Point(195, 71);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.Size = new System.Drawing.Size(96, 22);
			this.CancelBtn.TabIndex = 3;
			this.CancelBtn.Text = "Cancel";
			this.CancelBtn.UseVisualStyleBackColor = true;
			this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
			// 
			// InfoLbl
			// 
			this.InfoLbl.AutoSize = true;
			this.InfoLbl.BackColor = System.Drawing.Color.Transparent;
			this.InfoLbl.Location = new System.Drawing.Point(82, 12);
			this.InfoLbl.Name = "InfoLbl";
			this.InfoLbl.Size = new System.Drawing.Size(303, 13);
			this.InfoLbl.TabIndex = 4;
			this.InfoLbl.Text = "Select the language for this installation from the choices below.";
			// 
			// LanguageSelect
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = global::MSI.Properties.Resources.intall_dlg_gfx;
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.ClientSize = new System.Drawing.Size(394, 109);
			this.Controls.Add(this.InfoLbl);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.LogoPic);
			this.Controls.Add(this.LanguageDrp);
			this.Controls.Add(this.OKBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "LanguageSelect";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Choose Setup Language";
			((System.ComponentModel.ISupportInitialize)(this.LogoPic)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		IContainer components;

		Button OKBtn;
		ComboBox LanguageDrp;
		PictureBox LogoPic;
		Button CancelBtn;
		Label InfoLbl;
	}
}
