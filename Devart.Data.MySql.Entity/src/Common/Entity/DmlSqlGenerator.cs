/*
 * Builds the text and parameters of a DbCommand from an update-pipeline command tree. Each insert,
 * update and delete overload creates one SqlGenerator over a fresh StringBuilder. It appends its
 * own keywords while the generator writes targets, columns, values and predicates into that same
 * builder. Complete then copies the text and the generator's collected parameters onto the
 * command. Function trees skip the builder: the command becomes a stored procedure call with one
 * parameter per tree parameter.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Common.CommandTrees;
using System.Data.Metadata.Edm;
using System.Text;

namespace Devart.Common.Entity
{
	// Writes INSERT, UPDATE and DELETE text for the update pipeline's command trees, or names the
	// stored procedure a function-mapped modification calls.
	internal abstract class DmlSqlGenerator
	{
		protected abstract SqlGenerator CreateSqlGenerator(StringBuilder builder, DbModificationCommandTree tree, bool isTransactionalInsert);

		protected abstract SqlGenerator GetDbSqlGenerator();

		protected abstract void HandleDbGeneratedKeyProperty(StringBuilder sqlBuilder, DbModificationCommandTree tree, SqlGenerator sqlGenerator, DbExpression keyProperty, DbProviderManifest manifest);

		protected abstract void HandleEmptyUpdate(DbUpdateCommandTree tree, DbCommand command, SqlGenerator sqlGenerator);

		internal abstract DbParameterBase CreateCommandParameter();

		internal abstract string QuoteIdentifier(string name);

		internal void GenerateSql(DbInsertCommandTree tree, DbCommand command, DbProviderManifest manifest)
		{
			StringBuilder sql = new StringBuilder();
			// The insert counts as transactional when the tree asks for returned values, and that
			// flag goes to the generator factory.
			SqlGenerator generator = this.CreateSqlGenerator(sql, tree, tree.Returning != null);
			sql.Append("insert into ");
			tree.Target.Expression.Accept(generator);
			sql.Append(" (");
			// The column list here and the values list below walk the same SetClauses in the same
			// order, so the n-th column pairs with the n-th value.
			for (int i = 0; i < tree.SetClauses.Count; i++)
			{
				sql.Append(i > 0 ? ", " : "");
				((DbSetClause)tree.SetClauses[i]).Property.Accept(generator);
			}
			sql.Append(") values (");
			for (int i = 0; i < tree.SetClauses.Count; i++)
			{
				sql.Append(i > 0 ? ", " : "");
				this.WriteValue(generator, (DbSetClause)tree.SetClauses[i]);
			}
			sql.Append(")");
			// Runs after the closing parenthesis, so whatever the hook appends for the returning
			// expression follows the INSERT; Returning may be null.
			this.HandleDbGeneratedKeyProperty(sql, tree, generator, tree.Returning, manifest);
			this.Complete(command, sql, generator);
		}

		internal void GenerateSql(DbUpdateCommandTree tree, DbCommand command, DbProviderManifest manifest)
		{
			StringBuilder sql = new StringBuilder();
			SqlGenerator generator = this.CreateSqlGenerator(sql, tree, false);
			if (tree.SetClauses.Count == 0)
			{
				// What the generator writes while the hook runs follows the hook's command text.
				this.HandleEmptyUpdate(tree, command, generator);
				// If the generator wrote nothing, passing null keeps the CommandText the hook set;
				// the generator's parameters are added either way.
				this.Complete(command, sql.Length > 0 ? sql.Insert(0, command.CommandText) : null, generator);
				return;
			}
			sql.Append("update ");
			tree.Target.Expression.Accept(generator);
			sql.AppendLine();
			sql.Append("set ");
			for (int i = 0; i < tree.SetClauses.Count; i++)
			{
				DbSetClause clause = (DbSetClause)tree.SetClauses[i];
				sql.Append(i > 0 ? ", " : "");
				clause.Property.Accept(generator);
				sql.Append(" = ");
				this.WriteValue(generator, clause);
			}
			sql.AppendLine();
			sql.Append("where ");
			tree.Predicate.Accept(generator);
			this.HandleDbGeneratedKeyProperty(sql, tree, generator, tree.Returning, manifest);
			this.Complete(command, sql, generator);
		}

		internal void GenerateSql(DbDeleteCommandTree tree, DbCommand command, DbProviderManifest manifest)
		{
			StringBuilder sql = new StringBuilder();
			SqlGenerator generator = this.CreateSqlGenerator(sql, tree, false);
			sql.Append("delete from ");
			tree.Target.Expression.Accept(generator);
			sql.AppendLine();
			sql.Append("where ");
			tree.Predicate.Accept(generator);
			this.Complete(command, sql, generator);
		}

		// The values are bound by the caller, by parameter name.
		internal void GenerateSql(DbFunctionCommandTree tree, DbCommand command, DbProviderManifest manifest)
		{
			command.CommandType = CommandType.StoredProcedure;
			command.CommandText = this.QuoteIdentifier(tree.EdmFunction.Name);
			foreach (var parameter in tree.Parameters)
			{
				// The value passed is null, which the base CreateParameter stores as DBNull.Value;
				// name, type and nullability come from the tree.
				DbParameterBase p = this.CreateCommandParameter();
				p.ParameterName = parameter.Key;
				this.GetDbSqlGenerator().CreateParameter(p, null, parameter.Value.GetDbType(), parameter.Value);
				command.Parameters.Add(p);
			}
		}

		/// <summary>
		/// Visiting a constant adds exactly one parameter at the end of CommandParameters, so the
		/// last entry is the value just written. That parameter is recorded under the target
		/// column's member. A NULL value creates no parameter and records nothing.
		/// </summary>
		private void WriteValue(SqlGenerator generator, DbSetClause clause)
		{
			clause.Value.Accept(generator);
			if (clause.Value is DbConstantExpression)
				generator.Parameters[((DbPropertyExpression)clause.Property).Property] = generator.CommandParameters[generator.CommandParameters.Count - 1];
		}

		private void Complete(DbCommand command, StringBuilder sql, SqlGenerator generator)
		{
			// A null builder means the command text is left as already set.
			if (sql != null)
				command.CommandText = sql.ToString();
			foreach (DbParameter parameter in generator.CommandParameters)
				command.Parameters.Add(parameter);
		}
	}
}
