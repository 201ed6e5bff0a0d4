// Stand-in for the MySQL data provider runtime's command: ":name" placeholders bind the
// parameters named "name"; the statements run through MySqlConnector.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Devart.Common;
using Connector = MySqlConnector;

namespace Devart.Common
{
  public abstract class DbCommandBase : DbCommand
  {
  }
}

namespace Devart.Data.MySql
{
  public partial class MySqlCommand : DbCommandBase
  {
    private readonly MySqlParameterCollection parameters = new MySqlParameterCollection();
    private Connector.MySqlCommand current;

    public MySqlCommand()
    {
    }

    public MySqlCommand(string commandText, MySqlConnection connection)
    {
      CommandText = commandText;
      Connection = connection;
    }

    public override string CommandText { get; set; }

    public override int CommandTimeout { get; set; } = 30;

    public override CommandType CommandType { get; set; } = CommandType.Text;

    public override bool DesignTimeVisible { get; set; } = true;

    public override UpdateRowSource UpdatedRowSource { get; set; } = UpdateRowSource.Both;

    public new MySqlConnection Connection { get; set; }

    protected override DbConnection DbConnection
    {
      get { return Connection; }
      set { Connection = (MySqlConnection)value; }
    }

    public new MySqlParameterCollection Parameters { get { return parameters; } }

    protected override DbParameterCollection DbParameterCollection { get { return parameters; } }

    protected override DbTransaction DbTransaction { get; set; }

    public override void Cancel()
    {
      if (current != null)
        current.Cancel();
    }

    /// <summary>
    /// Does nothing in this stub, while the provider's command prepares the statement on the
    /// server, so here each execution sends the statement unprepared.
    /// </summary>
    public override void Prepare()
    {
    }

    protected override DbParameter CreateDbParameter()
    {
      return new MySqlParameter();
    }

    public override int ExecuteNonQuery()
    {
      return Execute(command => command.ExecuteNonQuery());
    }

    public override object ExecuteScalar()
    {
      return Execute(command => command.ExecuteScalar());
    }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
      return Execute(command => command.ExecuteReader(behavior));
    }

    private T Execute<T>(Func<Connector.MySqlCommand, T> execute)
    {
      if (Connection == null)
        throw new InvalidOperationException("Connection property has not been initialized.");
      var transaction = Connection.Transaction;
      current = new Connector.MySqlCommand(ToConnectorSql(CommandText), Connection.Inner,
        transaction != null && transaction.Connection != null ? transaction : null);
      current.CommandType = CommandType;
      current.CommandTimeout = CommandTimeout;
      foreach (MySqlParameter parameter in parameters)
        current.Parameters.Add(parameter.ToConnector());
      return MySqlException.Translate(() => execute(current));
    }

    internal static string ToConnectorSql(string text)
    {
      if (string.IsNullOrEmpty(text))
        return text;
      char[] result = text.ToCharArray();
      foreach (int i in Placeholders(text))
        result[i] = '@';
      return new string(result);
    }

    // The positions of the ':' of the ":name" placeholders outside quotes and comments.
    internal static List<int> Placeholders(string text)
    {
      var positions = new List<int>();
      int i = 0;
      while (i < text.Length)
      {
        int end = SkipQuotedOrComment(text, i);
        if (end >= 0)
        {
          i = end;
          continue;
        }
        char next = i + 1 < text.Length ? text[i + 1] : '\0';
        if (text[i] == ':' && (char.IsLetter(next) || next == '_') && (i == 0 || text[i - 1] != ':'))
          positions.Add(i);
        i++;
      }
      return positions;
    }

    // Where the quoted text or comment that starts at i ends, or -1 when none starts there.
    internal static int SkipQuotedOrComment(string text, int i)
    {
      char c = text[i];
      char next = i + 1 < text.Length ? text[i + 1] : '\0';
      int end = i + 1;
      if (c == '\'' || c == '"' || c == '`')
      {
        while (end < text.Length && text[end] != c)
          end += text[end] == '\\' && c != '`' ? 2 : 1;
        return Math.Min(end + 1, text.Length);
      }
      if (c == '#' || (c == '-' && next == '-' && (i + 2 == text.Length || char.IsWhiteSpace(text[i + 2]))))
      {
        end = text.IndexOf('\n', i);
        return end < 0 ? text.Length : end;
      }
      if (c == '/' && next == '*')
      {
        end = text.IndexOf("*/", i + 2, StringComparison.Ordinal);
        return end < 0 ? text.Length : end + 2;
      }
      return -1;
    }
  }
}
