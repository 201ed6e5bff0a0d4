/*
 * Lays out six labelled inputs for a MySQL connection and converts between them and a connection
 * string in both directions through MySqlConnectionStringBuilder. The base form uses
 * ConnectionString, ProviderName, DefaultName and CreateConnection. Each time the database list
 * drops down, it is refilled by connecting with the current settings and running SHOW DATABASES.
 * The certificate button edits the certificate location through a separate form.
 */
using System;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;
using Devart.Common.Design;

namespace Devart.Data.MySql.Design
{
	/// <summary>
	/// Connection editor of the MySQL provider: host, port, user, password, database (listed from
	/// the server when the list opens) and the SSL certificate's location.
	/// </summary>
	internal class MySqlConnectionEditor : ConnectionEditorForm
	{
		internal TextBox tbHost = new TextBox();
		internal NumericUpDown udPort = new NumericUpDown();
		internal TextBox tbUser = new TextBox();
		internal TextBox tbPassword = new TextBox();
		internal ComboBox cbDatabase = new ComboBox();
		internal TextBox tbCertificate = new TextBox();

		public MySqlConnectionEditor(object serviceProvider) : base(serviceProvider)
		{
			// The up-down's minimum stays at its default of 0, and 3306 is the initial port shown.
			udPort.Maximum = 65535;
			udPort.Value = 3306;
			tbPassword.PasswordChar = '*';
			cbDatabase.DropDown += new EventHandler(OnDatabaseDropDown);
			AddField("Host:", tbHost, 0);
			AddField("Port:", udPort, 1);
			AddField("User Id:", tbUser, 2);
			AddField("Password:", tbPassword, 3);
			AddField("Database:", cbDatabase, 4);
			AddField("SSL certificate:", tbCertificate, 5);
			// Shortening the box by 34 makes room for the 30-wide button with a 4-pixel gap: the
			// box spans 88 to 326 and the button 330 to 360, ending where the other fields end (88
			// + 272).
			tbCertificate.Width -= 34;
			Button btCertificate = new Button();
			btCertificate.Text = "...";
			btCertificate.Bounds = new Rectangle(tbCertificate.Right + 4, tbCertificate.Top - 1, 30, 22);
			btCertificate.Click += new EventHandler(OnCertificateClick);
			pnFields.Controls.Add(btCertificate);
			Text = "MySQL Connection Editor";
		}

		void AddField(string caption, Control field, int row)
		{
			Label label = new Label();
			label.Text = caption;
			// Rows are 32 pixels apart, and each label sits 3 pixels lower to line up with its
			// field's text: row 4 puts the label at 131 and the field at 128.
			label.Location = new Point(0, row * 32 + 3);
			label.AutoSize = true;
			field.Bounds = new Rectangle(88, row * 32, 272, 20);
			pnFields.Controls.Add(label);
			pnFields.Controls.Add(field);
		}

		protected override string ConnectionString
		{
			get
			{
				// Host, port, user and password are always written, while database and certificate
				// are written only when filled, so empty boxes leave those keys out.
				MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
				builder.Host = tbHost.Text;
				builder.Port = (int)udPort.Value;
				builder.UserId = tbUser.Text;
				builder.Password = tbPassword.Text;
				if (cbDatabase.Text != "")
					builder.Database = cbDatabase.Text;
				if (tbCertificate.Text != "")
					builder["SSL Cert"] = tbCertificate.Text;
				return builder.ConnectionString;
			}
			set
			{
				MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(value);
				tbHost.Text = builder.Host;
				udPort.Value = builder.Port;
				tbUser.Text = builder.UserId;
				tbPassword.Text = builder.Password;
				cbDatabase.Text = builder.Database;
				object certificate;
				// A string without the "SSL Cert" key clears the box rather than keeping earlier
				// text.
				tbCertificate.Text = builder.TryGetValue("SSL Cert", out certificate) ? (string)certificate : "";
			}
		}

		protected override string ProviderName
		{
			get { return "Devart.Data.MySql"; }
		}

		protected override DbConnection CreateConnection()
		{
			// The base class's helper chooses the connection when present; otherwise a plain
			// MySqlConnection is used.
			return connectionHelper != null ? connectionHelper.CreateConnection() : new MySqlConnection();
		}

		protected override string DefaultName
		{
			// Host "localhost" and database "test" give "localhost.test"; empty parts still leave
			// the dot.
			get { return tbHost.Text + "." + cbDatabase.Text; }
		}

		void OnDatabaseDropDown(object sender, EventArgs e)
		{
			// The typed text is saved here because clearing the items may reset it, and it is put
			// back at the end.
			string current = cbDatabase.Text;
			cbDatabase.Items.Clear();
			try {
				using (DbConnection connection = CreateConnection()) {
					// Any text "Database=" followed by the typed name is cut from the string
					// before opening, so the listing does not depend on the typed database.
					connection.ConnectionString = ConnectionString.Replace("Database=" + current, "");
					connection.Open();
					DbCommand command = connection.CreateCommand();
					command.CommandText = "SHOW DATABASES";
					using (IDataReader reader = command.ExecuteReader())
						while (reader.Read())
							cbDatabase.Items.Add(reader.GetString(0));
				}
			} catch (Exception exception) {
				// Any failure, from opening to reading, is shown in a message box, and the list
				// keeps whatever names were read before the error.
				MessageBox.Show(exception.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			cbDatabase.Text = current;
		}

		void OnCertificateClick(object sender, EventArgs e)
		{
			// serviceProvider is passed on only when it is an IDesignerHost; otherwise the form
			// gets null.
			using (CertificateLocationForm form = new CertificateLocationForm(serviceProvider as IDesignerHost)) {
				form.SetFullLocation(tbCertificate.Text);
				// The location is written back only on OK.
				if (form.ShowDialog(this) == DialogResult.OK)
					tbCertificate.Text = form.GetFullLocation();
			}
		}
	}
}
