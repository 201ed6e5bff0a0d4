using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using Devart.Common.Design;

namespace Devart.Data.MySql.Design
{
	/// <summary>
	/// Web designer of MySqlDataSource: MySQL connections, commands, parameters and adapters for
	/// DbSqlDataSourceDesigner, its editors, and parameters derived by the provider.
	/// </summary>
	internal class MySqlDataSourceDesigner : DbSqlDataSourceDesigner
	{
		ConnectionHelperService connectionHelper;

		internal override DbConnection CreateConnection()
		{
			return new MySqlConnection();
		}

		internal override DbCommand CreateCommand()
		{
			return new MySqlCommand();
		}

		internal override DbParameter CreateParameter()
		{
			return new MySqlParameter();
		}

		internal override Devart.Common.DbDataAdapter CreateDataAdapter()
		{
			return new MySqlDataAdapter();
		}

		internal override CommandEditorForm CreateCommandEditor()
		{
			return new CommandEditorForm();
		}

		/// <summary>
		/// The adapter in the container takes the data source's name; generated commands match rows
		/// by primary key only, as the adapter designer's do.
		/// </summary>
		internal override DataAdapterEditorForm CreateDataAdapterEditor(IContainer container, string sDataSource)
		{
			foreach (IComponent component in container.Components)
				component.Site.Name = sDataSource;
			DataAdapterEditorForm editor = new DataAdapterEditorForm();
			editor.CommandBuilderFactory = adapter => new MySqlCommandBuilder((MySqlDataAdapter)adapter) { ConflictOption = ConflictOption.OverwriteChanges };
			editor.CommandFactory = () => new MySqlCommand();
			editor.DeriveParameters = command => MySqlCommandBuilder.DeriveParameters((MySqlCommand)command);
			return editor;
		}

		public override ConnectionHelperService ConnectionHelper
		{
			get
			{
				if (connectionHelper == null)
					connectionHelper = new MySqlConnectionHelperService(Component.Site, IdeFactory.CreateProject((IDesignerHost)GetService(typeof(IDesignerHost))));
				return connectionHelper;
			}
		}

		protected override void DeriveParameters(string providerName, DbCommand command)
		{
			MySqlCommandBuilder.DeriveParameters((MySqlCommand)command);
		}
	}
}
