/*
 * Maps Department and Employee onto two MySQL tables through an Entity Framework ObjectContext,
 * saves, changes and deletes rows, then runs LINQ queries and prints each one's SQL before its
 * rows. Main first hooks resource resolution so the model's schema files can be found, then drops
 * and recreates the database. One context does the writes, and a second, fresh context, holding no
 * tracked objects, does the queries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.EntityClient;
using System.Data.Objects;
using System.IO;
using System.Linq;
using System.Reflection;
using Devart.Data.MySql;

namespace Entity
{
  public class Department
  {
    public string Code { get; set; }
    public string Name { get; set; }
    public ICollection<Employee> Employees { get; set; }
  }

  public class Employee
  {
    public int Id { get; set; }
    public string Name { get; set; }
    public string DepartmentCode { get; set; }
    public decimal Salary { get; set; }
    public DateTime Hired { get; set; }
    public TimeSpan ShiftStart { get; set; }
    public int Flags { get; set; }
    public Department Department { get; set; }
  }

  public class Company : ObjectContext
  {
    /// <summary>
    /// The entity connection string names the three model resources, the provider and a store
    /// connection string with the database name spliced in as is; "Company" is the container the
    /// object sets resolve against.
    /// </summary>
    public Company(string database)
      : base("metadata=res://*/Model.csdl|res://*/Model.ssdl|res://*/Model.msl;provider=Devart.Data.MySql;provider connection string=\"Host=localhost;User Id=backend;Password=backend;Database=" + database + "\"", "Company")
    {
      // With lazy loading and proxies off, entities stay the plain classes above, and a navigation
      // property is filled only when its related object is already tracked or a query asks for it.
      ContextOptions.LazyLoadingEnabled = false;
      ContextOptions.ProxyCreationEnabled = false;
      Departments = CreateObjectSet<Department>();
      Employees = CreateObjectSet<Employee>();
    }

    public ObjectSet<Department> Departments { get; private set; }

    public ObjectSet<Employee> Employees { get; private set; }

    /// <summary>
    /// Unwraps the EntityConnection to the MySqlConnection beneath it, which DbProviderServices
    /// needs in order to pick the provider and ask for its manifest token.
    /// </summary>
    public DbConnection StoreConnection { get { return ((EntityConnection)Connection).StoreConnection; } }
  }

  public static class Program
  {
    // Mono's System.Data.Entity lacks its embedded schema files (CSDL, SSDL, MSL, provider
    // manifest XSDs); EntityFramework.dll of EF 6 carries the same files under the same names.
    public static void LendSchemas()
    {
      Assembly schemas = null;
      AppDomain.CurrentDomain.ResourceResolve += (sender, e) =>
      {
        // The assembly is loaded on the first unresolved resource and reused after that; a name it
        // does not carry gets null and still fails as before.
        schemas = schemas ?? Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EntityFramework.dll"));
        return schemas.GetManifestResourceNames().Contains(e.Name) ? schemas : null;
      };
    }

    public static void CreateTables(string database)
    {
      using (var connection = new MySqlConnection("Host=localhost;User Id=backend;Password=backend"))
      {
        connection.Open();
        // The database is dropped on every run, and its name is concatenated unquoted, so it must
        // be a plain identifier. DATETIME(6) keeps microseconds: Alice's 123 ms plus 7890 ticks
        // (789 µs) is stored as .123789 s.
        new MySqlCommand("DROP DATABASE IF EXISTS " + database + "; CREATE DATABASE " + database + "; USE " + database + ";" +
          "CREATE TABLE department (code VARCHAR(10) PRIMARY KEY, name VARCHAR(50) NOT NULL);" +
          "CREATE TABLE employee (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(50) NOT NULL, department_code VARCHAR(10) NOT NULL," +
          " salary DECIMAL(10,2) NOT NULL, hired DATETIME(6) NOT NULL, shift_start TIME NOT NULL, flags INT NOT NULL," +
          " FOREIGN KEY (department_code) REFERENCES department (code))", connection).ExecuteNonQuery();
      }
    }

    private static void Print<T>(string title, IQueryable<T> query)
    {
      Console.WriteLine("-- " + title);
      // The cast holds only for queries built on this context's object sets; the trace string is
      // printed before enumeration runs the query.
      Console.WriteLine(((ObjectQuery)query).ToTraceString());
      foreach (T row in query)
        Console.WriteLine("   " + row);
    }

    public static void Main(string[] args)
    {
      string database = args.Length > 0 ? args[0] : "ef_example";
      LendSchemas();
      CreateTables(database);
      using (var company = new Company(database))
      {
        // The connection is opened here and stays open across the manifest-token call and both
        // SaveChanges calls, rather than each opening and closing it.
        company.Connection.Open();
        Console.WriteLine("Server version (manifest token): " + DbProviderServices.GetProviderServices(company.StoreConnection).GetProviderManifestToken(company.StoreConnection));
        var development = new Department { Code = "DEV", Name = "Development" };
        var operations = new Department { Code = "OPS", Name = "Operations" };
        company.Departments.AddObject(development);
        company.Departments.AddObject(operations);
        // Employees point at departments only through the Department property; SaveChanges orders
        // the department rows ahead of the employee rows that reference them.
        var staff = new[]
        {
          new Employee { Name = "Alice", Department = development, Salary = 5200.50m, Hired = new DateTime(2019, 3, 1, 9, 0, 0, 123).AddTicks(7890), ShiftStart = new TimeSpan(8, 0, 0), Flags = 5 },
          new Employee { Name = "Bob", Department = development, Salary = 4100m, Hired = new DateTime(2020, 7, 15, 14, 30, 0), ShiftStart = new TimeSpan(9, 30, 0), Flags = 2 },
          new Employee { Name = "Carol", Department = operations, Salary = 3900.75m, Hired = new DateTime(2021, 1, 4, 8, 15, 0, 999), ShiftStart = new TimeSpan(7, 0, 0), Flags = 6 },
          new Employee { Name = "Dave", Department = operations, Salary = 3000m, Hired = new DateTime(2022, 11, 30), ShiftStart = new TimeSpan(10, 0, 0), Flags = 0 },
        };
        foreach (var employee in staff)
          company.Employees.AddObject(employee);
        company.SaveChanges();
        Console.WriteLine("Inserted: " + string.Join(", ", staff.Select(e => e.Name + " #" + e.Id)));

        // Change tracking picks up the new salary when SaveChanges runs: 4100 + 250 = 4350.
        staff[1].Salary += 250m;
        // Carol is marked modified with no value changed, so an UPDATE is sent that writes her
        // current values back.
        company.ObjectStateManager.GetObjectStateEntry(staff[2]).SetModified();
        // DeleteObject only marks the entity; its Id is still on the object afterwards, which is
        // what the line below prints.
        company.Employees.DeleteObject(staff[3]);
        company.SaveChanges();
        Console.WriteLine("Updated: Bob's salary to " + staff[1].Salary + "; confirmed Carol unchanged; deleted: Dave #" + staff[3].Id);
      }

      using (var company = new Company(database))
      {
        decimal minimum = 4000m;
        // The captured minimum becomes a query parameter. With Bob at 4350 and Alice at 5200.50,
        // both pass; Carol at 3900.75 does not.
        Print("filter with a parameter", company.Employees.Where(e => e.Salary > minimum).Select(e => e.Name));
        Print("projection, ordering", company.Employees.OrderByDescending(e => e.Salary).Select(e => new { e.Name, e.Salary }));
        // Dave is deleted, so by name the rows are Alice, Bob, Carol; skipping one and taking one
        // gives Bob.
        Print("skip and take", company.Employees.OrderBy(e => e.Name).Skip(1).Take(1).Select(e => e.Name));
        Print("join along a navigation property", company.Employees.Select(e => new { e.Name, Department = e.Department.Name }));
        // Development: count 2, total 5200.50 + 4350 = 9550.50; Operations: count 1, total
        // 3900.75.
        Print("group with aggregates", company.Employees.GroupBy(e => e.Department.Name).Select(g => new { g.Key, Count = g.Count(), Total = g.Sum(e => e.Salary) }));
        // For Alice (Flags 5): And 5 & 6 = 4, Or 5 | 1 = 5, Xor 5 ^ 3 = 6, Not ~5 = -6;
        // Millisecond is 123. DateTime.Now and UtcNow are evaluated on the server.
        Print("canonical functions", company.Employees.Select(e => new { Lower = e.Name.ToLower(), Upper = e.Name.ToUpper(), IndexOfR = e.Name.IndexOf("r"),
          e.Hired.Millisecond, And = e.Flags & 6, Or = e.Flags | 1, Xor = e.Flags ^ 3, Not = ~e.Flags, Past = e.Hired < DateTime.Now && e.Hired < DateTime.UtcNow }));
        // Carol's 7:00 shift is filtered out, leaving Alice (8:00) and Bob (9:30).
        Print("time constant and casts", company.Employees.Where(e => e.ShiftStart >= new TimeSpan(8, 0, 0)).OrderBy(e => e.Name)
          .Select(e => new { e.Name, Real = (double)e.Salary, Whole = (long)e.Flags, Exact = (decimal)e.Id }));
      }
    }
  }
}
