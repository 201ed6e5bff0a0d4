/*
 * Connects the Entity Framework to MySQL. It turns command trees into command definitions through
 * MySqlFunctionTranslator, reports the server version as the manifest token and hands out the
 * single provider manifest.
 */
using System;
using System.Data.Common;
using System.Data.Common.CommandTrees;
using Devart.Common.Entity;

namespace Devart.Data.MySql.Entity
{
  // Found by the Entity Framework through MySqlProviderFactory.GetService.
  public class MySqlProviderServices : DbProviderServices
  {
    public static readonly MySqlProviderServices Instance = new MySqlProviderServices();

    protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
    {
      return CreateCommandDefinition(MySqlFunctionTranslator.GetInstance().GenerateSqlAndCommand(commandTree, null, providerManifest));
    }

    protected override string GetDbProviderManifestToken(DbConnection connection)
    {
      return ServerVersionInfo.GetServerVersion(connection);
    }

    protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
    {
      // The token is ignored, so every server version gets the same manifest.
      return MySqlProviderManifest.Instance;
    }
  }
}
