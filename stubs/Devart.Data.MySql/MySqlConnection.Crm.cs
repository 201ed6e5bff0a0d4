// Stand-in for the MySQL data provider runtime's connection as a named component: Name and
// Owner register it in GlobalComponentsCache.
using Devart.Common;

namespace Devart.Data.MySql
{
  public partial class MySqlConnection : INamedComponent
  {
    private object owner;

    public string Name { get; set; }

    public object Owner
    {
      get { return owner; }
      set
      {
        owner = value;
        GlobalComponentsCache.Register(this);
      }
    }
  }
}
