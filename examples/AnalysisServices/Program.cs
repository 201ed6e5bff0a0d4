// Does the Analysis Services designer's part: hands MySqlSchema an open connection to the
// database named on the command line and prints each collection it asks for.
using System;
using System.Data;
using Devart.Data.MySql;
using Devart.Data.MySql.AnalysisServices;

static class Program
{
  static void Main(string[] args)
  {
    var connection = new MySqlConnection("Host=localhost;User Id=backend;Password=backend;Database=" + args[0]);
    connection.Open();
    var inDatabase = new[] { args[0], null, null };
    using (var schema = new MySqlSchema { DbConnection = connection })
      foreach (var request in new[] { Tuple.Create("Tables", (string[])null), Tuple.Create("Columns", inDatabase),
        Tuple.Create("UniqueKeys", inDatabase), Tuple.Create("UniqueKeyColumns", inDatabase),
        Tuple.Create("ForeignKeys", new[] { null, args[0] }), Tuple.Create("ForeignKeyColumns", (string[])null) })
      {
        Console.WriteLine("== " + request.Item1);
        var table = schema.GetSchema(request.Item1, request.Item2);
        if (table == null)
          continue;
        foreach (DataColumn column in table.Columns)
          Console.Write(column.ColumnName + "\t");
        Console.WriteLine();
        foreach (DataRow row in table.Rows)
          Console.WriteLine(string.Join("\t", row.ItemArray));
      }
    connection.Close();
  }
}
