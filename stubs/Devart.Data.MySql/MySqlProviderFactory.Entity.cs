// Stand-in for the MySQL data provider runtime's factory as the Entity Framework asks it for its
// provider services; they live in Devart.Data.MySql.Entity, which this assembly can't reference.
using System;

namespace Devart.Data.MySql
{
  public sealed partial class MySqlProviderFactory : IServiceProvider
  {
    public object GetService(Type serviceType)
    {
      if (serviceType == null || serviceType.FullName != "System.Data.Common.DbProviderServices")
        return null;
      Type services = Type.GetType("Devart.Data.MySql.Entity.MySqlProviderServices, Devart.Data.MySql.Entity", false);
      return services == null ? null : services.GetField("Instance").GetValue(null);
    }
  }
}
