// Stand-in for the MySQL data provider runtime's connection: the members the parts call,
// with the real work handed on to MySqlConnector.
using System;
using System.Data;
using System.Data.Common;
using Devart.Common;
using Connector = MySqlConnector;

namespace Devart.Common
{
  public abstract class DbConnectionBase : DbConnection
  {
    public override string Database { get { return GetDatabase(); } }

    protected abstract string GetDatabase();
  }
}

namespace Devart.Data.MySql
{
  public partial class MySqlConnection : DbConnectionBase
  {
    private readonly Connector.MySqlConnection inner = new Connector.MySqlConnection();
    private readonly System.Data.Common.DbConnectionStringBuilder builder = new System.Data.Common.DbConnectionStringBuilder();

    public MySqlConnection()
    {
      inner.StateChange += (sender, e) => OnStateChange(e);
    }

    public MySqlConnection(string connectionString) : this()
    {
      ConnectionString = connectionString;
    }

    internal Connector.MySqlConnection Inner { get { return inner; } }

    internal Connector.MySqlTransaction Transaction { get; set; }

    public override string ConnectionString
    {
      get { return builder.ConnectionString; }
      set { builder.ConnectionString = value; }
    }

    public string UserId
    {
      get { return GetValue("User Id"); }
      set { builder["User Id"] = value; }
    }

    public string Password
    {
      get { return GetValue("Password"); }
      set { builder["Password"] = value; }
    }

    public new string Database
    {
      get { return GetDatabase(); }
      set
      {
        if (State == ConnectionState.Open)
          inner.ChangeDatabase(value);
        builder["Database"] = value;
      }
    }

    protected override string GetDatabase()
    {
      return State == ConnectionState.Open ? inner.Database : GetValue("Database");
    }

    public override string DataSource { get { return GetValue("Host"); } }

    public override string ServerVersion { get { return inner.ServerVersion; } }

    public override ConnectionState State { get { return inner.State; } }

    public override void Open()
    {
      if (State == ConnectionState.Open)
        return;
      var target = new Connector.MySqlConnectionStringBuilder { AllowUserVariables = true };
      // Every key is copied under its own name, so a keyword MySqlConnector does not know makes
      // Open throw ArgumentException rather than being read as one of the provider's own.
      foreach (string key in builder.Keys)
        target[key] = builder[key];
      inner.ConnectionString = target.ConnectionString;
      MySqlException.Translate(() => inner.Open());
    }

    public override void Close()
    {
      Transaction = null;
      inner.Close();
    }

    public override void ChangeDatabase(string databaseName)
    {
      Database = databaseName;
    }

    public new MySqlCommand CreateCommand()
    {
      return new MySqlCommand(null, this);
    }

    protected override DbCommand CreateDbCommand()
    {
      return CreateCommand();
    }

    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
    {
      Transaction = MySqlException.Translate(() => inner.BeginTransaction(isolationLevel));
      return Transaction;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        inner.Dispose();
      base.Dispose(disposing);
    }

    private string GetValue(string key)
    {
      object value;
      return builder.TryGetValue(key, out value) ? (string)value : null;
    }
  }
}
