// Does Visual Studio's part for the design-time components: opens the sample solution beside the
// program through the EnvDTE stand-in and starts each job from a button (or from the job named on
// the command line).
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Devart.Common.Addin;
using Devart.Common.Wizards;
using Devart.Data.MySql;
using Hosts.Ide;

static class Program
{
  static StandInDte dte;

  [STAThread]
  static void Main(string[] args)
  {
    dte = new StandInDte(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample", "Sample.sln"));
    var jobs = new[] { Tuple.Create("problems", "Problems and license wizard", (Action)ShowProblems),
      Tuple.Create("surface", "Design surface", (Action)ShowSurface) };
    var job = jobs.FirstOrDefault(item => args.Length > 0 && item.Item1 == args[0]);
    if (job != null)
    {
      job.Item3();
      return;
    }
    var form = new Form { Text = "Design host", Width = 320, Height = 60 + 34 * jobs.Length };
    for (int i = 0; i < jobs.Length; i++)
    {
      var button = new Button { Text = jobs[i].Item2, Left = 10, Top = 10 + 34 * i, Width = 280, Height = 28 };
      button.Click += (sender, e) => Run(jobs.First(item => item.Item2 == ((Button)sender).Text).Item3);
      form.Controls.Add(button);
    }
    Application.Run(form);
  }

  internal static void Run(Action job)
  {
    try
    {
      job();
    }
    catch (Exception e)
    {
      MessageBox.Show(e.ToString(), "Design host", MessageBoxButtons.OK, MessageBoxIcon.Error);
    }
  }

  // The add-in's problems window: a row per project of the solution; a project without
  // licenses.licx gets a Fix button that runs the license wizard.
  static void ShowProblems()
  {
    var form = new Form { Text = "License problems", Width = 580, Height = 220 };
    ShowGrid(form);
    if (Application.MessageLoop)
      form.ShowDialog();
    else
      Application.Run(form);
  }

  static void ShowGrid(Form form)
  {
    var grid = new ProjectGridPanel { Left = 8, Top = 8, Width = 548, Height = 160 };
    grid.FixRequested += (sender, e) =>
    {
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
    var connection = new MySqlConnection(Server);
    connection.Open();
    var command = connection.CreateCommand();
    command.CommandText = "CREATE DATABASE IF NOT EXISTS design2_demo";
    command.ExecuteNonQuery();
    connection.Close();
    var form = new SurfaceForm(Ide(), SurfaceLoader.EmptyForm());
    var designed = (MySqlConnection)form.Host.CreateComponent(typeof(MySqlConnection));
    designed.ConnectionString = Server + ";Database=design2_demo";
    ((MySqlDataSet)form.Host.CreateComponent(typeof(MySqlDataSet))).Connection = designed;
    var script = (MySqlScript)form.Host.CreateComponent(typeof(MySqlScript));
    script.Connection = designed;
    script.ScriptText = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample", "design2_demo.sql"));
    if (Application.MessageLoop)
      form.Show();
    else
      Application.Run(form);
  }

  internal const string Server = "Host=localhost;User Id=backend;Password=backend";

  // The IDE's services for a designer of the sample application's form.
  internal static IServiceProvider Ide()
  {
    var services = new System.ComponentModel.Design.ServiceContainer();
    services.AddService(typeof(EnvDTE._DTE), dte);
    services.AddService(typeof(EnvDTE.Project), dte.Solution.Item("App"));
    return services;
  }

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
