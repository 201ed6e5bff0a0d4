/*
 * Tests design-time pieces that work on a project model: the license wizard, problem grid, project
 * helper and license checker, the adapter and connection editors, the certificate dialog and the
 * typed data set generator. OpenSample copies the sample solution to a new temporary folder on
 * every call, so tests that write files or project entries never touch the shipped sample. NewHost
 * puts a design surface on that copy for editors that need a designer host. Modal forms are driven
 * by WithDialog and ClickThrough, whose timers act on a form from inside its message loop;
 * DataSourceDesignTests uses WithDialog too.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Devart.Common;
using Devart.Common.Addin;
using Devart.Common.Design;
using Devart.Common.Wizards;
using Devart.Data.MySql;
using Devart.Data.MySql.Design;
using Hosts.Ide;
using Xunit;

namespace Backend.Tests
{
  public class DesignTests
  {
    // A fresh copy of the sample solution (a class library and an executable using it).
    private static StandInDte OpenSample()
    {
      // A new GUID folder keeps every copy apart; the folders are left behind after the run.
      string folder = Path.Combine(Path.GetTempPath(), "design_" + Guid.NewGuid().ToString("N"));
      foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample"), "*", SearchOption.AllDirectories))
      {
        // The target keeps each file's path relative to Sample, so subfolders are recreated inside
        // the copy.
        string target = folder + file.Substring(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample").Length);
        Directory.CreateDirectory(Path.GetDirectoryName(target));
        File.Copy(file, target);
      }
      return new StandInDte(Path.Combine(folder, "Sample.sln"));
    }

    /// <summary>
    /// Builds a one-row problem table in the column shape that the wizard and grid read: the
    /// project, type 2, a description, the given action and no parameter.
    /// </summary>
    private static DataTable Problems(EnvDTE.Project project, int action)
    {
      var table = new DataTable();
      table.Columns.Add("Project", typeof(object));
      table.Columns.Add("Type", typeof(int));
      table.Columns.Add("Description", typeof(string));
      table.Columns.Add("Action", typeof(int));
      table.Columns.Add("Parameter1", typeof(object));
      table.Rows.Add(project, 2, "No license information", action, null);
      return table;
    }

    // A design surface for a form of the sample's App project.
    private static IDesignerHost NewHost(StandInDte dte)
    {
      // The surface gets App's Program.cs as its EnvDTE.ProjectItem before it loads a plain Form
      // root, and the host it returns is what editors use as their designer host.
      var surface = new DesignSurface();
      ((IServiceContainer)surface.GetService(typeof(IServiceContainer))).AddService(typeof(EnvDTE.ProjectItem),
        dte.Solution.Item("App").ProjectItems.Item("Program.cs"));
      surface.BeginLoad(typeof(Form));
      return (IDesignerHost)surface.GetService(typeof(IDesignerHost));
    }

    // Runs a modal dialog and acts on it, as a user would, once it is open.
    internal static void WithDialog<T>(Action<T> act, Action show) where T : Form
    {
      Exception failure = null;
      // Forms already open are recorded, so that only a dialog opened by show matches.
      var before = Application.OpenForms.Cast<Form>().ToList();
      using (var timer = new Timer { Interval = 200 })
      {
        timer.Tick += (sender, e) =>
        {
          var form = Application.OpenForms.OfType<T>().FirstOrDefault(open => !before.Contains(open));
          if (form == null)
            return;
          // Stopped first, so act runs once.
          timer.Stop();
          try
          {
            act(form);
          }
          catch (Exception exception)
          {
            // An exception inside the tick handler would otherwise be lost. It is kept, the dialog
            // is closed so that show returns, and it is rethrown after the timer is disposed.
            failure = exception;
            form.Close();
          }
        };
        timer.Start();
        // show blocks in the modal loop while the timer ticks.
        show();
      }
      if (failure != null)
        throw failure;
    }

    // Clicks Next on each page of the modal wizard, as a user would, until it closes.
    private static DialogResult ClickThrough(Func<DialogResult> run)
    {
      using (var timer = new Timer { Interval = 200 })
      {
        timer.Tick += (sender, e) =>
        {
          // Presses Next on each tick while the wizard is open; once it closes, ticks find no form
          // and run returns.
          var form = Application.OpenForms.OfType<LicenseWizardForm>().FirstOrDefault();
          if (form != null)
            form.btNext.PerformClick();
        };
        timer.Start();
        return run();
      }
    }

    /// <summary>
    /// Both actions add licenses.licx, naming MySqlConnection with its assembly's full name, to the
    /// library as an embedded resource. Only action 3 also writes licenses.config, naming App.exe,
    /// the executable that uses the library.
    /// </summary>
    [Theory]
    [InlineData(1)]
    [InlineData(3)]
    public void LicenseWizardWritesLicxAsEmbeddedResourceAndTheConfig(int action)
    {
      var library = OpenSample().Solution.Item("Library");
      var row = Problems(library, action).Rows[0];
      Assert.Equal(DialogResult.OK, ClickThrough(() => new LicenseWizard().RunWizard(row, typeof(MySqlConnection))));
      // The wizard writes both files into the library's Properties folder.
      string folder = Path.Combine(Path.GetDirectoryName(library.FullName), "Properties");
      Assert.Equal("Devart.Data.MySql.MySqlConnection, " + typeof(MySqlConnection).Assembly.FullName,
        File.ReadAllText(Path.Combine(folder, "licenses.licx")).Trim());
      var licx = VsProjectHelper.FindProjectItems(library, "licenses.licx").Single();
      Assert.Equal(VSLangProj.prjBuildAction.prjBuildActionEmbeddedResource, VsProjectHelper.GetPropertyValue(licx.Properties, "BuildAction"));
      Assert.Contains("<EmbeddedResource Include=\"Properties\\licenses.licx\" />", File.ReadAllText(library.FullName));
      string config = Path.Combine(folder, "licenses.config");
      Assert.Equal(action == 3, File.Exists(config));
      if (action == 3)
        Assert.Equal("App.exe", File.ReadAllText(config).Trim());
    }

    /// <summary>
    /// The grid shows one button per problem row and raises its event with that button as sender,
    /// whose Tag is the row.
    /// </summary>
    [Fact]
    public void ProblemGridRaisesFixRequestedWithItsRow()
    {
      var table = Problems(OpenSample().Solution.Item("Library"), 1);
      using (var form = new Form())
      {
        var grid = new ProjectGridPanel { Width = 560, Height = 100 };
        object fixedRow = null;
        grid.FixRequested += (sender, e) => fixedRow = ((Button)sender).Tag;
        grid.Data = table;
        form.Controls.Add(grid);
        form.Show();
        grid.RowsPanel.Controls.OfType<Button>().Single().PerformClick();
        Assert.Same(table.Rows[0], fixedRow);
      }
    }

    [Fact]
    public void ProjectHelperFindsTheExecutablesUsingALibrary()
    {
      var solution = OpenSample().Solution;
      var projects = new ArrayList();
      // Collects the executable projects that use the library, which here is App only.
      VsProjectHelper.CollectExecutableProjects(solution, solution.Item("Library"), projects);
      Assert.Equal(new object[] { solution.Item("App") }, projects.ToArray());
      Assert.Null(VsProjectHelper.FindReference(solution.Item("Library"), "App"));
      // The library does not reference App, and the item lookup matches "properties" regardless of
      // case.
      Assert.Equal("Properties", VsProjectHelper.FindProjectItems(solution.Item("Library"), "properties").Single().Name);
    }

    // No registry license and no product file list is found (the hidden names stay undecoded), so
    // the block made for a component does not validate: it carries no license data.
    [Fact]
    public void LicenseCheckAnswersNotLicensed()
    {
      string config = Path.Combine(Path.GetDirectoryName(OpenSample().Solution.FullName), "licenses.config");
      // Places a licenses.config naming App.exe beside the solution, which the checker then reads
      // and uses.
      File.WriteAllText(config, "App.exe");
      var checker = LicenseChecker.GetInstance();
      Assert.Null(checker.ReadLicenseLines(config));
      string info, missed;
      // The test pins the return codes as they are: 1 from creating the block and 9 from
      // validating it.
      Assert.Equal(1, checker.CreateLicenseBlock("Devart.Data.MySql.MySqlConnection", config, out info, out missed));
      Assert.Equal(9, checker.ValidateLicense(info, "Devart.Data.MySql.MySqlConnection", true, out missed));
    }
  
    /// <summary>
    /// Generates insert, update and delete from "SELECT * FROM customer" and runs them through Fill
    /// and Update: it inserts Alice, changes her city to Oslo and deletes her. A second edit then
    /// clears the delete text, which removes both the command and its sited component.
    /// </summary>
    [Fact]
    public void AdapterEditorGeneratesCommandsThatRunAndDropsRemovedOnes()
    {
      Database.Create("design_adapter", "CREATE TABLE customer (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(50) NOT NULL, city VARCHAR(50))").Close();
      var host = NewHost(OpenSample());
      host.Container.Add(new MySqlConnection(Database.Server + ";Database=design_adapter"), "connection1");
      var adapter = new MySqlDataAdapter();
      host.Container.Add(adapter, "adapter1");
      // Verbs[0] opens the adapter editor, and the same verb is reused for the second edit.
      var verb = host.GetDesigner(adapter).Verbs[0];
      WithDialog<DataAdapterEditorForm>(editor =>
      {
        editor.tbCommands[0].Text = "SELECT * FROM customer";
        editor.btGenerate.PerformClick();
        editor.btOK.PerformClick();
      }, verb.Invoke);
      // The generated update matches rows on the original key alone, through Original_id.
      Assert.EndsWith("WHERE ((`id` = :Original_id))", adapter.UpdateCommand.CommandText);
      Assert.Equal("adapter1InsertCommand", adapter.InsertCommand.Site.Name);
      var table = new DataTable();
      adapter.Fill(table);
      // id is passed as null so the database assigns it through AUTO_INCREMENT.
      table.Rows.Add(null, "Alice", "Riga");
      adapter.Update(table);
      // Clearing and refilling gives the row its assigned id before the update that matches on
      // Original_id.
      table.Clear();
      adapter.Fill(table);
      table.Rows[0]["city"] = "Oslo";
      adapter.Update(table);
      adapter.SelectCommand.Connection.Open();
      Assert.Equal("Oslo", new MySqlCommand("SELECT city FROM customer WHERE name = 'Alice'", adapter.SelectCommand.Connection).ExecuteScalar());
      table.Rows[0].Delete();
      adapter.Update(table);
      Assert.Equal(0L, Convert.ToInt64(new MySqlCommand("SELECT COUNT(*) FROM customer", adapter.SelectCommand.Connection).ExecuteScalar()));
      adapter.SelectCommand.Connection.Close();

      WithDialog<DataAdapterEditorForm>(editor =>
      {
        // tbCommands index 3 holds the delete command, and an empty text removes that command.
        editor.tbCommands[3].Text = "";
        editor.btOK.PerformClick();
      }, verb.Invoke);
      Assert.Null(adapter.DeleteCommand);
      Assert.Null(host.Container.Components["adapter1DeleteCommand"]);
    }

    [Fact]
    public void ConnectionEditorGivesAStoredOrANewConnectionThatOpens()
    {
      var host = NewHost(OpenSample());
      // The stored connection starts with an empty inline string; picking the second entry
      // replaces it with a connection named Sample taken from the sample's configuration file.
      var stored = new DesignConnection("", null, null, SourceType.InlineConnection, null, null);
      WithDialog<MySqlConnectionEditor>(editor =>
      {
        editor.cbConnections.SelectedIndex = 1;
        editor.btOK.PerformClick();
      }, () => new MySqlConnectionEditor(host) { DesignConnection = stored }.ShowDialog());
      Assert.Equal("Sample", stored.Name);
      Assert.Equal(SourceType.ConfigurationFile, stored.SourceType);
      Assert.Contains("Database=design_sample", stored.ConnectionString);

      // The second dialog keeps this inline string and adds only the password, so the resulting
      // string opens.
      var created = new DesignConnection("Host=localhost;User Id=backend", null, null, SourceType.InlineConnection, null, null);
      WithDialog<MySqlConnectionEditor>(editor =>
      {
        editor.tbPassword.Text = "backend";
        editor.btOK.PerformClick();
      }, () => new MySqlConnectionEditor(host) { DesignConnection = created }.ShowDialog());
      Assert.Equal(SourceType.InlineConnection, created.SourceType);
      Assert.Null(created.StoredConnectionStringName);
      using (var connection = new MySqlConnection(created.ConnectionString))
      {
        connection.Open();
        Assert.Equal(ConnectionState.Open, connection.State);
      }
    }

    [Fact]
    public void CertificateDialogGivesFileStorageOrAnEmbeddedProjectResource()
    {
      var dte = OpenSample();
      string copy;
      using (var form = new CertificateLocationForm(NewHost(dte)))
      {
        form.SetFullLocation("storage://My.server");
        Assert.Equal(CertificateLocationForm.CertificateType.Storage, form.GetCertificateType());
        Assert.Equal("storage://My.server", form.GetFullLocation());
        form.SetFullLocation("/etc/client.pem");
        Assert.Equal("file:///etc/client.pem", form.GetFullLocation());
        string certificate = Path.Combine(Path.GetTempPath(), "design_client.pem");
        File.WriteAllText(certificate, "-----BEGIN CERTIFICATE-----");
        form.SetFullLocation("resource://" + certificate);
        form.Show();
        ((Button)form.Controls["btOk"]).PerformClick();
        Assert.Equal("resource://" + certificate, form.GetFullLocation());
        ((Button)form.Controls["btOk"]).PerformClick();
        // The copy is the renamed file in App's folder; it is checked after the form is disposed.
        copy = Path.Combine(Path.GetDirectoryName(dte.Solution.Item("App").FullName), "design_client1.pem");
        Assert.Equal("resource://" + copy, form.GetFullLocation());
      }
      var app = dte.Solution.Item("App");
      Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(app.FullName), "design_client.pem")));
      Assert.True(File.Exists(copy));
      Assert.Contains("<EmbeddedResource Include=\"design_client.pem\" />", File.ReadAllText(app.FullName));
      Assert.Contains("<EmbeddedResource Include=\"design_client1.pem\" />", File.ReadAllText(app.FullName));
    }

    /// <summary>
    /// Generate returns nonzero and a zero length for bad XML. On success it returns 0 and a
    /// COM-allocated buffer of C# source, which compiles against the provider assembly and derives
    /// the data set and its table from MySqlDataSet and MySqlDataTable.
    /// </summary>
    [Fact]
    public void GeneratedDataSetCompilesOnTheProviderTypes()
    {
      string schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample", "App", "CustomerDataSet.xsd"));
      // Generate writes the buffer pointer into output[0] and the byte length into length.
      var output = new IntPtr[1];
      uint length;
      var generator = new MySqlDataSetGenerator();
      Assert.NotEqual(0, generator.Generate("Bad.xsd", "<schema", "App", output, out length, null));
      Assert.Equal(0u, length);
      Assert.Equal(0, generator.Generate("CustomerDataSet.xsd", schema, "App", output, out length, null));
      var code = new byte[length];
      System.Runtime.InteropServices.Marshal.Copy(output[0], code, 0, code.Length);
      // The buffer was allocated by Generate, so it is freed with FreeCoTaskMem once the source
      // has been copied out.
      System.Runtime.InteropServices.Marshal.FreeCoTaskMem(output[0]);
      var parameters = new CompilerParameters(new[] { "System.dll", "System.Data.dll", "System.Xml.dll", typeof(MySqlConnection).Assembly.Location }) { GenerateInMemory = true };
      var result = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(parameters, System.Text.Encoding.UTF8.GetString(code));
      // Warnings are ignored, and the text of every error is listed when the assertion fails.
      Assert.Empty(result.Errors.Cast<CompilerError>().Where(error => !error.IsWarning).Select(error => error.ToString()));
      var dataSet = result.CompiledAssembly.GetType("App.CustomerDataSet");
      Assert.Equal("Devart.Data.MySql.MySqlDataSet", dataSet.BaseType.FullName);
      Assert.Equal("Devart.Data.MySql.MySqlDataTable", dataSet.GetNestedType("customerDataTable").BaseType.FullName);
    }
  }
}
