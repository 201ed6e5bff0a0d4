using System;
using System.ComponentModel.Design;

namespace Devart.Common.Design
{
	/// <summary>
	/// The development environment as the design code sees it.
	/// </summary>
	public interface IIde
	{
		object GetService(string serviceId);
	}

	/// <summary>
	/// A project of the environment; implementations also answer IServiceProvider requests for
	/// IIde, EnvDTE._DTE and EnvDTE.Project.
	/// </summary>
	public interface IIdeProject
	{
		string Name { get; }

		/// <summary>
		/// The project folder, ending with a directory separator.
		/// </summary>
		string Path { get; }

		IIdeProjectItems Items { get; }
	}

	public interface IIdeProjectItems
	{
		IIdeProjectItem AddFromFile(string fileName);
	}

	public interface IIdeProjectItem
	{
		BuildAction BuildAction { set; }
	}

	/// <summary>
	/// Same values as VSLangProj.prjBuildAction.
	/// </summary>
	public enum BuildAction
	{
		None,
		Compile,
		Content,
		EmbeddedResource
	}

	public static class IdeFactory
	{
		/// <summary>
		/// The project that holds the designed document, or null outside a project.
		/// </summary>
		public static IIdeProject CreateProject(IDesignerHost host)
		{
			if (host == null)
				return null;
			EnvDTE.ProjectItem item = host.GetService(typeof(EnvDTE.ProjectItem)) as EnvDTE.ProjectItem;
			EnvDTE.Project project = item != null ? item.ContainingProject : host.GetService(typeof(EnvDTE.Project)) as EnvDTE.Project;
			return project == null ? null : new VsIdeProject(project);
		}

		public static IIde CreateIde(IServiceProvider serviceProvider)
		{
			EnvDTE.DTE dte = serviceProvider == null ? null : serviceProvider.GetService(typeof(EnvDTE._DTE)) as EnvDTE.DTE;
			return dte == null ? null : new VsIde(dte);
		}
	}
}
