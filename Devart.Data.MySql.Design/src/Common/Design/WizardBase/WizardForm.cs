using System.Windows.Forms;

namespace Devart.Common.Design.WizardBase
{
	/// <summary>
	/// Frame of a wizard. The buttons are created hidden; the derived form places and shows them.
	/// </summary>
	public class WizardForm : Form
	{
		protected internal Button btBack;
		protected internal Button btNext;
		protected internal Button btCancel;

		public WizardForm()
		{
			btBack = new Button();
			btBack.Text = "< Back";
			btBack.Visible = false;
			btNext = new Button();
			btNext.Text = "Next >";
			btNext.Visible = false;
			btCancel = new Button();
			btCancel.Text = "Cancel";
			btCancel.DialogResult = DialogResult.Cancel;
			btCancel.Visible = false;
			AcceptButton = btNext;
			CancelButton = btCancel;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
		}
	}
}
