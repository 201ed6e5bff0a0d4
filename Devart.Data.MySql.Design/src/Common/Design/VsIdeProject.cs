/*
 * Wraps a DTE project so designers can read its name and folder, add files to it and look up IDE
 * services through it. VsIdeProject serves as its own item collection, and AddFromFile wraps each
 * added item so callers can set its build action. GetService answers by type with the project, its
 * DTE, or a VsIde built around that DTE. VsIde then resolves services named by GUID through the
 * DTE's COM service provider and returns managed wrappers for them.
 */
using System;
using System.Runtime.InteropServices;

namespace Devart.Common.Design
{
	internal class VsIdeProject : IIdeProject, IIdeProjectItems, IServiceProvider
	{
		readonly EnvDTE.Project project;

		public VsIdeProject(EnvDTE.Project project)
		{
			this.project = project;
		}

		public string Name
		{
			get { return project.Name; }
		}

		public string Path
		{
			get
			{
				// FullPath is read from the project's properties, and a separator is appended only
				// when it is missing, so "C:\Proj" and "C:\Proj\" both give "C:\Proj\" and callers
				// can append file names directly.
				string path = (string)VsProjectHelper.GetPropertyValue(project.Properties, "FullPath");
				return path.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? path : path + System.IO.Path.DirectorySeparatorChar;
			}
		}

		public IIdeProjectItems Items
		{
			// The project implements IIdeProjectItems itself, so the collection is this same
			// object.
			get { return this; }
		}

		public IIdeProjectItem AddFromFile(string fileName)
		{
			return new VsIdeProjectItem(project.ProjectItems.AddFromFile(fileName));
		}

		public object GetService(Type serviceType)
		{
			// Only these three service types are answered and any other gives null; the IIde case
			// builds a new VsIde on each call.
			if (serviceType == typeof(EnvDTE.Project))
				return project;
			if (serviceType == typeof(EnvDTE._DTE) || serviceType == typeof(EnvDTE.DTE))
				return project.DTE;
			if (serviceType == typeof(IIde))
				return new VsIde(project.DTE);
			return null;
		}

		class VsIdeProjectItem : IIdeProjectItem
		{
			readonly EnvDTE.ProjectItem item;

			public VsIdeProjectItem(EnvDTE.ProjectItem item)
			{
				this.item = item;
			}

			public BuildAction BuildAction
			{
				// Write-only: the value is cast to the VSLangProj enum and stored in the item's
				// BuildAction property.
				set { item.Properties.Item("BuildAction").Value = (VSLangProj.prjBuildAction)value; }
			}
		}
	}

	/// <summary>
	/// Finds environment services by GUID through the DTE object's COM service provider; an
	/// environment without one has no such services.
	/// </summary>
	internal class VsIde : IIde
	{
		readonly EnvDTE.DTE dte;

		public VsIde(EnvDTE.DTE dte)
		{
			this.dte = dte;
		}

		public object GetService(string serviceId)
		{
			Microsoft.VisualStudio.OLE.Interop.IServiceProvider provider = dte as Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
			if (provider == null)
				return null;
			// A serviceId that is not a GUID string makes the Guid constructor throw.
			Guid service = new Guid(serviceId);
			// The service is requested as IUnknown, the form that GetObjectForIUnknown expects.
			Guid unknown = new Guid("00000000-0000-0000-C000-000000000046");
			IntPtr pointer;
			// A failing HRESULT and a null pointer both mean the service is absent.
			if (provider.QueryService(ref service, ref unknown, out pointer) != 0 || pointer == IntPtr.Zero)
				return null;
			try {
				return Marshal.GetObjectForIUnknown(pointer);
			} finally {
				// QueryService handed back a counted reference, so releasing it after wrapping
				// leaves the returned object holding its own reference.
				Marshal.Release(pointer);
			}
		}
	}
}
