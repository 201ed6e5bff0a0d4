using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Devart.Common;
using Devart.Common.Addin;
using Devart.Common.Design;
using Devart.Common.Wizards;
using Devart.Data.MySql;
using Hosts.Ide;
using Xunit;

namespace Backend.Tests
{
  public class DesignTests
  {
    // A fresh copy of the sample solution (a class library and an executable using it).
    private static StandInDte OpenSample()
    {
      string folder = Path.Combine(Path.GetTempPath(), "design_" + Guid.NewGuid().ToString("N"));
      foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample"), "*", SearchOption.AllDirectories))
      {
        string target = folder + file.Substring(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample").Length);
        Directory.CreateDirectory(Path.GetDirectoryName(target));
        File.Copy(file, target);
      }
      return new StandInDte(Path.Combine(folder, "Sample.sln"));
    }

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

    // Clicks Next on each page of the modal wizard, as a user would, until it closes.
    private static DialogResult ClickThrough(Func<DialogResult> run)
    {
      using (var timer = new Timer { Interval = 200 })
      {
        timer.Tick += (sender, e) =>
        {
          var form = Application.OpenForms.OfType<LicenseWizardForm>().FirstOrDefault();
          if (form != null)
            form.btNext.PerformClick();
        };
        timer.Start();
        return run();
      }
    }

    [Theory]
    [InlineData(1)]
    [InlineData(3)]
    public void LicenseWizardWritesLicxAsEmbeddedResourceAndTheConfig(int action)
    {
      var library = OpenSample().Solution.Item("Library");
      var row = Problems(library, action).Rows[0];
      Assert.Equal(DialogResult.OK, ClickThrough(() => new LicenseWizard().RunWizard(row, typeof(MySqlConnection))));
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
      VsProjectHelper.CollectExecutableProjects(solution, solution.Item("Library"), projects);
      Assert.Equal(new object[] { solution.Item("App") }, projects.ToArray());
      Assert.Null(VsProjectHelper.FindReference(solution.Item("Library"), "App"));
      Assert.Equal("Properties", VsProjectHelper.FindProjectItems(solution.Item("Library"), "properties").Single().Name);
    }

    // No registry license and no product file list is found (the hidden names stay undecoded), so
    // the block made for a component does not validate: it carries no license data.
    [Fact]
    public void LicenseCheckAnswersNotLicensed()
    {
      string config = Path.Combine(Path.GetDirectoryName(OpenSample().Solution.FullName), "licenses.config");
      File.WriteAllText(config, "App.exe");
      var checker = LicenseChecker.GetInstance();
      Assert.Null(checker.ReadLicenseLines(config));
      string info, missed;
      Assert.Equal(1, checker.CreateLicenseBlock("Devart.Data.MySql.MySqlConnection", config, out info, out missed));
      Assert.Equal(9, checker.ValidateLicense(info, "Devart.Data.MySql.MySqlConnection", true, out missed));
    }
  }
}
