/*
 * Tests the MySQL web components against a web_test database: a data source with automatic paging,
 * a site map provider, and a cache dependency. Create builds the database from the shared
 * WebTables.sql script plus an items table and site map rows for two applications. Select goes
 * through the IDataSource view just as a bound control would, and returns the name column of each
 * row.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Devart.Common.Web;
using Devart.Data.MySql;
using Devart.Data.MySql.Web;
using Devart.Data.MySql.Web.Providers;
using Xunit;

namespace Backend.Tests
{
  public class WebTests
  {
    private const string ConnectionString = Database.Server + ";Database=web_test";

    private static MySqlConnection Create()
    {
      // The script is found relative to the test output directory, five levels up.
      string tables = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../Devart.Data.MySql.Web/WebTables.sql"));
      return Database.Create("web_test", tables +
        "CREATE TABLE items (id INT PRIMARY KEY, name VARCHAR(20));" +
        "INSERT INTO items VALUES (1, 'a'), (2, 'b'), (3, 'c'), (4, 'd'), (5, 'e');" +
        "INSERT INTO aspnet_sitemap VALUES (1, '/App', NULL, '/', 'Home', NULL, NULL), (2, '/App', 1, ' /a ', 'A', 'first', 'x,y')," +
        "(3, '/App', 1, '/b', 'B', NULL, NULL), (4, '/App', 2, '/a/c', 'C', NULL, NULL), (5, '/Other', NULL, '/o', 'Other', NULL, NULL);");
    }

    private static string[] Select(MySqlDataSource source, DataSourceSelectArguments arguments)
    {
      IEnumerable rows = null;
      ((IDataSource)source).GetView("").Select(arguments, data => rows = data);
      return rows.Cast<DataRowView>().Select(row => row["name"].ToString()).ToArray();
    }

    private static MySqlDataSource ItemsSource()
    {
      // With min set to 1, the filter keeps items 2 to 5, named b through e.
      var source = new MySqlDataSource(ConnectionString, "SELECT id, name FROM items WHERE id > :min ORDER BY id") { DataPagingMode = DataPagingMode.Auto };
      source.SelectParameters.Add("min", TypeCode.Int32, "1");
      return source;
    }

    [Fact]
    public void AutoPagingSelectsOnePageSortedWithTheTotal()
    {
      Create().Dispose();
      // Sorted by name descending, the rows are e, d, c, b. Starting at index 1 with two rows
      // gives d and c, while the total still counts all four matches.
      var arguments = new DataSourceSelectArguments("name DESC", 1, 2) { RetrieveTotalRowCount = true };
      Assert.Equal(new[] { "d", "c" }, Select(ItemsSource(), arguments));
      Assert.Equal(4, arguments.TotalRowCount);
    }

    [Fact]
    public void AutoPagingWithoutRowWindowSelectsAllRows()
    {
      Create().Dispose();
      Assert.Equal(new[] { "b", "c", "d", "e" }, Select(ItemsSource(), new DataSourceSelectArguments()));
    }

    [Fact]
    public void AutoPagingRefusesStoredProcedures()
    {
      var source = ItemsSource();
      source.SelectCommandType = SqlDataSourceCommandType.StoredProcedure;
      // A stored procedure command together with automatic paging is expected to throw
      // NotSupportedException.
      Assert.Throws<NotSupportedException>(() => Select(source, new DataSourceSelectArguments(0, 2)));
    }

    [Fact]
    public void SiteMapIsBuiltFromTheApplicationsRows()
    {
      Create().Dispose();
      // Gives the provider a current HTTP context for the localhost root.
      HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(TextWriter.Null));
      var provider = new MySqlSiteMapProvider();
      // The application name is "/app" while the rows say "/App", so the lookup is expected to
      // ignore case. The "/Other" row must not appear.
      provider.Initialize("map", new NameValueCollection { { "connectionStringName", "WebTest" }, { "applicationName", "/app" } });
      var root = provider.RootNode;
      Assert.Equal("Home", root.Title);
      Assert.Equal(new[] { "A", "B" }, root.ChildNodes.Cast<SiteMapNode>().Select(node => node.Title));
      var a = root.ChildNodes[0];
      // A's URL is stored as " /a " and must come back trimmed. Its roles "x,y" split at the
      // comma. C is A's child through parent id 2.
      Assert.Equal(new[] { "/a", "first", "x|y", "C" }, new[] { a.Url, a.Description, string.Join("|", a.Roles.Cast<string>()), a.ChildNodes[0].Title });
    }

    [Fact]
    public void SiteMapNeedsAConnectionString()
    {
      // Both a missing connectionStringName and one that names no known connection string are
      // rejected.
      Assert.Throws<ProviderException>(() => new MySqlSiteMapProvider().Initialize("map", new NameValueCollection()));
      Assert.Throws<ProviderException>(() => new MySqlSiteMapProvider().Initialize("map", new NameValueCollection { { "connectionStringName", "Missing" } }));
    }

    [Fact]
    public void CacheDependencyChangesWhenTheTableChanges()
    {
      using (var connection = Create())
      using (var dependency = new MySqlCacheDependency(new MySqlCommand("SELECT name FROM items", new MySqlConnection(ConnectionString)), ConnectionString, 60))
      {
        // Gives the dependency time to start before the first check, which must report no change.
        Thread.Sleep(1200);
        Assert.False(dependency.HasChanged);
        new MySqlCommand("UPDATE items SET name = 'z' WHERE id = 5", connection).ExecuteNonQuery();
        // Polls for up to 50 × 100 ms, five seconds, for the change to be noticed.
        for (int i = 0; i < 50 && !dependency.HasChanged; i++)
          Thread.Sleep(100);
        Assert.True(dependency.HasChanged);
      }
    }
  }
}
