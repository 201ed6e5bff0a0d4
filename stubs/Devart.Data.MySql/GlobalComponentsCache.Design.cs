// Stand-in for the MySQL data provider runtime's registry of named components as the designers use
// it: components listed while designed, an event when one is listed, and the references between
// designers that wait for a component still to be loaded.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace Devart.Common
{
  public delegate void ComponentAddedEventHandler(IComponent component);

  public static partial class GlobalComponentsCache
  {
    internal const string CodeDomSerializer = "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";

    public static event ComponentAddedEventHandler ComponentAdded;

    // Lists a designed component (a project holds one designer host here); false when it was
    // listed already.
    public static bool AddToGlobalList(IComponent component, string projectName)
    {
      var named = component as INamedComponent;
      if (named == null)
        return false;
      bool listed = GetObjectByName(GetKey(named)) == component;
      Register(named);
      return !listed;
    }

    private static void OnComponentAdded(INamedComponent component)
    {
      var handler = ComponentAdded;
      if (handler != null && component is IComponent)
        handler((IComponent)component);
    }
  }

  public class Link
  {
    internal Link(object component, PropertyInfo property, string parentKey)
    {
      Component = new WeakReference(component);
      Property = property;
      ParentKey = parentKey;
    }

    internal WeakReference Component { get; private set; }

    internal PropertyInfo Property { get; private set; }

    // The key of the component the property refers to, as GlobalComponentsCache names it.
    public string ParentKey { get; private set; }
  }

  // Component properties whose value is a component of another designer, known only by its key
  // until that component is loaded.
  public class ComponentReferences
  {
    private readonly List<Link> links = new List<Link>();
    private readonly Dictionary<string, object> strongLinks = new Dictionary<string, object>();

    public static ComponentReferences SingletonInstance { get; } = new ComponentReferences();

    public Link GetLink(object component, PropertyInfo property)
    {
      if (property == null)
        return null;
      lock (links)
      {
        links.RemoveAll(link => !link.Component.IsAlive);
        return links.Find(link => link.Component.Target == component && link.Property.Name == property.Name);
      }
    }

    public void AddLink(object component, PropertyInfo property, string parentKey)
    {
      lock (links)
      {
        links.RemoveAll(link => link.Component.Target == component && link.Property.Name == property.Name);
        links.Add(new Link(component, property, parentKey));
      }
    }

    // Keeps the component alive under its key while it is designed, so lookups by key find it.
    public void MakeStrongLink(string key, object component)
    {
      lock (strongLinks)
        strongLinks[key] = component;
    }
  }
}
