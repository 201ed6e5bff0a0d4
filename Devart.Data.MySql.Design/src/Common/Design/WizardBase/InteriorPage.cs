using System.Drawing;
using System.Windows.Forms;

namespace Devart.Common.Design.WizardBase
{
	/// <summary>
	/// Page with a white header (title and subtitle) above its body panel; the derived page adds
	/// both panels to itself.
	/// </summary>
	public class InteriorPage : WizardPageBase
	{
		protected Panel pnHeader;
		protected Panel pnPage;
		protected Label lbHeaderTitle;
		protected Label lbHeaderSubtitle;

		public InteriorPage(Wizard wizard) : base(wizard)
		{
			pnHeader = new Panel();
			pnHeader.Dock = DockStyle.Top;
			pnHeader.Height = 58;
			pnHeader.BackColor = SystemColors.Window;
			lbHeaderTitle = new Label();
			lbHeaderTitle.Location = new Point(16, 8);
			lbHeaderTitle.Font = new Font(Font, FontStyle.Bold);
			lbHeaderSubtitle = new Label();
			lbHeaderSubtitle.Location = new Point(32, 24);
			lbHeaderSubtitle.Size = new Size(368, 30);
			Label lbLine = new Label();
			lbLine.Dock = DockStyle.Bottom;
			lbLine.Height = 2;
			lbLine.BorderStyle = BorderStyle.Fixed3D;
			pnHeader.Controls.AddRange(new Control[] {lbHeaderTitle, lbHeaderSubtitle, lbLine});
			pnPage = new Panel();
			pnPage.Dock = DockStyle.Fill;
		}
	}
}
