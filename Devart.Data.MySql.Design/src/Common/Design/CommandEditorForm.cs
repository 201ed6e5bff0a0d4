using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Common.Design
{
	/// <summary>
	/// Edits a command's text, type and parameters (name, direction, type and value); OK writes
	/// them to the command. A web data source is offered only the command types it takes.
	/// </summary>
	public class CommandEditorForm : ComponentEditorForm
	{
		DbCommand command;
		internal ComboBox cbCommandType = new ComboBox();
		internal TextBox tbCommandText = new TextBox();
		internal DataGridView dgParameters = new DataGridView();

		public CommandEditorForm()
		{
			Label lbCommandType = new Label();
			lbCommandType.Text = "Command type:";
			lbCommandType.Location = new Point(12, 15);
			lbCommandType.AutoSize = true;
			cbCommandType.DropDownStyle = ComboBoxStyle.DropDownList;
			cbCommandType.Items.AddRange(new object[] { CommandType.Text, CommandType.StoredProcedure, CommandType.TableDirect });
			cbCommandType.SetBounds(110, 12, 160, 21);
			tbCommandText.Multiline = true;
			tbCommandText.AcceptsReturn = true;
			tbCommandText.ScrollBars = ScrollBars.Both;
			tbCommandText.Font = new Font(FontFamily.GenericMonospace, 9f);
			tbCommandText.SetBounds(12, 42, 472, 120);
			Label lbParameters = new Label();
			lbParameters.Text = "Parameters:";
			lbParameters.Location = new Point(12, 172);
			lbParameters.AutoSize = true;
			dgParameters.SetBounds(12, 190, 472, 110);
			dgParameters.Columns.Add("Name", "Name");
			dgParameters.Columns.Add(NewChoiceColumn("Direction", typeof(ParameterDirection)));
			dgParameters.Columns.Add(NewChoiceColumn("Type", typeof(DbType)));
			dgParameters.Columns.Add("Value", "Value");
			ClientSize = new Size(496, 345);
			Controls.AddRange(new Control[] { lbCommandType, cbCommandType, tbCommandText, lbParameters, dgParameters });
			Text = "Command Editor";
		}

		/// <summary>
		/// Builds a drop-down column holding every value of the enum. ValueType keeps cell values
		/// as enum values, which AcceptChanges casts back.
		/// </summary>
		static DataGridViewColumn NewChoiceColumn(string header, Type enumType)
		{
			DataGridViewComboBoxColumn column = new DataGridViewComboBoxColumn();
			column.HeaderText = header;
			column.ValueType = enumType;
			foreach (object value in Enum.GetValues(enumType))
				column.Items.Add(value);
			return column;
		}

		/// <summary>
		/// Hides the base property. The setter loads the command into the editor, and a value that
		/// is not a DbCommand makes the cast throw.
		/// </summary>
		public new IComponent Component
		{
			get { return command; }
			set
			{
				command = (DbCommand)value;
				tbCommandText.Text = command.CommandText;
				cbCommandType.SelectedItem = command.CommandType;
				dgParameters.Rows.Clear();
				foreach (DbParameter parameter in command.Parameters)
					dgParameters.Rows.Add(parameter.ParameterName, parameter.Direction, parameter.DbType, parameter.Value == null ? null : Convert.ToString(parameter.Value));
				if (command.Site != null)
					Text = "Command Editor - " + command.Site.Name;
			}
		}

		public void InitializeForWebEnvironment()
		{
			// A web data source is not offered TableDirect.
			cbCommandType.Items.Remove(CommandType.TableDirect);
		}

		/// <summary>
		/// A parameter needs a name; an empty value cell leaves the value null.
		/// </summary>
		protected override bool AcceptChanges()
		{
			// New parameters are collected first, so a nameless row returns false before the
			// command is touched. An empty Name cell converts to "" and counts as nameless.
			ArrayList parameters = new ArrayList();
			foreach (DataGridViewRow row in dgParameters.Rows) {
				if (row.IsNewRow)
					continue;
				string name = Convert.ToString(row.Cells[0].Value).Trim();
				if (name == "") {
					MessageBox.Show("A parameter has no name.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return false;
				}
				DbParameter parameter = command.CreateParameter();
				parameter.ParameterName = name;
				// Cells left unset default to Input and String.
				parameter.Direction = (ParameterDirection)(row.Cells[1].Value ?? ParameterDirection.Input);
				parameter.DbType = (DbType)(row.Cells[2].Value ?? DbType.String);
				string text = Convert.ToString(row.Cells[3].Value);
				// The value is kept as a string even for numeric types, for example "42".
				parameter.Value = text == "" ? null : text;
				parameters.Add(parameter);
			}
			command.CommandText = tbCommandText.Text;
			command.CommandType = (CommandType)cbCommandType.SelectedItem;
			// The old parameters are replaced, not merged.
			command.Parameters.Clear();
			foreach (DbParameter parameter in parameters)
				command.Parameters.Add(parameter);
			return true;
		}
	}
}
