/*
 * Supplies the MySQL-specific parts of the shared database personalization provider: a new MySQL
 * connection, a blob parameter type, and a MySQL helper tied to this provider's application name.
 */
using System.Data.Common;
using System.Security.Permissions;
using System.Web;
using System.Web.Configuration;
using System.Web.Hosting;
using System.Web.Management;
using System.Web.Security;
using Devart.Common.Web.Providers;

namespace Devart.Data.MySql.Web.Providers
{
  public class MySqlPersonalizationProvider : DbPersonalizationProvider
  {
    protected override DbConnection CreateConnection()
    {
      return new MySqlConnection();
    }

    /// <summary>
    /// The cast is unchecked, so the parameter must be a MySqlParameter; any other kind throws
    /// InvalidCastException.
    /// </summary>
    protected override void SetBlobType(DbParameter parameter)
    {
      ((MySqlParameter)parameter).MySqlType = MySqlType.Blob;
    }

    internal override PersonalizationProviderHelper CreateHelper()
    {
      return new MySqlPersonalizationProviderHelper(this, MySqlProviderFactory.Instance, this.ApplicationName);
    }
  }
}
