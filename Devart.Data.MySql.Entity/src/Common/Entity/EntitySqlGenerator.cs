/*
 * Translates a query command tree into a single MySQL SELECT statement by visiting it and
 * returning FragmentSql pieces. Relational nodes such as filter, project, sort, group by, distinct
 * and joins build or extend a SelectFragmentSql. Input and ProcessArgument use
 * IsCompatibleWithLimitExpression to decide whether the consumer can add its clause to the input's
 * fragment or must wrap it as a derived table under a fresh alias. Variable bindings live in a
 * scope table with an undo log, so each relational node's variables are removed after it is
 * visited. Scalar nodes resolve those variables and properties to alias.column text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common.CommandTrees;
using System.Data.Metadata.Edm;
using System.Globalization;
using System.Linq;

namespace Devart.Common.Entity
{
	/// <summary>
	/// Translates one canonical function call in its own way instead of the default NAME(args)
	/// form; handlers are looked up by lowercase name in FunctionTranslators.
	/// </summary>
	internal delegate FragmentSql FunctionHandler(EntitySqlGenerator sqlgen, DbFunctionExpression e);

	// Turns a query command tree into one SELECT text. Each relational expression gives a SELECT
	// fragment; an input is merged into the fragment of its consumer when the clauses allow it and is
	// wrapped as a derived table otherwise.
	internal abstract class EntitySqlGenerator : DbExpressionVisitor<FragmentSql>
	{
		/// <summary>
		/// Lowercase canonical aggregate names whose MySQL name differs from the upper-cased Edm
		/// name, e.g. bigcount becomes COUNT; other aggregates are upper-cased.
		/// </summary>
		private static readonly Dictionary<string, string> AggregateNames = new Dictionary<string, string>
		{
			{ "bigcount", "COUNT" }, { "stdev", "STDDEV_SAMP" }, { "stdevp", "STDDEV_POP" }, { "var", "VAR_SAMP" }, { "varp", "VAR_POP" }
		};

		/// <summary>
		/// Maps a lowercase canonical function name to its MySQL name; RegisterFunctions fills it,
		/// and names missing here are upper-cased.
		/// </summary>
		protected Dictionary<string, string> CanonicalFunctionNames;

		protected Dictionary<string, FunctionHandler> FunctionTranslators;

		/// <summary>
		/// Maps each variable name to the symbol it is bound to in the current scope.
		/// </summary>
		private readonly Dictionary<string, DistinctData> variables = new Dictionary<string, DistinctData>();

		/// <summary>
		/// Undo log of bindings: each entry holds a variable name and the symbol it had before, or
		/// null if it was unbound, so Scoped can restore the outer scope.
		/// </summary>
		private readonly List<KeyValuePair<string, DistinctData>> shadowed = new List<KeyValuePair<string, DistinctData>>();

		/// <summary>
		/// Every alias handed out by this instance, compared without case, so no two tables or
		/// derived tables in one statement share an alias.
		/// </summary>
		private readonly HashSet<string> aliases = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		protected EntitySqlGenerator()
		{
			// RegisterFunctions runs inside the base constructor, before the body of any derived
			// constructor, so it can rely only on state that exists by then (derived field
			// initializers have already run).
			this.RegisterFunctions();
		}

		protected abstract void RegisterFunctions();

		protected abstract void WriteParameterCast(DbParameterBase parameter, TypeUsage usage);

		protected abstract FragmentSql CreateFragmentSql();

		internal abstract string QuoteIdentifier(string name);

		protected abstract void ToQuery(SqlBuilder p, object value, TypeUsage overridingType);

		internal string GenerateSql(DbQueryCommandTree tree, out List<string> columns)
		{
			// Column names come from the result row type in declaration order; a query whose
			// result is not a row type fails the cast.
			columns = ((RowType)tree.Query.ResultType.GetMetadata().EdmType).Properties.Select(p => p.Name).ToList();
			return tree.Query.Accept(this).ToString();
		}

		internal static List<Type> GetColumnTypes(DbExpression returning)
		{
			// Each returned property must be of a primitive type, or the cast throws.
			return ((RowType)returning.ResultType.GetMetadata().EdmType).Properties
				.Select(p => ((PrimitiveType)p.TypeUsage.EdmType).ClrEquivalentType).ToList();
		}

		protected void SetParameterType(DbParameterBase p, KeyValuePair<string, TypeUsage> param)
		{
			p.ParameterName = param.Key;
			p.Direction = ParameterDirection.Input;
			p.IsNullable = param.Value.IsNullable();
			this.WriteParameterCast(p, param.Value);
		}

		/// <summary>
		/// Doubles backslashes and single quotes inside the literal, so the text a'b\c becomes
		/// 'a''b\\c'.
		/// </summary>
		protected string GetTextConverter(string text)
		{
			return "'" + text.Replace("\\", "\\\\").Replace("'", "''") + "'";
		}

		protected FragmentSql GetTextConverter(DbExpression e)
		{
			return e.Accept(this);
		}

		// Gives the SELECT fragment of an input and the symbol its variable stands for. A fragment that
		// already has a select list is wrapped, since its columns are known only by their new names.
		protected FragmentSql ProcessArgument(DbExpression input, string varName, TypeUsage varType, out DistinctData d)
		{
			SelectFragmentSql select = this.AsSelect(input, varName, out d);
			// An input with no select list can take further clauses directly; otherwise it is
			// wrapped once as a derived table under an alias based on varName.
			return select.Select.IsEmpty ? select : this.ProcessArgument(select, varName, varType, out d);
		}

		protected FragmentSql ProcessArgument(FragmentSql input, string varName, TypeUsage varType, out DistinctData d)
		{
			// Always wraps: the input becomes (input) AS alias in a new fragment whose alias is
			// newly derived from varName.
			SelectFragmentSql old = input as SelectFragmentSql;
			SelectFragmentSql select = this.NewSelect(varName, out d);
			select.From.Append("(");
			select.From.Append(input);
			select.From.Append(") AS ");
			select.From.Append(d);
			// A bare join (no select list, join-shaped symbol) gets a select list of all its
			// columns under unique names. The returned symbol maps the joined variables to those
			// renamed columns, so property paths through the join still resolve against the new
			// alias.
			if (old != null && old.Select.IsEmpty && old.FromData.Children != null)
				select.FromData = d = this.SelectJoinColumns(old, old.FromData, varType.GetMetadata(), d.Name, new HashSet<string>());
			return select;
		}

		// A join becomes a derived table only with a select list of its columns under unique names;
		// the symbol returned maps each joined input to the renamed columns of the new alias.
		private DistinctData SelectJoinColumns(SelectFragmentSql join, DistinctData joined, TypeUsage rowType, string alias, HashSet<string> names)
		{
			DistinctData result = new DistinctData(null);
			foreach (EdmProperty input in ((RowType)rowType.EdmType).Properties)
			{
				// The row type and the join symbol are both keyed by the joined variables' names,
				// so they line up one to one.
				DistinctData child = joined.Children[input.Name];
				if (child.Children != null)
				{
					// A nested join keeps its shape in the symbol, but its columns go into the
					// same select list and share the same names set.
					result.Children[input.Name] = this.SelectJoinColumns(join, child, input.TypeUsage, alias, names);
					continue;
				}
				DistinctData renamed = new DistinctData(alias) { Columns = new Dictionary<string, string>() };
				foreach (EdmProperty column in ((StructuralType)input.TypeUsage.EdmType).Members.OfType<EdmProperty>())
				{
					string name = column.Name;
					// Names are unique across the whole wrapped join. If two inputs both have Id,
					// the first keeps Id, the second is selected as Id1 and a third as Id2; the
					// set compares case-sensitively.
					for (int i = 1; !names.Add(name); i++)
						name = column.Name + i;
					renamed.Columns[column.Name] = name;
					// Appends child.`column` AS `newname`; Column already applies any renaming the
					// child symbol carries.
					join.Select.AppendItem(Build(this.Column(child, column.Name), " AS ", this.QuoteIdentifier(name)), ", ");
				}
				result.Children[input.Name] = renamed;
			}
			return result;
		}

		/// <summary>
		/// Gives an operand its own complete SELECT, as distinct, set operations and subqueries
		/// need; any new alias is based on the expression kind name, e.g. Scan, then Scan1.
		/// </summary>
		protected FragmentSql ProcessArgument(DbExpression input, bool addDefaultColumns)
		{
			DistinctData d;
			SelectFragmentSql select = this.AsSelect(input, input.ExpressionKind.ToString(), out d);
			// With addDefaultColumns, an empty select list that would print * is replaced by every
			// property of the result type, written as alias.`column`. A join has no single alias
			// to list from, so it throws.
			if (addDefaultColumns && select.Select.IsEmpty)
			{
				if (d.Children != null)
					throw new NotSupportedException("A join without a projection has no default columns.");
				foreach (EdmProperty property in ((StructuralType)input.ResultType.GetMetadata().EdmType).Members.OfType<EdmProperty>())
					select.Select.AppendItem(this.Column(d, property.Name), ", ");
			}
			return select;
		}

		protected void PostprocessArgument(FragmentSql s, string varName, DistinctData d, bool addToScope)
		{
			((SelectFragmentSql)s).FromData = d;
			if (!addToScope)
				return;
			DistinctData previous;
			// previous stays null when the name was unbound, which tells Scoped to remove the name
			// later instead of restoring it.
			this.variables.TryGetValue(varName, out previous);
			this.shadowed.Add(new KeyValuePair<string, DistinctData>(varName, previous));
			this.variables[varName] = d;
		}

		// A row count may only go onto a fragment that has none yet, and the other clauses may not go
		// onto a LIMIT at all; clauses that refer to the input's columns need a fragment without a
		// select list.
		protected bool IsCompatibleWithLimitExpression(FragmentSql s, DbExpressionKind kind)
		{
			SelectFragmentSql select = s as SelectFragmentSql;
			// The row count and offset checks matter only for fragments whose HasRowCount or
			// HasOffset return true; the base fragment returns false for both.
			if (select == null || select.HasRowCount)
				return false;
			switch (kind)
			{
				case DbExpressionKind.Limit:
					return true;
				case DbExpressionKind.Project:
					// A projection supplies the whole select list, so the input must not have one
					// yet.
					return select.Select.IsEmpty;
				case DbExpressionKind.Distinct:
					return !select.HasOffset;
				case DbExpressionKind.GroupBy:
					// Grouping adds its own select list and keys, so it does not merge with an
					// input that already has a select list, an ORDER BY or an offset.
					return select.Select.IsEmpty && select.OrderBy.IsEmpty && !select.HasOffset;
				default:
					// Filter, sort and other kinds: a filter over a projection sees a non-empty
					// select list and gets false, so the projection is wrapped and the WHERE goes
					// on the outer SELECT.
					return select.Select.IsEmpty && !select.HasOffset;
			}
		}

		protected void AddSortKeys(FragmentSql s, IList<DbSortClause> sortOrder)
		{
			SelectFragmentSql select = (SelectFragmentSql)s;
			// A fresh builder replaces any ORDER BY the input fragment already had, so the last
			// sort applied wins.
			select.OrderBy = new SqlBuilder();
			foreach (DbSortClause clause in sortOrder)
			{
				select.OrderBy.AppendItem(clause.Expression.Accept(this), ", ");
				// The collation name is appended as given, without quoting.
				if (!string.IsNullOrEmpty(clause.Collation))
					select.OrderBy.Append(" COLLATE " + clause.Collation);
				select.OrderBy.Append(clause.Ascending ? " ASC" : " DESC");
			}
		}

		private SelectFragmentSql AsSelect(DbExpression input, string varName, out DistinctData d)
		{
			// Relational inputs return a SelectFragmentSql with its own symbol. Anything else,
			// such as a table, a defining query or a set operation, is put into the FROM of a new
			// fragment.
			FragmentSql result = input.Accept(this);
			SelectFragmentSql select = result as SelectFragmentSql;
			if (select != null)
			{
				d = select.FromData;
				return select;
			}
			select = this.NewSelect(varName, out d);
			// A table scan is written as table AS alias; other fragments are parenthesized as a
			// derived table.
			bool isTable = input.ExpressionKind == DbExpressionKind.Scan;
			select.From.Append(isTable ? "" : "(");
			select.From.Append(result);
			select.From.Append(isTable ? " AS " : ") AS ");
			select.From.Append(d);
			return select;
		}

		private SelectFragmentSql NewSelect(string varName, out DistinctData d)
		{
			string alias = varName;
			// Tries varName, then varName1, varName2 and so on until the alias is new for this
			// generator; using Filter twice yields Filter and Filter1.
			for (int i = 1; !this.aliases.Add(alias); i++)
				alias = varName + i;
			d = new DistinctData(this.QuoteIdentifier(alias));
			SelectFragmentSql select = (SelectFragmentSql)this.CreateFragmentSql();
			select.FromData = d;
			return select;
		}

		/// <summary>
		/// Returns the input as a fragment that can take a clause of the given kind, wrapping it a
		/// second time if IsCompatibleWithLimitExpression refuses. It then binds the variable in
		/// scope, so callers run it inside Scoped to have the binding undone.
		/// </summary>
		private SelectFragmentSql Input(DbExpression input, string varName, TypeUsage varType, DbExpressionKind kind)
		{
			DistinctData d;
			FragmentSql select = this.ProcessArgument(input, varName, varType, out d);
			if (!this.IsCompatibleWithLimitExpression(select, kind))
				select = this.ProcessArgument(select, varName, varType, out d);
			this.PostprocessArgument(select, varName, d, true);
			return (SelectFragmentSql)select;
		}

		private T Scoped<T>(Func<T> visit)
		{
			// Bindings made during visit are undone in reverse order, so a variable bound twice
			// inside returns to its outer symbol, not to the inner one.
			int mark = this.shadowed.Count;
			T result = visit();
			for (int i = this.shadowed.Count - 1; i >= mark; i--)
			{
				if (this.shadowed[i].Value == null)
					this.variables.Remove(this.shadowed[i].Key);
				else
					this.variables[this.shadowed[i].Key] = this.shadowed[i].Value;
			}
			this.shadowed.RemoveRange(mark, this.shadowed.Count - mark);
			return result;
		}

		private SqlBuilder Column(DistinctData d, string name)
		{
			SqlBuilder result = new SqlBuilder();
			result.Append(d);
			result.Append(".");
			// A wrapped join maps original column names to the unique names they were selected
			// under; plain symbols use the name unchanged.
			result.Append(this.QuoteIdentifier(d.Columns != null ? d.Columns[name] : name));
			return result;
		}

		private static SqlBuilder Build(params object[] parts)
		{
			SqlBuilder result = new SqlBuilder();
			foreach (object part in parts)
				result.Append(part);
			return result;
		}

		private SqlBuilder Binary(DbExpression left, string op, DbExpression right)
		{
			// Every binary operator is parenthesized, so nesting never depends on MySQL operator
			// precedence.
			return Build("(", left.Accept(this), op, right.Accept(this), ")");
		}

		private SqlBuilder Call(string name, bool distinct, IEnumerable<DbExpression> arguments)
		{
			SqlBuilder list = new SqlBuilder();
			foreach (DbExpression argument in arguments)
				list.AppendItem(argument.Accept(this), ", ");
			return Build(name, distinct ? "(DISTINCT " : "(", list, ")");
		}

		private NotSupportedException Unsupported(DbExpression e)
		{
			return new NotSupportedException(string.Format("The expression kind '{0}' is not supported.", e.ExpressionKind));
		}

		public override FragmentSql Visit(DbExpression e)
		{
			throw this.Unsupported(e);
		}

		public override FragmentSql Visit(DbConstantExpression e)
		{
			object value = e.Value;
			// Strings and GUIDs become quoted literals through GetTextConverter; a Guid uses its
			// default hyphenated text.
			if (value is string || value is Guid)
				return Build(this.GetTextConverter(value.ToString()));
			if (value is bool)
				return Build((bool)value ? "1" : "0");
			// DateTime becomes a TIMESTAMP literal with six fractional digits, formatted with the
			// invariant culture.
			if (value is DateTime)
				return Build("TIMESTAMP'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture) + "'");
			// Byte arrays become hex literals: the bytes 0x0A and 0xFF give X'0AFF'.
			if (value is byte[])
				return Build("X'" + BitConverter.ToString((byte[])value).Replace("-", "") + "'");
			// The R format gives a round-trip representation, so the literal parses back to the
			// same double or float.
			if (value is double || value is float)
				return Build(((IFormattable)value).ToString("R", CultureInfo.InvariantCulture));
			if (value is decimal || value is sbyte || value is byte || value is short || value is int || value is long)
				return Build(Convert.ToString(value, CultureInfo.InvariantCulture));
			// Other CLR types, such as TimeSpan or DateTimeOffset, throw.
			throw this.Unsupported(e);
		}

		public override FragmentSql Visit(DbNullExpression e)
		{
			return Build("NULL");
		}

		public override FragmentSql Visit(DbParameterReferenceExpression e)
		{
			// Parameters are referenced with a colon prefix, the same form SqlGenerator writes.
			return Build(":" + e.ParameterName);
		}

		public override FragmentSql Visit(DbVariableReferenceExpression e)
		{
			DistinctData d;
			if (!this.variables.TryGetValue(e.VariableName, out d))
				throw new InvalidOperationException(string.Format("The variable '{0}' is not in scope.", e.VariableName));
			// The result is the symbol itself, so a variable written as a value prints its alias,
			// and a join symbol throws when written.
			return d;
		}

		public override FragmentSql Visit(DbPropertyExpression e)
		{
			// A property can only be taken of an expression that resolves to a symbol, meaning a
			// variable or a property leading to one; any other instance throws.
			DistinctData d = e.Instance.Accept(this) as DistinctData;
			if (d == null)
				throw this.Unsupported(e);
			DistinctData child;
			// On a join symbol the property name picks the joined input's symbol by its variable
			// name; otherwise it names a column of the alias.
			if (d.Children != null && d.Children.TryGetValue(e.Property.Name, out child))
				return child;
			return this.Column(d, e.Property.Name);
		}

		public override FragmentSql Visit(DbScanExpression e)
		{
			MetadataProperty definingQuery, schema, table;
			ReadOnlyMetadataCollection<MetadataProperty> properties = e.Target.MetadataProperties;
			// A defining query in the store metadata replaces the table and is used as a
			// parenthesized subquery.
			if (properties.TryGetValue("DefiningQuery", false, out definingQuery) && definingQuery.Value != null)
				return Build("(", definingQuery.Value, ")");
			SqlBuilder result = new SqlBuilder();
			// The schema prefix is added only when the metadata has a non-empty Schema value.
			if (properties.TryGetValue("Schema", false, out schema) && !string.IsNullOrEmpty(schema.Value as string))
				result.Append(this.QuoteIdentifier((string)schema.Value) + ".");
			properties.TryGetValue("Table", false, out table);
			// The Table metadata value takes precedence over the entity set name.
			result.Append(this.QuoteIdentifier(table != null && table.Value != null ? (string)table.Value : e.Target.Name));
			return result;
		}

		public override FragmentSql Visit(DbAndExpression e)
		{
			return this.Binary(e.Left, " AND ", e.Right);
		}

		public override FragmentSql Visit(DbOrExpression e)
		{
			return this.Binary(e.Left, " OR ", e.Right);
		}

		public override FragmentSql Visit(DbNotExpression e)
		{
			return Build("(NOT ", e.Argument.Accept(this), ")");
		}

		public override FragmentSql Visit(DbIsNullExpression e)
		{
			return Build("(", e.Argument.Accept(this), " IS NULL)");
		}

		public override FragmentSql Visit(DbComparisonExpression e)
		{
			switch (e.ExpressionKind)
			{
				case DbExpressionKind.Equals: return this.Binary(e.Left, " = ", e.Right);
				case DbExpressionKind.NotEquals: return this.Binary(e.Left, " <> ", e.Right);
				case DbExpressionKind.LessThan: return this.Binary(e.Left, " < ", e.Right);
				case DbExpressionKind.LessThanOrEquals: return this.Binary(e.Left, " <= ", e.Right);
				case DbExpressionKind.GreaterThan: return this.Binary(e.Left, " > ", e.Right);
				default: return this.Binary(e.Left, " >= ", e.Right);
			}
		}

		public override FragmentSql Visit(DbArithmeticExpression e)
		{
			PrimitiveTypeKind kind;
			// The result type kind is read before the switch, but only division uses it.
			e.ResultType.GetTypeKind(out kind);
			switch (e.ExpressionKind)
			{
				case DbExpressionKind.UnaryMinus: return Build("(- ", e.Arguments[0].Accept(this), ")");
				case DbExpressionKind.Plus: return this.Binary(e.Arguments[0], " + ", e.Arguments[1]);
				case DbExpressionKind.Minus: return this.Binary(e.Arguments[0], " - ", e.Arguments[1]);
				case DbExpressionKind.Multiply: return this.Binary(e.Arguments[0], " * ", e.Arguments[1]);
				case DbExpressionKind.Modulo: return this.Binary(e.Arguments[0], " % ", e.Arguments[1]);
				default:
					// Integer results use DIV, which truncates: 7 and 2 as Int32 give (7 DIV 2),
					// which is 3. Other result types use /.
					bool integral = kind == PrimitiveTypeKind.Byte || kind == PrimitiveTypeKind.SByte || kind == PrimitiveTypeKind.Int16 || kind == PrimitiveTypeKind.Int32 || kind == PrimitiveTypeKind.Int64;
					return this.Binary(e.Arguments[0], integral ? " DIV " : " / ", e.Arguments[1]);
			}
		}

		public override FragmentSql Visit(DbLikeExpression e)
		{
			// Without an escape character the expression is a plain LIKE.
			if (e.Escape.ExpressionKind == DbExpressionKind.Null)
				return this.Binary(e.Argument, " LIKE ", e.Pattern);
			return Build("(", e.Argument.Accept(this), " LIKE ", e.Pattern.Accept(this), " ESCAPE ", e.Escape.Accept(this), ")");
		}

		public override FragmentSql Visit(DbCaseExpression e)
		{
			SqlBuilder result = Build("CASE");
			// When and Then are parallel lists; the ELSE branch is always written.
			for (int i = 0; i < e.When.Count; i++)
			{
				result.Append(" WHEN ");
				result.Append(e.When[i].Accept(this));
				result.Append(" THEN ");
				result.Append(e.Then[i].Accept(this));
			}
			return Build(result, " ELSE ", e.Else.Accept(this), " END");
		}

		public override FragmentSql Visit(DbCastExpression e)
		{
			SqlBuilder result = new SqlBuilder();
			// ToQuery writes the already translated argument in the form the target type requires.
			this.ToQuery(result, e.Argument.Accept(this), e.ResultType);
			return result;
		}

		public override FragmentSql Visit(DbFunctionExpression e)
		{
			string name = e.Function.Name;
			// Only canonical Edm functions are renamed; a store function is called by its own name
			// as given.
			if (e.Function.NamespaceName == "Edm")
			{
				FunctionHandler handler;
				// A registered translator comes first, then the name map. Failing both, Length
				// maps to CHAR_LENGTH, which counts characters rather than bytes, and any other
				// name is upper-cased, so Trim becomes TRIM.
				if (this.FunctionTranslators.TryGetValue(name.ToLowerInvariant(), out handler))
					return handler(this, e);
				if (!this.CanonicalFunctionNames.TryGetValue(name.ToLowerInvariant(), out name))
					name = e.Function.Name == "Length" ? "CHAR_LENGTH" : e.Function.Name.ToUpperInvariant();
			}
			return this.Call(name, false, e.Arguments);
		}

		public override FragmentSql Visit(DbNewInstanceExpression e)
		{
			// Only row constructors are supported; each argument becomes expr AS `name`, which
			// forms the body of a select list.
			RowType row = e.ResultType.EdmType as RowType;
			if (row == null)
				throw this.Unsupported(e);
			SqlBuilder result = new SqlBuilder();
			for (int i = 0; i < e.Arguments.Count; i++)
				result.AppendItem(Build(e.Arguments[i].Accept(this), " AS ", this.QuoteIdentifier(row.Properties[i].Name)), ", ");
			return result;
		}

		public override FragmentSql Visit(DbFilterExpression e)
		{
			return this.Scoped(() =>
			{
				SelectFragmentSql select = this.Input(e.Input.Expression, e.Input.VariableName, e.Input.VariableType, e.ExpressionKind);
				// The predicate is ANDed onto any WHERE already on the input fragment, so
				// consecutive filters merge into one WHERE.
				select.Where.AppendItem(e.Predicate.Accept(this), " AND ");
				return select;
			});
		}

		public override FragmentSql Visit(DbProjectExpression e)
		{
			return this.Scoped(() =>
			{
				SelectFragmentSql select = this.Input(e.Input.Expression, e.Input.VariableName, e.Input.VariableType, e.ExpressionKind);
				// Input ensures the fragment has no select list yet, so the projection becomes the
				// whole list.
				select.Select.Append(e.Projection.Accept(this));
				return select;
			});
		}

		public override FragmentSql Visit(DbSortExpression e)
		{
			return this.Scoped(() =>
			{
				SelectFragmentSql select = this.Input(e.Input.Expression, e.Input.VariableName, e.Input.VariableType, e.ExpressionKind);
				this.AddSortKeys(select, e.SortOrder);
				return select;
			});
		}

		public override FragmentSql Visit(DbDistinctExpression e)
		{
			// Columns are listed explicitly, so DISTINCT applies to a fixed column set.
			FragmentSql select = this.ProcessArgument(e.Argument, true);
			DistinctData d;
			// A fragment with an offset or row count is first wrapped under an alias based on
			// Distinct, because DISTINCT in the same SELECT as a LIMIT or offset would be applied
			// before them.
			if (!this.IsCompatibleWithLimitExpression(select, e.ExpressionKind))
				select = this.ProcessArgument(select, "Distinct", null, out d);
			((SelectFragmentSql)select).IsDistinct = true;
			return select;
		}

		public override FragmentSql Visit(DbGroupByExpression e)
		{
			return this.Scoped(() =>
			{
				SelectFragmentSql select = this.Input(e.Input.Expression, e.Input.VariableName, e.Input.VariableType, e.ExpressionKind);
				// The group variable is bound to the same symbol as the input variable, so
				// aggregate arguments written against the group resolve to the input's columns.
				this.PostprocessArgument(select, e.Input.GroupVariableName, select.FromData, true);
				// Output names follow the result row type, keys first and then aggregates, with i
				// running across both loops.
				ReadOnlyMetadataCollection<EdmProperty> names = ((RowType)e.ResultType.GetMetadata().EdmType).Properties;
				int i = 0;
				foreach (DbExpression key in e.Keys)
				{
					// Each key is visited once, and the same fragment is written both in GROUP BY
					// and in the select list.
					FragmentSql sql = key.Accept(this);
					select.GroupBy.AppendItem(sql, ", ");
					select.Select.AppendItem(Build(sql, " AS ", this.QuoteIdentifier(names[i++].Name)), ", ");
				}
				foreach (DbFunctionAggregate aggregate in e.Aggregates)
				{
					string name = aggregate.Function.Name;
					// Canonical aggregates are mapped or upper-cased, so Sum becomes SUM; store
					// aggregates keep their name.
					if (aggregate.Function.NamespaceName == "Edm" && !AggregateNames.TryGetValue(name.ToLowerInvariant(), out name))
						name = aggregate.Function.Name.ToUpperInvariant();
					select.Select.AppendItem(Build(this.Call(name, aggregate.Distinct, aggregate.Arguments), " AS ", this.QuoteIdentifier(names[i++].Name)), ", ");
				}
				return select;
			});
		}

		public override FragmentSql Visit(DbJoinExpression e)
		{
			if (e.ExpressionKind == DbExpressionKind.FullOuterJoin)
				throw new NotSupportedException("FULL OUTER JOIN is not supported by MySQL");
			return this.Join(new[] { e.Left, e.Right }, e.ExpressionKind == DbExpressionKind.InnerJoin ? " INNER JOIN " : " LEFT OUTER JOIN ", e.JoinCondition);
		}

		public override FragmentSql Visit(DbCrossJoinExpression e)
		{
			// A cross join has no ON condition.
			return this.Join(e.Inputs, " CROSS JOIN ", null);
		}

		// The joined inputs go into one FROM clause; nested joins are kept in parentheses, other
		// inputs that are more than a table become derived tables.
		private FragmentSql Join(IList<DbExpressionBinding> inputs, string join, DbExpression condition)
		{
			return this.Scoped(() =>
			{
				// The result fragment has only a FROM clause and a join symbol with no alias,
				// whose children are the inputs' symbols.
				SelectFragmentSql select = (SelectFragmentSql)this.CreateFragmentSql();
				select.FromData = new DistinctData(null);
				foreach (DbExpressionBinding input in inputs)
				{
					DistinctData d;
					FragmentSql inner = this.ProcessArgument(input.Expression, input.VariableName, input.VariableType, out d);
					// Only a fragment that is nothing but a FROM item can be inlined into the
					// join. Anything with a select list, WHERE, GROUP BY, ORDER BY, offset or row
					// count is wrapped as a derived table.
					if (!((SelectFragmentSql)inner).IsPlainFrom)
						inner = this.ProcessArgument(inner, input.VariableName, input.VariableType, out d);
					// Each input variable is bound while later inputs and the ON condition are
					// visited. Scoped removes these bindings afterwards, and the consumer reaches
					// the inputs through the join symbol's children.
					this.PostprocessArgument(inner, input.VariableName, d, true);
					select.FromData.Children[input.VariableName] = d;
					// A nested join keeps its own FROM in parentheses, as in (`a` AS `x` INNER
					// JOIN `b` AS `y` ON ...) CROSS JOIN `c` AS `z`.
					select.From.AppendItem(d.Children != null ? Build("(", ((SelectFragmentSql)inner).From, ")") : ((SelectFragmentSql)inner).From, join);
				}
				// The condition is visited after all inputs are bound and is placed after the last
				// input.
				if (condition != null)
					select.From.Append(Build(" ON ", condition.Accept(this)));
				return select;
			});
		}

		public override FragmentSql Visit(DbElementExpression e)
		{
			// The argument becomes a parenthesized subquery; its select list is not filled in, so
			// an empty one prints *.
			return Build("(", this.ProcessArgument(e.Argument, false), ")");
		}

		public override FragmentSql Visit(DbIsEmptyExpression e)
		{
			// True when the subquery returns no rows.
			return Build("(NOT EXISTS (", this.ProcessArgument(e.Argument, false), "))");
		}

		public override FragmentSql Visit(DbUnionAllExpression e)
		{
			return this.SetOperation(e, "UNION ALL");
		}

		public override FragmentSql Visit(DbExceptExpression e)
		{
			return this.SetOperation(e, "EXCEPT");
		}

		public override FragmentSql Visit(DbIntersectExpression e)
		{
			return this.SetOperation(e, "INTERSECT");
		}

		private FragmentSql SetOperation(DbBinaryExpression e, string operation)
		{
			// Both sides list their columns explicitly. The result is a plain builder rather than
			// a select fragment, so a consumer wraps it as a derived table through AsSelect.
			return Build("(", this.ProcessArgument(e.Left, true), ")\n" + operation + "\n(", this.ProcessArgument(e.Right, true), ")");
		}

		/// <summary>
		/// These expression kinds have no translation and throw.
		/// </summary>
		public override FragmentSql Visit(DbQuantifierExpression e) { throw this.Unsupported(e); }

		public override FragmentSql Visit(DbDerefExpression e) { throw this.Unsupported(e); }

		public override FragmentSql Visit(DbEntityRefExpression e) { throw this.Unsupported(e); }

		public override FragmentSql Visit(DbRefKeyExpression e) { throw this.Unsupported(e); }

		public override FragmentSql Visit(DbRefExpression e) { throw this.Unsupported(e); }

		public override FragmentSql Visit(DbRelationshipNavigationExpression e) { throw this.Unsupported(e); }

		public override FragmentSql Visit(DbIsOfExpression e) { throw this.Unsupported(e); }

		public override FragmentSql Visit(DbOfTypeExpression e) { throw this.Unsupported(e); }

		public override FragmentSql Visit(DbTreatExpression e) { throw this.Unsupported(e); }
	}
}
