using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Devart.Common.Design
{
	/// <summary>
	/// Edits a design connection. The provider's editor puts its fields on pnFields and maps them
	/// to and from ConnectionString. The list on top offers the connections stored in the project's
	/// configuration file and those the helper service knows; Test opens the connection.
	/// </summary>
	public class ConnectionEditorForm : Form
	{
		protected object serviceProvider;
		protected ConnectionHelperService connectionHelper;
		protected Panel pnFields;
		DesignConnection designConnection;
		ArrayList knownConnections = new ArrayList();
		DesignConnection selected;
		internal ComboBox cbConnections;
		internal Button btTest;
		internal Button btOK;

		public ConnectionEditorForm() : this(null)
		{
		}

		public ConnectionEditorForm(object serviceProvider)
		{
			this.serviceProvider = serviceProvider;
			Label lbConnections = new Label();
			lbConnections.Text = "Stored:";
			lbConnections.Location = new Point(12, 15);
			lbConnections.AutoSize = true;
			cbConnections = new ComboBox();
			cbConnections.DropDownStyle = ComboBoxStyle.DropDownList;
			cbConnections.Location = new Point(100, 12);
			cbConnections.Width = 272;
			cbConnections.SelectedIndexChanged += new EventHandler(OnConnectionSelected);
			pnFields = new Panel();
			pnFields.Location = new Point(12, 44);
			pnFields.Size = new Size(360, 196);
			btTest = new Button();
			btTest.Text = "Test";
			btTest.Location = new Point(12, 252);
			btTest.Click += new EventHandler(OnTestClick);
			btOK = new Button();
			btOK.Text = "OK";
			btOK.Location = new Point(216, 252);
			btOK.Click += new EventHandler(OnOKClick);
			Button btCancel = new Button();
			btCancel.Text = "Cancel";
			btCancel.DialogResult = DialogResult.Cancel;
			btCancel.Location = new Point(297, 252);
			Controls.AddRange(new Control[] { lbConnections, cbConnections, pnFields, btTest, btOK, btCancel });
			AcceptButton = btOK;
			CancelButton = btCancel;
			ClientSize = new Size(384, 286);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Connection Editor";
		}

		public DesignConnection DesignConnection
		{
			get { return designConnection; }
			set
			{
				designConnection = value;
				ConnectionString = value.ConnectionString;
			}
		}

		public void SetConnectionHelper(ConnectionHelperService helper)
		{
			connectionHelper = helper;
		}

		/// <summary>
		/// The connection string the fields make up.
		/// </summary>
		protected virtual string ConnectionString
		{
			get { return ""; }
			set { }
		}

		protected virtual string ProviderName
		{
			get { return connectionHelper == null ? null : connectionHelper.ProviderAssemblyName; }
		}

		protected virtual DbConnection CreateConnection()
		{
			return connectionHelper.CreateConnection();
		}

		/// <summary>
		/// The name a new inline connection gets.
		/// </summary>
		protected virtual string DefaultName
		{
			get { return ""; }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			AddConfigurationConnections(knownConnections);
			if (connectionHelper != null)
				connectionHelper.AddAppConfigConnections(knownConnections);
			cbConnections.Items.Add("(new connection)");
			foreach (DesignConnection connection in knownConnections)
				cbConnections.Items.Add(connection);
			cbConnections.SelectedIndex = 0;
		}

		/// <summary>
		/// The connection strings of the provider in the configuration file of the designed
		/// document's project.
		/// </summary>
		void AddConfigurationConnections(ArrayList result)
		{
			IIdeProject project = IdeFactory.CreateProject(serviceProvider as IDesignerHost);
			if (project == null)
				return;
			foreach (string name in new string[] { "App.config", "Web.config" }) {
				string path = project.Path + name;
				if (!File.Exists(path))
					continue;
				XElement strings = XDocument.Load(path).Root.Element("connectionStrings");
				if (strings == null)
					continue;
				foreach (XElement add in strings.Elements("add"))
					if ((string)add.Attribute("providerName") == ProviderName)
						result.Add(new DesignConnection((string)add.Attribute("connectionString"), (string)add.Attribute("name"),
							add.Attribute("name").Value + " (Settings)", SourceType.ConfigurationFile, path, (string)add.Attribute("name")));
			}
		}

		void OnConnectionSelected(object sender, EventArgs e)
		{
			selected = cbConnections.SelectedItem as DesignConnection;
			if (selected != null)
				ConnectionString = selected.ConnectionString;
		}

		void OnTestClick(object sender, EventArgs e)
		{
			try {
				using (DbConnection connection = CreateConnection()) {
					connection.ConnectionString = ConnectionString;
					connection.Open();
				}
				MessageBox.Show("Connection test succeeded.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
			} catch (Exception exception) {
				MessageBox.Show(exception.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// A stored connection left unchanged keeps its name and reference; otherwise the
		/// connection becomes an inline one.
		/// </summary>
		void OnOKClick(object sender, EventArgs e)
		{
			if (designConnection == null)
				designConnection = new DesignConnection("", null, null, SourceType.InlineConnection, null, null);
			string connectionString = ConnectionString;
			bool stored = selected != null && ConnectionEquals(selected.ConnectionString, connectionString);
			designConnection.ConnectionString = connectionString;
			designConnection.Name = stored ? selected.Name : DefaultName;
			designConnection.SourceType = stored ? selected.SourceType : SourceType.InlineConnection;
			designConnection.PropertyReference = stored ? selected.PropertyReference : null;
			designConnection.StoredConnectionStringName = stored ? selected.StoredConnectionStringName : null;
			DialogResult = DialogResult.OK;
		}

		static bool ConnectionEquals(string first, string second)
		{
			System.Data.Common.DbConnectionStringBuilder builder = new System.Data.Common.DbConnectionStringBuilder();
			builder.ConnectionString = first;
			return builder.EquivalentTo(new System.Data.Common.DbConnectionStringBuilder { ConnectionString = second });
		}
	}
}
