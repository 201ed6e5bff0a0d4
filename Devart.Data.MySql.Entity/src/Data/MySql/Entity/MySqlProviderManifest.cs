/*
 * Describes the MySQL store types to the Entity Framework and maps between them and EDM primitive
 * types in both directions. One shared instance reads its type list from an XML resource embedded
 * in the assembly. GetStoreType looks up store types by name in a dictionary built from that list
 * on first use. String, binary and decimal mappings carry their length or precision facets across;
 * other kinds map by primitive kind with default facets.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Metadata.Edm;
using System.Xml;

namespace Devart.Data.MySql.Entity
{
  // The store types are listed in MySqlProviderManifest.xml beside this file.
  public class MySqlProviderManifest : DbXmlEnabledProviderManifest
  {
    internal static readonly MySqlProviderManifest Instance = new MySqlProviderManifest();

    private MySqlProviderManifest()
      : base(XmlReader.Create(typeof(MySqlProviderManifest).Assembly.GetManifestResourceStream("Devart.Data.MySql.Entity.MySqlProviderManifest.xml")))
    {
    }

    protected override XmlReader GetDbInformation(string informationType)
    {
      // Every information type is refused, so any caller that asks for store schema or mapping
      // information gets ProviderIncompatibleException.
      throw new ProviderIncompatibleException(string.Format("The provider has no '{0}' information.", informationType));
    }

    public override TypeUsage GetEdmType(TypeUsage storeType)
    {
      // The cast throws InvalidCastException for a non-primitive store type.
      PrimitiveType storePrimitive = (PrimitiveType)storeType.EdmType;
      PrimitiveType edmPrimitive = PrimitiveType.GetEdmPrimitiveType(storePrimitive.PrimitiveTypeKind);
      Facet facet;
      bool bounded = storeType.Facets.TryGetValue("MaxLength", false, out facet) && !facet.IsUnbounded && facet.Value != null;
      switch (storePrimitive.PrimitiveTypeKind)
      {
        case PrimitiveTypeKind.String:
          // Only the store type named char is fixed length, and every store string maps to a
          // Unicode EDM string. For example, varchar with MaxLength 100 becomes a non-fixed
          // Unicode string of length 100.
          bool isFixedLength = storePrimitive.Name == "char";
          return bounded ? TypeUsage.CreateStringTypeUsage(edmPrimitive, true, isFixedLength, (int)facet.Value) : TypeUsage.CreateStringTypeUsage(edmPrimitive, true, isFixedLength);
        case PrimitiveTypeKind.Binary:
          return bounded ? TypeUsage.CreateBinaryTypeUsage(edmPrimitive, false, (int)facet.Value) : TypeUsage.CreateBinaryTypeUsage(edmPrimitive, false);
        case PrimitiveTypeKind.Decimal:
          Facet scale;
          // Precision and scale carry over only when both are present as bytes; otherwise the EDM
          // decimal gets default facets.
          if (storeType.Facets.TryGetValue("Precision", false, out facet) && storeType.Facets.TryGetValue("Scale", false, out scale) && facet.Value is byte && scale.Value is byte)
            return TypeUsage.CreateDecimalTypeUsage(edmPrimitive, (byte)facet.Value, (byte)scale.Value);
          return TypeUsage.CreateDecimalTypeUsage(edmPrimitive);
        default:
          return TypeUsage.CreateDefaultTypeUsage(edmPrimitive);
      }
    }

    public override TypeUsage GetStoreType(TypeUsage edmType)
    {
      PrimitiveTypeKind kind = ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind;
      Facet facet;
      bool bounded = edmType.Facets.TryGetValue("MaxLength", false, out facet) && !facet.IsUnbounded && facet.Value is int;
      switch (kind)
      {
        case PrimitiveTypeKind.String:
          // The cutoff is 65535: MaxLength 200 gives varchar(200), while 70000 or an unbounded
          // length gives longtext. Binary follows the same rule with varbinary and longblob.
          if (bounded && (int)facet.Value <= 65535)
            return TypeUsage.CreateStringTypeUsage(StoreTypes["varchar"], true, false, (int)facet.Value);
          return TypeUsage.CreateDefaultTypeUsage(StoreTypes["longtext"]);
        case PrimitiveTypeKind.Binary:
          if (bounded && (int)facet.Value <= 65535)
            return TypeUsage.CreateBinaryTypeUsage(StoreTypes["varbinary"], false, (int)facet.Value);
          return TypeUsage.CreateDefaultTypeUsage(StoreTypes["longblob"]);
        case PrimitiveTypeKind.Decimal:
          Facet scale;
          if (edmType.Facets.TryGetValue("Precision", false, out facet) && edmType.Facets.TryGetValue("Scale", false, out scale) && facet.Value is byte && scale.Value is byte)
            return TypeUsage.CreateDecimalTypeUsage(StoreTypes["decimal"], (byte)facet.Value, (byte)scale.Value);
          // Without both facets, the store decimal gets precision 65 and scale 30.
          return TypeUsage.CreateDecimalTypeUsage(StoreTypes["decimal"], 65, 30);
        default:
          // The first store type of the matching kind, in the order GetStoreTypes returns them,
          // wins.
          foreach (PrimitiveType type in GetStoreTypes())
            if (type.PrimitiveTypeKind == kind)
              return TypeUsage.CreateDefaultTypeUsage(type);
          throw new NotSupportedException(string.Format("MySQL has no store type for '{0}'.", kind));
      }
    }

    private System.Collections.Generic.Dictionary<string, PrimitiveType> storeTypes;

    private System.Collections.Generic.Dictionary<string, PrimitiveType> StoreTypes
    {
      get
      {
        if (storeTypes == null)
        {
          storeTypes = new System.Collections.Generic.Dictionary<string, PrimitiveType>();
          foreach (PrimitiveType type in GetStoreTypes())
            storeTypes[type.Name] = type;
        }
        return storeTypes;
      }
    }
  }
}
