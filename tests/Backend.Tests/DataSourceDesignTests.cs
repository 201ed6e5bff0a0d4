/*
 * Exercises MySqlDataSource's web-design forms and editors directly against a design3_tests
 * database, which the constructor rebuilds from design3_web.sql before each test because xUnit
 * makes a new class instance per test. Each test builds the command, adapter or data source it
 * edits, drives the form through its controls, and then checks what the editor wrote back. That
 * may be command text, type and parameters, generated insert/update/delete commands, previewed
 * rows, a cache-dependency string or a chosen connection. Host acts as the property grid's
 * context, and DesignTests.WithDialog acts on editors that open a modal dialog. The tests rely on
 * the sample script's product rows, such as prices at or above 5.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Devart.Common.Design;
using Devart.Data.MySql;
using Devart.Data.MySql.Design;
using Devart.Data.MySql.Web;
using Xunit;

namespace Backend.Tests
{
  // The forms and editors of MySqlDataSource's web designer that load without the designer itself
  // (Mono has no SqlDataSourceDesigner), on the DesignHost sample's products and suppliers.
  public class DataSourceDesignTests
  {
    /// <summary>
    /// These are the server settings from Database plus the database the constructor recreates;
    /// every test here connects through this string.
    /// </summary>
    private const string Connection = Database.Server + ";Database=design3_tests";

    public DataSourceDesignTests()
    {
      // Drops and recreates design3_tests before each test, so no row inserted, updated or deleted
      // by one test reaches the next. The connection returned has only run the script and is
      // closed at once.
      Database.Create("design3_tests", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample", "design3_web.sql"))).Close();
    }

    // The property grid's or smart-tag panel's part: the edited instance, the drop-down (which
    // picks the item Choose gives) and the services.
    private sealed class Host : ITypeDescriptorContext, IWindowsFormsEditorService
    {
      /// <summary>
      /// This is returned as ITypeDescriptorContext.Instance, so an editor sees the component being
      /// edited through it.
      /// </summary>
      public object Instance { get; set; }
      /// <summary>
      /// DropDownControl calls this with the filled list box, and the index it returns becomes the
      /// selection the editor reads back. It must be set before an editor opens a drop-down,
      /// because a null delegate would throw there.
      /// </summary>
      public Func<ListBox, int> Choose { get; set; }
      /// <summary>
      /// Holds the display texts of the last list shown. It is replaced on every drop-down, so a
      /// test can compare exactly what the editor offered.
      /// </summary>
      public List<string> Offered { get; } = new List<string>();
      /// <summary>
      /// GetService hands this out for ConnectionHelperService; it stays null unless a test sets
      /// it.
      /// </summary>
      public ConnectionHelperService Helper { get; set; }
      /// <summary>
      /// The context gives editors no container and no property descriptor. Changing a component is
      /// always allowed, and changes are not recorded anywhere.
      /// </summary>
      public IContainer Container { get { return null; } }
      public PropertyDescriptor PropertyDescriptor { get { return null; } }
      public bool OnComponentChanging() { return true; }
      public void OnComponentChanged() { }

      public object GetService(Type type)
      {
        // Only two service types are answered: this object as the editor service, and Helper for
        // the connection helper. Any other request gets null.
        return type == typeof(IWindowsFormsEditorService) ? this : type == typeof(ConnectionHelperService) ? Helper : null;
      }

      public void DropDownControl(Control control)
      {
        // The cast holds for the list-box drop-downs these tests open; any other control would
        // throw here.
        var list = (ListBox)control;
        Offered.Clear();
        // GetItemText records each item as the list displays it, which is the text the connection
        // test compares against.
        Offered.AddRange(list.Items.Cast<object>().Select(list.GetItemText));
        // Setting SelectedIndex before returning plays the user's pick; the editor reads the
        // selection once DropDownControl returns.
        list.SelectedIndex = Choose(list);
      }

      public void CloseDropDown() { }

      public DialogResult ShowDialog(Form form)
      {
        // Shows the form modally. Callers arrange a WithDialog timer first, so that something acts
        // on the dialog and closes it.
        return form.ShowDialog();
      }
    }

    /// <summary>
    /// The command editor, in web mode, starts on a Text command with one string parameter and
    /// should show both. The test then switches to a stored procedure, retypes price as Decimal,
    /// adds a row "high" with no type and accepts the form.
    /// </summary>
    [Fact]
    public void CommandEditorWritesTextTypeAndParametersToTheCommand()
    {
      // The SQL text marks the parameter as :price, while the parameter object itself is named
      // "price" without the colon.
      var command = new MySqlCommand("SELECT * FROM product WHERE price >= :price", new MySqlConnection(Connection));
      command.Parameters.Add(new MySqlParameter("price", "5"));
      using (var form = new CommandEditorForm())
      {
        form.InitializeForWebEnvironment();
        form.Component = command;
        // Show loads the command into the controls, so the grid and combo box are only read after
        // it.
        form.Show();
        // Web mode offers exactly Text and StoredProcedure, in that order.
        Assert.Equal(new object[] { CommandType.Text, CommandType.StoredProcedure }, form.cbCommandType.Items.Cast<object>());
        // The grid's cells are name, direction, DbType and value; a parameter made from the string
        // "5" shows as String.
        Assert.Equal(new object[] { "price", ParameterDirection.Input, DbType.String, "5" }, form.dgParameters.Rows[0].Cells.Cast<DataGridViewCell>().Select(cell => cell.Value));
        form.tbCommandText.Text = "product_between";
        form.cbCommandType.SelectedItem = CommandType.StoredProcedure;
        form.dgParameters.Rows[0].Cells[2].Value = DbType.Decimal;
        // The new row has a null DbType cell and an empty value.
        form.dgParameters.Rows.Add("high", ParameterDirection.Input, null, "");
        ((Button)form.AcceptButton).PerformClick();
        // Clicking the accept button sets DialogResult to OK and writes the grid back to the
        // command.
        Assert.Equal(DialogResult.OK, form.DialogResult);
      }
      Assert.Equal("product_between", command.CommandText);
      Assert.Equal(CommandType.StoredProcedure, command.CommandType);
      // price keeps its value 5 under its new Decimal type. high, with no type chosen, comes back
      // as String with an empty value, so its text ends in a space.
      Assert.Equal(new[] { "price Decimal 5", "high String " }, command.Parameters.Cast<MySqlParameter>().Select(parameter => parameter.ParameterName + " " + parameter.DbType + " " + parameter.Value));
    }

    // The adapter editor in web mode, set up as the data source's designer sets it up. The smart
    // tag copies each command with its parameters into the data source; a page fills them by field
    // name, and the old values by Original_{0}.
    [Fact]
    public void GeneratedCommandsTakeAPagesFieldsAndAnEditedCommandTheParametersOfItsText()
    {
      var adapter = new MySqlDataAdapter { SelectCommand = new MySqlCommand("SELECT id, name, price FROM product WHERE price >= :price", new MySqlConnection(Connection)) };
      adapter.SelectCommand.Parameters.Add(new MySqlParameter("price", "5"));
      // Sites the adapter under the data source's name, as the data source's designer does, so the
      // editor generates and names commands through that site.
      new Container().Add(adapter, "MySqlDataSource1");
      DesignTests.WithDialog<DataAdapterEditorForm>(editor =>
      {
        // Generate builds insert, update and delete commands from the original select text. The
        // select text is then replaced, and on OK the select keeps only the parameters of its new
        // text: price is dropped and supplier appears.
        editor.btGenerate.PerformClick();
        editor.tbCommands[0].Text = "SELECT id, name, price FROM product WHERE supplier_id = :supplier";
        editor.btOK.PerformClick();
      }, () => WebDataSource.Configure(adapter));
      Assert.Equal(new[] { "supplier" }, adapter.SelectCommand.Parameters.Cast<MySqlParameter>().Select(parameter => parameter.ParameterName));
      // The select text "SELECT 1" only gives the data source a select command; the test runs
      // insert, update and delete through the view.
      var source = new MySqlDataSource { ConnectionString = Connection, SelectCommand = "SELECT 1", InsertCommand = adapter.InsertCommand.CommandText,
        UpdateCommand = adapter.UpdateCommand.CommandText, DeleteCommand = adapter.DeleteCommand.CommandText };
      // Repeats the smart tag's copy: each generated parameter becomes a web Parameter with the
      // same name and DbType and no default, so its value must come from the dictionaries passed
      // to the view.
      foreach (var copy in new[] { Tuple.Create(adapter.InsertCommand, source.InsertParameters), Tuple.Create(adapter.UpdateCommand, source.UpdateParameters),
        Tuple.Create(adapter.DeleteCommand, source.DeleteParameters) })
        foreach (MySqlParameter parameter in copy.Item1.Parameters)
          copy.Item2.Add(new System.Web.UI.WebControls.Parameter(parameter.ParameterName, parameter.DbType));
      // GetView with an empty name returns the data source's default view.
      var view = ((System.Web.UI.IDataSource)source).GetView("");
      // The callback returns false whenever an error came, which leaves the error unhandled, so a
      // failed insert throws and fails the test.
      view.Insert(new Dictionary<string, string> { { "name", "Mate" }, { "price", "6.10" } }, (rows, error) => error == null);
      // The test expects the inserted row to get id 5; update and delete both address the row by
      // that key.
      var id = new Dictionary<string, int> { { "id", 5 } };
      view.Update(id, new Dictionary<string, string> { { "name", "Yerba" }, { "price", "6.30" } }, null, (rows, error) => error == null);
      using (var connection = new MySqlConnection(Connection))
      {
        connection.Open();
        var check = new MySqlCommand("SELECT CONCAT(name, ' ', price) FROM product WHERE id = 5", connection);
        // ExecuteScalar returns the CONCAT string, so the price is compared with its two decimals.
        Assert.Equal("Yerba 6.30", check.ExecuteScalar());
        view.Delete(id, null, (rows, error) => error == null);
        // After the delete the query finds no row, and ExecuteScalar gives null.
        Assert.Null(check.ExecuteScalar());
      }
    }

    /// <summary>
    /// The previewer fills on Show using the adapter's own parameter value and names the table
    /// after its second argument. Preview refills using the values in the parameter grid. On a
    /// failing query it clears the data and puts the error text in the status label.
    /// </summary>
    [Fact]
    public void PreviewerReadsTheRowsForTheParameterValuesAndShowsAnError()
    {
      var adapter = new MySqlDataAdapter { SelectCommand = new MySqlCommand("SELECT name FROM product WHERE price >= :price ORDER BY price", new MySqlConnection(Connection)) };
      adapter.SelectCommand.Parameters.Add(new MySqlParameter("price", "5"));
      using (var previewer = new DataPreviewer(adapter, "DataSource", null, true))
      {
        previewer.Show();
        var rows = (DataTable)previewer.dgData.DataSource;
        Assert.Equal("DataSource", rows.TableName);
        // With price >= 5 ordered by price, the sample gives Cocoa then Coffee; raising the value
        // to 7 leaves only Coffee.
        Assert.Equal(new object[] { "Cocoa", "Coffee" }, rows.Rows.Cast<DataRow>().Select(row => row[0]));
        // Column 1 of the parameter grid holds the value, and Preview reads it from there.
        previewer.dgParameters.Rows[0].Cells[1].Value = "7";
        previewer.btPreview.PerformClick();
        Assert.Equal(new object[] { "Coffee" }, ((DataTable)previewer.dgData.DataSource).Rows.Cast<DataRow>().Select(row => row[0]));
        // The changed text is used on the next Preview, because the previewer runs the adapter's
        // current command.
        adapter.SelectCommand.CommandText = "SELECT name FROM missing";
        previewer.btPreview.PerformClick();
        Assert.Null(previewer.dgData.DataSource);
        Assert.Contains("missing", previewer.lbStatus.Text);
      }
    }

    [Fact]
    public void CacheDependencyEditorTicksTablesOfTheDatabaseAndKeepsOtherEntries()
    {
      // SqlCacheDependency holds database:table pairs separated by semicolons. The editor lists
      // only the tables of the connection's database and ticks those already named for it. It
      // leaves the other database's entry as it was.
      var source = new MySqlDataSource { ConnectionString = Connection, SqlCacheDependency = "other:orders;design3_tests:product" };
      var host = new Host { Instance = source };
      object value = null;
      // The editor's dialog is a plain Form, so WithDialog takes the first new Form that opens.
      DesignTests.WithDialog<Form>(form =>
      {
        var tables = form.Controls.OfType<CheckedListBox>().Single();
        // The list shows the two tables of design3_tests, and only product is ticked, because only
        // product is named for this database.
        Assert.Equal(new object[] { "product", "supplier" }, tables.Items.Cast<object>());
        Assert.Equal(new object[] { "product" }, tables.CheckedItems.Cast<object>());
        // Ticking supplier appends design3_tests:supplier after the existing entries, as the
        // expected string below shows.
        tables.SetItemChecked(1, true);
        ((Button)form.AcceptButton).PerformClick();
      }, () => value = new MySqlDataSourceSqlCacheDependencyEditor().EditValue(host, host, source.SqlCacheDependency));
      Assert.Equal("other:orders;design3_tests:product;design3_tests:supplier", value);
    }

    /// <summary>
    /// DbConnectionEditor's drop-down lists "(none)", "New..." and then the container's connections
    /// by name. Choose picks by index: the connection's index returns the connection, and index 0
    /// returns null even when a connection was set before.
    /// </summary>
    [Fact]
    public void ConnectionDropDownOffersTheConnectionsBesideTheComponent()
    {
      var container = new Container();
      var connection = new MySqlConnection(Connection);
      container.Add(connection, "mySqlConnection1");
      var source = new MySqlDataSource();
      container.Add(source, "MySqlDataSource1");
      var host = new Host { Instance = source, Choose = list => list.Items.IndexOf(connection) };
      // Set before EditValue, so that GetService can hand this helper to the editor.
      host.Helper = new MySqlConnectionHelperService(host, null);
      Assert.Same(connection, new DbConnectionEditor().EditValue(host, host, null));
      Assert.Equal(new[] { "(none)", "New...", "mySqlConnection1" }, host.Offered);
      host.Choose = list => 0;
      Assert.Null(new DbConnectionEditor().EditValue(host, host, connection));
    }
  }
}
