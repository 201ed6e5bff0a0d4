/*
 * Drives a SurfaceForm from the Hosts.Ide sample, holding a connection to design2_tests and a
 * MySqlDataSet; the surface is rebuilt for every test and disposed after it. Each test arms a
 * reaction with When or Answer before calling the verb or editor that opens a modal form. The
 * timer then fires inside that form's message loop, fills controls and clicks buttons, which lets
 * the call return. Assertions check what the designers left: sited component names, hidden
 * commands, columns, rows and parameters, the loader's generated code, and the database itself.
 * The design2_demo.sql script supplies the emp and dept rows the tests count on.
 */
using System;
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Devart.Common;
using Devart.Common.Design;
using Devart.Data.MySql;
using Devart.Data.MySql.Design;
using Hosts.Ide;
using Xunit;

namespace Backend.Tests
{
  // The design surface of the DesignHost example with a connection to design2_tests and a data set
  // on it; each job runs through the designers, editors and serializers the components name.
  public class DesignSurfaceTests : IDisposable
  {
    /// <summary>
    /// This is the surface hosting every component the tests make, and it is disposed after each
    /// test.
    /// </summary>
    private readonly SurfaceForm form;
    /// <summary>
    /// The connection and data set are created through the host, so they are sited and named
    /// mySqlConnection1 and mySqlDataSet1, which later assertions expect.
    /// </summary>
    private readonly MySqlConnection connection;
    private readonly MySqlDataSet dataSet;

    public DesignSurfaceTests()
    {
      // Recreates design2_tests from the script before every test, so changes made by one test
      // never carry over.
      Database.Create("design2_tests", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample", "design2_demo.sql"))).Close();
      // The root form of the empty unit is the surface's first component, which the name
      // assertions skip.
      form = Open(SurfaceLoader.EmptyForm());
      connection = (MySqlConnection)form.Host.CreateComponent(typeof(MySqlConnection));
      connection.ConnectionString = Database.Server + ";Database=design2_tests";
      dataSet = (MySqlDataSet)form.Host.CreateComponent(typeof(MySqlDataSet));
      // Tables added to the data set take this connection, as the serializer test confirms after
      // reading the code back.
      dataSet.Connection = connection;
    }

    public void Dispose()
    {
      form.Dispose();
    }

    /// <summary>
    /// Loads a code unit onto a new surface, whose services offer the sample solution's App project
    /// as EnvDTE.Project. The same path reloads the code that the loader has written.
    /// </summary>
    private static SurfaceForm Open(CodeCompileUnit unit)
    {
      var services = new ServiceContainer();
      var dte = new StandInDte(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample", "Sample.sln"));
      services.AddService(typeof(EnvDTE.Project), dte.Solution.Item("App"));
      return new SurfaceForm(services, unit);
    }

    // Runs action on the first shown form that match accepts, e.g. inside ShowDialog.
    private static void When(Func<Form, bool> match, Action<Form> action)
    {
      // A Windows Forms timer ticks on the UI thread, so it keeps polling every 50 ms while a
      // modal dialog runs its own message loop.
      var timer = new Timer { Interval = 50 };
      timer.Tick += (sender, e) =>
      {
        // InvokeRequired skips forms owned by other threads, and Visible skips forms that are not
        // shown yet.
        var found = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !f.InvokeRequired && f.Visible && match(f));
        if (found == null)
          return;
        // The timer is stopped before acting, so the action runs only once, even if it opens
        // another modal form that pumps messages.
        timer.Stop();
        action(found);
      };
      timer.Start();
    }

    private static void Answer(string button)
    {
      // Presses the first button whose text contains the given word, such as Yes or OK, on a form
      // whose type name contains MessageBox.
      When(f => f.GetType().Name.Contains("MessageBox"), f => f.Controls.OfType<Button>().First(b => b.Text.Contains(button)).PerformClick());
    }

    private static T Find<T>(Form form, string name) where T : Control
    {
      // Searches nested controls too; Single throws if the name is missing or repeated.
      return (T)form.Controls.Find(name, true).Single();
    }

    private static void Click(Form form, string button)
    {
      form.Controls.Find(button, true).OfType<Button>().Single().PerformClick();
    }

    /// <summary>
    /// Adds the table through the data set's designer, which creates it with its select command and
    /// columns, and then returns it by name.
    /// </summary>
    private DbDataTable AddTable(string name)
    {
      ((MySqlDataSetDesigner)form.Host.GetDesigner(dataSet)).AddDataTables(form.Host, dataSet, new[] { name });
      return dataSet.Tables[name];
    }

    private void Verb(IComponent component, string text)
    {
      // Invokes the designer verb with exactly this text; Single fails if no verb or more than one
      // verb has that label.
      form.Host.GetDesigner(component).Verbs.Cast<DesignerVerb>().Single(verb => verb.Text == text).Invoke();
    }

    /// <summary>
    /// This is the editor context for a given instance. DropDownControl hands the control to
    /// DropDown, which a test must set first. GetService answers only the editor service and
    /// returns null for everything else.
    /// </summary>
    private class Context : ITypeDescriptorContext, IWindowsFormsEditorService
    {
      public Context(object instance) { Instance = instance; }
      public object Instance { get; private set; }
      public Action<Control> DropDown;
      public IContainer Container { get { return null; } }
      public PropertyDescriptor PropertyDescriptor { get { return null; } }
      public void OnComponentChanged() { }
      public bool OnComponentChanging() { return true; }
      public object GetService(Type serviceType) { return serviceType == typeof(IWindowsFormsEditorService) ? this : null; }
      public void CloseDropDown() { }
      public void DropDownControl(Control control) { DropDown(control); }
      public DialogResult ShowDialog(Form dialog) { return dialog.ShowDialog(); }
    }

    [Fact]
    public void TablesEditorAddsTheCheckedTablesWithHiddenSelectCommandsAndColumns()
    {
      // Ticks emp in the tables dialog; the editor then adds one table whose select reads all
      // columns and whose columns are sited as table_column.
      When(f => f.Text == "Add Data Tables", f =>
      {
        var list = f.Controls.OfType<CheckedListBox>().Single();
        list.SetItemChecked(list.Items.IndexOf("emp"), true);
        Click(f, "btOK");
      });
      // form.Host is passed as the service provider, which is how the editor reaches the designer
      // host.
      new DbDataSetTablesEditor().EditValue(new Context(dataSet), form.Host, dataSet.Tables);
      var table = dataSet.Tables.Cast<DbDataTable>().Single();
      Assert.Equal("emp", table.TableName);
      Assert.Equal("SELECT * FROM `emp`", table.SelectCommand.CommandText);
      // With DesignTimeVisible false, the select command is kept off the surface's component view.
      Assert.False(table.SelectCommand.DesignTimeVisible);
      Assert.Equal(new[] { "emp_id", "emp_name", "emp_dept_id" }, table.Columns.Cast<DataColumn>().Select(column => column.Site.Name));
      // As an associated component of the table's designer, the select command goes along with the
      // table when designers copy or remove it.
      Assert.Contains(table.SelectCommand, ((ComponentDesigner)form.Host.GetDesigner(table)).AssociatedComponents.Cast<object>());
    }

    [Fact]
    public void ConfigureCreatesHiddenCommandsAndRemovingTheTableDestroysThem()
    {
      var table = AddTable("dept");
      When(f => f is DbDataTableConfigForm, f =>
      {
        // The first control on the third tab takes the update text. Its :name and :id markers
        // become parameters whose source columns are name and id.
        f.Controls.OfType<TabControl>().Single().TabPages[2].Controls[0].Text = "UPDATE dept SET name = :name WHERE id = :id";
        Click(f, "btOK");
      });
      Verb(table, "Configure Data Table...");
      var update = (MySqlCommand)table.UpdateCommand;
      Assert.Equal(new[] { "name", "id" }, update.Parameters.Cast<MySqlParameter>().Select(parameter => parameter.SourceColumn));
      Assert.False(update.DesignTimeVisible);
      // Destroying the table also unsites its hidden update command, so only the root form, the
      // connection and the data set remain.
      form.Host.DestroyComponent(table);
      Assert.Null(update.Site);
      Assert.Equal(new[] { "mySqlConnection1", "mySqlDataSet1" }, form.Host.Container.Components.Cast<IComponent>().Skip(1).Select(component => component.Site.Name));
    }

    [Fact]
    public void PreviewPagesByMaxRecordsAndUpdatesTheDatabase()
    {
      var table = AddTable("emp");
      table.MaxRecords = 5;
      // The update command is given by hand, with parameters bound to the name and id columns, so
      // editing a preview row writes the name back by id.
      table.UpdateCommand = new MySqlCommand("UPDATE emp SET name = :name WHERE id = :id", null);
      table.UpdateCommand.Parameters.Add(new MySqlParameter { ParameterName = "name", SourceColumn = "name" });
      table.UpdateCommand.Parameters.Add(new MySqlParameter { ParameterName = "id", SourceColumn = "id" });
      string[] firstPage = null, secondPage = null;
      Exception lastFailure = null;
      // With MaxRecords 5, each preview page holds five rows, and Next page moves to the next
      // five.
      When(f => f is DataTableEditorForm, f =>
      {
        var preview = (DataTable)Find<DataGridView>(f, "dataGrid").DataSource;
        firstPage = preview.Rows.Cast<DataRow>().Select(row => (string)row["name"]).ToArray();
        Click(f, "btNextPage");
        secondPage = preview.Rows.Cast<DataRow>().Select(row => (string)row["name"]).ToArray();
        // Edits the first row of the second page; the query after the dialog expects that row at
        // id 6.
        preview.Rows[0]["name"] = "Fox";
        Click(f, "btUpdate");
        // Renaming emp makes the next page query fail. Answer arms an OK for the error message
        // box, and Record.Exception shows that the failure is reported in that box and not thrown
        // from the click.
        connection.Open();
        new MySqlCommand("RENAME TABLE emp TO staff", connection).ExecuteNonQuery();
        connection.Close();
        Answer("OK");
        lastFailure = Record.Exception(() => Click(f, "btLast"));
        Click(f, "btCancel");
      });
      Verb(table, "Preview Data...");
      Assert.Equal(new[] { "Ann", "Bob", "Cid", "Dee", "Eve" }, firstPage);
      Assert.Equal(new[] { "Fay", "Gus", "Hal", "Ivy", "Jon" }, secondPage);
      Assert.Null(lastFailure);
      // The edited row is read from the renamed table.
      var command = new MySqlCommand("SELECT name FROM staff WHERE id = 6", connection);
      connection.Open();
      Assert.Equal("Fox", command.ExecuteScalar());
      connection.Close();
      // The preview worked on its own rows, so the designed table still holds none after the
      // dialog closes.
      Assert.Equal(0, table.Rows.Count);
    }

    [Fact]
    public void SmartTagActiveOpensTheTableAndCreateColumnsRebuildsThem()
    {
      var table = AddTable("dept");
      // The table's designer has a single smart-tag list, which offers these items in this order.
      var list = ((ComponentDesigner)form.Host.GetDesigner(table)).ActionLists.Cast<DesignerActionList>().Single();
      Assert.Equal(new[] { "Connection", "Active", "Configure Data Table...", "Preview Data...", "Create columns", "SQL Editor...", "Query Builder...", "Debug..." },
        list.GetSortedActionItems().Cast<DesignerActionItem>().Select(item => item.DisplayName));
      // Setting Active through the list's property descriptor opens the table, which reads the two
      // dept rows.
      TypeDescriptor.GetProperties(list)["Active"].SetValue(list, true);
      Assert.Equal(2, table.Rows.Count);
      var column = table.Columns["name"];
      // Answer is armed first because OnCreateColumns asks its question in a modal box. The method
      // is called through reflection.
      Answer("Yes");
      list.GetType().GetMethod("OnCreateColumns").Invoke(list, null);
      Assert.Equal(new[] { "dept_id", "dept_name" }, table.Columns.Cast<DataColumn>().Select(item => item.Site.Name));
      // The old name column lost its site: it was destroyed and replaced by the new columns, while
      // the rows stayed.
      Assert.Null(column.Site);
      Assert.Equal(2, table.Rows.Count);
    }

    [Fact]
    public void CreateColumnsWithoutSelectCommandReportsTheTableNotConfigured()
    {
      // A table created directly has no select command, so column creation cannot start.
      var table = (MySqlDataTable)form.Host.CreateComponent(typeof(MySqlDataTable));
      table.Connection = connection;
      string message = null;
      When(f => f.GetType().Name.Contains("MessageBox"), f =>
      {
        // The message text is read from the box form's private msgbox_text field before the box is
        // closed.
        message = (string)f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
        f.Close();
      });
      Verb(table, "Create columns");
      // TryCreateColumns reports the same case by returning false.
      Assert.False(DbDataTableDesigner.TryCreateColumns(form.Host, table));
      Assert.Equal("Cannot create columns: table is not configured.", message);
    }

    [Fact]
    public void TableMappingEditorGeneratesTheMappingFromTheSchema()
    {
      var table = AddTable("dept");
      // The mapping editor first asks whether to build the mapping. Yes arms a second wait for the
      // column mapping form, which is accepted as generated.
      When(f => f.GetType().Name.Contains("MessageBox"), f =>
      {
        f.Controls.OfType<Button>().First(b => b.Text.Contains("Yes")).PerformClick();
        When(mapping => mapping is ColumnMappingEditorForm, mapping => Click(mapping, "btOK"));
      });
      new DbDataTableMappingEditor().EditValue(new Context(table), form.Host, table.TableMapping);
      Assert.Equal("dept", table.TableMapping.SourceTable);
      // The generated mapping takes dept as its source table and the id and name data set columns.
      Assert.Equal(new[] { "id", "name" }, table.TableMapping.ColumnMappings.Cast<System.Data.Common.DataColumnMapping>().Select(mapping => mapping.DataSetColumn));
    }

    [Fact]
    public void FieldEditorsTickTheListedFieldsAndWriteTheTickedOnes()
    {
      var table = AddTable("emp");
      // UpdatingKeyFields is a semicolon list; the editor ticks the fields it names.
      table.UpdatingKeyFields = "id";
      var context = new Context(table);
      context.DropDown = control =>
      {
        var list = (CheckedListBox)control;
        Assert.Equal(new object[] { "id" }, list.CheckedItems.Cast<object>());
        list.SetItemChecked(1, true);
      };
      // Ticking the second item, name, beside the already ticked id gives "id;name".
      Assert.Equal("id;name", new MySqlDataTableKeyFieldsEditor().EditValue(context, context, table.UpdatingKeyFields));
      context.DropDown = control => Assert.Empty(((CheckedListBox)control).CheckedItems);
      // With nothing ticked, the returning-fields editor returns null rather than an empty string.
      Assert.Null(new MySqlDataTableReturningFieldsEditor().EditValue(context, context, table.RefreshingFields));
    }

    [Fact]
    public void SerializerWritesTheDataSetAndReadsItBackWithItsTablesOpen()
    {
      var table = AddTable("dept");
      table.Active = true;
      // Save fills the loader's Code text and its Written code unit, which the following lines
      // check and reload.
      form.Loader.Save();
      Assert.Contains("this.mySqlDataSet1.Owner = this;", form.Loader.Code);
      Assert.Contains("this.mySqlDataSet1.Tables.Add(this.dept);", form.Loader.Code);
      Assert.Contains("((System.ComponentModel.ISupportInitialize)(this.dept)).EndInit();", form.Loader.Code);
      using (var loaded = Open(form.Loader.Written))
      {
        // After reloading, the table comes back with its hidden select command and its columns as
        // sited components.
        Assert.Equal(new[] { "mySqlConnection1", "mySqlDataSet1", "dept", "deptSelectCommand", "dept_id", "dept_name" },
          loaded.Host.Container.Components.Cast<IComponent>().Skip(1).Select(component => component.Site.Name));
        var readBack = (MySqlDataSet)loaded.Host.Container.Components["mySqlDataSet1"];
        var dept = readBack.Tables["dept"];
        // The table stays bound to the connection from the same surface, and the table is already
        // active with its two rows.
        Assert.Same(loaded.Host.Container.Components["mySqlConnection1"], dept.Connection);
        Assert.True(dept.Active);
        Assert.Equal(2, dept.Rows.Count);
        Assert.Equal("mySqlDataSet1", readBack.Name);
      }
    }

    // A connection of another designer is written by its key, found when read back while that
    // designer is open, and otherwise waited for through a link.
    [Fact]
    public void ReferenceToAnotherDesignersConnectionIsWrittenByKey()
    {
      var table = AddTable("dept");
      // This connection belongs to another form through Name and Owner and is not sited here, so
      // the serializer writes the key OtherForm.connection for it.
      var other = new MySqlConnection(connection.ConnectionString) { Name = "connection", Owner = new Form { Name = "OtherForm" } };
      table.Connection = other;
      form.Loader.Save();
      Assert.Contains("this.dept.Connection = ((Devart.Data.MySql.MySqlConnection)(Devart.Common.GlobalComponentsCache.GetObjectByName(\"OtherForm.connection\")));", form.Loader.Code);
      using (var loaded = Open(form.Loader.Written))
        Assert.Same(other, ((MySqlDataSet)loaded.Host.Container.Components["mySqlDataSet1"]).Tables["dept"].Connection);
      // After the rename, the lookup of OtherForm.connection during the second load finds nothing.
      // The table's Connection stays null, and a link waiting for that key is recorded instead.
      other.Name = "closed";
      using (var loaded = Open(form.Loader.Written))
      {
        var dept = ((MySqlDataSet)loaded.Host.Container.Components["mySqlDataSet1"]).Tables["dept"];
        Assert.Null(dept.Connection);
        // The link is looked up for the Connection property declared on MySqlDataTable itself.
        Assert.Equal("OtherForm.connection", ComponentReferences.SingletonInstance.GetLink(dept, typeof(MySqlDataTable).GetProperty("Connection", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)).ParentKey);
      }
    }

    [Fact]
    public void ScriptEditorRunsTheEditedTextAndWritesItBack()
    {
      var script = (MySqlScript)form.Host.CreateComponent(typeof(MySqlScript));
      script.Connection = connection;
      When(f => f is MySqlScriptEditor, f =>
      {
        var editor = f.Controls.OfType<RichTextBox>().Single();
        editor.Text = "CREATE TABLE note (id INT); INSERT INTO note VALUES (7)";
        var toolBar = f.Controls.OfType<ToolBar>().Single();
        // The first toolbar button is pressed by invoking the private DbScriptEditorBase handler
        // with the toolbar as sender, which runs the text against the connection.
        typeof(DbScriptEditorBase).GetMethod("toolBar_ButtonClick", BindingFlags.Instance | BindingFlags.NonPublic)
          .Invoke(f, new object[] { toolBar, new ToolBarButtonClickEventArgs(toolBar.Buttons[0]) });
        Click(f, "btOK");
      });
      Verb(script, "Edit Script...");
      Assert.Equal("CREATE TABLE note (id INT); INSERT INTO note VALUES (7)", script.ScriptText);
      // Running the script leaves the connection closed, as it found it.
      Assert.Equal(ConnectionState.Closed, connection.State);
      connection.Open();
      // ExecuteScalar boxes the INT column as int, so it compares equal to 7.
      Assert.Equal(7, new MySqlCommand("SELECT id FROM note", connection).ExecuteScalar());
      connection.Close();
    }
  }
}
