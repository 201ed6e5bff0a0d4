// Stand-in for the MySQL data provider runtime's script: the attribute that joins it to its designer.
using System.ComponentModel;

namespace Devart.Data.MySql
{
  [Designer("Devart.Data.MySql.Design.MySqlScriptDesigner, Devart.Data.MySql.Design")]
  public partial class MySqlScript
  {
  }
}
