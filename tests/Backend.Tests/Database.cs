using System;
using Devart.Data.MySql;

// The tests share one display and one server: they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
  // Creates a fresh database from a script and hands out connections to it.
  static class Database
  {
    // The System.Web host's part, before any test reads configuration: Mono's System.Web then
    // takes it from the hosted application's web.config (a copy of App.config).
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void HostAspNet()
    {
      AppDomain.CurrentDomain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
      AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
      AppDomain.CurrentDomain.SetData(".appVPath", "/");
    }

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

namespace System.Runtime.CompilerServices
{
  [AttributeUsage(AttributeTargets.Method)]
  sealed class ModuleInitializerAttribute : Attribute
  {
  }
}
