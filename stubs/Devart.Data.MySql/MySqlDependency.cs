// Stand-in for the MySQL data provider runtime's change notification. The server sends none, so
// while Start is in force for a connection string a timer compares CHECKSUM TABLE of the tables
// a command reads (taken from its result metadata) with their checksums when the dependency was
// made; a change, an expired timeout or a failed check raises OnChange once.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;

namespace Devart.Data.MySql
{
  public delegate void OnChangeEventHandler(object sender, MySqlTableChangeEventArgs e);

  public class MySqlTableChangeEventArgs : EventArgs
  {
  }

  public class MySqlDependency
  {
    private const int Interval = 500;
    private static readonly Dictionary<string, int> started = new Dictionary<string, int>();
    private static readonly List<MySqlDependency> waiting = new List<MySqlDependency>();
    private static Timer timer;

    private readonly string connectionString;
    private readonly string tables;
    private readonly string checksum;
    private readonly DateTime expires;

    public MySqlDependency(MySqlCommand command, int timeout)
    {
      connectionString = Normalize(command.Connection.ConnectionString);
      var names = new List<string>();
      var probe = new MySqlCommand(command.CommandText, new MySqlConnection(connectionString)) { CommandType = command.CommandType };
      foreach (MySqlParameter parameter in command.Parameters)
        probe.Parameters.Add(parameter);
      using (probe.Connection)
      {
        probe.Connection.Open();
        using (var reader = probe.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
          foreach (DataRow column in reader.GetSchemaTable().Rows)
            if (!string.IsNullOrEmpty(column["BaseTableName"] as string))
              names.Add(MySqlDataAdapter.QuoteIdentifier((string)column["BaseSchemaName"]) + "." + MySqlDataAdapter.QuoteIdentifier((string)column["BaseTableName"]));
      }
      if (names.Count == 0)
        throw new InvalidOperationException("The command reads no table.");
      tables = string.Join(", ", names.Distinct());
      checksum = Checksum();
      expires = timeout > 0 ? DateTime.UtcNow.AddSeconds(timeout) : DateTime.MaxValue;
      lock (waiting)
        waiting.Add(this);
    }

    public event OnChangeEventHandler OnChange;

    public static void Start(string connectionString)
    {
      lock (started)
      {
        connectionString = Normalize(connectionString);
        int count;
        started.TryGetValue(connectionString, out count);
        started[connectionString] = count + 1;
        if (timer == null)
          timer = new Timer(Poll, null, Interval, Timeout.Infinite);
      }
    }

    public static void Stop(string connectionString)
    {
      lock (started)
      {
        connectionString = Normalize(connectionString);
        int count;
        if (!started.TryGetValue(connectionString, out count))
          return;
        if (count > 1)
          started[connectionString] = count - 1;
        else
          started.Remove(connectionString);
        if (started.Count == 0 && timer != null)
        {
          timer.Dispose();
          timer = null;
        }
      }
    }

    private static string Normalize(string connectionString)
    {
      return new System.Data.Common.DbConnectionStringBuilder { ConnectionString = connectionString }.ConnectionString;
    }

    private string Checksum()
    {
      using (var connection = new MySqlConnection(connectionString))
      {
        connection.Open();
        var values = new List<string>();
        using (var reader = new MySqlCommand("CHECKSUM TABLE " + tables, connection).ExecuteReader())
          while (reader.Read())
            values.Add(Convert.ToString(reader["Checksum"]));
        return string.Join(",", values);
      }
    }

    private static void Poll(object state)
    {
      MySqlDependency[] current;
      lock (started)
        lock (waiting)
          current = waiting.Where(dependency => started.ContainsKey(dependency.connectionString)).ToArray();
      foreach (var dependency in current)
      {
        bool changed;
        try
        {
          changed = DateTime.UtcNow >= dependency.expires || dependency.Checksum() != dependency.checksum;
        }
        catch (Exception)
        {
          changed = true;
        }
        if (!changed)
          continue;
        lock (waiting)
          waiting.Remove(dependency);
        var handler = dependency.OnChange;
        if (handler != null)
          handler(dependency, new MySqlTableChangeEventArgs());
      }
      lock (started)
        if (timer != null)
          timer.Change(Interval, Timeout.Infinite);
    }
  }
}
