/*
 * Drives the CRM demo's MainForm end to end against MySQL, reaching its private fields and event
 * handlers by reflection and calling the handlers directly in place of real clicks. Dialogs opened
 * with ShowDialog block the click that opens them, so their answers are registered beforehand
 * through When, which polls the open forms on a WinForms timer that ticks inside the modal loop.
 * The constructor rebuilds the tables from the form's own table script, so every test starts from
 * the same data. Scalar checks the server on a connection of its own, apart from the form's.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CrmDemo;
using CrmDemo.Samples;
using Devart.Data.MySql;
using Xunit;

namespace Backend.Tests
{
  // Drives the CRM demo's own MainForm on the display of the test run, against the database
  // crm_test built by the demo's own table script.
  public class CrmTests : IDisposable
  {
    private const string Name = "crm_test";
    private readonly MainForm form = new MainForm();
    private readonly MySqlConnection connection;

    /// <summary>
    /// Static, so it outlives the per-test instances and the database is created only once per test
    /// process.
    /// </summary>
    private static bool created;

    // The database is made once and its tables anew for each test: dropping the database each
    // time would race with pooled sessions of the last test that still select it.
    public CrmTests()
    {
      // The form's table script is the single source of the schema and rows that every test starts
      // from.
      var script = Field<MySqlScript>(form, "scriptTables").ScriptText;
      if (!created)
        Database.Create(Name, "").Close();
      created = true;
      // All six tables are dropped first, so the script's statements meet no leftovers from the
      // last test.
      Scalar("DROP TABLE IF EXISTS company, personcontact, productcategories, products, orders, order_details; " + script);
      connection = Field<MySqlConnection>(form, "connection");
      // The form's connection is pointed at the test database before the form is shown or
      // connected.
      connection.ConnectionString = Database.Server + ";Database=" + Name;
      form.Show();
      // Pumps pending messages so the work that follows Show finishes before the test begins.
      Application.DoEvents();
    }

    public void Dispose()
    {
      connection.Close();
      form.Close();
      form.Dispose();
    }

    private static T Field<T>(object target, string name)
    {
      // Walks up through the base types because GetField does not return private fields that a
      // base class declares.
      for (var type = target.GetType(); type != null; type = type.BaseType)
      {
        var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        if (field != null)
          return (T)field.GetValue(target);
      }
      throw new MissingFieldException(name);
    }

    private static object Call(object target, string name, params object[] arguments)
    {
      for (var type = target.GetType(); type != null; type = type.BaseType)
      {
        // DeclaredOnly makes each type search only its own methods, and the most derived match
        // wins; a name overloaded within one type would make GetMethod throw
        // AmbiguousMatchException.
        var method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
        if (method != null)
          return method.Invoke(target, arguments);
      }
      throw new MissingMethodException(name);
    }

    private void Click(object target, string handler)
    {
      // Handlers take sender and EventArgs; the test instance stands in as sender.
      Call(target, handler, this, EventArgs.Empty);
    }

    // Runs action on the first form that match accepts once it is shown, e.g. inside ShowDialog.
    private static void When(Func<Form, bool> match, Action<Form> action)
    {
      // A WinForms timer ticks on the UI thread only while a message loop runs, which is what lets
      // the action run inside a pending ShowDialog.
      var timer = new Timer { Interval = 50 };
      timer.Tick += (sender, e) =>
      {
        // Forms that exist but are not yet visible are skipped until a later tick.
        var found = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
        if (found == null)
          return;
        // Stopped before the action, so that an action which closes this form or opens another one
        // cannot be entered a second time.
        timer.Stop();
        timer.Dispose();
        action(found);
      };
      timer.Start();
    }

    private void Connect()
    {
      // Registered before the click, because the click blocks until the connect dialog closes;
      // that dialog is confirmed as it stands.
      When(f => f is ConnectForm, f => ((Button)Field<Button>(f, "btConnect")).PerformClick());
      Click(form, "tbConnect_Click");
    }

    private BaseListControl Page(int item)
    {
      // Selecting an item switches the page; DoEvents lets the selection handlers run before
      // currentControl is read.
      Field<ListView>(form, "lvEntityList").Items[item].Selected = true;
      Application.DoEvents();
      return Field<BaseListControl>(form, "currentControl");
    }

    private string Status(string label)
    {
      return Field<ToolStripStatusLabel>(form, label).Text;
    }

    private object Scalar(string sql)
    {
      // MySQL returns COUNT(*) as a BIGINT, which arrives as long, hence the 0L and 4L in the
      // assertions.
      using (var check = new MySqlConnection(Database.Server + ";Database=" + Name))
      {
        check.Open();
        return new MySqlCommand(sql, check).ExecuteScalar();
      }
    }

    private static string ErrorPage()
    {
      return File.ReadAllText(Path.Combine(Path.GetTempPath(), "error.html"));
    }

    // Closes the message box of an error and hands back its text.
    private static Func<string> ErrorMessage()
    {
      // The closure fills message once the box appears; calling the returned function after the
      // click returns null if no error box was shown.
      string message = null;
      When(f => f.Text == "Error", f =>
      {
        message = Field<string>(f, "msgbox_text");
        f.Close();
      });
      return () => message;
    }

    // Fills the editor of the edit dialog the way a user types, then presses OK or Cancel.
    private void Edit(string button, params string[] fields)
    {
      When(f => f is EditForm, f =>
      {
        var editor = f.Controls.OfType<BaseControl>().Single();
        // The strings come as name-value pairs, so ("contactIDTextBox", "9", "lastNameTextBox",
        // "Young") fills two boxes; the count must be even.
        for (int i = 0; i < fields.Length; i += 2)
        {
          var box = Field<TextBox>(editor, fields[i]);
          // Focus moves into each box before its text is set, as it does when a user types into
          // it.
          f.ActiveControl = box;
          box.Text = fields[i + 1];
        }
        Field<Button>(f, button).PerformClick();
      });
    }

    [Fact]
    public void StartShowsTheOrderPage()
    {
      // Before any connect, the form already shows the order page.
      Assert.IsType<OrderListControl>(Field<BaseListControl>(form, "currentControl"));
      Assert.EndsWith(" - Order", form.Text);
    }

    [Fact]
    public void ConnectLoadsAllTablesAndCountsThePage()
    {
      Connect();
      var dataSet = Field<CrmDemoDataSet>(form, "crmDemoDataSet");
      // One count per table, in the data set's table order, all as loaded from the script's rows.
      Assert.Equal(new[] { 4, 3, 4, 6, 5, 3 }, dataSet.Tables.Cast<DataTable>().Select(t => t.Rows.Count).ToArray());
      Assert.Equal("Open", Status("toolStripStatusLabel1"));
      Assert.Equal("4 records count.", Status("toolStripStatusLabel2"));
      Page(0);
      Assert.EndsWith(" - Contact", form.Text);
      Assert.Equal("4 records count.", Status("toolStripStatusLabel2"));
      // Pages shown before count their tables no more.
      Page(1);
      // Connecting again while the company page is current counts that page's table: company has 3
      // rows.
      Connect();
      Assert.Equal("3 records count.", Status("toolStripStatusLabel2"));
    }

    [Fact]
    public void FiltersNarrowTheOrdersAndKeysClearThem()
    {
      Connect();
      var page = (OrderListControl)Field<BaseListControl>(form, "currentControl");
      var company = Field<ComboBox>(page, "companyFilter");
      company.SelectedValue = 1;
      // Setting SelectedValue from code does not raise SelectionChangeCommitted, so its handler is
      // called directly; company 1 has two of the four orders.
      Call(company, "OnSelectionChangeCommitted", EventArgs.Empty);
      Assert.Equal(2, page.dataLink.List.Count);
      // Alt+L clears the filter: all four orders return and the company box is emptied.
      Call(form, "MainForm_KeyDown", form, new KeyEventArgs(Keys.Alt | Keys.L));
      Assert.Equal(4, page.dataLink.List.Count);
      Assert.Equal(-1, company.SelectedIndex);
      var contact = Field<ComboBox>(page, "contactFilter");
      contact.SelectedValue = 3;
      Call(contact, "OnSelectionChangeCommitted", EventArgs.Empty);
      Assert.Equal(3, ((DataRowView)page.dataLink.List[0])["OrderID"]);
      // Alt+A also lifts the contact filter, and the status bar counts all four orders again.
      Call(form, "MainForm_KeyDown", form, new KeyEventArgs(Keys.Alt | Keys.A));
      Assert.Equal(4, page.dataLink.List.Count);
      Assert.Equal("4 records count.", Status("toolStripStatusLabel2"));
    }

    [Fact]
    public void DisconnectClosesTheConnection()
    {
      Connect();
      Call(form, "MainForm_KeyDown", form, new KeyEventArgs(Keys.Alt | Keys.D));
      Assert.Equal(ConnectionState.Closed, connection.State);
      Assert.Equal("Closed", Status("toolStripStatusLabel1"));
      Assert.True(Field<ToolStripButton>(form, "tbConnect").Enabled);
    }

    [Fact]
    public void WrongPasswordShowsTheErrorPage()
    {
      // Only the password differs from a working connection string, so the failure comes from the
      // server's log-in check.
      connection.ConnectionString = "Host=localhost;User Id=backend;Password=wrong;Database=" + Name;
      Connect();
      Assert.Equal(ConnectionState.Closed, connection.State);
      Assert.True(Field<WebBrowser>(form, "webBrowser").Visible);
      Assert.Contains("Access denied", ErrorPage());
      Assert.Contains("The database ", ErrorPage());
    }
  
    [Theory]
    [InlineData(1, "primaryContactComboBox", 3)]
    [InlineData(2, "companyIDComboBox", 2)]
    [InlineData(2, "contactIDComboBox", 3)]
    [InlineData(3, "categoryIDComboBox", 2)]
    public void EditorsShowTheLookUpOfTheSelectedRow(int item, string comboBox, int value)
    {
      Connect();
      var page = Page(item);
      // The company page (item 1) is put on its second row and the other pages on their third; the
      // editor's box must show the look-up value of that row.
      page.dataLink.Position = item == 1 ? 1 : 2;
      object shown = null;
      When(f => f is EditForm, f =>
      {
        shown = Field<ComboBox>(f.Controls.OfType<BaseControl>().Single(), comboBox).SelectedValue;
        Field<Button>(f, "btCancel").PerformClick();
      });
      Click(page, "btEdit_Click");
      Assert.Equal(value, shown);
    }

    [Fact]
    public void CreateEditAndDeleteReachMySql()
    {
      Connect();
      var page = Page(0);
      Edit("btCancel", "contactIDTextBox", "8");
      Click(page, "btCreate_Click");
      // A cancelled create leaves the contact count at 4.
      Assert.Equal(4, page.dataLink.Count);
      Edit("btOK", "contactIDTextBox", "9", "lastNameTextBox", "Young");
      Click(page, "btCreate_Click");
      // OK writes the new row through to MySQL at once, and the page's grid shows five rows.
      Assert.Equal("Young", Scalar("SELECT LastName FROM personcontact WHERE ContactID = 9"));
      Assert.Equal(5, Field<DataGridView>(page, "grid").Rows.Count);
      page.dataLink.Position = 1;
      Edit("btOK", "firstNameTextBox", "Annie");
      Click(page, "btEdit_Click");
      Assert.Equal("Annie", Scalar("SELECT FirstName FROM personcontact WHERE ContactID = 2"));
      // The delete acts on the current row, so the position is first moved to the row whose
      // ContactID is 9.
      page.dataLink.Position = page.dataLink.Find("ContactID", 9);
      Click(page, "btDelete_Click");
      Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM personcontact WHERE ContactID = 9"));
      Assert.Equal("Record deleted successfully.", Status("toolStripStatusLabel2"));
      Assert.Equal(4, page.dataLink.Count);
    }
  
    // Editors are closed, not disposed: their links must not act on the rows of later editors.
    [Fact]
    public void EditorsOfOtherPagesLeaveLaterEditorsAlone()
    {
      Connect();
      Edit("btCancel");
      // Each of these cancelled editors belongs to a different page before the real edit is made
      // on the contact page.
      Click(Page(0), "btCreate_Click");
      Edit("btCancel");
      Click(Page(1), "btCreate_Click");
      var page = Page(0);
      Edit("btOK", "contactIDTextBox", "9", "lastNameTextBox", "Young");
      Click(page, "btCreate_Click");
      Assert.Equal("Young", Scalar("SELECT LastName FROM personcontact WHERE ContactID = 9"));
      // The main form must still be open after the save.
      Assert.True(form.Visible);
    }

    // A look-up box picks from its table without moving the row that table's page points at.
    [Theory]
    [InlineData(0, 1)]
    [InlineData(2, 1)]
    [InlineData(2, 0)]
    [InlineData(1, 0)]
    public void LookUpsLeaveTheRowOfTheirTablesPage(int item, int lookedUp)
    {
      Connect();
      // Position 2 is set on the page of the looked-up table; an edit on another page must leave
      // it there once its editor is cancelled.
      Page(lookedUp).dataLink.Position = 2;
      Edit("btCancel");
      Click(Page(item), "btEdit_Click");
      Assert.Equal(2, Page(lookedUp).dataLink.Position);
    }

    [Fact]
    public void RejectedEditShowsTheServerMessageAndIsUndone()
    {
      Connect();
      var page = Page(1);
      var message = ErrorMessage();
      // The 80-character name is rejected by the server, and the error box's text is checked after
      // the click returns.
      Edit("btOK", "companyNameTextBox", new string('x', 80));
      Click(page, "btEdit_Click");
      Assert.Contains("too long", message());
      Assert.Equal("Harbour Traders", Scalar("SELECT CompanyName FROM company WHERE CompanyID = 1"));
      // Both the server and the bound row keep the old name.
      Assert.Equal("Harbour Traders", ((DataRowView)page.dataLink.Current)["CompanyName"]);
    }

    [Fact]
    public void RejectedNewRowShowsTheMessageAndIsDropped()
    {
      Connect();
      var page = Page(3);
      var message = ErrorMessage();
      // ProductID 1 already exists, so the insert is rejected and the page keeps its five rows.
      Edit("btOK", "productIDTextBox", "1", "productNameTextBox", "Black tea");
      Click(page, "btCreate_Click");
      Assert.Contains("ProductID", message());
      Assert.Equal(5, page.dataLink.Count);
      Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM products WHERE ProductName = 'Black tea'"));
    }

    [Fact]
    public void MissingTableShowsTheTablePageAndCreateRebuildsIt()
    {
      // With orders gone, loading fails and the form shows the missing-table page in place of the
      // data.
      Scalar("DROP TABLE orders");
      Connect();
      Assert.Contains("orders' doesn't exist", ErrorPage());
      Assert.Contains("The table ", ErrorPage());
      // The handler is given the create link as sender; the table comes back with 4 rows, the data
      // set reloads them with constraints on, and the browser is hidden again.
      Call(form, "webBrowser_Navigating", new CreateLink(), new WebBrowserNavigatingEventArgs(new Uri("file:///tmp/create"), ""));
      Assert.Equal(4L, Scalar("SELECT COUNT(*) FROM orders"));
      Assert.Equal(4, Field<CrmDemoDataSet>(form, "crmDemoDataSet").Orders.Rows.Count);
      Assert.True(Field<CrmDemoDataSet>(form, "crmDemoDataSet").EnforceConstraints);
      Assert.False(Field<WebBrowser>(form, "webBrowser").Visible);
    }

    // The create link of the error page: under Mono the browser has no engine and shows no page.
    private class CreateLink : WebBrowser
    {
      public override string StatusText { get { return "file:///tmp/create"; } }
    }

    [Fact]
    public void DatabaseScriptsBuildCrmDemoFromNothing()
    {
      // A database name that does not exist sends the form to the unknown-database page.
      connection.ConnectionString = Database.Server + ";Database=crm_missing";
      Connect();
      Assert.Contains("Unknown database 'crm_missing'", ErrorPage());
      // The steps that follow run the form's two scripts by hand: the base script from the mysql
      // database, then the table script in crm_demo, before OpenTables loads the data.
      connection.Database = "mysql";
      connection.Open();
      Field<MySqlScript>(form, "scriptBase").Execute();
      connection.Database = "crm_demo";
      Field<MySqlScript>(form, "scriptTables").Execute();
      Call(form, "OpenTables");
      Assert.Equal("crm_demo", connection.Database);
      Assert.Equal(5, Field<CrmDemoDataSet>(form, "crmDemoDataSet").Products.Rows.Count);
    }
  }
}
