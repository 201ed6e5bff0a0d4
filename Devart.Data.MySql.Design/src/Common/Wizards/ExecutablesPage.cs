/*
 * Shows the wizard page where the user lists the executable file names allowed to use the class
 * library. Add and Remove edit that list. When the user leaves the page going forward, the list is
 * copied into the wizard's LicenseEntries. If the following page is LicenseFinishPage, the Next
 * button reads "Execute" while this page is shown, and moving forward saves the license files.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Common.Design.WizardBase;

namespace Devart.Common.Wizards
{
	internal class ExecutablesPage : InteriorPage
	{
		private IContainer components;
		private PictureBox pictureBox;
		private System.Windows.Forms.Button removeButton;
		private System.Windows.Forms.Button addButton;
		public System.Windows.Forms.ListBox executablesList;
		public System.Windows.Forms.Label descriptionLabel;
		private string fileName;

		public ExecutablesPage(Wizard wizard) : base(wizard)
		{
			this.fileName = "";
			this.InitializeComponent();
			// The subtitle set in InitializeComponent holds a {0} placeholder, so this must run
			// after that call to fill in the provider name.
			lbHeaderSubtitle.Text = string.Format(lbHeaderSubtitle.Text, ((LicenseWizard) base.Wizard).ProviderName);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		protected override bool OnDeactivate(bool forward)
		{
			if (forward)
			{
				LicenseWizard licenseWizard = (LicenseWizard) base.Wizard;
				// Clearing first makes LicenseEntries match the list exactly, even after repeated
				// forward passes.
				licenseWizard.LicenseEntries.Clear();
				for (int i = 0; i < executablesList.Items.Count; i++)
				{
					licenseWizard.LicenseEntries.Add(executablesList.Items[i]);
				}
			}
			// SaveLicenseFiles runs only after LicenseEntries has been refreshed above. Going back
			// restores the "Next >" text that OnActivate replaced.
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
			pictureBox = new PictureBox();
			removeButton = new System.Windows.Forms.Button();
			addButton = new System.Windows.Forms.Button();
			executablesList = new System.Windows.Forms.ListBox();
			descriptionLabel = new System.Windows.Forms.Label();
			pnHeader.SuspendLayout();
			pnPage.SuspendLayout();
			SuspendLayout();
			pnHeader.Controls.AddRange(new Control[] {pictureBox});
			pnPage.Controls.AddRange(new Control[] {removeButton, addButton, executablesList, descriptionLabel});
			lbHeaderTitle.Size = new System.Drawing.Size(376, 14);
			lbHeaderTitle.Text = "Specify which executables are allowed to use the class library";
			lbHeaderSubtitle.Text = "Specify the names of executable files which can use the class library. These applications can have no {0} license information inside.";
			pictureBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			pictureBox.Location = new System.Drawing.Point(404, 3);
			pictureBox.Name = "pictureBox1";
			pictureBox.TabIndex = 3;
			pictureBox.TabStop = false;
			removeButton.Location = new System.Drawing.Point(280, 88);
			removeButton.Name = "button5";
			removeButton.TabIndex = 16;
			removeButton.Text = "Remove";
			removeButton.Click += new System.EventHandler(this.OnRemoveClick);
			addButton.Location = new System.Drawing.Point(280, 56);
			addButton.Name = "button4";
			addButton.TabIndex = 15;
			addButton.Text = "Add";
			addButton.Click += new System.EventHandler(this.OnAddClick);
			executablesList.Items.AddRange(new object[] {"hdhdhd.exe"});
			executablesList.Location = new System.Drawing.Point(56, 56);
			executablesList.Name = "listLicensesConfigAdded";
			executablesList.Size = new System.Drawing.Size(220, 160);
			executablesList.TabIndex = 14;
			descriptionLabel.AutoSize = true;
			descriptionLabel.Location = new System.Drawing.Point(32, 32);
			descriptionLabel.Name = "lbLicensesConfigAdded";
			descriptionLabel.Size = new System.Drawing.Size(320, 13);
			descriptionLabel.TabIndex = 11;
			descriptionLabel.Text = "The library can be used with the following executables: ";
			Controls.AddRange(new Control[] {pnPage, pnHeader});
			Name = "LicenseWizStep2Page";
			pnHeader.ResumeLayout(false);
			pnPage.ResumeLayout(false);
			ResumeLayout(false);
		}

		protected override bool OnActivate(bool forward)
		{
			if (base.Wizard.Next(this).GetType() == typeof(LicenseFinishPage))
			{
				base.Wizard.ButtonNext.Text = "Execute";
			}
			return base.OnActivate(forward);
		}

		private void OnAddClick(object sender, System.EventArgs e)
		{
			// A null result adds nothing.
			string name = LicenseAddFile.a(this);
			if (name != null)
			{
				// A name already in the list is rejected with an error box instead of being added
				// twice.
				if (executablesList.Items.IndexOf(name) >= 0)
				{
					MessageBox.Show("File name already in the list", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}
				executablesList.Items.Add(name);
			}
		}

		private void OnRemoveClick(object sender, System.EventArgs e)
		{
			// SelectedIndex is -1 when nothing is selected, and this guard keeps RemoveAt from
			// throwing.
			if (executablesList.SelectedIndex >= 0)
			{
				executablesList.Items.RemoveAt(executablesList.SelectedIndex);
			}
		}

		/// <summary>
		/// ToString joins the two parts with a dot, so Namespace "A.B" and TypeName "C" give
		/// "A.B.C". A null or empty namespace yields just the type name.
		/// </summary>
		private struct QualifiedTypeName
		{
			public string Namespace;
			public string TypeName;
			public override string ToString()
			{
				if (Namespace == null || Namespace == "")
				{
					return this.TypeName;
				}
				return Namespace + "." + this.TypeName;
			}
		}
	}
}
