/*
 * Wraps a MySqlCommand so that the Entity Framework can run and clone it while results come back
 * with the column names and CLR types the caller supplies. Every command member forwards to the
 * wrapped command except ExecuteDbDataReader, which wraps the MySQL reader in TypedReader.
 * TypedReader converts values in GetValue, which the typed getters, indexers and GetValues all go
 * through, and reports the supplied types and names from GetFieldType, GetName and GetOrdinal. The
 * column lists are matched to result columns by ordinal and are shared, not copied, between a
 * decorator, its clones and their readers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace Devart.Data.MySql.Entity
{
  // The command the Entity Framework clones and runs. Its reader hands each column out as the CLR
  // type the command tree gives it (MySQL answers COUNT with BIGINT, a bit operation with BIGINT
  // UNSIGNED, and so on).
  internal class MySqlCommandDecorator : DbCommand, ICloneable
  {
    private readonly MySqlCommand command;
    /// <summary>
    /// Column names and CLR types by ordinal; either list may be null or shorter than the result,
    /// in which case the reader's own name or type is used.
    /// </summary>
    private readonly List<string> columns;
    private readonly List<Type> columnTypes;

    public MySqlCommandDecorator(MySqlCommand command, List<string> columns, List<Type> columnTypes)
    {
      this.command = command;
      this.columns = columns;
      this.columnTypes = columnTypes;
    }

    public override string CommandText { get { return command.CommandText; } set { command.CommandText = value; } }

    public override int CommandTimeout { get { return command.CommandTimeout; } set { command.CommandTimeout = value; } }

    public override CommandType CommandType { get { return command.CommandType; } set { command.CommandType = value; } }

    public override bool DesignTimeVisible { get { return command.DesignTimeVisible; } set { command.DesignTimeVisible = value; } }

    public override UpdateRowSource UpdatedRowSource { get { return command.UpdatedRowSource; } set { command.UpdatedRowSource = value; } }

    protected override DbConnection DbConnection { get { return command.Connection; } set { command.Connection = (MySqlConnection)value; } }

    protected override DbParameterCollection DbParameterCollection { get { return command.Parameters; } }

    protected override DbTransaction DbTransaction { get { return command.Transaction; } set { command.Transaction = value; } }

    public override void Cancel() { command.Cancel(); }

    public override void Prepare() { command.Prepare(); }

    protected override DbParameter CreateDbParameter() { return command.CreateParameter(); }

    public override int ExecuteNonQuery() { return command.ExecuteNonQuery(); }

    public override object ExecuteScalar() { return command.ExecuteScalar(); }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
      return new TypedReader(command.ExecuteReader(behavior), columns, columnTypes);
    }

    public object Clone()
    {
      return new MySqlCommandDecorator((MySqlCommand)command.Clone(), columns, columnTypes);
    }

    private class TypedReader : DbDataReader
    {
      private readonly DbDataReader reader;
      private readonly List<string> columns;
      private readonly List<Type> columnTypes;

      public TypedReader(DbDataReader reader, List<string> columns, List<Type> columnTypes)
      {
        this.reader = reader;
        this.columns = columns;
        this.columnTypes = columnTypes;
      }

      private Type ColumnType(int ordinal)
      {
        // Null means no conversion: either no list was given or the ordinal lies past its end.
        return columnTypes != null && ordinal < columnTypes.Count ? columnTypes[ordinal] : null;
      }

      public override object GetValue(int ordinal)
      {
        object value = reader.GetValue(ordinal);
        Type type = ColumnType(ordinal);
        // DBNull passes through unchanged, so a null column stays DBNull whatever type is
        // declared.
        if (type == null || value is DBNull || type.IsInstanceOfType(value))
          return value;
        if (type == typeof(Guid))
          return value is byte[] ? new Guid((byte[])value) : new Guid(value.ToString());
        // Numeric widening and narrowing happen here. For example, BIGINT 5 read as a long with
        // declared type int becomes int 5, while an out-of-range value such as 3000000000 for int
        // makes Convert.ChangeType throw OverflowException.
        return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
      }

      public override int GetValues(object[] values)
      {
        // Fills only as many slots as both the array and the row have.
        int count = Math.Min(values.Length, FieldCount);
        for (int i = 0; i < count; i++)
          values[i] = GetValue(i);
        return count;
      }

      public override object this[int ordinal] { get { return GetValue(ordinal); } }

      public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

      /// <summary>
      /// These casts unbox the converted value, so the declared type must match exactly, and they
      /// throw InvalidCastException on DBNull; check IsDBNull first.
      /// </summary>
      public override bool GetBoolean(int ordinal) { return (bool)GetValue(ordinal); }

      public override byte GetByte(int ordinal) { return (byte)GetValue(ordinal); }

      public override char GetChar(int ordinal) { return (char)GetValue(ordinal); }

      public override DateTime GetDateTime(int ordinal) { return (DateTime)GetValue(ordinal); }

      public override decimal GetDecimal(int ordinal) { return (decimal)GetValue(ordinal); }

      public override double GetDouble(int ordinal) { return (double)GetValue(ordinal); }

      public override float GetFloat(int ordinal) { return (float)GetValue(ordinal); }

      public override Guid GetGuid(int ordinal) { return (Guid)GetValue(ordinal); }

      public override short GetInt16(int ordinal) { return (short)GetValue(ordinal); }

      public override int GetInt32(int ordinal) { return (int)GetValue(ordinal); }

      public override long GetInt64(int ordinal) { return (long)GetValue(ordinal); }

      public override string GetString(int ordinal) { return (string)GetValue(ordinal); }

      /// <summary>
      /// GetBytes and GetChars read the raw column without conversion.
      /// </summary>
      public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { return reader.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length); }

      public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { return reader.GetChars(ordinal, dataOffset, buffer, bufferOffset, length); }

      public override string GetDataTypeName(int ordinal) { return reader.GetDataTypeName(ordinal); }

      /// <summary>
      /// Reporting the declared type keeps GetFieldType consistent with what GetValue returns.
      /// </summary>
      public override Type GetFieldType(int ordinal) { return ColumnType(ordinal) ?? reader.GetFieldType(ordinal); }

      public override string GetName(int ordinal) { return columns != null && ordinal < columns.Count ? columns[ordinal] : reader.GetName(ordinal); }

      /// <summary>
      /// The list lookup uses exact, case-sensitive string equality and takes the first matching
      /// position; names not in the list go to the underlying reader.
      /// </summary>
      public override int GetOrdinal(string name) { return columns != null && columns.Contains(name) ? columns.IndexOf(name) : reader.GetOrdinal(name); }

      public override bool IsDBNull(int ordinal) { return reader.IsDBNull(ordinal); }

      public override int FieldCount { get { return reader.FieldCount; } }

      public override int Depth { get { return reader.Depth; } }

      public override bool HasRows { get { return reader.HasRows; } }

      public override bool IsClosed { get { return reader.IsClosed; } }

      public override int RecordsAffected { get { return reader.RecordsAffected; } }

      public override bool Read() { return reader.Read(); }

      public override bool NextResult() { return reader.NextResult(); }

      public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

      public override void Close() { reader.Close(); }

      protected override void Dispose(bool disposing)
      {
        // Only the wrapped reader is released; the command is left to its owner.
        if (disposing)
          reader.Dispose();
        base.Dispose(disposing);
      }
    }
  }
}
