/*
 * Hosts the license wizard in a fixed-size dialog, placing the inherited Back, Next and Cancel
 * buttons along the bottom and loading the window icon from resources.
 */
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Devart.Common.Design.WizardBase;

namespace Devart.Common.Wizards
{
	public class LicenseWizardForm : WizardForm
	{
		private System.ComponentModel.IContainer components;

		public LicenseWizardForm()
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

		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(LicenseWizardForm));
			SuspendLayout();
			btBack.Location = new System.Drawing.Point(244, 330);
			btBack.Visible = true;
			btNext.Location = new System.Drawing.Point(323, 330);
			btNext.Visible = true;
			btCancel.Location = new System.Drawing.Point(408, 330);
			btCancel.Visible = true;
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			ClientSize = new System.Drawing.Size(490, 359);
			Controls.AddRange(new Control[] {btBack, btNext, btCancel});
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Icon = (Icon) resources.GetObject("$this.Icon");
			Name = "LicenseWizardForm";
			ResumeLayout(false);
		}
	}
}
