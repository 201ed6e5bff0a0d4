// Stand-in for the MySQL data provider runtime's command and connection as the Entity Framework
// uses them: commands and parameters are cloned, the connection names its factory.
using System;
using System.Data.Common;

namespace Devart.Data.MySql
{
  public partial class MySqlCommand : ICloneable
  {
    // MySqlConnector reads every row of a result as the reader advances, so all rows are fetched.
    public bool FetchAll { get; set; }

    public object Clone()
    {
      var clone = new MySqlCommand(CommandText, Connection) { CommandType = CommandType, CommandTimeout = CommandTimeout, FetchAll = FetchAll };
      foreach (MySqlParameter parameter in parameters)
        clone.Parameters.Add(parameter.Clone());
      return clone;
    }
  }

  public partial class MySqlParameter
  {
    internal MySqlParameter Clone()
    {
      return (MySqlParameter)MemberwiseClone();
    }
  }

  public partial class MySqlConnection
  {
    protected override DbProviderFactory DbProviderFactory { get { return MySqlProviderFactory.Instance; } }
  }
}
