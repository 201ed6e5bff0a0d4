/*
 * Prints the connection string held by a new Library.Customers instance.
 */
namespace App
{
  static class Program
  {
    static void Main()
    {
      System.Console.WriteLine(new Library.Customers().ConnectionString);
    }
  }
}
