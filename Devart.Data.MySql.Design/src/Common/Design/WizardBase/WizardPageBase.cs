using System.Windows.Forms;

namespace Devart.Common.Design.WizardBase
{
	public class WizardPageBase : UserControl
	{
		readonly Wizard wizard;

		public WizardPageBase(Wizard wizard)
		{
			this.wizard = wizard;
		}

		public Wizard Wizard
		{
			get { return wizard; }
		}

		/// <summary>
		/// Called when the page is shown; forward is false when the user came back with Back.
		/// </summary>
		protected virtual bool OnActivate(bool forward)
		{
			return true;
		}

		/// <summary>
		/// Called when the page is left; returning false keeps the wizard on this page.
		/// </summary>
		protected virtual bool OnDeactivate(bool forward)
		{
			return true;
		}

		internal bool Activate(bool forward)
		{
			return OnActivate(forward);
		}

		internal bool Deactivate(bool forward)
		{
			return OnDeactivate(forward);
		}
	}
}
