// Stand-in for the MySQL data provider runtime's script component: Execute runs the whole
// multi-statement ScriptText on Connection, opening it first if it is closed.
using System.ComponentModel;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  public partial class DbScript : Component
  {
    public string Name { get; set; }

    public string ScriptText { get; set; }

    public DbConnection Connection { get; set; }

    public void Execute()
    {
      if (Connection.State != ConnectionState.Open)
        Connection.Open();
      var command = Connection.CreateCommand();
      command.CommandText = ScriptText;
      command.ExecuteNonQuery();
    }
  }
}

namespace Devart.Data.MySql
{
  public partial class MySqlScript : Devart.Common.DbScript
  {
    public new MySqlConnection Connection
    {
      get { return (MySqlConnection)base.Connection; }
      set { base.Connection = value; }
    }
  }
}
