// Stand-in for the MySQL data provider runtime: what the design-time part (001) asks of it (the
// product name, the adapter's designer, the command builder and the connection string builder).
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;

[assembly: System.Reflection.AssemblyProduct("MySQL Data Provider")]

namespace Devart.Common
{
  public static partial class Utils
  {
    // Set by the designers: the components run inside a design environment.
    public static bool DesignMode { get; set; }
  }

  public class DbConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder
  {
    protected string GetString(string keyword)
    {
      object value;
      return TryGetValue(keyword, out value) ? Convert.ToString(value) : "";
    }
  }
}

namespace Devart.Data.MySql
{
  [Designer("Devart.Data.MySql.Design.MySqlDataAdapterDesigner, Devart.Data.MySql.Design")]
  public partial class MySqlDataAdapter
  {
    public event EventHandler<RowUpdatingEventArgs> RowUpdating;

    protected override void OnRowUpdating(RowUpdatingEventArgs value)
    {
      if (RowUpdating != null)
        RowUpdating(this, value);
    }
  }

  // Builds INSERT, UPDATE and DELETE for the adapter's single-table SELECT; parameters are
  // written ":p1", ":p2", ... and named "p1", "p2", ...
  public sealed class MySqlCommandBuilder : DbCommandBuilder
  {
    public MySqlCommandBuilder()
    {
      QuotePrefix = "`";
      QuoteSuffix = "`";
    }

    public MySqlCommandBuilder(MySqlDataAdapter adapter) : this()
    {
      DataAdapter = adapter;
    }

    public new MySqlCommand GetInsertCommand() { return (MySqlCommand)base.GetInsertCommand(); }

    public new MySqlCommand GetUpdateCommand() { return (MySqlCommand)base.GetUpdateCommand(); }

    public new MySqlCommand GetDeleteCommand() { return (MySqlCommand)base.GetDeleteCommand(); }

    protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
    {
    }

    protected override string GetParameterName(int parameterOrdinal) { return "p" + parameterOrdinal; }

    protected override string GetParameterName(string parameterName) { return parameterName; }

    protected override string GetParameterPlaceholder(int parameterOrdinal) { return ":p" + parameterOrdinal; }

    protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
    {
      if (adapter == DataAdapter)
        ((MySqlDataAdapter)adapter).RowUpdating -= OnRowUpdating;
      else
        ((MySqlDataAdapter)adapter).RowUpdating += OnRowUpdating;
    }

    private void OnRowUpdating(object sender, RowUpdatingEventArgs e)
    {
      RowUpdatingHandler(e);
    }
  }

  public class MySqlConnectionStringBuilder : Devart.Common.DbConnectionStringBuilder
  {
    public MySqlConnectionStringBuilder()
    {
    }

    public MySqlConnectionStringBuilder(string connectionString)
    {
      ConnectionString = connectionString;
    }

    public string Host { get { return GetString("Host"); } set { this["Host"] = value; } }

    public int Port
    {
      get { string port = GetString("Port"); return port == "" ? 3306 : int.Parse(port); }
      set { this["Port"] = value; }
    }

    public string UserId { get { return GetString("User Id"); } set { this["User Id"] = value; } }

    public string Password { get { return GetString("Password"); } set { this["Password"] = value; } }

    public string Database { get { return GetString("Database"); } set { this["Database"] = value; } }
  }
}
