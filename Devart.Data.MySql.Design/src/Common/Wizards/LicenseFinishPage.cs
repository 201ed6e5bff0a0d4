/*
 * Final page of a license wizard. It shows completion text, a note that the license file was
 * modified, and a "Rebuild Application" check box. On activation it disables Cancel, renames Next
 * to Finish and focuses it. On leaving, in either direction, it copies the check box state into
 * the wizard's BuildSolution flag. The owning wizard must be a LicenseWizard, or the cast in
 * OnDeactivate throws InvalidCastException.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Devart.Common.Design.WizardBase;

namespace Devart.Common.Wizards
{
	internal class LicenseFinishPage : StartEndPage
	{
		/// <summary>
		/// Internal rather than private, so other classes in the assembly can reach these labels.
		/// </summary>
		internal System.Windows.Forms.Label welcomeLabel;
		internal System.Windows.Forms.Label commentLabel;
		private System.Windows.Forms.Label lbFinish;
		private System.Windows.Forms.Label lbComment2;
		private System.Windows.Forms.CheckBox cbRebuild;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// pnPage is created by the base page and must exist before InitializeComponents adds
		/// controls to it.
		/// </summary>
		public LicenseFinishPage(Wizard wizard) : base(wizard)
		{
			this.InitializeComponents();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose (disposing);
		}

		private void InitializeComponents()
		{
            this.welcomeLabel = new System.Windows.Forms.Label();
            this.commentLabel = new System.Windows.Forms.Label();
            this.lbFinish = new System.Windows.Forms.Label();
            this.lbComment2 = new System.Windows.Forms.Label();
            this.cbRebuild = new System.Windows.Forms.CheckBox();
            // Layout stays suspended until all controls are configured, then resumes without an
            // immediate layout pass.
            this.pnPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnPage
            // 
            this.pnPage.Controls.Add(this.lbComment2);
            this.pnPage.Controls.Add(this.lbFinish);
            this.pnPage.Controls.Add(this.commentLabel);
            this.pnPage.Controls.Add(this.welcomeLabel);
            this.pnPage.Controls.Add(this.cbRebuild);
            // 
            // lbWelcome
            // 
            this.welcomeLabel.AutoSize = true;
            this.welcomeLabel.Font = new System.Drawing.Font("Verdana", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.welcomeLabel.Location = new System.Drawing.Point(184, 24);
            this.welcomeLabel.Name = "lbWelcome";
            this.welcomeLabel.Size = new System.Drawing.Size(274, 20);
            this.welcomeLabel.TabIndex = 6;
            this.welcomeLabel.Text = "Wizard finished successfully ";
            // 
            // lbComment
            // 
            this.commentLabel.AutoSize = true;
            this.commentLabel.Location = new System.Drawing.Point(184, 132);
            this.commentLabel.Name = "lbComment";
            this.commentLabel.Size = new System.Drawing.Size(223, 13);
            this.commentLabel.TabIndex = 8;
            this.commentLabel.Text = "License Wizard performed required actions.";
            // 
            // lbFinish
            // 
            this.lbFinish.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lbFinish.AutoSize = true;
            this.lbFinish.Location = new System.Drawing.Point(184, 288);
            this.lbFinish.Name = "lbFinish";
            this.lbFinish.Size = new System.Drawing.Size(170, 13);
            this.lbFinish.TabIndex = 9;
            this.lbFinish.Text = "Click \"Finish\" to close the wizard.";
            // 
            // lbComment2
            // 
            this.lbComment2.Location = new System.Drawing.Point(184, 157);
            this.lbComment2.Name = "lbComment2";
            this.lbComment2.Size = new System.Drawing.Size(288, 32);
            this.lbComment2.TabIndex = 10;
            this.lbComment2.Text = "License.licx file was modified. In order to check if license information is correct" +
                " please rebuild the application.";
            // 
            // cbRebuild
            // 
            this.cbRebuild.Location = new System.Drawing.Point(186, 200);
            this.cbRebuild.Name = "cbRebuild";
            this.cbRebuild.Size = new System.Drawing.Size(206, 24);
            this.cbRebuild.TabIndex = 5;
            this.cbRebuild.Text = "Rebuild Application";
            this.cbRebuild.CheckedChanged += new System.EventHandler(this.cbRebuild_CheckedChanged);
            // 
            // LicenseFinishPage
            // 
            this.Controls.Add(this.pnPage);
            this.Name = "LicenseFinishPage";
            this.pnPage.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		/// <summary>
		/// Runs for both directions, because forward is not checked, so the flag is written
		/// whenever the page is left.
		/// </summary>
		protected override bool OnDeactivate(bool forward) 
		{
			 ((LicenseWizard)Wizard).BuildSolution = this.cbRebuild.Checked;
			return base.OnDeactivate(forward);
		}

		protected override bool OnActivate(bool forward) 
		{
			// Cancel is disabled on this page, and Next becomes Finish and takes the focus.
			this.Wizard.ButtonCancel.Enabled = false;
			this.Wizard.ButtonNext.Text = "Finish";
			this.Wizard.ButtonNext.Select();
			return base.OnActivate(forward);
		}

		private void cbRebuild_CheckedChanged(object sender, System.EventArgs e)
		{	
		}
	}
}
