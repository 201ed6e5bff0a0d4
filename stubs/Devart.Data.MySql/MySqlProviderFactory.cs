// Stand-in for the MySQL data provider runtime's factory, registered under the invariant name
// "Devart.Data.MySql" in the configuration's DbProviderFactories.
using System.Data.Common;

namespace Devart.Data.MySql
{
  public sealed partial class MySqlProviderFactory : DbProviderFactory
  {
    public static readonly MySqlProviderFactory Instance = new MySqlProviderFactory();

    public override DbConnection CreateConnection() { return new MySqlConnection(); }

    public override DbCommand CreateCommand() { return new MySqlCommand(); }

    public override DbParameter CreateParameter() { return new MySqlParameter(); }

    public override DbDataAdapter CreateDataAdapter() { return new MySqlDataAdapter(); }
  }
}
