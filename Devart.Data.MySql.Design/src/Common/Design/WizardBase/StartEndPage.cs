using System.Drawing;
using System.Windows.Forms;

namespace Devart.Common.Design.WizardBase
{
	/// <summary>
	/// First or last page: text on a white panel beside a banner strip (no banner art).
	/// </summary>
	public class StartEndPage : WizardPageBase
	{
		protected Panel pnPage;

		public StartEndPage(Wizard wizard) : base(wizard)
		{
			pnPage = new Panel();
			pnPage.Dock = DockStyle.Fill;
			pnPage.BackColor = SystemColors.Window;
			Panel pnBanner = new Panel();
			pnBanner.Dock = DockStyle.Left;
			pnBanner.Width = 164;
			pnBanner.BackColor = Color.SteelBlue;
			pnPage.Controls.Add(pnBanner);
		}
	}
}
