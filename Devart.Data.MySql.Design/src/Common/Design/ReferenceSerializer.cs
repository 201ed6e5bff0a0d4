/*
 * Code DOM serialization for components whose references may cross designers. ReferenceSerializer
 * has the framework's Component serializer write and read the component, and lets each entry in
 * serializers adjust the statements: on write after they are produced, on read both before they
 * are deserialized and after the object exists. ParentSerializer sets its property to this and
 * fills a missing Name; ChildSerializer writes references outside the container as
 * GlobalComponentsCache lookups and, read back, either resolves them or leaves a link in
 * ComponentReferences.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Reflection;

namespace Devart.Common.Design {

  /// <summary>
  /// Code serializer of a component whose reference properties may name components of other
  /// designers. The component itself is written and read by the component serializer; the
  /// property serializers in serializers adjust the reference statements around it.
  /// </summary>
  public abstract class ReferenceSerializer : CodeDomSerializer {

    /// <summary>
    /// Filled by AddSerializers during construction; entries must be PropertyReferenceSerializer,
    /// since every loop casts to it.
    /// </summary>
    protected ArrayList serializers = new ArrayList();
    /// <summary>
    /// Set by Deserialize for subclasses; Serialize does not set it.
    /// </summary>
    protected IDesignerSerializationManager serializationManager;

    protected ReferenceSerializer() {
      // Virtual call from the base constructor: an override runs before the subclass's constructor
      // body, so it must not rely on state that body sets.
      AddSerializers();
    }

    protected virtual void AddSerializers() {
    }

    protected abstract Type GetSerializedType();

    private static CodeDomSerializer GetComponentSerializer(IDesignerSerializationManager manager) {
      // The serializer the manager gives for plain Component, which handles the component itself.
      return (CodeDomSerializer)manager.GetSerializer(typeof(Component), typeof(CodeDomSerializer));
    }

    public override object Serialize(IDesignerSerializationManager manager, object value) {
      object code = GetComponentSerializer(manager).Serialize(manager, value);
      // Only a statement collection is adjusted; any other result is returned as produced.
      CodeStatementCollection statements = code as CodeStatementCollection;
      if (statements != null) {
        // Expression naming this component, e.g. this.table1, used as the target of added
        // assignments.
        CodeExpression target = SerializeToExpression(manager, value);
        foreach (PropertyReferenceSerializer serializer in serializers)
          serializer.Serialize(manager, value, target, statements);
      }
      return code;
    }

    public override object Deserialize(IDesignerSerializationManager manager, object codeObject) {
      serializationManager = manager;
      CodeStatementCollection statements = codeObject as CodeStatementCollection;
      // Anything but a statement collection bypasses the property serializers.
      if (statements == null)
        return GetComponentSerializer(manager).Deserialize(manager, codeObject);
      // ChildSerializer takes its cache lookups out here so the component serializer does not run
      // them; AfterDeserialize then resolves them on the created object.
      BeforeDeserialize(ref statements);
      object value = GetComponentSerializer(manager).Deserialize(manager, statements);
      AfterDeserialize(ref value, statements);
      return value;
    }

    public virtual void BeforeDeserialize(ref CodeStatementCollection statements) {
      foreach (PropertyReferenceSerializer serializer in serializers)
        serializer.BeforeDeserialize(statements);
    }

    public virtual void AfterDeserialize(ref object value, CodeStatementCollection statements) {
      foreach (PropertyReferenceSerializer serializer in serializers)
        serializer.AfterDeserialize(value);
    }
  }

  public abstract class PropertyReferenceSerializer {

    /// <summary>
    /// The property whose assignment is looked up by name in the statements and written back.
    /// </summary>
    protected readonly PropertyInfo property;

    protected PropertyReferenceSerializer(PropertyInfo property) {
      this.property = property;
    }

    /// <summary>
    /// The statement that assigns the property, e.g. "this.table1.Connection = ...", or null; with
    /// own set, not one that assigns it on a table of a data set ("this.dataSet1.Table1.Connection").
    /// </summary>
    protected CodeAssignStatement FindAssignment(CodeStatementCollection statements, bool own) {
      // Only the property name is compared, not the target, so the first assignment of that name
      // wins; with own false, a nested target also matches.
      foreach (CodeStatement statement in statements) {
        CodeAssignStatement assignment = statement as CodeAssignStatement;
        CodePropertyReferenceExpression left = assignment == null ? null : assignment.Left as CodePropertyReferenceExpression;
        if (left != null && left.PropertyName == property.Name && !(own && left.TargetObject is CodePropertyReferenceExpression))
          return assignment;
      }
      return null;
    }

    protected void Assign(CodeExpression target, CodeStatementCollection statements, CodeExpression value) {
      // Replaces the right side of an existing own assignment so the property is assigned once;
      // otherwise appends a new assignment.
      CodeAssignStatement assignment = FindAssignment(statements, true);
      if (assignment == null)
        statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(target, property.Name), value));
      else
        assignment.Right = value;
    }

    public abstract void Serialize(IDesignerSerializationManager manager, object value, CodeExpression target, CodeStatementCollection statements);

    public virtual void BeforeDeserialize(CodeStatementCollection statements) {
    }

    public virtual void AfterDeserialize(object value) {
    }
  }

  /// <summary>
  /// The owner of a runtime component is the designed root; the component is known in the global
  /// cache by its owner and its name, the site name.
  /// </summary>
  public class ParentSerializer : PropertyReferenceSerializer {

    public ParentSerializer(PropertyInfo property)
      : base(property) {
    }

    public override void Serialize(IDesignerSerializationManager manager, object value, CodeExpression target, CodeStatementCollection statements) {
      IComponent component = value as IComponent;
      // A writable string Name on the runtime type is needed for a Name statement; without it none
      // is written.
      PropertyInfo name = value.GetType().GetProperty("Name", typeof(string));
      if (component == null || component.Site == null)
        return;
      // Name is written only while still null, as the site name, e.g. this.table1.Name = "table1".
      if (name != null && name.CanWrite && name.GetValue(value, null) == null)
        statements.Add(new CodeAssignStatement(new CodePropertyReferenceExpression(target, "Name"), new CodePrimitiveExpression(component.Site.Name)));
      // Sets the property to this, replacing any assignment the component serializer wrote for it.
      Assign(target, statements, new CodeThisReferenceExpression());
    }
  }

  /// <summary>
  /// A reference to a component of another designer is written as a lookup in the global cache by
  /// the component's key. Read back, it is resolved when that component is listed; otherwise a
  /// link keeps the key until it is.
  /// </summary>
  public class ChildSerializer : PropertyReferenceSerializer {

    private string parentKey;

    public ChildSerializer(PropertyInfo property)
      : base(property) {
    }

    public override void Serialize(IDesignerSerializationManager manager, object value, CodeExpression target, CodeStatementCollection statements) {
      IComponent reference = property.GetValue(value, null) as IComponent;
      IContainer container = value is IComponent && ((IComponent)value).Site != null ? ((IComponent)value).Site.Container : null;
      string key = null;
      // A key is written only when the reference is outside this component's container, either
      // unsited or sited elsewhere; a reference in the same container keeps the component
      // serializer's own assignment. With no reference, a pending link's key is written back, so
      // an unresolved reference survives a save.
      if (reference != null && container != null && (reference.Site == null || reference.Site.Container != container))
        key = GlobalComponentsCache.GetKeyString(reference);
      else if (reference == null) {
        Link link = ComponentReferences.SingletonInstance.GetLink(value, property);
        key = link == null ? null : link.ParentKey;
      }
      // Written as (PropertyType)GlobalComponentsCache.GetObjectByName("key"), replacing or adding
      // the assignment.
      if (key != null)
        Assign(target, statements, new CodeCastExpression(property.PropertyType,
          new CodeMethodInvokeExpression(new CodeTypeReferenceExpression(typeof(GlobalComponentsCache)), "GetObjectByName", new CodePrimitiveExpression(key))));
    }

    public override void BeforeDeserialize(CodeStatementCollection statements) {
      // The key lives in a field between BeforeDeserialize and AfterDeserialize, so the two calls
      // must pair in that order; resetting here drops any key from an earlier read.
      parentKey = null;
      CodeAssignStatement assignment = FindAssignment(statements, false);
      CodeCastExpression cast = assignment == null ? null : assignment.Right as CodeCastExpression;
      CodeMethodInvokeExpression lookup = cast == null ? null : cast.Expression as CodeMethodInvokeExpression;
      // Only the written form is recognized: a cast around a call named GetObjectByName with one
      // primitive argument; any other assignment is left to the component serializer.
      if (lookup != null && lookup.Method.MethodName == "GetObjectByName" && lookup.Parameters.Count == 1 && lookup.Parameters[0] is CodePrimitiveExpression) {
        parentKey = (string)((CodePrimitiveExpression)lookup.Parameters[0]).Value;
        // Removed so the component serializer does not run the lookup itself.
        statements.Remove(assignment);
      }
    }

    public override void AfterDeserialize(object value) {
      if (parentKey == null || value == null)
        return;
      // If the cache already holds the component, the property is set now; otherwise a link
      // records the object, property and key until that component is listed.
      object reference = GlobalComponentsCache.GetObjectByName(parentKey);
      if (reference != null)
        property.SetValue(value, reference, null);
      else
        ComponentReferences.SingletonInstance.AddLink(value, property, parentKey);
      // Cleared so the next read starts with no key.
      parentKey = null;
    }
  }
}
