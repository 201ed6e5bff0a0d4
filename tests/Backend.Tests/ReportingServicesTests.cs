/*
 * Loads a Reporting Services data extension by type name and drives it like the report server
 * would. It opens a connection, runs a parameterized query and reads the rows, checks that a wrong
 * password surfaces the server's error, and checks which designer the query designer opens for
 * each command type. Load builds each connection without opening it, so tests decide when Open
 * runs.
 */
using System;
using Devart.Data.MySql;
using Devart.Data.MySql.ReportingServices.Design;
using Microsoft.ReportingServices.DataProcessing;
using Xunit;

namespace Backend.Tests
{
  public class ReportingServicesTests
  {
    private static IDbConnectionExtension Load(string password)
    {
      // Resolved by assembly-qualified name, with throwOnError set, so a missing type fails here
      // instead of yielding null.
      var type = Type.GetType("Devart.Data.MySql.ReportingServices.MySqlConnectionWrapper, Devart.Data.MySql.ReportingServices", true);
      var connection = (IDbConnectionExtension)Activator.CreateInstance(type);
      connection.SetConfiguration("<Configuration/>");
      // Credentials are not in the connection string. They are set through UserName and Password,
      // which lets a test pass a wrong password.
      connection.ConnectionString = "Host=localhost;Database=rs_test";
      connection.UserName = "backend";
      connection.Password = password;
      return connection;
    }

    [Fact]
    public void TheServerRunsAQueryWithAParameterThroughTheExtension()
    {
      // Only the table data is needed, so the connection returned by Database.Create is closed at
      // once.
      Database.Create("rs_test", "CREATE TABLE item (id INT, name VARCHAR(20)); INSERT INTO item VALUES (1, 'one'), (2, 'two'), (3, 'three');").Close();
      using (var connection = Load("backend"))
      {
        Assert.Equal("Devart.Data.MySql", connection.LocalizedName);
        Assert.False(connection.IntegratedSecurity);
        connection.Open();
        var command = connection.CreateCommand();
        // The SQL uses a colon prefix while the parameter name has none. With min set to 1, ids 2
        // and 3 come back in order.
        command.CommandText = "SELECT name FROM item WHERE id > :min ORDER BY id";
        var parameter = command.CreateParameter();
        parameter.ParameterName = "min";
        parameter.Value = 1;
        command.Parameters.Add(parameter);
        using (var reader = command.ExecuteReader(CommandBehavior.SingleResult))
        {
          Assert.Equal("name", reader.GetName(0));
          Assert.True(reader.Read());
          Assert.Equal("two", reader.GetValue(0));
          Assert.True(reader.Read());
          Assert.Equal("three", reader.GetValue(0));
          Assert.False(reader.Read());
        }
      }
    }

    [Fact]
    public void AWrongPasswordFailsWithTheServersMessage()
    {
      using (var connection = Load("wrong"))
        Assert.Contains("Access denied for user 'backend'", Assert.Throws<MySqlException>(() => connection.Open()).Message);
    }

    [Fact]
    public void TheDesignerOpensByCommandType()
    {
      // Parallel to types: StoredProcedure and TableDirect both open the stored procedure
      // designer.
      var designers = new[] { "graphical", "stored procedure", "stored procedure" };
      var types = new[] { CommandType.Text, CommandType.StoredProcedure, CommandType.TableDirect };
      for (int i = 0; i < types.Length; i++)
      {
        var designer = new MySqlQueryDesigner { Command = Load("backend").CreateCommand() };
        designer.Command.CommandType = types[i];
        Assert.True(designer.InitializeQueryDesigner());
        Assert.Equal(designers[i], designer.OpenedDesigner);
      }
      // A designer without a command cannot initialize.
      Assert.False(new MySqlQueryDesigner().InitializeQueryDesigner());
      var unknown = new MySqlQueryDesigner { Command = Load("backend").CreateCommand() };
      // A value outside the enum must fail to initialize and leave no designer opened.
      unknown.Command.CommandType = (CommandType)99;
      Assert.False(unknown.InitializeQueryDesigner());
      Assert.Null(unknown.OpenedDesigner);
    }
  }
}
