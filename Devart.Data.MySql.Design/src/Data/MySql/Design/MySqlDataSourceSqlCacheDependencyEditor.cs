/*
 * Edits the data source's SqlCacheDependency value in a modal form holding one checked list of
 * tables. CreateForm connects with the data source's connection string, lists SHOW TABLES for its
 * database and ticks each table named in the current value. GetValue rebuilds the value from the
 * ticked tables plus the entries set aside in kept. CreateForm must run first, because it sets
 * database, kept and clTables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Devart.Common.Design;
using Devart.Data.MySql.Web;

namespace Devart.Data.MySql.Design
{
	/// <summary>
	/// Ticks the tables of the data source's database that its cache depends on. The value lists
	/// them as "database:table", separated by semicolons; entries of other databases are kept.
	/// </summary>
	internal class MySqlDataSourceSqlCacheDependencyEditor : ModalEditor
	{
		string database;
		List<string> kept = new List<string>();
		CheckedListBox clTables;

		protected override Form CreateForm(object instance)
		{
			MySqlDataSource dataSource = (MySqlDataSource)instance;
			ComponentEditorForm form = new ComponentEditorForm();
			form.Text = "SQL Cache Dependency";
			clTables = new CheckedListBox();
			clTables.CheckOnClick = true;
			clTables.SetBounds(12, 12, 472, 250);
			form.Controls.Add(clTables);
			// Entries are split on semicolons only and empty ones are dropped; a null value counts
			// as empty.
			List<string> current = new List<string>((dataSource.SqlCacheDependency ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
			using (MySqlConnection connection = new MySqlConnection(dataSource.ConnectionString)) {
				connection.Open();
				database = connection.Database;
				// List.Remove reports whether it found the entry, so a table starts ticked exactly
				// when "database:table" was in the value, and each match leaves current.
				using (IDataReader reader = new MySqlCommand("SHOW TABLES", connection).ExecuteReader())
					while (reader.Read())
						clTables.Items.Add(reader.GetString(0), current.Remove(database + ":" + reader.GetString(0)));
			}
			// Entries of other databases are kept, while leftover entries of this database naming
			// unlisted tables are dropped; with "shop:orders;logs:events" and database shop,
			// orders is ticked and kept holds "logs:events".
			kept = current.FindAll(entry => !entry.StartsWith(database + ":", StringComparison.Ordinal));
			return form;
		}

		protected override object GetValue()
		{
			List<string> entries = new List<string>(kept);
			foreach (string table in clTables.CheckedItems)
				entries.Add(database + ":" + table);
			// Kept entries come first: with orders and items ticked in that list order, the result
			// is "logs:events;shop:orders;shop:items".
			return string.Join(";", entries.ToArray());
		}
	}
}
