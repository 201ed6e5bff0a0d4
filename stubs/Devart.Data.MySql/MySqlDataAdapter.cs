// Stand-in for the MySQL data provider runtime's data adapter; filling and updating are
// System.Data.Common.DbDataAdapter's own work over MySqlCommand.
namespace Devart.Common
{
  public class DbDataAdapter : System.Data.Common.DbDataAdapter
  {
  }
}

namespace Devart.Data.MySql
{
  public partial class MySqlDataAdapter : Devart.Common.DbDataAdapter
  {
    public new MySqlCommand SelectCommand
    {
      get { return (MySqlCommand)base.SelectCommand; }
      set { base.SelectCommand = value; }
    }

    public new MySqlCommand InsertCommand
    {
      get { return (MySqlCommand)base.InsertCommand; }
      set { base.InsertCommand = value; }
    }

    public new MySqlCommand UpdateCommand
    {
      get { return (MySqlCommand)base.UpdateCommand; }
      set { base.UpdateCommand = value; }
    }

    public new MySqlCommand DeleteCommand
    {
      get { return (MySqlCommand)base.DeleteCommand; }
      set { base.DeleteCommand = value; }
    }

    public static string QuoteIdentifier(string name)
    {
      return "`" + name.Replace("`", "``") + "`";
    }
  }
}
