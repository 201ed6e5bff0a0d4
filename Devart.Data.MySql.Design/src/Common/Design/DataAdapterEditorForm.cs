using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Common.Design
{
	/// <summary>
	/// Edits the four commands of a data adapter and their connection. Generate builds the insert,
	/// update and delete commands (with their parameters) from the select command through the
	/// provider's command builder; OK writes the commands back through the property descriptors,
	/// so the change service sees each change.
	/// </summary>
	public class DataAdapterEditorForm : Form
	{
		static readonly string[] kinds = new string[] { "Select", "Insert", "Update", "Delete" };

		IDesignerHost designerHost;
		System.Data.Common.DbDataAdapter adapter;
		ArrayList connections = new ArrayList();
		DbCommand[] generated = new DbCommand[4];
		internal ComboBox cbConnection;
		internal TextBox[] tbCommands = new TextBox[4];
		internal Button btGenerate;
		internal Button btOK;

		public DataAdapterEditorForm()
		{
			Label lbConnection = new Label();
			lbConnection.Text = "Connection:";
			lbConnection.Location = new Point(12, 15);
			lbConnection.AutoSize = true;
			cbConnection = new ComboBox();
			cbConnection.DropDownStyle = ComboBoxStyle.DropDownList;
			cbConnection.Location = new Point(90, 12);
			cbConnection.Width = 418;
			TabControl tcCommands = new TabControl();
			tcCommands.Location = new Point(12, 44);
			tcCommands.Size = new Size(496, 290);
			for (int i = 0; i < kinds.Length; i++) {
				TabPage page = new TabPage(kinds[i]);
				tbCommands[i] = new TextBox();
				tbCommands[i].Multiline = true;
				tbCommands[i].ScrollBars = ScrollBars.Both;
				tbCommands[i].Font = new Font(FontFamily.GenericMonospace, 9f);
				tbCommands[i].Dock = DockStyle.Fill;
				page.Controls.Add(tbCommands[i]);
				tcCommands.TabPages.Add(page);
			}
			btGenerate = new Button();
			btGenerate.Text = "Generate Insert, Update and Delete";
			btGenerate.Location = new Point(12, 344);
			btGenerate.Width = 220;
			btGenerate.Click += new EventHandler(OnGenerateClick);
			btOK = new Button();
			btOK.Text = "OK";
			btOK.Location = new Point(352, 366);
			btOK.Click += new EventHandler(OnOKClick);
			Button btCancel = new Button();
			btCancel.Text = "Cancel";
			btCancel.DialogResult = DialogResult.Cancel;
			btCancel.Location = new Point(433, 366);
			Controls.AddRange(new Control[] { lbConnection, cbConnection, tcCommands, btGenerate, btOK, btCancel });
			CancelButton = btCancel;
			ClientSize = new Size(520, 400);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Data Adapter Editor";
		}

		public IDesignerHost DesignerHost
		{
			set { designerHost = value; }
		}

		/// <summary>
		/// Creates the provider's command builder for an adapter.
		/// </summary>
		public Func<object, object> CommandBuilderFactory { get; set; }

		/// <summary>
		/// Creates a new command of the provider.
		/// </summary>
		public Func<IDbCommand> CommandFactory { get; set; }

		/// <summary>
		/// Gives a command the parameters its text names, as the provider reads them.
		/// </summary>
		public Action<DbCommand> DeriveParameters { get; set; }

		public IComponent Component
		{
			set
			{
				adapter = (System.Data.Common.DbDataAdapter)value;
				for (int i = 0; i < kinds.Length; i++)
					tbCommands[i].Text = GetCommand(i) == null ? "" : GetCommand(i).CommandText;
				FillConnections(adapter.SelectCommand == null ? null : adapter.SelectCommand.Connection);
				Text = "Data Adapter Editor - " + (adapter.Site != null ? adapter.Site.Name : adapter.GetType().Name);
			}
		}

		/// <summary>
		/// A web data source has no connection components: its connection stays as it is.
		/// </summary>
		public void InitializeForWebEnvironment()
		{
			cbConnection.Enabled = false;
		}

		DbConnection Connection
		{
			get { return cbConnection.SelectedIndex < 0 ? null : (DbConnection)connections[cbConnection.SelectedIndex]; }
		}

		DbCommand GetCommand(int kind)
		{
			return (DbCommand)TypeDescriptor.GetProperties(adapter)[kinds[kind] + "Command"].GetValue(adapter);
		}

		void FillConnections(DbConnection current)
		{
			if (designerHost != null)
				foreach (IComponent component in designerHost.Container.Components)
					if (component is DbConnection)
						connections.Add(component);
			if (current != null && !connections.Contains(current))
				connections.Add(current);
			foreach (DbConnection connection in connections)
				cbConnection.Items.Add(connection.Site != null ? connection.Site.Name : connection.ConnectionString);
			cbConnection.SelectedIndex = current != null ? connections.IndexOf(current) : connections.Count > 0 ? 0 : -1;
			btGenerate.Enabled = CommandBuilderFactory != null;
		}

		DbCommand NewCommand(string text)
		{
			DbCommand command = CommandFactory != null ? (DbCommand)CommandFactory() : (DbCommand)Activator.CreateInstance(adapter.SelectCommand.GetType());
			command.CommandText = text;
			command.Connection = Connection;
			return command;
		}

		void OnGenerateClick(object sender, EventArgs e)
		{
			try {
				System.Data.Common.DbDataAdapter source = (System.Data.Common.DbDataAdapter)Activator.CreateInstance(adapter.GetType());
				source.SelectCommand = NewCommand(tbCommands[0].Text);
				DbCommandBuilder builder = (DbCommandBuilder)CommandBuilderFactory(source);
				try {
					generated[1] = builder.GetInsertCommand(true);
					generated[2] = builder.GetUpdateCommand(true);
					generated[3] = builder.GetDeleteCommand(true);
				} finally {
					builder.DataAdapter = null;
				}
				for (int i = 1; i < kinds.Length; i++)
					tbCommands[i].Text = generated[i].CommandText;
			} catch (Exception exception) {
				MessageBox.Show(exception.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// A generated command is kept with its parameters while its text is unchanged; an edited
		/// text goes to the existing command, or to a new one, with the parameters the text names;
		/// an empty text removes the command.
		/// </summary>
		void OnOKClick(object sender, EventArgs e)
		{
			for (int i = 0; i < kinds.Length; i++) {
				string text = tbCommands[i].Text.Trim();
				DbCommand existing = GetCommand(i);
				DbCommand value = null;
				if (text != "") {
					if (generated[i] != null && text == generated[i].CommandText.Trim())
						value = generated[i];
					else if (existing != null)
						value = existing;
					else
						value = NewCommand("");
					if (value.CommandText != text) {
						TypeDescriptor.GetProperties(value)["CommandText"].SetValue(value, text);
						if (value != generated[i] && DeriveParameters != null)
							DeriveParameters(value);
					}
					if (cbConnection.Enabled && value.Connection != Connection)
						value.Connection = Connection;
				}
				if (value != existing)
					TypeDescriptor.GetProperties(adapter)[kinds[i] + "Command"].SetValue(adapter, value);
			}
			DialogResult = DialogResult.OK;
		}
	}
}
