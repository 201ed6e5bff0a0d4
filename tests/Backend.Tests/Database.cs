using System;
using Devart.Data.MySql;

namespace Backend.Tests
{
  // Creates a fresh database from a script and hands out connections to it.
  static class Database
  {
    public const string Server = "Host=localhost;User Id=backend;Password=backend";

    public static MySqlConnection Create(string name, string script)
    {
      var connection = new MySqlConnection(Server);
      connection.Open();
      var command = connection.CreateCommand();
      command.CommandText = "DROP DATABASE IF EXISTS " + name + "; CREATE DATABASE " + name + "; USE " + name + "; " + script;
      command.ExecuteNonQuery();
      return connection;
    }
  }
}
