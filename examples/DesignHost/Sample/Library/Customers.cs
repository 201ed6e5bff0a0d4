/*
 * Exposes the sample database's connection string as a public field.
 */
namespace Library
{
  public class Customers
  {
    public string ConnectionString = "Host=localhost;User Id=backend;Password=backend;Database=design_sample";
  }
}
