/*
 * Provides the drop-down field-list editor for DbDataTable properties and a helper that splits
 * such lists back into names. EditValue fills a checked list with the table's column names, ticks
 * those returned by GetCheckedItems, waits while the list is dropped down, then joins the ticked
 * names with semicolons. FieldList.GetNames accepts both semicolons and commas, so it can read
 * what the editor writes.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Devart.Common;

namespace Devart.Data.Design
{
	/// <summary>
	/// Drops down the table's columns with a check box each; the ticked ones become the
	/// property's field list, such as "id;name".
	/// </summary>
	public class DbDataTableFieldsEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// Any other instance gets the base style, and EditValue then returns the value
			// unchanged.
			return context != null && context.Instance is DbDataTable ? UITypeEditorEditStyle.DropDown : base.GetEditStyle(context);
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService editorService = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			DbDataTable table = context == null ? null : context.Instance as DbDataTable;
			if (editorService == null || table == null)
				return value;
			// The base version returns no names, so nothing starts ticked unless a derived editor
			// supplies them.
			string[] checkedItems = GetCheckedItems(table);
			CheckedListBox list = new CheckedListBox();
			list.CheckOnClick = true;
			list.BorderStyle = BorderStyle.None;
			// Names match case-insensitively, so a checked "ID" ticks the column "id".
			foreach (DataColumn column in table.Columns)
				list.Items.Add(column.ColumnName, Array.FindIndex(checkedItems, item => string.Equals(item, column.ColumnName, StringComparison.OrdinalIgnoreCase)) >= 0);
			// This blocks until the drop-down closes, and the ticked items are read only
			// afterwards.
			editorService.DropDownControl(list);
			string[] fields = new string[list.CheckedItems.Count];
			list.CheckedItems.CopyTo(fields, 0);
			// With nothing ticked, the property becomes null rather than an empty string.
			return fields.Length == 0 ? null : string.Join(";", fields);
		}

		protected virtual string[] GetCheckedItems(object instance)
		{
			return new string[0];
		}
	}

	public class DbDataTableRefreshFieldsEditor : DbDataTableFieldsEditor
	{
	}

	internal static class FieldList
	{
		/// <summary>
		/// The names of a field list: "id; name" gives "id" and "name".
		/// </summary>
		public static string[] GetNames(string fields)
		{
			// Empty pieces are discarded and each name is trimmed: "id; name,,x" gives "id",
			// "name" and "x", and null gives an empty array.
			return fields == null ? new string[0] : Array.ConvertAll(fields.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries), field => field.Trim());
		}
	}
}
