/*
 * Plugs MySQL into the shared database site map provider by returning a new MySqlConnection each
 * time the base class requests a connection.
 */
using System.Data.Common;
using System.Security.Permissions;
using System.Web;
using System.Web.Configuration;
using System.Web.Management;
using System.Web.Security;
using Devart.Common.Web.Providers;

namespace Devart.Data.MySql.Web.Providers
{
  public class MySqlSiteMapProvider : DbSiteMapProvider
  {
    protected override DbConnection CreateConnection()
    {
      return new MySqlConnection();
    }
  }
}
