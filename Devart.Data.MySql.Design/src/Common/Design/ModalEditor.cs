using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Devart.Common.Design
{
	/// <summary>
	/// Edits a property in a dialog made for the edited component (context.Instance). On OK the
	/// value is what GetValue reads from the dialog, and the component is reported changed.
	/// </summary>
	public abstract class ModalEditor : UITypeEditor
	{
		protected Form form;

		protected abstract Form CreateForm(object instance);

		protected abstract object GetValue();

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context == null || context.Instance == null)
				return value;
			IWindowsFormsEditorService editorService = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			using (form = CreateForm(context.Instance)) {
				if ((editorService != null ? editorService.ShowDialog(form) : form.ShowDialog()) != DialogResult.OK)
					return value;
				value = GetValue();
			}
			context.OnComponentChanged();
			return value;
		}
	}
}
