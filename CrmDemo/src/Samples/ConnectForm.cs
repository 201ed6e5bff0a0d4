/*
 * Fills five text boxes from the given connection's string through a DbConnectionStringBuilder.
 * Connect writes the boxes back, reopens that same connection with the new string and sets the
 * dialog result.
 */
using System;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;
using Devart.Data.MySql;

namespace CrmDemo.Samples
{
  /// <summary>
  /// Edits the server, port, user, password and database of the connection and opens it. OK is
  /// returned only with the connection open; a failure raises ConnectionError with the server's
  /// message and closes the dialog with Cancel.
  /// </summary>
  public class ConnectForm : Form
  {
    public delegate void ConnectionErrorHandler(string message);

    public event ConnectionErrorHandler ConnectionError;

    private readonly MySqlConnection connection;
    private readonly DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
    private TextBox tbHost;
    private TextBox tbPort;
    private TextBox tbUser;
    private TextBox tbPassword;
    private TextBox tbDatabase;
    private Button btConnect;
    private Button btCancel;

    public ConnectForm(MySqlConnection connection)
    {
      this.connection = connection;
      InitializeComponent();
      builder.ConnectionString = connection.ConnectionString;
      tbHost.Text = GetValue("Host");
      tbPort.Text = GetValue("Port");
      tbUser.Text = GetValue("User Id");
      tbPassword.Text = GetValue("Password");
      tbDatabase.Text = GetValue("Database");
    }

    private string GetValue(string key)
    {
      object value;
      // A key absent from the string reads as an empty box.
      return builder.TryGetValue(key, out value) ? Convert.ToString(value) : "";
    }

    private void SetValue(string key, string value)
    {
      // An blank box drops the key rather than storing an empty value; for example, a blank Port
      // leaves the built string with no Port entry.
      if (value.Length == 0)
        builder.Remove(key);
      else
        builder[key] = value;
    }

    private void btConnect_Click(object sender, EventArgs e)
    {
      SetValue("Host", tbHost.Text);
      SetValue("Port", tbPort.Text);
      SetValue("User Id", tbUser.Text);
      SetValue("Password", tbPassword.Text);
      SetValue("Database", tbDatabase.Text);
      try
      {
        // The string is replaced only while the connection is closed, and then it is opened with
        // the edited settings.
        connection.Close();
        connection.ConnectionString = builder.ConnectionString;
        connection.Open();
        this.DialogResult = DialogResult.OK;
      }
      catch (Exception ex)
      {
        // Listeners get only the exception message; with none subscribed, the Cancel result is the
        // only sign of failure.
        if (ConnectionError != null)
          ConnectionError(ex.Message);
        this.DialogResult = DialogResult.Cancel;
      }
    }

    /// <summary>
    /// The label sits 3 pixels below the box's top so it lines up with the text; top 38 puts it at
    /// 41.
    /// </summary>
    private TextBox AddField(string text, int top)
    {
      var label = new Label();
      label.AutoSize = true;
      label.Location = new Point(12, top + 3);
      label.Text = text;
      var textBox = new TextBox();
      textBox.Location = new Point(90, top);
      textBox.Size = new Size(180, 20);
      this.Controls.Add(label);
      this.Controls.Add(textBox);
      return textBox;
    }

    /// <summary>
    /// Connect has no DialogResult, so the dialog stays open until its handler sets one.
    /// </summary>
    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.tbHost = AddField("Host:", 12);
      this.tbPort = AddField("Port:", 38);
      this.tbUser = AddField("User:", 64);
      this.tbPassword = AddField("Password:", 90);
      this.tbPassword.UseSystemPasswordChar = true;
      this.tbDatabase = AddField("Database:", 116);
      this.btConnect = new Button();
      this.btConnect.Location = new Point(114, 150);
      this.btConnect.Name = "btConnect";
      this.btConnect.Size = new Size(75, 23);
      this.btConnect.Text = "Connect";
      this.btConnect.Click += new EventHandler(this.btConnect_Click);
      this.btCancel = new Button();
      this.btCancel.DialogResult = DialogResult.Cancel;
      this.btCancel.Location = new Point(195, 150);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new Size(75, 23);
      this.btCancel.Text = "Cancel";
      this.AcceptButton = this.btConnect;
      this.CancelButton = this.btCancel;
      this.ClientSize = new Size(284, 186);
      this.Controls.Add(this.btConnect);
      this.Controls.Add(this.btCancel);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ConnectForm";
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "Connect";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
