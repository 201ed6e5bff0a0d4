/*
 * Extension helpers that read a TypeUsage's primitive kind and its Nullable and MaxLength facets,
 * unwrap collection types and map a primitive kind to the DbType of the same name.
 */
using System;
using System.Data;
using System.Data.Metadata.Edm;

namespace Devart.Common.Entity
{
	internal static class TypeUsageExtensions
	{
		internal static bool GetTypeKind(this TypeUsage usage, out PrimitiveTypeKind kind)
		{
			PrimitiveType type = usage.EdmType as PrimitiveType;
			// A non-primitive usage, such as an entity or collection, leaves kind at its default
			// and reports false.
			kind = type != null ? type.PrimitiveTypeKind : default(PrimitiveTypeKind);
			return type != null;
		}

		internal static bool IsPrimitiveType(this TypeUsage usage, PrimitiveTypeKind kind)
		{
			PrimitiveTypeKind actual;
			return usage.GetTypeKind(out actual) && actual == kind;
		}

		internal static bool IsNullable(this TypeUsage usage)
		{
			Facet facet;
			// Only a Nullable facet whose value is the boolean false makes the usage non-nullable;
			// a missing facet or a non-bool value counts as nullable.
			return !usage.Facets.TryGetValue("Nullable", false, out facet) || !(facet.Value is bool) || (bool)facet.Value;
		}

		// Writes int.MaxValue when the length is unbounded or not given.
		internal static bool GetMaxLength(this TypeUsage usage, out int maxLength)
		{
			Facet facet;
			bool bounded = usage.Facets.TryGetValue("MaxLength", false, out facet) && !facet.IsUnbounded && facet.Value is int;
			maxLength = bounded ? (int)facet.Value : int.MaxValue;
			return bounded;
		}

		internal static TypeUsage GetMetadata(this TypeUsage usage)
		{
			CollectionType collection = usage.EdmType as CollectionType;
			return collection != null ? collection.TypeUsage : usage;
		}

		internal static DbType GetDbType(this TypeUsage usage)
		{
			PrimitiveTypeKind kind;
			DbType dbType;
			// The match is by name, so Int32 becomes DbType.Int32; a non-primitive usage, or a
			// kind with no DbType member of the same name, throws.
			if (!usage.GetTypeKind(out kind) || !Enum.TryParse(kind.ToString(), out dbType))
				throw new NotSupportedException(string.Format("The type '{0}' has no parameter type.", usage.EdmType.Name));
			return dbType;
		}
	}
}
