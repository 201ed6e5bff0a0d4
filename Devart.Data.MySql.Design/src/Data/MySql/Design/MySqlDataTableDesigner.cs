/*
 * Binds the generic table designer, data set designer and table serializer to the MySQL types:
 * commands are MySqlCommand, the serialized and designed table type is MySqlDataTable, and the
 * database tools helper is the MySQL singleton.
 */
using System;
using System.ComponentModel.Design;
using System.Data;
using System.Windows.Forms;
using Devart.Common.Design;

namespace Devart.Data.MySql.Design
{
	internal class MySqlDataTableDesigner : DbDataTableDesigner
	{
		protected override Form CreateConfigForm(Devart.Common.DbDataTable table, IDesignerHost host)
		{
			// CreateSelectCommand is passed as a delegate, so the form can build a fresh command
			// whenever it needs one.
			return new DbDataTableConfigForm(table, host, CreateSelectCommand);
		}

		protected override IDbCommand CreateSelectCommand()
		{
			return new MySqlCommand();
		}

		protected override DbToolsProviderHelper GetDbToolsProvider()
		{
			return MySqlDbToolsProviderHelper.Instance;
		}
	}

	public class MySqlDataTableSerializer : DbDataTableSerializer
	{
		protected override Type GetSerializedType()
		{
			return typeof(MySqlDataTable);
		}
	}

	internal class MySqlDataSetDesigner : DbDataSetDesigner
	{
		protected override Type TableType
		{
			get { return typeof(MySqlDataTable); }
		}

		protected override IDbCommand CreateSelectCommand(string tableName)
		{
			// The table name is quoted before it goes into the query, and the command gets no
			// connection here.
			return new MySqlCommand("SELECT * FROM " + MySqlDataAdapter.QuoteIdentifier(tableName), null);
		}
	}
}
