/*
 * Lets a MySqlScript component be edited in the script editor through its designer verb. The
 * editor creates MySQL scripts, names the tools provider by GUID and builds a MySQL connection
 * helper from the component's site. The designer shows the editor modally and reports a change
 * only when the user confirms.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Devart.Common;
using Devart.Common.Design;

namespace Devart.Data.MySql.Design
{
	internal class MySqlScriptEditor : DbScriptEditorBase
	{
		protected override DbScript CreateScript()
		{
			return new MySqlScript();
		}

		// The database tools are asked for by the tools' provider GUID.
		protected override string ProviderName
		{
			get { return MySqlDbToolsProviderHelper.Instance.DbToolsProviderGuid; }
		}

		protected override ConnectionHelperService CreateConnectionHelper()
		{
			ISite site = ((IComponent)Component).Site;
			// A component without a site passes a null host to CreateProject.
			return new MySqlConnectionHelperService(site, IdeFactory.CreateProject(site == null ? null : (IDesignerHost)site.GetService(typeof(IDesignerHost))));
		}
	}

	/// <summary>
	/// Designer of a script: its verb opens the script editor.
	/// </summary>
	internal class MySqlScriptDesigner : CRComponentDesigner
	{
		protected override void CreateVerbs(DesignerVerbCollection verbs)
		{
			verbs.Add(new DesignerVerb("Edit Script...", new EventHandler(OnEditScript)));
		}

		private void OnEditScript(object sender, EventArgs e)
		{
			using (MySqlScriptEditor editor = new MySqlScriptEditor())
			{
				editor.EditComponent(Component);
				// Cancelling leaves the component unreported as changed, and the editor is
				// disposed either way.
				if (editor.ShowDialog() == DialogResult.OK)
					ComponentChanged();
			}
		}
	}
}
