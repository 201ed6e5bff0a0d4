/*
 * A modal dialog lists the StoreName stores of the current user and, for the chosen store, the
 * simple names of its certificates. Picking a store raises OnStorageChanged, which reloads the
 * list. The caller reads Storage and Certificate after the dialog closes with OK.
 */
using System;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace Devart.Data.MySql.Design
{
	/// <summary>
	/// Picks a certificate of the current user's certificate stores by its simple name.
	/// </summary>
	internal class SelectCertificateForm : Form
	{
		internal ComboBox comboBoxStorage;
		internal ListBox listBoxCertificates;

		public SelectCertificateForm()
		{
			comboBoxStorage = new ComboBox();
			comboBoxStorage.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxStorage.Bounds = new Rectangle(12, 12, 300, 21);
			comboBoxStorage.Items.AddRange(Enum.GetNames(typeof(StoreName)));
			comboBoxStorage.SelectedIndexChanged += new EventHandler(OnStorageChanged);
			listBoxCertificates = new ListBox();
			listBoxCertificates.Bounds = new Rectangle(12, 42, 300, 150);
			Button btOk = new Button();
			btOk.Text = "OK";
			btOk.DialogResult = DialogResult.OK;
			btOk.Location = new Point(156, 202);
			Button btCancel = new Button();
			btCancel.Text = "Cancel";
			btCancel.DialogResult = DialogResult.Cancel;
			btCancel.Location = new Point(237, 202);
			Controls.AddRange(new Control[] { comboBoxStorage, listBoxCertificates, btOk, btCancel });
			AcceptButton = btOk;
			CancelButton = btCancel;
			ClientSize = new Size(324, 236);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Select certificate";
			// Set after the handler is attached, so the list is already filled from the My store
			// when the form opens.
			comboBoxStorage.SelectedItem = StoreName.My.ToString();
		}

		public string Storage
		{
			get { return (string)comboBoxStorage.SelectedItem; }
		}

		public string Certificate
		{
			// Gives only the displayed simple name, or null when no entry is selected.
			get { return (string)listBoxCertificates.SelectedItem; }
		}

		void OnStorageChanged(object sender, EventArgs e)
		{
			// Cleared first so that names from the previous store are not kept.
			listBoxCertificates.Items.Clear();
			X509Store store = new X509Store((StoreName)Enum.Parse(typeof(StoreName), Storage), StoreLocation.CurrentUser);
			try {
				// OpenExistingOnly keeps a missing store from being created. Opening it then
				// throws CryptographicException, which is caught below and leaves the list empty.
				store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
				foreach (X509Certificate2 certificate in store.Certificates)
					listBoxCertificates.Items.Add(certificate.GetNameInfo(X509NameType.SimpleName, false));
			} catch (System.Security.Cryptography.CryptographicException) {
				// A store that does not exist lists no certificates.
			} finally {
				store.Close();
			}
		}
	}
}
