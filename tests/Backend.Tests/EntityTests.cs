using System;
using System.Data;
using System.Data.Common;
using System.Data.Objects;
using System.Linq;
using Devart.Data.MySql;
using Devart.Data.MySql.Entity;
using Entity;
using Xunit;

namespace Backend.Tests
{
  // Through Mono's System.Data.Entity, with the model of examples/Entity.
  public class EntityTests
  {
    private const string Name = "ef_test";

    static EntityTests()
    {
      Program.LendSchemas();
    }

    private static Company Open()
    {
      Program.CreateTables(Name);
      Execute("INSERT INTO department VALUES ('DEV', 'Development'), ('OPS', 'Operations');" +
        "INSERT INTO employee (name, department_code, salary, hired, shift_start, flags) VALUES ('Alice', 'DEV', 5200.50, '2019-03-01 09:00:00.123789', '08:00', 5)," +
        " ('Bob', 'DEV', 4100, '2020-07-15 14:30:00', '09:30', 2), ('Carol', 'OPS', 3900.75, '2021-01-04 08:15:00.999', '07:00', 6)");
      return new Company(Name);
    }

    private static object Execute(string sql)
    {
      using (var connection = new MySqlConnection(Database.Server + ";Database=" + Name))
      {
        connection.Open();
        return new MySqlCommand(sql, connection).ExecuteScalar();
      }
    }

    [Fact]
    public void ProviderServicesComeFromTheFactoryAndTheTokenFromTheServer()
    {
      using (var company = Open())
      using (var server = new MySqlConnection(Database.Server))
      {
        var services = DbProviderServices.GetProviderServices(company.StoreConnection);
        server.Open();
        Assert.IsType<MySqlProviderServices>(services);
        Assert.Equal(server.ServerVersion, services.GetProviderManifestToken(company.StoreConnection));
        Assert.Equal(ConnectionState.Closed, company.StoreConnection.State);
      }
    }

    [Fact]
    public void SaveChangesInsertsAndReadsBackTheGeneratedKeys()
    {
      using (var company = Open())
      {
        var quality = new Department { Code = "QA", Name = "Quality" };
        var erin = new Employee { Name = "Erin", Department = quality, Salary = 3500m, Hired = new DateTime(2023, 5, 2), ShiftStart = TimeSpan.FromHours(8) };
        var frank = new Employee { Name = "Frank", Department = quality, Salary = 3600m, Hired = new DateTime(2023, 6, 1), ShiftStart = TimeSpan.FromHours(9) };
        company.Employees.AddObject(erin);
        company.Employees.AddObject(frank);
        company.SaveChanges();
        Assert.Equal(new[] { 4, 5 }, new[] { erin.Id, frank.Id });
        Assert.Equal("Frank QA", Execute("SELECT CONCAT(name, ' ', department_code) FROM employee WHERE id = 5"));
      }
    }

    [Fact]
    public void SaveChangesUpdatesAndDeletes()
    {
      using (var company = Open())
      {
        company.Employees.Single(e => e.Name == "Bob").Salary = 4350m;
        company.Employees.DeleteObject(company.Employees.Single(e => e.Name == "Carol"));
        company.SaveChanges();
        Assert.Equal("Alice 5200.50,Bob 4350.00", Execute("SELECT GROUP_CONCAT(name, ' ', salary ORDER BY id) FROM employee"));
      }
    }

    [Fact]
    public void AFailingSaveRollsBackTheWholeBatch()
    {
      using (var company = Open())
      {
        company.Employees.Single(e => e.Name == "Bob").Salary = 1m;
        company.Employees.AddObject(new Employee { Name = "Gina", DepartmentCode = "NONE", Hired = DateTime.Today });
        Assert.Throws<UpdateException>(() => company.SaveChanges());
        Assert.Equal(4100m, Execute("SELECT salary FROM employee WHERE name = 'Bob'"));
      }
    }

    [Fact]
    public void AChangedConcurrencyTokenRaisesOptimisticConcurrencyException()
    {
      using (var company = Open())
      {
        var bob = company.Employees.Single(e => e.Name == "Bob");
        Execute("UPDATE employee SET name = 'Robert' WHERE name = 'Bob'");
        bob.Salary = 1m;
        Assert.Throws<OptimisticConcurrencyException>(() => company.SaveChanges());
      }
    }

    [Fact]
    public void AnUpdateWithNothingToSetChecksTheConcurrencyToken()
    {
      using (var company = Open())
      {
        var carol = company.Employees.Single(e => e.Name == "Carol");
        company.ObjectStateManager.GetObjectStateEntry(carol).SetModified();
        company.SaveChanges();
        Execute("UPDATE employee SET name = 'Caroline' WHERE name = 'Carol'");
        company.ObjectStateManager.GetObjectStateEntry(carol).SetModified();
        Assert.Throws<OptimisticConcurrencyException>(() => company.SaveChanges());
      }
    }
  }
}
