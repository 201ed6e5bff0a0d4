/*
 * EditValue stores the caller's provider in serviceProvider, then fills a drop-down list from
 * GetValues and lets GetDisplayText name each item. After the list closes, SetValue turns the
 * chosen item into the new property value. ConnectionHelperService, GetValues and SetValue all
 * reach the helper through the stored provider, so they are only useful once EditValue has run.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Devart.Common.Design
{
	/// <summary>
	/// Drops down the connections a component can take: "(none)", "New..." (a connection made in
	/// the provider's connection editor), the connection components of parentComponentType beside
	/// the component and the connections the helper service knows. A smart-tag item's component
	/// stands for the action list.
	/// </summary>
	public class DbConnectionEditor : UITypeEditor
	{
		const string NoneItem = "(none)";
		const string NewItem = "New...";

		protected IServiceProvider serviceProvider;
		protected Type parentComponentType;

		public virtual ConnectionHelperService ConnectionHelperService
		{
			get { return serviceProvider == null ? null : serviceProvider.GetService(typeof(ConnectionHelperService)) as ConnectionHelperService; }
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Stored first, because GetValues and SetValue reach the helper through this field.
			serviceProvider = provider;
			IWindowsFormsEditorService editorService = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			// Without a context or a drop-down service, the value comes back unchanged.
			if (context == null || editorService == null)
				return value;
			DesignerActionList actionList = context.Instance as DesignerActionList;
			ListBox list = new ListBox();
			list.BorderStyle = BorderStyle.None;
			list.FormattingEnabled = true;
			// Components appear under their site names and a null item as "(none)".
			list.Format += delegate(object sender, ListControlConvertEventArgs e) { e.Value = GetDisplayText(e.ListItem); };
			list.Items.AddRange(GetValues(actionList != null ? actionList.Component : context.Instance).ToArray());
			list.SelectedItem = value;
			// DropDownControl blocks until the drop-down closes, so a click ends the edit.
			list.Click += delegate { editorService.CloseDropDown(); };
			editorService.DropDownControl(list);
			// Choosing the current value, or closing with nothing selected, skips SetValue and
			// keeps the value.
			if (list.SelectedItem != null && list.SelectedItem != value)
				SetValue(context, list.SelectedItem, ref value);
			return value;
		}

		protected virtual ArrayList GetValues(object instance)
		{
			ConnectionHelperService helper = ConnectionHelperService;
			ArrayList values = new ArrayList();
			values.Add(NoneItem);
			if (helper != null)
				values.Add(NewItem);
			IComponent component = instance as IComponent;
			// A set parentComponentType decides which sibling components are offered. Otherwise a
			// fresh connection from the helper gives the type, and with neither, no components are
			// listed.
			Type connectionType = parentComponentType ?? (helper != null ? helper.CreateConnection().GetType() : null);
			if (connectionType != null && component != null && component.Site != null && component.Site.Container != null)
				foreach (IComponent item in component.Site.Container.Components)
					if (connectionType.IsInstanceOfType(item))
						values.Add(item);
			// The helper's connections are appended after the components, so they come last in the
			// list.
			if (helper != null)
				helper.AddAppConfigConnections(values);
			return values;
		}

		/// <summary>
		/// "(none)" gives null; "New..." a new connection from the editor, or the value unchanged
		/// when the editor is cancelled; any other item is the value itself.
		/// </summary>
		protected virtual void SetValue(ITypeDescriptorContext context, object listItem, ref object value)
		{
			// string.Equals returns false for any non-string item, so a component is never taken
			// for "New...".
			if (NewItem.Equals(listItem)) {
				DesignConnection connection = new DesignConnection("", null, null, SourceType.InlineConnection, null, null);
				// The editor form gets the designer host when there is one, otherwise the stored
				// provider itself.
				using (ConnectionEditorForm form = ConnectionHelperService.CreateConnectionEditorForm(serviceProvider.GetService(typeof(IDesignerHost)) ?? serviceProvider)) {
					form.SetConnectionHelper(ConnectionHelperService);
					form.DesignConnection = connection;
					if (form.ShowDialog() == DialogResult.OK)
						value = connection;
				}
			}
			else
				value = NoneItem.Equals(listItem) ? null : listItem;
		}

		protected virtual string GetDisplayText(object value)
		{
			IComponent component = value as IComponent;
			if (component != null && component.Site != null)
				return component.Site.Name;
			// Items without a site, such as strings, show their ToString text.
			return value == null ? NoneItem : value.ToString();
		}
	}
}
