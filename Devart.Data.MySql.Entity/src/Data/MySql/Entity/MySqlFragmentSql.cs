/*
 * Adds MySQL's LIMIT clause to a select fragment, built from the optional offset and row count
 * held in LimitData.
 */
using System;
using System.Text;
using Devart.Common.Entity;

namespace Devart.Data.MySql.Entity
{
  internal class MySqlFragmentSql : SelectFragmentSql
  {
    public LimitData Limit { get; set; }

    internal override bool HasOffset
    {
      get { return Limit != null && Limit.Offset != null; }
    }

    internal override bool HasRowCount
    {
      get { return Limit != null && Limit.Limit != null; }
    }

    // MySQL has no LIMIT with an offset alone, so the largest row count stands in for "all rows".
    internal override void WriteSql(StringBuilder writer)
    {
      base.WriteSql(writer);
      if (Limit == null)
        return;
      // This is written after the base select so that LIMIT ends the statement. For example,
      // offset 10 with no count gives LIMIT 10, 18446744073709551615, and a count of 5 alone gives
      // LIMIT 5.
      writer.Append("\nLIMIT ");
      if (Limit.Offset != null)
      {
        Limit.Offset.WriteSql(writer);
        writer.Append(", ");
      }
      if (Limit.Limit != null)
        Limit.Limit.WriteSql(writer);
      else
        writer.Append(ulong.MaxValue);
    }
  }

  internal class LimitData
  {
    /// <summary>
    /// Either part may be null.
    /// </summary>
    public LimitData(FragmentSql offset, FragmentSql limit)
    {
      Offset = offset;
      Limit = limit;
    }

    public FragmentSql Offset { get; private set; }

    public FragmentSql Limit { get; private set; }
  }
}
