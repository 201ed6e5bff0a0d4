/*
 * Checks MySqlSchema.GetSchema against a fresh as_test database with three tables, each giving one
 * kind of key: customer has a unique key on email, orders a foreign key to customer, and item a
 * two-column primary key. Each test opens and disposes its own schema through Open. Rows flattens
 * the chosen columns of each row into one pipe-joined string, so a whole result set is compared in
 * one assertion.
 */
using System;
using System.Data;
using System.Linq;
using Devart.Data.MySql.AnalysisServices;
using Xunit;

namespace Backend.Tests
{
  public class AnalysisServicesTests
  {
    private static MySqlSchema Open()
    {
      var connection = Database.Create("as_test",
        "CREATE TABLE customer (id INT PRIMARY KEY, email VARCHAR(80) NOT NULL, UNIQUE KEY uq_email (email));" +
        "CREATE TABLE orders (id INT PRIMARY KEY, customer_id INT NOT NULL, CONSTRAINT fk_customer FOREIGN KEY (customer_id) REFERENCES customer (id));" +
        "CREATE TABLE item (order_id INT, line INT, PRIMARY KEY (order_id, line));");
      return new MySqlSchema { DbConnection = connection };
    }

    private static string[] Rows(DataTable table, params string[] columns)
    {
      // A DBNull field joins as an empty string, so an int column with no DataSize ends its row in
      // a bare pipe, as in "customer|id|1|int|".
      return table.Rows.Cast<DataRow>().Select(row => string.Join("|", columns.Select(c => row[c]))).ToArray();
    }

    [Fact]
    public void TablesOfTheCurrentDatabaseOrOfTheRestriction()
    {
      using (var schema = Open())
      {
        // With no restrictions, the tables of the connection's current database come back sorted
        // by name.
        Assert.Equal(new[] { "as_test|customer|TABLE", "as_test|item|TABLE", "as_test|orders|TABLE" },
          Rows(schema.GetSchema("Tables"), "SchemaName", "TableName", "TableType"));
        // Restrictions are positional: schema first, then table name.
        Assert.Equal(new[] { "as_test|orders" },
          Rows(schema.GetSchema("Tables", new[] { "as_test", "orders" }), "SchemaName", "TableName"));
      }
    }

    [Fact]
    public void ColumnsAreRenamed()
    {
      using (var schema = Open())
        Assert.Equal(new[] { "customer|id|1|int|", "customer|email|2|varchar|80" },
          Rows(schema.GetSchema("Columns", new[] { "as_test", "customer", null }), "TableName", "ColumnName", "Ordinal", "NativeDataType", "DataSize"));
    }

    [Fact]
    public void UniqueKeysComeFromIndexes()
    {
      using (var schema = Open())
      {
        // Here the restrictions are schema, key name and table, and the key's name comes back in
        // the ColumnName column.
        Assert.Equal(new[] { "customer|uq_email" },
          Rows(schema.GetSchema("UniqueKeys", new[] { "as_test", "uq_email", "customer" }), "TableName", "ColumnName"));
        // A primary key is listed under the index name PRIMARY, with one row per column in key
        // order.
        Assert.Equal(new[] { "PRIMARY|order_id", "PRIMARY|line" },
          Rows(schema.GetSchema("UniqueKeyColumns", new[] { "as_test", "PRIMARY", "item" }), "Index", "ColumnName"));
      }
    }

    [Fact]
    public void ForeignKeysNameTheReferencedColumns()
    {
      using (var schema = Open())
      {
        // A null restriction leaves its position open, so only the second one, the schema, filters
        // here.
        Assert.Equal(new[] { "fk_customer|as_test|orders|customer|id" },
          Rows(schema.GetSchema("ForeignKeys", new[] { null, "as_test" }), "ForeignKeyName", "SchemaName", "TableName", "ReferencedTableName", "ReferencedColumnName"));
        // This collection gives null, not an empty table.
        Assert.Null(schema.GetSchema("ForeignKeyColumns"));
      }
    }

    [Fact]
    public void WithoutConnectionOrWithTooFewRestrictionsItThrows()
    {
      var schema = new MySqlSchema();
      // A schema with no DbConnection throws before any query is run.
      Assert.Throws<InvalidOperationException>(() => schema.GetSchema("Tables"));
      using (schema = Open())
        Assert.Equal("The number of restrictions is not valid.",
          Assert.Throws<Exception>(() => schema.GetSchema("Columns", new[] { "as_test" })).Message);
    }
  }
}
