/*
 * Runs an Entity Framework model against a MySQL database through the Devart provider. It checks
 * the provider setup, inserts, updates, deletes, rollback, concurrency checks and how LINQ queries
 * turn into SQL. Each test calls Open, which calls Program.CreateTables for ef_test, seeds two
 * departments and three employees, and returns a fresh Company context. Execute reads or changes
 * rows over its own connection, outside that context, so assertions see what the database holds
 * rather than what the context tracks. The seed order gives Alice, Bob and Carol the ids 1, 2 and
 * 3 that the assertions below assume.
 */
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
    /// <summary>
    /// Database name shared by Open, Execute and the Company context, so all three work on the same
    /// tables.
    /// </summary>
    private const string Name = "ef_test";

    /// <summary>
    /// Runs once, before the first test of this class touches it.
    /// </summary>
    static EntityTests()
    {
      Program.LendSchemas();
    }

    private static Company Open()
    {
      Program.CreateTables(Name);
      // Several statements go in one command. Flags are Alice 5, Bob 2 and Carol 6. Alice's time
      // carries microseconds, .123789, and Carol's carries .999.
      Execute("INSERT INTO department VALUES ('DEV', 'Development'), ('OPS', 'Operations');" +
        "INSERT INTO employee (name, department_code, salary, hired, shift_start, flags) VALUES ('Alice', 'DEV', 5200.50, '2019-03-01 09:00:00.123789', '08:00', 5)," +
        " ('Bob', 'DEV', 4100, '2020-07-15 14:30:00', '09:30', 2), ('Carol', 'OPS', 3900.75, '2021-01-04 08:15:00.999', '07:00', 6)");
      return new Company(Name);
    }

    private static object Execute(string sql)
    {
      // A new connection per call, disposed at once, so each statement runs apart from the
      // context's own connection.
      using (var connection = new MySqlConnection(Database.Server + ";Database=" + Name))
      {
        connection.Open();
        // ExecuteScalar returns the first column of the first row, which is how the tests read
        // single values back.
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
        // The manifest token is expected to equal the server version reported by an independent
        // connection.
        Assert.Equal(server.ServerVersion, services.GetProviderManifestToken(company.StoreConnection));
        // Asking for the token must not leave the context's store connection open.
        Assert.Equal(ConnectionState.Closed, company.StoreConnection.State);
      }
    }

    [Fact]
    public void SaveChangesInsertsAndReadsBackTheGeneratedKeys()
    {
      using (var company = Open())
      {
        var quality = new Department { Code = "QA", Name = "Quality" };
        // The new Department is reached only through the navigation property, so SaveChanges has
        // to insert it along with the employees.
        var erin = new Employee { Name = "Erin", Department = quality, Salary = 3500m, Hired = new DateTime(2023, 5, 2), ShiftStart = TimeSpan.FromHours(8) };
        var frank = new Employee { Name = "Frank", Department = quality, Salary = 3600m, Hired = new DateTime(2023, 6, 1), ShiftStart = TimeSpan.FromHours(9) };
        company.Employees.AddObject(erin);
        company.Employees.AddObject(frank);
        company.SaveChanges();
        // After the three seeded rows, the server-generated keys are 4 and 5, and they must be
        // copied back into the objects.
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
        // Salary prints with two decimals, so 4350m reads back as 4350.00. Carol's row no longer
        // appears.
        Assert.Equal("Alice 5200.50,Bob 4350.00", Execute("SELECT GROUP_CONCAT(name, ' ', salary ORDER BY id) FROM employee"));
      }
    }

    [Fact]
    public void AFailingSaveRollsBackTheWholeBatch()
    {
      using (var company = Open())
      {
        company.Employees.Single(e => e.Name == "Bob").Salary = 1m;
        // NONE is not one of the seeded department codes, so this insert is the statement expected
        // to fail.
        company.Employees.AddObject(new Employee { Name = "Gina", DepartmentCode = "NONE", Hired = DateTime.Today });
        Assert.Throws<UpdateException>(() => company.SaveChanges());
        // Bob's salary change was in the same SaveChanges, and it must not have persisted after
        // the failure.
        Assert.Equal(4100m, Execute("SELECT salary FROM employee WHERE name = 'Bob'"));
      }
    }

    [Fact]
    public void AChangedConcurrencyTokenRaisesOptimisticConcurrencyException()
    {
      using (var company = Open())
      {
        var bob = company.Employees.Single(e => e.Name == "Bob");
        // Renames Bob behind the context's back, so the values it loaded for him are now stale.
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
        // Marks Carol modified without changing any property. The first save must still succeed,
        // because her row is unchanged in the database.
        company.ObjectStateManager.GetObjectStateEntry(carol).SetModified();
        company.SaveChanges();
        Execute("UPDATE employee SET name = 'Caroline' WHERE name = 'Carol'");
        company.ObjectStateManager.GetObjectStateEntry(carol).SetModified();
        // After the outside rename, the same empty update is expected to detect the stale row and
        // throw.
        Assert.Throws<OptimisticConcurrencyException>(() => company.SaveChanges());
      }
    }

    [Fact]
    public void FilterTakesParameters()
    {
      using (var company = Open())
      {
        decimal minimum = 4000m;
        var query = company.Employees.Where(e => e.Salary > minimum).Select(e => e.Name);
        // The captured local becomes a named parameter with a colon prefix instead of being
        // inlined as a literal. Alice (5200.50) and Bob (4100) exceed 4000.
        Assert.Contains("> :p__linq__0", ((ObjectQuery)query).ToTraceString());
        Assert.Equal(new[] { "Alice", "Bob" }, query.ToArray());
      }
    }

    [Fact]
    public void ProjectionAndOrdering()
    {
      // Flags % 3 is 0 for Carol, and 2 for Alice and Bob, who are then ordered by name. Twice is
      // 12, 10 and 4.
      using (var company = Open())
        Assert.Equal(new[] { "Carol 12", "Alice 10", "Bob 4" },
          company.Employees.OrderBy(e => e.Flags % 3).ThenBy(e => e.Name).Select(e => new { e.Name, Twice = e.Flags * 2 }).AsEnumerable().Select(x => x.Name + " " + x.Twice));
    }

    [Fact]
    public void SkipAndTakeBecomeLimitInTheSortOrder()
    {
      using (var company = Open())
      {
        // By name the order is Alice, Bob, Carol, so skipping one and taking one yields Bob.
        Assert.Equal(new[] { "Bob" }, company.Employees.OrderBy(e => e.Name).Skip(1).Take(1).Select(e => e.Name).ToArray());
        // Descending, the first two are Carol and Bob. Re-sorted by name they are Bob and Carol,
        // and skipping one leaves Carol.
        Assert.Equal(new[] { "Carol" }, company.Employees.OrderByDescending(e => e.Name).Take(2).OrderBy(e => e.Name).Skip(1).Select(e => e.Name).ToArray());
        // Nested takes keep the smaller limit, 2.
        Assert.Equal(2, company.Employees.OrderBy(e => e.Name).Take(2).Take(3).Count());
      }
    }

    [Fact]
    public void JoinAlongANavigationProperty()
    {
      using (var company = Open())
      {
        Assert.Equal(new[] { "Alice Development", "Bob Development", "Carol Operations" },
          company.Employees.OrderBy(e => e.Id).Select(e => e.Name + " " + e.Department.Name).ToArray());
        // The last name in descending order is Carol, whose department is Operations.
        Assert.Equal(new[] { "Operations" }, company.Employees.OrderByDescending(e => e.Name).Take(1).Select(e => e.Department.Name).ToArray());
      }
    }

    [Fact]
    public void GroupWithAggregates()
    {
      // Development holds Alice and Bob: 5200.50 + 4100 = 9300.50. Operations holds only Carol,
      // with 3900.75.
      using (var company = Open())
        Assert.Equal(new[] { "Development 2 9300.50", "Operations 1 3900.75" },
          company.Employees.GroupBy(e => e.Department.Name).Select(g => new { g.Key, Count = g.Count(), Total = g.Sum(e => e.Salary) })
            .OrderBy(g => g.Key).AsEnumerable().Select(g => g.Key + " " + g.Count + " " + g.Total));
    }

    [Fact]
    public void StringFunctions()
    {
      // IndexOf is zero-based and returns -1 when the letter is absent: "carol" has "o" at 3.
      using (var company = Open())
        Assert.Equal(new[] { "alice ALICE -1", "bob BOB 1", "carol CAROL 3" },
          company.Employees.OrderBy(e => e.Id).Select(e => new { Lower = e.Name.ToLower(), Upper = e.Name.ToUpper(), At = e.Name.IndexOf("o") })
            .AsEnumerable().Select(x => x.Lower + " " + x.Upper + " " + x.At));
    }

    [Fact]
    public void DateFunctions()
    {
      using (var company = Open())
      {
        // Alice's stored .123789 seconds surface as 123 milliseconds.
        Assert.Equal(new[] { "Alice" }, company.Employees.Where(e => e.Hired.Millisecond == 123).Select(e => e.Name).ToArray());
        Assert.Equal(new[] { 123, 0, 999 }, company.Employees.OrderBy(e => e.Id).Select(e => e.Hired.Millisecond).ToArray());
        // Each seeded hire date lies in the past under both local and UTC now.
        Assert.Equal(3, company.Employees.Count(e => e.Hired < DateTime.Now && e.Hired < DateTime.UtcNow));
        Assert.Equal(0, company.Employees.Count(e => e.Hired > DateTime.Now || e.Hired > DateTime.UtcNow));
      }
    }

    [Fact]
    public void BitwiseFunctionsAreSigned()
    {
      // Traced for Alice, flags 5: 5&6=4, 5|1=5, 5^3=6, ~5=-6. The negative NOT shows the result
      // is treated as signed.
      using (var company = Open())
        Assert.Equal(new[] { "4 5 6 -6", "2 3 1 -3", "6 7 5 -7" },
          company.Employees.OrderBy(e => e.Id).Select(e => new { And = e.Flags & 6, Or = e.Flags | 1, Xor = e.Flags ^ 3, Not = ~e.Flags })
            .AsEnumerable().Select(x => x.And + " " + x.Or + " " + x.Xor + " " + x.Not));
    }

    [Fact]
    public void TimeConstantAndCasts()
    {
      // Carol's 07:00 shift fails the 08:00 filter, leaving Alice and Bob. Their salaries, flags
      // and ids come back as 5200.5, 5, 1 and 4100, 2, 2.
      using (var company = Open())
        Assert.Equal(new[] { "Alice 5200.5 5 1", "Bob 4100 2 2" },
          company.Employees.Where(e => e.ShiftStart >= new TimeSpan(8, 0, 0)).OrderBy(e => e.Id)
            .Select(e => new { e.Name, Real = (double)e.Salary, Whole = (long)e.Flags, Exact = (decimal)e.Id }).AsEnumerable()
            .Select(x => x.Name + " " + x.Real.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + x.Whole + " " + x.Exact));
    }

    [Fact]
    public void ApplyIsRefused()
    {
      using (var company = Open())
      {
        // Taking one employee per department makes the inner query depend on the outer row.
        var query = from d in company.Departments from e in d.Employees.OrderBy(e => e.Salary).Take(1) select e.Name;
        var error = Assert.ThrowsAny<Exception>(() => query.ToArray());
        // The message may arrive wrapped, so the inner exception is checked when there is one.
        Assert.Equal("CROSS APPLY is not supported by MySQL", (error.InnerException ?? error).Message);
      }
    }
  }
}
