/*
 * Defines the tree of SQL pieces the query generator builds: plain builders, alias symbols and
 * SELECT fragments. Text is produced only when WriteSql or ToString walks the tree. A fragment
 * that has already been appended elsewhere can therefore still change, for example by a join's
 * select list being filled in, and the change shows up in the final text.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Devart.Common.Entity
{
	internal abstract class FragmentSql
	{
		internal abstract void WriteSql(StringBuilder writer);

		public override string ToString()
		{
			StringBuilder writer = new StringBuilder();
			this.WriteSql(writer);
			return writer.ToString();
		}
	}

	internal class SqlBuilder : FragmentSql
	{
		/// <summary>
		/// Each part is either another fragment, written recursively, or any other object, written
		/// through its ToString.
		/// </summary>
		private readonly List<object> parts = new List<object>();

		internal bool IsEmpty
		{
			get { return this.parts.Count == 0; }
		}

		public void Append(object s)
		{
			this.parts.Add(s);
		}

		/// <summary>
		/// The separator goes only between items, so the items a, b and c with ", " give a, b, c.
		/// </summary>
		internal void AppendItem(object s, string separator)
		{
			if (!this.IsEmpty)
				this.parts.Add(separator);
			this.parts.Add(s);
		}

		internal override void WriteSql(StringBuilder writer)
		{
			foreach (object part in this.parts)
			{
				FragmentSql fragment = part as FragmentSql;
				if (fragment != null)
					fragment.WriteSql(writer);
				else
					writer.Append(part);
			}
		}
	}

	// The symbol an input variable stands for: a quoted alias in a FROM clause, or, for a join, the
	// symbols of the joined inputs by variable name. Columns renamed in a wrapped join are mapped.
	internal class DistinctData : FragmentSql
	{
		internal readonly string Name;

		internal readonly Dictionary<string, DistinctData> Children;

		/// <summary>
		/// Maps original column names to the unique names they were selected under when a join was
		/// wrapped; it is null when columns keep their names.
		/// </summary>
		internal Dictionary<string, string> Columns;

		/// <summary>
		/// A null name marks a join symbol, and only then is Children created, so the generator
		/// tests Children != null to detect a join.
		/// </summary>
		internal DistinctData(string name)
		{
			this.Name = name;
			if (name == null)
				this.Children = new Dictionary<string, DistinctData>();
		}

		internal override void WriteSql(StringBuilder writer)
		{
			if (this.Name == null)
				throw new NotSupportedException("A join can't be used as a value.");
			writer.Append(this.Name);
		}
	}

	internal class SelectFragmentSql : FragmentSql
	{
		internal bool IsDistinct;

		internal DistinctData FromData;

		internal readonly SqlBuilder Select = new SqlBuilder();

		internal readonly SqlBuilder From = new SqlBuilder();

		internal readonly SqlBuilder Where = new SqlBuilder();

		internal readonly SqlBuilder GroupBy = new SqlBuilder();

		/// <summary>
		/// Not readonly, because AddSortKeys replaces it.
		/// </summary>
		internal SqlBuilder OrderBy = new SqlBuilder();

		/// <summary>
		/// The base fragment has no offset and no row count, and its WriteSql writes neither.
		/// </summary>
		internal virtual bool HasOffset
		{
			get { return false; }
		}

		internal virtual bool HasRowCount
		{
			get { return false; }
		}

		/// <summary>
		/// True when the fragment is nothing but its FROM clause, which lets a join inline it.
		/// </summary>
		internal bool IsPlainFrom
		{
			get { return this.Select.IsEmpty && this.Where.IsEmpty && this.GroupBy.IsEmpty && this.OrderBy.IsEmpty && !this.HasOffset && !this.HasRowCount; }
		}

		internal override void WriteSql(StringBuilder writer)
		{
			writer.Append(this.IsDistinct ? "SELECT DISTINCT " : "SELECT ");
			// An empty select list prints *, and the empty builder that follows adds nothing.
			if (this.Select.IsEmpty)
				writer.Append("*");
			this.Select.WriteSql(writer);
			writer.Append("\nFROM ");
			this.From.WriteSql(writer);
			WriteClause(writer, "\nWHERE ", this.Where);
			WriteClause(writer, "\nGROUP BY ", this.GroupBy);
			WriteClause(writer, "\nORDER BY ", this.OrderBy);
		}

		private static void WriteClause(StringBuilder writer, string keyword, SqlBuilder clause)
		{
			if (clause.IsEmpty)
				return;
			writer.Append(keyword);
			clause.WriteSql(writer);
		}
	}
}
