// Stand-in for the MySQL data provider runtime's version information; 006 creates and discards one.
namespace Devart.Common
{
  public class ProviderVersionInformation
  {
  }
}
