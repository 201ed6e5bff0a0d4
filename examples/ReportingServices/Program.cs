// Does the report server's and the report designer's part: loads the data extension by its type
// name, runs a query with parameters (name=value arguments) and prints the rows; then opens the
// query designer on a command of each type.
using System;
using Devart.Data.MySql.ReportingServices.Design;
using Microsoft.ReportingServices.DataProcessing;
using Microsoft.ReportingServices.Diagnostics;

static class Program
{
  static void Main(string[] args)
  {
    // The type is found by its assembly-qualified name, and the true argument makes a missing
    // assembly or type throw here instead of giving null.
    var type = Type.GetType("Devart.Data.MySql.ReportingServices.MySqlConnectionWrapper, Devart.Data.MySql.ReportingServices", true);
    var connection = (IDbConnectionExtension)Activator.CreateInstance(type);
    connection.SetConfiguration("<Configuration/>");
    // args[0] is the database, args[1] the query text, and every later argument is a name=value
    // parameter.
    connection.ConnectionString = "Host=localhost;Database=" + args[0];
    connection.UserName = "backend";
    connection.Password = "backend";
    // The localized name is printed both from the instance and from the attribute on its class.
    var attribute = (ExtensionLocalizedNameAttribute)Attribute.GetCustomAttribute(type, typeof(ExtensionLocalizedNameAttribute));
    Console.WriteLine("{0} ({1}), integrated security: {2}", connection.LocalizedName, attribute.LocalizedName, connection.IntegratedSecurity);
    connection.Open();
    var command = connection.CreateCommand();
    command.CommandText = args[1];
    for (int i = 2; i < args.Length; i++)
    {
      var parameter = command.CreateParameter();
      parameter.ParameterName = args[i].Split('=')[0];
      // The name is the text before the first '=', and the value is everything after it, passed as
      // a string: "a=b=c" gives name "a" with value "b=c".
      parameter.Value = args[i].Substring(parameter.ParameterName.Length + 1);
      command.Parameters.Add(parameter);
    }
    // Each row is printed as "name = value" pairs joined by commas, with a newline after the last
    // field.
    using (var reader = command.ExecuteReader(CommandBehavior.SingleResult))
      while (reader.Read())
        for (int i = 0; i < reader.FieldCount; i++)
          Console.Write("{0} = {1}{2}", reader.GetName(i), reader.GetValue(i), i + 1 < reader.FieldCount ? ", " : Environment.NewLine);
    connection.Close();
    // Covers no command at all, the three defined command types, and 99, a value outside the enum.
    foreach (var commandType in new CommandType?[] { null, CommandType.Text, CommandType.StoredProcedure, CommandType.TableDirect, (CommandType)99 })
    {
      var designer = new MySqlQueryDesigner();
      if (commandType != null)
      {
        // Commands are made from the connection already closed above, and only their CommandType
        // is set.
        designer.Command = connection.CreateCommand();
        designer.Command.CommandType = commandType.Value;
      }
      Console.WriteLine("{0}: {1} {2}", commandType?.ToString() ?? "no command", designer.InitializeQueryDesigner(), designer.OpenedDesigner);
    }
  }
}
