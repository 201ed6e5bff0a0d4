/*
 * Produces MySQL INSERT, UPDATE, DELETE and function-call text by filling in the MySQL-specific
 * steps of the shared DmlSqlGenerator. The nested MySqlModificationSqlWriter quotes table and
 * column names and creates MySqlParameter objects. CreateSqlGenerator gives each tree a writer
 * over the caller's StringBuilder, and GetDbSqlGenerator returns one shared writer. After an
 * insert or update, a trailing SELECT reads back server-generated keys. An update with no changed
 * columns is written in a form MySQL accepts.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.Metadata.Edm;
using System.Data.Common.CommandTrees;
using System.Diagnostics.CodeAnalysis;
using Devart.Common;
using Devart.Data.MySql;
using Devart.Common.Entity;

namespace Devart.Data.MySql.Entity
{
  internal class MySqlModificationCommandBuilder : DmlSqlGenerator
  {
    protected override SqlGenerator CreateSqlGenerator(
      StringBuilder builder,
      DbModificationCommandTree modificationCommandTree,
      bool isTransactionalInsert)
    {
      return new MySqlModificationSqlWriter(builder, modificationCommandTree, isTransactionalInsert);
    }

    protected override SqlGenerator GetDbSqlGenerator()
    {
      return MySqlModificationSqlWriter.GetInstance();
    }

    protected override void HandleDbGeneratedKeyProperty(StringBuilder sqlBuilder, DbModificationCommandTree tree, SqlGenerator sqlGenerator, DbExpression keyProperty, DbProviderManifest sqlManifest)
    {
      if (keyProperty == null)
        return;

      // Appends a second statement after ';' that selects the generated value from the target
      // table. "where 1=1" lets each key condition start with " and ".
      sqlBuilder.Append(";select ");
      keyProperty.Accept(sqlGenerator);
      sqlBuilder.AppendLine();
      sqlBuilder.Append("from ");
      tree.Target.Expression.Accept(sqlGenerator);
      sqlBuilder.AppendLine();
      sqlBuilder.Append("where 1=1");

      // The target expression must be a DbScanExpression, otherwise the cast throws.
      EntitySetBase target = ((DbScanExpression)tree.Target.Expression).Target;

      bool usedLastInsertId = false;

      foreach (var key in target.ElementType.KeyMembers)
      {
        sqlBuilder.Append(" and ");
        sqlBuilder.Append(QuoteIdentifier(key.Name));
        sqlBuilder.Append(" = ");

        DbParameter p;
  
        // A key column with a bound parameter is matched to that parameter, with a ':' prefix on
        // its name. A key column without one is taken as the server-generated column and matched
        // to last_insert_id(). For example, a generated key Id gives "select Id from T where 1=1
        // and Id = last_insert_id()", with identifiers quoted.
        if (sqlGenerator.Parameters.TryGetValue(key, out p))
          sqlBuilder.Append(":" + p.ParameterName);
        else
        {
          // last_insert_id() gives a single value, so a second key column without a parameter
          // throws.
          if (usedLastInsertId)
            throw new NotSupportedException(string.Format("Server-generated keys are only supported for AUTO_INCREMENT columns. More than one key column is marked as server generated in table '{0}'.", target.Name));
          sqlBuilder.Append("last_insert_id()");

          usedLastInsertId = true;
        }
      }
    }

    /// <summary>
    /// An update with no changed columns sets the first key column to itself, because MySQL
    /// rejects an UPDATE with an empty SET. The predicate keeps the concurrency check: a row that
    /// no longer matches reports a row count of zero, which the caller takes as a concurrency failure.
    /// </summary>
    protected override void HandleEmptyUpdate(DbUpdateCommandTree tree, DbCommand command, SqlGenerator sqlGenerator)
    {
      if (tree.Returning != null)
        throw new NotSupportedException("ReturningSql generation is not supported for empty updates");

      EntitySetBase target = ((DbScanExpression)tree.Target.Expression).Target;
      // Only the first key column is used. For table T with key Id, the text becomes "update T set
      // Id = Id where " and the predicate follows.
      string key = QuoteIdentifier(target.ElementType.KeyMembers[0].Name);
      command.CommandText = "update " + QuoteIdentifier(target.Name) + " set " + key + " = " + key + " where ";
      tree.Predicate.Accept(sqlGenerator);
    }

    internal override DbParameterBase CreateCommandParameter()
    {
      return new MySqlParameter();
    }

    internal override string QuoteIdentifier(string name)
    {
      return Data.MySql.MySqlDataAdapter.QuoteIdentifier(name);
    }

    internal class MySqlModificationSqlWriter : SqlGenerator
    {
      /// <summary>
      /// Created on the first GetInstance call through the protected parameterless constructor, so
      /// the shared writer has no builder or tree of its own.
      /// </summary>
      protected static SqlGenerator instance;

      protected MySqlModificationSqlWriter()
        : base()
      {
      }

      internal MySqlModificationSqlWriter(StringBuilder sqlBuilder, DbModificationCommandTree tree, bool isTransactionalInsert)
        : base(sqlBuilder, tree, isTransactionalInsert)
      {
      }

      public override void Visit(DbPropertyExpression expr)
      {
        // Writes just the quoted column name, with no table or alias prefix.
        _sqlBuilder.Append(Data.MySql.MySqlDataAdapter.QuoteIdentifier(expr.Property.Name));
      }

      public override void Visit(DbScanExpression expr)
      {
        // Writes just the quoted table name from the entity set.
        _sqlBuilder.Append(Data.MySql.MySqlDataAdapter.QuoteIdentifier(expr.Target.Name));
      }

      protected override DbParameterBase CreateParameter(string name, object value)
      {
        return new MySqlParameter(name, value);
      }

      internal override void CreateParameter(DbParameterBase parameter, object value, DbType dbType, TypeUsage usage)
      {
        base.CreateParameter(parameter, value, dbType, usage);
      }

      /// <summary>
      /// Gets the singleton <see cref="MySqlModificationSqlWriter"/> instance.
      /// </summary>
      /// <returns>The instance.</returns>
      public static SqlGenerator GetInstance()
      {
        if (instance == null)
          instance = new MySqlModificationSqlWriter();
        return instance;
      }
    }
  }
}
