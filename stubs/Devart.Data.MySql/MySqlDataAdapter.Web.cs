// Stand-in for the MySQL data provider runtime's data adapter switch that reads AUTO_INCREMENT
// seeds while filling. The stand-in never reads seeds, so the switch only keeps its value.
namespace Devart.Data.MySql
{
  public partial class MySqlDataAdapter
  {
    public static bool RetrieveAutoIncrementSeed { get; set; } = true;
  }
}
