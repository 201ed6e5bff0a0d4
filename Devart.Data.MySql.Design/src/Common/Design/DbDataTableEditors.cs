/*
 * Two type editors for data table design: one opens the column mapping dialog on the edited table,
 * the other drops down the container's connection components for a smart-tag Connection item. Each
 * returns the incoming value untouched when the context, site or service it needs is missing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Devart.Common.Design
{
	/// <summary>
	/// Opens the Table Mapping form on the table whose TableMapping is edited.
	/// </summary>
	public class DbDataTableMappingEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// Modal only when the edited instance is a DbDataTable; otherwise whatever the base
			// reports.
			return context != null && context.Instance is DbDataTable ? UITypeEditorEditStyle.Modal : base.GetEditStyle(context);
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			DbDataTable table = context == null ? null : context.Instance as DbDataTable;
			if (table == null || table.Site == null)
				return value;
			IDesignerHost host = (IDesignerHost)table.Site.GetService(typeof(IDesignerHost));
			// Changing is raised before the dialog opens; Changed only when it returns OK.
			context.OnComponentChanging();
			using (ColumnMappingEditorForm form = new ColumnMappingEditorForm(host, table, context.Instance))
				if (form.ShowDialog() == DialogResult.OK)
					context.OnComponentChanged();
			// The same value is returned whether or not the dialog was accepted.
			return value;
		}
	}

	/// <summary>
	/// Drops down the connections of the designer for the smart-tag Connection item of a component,
	/// with "(none)" to clear it.
	/// </summary>
	public class DbConnectionActionListEditor : UITypeEditor
	{
		const string NoneItem = "(none)";

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			DesignerActionList actionList = context == null ? null : context.Instance as DesignerActionList;
			IWindowsFormsEditorService editorService = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (actionList == null || actionList.Component.Site == null || editorService == null)
				return value;
			// Candidates are container components assignable to the declared type of the
			// Connection property, so a narrower property type narrows the list.
			Type connectionType = TypeDescriptor.GetProperties(actionList.Component)["Connection"].PropertyType;
			ListBox list = new ListBox();
			list.BorderStyle = BorderStyle.None;
			list.Items.Add(NoneItem);
			foreach (IComponent component in actionList.Component.Site.Container.Components)
				if (connectionType.IsInstanceOfType(component))
					list.Items.Add(component.Site.Name);
			// Preselects the current connection by site name, or "(none)" when the value is not a
			// sited component.
			list.SelectedItem = value is IComponent && ((IComponent)value).Site != null ? ((IComponent)value).Site.Name : NoneItem;
			// A click closes the drop-down; DropDownControl returns only once it is closed.
			list.Click += delegate { editorService.CloseDropDown(); };
			editorService.DropDownControl(list);
			if (list.SelectedItem == null)
				return value;
			// The chosen site name is looked up in the container; "(none)" returns null, clearing
			// the connection.
			return (string)list.SelectedItem == NoneItem ? null : actionList.Component.Site.Container.Components[(string)list.SelectedItem];
		}
	}
}
