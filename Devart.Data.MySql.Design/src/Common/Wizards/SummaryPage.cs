/*
 * Shows a read-only text summary of what the license wizard is about to write, built when the page
 * is entered going forward. It describes the licenses.licx change and, for some action codes, the
 * executables written to licenses.config. When the finish page follows, Next reads "Execute" and
 * moving forward saves the files.
 */
using System.ComponentModel;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System;
using Devart.Common.Design.WizardBase;

namespace Devart.Common.Wizards
{
	internal class SummaryPage : InteriorPage
	{
		private System.Windows.Forms.PictureBox pictureBox;
		private bool initialized;
		private System.Windows.Forms.TextBox summaryTextBox;
		private IContainer components;
		public SummaryPage(Wizard wizard) : base(wizard)
		{
			this.InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		protected override bool OnActivate(bool forward)
		{
			if (base.Wizard.Next(this).GetType() == typeof(LicenseFinishPage))
			{
				base.Wizard.ButtonNext.Text = "Execute";
			}
			// The text is rebuilt only on forward entry, so returning with Back keeps the earlier
			// summary.
			if (forward)
			{
				System.Text.StringBuilder summary = new System.Text.StringBuilder();
				string licxPath = ((LicenseWizard) base.Wizard).DocumentName;
				// A null or missing path gives "create new ... in directory" wording here. An
				// existing file instead gets a "to file:" line after the type below.
				if (licxPath == null || !File.Exists(licxPath))
				{
					summary.Append("Create new licenses.licx in directory\r\n    ");
					summary.Append(licxPath);
					summary.Append("\r\n");
					summary.Append("\r\n");
				}
				Type licensedType = ((LicenseWizard) base.Wizard).LicensedType;
				summary.Append(string.Format("Add {0} license information to licenses.licx\r\n    ", ((LicenseWizard) base.Wizard).ProviderName));
				// The entry reads as the type's full name, a comma, then its assembly's full name.
				summary.Append(licensedType.FullName);
				summary.Append(", ");
				summary.Append(licensedType.Assembly.FullName);
				summary.Append("\r\n");
				if (licxPath != null && File.Exists(licxPath))
				{
					summary.Append("to file:\r\n    ");
					summary.Append(licxPath);
					summary.Append("\r\n");
				}
				summary.Append("\r\n");
				// The licenses.config section appears only for action codes 2 or 3, and only when
				// at least one executable entry exists.
				if (((LicenseWizard) base.Wizard).ActionCode == 2 || ((LicenseWizard) base.Wizard).ActionCode == 3)
				{
					System.Collections.ArrayList entries = ((LicenseWizard) base.Wizard).LicenseEntries;
					if (entries.Count > 0)
					{
						string configPath = ((LicenseWizard) base.Wizard).LicensesConfigPath;
						// This uses the same create-versus-existing split as the licx section
						// above.
						if (configPath == null || !File.Exists(configPath))
						{
							summary.Append("Create new licenses.config in directory\r\n    ");
							summary.Append(configPath);
							summary.Append("\r\n");
							summary.Append("\r\n");
						}
						summary.Append("Add permission to use the class library with the following executable files:\r\n");
						for (int l = 0; l < entries.Count; l++)
						{
							summary.Append("    ");
							summary.Append(entries[l].ToString());
							summary.Append("\r\n");
						}
						if (configPath != null && File.Exists(configPath))
						{
							summary.Append("to file:\r\n    ");
							summary.Append(configPath);
							summary.Append("\r\n");
						}
						summary.Append("\r\n");
					}
				}
				this.summaryTextBox.Text = summary.ToString();
			}
			return base.OnActivate(forward);
		}

		protected override bool OnDeactivate(bool forward)
		{
			// This matches ExecutablesPage: Back restores "Next >", and forward triggers
			// SaveLicenseFiles.
			if (base.Wizard.Next(this).GetType() == typeof(LicenseFinishPage))
			{
				if (!forward)
				{
					base.Wizard.ButtonNext.Text = "Next >";
				}
				else
				{
					((LicenseWizard) base.Wizard).SaveLicenseFiles();
				}
			}
			return base.OnDeactivate(forward);
		}

		private void InitializeComponent()
		{
			pictureBox = new System.Windows.Forms.PictureBox();
			summaryTextBox = new System.Windows.Forms.TextBox();
			pnHeader.SuspendLayout();
			pnPage.SuspendLayout();
			SuspendLayout();
			pnHeader.Controls.AddRange(new Control[] {pictureBox});
			pnPage.Controls.AddRange(new Control[] {summaryTextBox});
			lbHeaderTitle.Size = new System.Drawing.Size(442, 14);
			lbHeaderTitle.Text = "The wizard has all needed information to create license resource for the project";
			lbHeaderSubtitle.Text = "Please look at the summary information and confirm creating license files";
			pictureBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			pictureBox.Location = new System.Drawing.Point(403, 3);
			pictureBox.Name = "pictureBox1";
			pictureBox.TabIndex = 3;
			pictureBox.TabStop = false;
			summaryTextBox.Location = new System.Drawing.Point(24, 16);
			summaryTextBox.Multiline = true;
			summaryTextBox.Name = "textBoxSummary";
			summaryTextBox.ReadOnly = true;
			summaryTextBox.Size = new System.Drawing.Size(440, 208);
			summaryTextBox.TabIndex = 16;
			summaryTextBox.Text = "textBox1";
			Controls.AddRange(new Control[] {pnPage, pnHeader});
			Name = "LicenseWizStep1Page";
			pnHeader.ResumeLayout(false);
			pnPage.ResumeLayout(false);
			ResumeLayout(false);
		}

		private Devart.Common.Design.WizardBase.DesignWizard GetDesignWizard()
		{
			// The cast throws InvalidCastException if the wizard is not a DesignWizard.
			return (Devart.Common.Design.WizardBase.DesignWizard) this.Wizard;
		}
	}
}
