using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Windows.Forms;

namespace Devart.Common.Design
{
	/// <summary>
	/// Designer of a provider's data adapter: its verb opens the adapter editor, which generates the
	/// insert, update and delete commands with the provider's command builder.
	/// </summary>
	public abstract class DataAdapterDesignerBase : ComponentDesigner
	{
		protected IComponentChangeService ccs;
		DesignerVerbCollection verbs;

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			ccs = (IComponentChangeService)GetService(typeof(IComponentChangeService));
		}

		public override DesignerVerbCollection Verbs
		{
			get
			{
				if (verbs == null)
					verbs = new DesignerVerbCollection(new DesignerVerb[] { new DesignerVerb("Configure Data Adapter...", new EventHandler(OnConfigure)) });
				return verbs;
			}
		}

		protected abstract Form CreateDataAdapterEditorForm();

		protected abstract object CreateCommandBuilder(object adapterObject);

		protected abstract IDbCommand CreateCommand();

		protected abstract string GetDswHelperServiceName();

		protected abstract DbToolsProviderHelper DbToolsProviderHelper { get; }

		void OnConfigure(object sender, EventArgs e)
		{
			using (Form form = CreateDataAdapterEditorForm()) {
				DataAdapterEditorForm editor = form as DataAdapterEditorForm;
				if (editor != null) {
					editor.DesignerHost = (IDesignerHost)GetService(typeof(IDesignerHost));
					editor.CommandBuilderFactory = CreateCommandBuilder;
					editor.CommandFactory = CreateCommand;
					editor.Component = Component;
				}
				form.ShowDialog();
			}
		}
	}
}
