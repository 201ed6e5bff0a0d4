// Stand-in for the MySQL data provider runtime: what the design-time part (001) asks of it (the
// product name, the adapter's designer, the command builder with its parameter derivation and the
// connection string builder).
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;

[assembly: System.Reflection.AssemblyProduct("MySQL Data Provider")]

namespace Devart.Common
{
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

  // Builds INSERT, UPDATE and DELETE for the adapter's single-table SELECT. Asked for column names
  // (GetInsertCommand(true), ...), a parameter is named after its column, old values Original_ and
  // IsNull_ plus the column, and written ":name"; otherwise "p1", "p2", ... Each takes its column's type.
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

    // A text command gets a parameter per ":name" outside quotes and comments; a stored routine
    // ("name" or "database.name") gets its parameters as the server lists them, a function's
    // result first.
    public static void DeriveParameters(MySqlCommand command)
    {
      command.Parameters.Clear();
      if (command.CommandType == CommandType.Text)
      {
        string text = command.CommandText ?? "";
        foreach (int i in MySqlCommand.Placeholders(text))
        {
          string parameterName = new Regex(@"\G\w+").Match(text, i + 1).Value;
          if (command.Parameters.IndexOf(parameterName) < 0)
            command.Parameters.Add(new MySqlParameter(parameterName, null));
        }
        return;
      }
      string[] name = command.CommandText.Split('.');
      var query = new MySqlCommand("SELECT parameter_name, parameter_mode, data_type FROM information_schema.parameters " +
        "WHERE specific_schema = COALESCE(:schema, DATABASE()) AND specific_name = :name ORDER BY ordinal_position", command.Connection);
      query.Parameters.Add(new MySqlParameter("schema", name.Length > 1 ? name[0].Trim('`') : null));
      query.Parameters.Add(new MySqlParameter("name", name[name.Length - 1].Trim('`')));
      bool opened = command.Connection.State == ConnectionState.Closed;
      if (opened)
        command.Connection.Open();
      try
      {
        using (var reader = query.ExecuteReader())
          while (reader.Read())
            command.Parameters.Add(new MySqlParameter(reader.IsDBNull(0) ? "RETURN_VALUE" : reader.GetString(0), null)
            {
              Direction = reader.IsDBNull(1) ? ParameterDirection.ReturnValue : reader.GetString(1) == "OUT" ? ParameterDirection.Output
                : reader.GetString(1) == "INOUT" ? ParameterDirection.InputOutput : ParameterDirection.Input,
              DbType = ToDbType(reader.GetString(2))
            });
      }
      finally
      {
        if (opened)
          command.Connection.Close();
      }
    }

    private static DbType ToDbType(string dataType)
    {
      switch (dataType.ToLowerInvariant())
      {
        case "tinyint": return DbType.SByte;
        case "smallint": return DbType.Int16;
        case "mediumint":
        case "int": return DbType.Int32;
        case "bigint": return DbType.Int64;
        case "decimal": return DbType.Decimal;
        case "float": return DbType.Single;
        case "double": return DbType.Double;
        case "date": return DbType.Date;
        case "time": return DbType.Time;
        case "datetime":
        case "timestamp": return DbType.DateTime;
        case "bit": return DbType.Boolean;
        case "binary":
        case "varbinary":
        case "tinyblob":
        case "blob":
        case "mediumblob":
        case "longblob": return DbType.Binary;
        default: return DbType.String;
      }
    }

    protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
    {
      parameter.DbType = new MySqlConnector.MySqlParameter { MySqlDbType = (MySqlConnector.MySqlDbType)row["ProviderType"] }.DbType;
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
