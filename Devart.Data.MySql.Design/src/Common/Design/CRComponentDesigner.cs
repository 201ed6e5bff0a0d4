using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;

namespace Devart.Common.Design
{
	/// <summary>
	/// Base of the component designers: the verbs come from CreateVerbs, the change service's
	/// removing and changed events reach the overrides, and the designer answers service requests
	/// for its component's site.
	/// </summary>
	public abstract class CRComponentDesigner : ComponentDesigner, IServiceProvider
	{
		private DesignerVerbCollection verbs;
		private IComponentChangeService changeService;

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			changeService = (IComponentChangeService)GetService(typeof(IComponentChangeService));
			if (changeService != null)
			{
				changeService.ComponentRemoving += new ComponentEventHandler(OnComponentRemoving);
				changeService.ComponentChanged += new ComponentChangedEventHandler(OnComponentChanged);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && changeService != null)
			{
				changeService.ComponentRemoving -= new ComponentEventHandler(OnComponentRemoving);
				changeService.ComponentChanged -= new ComponentChangedEventHandler(OnComponentChanged);
				changeService = null;
			}
			base.Dispose(disposing);
		}

		public override DesignerVerbCollection Verbs
		{
			get
			{
				if (verbs == null)
				{
					verbs = new DesignerVerbCollection();
					CreateVerbs(verbs);
				}
				return verbs;
			}
		}

		protected virtual void CreateVerbs(DesignerVerbCollection verbs)
		{
		}

		protected virtual void OnComponentRemoving(object sender, ComponentEventArgs e)
		{
		}

		protected virtual void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
		}

		/// <summary>
		/// Tells the host that an editor changed the component, so that the change is serialized.
		/// </summary>
		protected void ComponentChanged()
		{
			if (changeService != null)
			{
				changeService.OnComponentChanging(Component, null);
				changeService.OnComponentChanged(Component, null, null, null);
			}
		}

		/// <summary>
		/// Destroys a command the component owns, one hidden at design time; a visible command stands
		/// on its own in the designer and stays.
		/// </summary>
		protected void DestroyInvisibleComponent(DbCommand command)
		{
			IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
			if (command != null && !command.DesignTimeVisible && command.Site != null && host != null)
				host.DestroyComponent(command);
		}

		object IServiceProvider.GetService(Type serviceType)
		{
			return GetService(serviceType);
		}
	}

	/// <summary>
	/// Smart-tag list of a designer's component; the designer is kept for the actions it runs.
	/// </summary>
	public abstract class DbDesignerActionList : DesignerActionList
	{
		protected ComponentDesigner designer;

		protected DbDesignerActionList(ComponentDesigner designer)
			: base(designer.Component)
		{
			this.designer = designer;
		}

		/// <summary>
		/// The services of the component's site, as the framework's list answers them; Mono's
		/// answers none.
		/// </summary>
		public new object GetService(Type serviceType)
		{
			return Component.Site == null ? null : Component.Site.GetService(serviceType);
		}
	}
}
