// The web designer's part for a MySqlDataSource on a page. Its designer derives from System.Design's
// SqlDataSourceDesigner, which Mono lacks, so the designer, its smart-tag list and the editors that
// reach it do not load here: these jobs hand the forms what those give them, and run the editors
// that need no designer from a property grid.
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using Parameter = System.Web.UI.WebControls.Parameter;
using System.Windows.Forms;
using Devart.Common.Design;
using Devart.Data.MySql;
using Devart.Data.MySql.Design;
using Devart.Data.MySql.Web;

public static class WebDataSource
{
  const string Database = Program.Server + ";Database=design3_web";

  // A page's data source, sited as the designer sites it: the products from a price on.
  static MySqlDataSource NewDataSource(IContainer container)
  {
    using (var connection = new MySqlConnection(Program.Server))
    {
      connection.Open();
      new MySqlCommand("CREATE DATABASE IF NOT EXISTS design3_web; USE design3_web; " +
        File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample", "design3_web.sql")), connection).ExecuteNonQuery();
    }
    var source = new MySqlDataSource { ConnectionString = Database, SelectCommand = "SELECT id, name, price FROM product WHERE price >= :price" };
    source.SelectParameters.Add("price", TypeCode.Decimal, "5");
    container.Add(source, "MySqlDataSource1");
    return source;
  }

  // What the command and parameter editors and the smart tag build: a provider command of the
  // data source's select command.
  static MySqlCommand SelectCommand(MySqlDataSource source)
  {
    var command = new MySqlCommand(source.SelectCommand, new MySqlConnection(source.ConnectionString)) { Site = source.Site };
    foreach (Parameter parameter in source.SelectParameters)
      command.Parameters.Add(new MySqlParameter(parameter.Name, parameter.DefaultValue));
    return command;
  }

  static string Describe(DbCommand command)
  {
    return command == null ? "(none)" : command.CommandType + ": " + command.CommandText + " [" + string.Join(", ",
      command.Parameters.Cast<DbParameter>().Select(parameter => parameter.ParameterName + " " + parameter.Direction + " " + parameter.DbType + " = " + parameter.Value)) + "]";
  }

  // The SelectQuery editor's dialog: the command editor in web mode.
  internal static void ShowCommandEditor()
  {
    var command = SelectCommand(NewDataSource(new Container()));
    using (var form = new CommandEditorForm())
    {
      form.InitializeForWebEnvironment();
      form.Component = command;
      if (form.ShowDialog() != DialogResult.OK)
        return;
    }
    MessageBox.Show(Describe(command), "Command editor");
  }

  // "Configure Data Source": the adapter editor in web mode, generating through the MySQL command
  // builder as the data source's designer sets it up.
  internal static void ShowConfigure()
  {
    var source = NewDataSource(new Container());
    var adapter = new MySqlDataAdapter { SelectCommand = SelectCommand(source) };
    new Container().Add(adapter, source.Site.Name);
    if (Configure(adapter) != DialogResult.OK)
      return;
    MessageBox.Show(string.Join(Environment.NewLine, new DbCommand[] { adapter.SelectCommand, adapter.InsertCommand, adapter.UpdateCommand, adapter.DeleteCommand }.Select(Describe)), "Configure Data Source");
  }

  // The adapter editor as the data source's designer and smart tag set it up.
  public static DialogResult Configure(MySqlDataAdapter adapter)
  {
    using (var editor = new DataAdapterEditorForm())
    {
      editor.CommandBuilderFactory = item => new MySqlCommandBuilder((MySqlDataAdapter)item) { ConflictOption = ConflictOption.OverwriteChanges };
      editor.CommandFactory = () => new MySqlCommand();
      editor.DeriveParameters = command => MySqlCommandBuilder.DeriveParameters((MySqlCommand)command);
      editor.InitializeForWebEnvironment();
      editor.Component = adapter;
      return editor.ShowDialog();
    }
  }

  // "Preview Data" on the data source's select command.
  internal static void ShowPreview()
  {
    var source = NewDataSource(new Container());
    using (var previewer = new DataPreviewer(new MySqlDataAdapter { SelectCommand = SelectCommand(source) }, "DataSource", source, true))
      previewer.ShowDialog();
  }

  // A page's design surface with a connection and the data source's smart-tag Connection item,
  // and the data source (Mono's surface cannot make its designer) in a grid that opens its SQL
  // cache dependency editor.
  internal static void ShowProperties()
  {
    var host = Program.NewHost();
    ((IServiceContainer)host.GetService(typeof(IServiceContainer))).AddService(typeof(ConnectionHelperService),
      new MySqlConnectionHelperService(host, IdeFactory.CreateProject(host)));
    host.Container.Add(new MySqlConnection(Database), "mySqlConnection1");
    var tasks = new ConnectionItem();
    host.Container.Add(tasks, "MySqlDataSource1Tasks");
    var source = NewDataSource(new Container());
    var form = new Form { Text = "Data source properties", Width = 480, Height = 560 };
    var connection = new PropertyGrid { SelectedObject = tasks, Dock = DockStyle.Top, Height = 110, ToolbarVisible = false, HelpVisible = false };
    var chosen = new Label { Dock = DockStyle.Top, Height = 40 };
    connection.PropertyValueChanged += (sender, e) => chosen.Text = "Connection: " + (tasks.Connection is DbConnection
      ? ((DbConnection)tasks.Connection).ConnectionString : Convert.ToString(tasks.Connection is DesignConnection ? ((DesignConnection)tasks.Connection).ConnectionString : "(none)"));
    form.Controls.AddRange(new Control[] { new PropertyGrid { SelectedObject = source, Dock = DockStyle.Fill }, chosen, connection });
    Program.ShowDialog(form);
  }

  // The smart-tag panel's Connection item.
  public class ConnectionItem : Component
  {
    [Editor(typeof(DbConnectionEditor), typeof(UITypeEditor))]
    public object Connection { get; set; }
  }
}
