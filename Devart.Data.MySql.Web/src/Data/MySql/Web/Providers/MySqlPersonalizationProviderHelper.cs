using System.Data.Common;
using Devart.Common.Web.Providers;

namespace Devart.Data.MySql.Web.Providers
{
  /// <summary>
  /// The MySQL dialect of the personalization SQL: ":name" parameters, INSERT … ON DUPLICATE KEY
  /// UPDATE and LIMIT offset, count.
  /// </summary>
  internal class MySqlPersonalizationProviderHelper : PersonalizationProviderHelper
  {
    public MySqlPersonalizationProviderHelper(DbPersonalizationProvider provider, DbProviderFactory factory, string applicationName)
      : base(provider, factory, applicationName)
    {
    }

    protected override string ParameterSqlPrefix
    {
      get { return ":"; }
    }

    protected override string InsertOrUpdate(string table, string columns, string values)
    {
      return "insert into " + table + " (" + columns + ") values (" + values + ") on duplicate key update pagesettings = {0}blob, lastupdateddate = {0}now";
    }

    protected override string Limit(long start, int count)
    {
      return " limit " + start + ", " + count;
    }
  }
}
