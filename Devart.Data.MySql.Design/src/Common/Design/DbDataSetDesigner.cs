/*
 * Adds tables from the data set's connection to the data set. The event handler checks the
 * connection, lists tables through GetSchema, lets the user tick names in AddDataTablesForm and
 * passes them to the internal overload. That overload creates, inside one designer transaction, a
 * table of TableType and a hidden select command from CreateSelectCommand for each name, reporting
 * Tables changed once around the batch. Subclasses supply only the table type and the select
 * command.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;

namespace Devart.Common.Design
{
	/// <summary>
	/// Designer of a data set. Its Tables editor adds the tables the user picks from the database of
	/// the data set's connection, each with a hidden select command and its columns.
	/// </summary>
	public abstract class DbDataSetDesigner : CRComponentDesigner
	{
		/// <summary>
		/// Must be a DbDataTable type, since each created component is cast to DbDataTable.
		/// </summary>
		protected abstract Type TableType { get; }

		/// <summary>
		/// The result must also be an IComponent and a DbCommand, since it is added to the
		/// container and assigned to SelectCommand through those casts.
		/// </summary>
		protected abstract IDbCommand CreateSelectCommand(string tableName);

		public void AddDataTables(object sender, EventArgs e)
		{
			DbDataSet dataSet = (DbDataSet)Component;
			IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
			// With no connection there is nothing to list, so the user is told and nothing
			// changes.
			if (dataSet.Connection == null)
			{
				MessageBox.Show("Set the Connection of the data set first.", dataSet.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			DataTable schema;
			try
			{
				// Restrictions leave the catalog null and set the schema to the connection's
				// current database; any exception is shown in an error box and ends the command.
				schema = dataSet.Connection.GetSchema("Tables", new string[] { null, dataSet.Connection.Database });
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, dataSet.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			using (AddDataTablesForm form = new AddDataTablesForm(schema))
			{
				if (form.ShowDialog() != DialogResult.OK)
					return;
				// Reached only on OK; OK with nothing ticked passes an empty array, which adds no
				// table but still reports Tables changed and commits.
				AddDataTables(host, dataSet, form.TableNames);
			}
		}

		internal void AddDataTables(IDesignerHost host, DbDataSet dataSet, string[] tableNames)
		{
			IComponentChangeService changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
			PropertyDescriptor tables = TypeDescriptor.GetProperties(dataSet)["Tables"];
			using (DesignerTransaction transaction = host.CreateTransaction("Add data tables"))
			{
				// Changing is raised once before the loop and Changed once after it, so the whole
				// batch is reported as one change of Tables inside the transaction.
				changeService.OnComponentChanging(dataSet, tables);
				foreach (string tableName in tableNames)
				{
					DbDataTable table = (DbDataTable)host.CreateComponent(TableType, DesignHelpers.GetUniqueComponentName(host, DesignHelpers.SanitizeIdentifier(tableName), true));
					table.TableName = tableName;
					table.Connection = dataSet.Connection;
					IDbCommand command = CreateSelectCommand(tableName);
					command.Connection = dataSet.Connection;
					// The select command is hidden from the design surface and named from the
					// table's site name plus "SelectCommand", e.g. table1SelectCommand, made
					// unique in the host.
					DesignHelpers.SetDesignTimeVisible(command, false);
					host.Container.Add((IComponent)command, DesignHelpers.GetUniqueComponentName(host, table.Site.Name + "SelectCommand", true));
					table.SelectCommand = (DbCommand)command;
					dataSet.Tables.Add(table);
					// Columns are created only after the table has its connection and select
					// command and belongs to the data set.
					DbDataTableDesigner.TryCreateColumns(host, table);
				}
				changeService.OnComponentChanged(dataSet, tables, null, null);
				// If the loop throws, Commit is skipped and disposing the transaction cancels it.
				transaction.Commit();
			}
		}

		private class AddDataTablesForm : ComponentEditorForm
		{
			private CheckedListBox lbTables = new CheckedListBox();

			public AddDataTablesForm(DataTable schema)
			{
				Text = "Add Data Tables";
				ClientSize = new System.Drawing.Size(300, 305);
				lbTables.SetBounds(8, 8, 284, 256);
				lbTables.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				lbTables.CheckOnClick = true;
				// Each schema row's Name value becomes one item, so the schema table must have a
				// Name column.
				foreach (DataRow row in schema.Rows)
					lbTables.Items.Add(row["Name"]);
				Controls.Add(lbTables);
				btOK.Location = new System.Drawing.Point(136, 272);
				btCancel.Location = new System.Drawing.Point(216, 272);
			}

			public string[] TableNames
			{
				get
				{
					// Checked items in list order, copied into an array sized to the checked
					// count.
					string[] names = new string[lbTables.CheckedItems.Count];
					lbTables.CheckedItems.CopyTo(names, 0);
					return names;
				}
			}
		}
	}
}
