using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.IO;
using Devart.Common;
using Devart.Common.Design;

namespace Devart.Data.MySql.Design {
	internal class CertificateLocationForm : System.Windows.Forms.Form {
		private System.Windows.Forms.Label labelURL;
		private System.Windows.Forms.TextBox textBoxURL;
		private System.Windows.Forms.Button btBrowse;
		private System.Windows.Forms.Button btOk;
		private System.Windows.Forms.RadioButton rbResource;
		private System.Windows.Forms.RadioButton rbStorage;
		private System.Windows.Forms.RadioButton rbFile;
		private System.Windows.Forms.GroupBox groupBoxType;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
		private System.Windows.Forms.Button btCancel;
		private IDesignerHost designerHost;
		private string ResourcePath = string.Empty;
		private string StoragePath = string.Empty;

		public CertificateLocationForm(IDesignerHost host) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			designerHost = host;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.textBoxURL = new System.Windows.Forms.TextBox();
			this.btBrowse = new System.Windows.Forms.Button();
			this.btOk = new System.Windows.Forms.Button();
			this.labelURL = new System.Windows.Forms.Label();
			this.groupBoxType = new System.Windows.Forms.GroupBox();
			this.rbResource = new System.Windows.Forms.RadioButton();
			this.rbStorage = new System.Windows.Forms.RadioButton();
			this.rbFile = new System.Windows.Forms.RadioButton();
			this.btCancel = new System.Windows.Forms.Button();
			this.groupBoxType.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBoxURL
			// 
			this.textBoxURL.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right));
			this.textBoxURL.Location = new System.Drawing.Point(16, 152);
			this.textBoxURL.Name = "textBoxURL";
			this.textBoxURL.Size = new System.Drawing.Size(312, 20);
			this.textBoxURL.TabIndex = 1;
			this.textBoxURL.Text = "";
			// 
			// btBrowse
			// 
			this.btBrowse.Anchor = ((AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.btBrowse.Location = new System.Drawing.Point(256, 185);
			this.btBrowse.Name = "btBrowse";
			this.btBrowse.TabIndex = 4;
			this.btBrowse.Text = "Select ...";
			this.btBrowse.Click += new System.EventHandler(this.btBrowse_Click);
			// 
			// btOk
			// 
			this.btOk.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btOk.Location = new System.Drawing.Point(96, 185);
			this.btOk.Name = "btOk";
			this.btOk.TabIndex = 2;
			this.btOk.Text = "OK";
			this.btOk.Click += new System.EventHandler(this.btOk_Click);
			// 
			// labelURL
			// 
			this.labelURL.AutoSize = true;
			this.labelURL.Location = new System.Drawing.Point(16, 128);
			this.labelURL.Name = "labelURL";
			this.labelURL.Size = new System.Drawing.Size(50, 13);
			this.labelURL.TabIndex = 0;
			this.labelURL.Text = "Location:";
			// 
			// groupBoxType
			// 
			this.groupBoxType.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right));
			this.groupBoxType.Controls.AddRange(new System.Windows.Forms.Control[] {
															this.rbResource,
															this.rbStorage,
															this.rbFile});
			this.groupBoxType.Location = new System.Drawing.Point(16, 8);
			this.groupBoxType.Name = "groupBoxType";
			this.groupBoxType.Size = new System.Drawing.Size(312, 112);
			this.groupBoxType.TabIndex = 5;
			this.groupBoxType.TabStop = false;
			this.groupBoxType.Text = "Certificate type";
			// 
			// rbResource
			// 
			this.rbResource.Location = new System.Drawing.Point(16, 48);
			this.rbResource.Name = "rbResource";
			this.rbResource.Size = new System.Drawing.Size(104, 28);
			this.rbResource.TabIndex = 1;
			this.rbResource.Text = "Resource";
			this.rbResource.CheckedChanged += new System.EventHandler(this.rbResource_CheckedChanged);
			// 
			// rbStorage
			// 
			this.rbStorage.Location = new System.Drawing.Point(16, 80);
			this.rbStorage.Name = "rbStorage";
			this.rbStorage.Size = new System.Drawing.Size(104, 28);
			this.rbStorage.TabIndex = 2;
			this.rbStorage.Text = "Storage";
			this.rbStorage.CheckedChanged += new System.EventHandler(this.rbStorage_CheckedChanged);
			// 
			// rbFile
			// 
			this.rbFile.Checked = true;
			this.rbFile.Location = new System.Drawing.Point(16, 16);
			this.rbFile.Name = "rbFile";
			this.rbFile.Size = new System.Drawing.Size(104, 28);
			this.rbFile.TabIndex = 0;
			this.rbFile.TabStop = true;
			this.rbFile.Text = "File";
			this.rbFile.CheckedChanged += new System.EventHandler(this.rbFile_CheckedChanged);
			// 
			// btCancel
			// 
			this.btCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Location = new System.Drawing.Point(176, 185);
			this.btCancel.Name = "btCancel";
			this.btCancel.TabIndex = 3;
			this.btCancel.Text = "Cancel";
			// 
			// SelectCertificateForm
			// 
			this.AcceptButton = this.btOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btCancel;
			this.ClientSize = new System.Drawing.Size(344, 223);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
										  this.btCancel,
										  this.labelURL,
										  this.groupBoxType,
										  this.btOk,
										  this.btBrowse,
										  this.textBoxURL});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SshOptionURLForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select certificate";
			this.groupBoxType.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// File and resource modes browse for a PEM file. Storage mode opens SelectCertificateForm
		/// and preselects the storage named before the first dot of the current path, so "My.Cert"
		/// preselects "My" if the combo lists it.
		/// </summary>
		private void btBrowse_Click(object sender, System.EventArgs e) {
			if (rbFile.Checked || rbResource.Checked) {
				OpenFileDialog dialog = new OpenFileDialog();
				dialog.Filter = "PEM files (*.pem)|*.pem|All files (*.*)|*.*";
				dialog.FilterIndex = 0;
				if (dialog.ShowDialog()
					== DialogResult.OK) {
					CertificatePath = dialog.FileName;
					ResourcePath = dialog.FileName;
				}
			}
			else if (rbStorage.Checked) {
				SelectCertificateForm form = new SelectCertificateForm();
				int i = CertificatePath.IndexOf(".");
				if (i != -1) {
					string storage = CertificatePath.Substring(0, CertificatePath.IndexOf("."));
					if (storage != string.Empty &&
						form.comboBoxStorage.Items.IndexOf(storage) != -1)
						form.comboBoxStorage.SelectedItem = storage;
				}
				if (form.ShowDialog() == DialogResult.OK) {
					// The path is stored as the storage name, a dot, then the certificate.
					// StoragePath is read after the text box changes, so it keeps the new value.
					CertificatePath = form.Storage + "." + form.Certificate;
					StoragePath = textBoxURL.Text;
				}
			}
		}

		/// <summary>
		/// Falls back to the resource prefix when neither file nor storage is checked.
		/// </summary>
		private string Prefix {
			get {
				if (rbFile.Checked)
					return "file://";
				else if (rbStorage.Checked)
					return "storage://";
				else
					return "resource://";
			}
		}

		private string CertificatePath {
			get { return textBoxURL.Text; }
			set { textBoxURL.Text = value; }
		}

		internal string GetFullLocation() {
			return Prefix + CertificatePath;
		}

		internal void SetFullLocation(string value) {
			if (value.IndexOf("storage://") == 0)
				rbStorage.Checked = true;
			else if (value.IndexOf("resource://") == 0)
				rbResource.Checked = true;
			else
				rbFile.Checked = true;

			if (value.IndexOf(Prefix) == 0)
				CertificatePath = value.Remove(0, Prefix.Length);
			else
				CertificatePath = value;
		}

		internal enum CertificateType {
			File,
			Storage,
			Resource
		};

		#region Service Methods
		internal CertificateType GetCertificateType() {
			if (rbFile.Checked)
				return CertificateType.File;
			else if (rbStorage.Checked)
				return CertificateType.Storage;
			else
				return CertificateType.Resource;
		}

		private void AddCertificateToProject() {
			try {
				IIdeProject project = IdeFactory.CreateProject(designerHost);
				if (project == null)
					MessageBox.Show("Unable to add certificate file. No project selected.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				else {
					string dest_path = project.Path;
					string filename = Path.GetFileNameWithoutExtension(textBoxURL.Text);
					string extention = Path.GetExtension(textBoxURL.Text);
					string	dest_filename = filename;
					// Picks a free name in the project folder: if ca.pem exists, ca1.pem, ca2.pem
					// and so on are tried until one is missing. The project path and the file name
					// are joined directly, with no separator added.
					if (File.Exists(dest_path + filename + extention))
					{
						for(uint i = 1; ; i++)
							if (!File.Exists(dest_path + filename + i.ToString() + extention))
							{
								dest_filename = dest_path + filename + i.ToString() + extention;
								break;
							}
					}
					else 
						dest_filename = dest_path + dest_filename + extention;

					string src_filename = textBoxURL.Text;
					using (FileStream fs = new FileStream(src_filename, FileMode.Open))
						using (FileStream destfs = new FileStream(dest_filename, FileMode.Create))
					{
						byte[] data = new byte[fs.Length];
						// A short read raises an exception, which the catch below reports in a
						// message box.
						if (fs.Read(data, 0, data.Length) != data.Length)
							throw new Exception("Certificate file read failure.");
						destfs.Write(data, 0, data.Length);
					}
					IIdeProjectItem item = project.Items.AddFromFile(dest_filename);
					item.BuildAction = BuildAction.EmbeddedResource;
					// A renamed copy is the resource, so the location names it.
					if (dest_filename != dest_path + filename + extention)
						CertificatePath = dest_filename;
				}
			}
			catch (Exception exception) {
				MessageBox.Show(exception.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		#endregion Service Methods

		/// <summary>
		/// Runs as btOk closes the dialog with DialogResult.OK, so a failed copy is reported but
		/// does not keep the dialog open.
		/// </summary>
		private void btOk_Click(object sender, System.EventArgs e) {
			if (GetCertificateType() == CertificateType.Resource)
				AddCertificateToProject();
		}

		/// <summary>
		/// File and resource modes share ResourcePath, so a path entered in one mode shows up when
		/// switching to the other.
		/// </summary>
		private void rbFile_CheckedChanged(object sender, System.EventArgs e) {
			if (rbFile.Checked)
				textBoxURL.Text = ResourcePath;
			else
				ResourcePath = textBoxURL.Text;
		}

		private void rbResource_CheckedChanged(object sender, System.EventArgs e) {
			if (rbResource.Checked)
				textBoxURL.Text = ResourcePath;
			else
				ResourcePath = textBoxURL.Text;
		}

		private void rbStorage_CheckedChanged(object sender, System.EventArgs e) {
			if (rbStorage.Checked)
				textBoxURL.Text = StoragePath;
			else
				StoragePath = textBoxURL.Text;
		}
	}
}
