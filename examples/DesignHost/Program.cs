// Does Visual Studio's part for the design-time components: opens the sample solution beside the
// program through the EnvDTE stand-in and starts each job from a button (or from the job named on
// the command line).
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Devart.Common.Addin;
using Devart.Common.Design;
using Devart.Common.Wizards;
using Devart.Data.MySql;
using Devart.Data.MySql.Design;
using Hosts.Ide;

/// <summary>
/// Holds the dte that every job reads the sample solution from. Main must set it before any job
/// runs, because NewHost, RunGenerator, Ide and FindProblems all dereference it.
/// </summary>
static class Program
{
  static StandInDte dte;

  [STAThread]
  static void Main(string[] args)
  {
    // The solution path is built from the program's base directory, not from the working
    // directory, so Sample/Sample.sln is found wherever the program is started from.
    dte = new StandInDte(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample", "Sample.sln"));
    // Each job is a tuple of command-line key, button caption and action. The caption is also the
    // key that button clicks look up, so captions must stay unique.
    var jobs = new[] { Tuple.Create("problems", "Problems and license wizard", (Action)ShowProblems),
      Tuple.Create("adapter", "Data adapter designer", (Action)ShowAdapterDesigner),
      Tuple.Create("connection", "Connection editor", (Action)ShowConnectionEditor),
      Tuple.Create("generator", "Typed DataSet generator", (Action)RunGenerator),
      Tuple.Create("surface", "Design surface", (Action)ShowSurface),
      Tuple.Create("webcommand", "Data source command editor", (Action)WebDataSource.ShowCommandEditor),
      Tuple.Create("webconfigure", "Configure data source", (Action)WebDataSource.ShowConfigure),
      Tuple.Create("webpreview", "Preview data source", (Action)WebDataSource.ShowPreview),
      Tuple.Create("webproperties", "Data source properties", (Action)WebDataSource.ShowProperties) };
    // With no arguments or an unknown key, FirstOrDefault yields null and the button form is shown
    // instead. For example, the argument "generator" runs RunGenerator directly and then returns.
    var job = jobs.FirstOrDefault(item => args.Length > 0 && item.Item1 == args[0]);
    if (job != null)
    {
      // No message loop runs here, so the jobs that open forms start one themselves through
      // ShowDialog or Application.Run.
      Run(job.Item3);
      return;
    }
    // The height grows by 34 pixels per job plus 60 for the frame, so nine jobs give 366.
    var form = new Form { Text = "Design host", Width = 320, Height = 60 + 34 * jobs.Length };
    for (int i = 0; i < jobs.Length; i++)
    {
      var button = new Button { Text = jobs[i].Item2, Left = 10, Top = 10 + 34 * i, Width = 280, Height = 28 };
      // The handler finds its job by matching the clicked button's text against the captions.
      button.Click += (sender, e) => Run(jobs.First(item => item.Item2 == ((Button)sender).Text).Item3);
      form.Controls.Add(button);
    }
    Application.Run(form);
  }

  /// <summary>
  /// Any exception from a job is shown in a message box and swallowed, so the host form stays open
  /// after a job fails. Nested handlers call Run again, so their failures are handled the same way.
  /// </summary>
  internal static void Run(Action job)
  {
    try
    {
      job();
    }
    catch (Exception e)
    {
      MessageBox.Show(e.Message, "Design host", MessageBoxButtons.OK, MessageBoxIcon.Error);
    }
  }

  // The add-in's problems window: a row per project of the solution; a project without
  // licenses.licx gets a Fix button that runs the license wizard.
  static void ShowProblems()
  {
    var form = new Form { Text = "License problems", Width = 580, Height = 220 };
    ShowGrid(form);
    ShowDialog(form);
  }

  /// <summary>
  /// ShowAdapterDesigner deletes the "Database=design_sample" text to reach the server before the
  /// database exists, so that text must match exactly.
  /// </summary>
  const string SampleDatabase = "Host=localhost;Port=3306;User Id=backend;Password=backend;Database=design_sample";

  /// <summary>
  /// Inside a running message loop, as after a button click, the form is shown modally. When the
  /// job is launched from the command line no loop runs yet, so Application.Run makes the form the
  /// main window.
  /// </summary>
  internal static void ShowDialog(Form form)
  {
    if (Application.MessageLoop)
      form.ShowDialog();
    else
      Application.Run(form);
  }

  // A design surface holding a connection and a data adapter, with the verbs of the selected
  // component as buttons; Fill and "Add, Update" run the adapter's commands.
  static void ShowAdapterDesigner()
  {
    // Emptying the Database key lets CREATE DATABASE run on first use. Both statements use IF NOT
    // EXISTS, so repeating the job keeps the existing table and its rows.
    using (var setup = new MySqlConnection(SampleDatabase.Replace("Database=design_sample", "")))
    {
      setup.Open();
      new MySqlCommand("CREATE DATABASE IF NOT EXISTS design_sample; CREATE TABLE IF NOT EXISTS design_sample.customer " +
        "(id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(50) NOT NULL, city VARCHAR(50))", setup).ExecuteNonQuery();
    }
    var host = NewHost();
    // The connection and the adapter are sited under fixed names. The list box shows these site
    // names, and the selection handler looks components up by them.
    host.Container.Add(new MySqlConnection(SampleDatabase), "mySqlConnection1");
    var adapter = new MySqlDataAdapter();
    host.Container.Add(adapter, "mySqlDataAdapter1");
    var form = new Form { Text = "Data adapter designer", Width = 700, Height = 480 };
    var components = new ListBox { Left = 8, Top = 8, Width = 200, Height = 150 };
    var verbs = new FlowLayoutPanel { Left = 8, Top = 166, Width = 200, Height = 100 };
    var commands = new TextBox { Left = 216, Top = 8, Width = 460, Height = 150, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both };
    var rows = new DataGridView { Left = 216, Top = 166, Width = 460, Height = 230, ReadOnly = true };
    var table = new DataTable();
    var fill = new Button { Text = "Fill", Left = 216, Top = 404 };
    var name = new TextBox { Left = 300, Top = 404, Width = 120 };
    var city = new TextBox { Left = 426, Top = 404, Width = 120 };
    var update = new Button { Text = "Add, Update", Left = 552, Top = 404, Width = 100 };
    // Rebuilds the component list and prints each adapter command as site name, SQL text and
    // parameter=SourceColumn pairs; a command that is not set shows "(none)". It is called after
    // every verb, since a verb may change the adapter's commands.
    Action refresh = () =>
    {
      components.Items.Clear();
      foreach (IComponent component in host.Container.Components)
        if (component != host.RootComponent)
          components.Items.Add(component.Site.Name);
      commands.Text = string.Join(Environment.NewLine, new[] { adapter.SelectCommand, adapter.InsertCommand, adapter.UpdateCommand, adapter.DeleteCommand }
        .Select(command => command == null ? "(none)" : command.Site.Name + ": " + command.CommandText + " [" + string.Join(", ",
          command.Parameters.Cast<DbParameter>().Select(parameter => parameter.ParameterName + "=" + parameter.SourceColumn)) + "]"));
    };
    components.SelectedIndexChanged += (sender, e) =>
    {
      verbs.Controls.Clear();
      // The selected item is a site name, used as the key into the container's components.
      var designer = host.GetDesigner(host.Container.Components[(string)components.SelectedItem]);
      foreach (DesignerVerb verb in designer.Verbs)
      {
        var button = new Button { Text = verb.Text, Width = 190 };
        // Each verb runs through Run, then refresh shows what the verb did to the commands.
        button.Click += (s, a) => Run(() => { verb.Invoke(); refresh(); });
        verbs.Controls.Add(button);
      }
    };
    // Clearing first makes each Fill show the current rows once instead of appending to the
    // earlier ones.
    fill.Click += (sender, e) => Run(() => { table.Clear(); adapter.Fill(table); rows.DataSource = table; });
    update.Click += (sender, e) => Run(() =>
    {
      // Expects a prior Fill, so the columns are id, name, city in that order. The null id is left
      // to AUTO_INCREMENT, Update sends the new row through the InsertCommand, and the refill
      // shows the id the server assigned.
      table.Rows.Add(null, name.Text, city.Text);
      adapter.Update(table);
      table.Clear();
      adapter.Fill(table);
    });
    form.Controls.AddRange(new Control[] { components, verbs, commands, rows, fill, name, city, update });
    refresh();
    ShowDialog(form);
  }

  // A design surface for a form of the App project, as Visual Studio opens one.
  internal static IDesignerHost NewHost()
  {
    // Registers App/Program.cs as the surface's EnvDTE.ProjectItem service before loading, so
    // designers asking for the project item find one. BeginLoad with typeof(Form) makes a Form the
    // root component.
    var surface = new DesignSurface();
    ((IServiceContainer)surface.GetService(typeof(IServiceContainer))).AddService(typeof(EnvDTE.ProjectItem),
      dte.Solution.Item("App").ProjectItems.Item("Program.cs"));
    surface.BeginLoad(typeof(Form));
    return (IDesignerHost)surface.GetService(typeof(IDesignerHost));
  }

  // The connection editor for a new connection, with the connections the helper service knows;
  // its "..." button opens the certificate dialog. The result is shown and opened.
  static void ShowConnectionEditor()
  {
    // The editor changes this DesignConnection in place, so its Name, SourceType and
    // ConnectionString are read after the dialog closes.
    var connection = new DesignConnection("Host=localhost;User Id=backend", null, null, SourceType.InlineConnection, null, null);
    var host = NewHost();
    using (var editor = new MySqlConnectionEditor(host) { DesignConnection = connection })
    {
      editor.SetConnectionHelper(new MySqlConnectionHelperService(host, IdeFactory.CreateProject(host)));
      if (editor.ShowDialog() != DialogResult.OK)
        return;
    }
    // Opening the edited string checks that it works; a failure reaches Run as a message box.
    using (var opened = new MySqlConnection(connection.ConnectionString))
    {
      opened.Open();
      MessageBox.Show("Name: " + connection.Name + "\nSource: " + connection.SourceType + "\nConnection string: " +
        connection.ConnectionString + "\nOpened, server " + opened.ServerVersion + ", database " + opened.Database, "Connection editor");
    }
  }

  // Visual Studio's custom tool call for App/CustomerDataSet.xsd: the code goes beside it.
  static void RunGenerator()
  {
    var item = dte.Solution.Item("App").ProjectItems.Item("CustomerDataSet.xsd");
    // The EnvDTE FileNames index is 1-based, so 1 takes the item's first file.
    string path = item.get_FileNames(1);
    // The generator returns its output in COM task memory in output[0] and its byte count in
    // length. A nonzero result is treated as failure before the buffer is touched.
    var output = new IntPtr[1];
    uint length;
    if (new MySqlDataSetGenerator().Generate(path, File.ReadAllText(path), "App", output, out length, null) != 0)
      throw new InvalidOperationException("The generator failed.");
    var bytes = new byte[length];
    // The bytes are copied out before FreeCoTaskMem releases the generator's buffer, which is
    // never read again.
    System.Runtime.InteropServices.Marshal.Copy(output[0], bytes, 0, bytes.Length);
    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(output[0]);
    // ChangeExtension replaces ".xsd", so CustomerDataSet.xsd yields CustomerDataSet.Designer.cs
    // in the same folder.
    string target = Path.ChangeExtension(path, ".Designer.cs");
    File.WriteAllBytes(target, bytes);
    var form = new Form { Text = target, Width = 800, Height = 600 };
    form.Controls.Add(new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false,
      Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9f), Text = System.Text.Encoding.UTF8.GetString(bytes) });
    ShowDialog(form);
  }

  /// <summary>
  /// After a Fix click runs the wizard, the grid is removed and rebuilt through recursion, so
  /// FindProblems rescans the project folders and the rows show any licenses.licx the wizard wrote.
  /// </summary>
  static void ShowGrid(Form form)
  {
    var grid = new ProjectGridPanel { Left = 8, Top = 8, Width = 548, Height = 160 };
    grid.FixRequested += (sender, e) =>
    {
      // The Fix button carries its problem row in Tag; the wizard receives that row and the
      // MySqlConnection type.
      Run(() => new LicenseWizard().RunWizard((DataRow)((Button)sender).Tag, typeof(MySqlConnection)));
      form.Controls.Remove(grid);
      ShowGrid(form);
    };
    grid.Data = FindProblems();
    form.Controls.Add(grid);
    grid.AdjustForScrollBar(grid.VerticalScroll.Visible);
  }

  // A form designed in the sample application: a connection to the sample database, a data set
  // on it and a script that fills the database; the tables are added through the data set.
  static void ShowSurface()
  {
    // design2_demo is created on the server first, because the designed connection names that
    // database.
    var connection = new MySqlConnection(Server);
    connection.Open();
    var command = connection.CreateCommand();
    command.CommandText = "CREATE DATABASE IF NOT EXISTS design2_demo";
    command.ExecuteNonQuery();
    connection.Close();
    // The components are created through Host.CreateComponent, so each one gets a site, a designer
    // and a name in the container of the loaded empty Form1.
    var form = new SurfaceForm(Ide(), SurfaceLoader.EmptyForm());
    var designed = (MySqlConnection)form.Host.CreateComponent(typeof(MySqlConnection));
    designed.ConnectionString = Server + ";Database=design2_demo";
    ((MySqlDataSet)form.Host.CreateComponent(typeof(MySqlDataSet))).Connection = designed;
    var script = (MySqlScript)form.Host.CreateComponent(typeof(MySqlScript));
    script.Connection = designed;
    // The script only receives its text here; this method runs nothing.
    script.ScriptText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample", "design2_demo.sql"));
    // The form is shown modelessly when a loop already runs, so it stays open beside the host
    // form.
    if (Application.MessageLoop)
      form.Show();
    else
      Application.Run(form);
  }

  /// <summary>
  /// Has no database, so it can create design2_demo; ShowSurface appends ";Database=design2_demo"
  /// for the designed connection.
  /// </summary>
  internal const string Server = "Host=localhost;User Id=backend;Password=backend";

  // The IDE's services for a designer of the sample application's form.
  internal static IServiceProvider Ide()
  {
    var services = new System.ComponentModel.Design.ServiceContainer();
    services.AddService(typeof(EnvDTE._DTE), dte);
    services.AddService(typeof(EnvDTE.Project), dte.Solution.Item("App"));
    return services;
  }

  /// <summary>
  /// Builds one row per project. A project with licenses.licx anywhere under its folder gets type 0
  /// and action 0. Otherwise OutputType chooses the library text with codes 2 and 3, or the other
  /// text with codes 1 and 1. Parameter1 stays null.
  /// </summary>
  static DataTable FindProblems()
  {
    var table = new DataTable("Problems");
    table.Columns.Add("Project", typeof(object));
    table.Columns.Add("Type", typeof(int));
    table.Columns.Add("Description", typeof(string));
    table.Columns.Add("Action", typeof(int));
    table.Columns.Add("Parameter1", typeof(object));
    foreach (StandInProject project in dte.Solution.Projects)
    {
      // Here an OutputType of 2 counts as a library, and any other value does not.
      bool library = (int)project.Properties.Item("OutputType").Value == 2;
      if (Directory.GetFiles(project.Folder, "licenses.licx", SearchOption.AllDirectories).Any())
        table.Rows.Add(project, 0, "The project holds license information.", 0, null);
      else
        table.Rows.Add(project, library ? 2 : 1, library
          ? "The library uses licensed components; no executable is allowed to use it."
          : "The project uses licensed components but has no licenses.licx.", library ? 3 : 1, null);
    }
    return table;
  }
}
