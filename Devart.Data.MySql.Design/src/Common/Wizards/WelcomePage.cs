/*
 * Builds the license wizard's opening page: a bold title, a one-line description and a "Click Next
 * to continue." prompt on the inherited page panel, with no navigation logic of its own.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Common.Design.WizardBase;

namespace Devart.Common.Wizards
{
	internal class WelcomePage : StartEndPage
	{
		internal System.Windows.Forms.Label welcomeLabel;
		private System.Windows.Forms.Label descriptionLabel;
		private System.Windows.Forms.Label continueLabel;
		private IContainer components;
		public WelcomePage(Wizard wizard) : base(wizard)
		{
			this.InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			welcomeLabel = new System.Windows.Forms.Label();
			descriptionLabel = new System.Windows.Forms.Label();
			continueLabel = new System.Windows.Forms.Label();
			pnPage.SuspendLayout();
			SuspendLayout();
			pnPage.Controls.AddRange(new Control[] {continueLabel, welcomeLabel, descriptionLabel});
			welcomeLabel.Font = new System.Drawing.Font("Verdana", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 204);
			welcomeLabel.Location = new System.Drawing.Point(184, 24);
			welcomeLabel.Name = "lbWelcome";
			welcomeLabel.Size = new System.Drawing.Size(288, 65);
			welcomeLabel.TabIndex = 5;
			welcomeLabel.Text = "Welcome to License Wizard";
			descriptionLabel.Location = new System.Drawing.Point(184, 98);
			descriptionLabel.Name = "lbDescription";
			descriptionLabel.Size = new System.Drawing.Size(288, 32);
			descriptionLabel.TabIndex = 6;
			descriptionLabel.Text = "This wizard will include license information into your project.";
			continueLabel.AutoSize = true;
			continueLabel.Font = new System.Drawing.Font("Tahoma", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 204);
			continueLabel.Location = new System.Drawing.Point(188, 288);
			continueLabel.Name = "label1";
			continueLabel.Size = new System.Drawing.Size(117, 14);
			continueLabel.TabIndex = 7;
			continueLabel.Text = "Click Next to continue.";
			Controls.AddRange(new Control[] {pnPage});
			Name = "LicenseWizWelcomePage";
			pnPage.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
