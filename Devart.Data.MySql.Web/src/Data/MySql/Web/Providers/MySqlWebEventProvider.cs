using System.Data.Common;
using System.Security.Permissions;
using System.Web;
using System.Web.Configuration;
using System.Web.Management;
using System.Web.Security;
using Devart.Common.Web.Providers;

namespace Devart.Data.MySql.Web.Providers
{
  /// <summary>
  /// An implementation of the WebEventProvider ASP.NET provider.
  /// </summary>
  public class MySqlWebEventProvider : DbWebEventProvider  
  {
    /// <summary>
    /// Implements the base class method for creating a connection.
    /// </summary>
    /// <returns>The newly created connection object</returns>
    protected override DbConnection CreateConnection()
    {
      // The connection is returned without a connection string, so the base class must configure
      // and open it before use.
      return new MySqlConnection();
    }

    /// <summary>
    /// Implements the base class method for initializing provider specific command parameters.
    /// </summary>
    /// <param name="command">The parameterized command.</param>
    protected override void InitializeParams(DbCommand command)
    {
      ((MySqlParameter)command.Parameters["Details"]).MySqlType = MySqlType.LongText;
    }

    /// <summary>
    /// The implementation of the abstract property MaxDetailsLength.
    /// It must return the maximum event details length the database schema can accept.
    /// </summary>
    /// <value>Maximum event details length the database schema can accept.</value>
    protected override int MaxDetailsLength
    {
      // Returning int.MaxValue means the base class never shortens event details to fit the
      // column; the LONGTEXT type set for the Details parameter is what makes this limit
      // acceptable.
      get
      {
        return int.MaxValue;
      }
    }
  }
}
