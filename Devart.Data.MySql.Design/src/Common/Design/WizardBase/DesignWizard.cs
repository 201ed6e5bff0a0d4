using System.Collections;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace Devart.Common.Design.WizardBase
{
	/// <summary>
	/// Wizard started from the design environment for one project and one document of it.
	/// </summary>
	public abstract class DesignWizard : Wizard
	{
		protected string documentName;
		protected string providerName;
		protected IIdeProject project;

		public string DocumentName
		{
			get { return documentName; }
		}

		public IIdeProject Project
		{
			get { return project; }
		}

		protected abstract WizardPageBase AddPages(ArrayList pages);

		/// <summary>
		/// The project and document are stored before AddPages runs, because the pages read them.
		/// </summary>
		public DialogResult ShowWizard(IDesignerHost host, IIdeProject project, string documentName)
		{
			this.project = project;
			this.documentName = documentName;
			pages.Clear();
			return Run(AddPages(pages));
		}
	}
}
