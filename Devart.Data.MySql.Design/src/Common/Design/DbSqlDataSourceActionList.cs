/*
 * Provides the smart-tag panel for the data source component: a Connection property and two
 * actions, all of which reach the component's designer through
 * DbSqlDataSourceDesigner.GetDesigner. Configure Data Source copies the component's four commands
 * and their parameters into a provider data adapter and lets the user edit it in a dialog. On OK
 * it writes the edited commands, command types and parameters back and raises change
 * notifications. Preview Data builds an adapter holding only the select command and shows it in a
 * previewer. Both actions open their own provider connection from the component's connection
 * string and dispose it when their dialog closes.
 */
using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Data;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using System.Windows.Forms;
using Devart.Common.Web;

namespace Devart.Common.Design
{
	internal sealed class DbSqlDataSourceActionList : DesignerActionList
	{
		/// <summary>
		/// Initializes a new instance of the 
		///     <see cref="DbSqlDataSourceActionList"/> class.
		/// </summary>
		/// <param name="component">
		/// The component associated with this smart tag.
		/// </param>
		public DbSqlDataSourceActionList(IComponent component)
			: base(component)
		{
		}

		/// <summary>
		/// Gets or sets the connection used by the data source.
		/// </summary>
		[EditorAttribute("Devart.Common.Design.DbSqlDataSourceConnectionActionListEditor, Devart.Data.MySql.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
		public DbConnection Connection
		{
			get
			{
				// Returns the connection object held by the designer's current DesignConnection,
				// which the designer's Initialize creates through EnsureConnectionComponent.
				return DbSqlDataSourceDesigner.GetDesigner(Component).CurrentConnection.ConnectionComponent;
			}
			set
			{
				// A null choice is ignored and the current connection is left untouched. Only the
				// picked connection's string is copied; the picked object itself is not stored.
				if(value != null)
				{
					DbSqlDataSourceDesigner designer = DbSqlDataSourceDesigner.GetDesigner(Component);
					// This must run before UpdateCaption, which writes the caption to the
					// connection component's Site.Name and so needs a sited component.
					designer.EnsureConnectionComponent();

					designer.CurrentConnection.ConnectionString = value.ConnectionString;
					DbSqlDataSourceDesigner.UpdateCaption(designer.CurrentConnection);
					((SqlDataSource)designer.Component).ConnectionString = value.ConnectionString;
				}
			}
		}

		/// <summary>
		/// Edits the commands of the data source in the data adapter editor.
		/// </summary>
		public void OnConfigureDataSource()
		{
			// Both the cast and GetDesigner need a sited DbSqlDataSource; GetDesigner throws for
			// anything else.
			DbSqlDataSource dataSource = (DbSqlDataSource)Component;
			DbSqlDataSourceDesigner designer = DbSqlDataSourceDesigner.GetDesigner(Component);

			System.Data.Common.DbDataAdapter adapter = designer.CreateDataAdapter();

			DbConnection connection = designer.CreateConnection();
			connection.ConnectionString = dataSource.ConnectionString;

			// The select command is always built, even from empty text. The other three are built
			// only when their text is non-empty, so the editor sees null for absent commands. All
			// commands share the one connection created above.
			adapter.SelectCommand = CreateCommand(connection, dataSource.SelectCommand, dataSource.SelectCommandType, dataSource.SelectParameters, designer);
			if(!String.IsNullOrEmpty(dataSource.DeleteCommand))
			{
				adapter.DeleteCommand = CreateCommand(connection, dataSource.DeleteCommand, dataSource.DeleteCommandType, dataSource.DeleteParameters, designer);
			}
			if(!String.IsNullOrEmpty(dataSource.UpdateCommand))
			{
				adapter.UpdateCommand = CreateCommand(connection, dataSource.UpdateCommand, dataSource.UpdateCommandType, dataSource.UpdateParameters, designer);
			}
			if(!String.IsNullOrEmpty(dataSource.InsertCommand))
			{
				adapter.InsertCommand = CreateCommand(connection, dataSource.InsertCommand, dataSource.InsertCommandType, dataSource.InsertParameters, designer);
			}

			// A private container gives the adapter a site of its own, separate from the page's
			// designer host.
			IContainer container = new Container();
			container.Add(adapter);

			DataAdapterEditorForm editor = designer.CreateDataAdapterEditor(container, dataSource.Site.Name);
			editor.DesignerHost = (IDesignerHost)designer.Component.Site.GetService(typeof(IDesignerHost));

			editor.InitializeForWebEnvironment();
			editor.Component = adapter;

			if(editor.ShowDialog() == DialogResult.OK)
			{
				// Each command is written back the same way: its text, command type and parameters
				// are taken from the adapter. When the editor left a command null, its text
				// becomes empty and its parameters are cleared. ToSqlDataSourceCommandType throws
				// NotSupportedException for TableDirect.
				if(adapter.SelectCommand != null)
				{
					// Only the select command's connection feeds the connection string back; the
					// connections of the other commands are not read.
					if(adapter.SelectCommand.Connection != null)
						dataSource.ConnectionString = adapter.SelectCommand.Connection.ConnectionString;
					dataSource.SelectCommand = adapter.SelectCommand.CommandText;
					dataSource.SelectCommandType = DbSqlDataSourceDesigner.ToSqlDataSourceCommandType(adapter.SelectCommand.CommandType);
					designer.CopyFromDbParameters(adapter.SelectCommand.Parameters, dataSource.SelectParameters);
				}
				else
				{
					dataSource.SelectCommand = string.Empty;
					dataSource.SelectParameters.Clear();
				}

				if(adapter.InsertCommand != null)
				{
					dataSource.InsertCommand = adapter.InsertCommand.CommandText;
					dataSource.InsertCommandType = DbSqlDataSourceDesigner.ToSqlDataSourceCommandType(adapter.InsertCommand.CommandType);
					designer.CopyFromDbParameters(adapter.InsertCommand.Parameters, dataSource.InsertParameters);
				}
				else
				{
					dataSource.InsertCommand = string.Empty;
					dataSource.InsertParameters.Clear();
				}

				if(adapter.UpdateCommand != null)
				{
					dataSource.UpdateCommand = adapter.UpdateCommand.CommandText;
					dataSource.UpdateCommandType = DbSqlDataSourceDesigner.ToSqlDataSourceCommandType(adapter.UpdateCommand.CommandType);
					designer.CopyFromDbParameters(adapter.UpdateCommand.Parameters, dataSource.UpdateParameters);
				}
				else
				{
					dataSource.UpdateCommand = string.Empty;
					dataSource.UpdateParameters.Clear();
				}

				if(adapter.DeleteCommand != null)
				{
					dataSource.DeleteCommand = adapter.DeleteCommand.CommandText;
					dataSource.DeleteCommandType = DbSqlDataSourceDesigner.ToSqlDataSourceCommandType(adapter.DeleteCommand.CommandType);
					designer.CopyFromDbParameters(adapter.DeleteCommand.Parameters, dataSource.DeleteParameters);
				}
				else
				{
					dataSource.DeleteCommand = string.Empty;
					dataSource.DeleteParameters.Clear();
				}

				// Change notifications go out only after all four commands are written, and the
				// schema is refreshed last.
				DbSqlDataSourceDesigner.NotifyConnectionChanged(dataSource);

				IComponentChangeService componentChangeService = (IComponentChangeService)designer.Component.Site.GetService(typeof(IComponentChangeService));
				if(componentChangeService != null)
					componentChangeService.OnComponentChanged(designer.Component, null, null, null);

				designer.RefreshSchema(true);
			}
			// This cleanup runs whether or not the dialog returned OK.
			editor.Dispose();
			container.Dispose();
			connection.Dispose();
		}

		/// <summary>
		/// Defines the static items that are a part of the smart tag panel.
		/// </summary>
		/// <returns>
		/// A <see cref="DesignerActionItemCollection"/> containing 
		///     <see cref="DesignerActionItem"/> objects.
		/// </returns>
		public override DesignerActionItemCollection GetSortedActionItems()
		{
			DesignerActionItemCollection actions = new DesignerActionItemCollection();
			// Action items bind by name. The property item binds to the public Connection
			// property, and the method items bind to OnConfigureDataSource and OnPreviewData, so
			// renaming those members breaks the panel.
			actions.Add(new DesignerActionPropertyItem("Connection", "Connection", "Behavior", "Connection used by the command"));
			actions.Add(new DesignerActionMethodItem(this, "OnConfigureDataSource", "Configure Data Source"));
			actions.Add(new DesignerActionMethodItem(this, "OnPreviewData", "Preview Data"));
			return actions;
		}

		/// <summary>
		/// Shows the rows from the component's select command. A fresh adapter gets one select
		/// command on a new connection, with the component's connection string, command type and
		/// parameters, and the previewer is shown modally. The connection is disposed after the
		/// previewer closes.
		/// </summary>
		public void OnPreviewData()
		{
			DbSqlDataSource dataSource = (DbSqlDataSource)Component;
			DbSqlDataSourceDesigner designer = DbSqlDataSourceDesigner.GetDesigner(Component);

			// get a DbDataAdapter here and initialize commands etc.
			IDbDataAdapter adapter = designer.CreateDataAdapter();
			adapter.SelectCommand = designer.CreateCommand();
			adapter.SelectCommand.Connection = designer.CreateConnection();
			adapter.SelectCommand.Connection.ConnectionString = dataSource.ConnectionString;
			adapter.SelectCommand.CommandText = dataSource.SelectCommand;
			adapter.SelectCommand.CommandType = DbSqlDataSourceDesigner.ToCommandType(dataSource.SelectCommandType);
			designer.CopyToDbParameters(dataSource.SelectParameters, adapter.SelectCommand.Parameters);

			DataPreviewer previewer = new DataPreviewer(adapter, "DataSource", this, true);
			previewer.ShowDialog();
			previewer.Dispose();
			adapter.SelectCommand.Connection.Dispose();
		}

		/// <summary>
		/// Builds one adapter command on the shared connection. CopyToDbParameters clears the
		/// command's parameter list before adding converted copies, so each default value becomes a
		/// parameter value. A StoredProcedure command type maps to CommandType.StoredProcedure, and
		/// any other value maps to Text.
		/// </summary>
		private static DbCommand CreateCommand(DbConnection conn, string command, SqlDataSourceCommandType commandType,
			ParameterCollection parameters, DbSqlDataSourceDesigner designer)
		{
			DbCommand dbCommand = conn.CreateCommand();
			dbCommand.CommandText = command;
			dbCommand.CommandType = DbSqlDataSourceDesigner.ToCommandType(commandType);
			dbCommand.Connection = conn;
			designer.CopyToDbParameters(parameters, dbCommand.Parameters);

			return dbCommand;
		}
	}
}
