// Stand-in for the Analysis Services designer's schema interface (Microsoft.DataWarehouse.dll),
// which no registry serves.
using System;
using System.Data;
using System.Data.Common;

namespace Microsoft.DataWarehouse.Design
{
  public interface IDbSchema : IDisposable
  {
    DataTable GetSchema();

    DataTable GetSchema(string collectionName);

    DataTable GetSchema(string collectionName, string[] restrictionValues);

    DbConnection DbConnection { get; set; }
  }
}
