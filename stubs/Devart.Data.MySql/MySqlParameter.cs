// Stand-in for the MySQL data provider runtime's parameters: named without a prefix, bound to
// MySqlConnector's "@name" parameters when a command runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Devart.Common;
using Connector = MySqlConnector;

namespace Devart.Common
{
  public abstract class DbParameterBase : DbParameter
  {
  }
}

namespace Devart.Data.MySql
{
  /// <summary>
  /// Three members only, where the provider's MySqlType covers every server type; ToConnector
  /// copies the chosen one by name onto MySqlConnector's MySqlDbType.
  /// </summary>
  public enum MySqlType
  {
    VarChar,
    LongText,
    Blob
  }

  public partial class MySqlParameter : DbParameterBase
  {
    private DbType dbType = DbType.String;
    private MySqlType? mySqlType;

    public MySqlParameter()
    {
    }

    public MySqlParameter(string parameterName, object value)
    {
      ParameterName = parameterName;
      Value = value;
    }

    public override DbType DbType
    {
      get { return dbType; }
      set { dbType = value; mySqlType = null; }
    }

    public MySqlType MySqlType
    {
      // With no MySqlType set, every DbType but Binary reads as VarChar, so DbType.Int32 gives
      // VarChar; the provider maps each DbType to a matching type of its own.
      get { return mySqlType ?? (dbType == DbType.Binary ? MySqlType.Blob : MySqlType.VarChar); }
      set { mySqlType = value; dbType = value == MySqlType.Blob ? DbType.Binary : DbType.String; }
    }

    public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

    public override bool IsNullable { get; set; }

    public override string ParameterName { get; set; }

    public override int Size { get; set; }

    public override string SourceColumn { get; set; }

    public override bool SourceColumnNullMapping { get; set; }

    public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;

    public override object Value { get; set; }

    public override void ResetDbType()
    {
      DbType = DbType.String;
    }

    internal static string BareName(string name)
    {
      return (name ?? "").TrimStart(':', '@');
    }

    internal Connector.MySqlParameter ToConnector()
    {
      var parameter = new Connector.MySqlParameter("@" + BareName(ParameterName), Value ?? DBNull.Value);
      parameter.Direction = Direction;
      // A DbType set alone doesn't reach MySqlConnector, which then takes the type from Value,
      // unlike the provider, which uses the DbType given.
      if (mySqlType != null)
        parameter.MySqlDbType = (Connector.MySqlDbType)Enum.Parse(typeof(Connector.MySqlDbType), mySqlType.ToString());
      return parameter;
    }
  }

  public partial class MySqlParameterCollection : DbParameterCollection
  {
    private readonly List<MySqlParameter> items = new List<MySqlParameter>();

    public new MySqlParameter this[string parameterName]
    {
      get { return (MySqlParameter)GetParameter(parameterName); }
      set { SetParameter(parameterName, value); }
    }

    public new MySqlParameter this[int index]
    {
      get { return items[index]; }
      set { items[index] = value; }
    }

    public MySqlParameter Add(MySqlParameter value)
    {
      items.Add(value);
      return value;
    }

    public override int Add(object value)
    {
      items.Add((MySqlParameter)value);
      return items.Count - 1;
    }

    public override void AddRange(Array values)
    {
      foreach (object value in values)
        Add(value);
    }

    public override void Clear() { items.Clear(); }

    public override bool Contains(object value) { return items.Contains((MySqlParameter)value); }

    public override bool Contains(string value) { return IndexOf(value) >= 0; }

    public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }

    public override int Count { get { return items.Count; } }

    public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }

    protected override DbParameter GetParameter(int index) { return items[index]; }

    protected override DbParameter GetParameter(string parameterName)
    {
      int index = IndexOf(parameterName);
      if (index < 0)
        throw new ArgumentException("Parameter '" + parameterName + "' not found in the collection.");
      return items[index];
    }

    public override int IndexOf(object value) { return items.IndexOf((MySqlParameter)value); }

    public override int IndexOf(string parameterName)
    {
      string name = MySqlParameter.BareName(parameterName);
      return items.FindIndex(p => string.Equals(MySqlParameter.BareName(p.ParameterName), name, StringComparison.OrdinalIgnoreCase));
    }

    public override void Insert(int index, object value) { items.Insert(index, (MySqlParameter)value); }

    public override bool IsFixedSize { get { return false; } }

    public override bool IsReadOnly { get { return false; } }

    public override bool IsSynchronized { get { return false; } }

    public override void Remove(object value) { items.Remove((MySqlParameter)value); }

    public override void RemoveAt(int index) { items.RemoveAt(index); }

    public override void RemoveAt(string parameterName) { items.RemoveAt(IndexOf(parameterName)); }

    protected override void SetParameter(int index, DbParameter value) { items[index] = (MySqlParameter)value; }

    protected override void SetParameter(string parameterName, DbParameter value) { items[IndexOf(parameterName)] = (MySqlParameter)value; }

    public override object SyncRoot { get { return ((ICollection)items).SyncRoot; } }
  }
}
