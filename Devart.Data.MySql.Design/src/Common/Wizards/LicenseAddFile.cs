/*
 * Shows a small fixed dialog for one executable file name, typed or picked with a file browser,
 * and returns only the file name. The static method a creates, shows and disposes the form.
 * OnBrowseClick only fills the text box, and the OK and Cancel buttons close the dialog through
 * their DialogResult.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Devart.Common.Wizards
{
	/// <summary>
	/// Asks for the name of an executable allowed to use the class library.
	/// </summary>
	internal class LicenseAddFile : Form
	{
		private TextBox tbFileName;

		public LicenseAddFile()
		{
			Label lbFileName = new Label();
			lbFileName.Text = "Executable file name:";
			lbFileName.Location = new Point(12, 12);
			lbFileName.AutoSize = true;
			tbFileName = new TextBox();
			tbFileName.Location = new Point(12, 32);
			tbFileName.Size = new Size(240, 20);
			Button btBrowse = new Button();
			btBrowse.Text = "...";
			btBrowse.Location = new Point(258, 31);
			btBrowse.Size = new Size(30, 22);
			btBrowse.Click += new System.EventHandler(this.OnBrowseClick);
			Button btOK = new Button();
			btOK.Text = "OK";
			btOK.DialogResult = DialogResult.OK;
			btOK.Location = new Point(132, 66);
			Button btCancel = new Button();
			btCancel.Text = "Cancel";
			btCancel.DialogResult = DialogResult.Cancel;
			btCancel.Location = new Point(213, 66);
			Controls.AddRange(new Control[] {lbFileName, tbFileName, btBrowse, btOK, btCancel});
			AcceptButton = btOK;
			CancelButton = btCancel;
			ClientSize = new Size(300, 100);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Add Executable";
		}

		/// <summary>
		/// The file name without its folder, or null when cancelled or left empty.
		/// </summary>
		public static string a(IWin32Window owner)
		{
			using (LicenseAddFile form = new LicenseAddFile()) {
				// Whitespace-only input counts as empty, and the text is read here, before the
				// using block disposes the form.
				if (form.ShowDialog(owner) != DialogResult.OK || form.tbFileName.Text.Trim() == "")
					return null;
				// Any folder, typed or browsed, is dropped: "C:\Apps\tool.exe" gives "tool.exe".
				return Path.GetFileName(form.tbFileName.Text.Trim());
			}
		}

		private void OnBrowseClick(object sender, System.EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog()) {
				dialog.Filter = "Executable files (*.exe)|*.exe|All files (*.*)|*.*";
				// The full path goes into the box and a strips the folder later; cancelling the
				// browser leaves the text as it was.
				if (dialog.ShowDialog(this) == DialogResult.OK)
					tbFileName.Text = dialog.FileName;
			}
		}
	}
}
