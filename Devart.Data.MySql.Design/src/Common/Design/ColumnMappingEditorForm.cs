/*
 * Edits a DbDataTable's table mapping: the source table name, the DataSet table name, and pairs of
 * source and DataSet column names shown in a two-column grid. InitializeForm reads the select
 * command's schema, then BuildEditForm fills the grid, either from the existing column mappings or
 * from the schema columns with repeated names made unique. originalMappings keeps a copy of the
 * grid as first filled, so ShouldDefineItems can tell whether the user changed anything.
 * AcceptChanges writes the grid back into the mapping. If the mappings changed and the user
 * agrees, it also recreates the table's columns and adds them to the designer container.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;

using Devart.Data.Design;

namespace Devart.Common.Design
{
	/// <summary>
	/// Summary description for DataTableMappingEditorForm.
	/// </summary>
	internal class ColumnMappingEditorForm : ComponentEditorForm
	{
		private Label label1;
		private Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button btDelete;
		private System.Windows.Forms.ComboBox cbSourceTable;
		private System.Windows.Forms.DataGrid dgColumnMappings;
		private System.Windows.Forms.Button btReset;
		private System.Windows.Forms.ComboBox cbDataSetTable;

		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// May be null; AcceptChanges then skips adding the recreated columns to the designer
		/// container.
		/// </summary>
		private IDesignerHost designerHost;
		private DbDataTable dbDataTable;
		/// <summary>
		/// The grid's data source. Its TableName must equal the table style's MappingName, or the
		/// DataGrid ignores the custom column styles.
		/// </summary>
		private System.Data.DataTable mappingTable = new System.Data.DataTable();
		/// <summary>
		/// Copy of the grid rows as BuildEditForm first filled them; ShouldDefineItems compares
		/// against it.
		/// </summary>
		private System.Data.DataTable originalMappings = new System.Data.DataTable();
		private object editObject;

		public ColumnMappingEditorForm(IDesignerHost host, DbDataTable dataTable, object instance)
		{
			dbDataTable = dataTable;
			designerHost = host;
			editObject = instance;
			// Must run before the grid is used below, because InitializeComponent is what creates
			// dgColumnMappings.
			InitializeComponent();
			mappingTable.TableName = "ColumnMappings";
			mappingTable.Columns.Add("Source Columns", typeof(string));
			mappingTable.Columns.Add("DataSet Columns", typeof(string));
			originalMappings.Columns.Add("Source Columns", typeof(string));
			originalMappings.Columns.Add("DataSet Columns", typeof(string));
			dgColumnMappings.DataSource = mappingTable;
			DataGridTableStyle dataGridTableStyle = new DataGridTableStyle();
			dataGridTableStyle.MappingName = mappingTable.TableName;
			DataGridColumnStyle dataGridColumnStyle = new DataGridDropDownColumn();
			dataGridColumnStyle.MappingName = mappingTable.Columns[0].ColumnName;
			dataGridColumnStyle.HeaderText = dataGridColumnStyle.MappingName;
			dataGridColumnStyle.Width = 153;
			dataGridTableStyle.GridColumnStyles.Add(dataGridColumnStyle);
			dataGridColumnStyle = new DataGridDropDownColumn();
			dataGridColumnStyle.MappingName = mappingTable.Columns[1].ColumnName;
			dataGridColumnStyle.HeaderText = dataGridColumnStyle.MappingName;
			dataGridColumnStyle.Width = 152;
			dataGridTableStyle.GridColumnStyles.Add(dataGridColumnStyle);
			dgColumnMappings.TableStyles.Add(dataGridTableStyle);
			Controls.Add(dgColumnMappings);
		}

		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Utilities

		/// <summary>
		/// Returns the name unchanged when it is not yet a source column, otherwise the first free
		/// numbered form; with "Name" and "Name1" taken, it returns "Name2".
		/// </summary>
		public static string MakeUniqueColumnName(IColumnMappingCollection columnMappings, string baseColumnName)
		{
			if (columnMappings.IndexOf(baseColumnName) == -1)
				return baseColumnName;
		
			int i = 1;
			while (true)
			{
				if (columnMappings.IndexOf(baseColumnName + i) == -1)
					return baseColumnName + i;
				i++;
			}
		}
		#endregion

		internal DbDataTable GetTargetTable()
		{
			return dbDataTable;
		}

		protected override void InitializeForm()
		{
			// get schema
			IDbCommand command = dbDataTable.SelectCommand;
			DataTable schema = null;
			// Without a command or connection, schema stays null and the form is built from the
			// existing mappings only.
			if (command != null && command.Connection != null)
			{
				IDataReader readerForSchema = null;
				try
				{
					// A connection opened here is closed with the reader.
					CommandBehavior behavior = CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo;
					if (command.Connection.State == ConnectionState.Closed)
					{
						command.Connection.Open();
						behavior |= CommandBehavior.CloseConnection;
					}
					readerForSchema = command.ExecuteReader(behavior);
					schema = readerForSchema.GetSchemaTable();
				}
				catch (Exception e)
				{
					MessageBox.Show(
						e.Message, 
						Text, 
						MessageBoxButtons.OK, 
						MessageBoxIcon.Error);
				}
				finally
				{
					// When CloseConnection was added, closing the reader also closes the
					// connection that was opened here.
					if(readerForSchema != null)
						readerForSchema.Close();
				}
			}
			// build form
			BuildEditForm(schema);
		}

		private void BuildEditForm(DataTable schema)
		{
			// initializa data
			DataTableMapping mapping = dbDataTable.TableMapping;
			bool isGenerated = false;
			if (schema != null)
			{
				// Offers generation when no DataSet table is named or the counts differ, for
				// example 5 schema columns against 3 mappings.
				if (mapping.DataSetTable == "" || schema.Rows.Count != mapping.ColumnMappings.Count)
				{
					isGenerated = MessageBox.Show(
						"Do you want to generate missing table mapping automatically?",
						Text, 
						MessageBoxButtons.YesNo, 
						MessageBoxIcon.Question) == DialogResult.Yes;
				}
			}
			// initializa grid
			string dataSetName = mapping.DataSetTable;
			string sourceName = mapping.SourceTable;

			// Emptied first, so Reset does not append a second copy of the rows.
			mappingTable.Clear();
			if(isGenerated)
			{
				dataSetName = ((System.Data.DataTable)dbDataTable).TableName;
				object baseTable = null;
				// Because baseTable starts null, the loop stops on its first pass, so only the
				// first schema row's BaseTableName is read.
				for(int i = 0; i < schema.Rows.Count; i++)
					if(Utils.IsNull(baseTable))
					{
						baseTable = schema.Rows[i]["BaseTableName"];
						break;
					}
				if(!Utils.IsNull(baseTable))
					sourceName = baseTable.ToString();
				// Doing unique columns in table
				int count = schema.Rows.Count;
				System.Collections.ArrayList columns = new System.Collections.ArrayList();
				// A repeated name gets the smallest suffix j, starting at 1, that matches no table
				// column, no name already kept and no schema column name. Schema "ID","ID","ID1"
				// gives "ID","ID2","ID1", assuming the table has none of these.
				for(int i = 0; i < count; i++)
				{
					DataRow row = schema.Rows[i];
					string columnName = (string)row["ColumnName"];
					int index = columns.IndexOf(columnName);
					if(index >= 0)
					{
						int j = 1;
						while(true)
						{
							string name = columnName + j.ToString();
							// searching in generated name in newly generated columns, grid and inital schema
							bool found = false;
							if(dbDataTable.Columns[name] != null
								|| columns.IndexOf(name) >= 0)
								found = true;
							else
								for(int k = 0; k < count; k++)
								{
									DataRow prevrow = schema.Rows[k];
									if((string)prevrow["ColumnName"] == name)
									{
										found = true;
										break;
									}
								}
							if(!found)
								break;
							j++;
						}
						columnName = columnName + j.ToString();
					}
					columns.Add(columnName);
				}
				// A source column that is already mapped keeps its DataSet column; any other
				// source column maps to itself.
				for(int i = 0; i < columns.Count; i++)
				{
					string columnName = (string)columns[i];
					string datasetName;
					if(mapping.ColumnMappings.Contains(columnName))
					{
						datasetName = mapping.ColumnMappings[columnName].DataSetColumn;
					}
					else
					{
						datasetName = columnName;
					}
					mappingTable.Rows.Add(new object[2] {columnName, datasetName});
				}
			}
			else
			{
				originalMappings.Clear();
				foreach(DataColumnMapping map in mapping.ColumnMappings)
				{
					mappingTable.Rows.Add(new object[2] {map.SourceColumn, map.DataSetColumn});
				}
			}
			// Copies the values rather than the rows, because a DataRow cannot belong to two
			// tables.
			foreach (DataRow row in mappingTable.Rows)
			{
				originalMappings.Rows.Add(new object[2] {row[0], row[1]});
			}
			cbDataSetTable.Text = dataSetName;
			cbSourceTable.Text = sourceName;
		}
		
		// returns true if new column Mapping differ from the old one
		private bool ShouldDefineItems()
		{
			// Equal counts and every original source column found with the same DataSet column
			// mean no change; order is ignored. For example, original (A→X),(B→Y) against new
			// (B→Y),(A→Z) is a change.
			bool result = false;

			if (originalMappings.Rows.Count == mappingTable.Rows.Count)
			{
				foreach (DataRow row in originalMappings.Rows)
				{
					bool foundDif = false;
					bool foundSame = false;

					foreach (DataRow newRow in mappingTable.Rows)
					{
						// Matches on the first row with the same source name.
						if (row[0].ToString() == newRow[0].ToString())
						{
							foundSame = true;
							foundDif = row[1].ToString() != newRow[1].ToString();
							break;
						}
					}
					if (!foundSame || foundDif)
					{
						result = true;
						break;
					}
				}
			}
			else
				result = true;
			if (!result)
				return false;
			else
			{
				// A change is confirmed by DbDataTable's non-public ShouldSerializeColumns when
				// that method exists; otherwise the result stays true.
				MethodInfo method = typeof(DbDataTable).GetMethod("ShouldSerializeColumns", BindingFlags.Instance | BindingFlags.NonPublic);
				if (method != null)
					result = (bool)method.Invoke(dbDataTable, null);
				return result;
			}
		}

		/// <summary>
		/// The grid always replaces the column mappings, in grid order, before the user is asked;
		/// declining only skips recreating the columns.
		/// </summary>
		protected override bool AcceptChanges()
		{
			//set table and column mappings
			DataTableMapping mapping = dbDataTable.TableMapping;
			mapping.DataSetTable = cbDataSetTable.Text;
			mapping.SourceTable = cbSourceTable.Text;

			DataRowCollection MappingItems = mappingTable.Rows;
			mapping.ColumnMappings.Clear();
			for(int i = 0; i < MappingItems.Count; i++)
			{
				mapping.ColumnMappings.Add(MappingItems[i][0].ToString(), MappingItems[i][1].ToString());
			}

			//create colums if need
			if (ShouldDefineItems())
				if (MessageBox.Show(
						"Do you want to recreate columns according to the new column mappings?",
						Text, 
						MessageBoxButtons.YesNo, 
						MessageBoxIcon.Question) == DialogResult.Yes)
				{
					#region recreate columns
					bool active = dbDataTable.Active;

					// Primary key and constraints are removed before the columns, because
					// DataTable refuses to remove a column that a constraint uses.
					if (dbDataTable.GetType().BaseType.BaseType != typeof(DbDataTable))
					{
						((System.Data.DataTable)dbDataTable).PrimaryKey = null;
						dbDataTable.Constraints.Clear();
						dbDataTable.Columns.Clear();
					}
					// Deactivated while columns are rebuilt, and reactivated only if it was active
					// before.
					dbDataTable.Active = false;

					// Looked up on the runtime type by reflection and skipped when absent.
					MethodInfo method = dbDataTable.GetType().GetMethod("CreateColumns", BindingFlags.Instance | BindingFlags.NonPublic);
					if (method != null)
						method.Invoke(dbDataTable, null);

					//Add component to the components collection.
					if (designerHost != null)
						foreach (DataColumn c in dbDataTable.Columns)
							designerHost.Container.Add(c, DesignHelpers.GetUniqueComponentName(designerHost, dbDataTable.Site.Name + "_" + c.ColumnName, true));

					if (active)
						dbDataTable.Active = true;
					#endregion
				}

			return base.AcceptChanges();
		}

		#region Script view methods
		/// <summary>
		/// btOK and btCancel come from the base form and are only repositioned to the top right
		/// here.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			label3 = new System.Windows.Forms.Label();
			this.cbSourceTable = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.cbDataSetTable = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.btDelete = new System.Windows.Forms.Button();
			this.btReset = new System.Windows.Forms.Button();
			this.dgColumnMappings = new System.Windows.Forms.DataGrid();
			((System.ComponentModel.ISupportInitialize)(this.dgColumnMappings)).BeginInit();
			this.SuspendLayout();

			//
			// btCancel
			//
			this.btCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btCancel.Location = new System.Drawing.Point(374, 45);
			this.btCancel.Visible = true;
			//
			// btOK
			//
			this.btOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btOK.Location = new System.Drawing.Point(374, 10);
			this.btOK.Visible = true;

            //
			// label1
			//
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(312, 32);
			this.label1.TabIndex = 1;
			this.label1.Text = "For each column in the source table, specify the name of the corresponding column in the data table.";
			//
			// label3
			//
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(16, 56);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(70, 14);
			this.label3.TabIndex = 5;
			this.label3.Text = "&Source table:";
			//
			// cbSourceTable
			//
			this.cbSourceTable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
			this.cbSourceTable.Location = new System.Drawing.Point(16, 80);
			this.cbSourceTable.Name = "cbSourceTable";
			this.cbSourceTable.Size = new System.Drawing.Size(170, 21);
			this.cbSourceTable.TabIndex = 7;
			//
			// label4
			//
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(192, 56);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(90, 14);
			this.label4.TabIndex = 6;
			this.label4.Text = "&DataTable name:";
			//
			// cbDataSetTable
			//
			this.cbDataSetTable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.Simple;
			this.cbDataSetTable.Location = new System.Drawing.Point(192, 80);
			this.cbDataSetTable.Name = "cbDataSetTable";
			this.cbDataSetTable.Size = new System.Drawing.Size(170, 21);
			this.cbDataSetTable.TabIndex = 8;
			//
			// label5
			//
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(16, 112);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(98, 14);
			this.label5.TabIndex = 9;
			this.label5.Text = "&Column mappings:";
			//
			// btDelete
			//
			this.btDelete.Location = new System.Drawing.Point(376, 272);
			this.btDelete.Name = "btDelete";
			this.btDelete.Size = new System.Drawing.Size(75, 25);
			this.btDelete.TabIndex = 11;
			this.btDelete.Text = "D&elete";
			this.btDelete.Click += new System.EventHandler(this.btDelete_Click);
			//
			// btReset
			//
			this.btReset.Location = new System.Drawing.Point(376, 312);
			this.btReset.Name = "btReset";
			this.btReset.Size = new System.Drawing.Size(75, 25);
			this.btReset.TabIndex = 12;
			this.btReset.Text = "&Reset";
			this.btReset.Click += new System.EventHandler(this.btReset_Click);
			//
			// dgColumnMappings
			//
			this.dgColumnMappings.CaptionVisible = false;
			this.dgColumnMappings.DataMember = "";
			this.dgColumnMappings.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dgColumnMappings.Location = new System.Drawing.Point(16, 136);
			this.dgColumnMappings.Name = "dgColumnMappings";
			this.dgColumnMappings.Size = new System.Drawing.Size(344, 200);
			this.dgColumnMappings.TabIndex = 10;

			//
			// form
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(462, 351);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.btCancel,
																		  this.btOK,
																		  this.dgColumnMappings,
																		  this.btReset,
																		  this.btDelete,
																		  this.cbDataSetTable,
																		  this.label5,
																		  this.label4,
																		  this.label3,
																		  this.cbSourceTable,
																		  this.label1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "DataTableMappingEditorForm";
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.Text = "Table Mapping";
			((System.ComponentModel.ISupportInitialize)(this.dgColumnMappings)).EndInit();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Rows are collected first and deleted afterwards, because deleting inside the index loop
		/// would shift later rows. The rows are still in the Added state, so Delete removes them
		/// from Rows outright.
		/// </summary>
		private void btDelete_Click(object sender, System.EventArgs e)
		{
			System.Collections.ArrayList arl = new System.Collections.ArrayList();
			for (int i = 0; i < mappingTable.Rows.Count; i++)
				if (i == dgColumnMappings.CurrentRowIndex || dgColumnMappings.IsSelected(i))
					arl.Add(mappingTable.Rows[i]);

			for (int i = 0; i < arl.Count; i++)
				((DataRow)arl[i]).Delete();
			dgColumnMappings.Refresh();
		}

		private void btReset_Click(object sender, System.EventArgs e)
		{
			// Rebuilds from the mapping stored on the table with no schema, so there is no
			// generation prompt and all grid edits are discarded.
			BuildEditForm(null);
		}

		protected override object Instance
		{
			get { return editObject; }
		}
		#endregion
	}
}
