/*
 * Sets a MySqlParameter's type from its EDM type. Strings up to 65535 characters become VarChar
 * and longer or unbounded ones LongText, binaries always become Blob, and other kinds take the
 * DbType of the same name, which throws when none exists.
 */
using System;
using System.Data.Metadata.Edm;
using Devart.Common.Entity;

namespace Devart.Data.MySql.Entity
{
  internal static class MySqlTypeMap
  {
    public static void SetupParameterMySqlType(MySqlParameter parameter, TypeUsage usage)
    {
      int maxLength;
      if (usage.IsPrimitiveType(PrimitiveTypeKind.String))
        parameter.MySqlType = usage.GetMaxLength(out maxLength) && maxLength <= 65535 ? MySqlType.VarChar : MySqlType.LongText;
      else if (usage.IsPrimitiveType(PrimitiveTypeKind.Binary))
        parameter.MySqlType = MySqlType.Blob;
      else
        parameter.DbType = usage.GetDbType();
    }
  }
}
