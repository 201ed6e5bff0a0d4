// Stand-in for the MySQL data provider runtime's schema collections, read from
// information_schema. Restriction slots: 0 catalog (unused), 1 database, 2 table, then the
// collection's own name columns.
using System;
using System.Collections.Generic;
using System.Data;

namespace Devart.Data.MySql
{
  public partial class MySqlConnection
  {
    private static readonly Dictionary<string, string[]> SchemaQueries = new Dictionary<string, string[]>
    {
      ["Tables"] = new[] { "SELECT TABLE_SCHEMA AS `Database`, TABLE_NAME AS `Name` FROM information_schema.TABLES WHERE TABLE_TYPE = 'BASE TABLE'",
        "ORDER BY 1, 2", null, "TABLE_SCHEMA", "TABLE_NAME", null },
      ["Views"] = new[] { "SELECT TABLE_SCHEMA AS `Database`, TABLE_NAME AS `Name` FROM information_schema.VIEWS WHERE 1 = 1",
        "ORDER BY 1, 2", null, "TABLE_SCHEMA", "TABLE_NAME" },
      ["Columns"] = new[] { "SELECT TABLE_SCHEMA AS `Database`, TABLE_NAME AS `Table`, COLUMN_NAME AS `Name`, ORDINAL_POSITION AS `Position`, DATA_TYPE AS `DataType`, CHARACTER_MAXIMUM_LENGTH AS `Length` FROM information_schema.COLUMNS WHERE 1 = 1",
        "ORDER BY 1, 2, 4", null, "TABLE_SCHEMA", "TABLE_NAME", "COLUMN_NAME" },
      ["Indexes"] = new[] { "SELECT TABLE_SCHEMA AS `Database`, TABLE_NAME AS `Table`, INDEX_NAME AS `Name` FROM information_schema.STATISTICS WHERE 1 = 1",
        "GROUP BY 1, 2, 3 ORDER BY 1, 2, 3", null, "TABLE_SCHEMA", "TABLE_NAME", null, "INDEX_NAME" },
      ["IndexColumns"] = new[] { "SELECT TABLE_SCHEMA AS `Database`, TABLE_NAME AS `Table`, INDEX_NAME AS `Index`, COLUMN_NAME AS `Name`, SEQ_IN_INDEX AS `Position` FROM information_schema.STATISTICS WHERE 1 = 1",
        "ORDER BY 1, 2, 3, 5", null, "TABLE_SCHEMA", "TABLE_NAME", "COLUMN_NAME", "INDEX_NAME" },
      ["ForeignKeys"] = new[] { "SELECT k.CONSTRAINT_NAME AS `Name`, k.TABLE_SCHEMA AS `Database`, k.TABLE_NAME AS `Table`, k.REFERENCED_TABLE_NAME AS `ReferencedTable`, GROUP_CONCAT(k.REFERENCED_COLUMN_NAME ORDER BY k.ORDINAL_POSITION) AS `ReferencedKey` FROM information_schema.KEY_COLUMN_USAGE k WHERE k.REFERENCED_TABLE_NAME IS NOT NULL",
        "GROUP BY 1, 2, 3, 4 ORDER BY 2, 3, 1", null, "k.TABLE_SCHEMA", "k.TABLE_NAME", "k.CONSTRAINT_NAME" },
    };

    public override DataTable GetSchema()
    {
      return GetSchema("MetaDataCollections", null);
    }

    public override DataTable GetSchema(string collectionName)
    {
      return GetSchema(collectionName, null);
    }

    public override DataTable GetSchema(string collectionName, string[] restrictionValues)
    {
      var table = new DataTable(collectionName);
      if (collectionName == "MetaDataCollections")
      {
        table.Columns.Add("CollectionName", typeof(string));
        table.Columns.Add("NumberOfRestrictions", typeof(int));
        foreach (var query in SchemaQueries)
          table.Rows.Add(query.Key, query.Value.Length - 2);
        return table;
      }
      // What a command builder asked for parameters named after columns needs: ":name" markers.
      if (collectionName == "DataSourceInformation")
      {
        table.Columns.Add("ParameterMarkerFormat", typeof(string));
        table.Columns.Add("ParameterNamePattern", typeof(string));
        table.Columns.Add("ParameterNameMaxLength", typeof(int));
        // This row holds only the three values DbCommandBuilder reads for parameter names; the
        // provider's own DataSourceInformation row also gives the product name, the server version
        // and the identifier patterns.
        table.Rows.Add(":{0}", @"^\w+$", 64);
        return table;
      }
      string[] parts;
      if (!SchemaQueries.TryGetValue(collectionName, out parts))
        throw new ArgumentException("The requested collection (" + collectionName + ") is not defined.");
      var command = new MySqlCommand(parts[0], this);
      for (int i = 0; restrictionValues != null && i < restrictionValues.Length && i + 2 < parts.Length; i++)
      {
        if (parts[i + 2] == null || restrictionValues[i] == null)
          continue;
        command.CommandText += " AND " + parts[i + 2] + " = :r" + i;
        command.Parameters.Add(new MySqlParameter("r" + i, restrictionValues[i]));
      }
      command.CommandText += " " + parts[1];
      new MySqlDataAdapter { SelectCommand = command }.Fill(table);
      return table;
    }
  }
}
