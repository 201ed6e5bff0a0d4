/*
 * Dialog that edits the text of a table's select, insert, update and delete commands, one tab
 * each. Index i in commands names both the table property and the text box, so one position always
 * means one command. On accept, an emptied box removes a hidden command, and any other box gets a
 * command, created if missing, whose text, connection and parameters are rewritten before it is
 * assigned back through the descriptor.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Devart.Common.Design
{
	/// <summary>
	/// "Configure Data Table": the SQL of the table's four commands. A command the table lacks is
	/// created hidden in the designer's container; one whose text is cleared is destroyed. Each
	/// ":name" in the text becomes a parameter bound to the column of that name.
	/// </summary>
	internal class DbDataTableConfigForm : ComponentEditorForm
	{
		/// <summary>
		/// Order ties tab i, textBoxes[i] and the property read by Command(i); tab titles drop
		/// "Command", e.g. "Select".
		/// </summary>
		static readonly string[] commands = { "SelectCommand", "InsertCommand", "UpdateCommand", "DeleteCommand" };
		private readonly DbDataTable table;
		private readonly IDesignerHost host;
		/// <summary>
		/// Factory for the provider's command type; its result must be a DbCommand, since it is
		/// cast to one.
		/// </summary>
		private readonly Func<IDbCommand> createCommand;
		private readonly TextBox[] textBoxes = new TextBox[commands.Length];

		public DbDataTableConfigForm(DbDataTable table, IDesignerHost host, Func<IDbCommand> createCommand)
		{
			this.table = table;
			this.host = host;
			this.createCommand = createCommand;
			Text = "Configure " + table.TableName;
			TabControl tabs = new TabControl();
			tabs.SetBounds(8, 8, 480, 256);
			tabs.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			for (int i = 0; i < commands.Length; i++)
			{
				TabPage page = new TabPage(commands[i].Replace("Command", ""));
				textBoxes[i] = new TextBox();
				textBoxes[i].Multiline = true;
				textBoxes[i].ScrollBars = ScrollBars.Vertical;
				textBoxes[i].Font = new Font(FontFamily.GenericMonospace, 9);
				textBoxes[i].Dock = DockStyle.Fill;
				DbCommand command = Command(i);
				textBoxes[i].Text = command == null ? "" : command.CommandText;
				page.Controls.Add(textBoxes[i]);
				tabs.TabPages.Add(page);
			}
			Controls.Add(tabs);
			// No accept button, so Enter in the multiline boxes adds a new line instead of closing
			// the dialog.
			AcceptButton = null;
		}

		private DbCommand Command(int index)
		{
			// Read through the property descriptor; null when the table has no command in that
			// slot.
			return (DbCommand)TypeDescriptor.GetProperties(table)[commands[index]].GetValue(table);
		}

		protected override bool AcceptChanges()
		{
			for (int i = 0; i < commands.Length; i++)
			{
				PropertyDescriptor property = TypeDescriptor.GetProperties(table)[commands[i]];
				DbCommand command = Command(i);
				string text = textBoxes[i].Text.Trim();
				if (text.Length == 0)
				{
					// An empty box removes only a command hidden from the design surface; a
					// visible command stays set on the table.
					if (command != null && !command.DesignTimeVisible)
					{
						property.SetValue(table, null);
						host.DestroyComponent(command);
					}
					continue;
				}
				if (command == null)
				{
					// A new command is hidden and named from the table's site name and the
					// property, e.g. table1InsertCommand, made unique in the host.
					command = (DbCommand)createCommand();
					command.DesignTimeVisible = false;
					host.Container.Add(command, DesignHelpers.GetUniqueComponentName(host, table.Site.Name + commands[i], true));
				}
				command.CommandText = text;
				command.Connection = table.Connection;
				// Parameters are rebuilt from the text on every accept, so settings made on them
				// earlier are not kept.
				command.Parameters.Clear();
				// Quoted strings, with backslash escapes, and backquoted names are stripped first,
				// so ":x" inside them is ignored. A name is a colon and an identifier not preceded
				// by a colon or word character, so "::x" and "a:x" do not match. Example: "UPDATE
				// t SET a = :a WHERE id = :id AND s = ':b'" gives parameters a and id.
				foreach (Match match in Regex.Matches(Regex.Replace(text, @"'([^'\\]|\\.)*'|`[^`]*`", ""), @"(?<![:\w]):([A-Za-z_]\w*)"))
				{
					DbParameter parameter = command.CreateParameter();
					parameter.ParameterName = match.Groups[1].Value;
					parameter.SourceColumn = match.Groups[1].Value;
					// A name used twice yields one parameter; the first is kept.
					if (command.Parameters.IndexOf(parameter.ParameterName) < 0)
						command.Parameters.Add(parameter);
				}
				property.SetValue(table, command);
			}
			return base.AcceptChanges();
		}
	}
}
