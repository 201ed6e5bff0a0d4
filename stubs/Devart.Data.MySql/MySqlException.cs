// Stand-in for the MySQL data provider runtime's exception: Code is the server's error number.
using System;
using System.Data.Common;
using Connector = MySqlConnector;

namespace Devart.Data.MySql
{
  public class MySqlException : DbException
  {
    public MySqlException(string message, int code, Exception innerException)
      : base(message, innerException)
    {
      Code = code;
    }

    public int Code { get; private set; }

    public override int ErrorCode { get { return Code; } }

    internal static void Translate(Action action)
    {
      Translate(() => { action(); return 0; });
    }

    internal static T Translate<T>(Func<T> func)
    {
      try
      {
        return func();
      }
      catch (Connector.MySqlException e)
      {
        throw new MySqlException(e.Message, e.Number, e);
      }
    }
  }
}
