/*
 * Translates the target, values and predicates of a modification command tree into text, appended
 * to the StringBuilder it shares with its caller. Each constant becomes a named parameter, kept in
 * CommandParameters in creation order. For column = constant pairs and constant set clauses, that
 * parameter is also keyed by the column's member in Parameters. Equality, AND, NOT, IS NULL, NULL,
 * constants and row constructors are translated here; scans and property references are left to
 * subclasses, and the other kinds throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Common.CommandTrees;
using System.Data.Metadata.Edm;
using System.Text;

namespace Devart.Common.Entity
{
	// Writes the parts of a modification command into the builder it is given: constants become
	// ":name" parameters, and the predicates the update pipeline builds (=, AND, NOT, IS NULL).
	internal abstract class SqlGenerator : DbExpressionVisitor
	{
		/// <summary>
		/// Set by the three-argument constructor to the caller's builder; the parameterless
		/// constructor leaves it null.
		/// </summary>
		protected StringBuilder _sqlBuilder;

		/// <summary>
		/// Maps a column member to the parameter holding its value. DmlSqlGenerator fills it for
		/// constant set clauses and this class for column = constant comparisons; a later entry for
		/// the same member overwrites an earlier one.
		/// </summary>
		internal readonly Dictionary<EdmMember, DbParameter> Parameters = new Dictionary<EdmMember, DbParameter>();

		/// <summary>
		/// Parameters in creation order; its count also numbers the next parameter name.
		/// </summary>
		internal readonly List<DbParameter> CommandParameters = new List<DbParameter>();

		protected SqlGenerator()
		{
		}

		/// <summary>
		/// Only the builder is kept; the tree and the insert flag are not used here.
		/// </summary>
		protected SqlGenerator(StringBuilder sqlBuilder, DbModificationCommandTree tree, bool isTransactionalInsert)
		{
			this._sqlBuilder = sqlBuilder;
		}

		protected abstract DbParameterBase CreateParameter(string name, object value);

		/// <summary>
		/// A null value is stored as DBNull.Value, and nullability comes from the type usage.
		/// </summary>
		internal virtual void CreateParameter(DbParameterBase parameter, object value, DbType dbType, TypeUsage usage)
		{
			parameter.DbType = dbType;
			parameter.IsNullable = usage.IsNullable();
			parameter.Value = value ?? DBNull.Value;
		}

		private NotSupportedException Unsupported(DbExpression e)
		{
			return new NotSupportedException(string.Format("The expression kind '{0}' is not supported in a modification command.", e.ExpressionKind));
		}

		public override void Visit(DbConstantExpression e)
		{
			// Names run p0, p1, p2 by position, so the third constant in a command is bound as
			// :p2, and since the count only grows, names don't repeat within one generator.
			DbParameterBase parameter = this.CreateParameter("p" + this.CommandParameters.Count, e.Value);
			this.CreateParameter(parameter, e.Value, e.ResultType.GetDbType(), e.ResultType);
			this.CommandParameters.Add(parameter);
			// The text refers to the parameter in the same colon form the query generator uses for
			// parameter references.
			this._sqlBuilder.Append(":" + parameter.ParameterName);
		}

		public override void Visit(DbNullExpression e)
		{
			this._sqlBuilder.Append("NULL");
		}

		public override void Visit(DbComparisonExpression e)
		{
			// Only equality is translated; any other comparison kind throws.
			if (e.ExpressionKind != DbExpressionKind.Equals)
				throw this.Unsupported(e);
			e.Left.Accept(this);
			this._sqlBuilder.Append(" = ");
			e.Right.Accept(this);
			DbPropertyExpression property = e.Left as DbPropertyExpression;
			// After the right side is visited, the last parameter in the list is the one that
			// constant created. It is recorded under the compared column's member, so Id = 5
			// records the parameter holding 5 under Id.
			if (property != null && e.Right is DbConstantExpression)
				this.Parameters[property.Property] = this.CommandParameters[this.CommandParameters.Count - 1];
		}

		public override void Visit(DbAndExpression e)
		{
			e.Left.Accept(this);
			this._sqlBuilder.Append(" and ");
			e.Right.Accept(this);
		}

		public override void Visit(DbNotExpression e)
		{
			// The parentheses make the negation cover the whole argument.
			this._sqlBuilder.Append("not (");
			e.Argument.Accept(this);
			this._sqlBuilder.Append(")");
		}

		public override void Visit(DbIsNullExpression e)
		{
			e.Argument.Accept(this);
			// Written without parentheses around the argument.
			this._sqlBuilder.Append(" is null");
		}

		public override void Visit(DbNewInstanceExpression e)
		{
			// Arguments are written as a comma-separated list with no aliases.
			for (int i = 0; i < e.Arguments.Count; i++)
			{
				if (i > 0)
					this._sqlBuilder.Append(", ");
				e.Arguments[i].Accept(this);
			}
		}

		/// <summary>
		/// The fallback and every relational or other unlisted form throw.
		/// </summary>
		public override void Visit(DbExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbOrExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbParameterReferenceExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbVariableReferenceExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbArithmeticExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbLikeExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbCaseExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbCastExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbFunctionExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbFilterExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbProjectExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbSortExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbDistinctExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbGroupByExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbJoinExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbCrossJoinExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbApplyExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbSkipExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbLimitExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbElementExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbIsEmptyExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbUnionAllExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbExceptExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbIntersectExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbQuantifierExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbDerefExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbEntityRefExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbRefKeyExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbRefExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbRelationshipNavigationExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbIsOfExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbOfTypeExpression e) { throw this.Unsupported(e); }

		public override void Visit(DbTreatExpression e) { throw this.Unsupported(e); }
	}
}
