using System;
using System.Reflection;

namespace Devart.Common.Design {

  /// <summary>
  /// Writes a table with its owner and name, and its connection and select command, which may be
  /// components of another designer.
  /// </summary>
  public abstract class DbDataTableSerializer : ReferenceSerializer {

    protected override void AddSerializers() {
      serializers.Add(new ParentSerializer(GetSerializedType().GetProperty("Owner")));
      serializers.Add(new ChildSerializer(
        GetSerializedType().GetProperty("Connection", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
      ));
      serializers.Add(new ChildSerializer(GetSerializedType().GetProperty("SelectCommand")));
    }
  }
}
