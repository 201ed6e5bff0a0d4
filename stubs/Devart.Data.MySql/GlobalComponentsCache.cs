// Stand-in for the MySQL data provider runtime's registry of named components: a component
// registers itself when its Owner is set and is found under "OwnerName.Name" (a table of a data set
// under "OwnerName.DataSetName.TableName"); keys are worked out at lookup, when every name is set.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Devart.Common
{
  internal interface INamedComponent
  {
    object Owner { get; }

    string Name { get; }
  }

  public static partial class GlobalComponentsCache
  {
    private static readonly List<WeakReference> components = new List<WeakReference>();

    internal static void Register(INamedComponent component)
    {
      lock (components)
      {
        components.RemoveAll(reference => !reference.IsAlive || reference.Target == component);
        components.Add(new WeakReference(component));
      }
      OnComponentAdded(component);
    }

    public static object GetObjectByName(string key)
    {
      lock (components)
        for (int i = components.Count - 1; i >= 0; i--)
        {
          var component = components[i].Target as INamedComponent;
          if (component != null && GetKey(component) == key)
            return component;
        }
      return null;
    }

    public static string GetKeyString(IComponent component)
    {
      var named = component as INamedComponent;
      return named == null ? null : GetKey(named);
    }

    private static string GetKey(INamedComponent component)
    {
      var control = component.Owner as Control;
      var owner = control != null ? control.Name : component.Owner is IComponent ? ((IComponent)component.Owner).Site?.Name : null;
      return string.IsNullOrEmpty(owner) ? component.Name : owner + "." + component.Name;
    }
  }
}
