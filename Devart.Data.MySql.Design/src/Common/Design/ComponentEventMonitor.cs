using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;

namespace Devart.Common.Design
{
	/// <summary>
	/// Keeps the components assigned to the watched properties (an adapter's commands) in the
	/// designer's container, so that they are serialized with it: a new unsited value is added under
	/// a unique name with DesignTimeVisible set to the flag given, and a replaced value that no other
	/// watched property refers to is removed. One monitor serves every component of the type.
	/// </summary>
	internal class ComponentEventMonitor
	{
		static readonly ArrayList monitors = new ArrayList();

		readonly IComponentChangeService ccs;
		readonly Type componentType;
		readonly bool visible;
		readonly PropertyInfo[] properties;

		ComponentEventMonitor(IComponentChangeService ccs, Type componentType, bool visible, PropertyInfo[] properties)
		{
			this.ccs = ccs;
			this.componentType = componentType;
			this.visible = visible;
			this.properties = properties;
			ccs.ComponentChanged += new ComponentChangedEventHandler(OnComponentChanged);
		}

		public static ComponentEventMonitor RegisterEvent(IComponentChangeService ccs, Type componentType, bool visible, params PropertyInfo[] properties)
		{
			lock (monitors) {
				foreach (ComponentEventMonitor monitor in monitors)
					if (monitor.ccs == ccs && monitor.componentType == componentType)
						return monitor;
				ComponentEventMonitor created = new ComponentEventMonitor(ccs, componentType, visible, properties);
				monitors.Add(created);
				return created;
			}
		}

		bool IsWatched(string name)
		{
			foreach (PropertyInfo property in properties)
				if (property != null && property.Name == name)
					return true;
			return false;
		}

		bool IsReferenced(IContainer container, object value)
		{
			foreach (IComponent component in container.Components)
				if (componentType.IsInstanceOfType(component))
					foreach (PropertyInfo property in properties)
						if (property != null && property.GetValue(component, null) == value)
							return true;
			return false;
		}

		void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			IComponent component = e.Component as IComponent;
			if (component == null || component.Site == null || !componentType.IsInstanceOfType(component) || e.Member == null || !IsWatched(e.Member.Name))
				return;
			IContainer container = component.Site.Container;
			IComponent newValue = e.NewValue as IComponent;
			if (newValue != null && newValue.Site == null) {
				PropertyDescriptor visibleProperty = TypeDescriptor.GetProperties(newValue)["DesignTimeVisible"];
				if (visibleProperty != null)
					visibleProperty.SetValue(newValue, visible);
				string name = component.Site.Name + e.Member.Name;
				string unique = name;
				for (int i = 1; container.Components[unique] != null; i++)
					unique = name + i;
				container.Add(newValue, unique);
			}
			IComponent oldValue = e.OldValue as IComponent;
			if (oldValue != null && oldValue != newValue && oldValue.Site != null && oldValue.Site.Container == container && !IsReferenced(container, oldValue))
				container.Remove(oldValue);
		}
	}
}
