/*
 * Queries Visual Studio automation objects: it reads project properties by name, finds project
 * items by name across the whole item tree, looks up assembly references and collects executable
 * projects. Search results are arrays that grow by copying, and null stands for "no match".
 * CollectExecutableProjects starts at one project and recurses into every solution project that
 * references it by assembly name, until it reaches projects whose output type is an executable.
 */
namespace Devart.Common.Design
{
	internal class VsProjectHelper
	{
		#region Methods

		public static object GetPropertyValue(EnvDTE.Properties properties, string name)
		{
            // DTE collections are 1-based, so the loop runs from 1 to Count inclusive. A null
            // collection counts as empty, and the first property with a matching name wins.
            int cou = (properties == null) ? 0 : properties.Count;
			for (int i = 1; i <= cou; i++)
			{
				EnvDTE.Property prop = properties.Item(i);
				if(prop.Name == name)
					return prop.Value;
			}

			return null;
		}
		
		/// <summary>
		/// Builds one "name=value" line per property. Reading a value, or even a name, can throw,
		/// so each failure is written into the text and the loop goes on to the next property.
		/// </summary>
		public static string DescribeProperties(EnvDTE.Properties properties) 
		{
			string res = "";
			int cou = (properties == null) ? 0 : properties.Count;
			for (int i = 1; i <= cou; i++)
			{
				EnvDTE.Property prop = properties.Item(i);
				try {
					res += prop.Name + "=" + ((prop.Value == null) ? "(null)" : prop.Value.ToString()) + "\n ";
				}
				catch {
					try {
						res += prop.Name + "= <exeption> \n";
					}
					catch {
						res += "<exeption> \n";
					}
				}
			}
			return res;
		}

		public static EnvDTE.ProjectItem[] FindProjectItems(EnvDTE.Project prj, string name)
		{
			return SearchProjectItems(prj, name, false);
		}
		
		/// <summary>
		/// Matching ignores case through ToLower. With endsWith true, a name such as "Form1.cs"
		/// matches ".cs". Each top-level item is tested and then searched recursively through
		/// SearchChildItems. The result is null, not an empty array, when nothing matches.
		/// </summary>
		public static EnvDTE.ProjectItem[] SearchProjectItems(EnvDTE.Project prj, string name, bool endsWith)
		{
			EnvDTE.ProjectItem[] ret = null;

			int cnt = prj.ProjectItems.Count;
			for (int i = 1; i <= cnt; i++)
			{
				EnvDTE.ProjectItem item = prj.ProjectItems.Item(i);
				if ((endsWith && item.Name.ToLower().EndsWith(name.ToLower())) || (!endsWith && item.Name.ToLower() == name.ToLower()))
					ret = AddItem(ret, item);

				if (item.ProjectItems != null)
				{
					EnvDTE.ProjectItem[] projectItems = SearchChildItems(item, name, endsWith);
					ret = AddItems(ret, projectItems);
				}
			}

			return ret;
		}

		public static EnvDTE.ProjectItem[] FindChildItems(EnvDTE.ProjectItem prjItem, string name)
		{
			return SearchChildItems(prjItem, name, false);
		}
		
		public static EnvDTE.ProjectItem[] SearchChildItems(EnvDTE.ProjectItem prjItem, string name, bool endsWith)
		{
			EnvDTE.ProjectItem[] ret = null;

			int cnt = prjItem.ProjectItems.Count;
			for (int i = 1; i <= cnt; i++)
			{
				EnvDTE.ProjectItem item = prjItem.ProjectItems.Item(i);
				if ((endsWith && item.Name.ToLower().EndsWith(name.ToLower())) || (!endsWith && item.Name.ToLower() == name.ToLower()))
					ret = AddItem(ret, item);

				if (item.ProjectItems != null)
				{
					EnvDTE.ProjectItem[] projectItems = SearchChildItems(item, name, endsWith);
					ret = AddItems(ret, projectItems);
				}
			}

			return ret;
		}

		/// <summary>
		/// Either array may be null, meaning no items. In that case the other array is returned as
		/// it is, without a copy.
		/// </summary>
		static EnvDTE.ProjectItem[] AddItems(EnvDTE.ProjectItem[] arr1, EnvDTE.ProjectItem[] arr2)
		{
			if (arr1 == null)
				return arr2;
			if (arr2 == null)
				return arr1;

			EnvDTE.ProjectItem[] info = new EnvDTE.ProjectItem[arr1.Length+arr2.Length];
			System.Array.Copy(arr1, 0, info, 0, arr1.Length);
			System.Array.Copy(arr2, 0, info, arr1.Length, arr2.Length);
			return info;
		}

		/// <summary>
		/// Each call allocates a new array one slot longer and copies the old one into it, so
		/// collecting n items copies about n²/2 elements.
		/// </summary>
		static EnvDTE.ProjectItem[] AddItem(EnvDTE.ProjectItem[] arr1, EnvDTE.ProjectItem item)
		{
			EnvDTE.ProjectItem[] info;

			if (arr1 == null)
			{
				info = new EnvDTE.ProjectItem[1];
				info[0] = item;
			}
			else
			{
				info = new EnvDTE.ProjectItem[arr1.Length+1];
				System.Array.Copy(arr1, 0, info, 0, arr1.Length);
				info[arr1.Length] = item;
			}

			return info;
		}

		private static bool IsExecutableProject(EnvDTE.Project project)
		{
			object outputType = GetPropertyValue(project.Properties, "OutputType");

			// Only the int values of WinExe and Exe are treated as executable output types. Any
			// other type or value gives false.
			if (outputType != null && outputType.GetType() == typeof(System.Int32))
			{
				switch ((int)outputType)
				{
					case (int)VSLangProj.prjOutputType.prjOutputTypeWinExe:
					case (int)VSLangProj.prjOutputType.prjOutputTypeExe:
						return true;
				}
			}
			return false;
		}

		public static VSLangProj.Reference FindReference(EnvDTE.Project project, string name)
		{
			try
			{
				VSLangProj.VSProject prj = null;

				// prj is still null at this point, so only project.Object decides. A project whose
				// automation object is not a VSProject gives null.
				if (prj == null && project.Object != null)
					prj = project.Object as VSLangProj.VSProject;
				
				if (prj == null)
					return null;
				int cnt = prj.References.Count;
				for (int i = 1; i <= cnt; i++)
				{
					VSLangProj.Reference item = prj.References.Item(i);
					// Identity is compared without regard to case. Any exception from the
					// automation calls is swallowed and gives null.
					if (item.Identity.ToLower() == name.ToLower())
							return item;
				}
			}
			catch{}
			return null;
		}

		/// <summary>
		/// An executable project is added once; duplicates are detected by reference equality.
		/// Otherwise every solution project that references this project's AssemblyName is visited
		/// in turn. The list therefore gathers the executables that depend on the project, either
		/// directly or through other libraries.
		/// </summary>
		public static void CollectExecutableProjects(EnvDTE.Solution solution, EnvDTE.Project project, System.Collections.ArrayList projects)
		{
			if (IsExecutableProject(project))
			{
				bool found = false;
				for (int j = 0; j < projects.Count; j++)
				{
					if (projects[j] == project)
					{
						found = true;
						break;
					}
				}
				if (!found)
					projects.Add(project);
			}
			else
			{
				int cnt = solution.Projects.Count;
				for (int i = 1; i <= cnt; i++)
				{
					EnvDTE.Project prj = solution.Projects.Item(i);
					// The AssemblyName is read from the starting project, not from prj, so it is
					// the same in every iteration.
					string assemblyName = VsProjectHelper.GetPropertyValue(project.Properties, "AssemblyName") as string;
					if (assemblyName != null)
					{
						VSLangProj.Reference item = FindReference(prj, assemblyName);
						if (item != null)
							CollectExecutableProjects(solution, prj, projects);
					}
				}
			}
		}

		public VsProjectHelper()
		{
		}

    #endregion
	}

}
