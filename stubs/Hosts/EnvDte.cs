// Stand-in for Visual Studio's automation objects (EnvDTE, VSLangProj): a solution read from a
// folder on disk (the .sln and its SDK-style .csproj files); project items are the files beside them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using EnvDTE;
using VSLangProj;

namespace Hosts.Ide
{
  /// <summary>
  /// Serves EnvDTE and VSLangProj objects from files on disk rather than from a running Visual
  /// Studio. Each member that throws No raises NotSupportedException where Visual Studio would act
  /// or return a value. Find, like Visual Studio's collections, takes a 1-based index or a name.
  /// </summary>
  public abstract class DteObject
  {
    protected static Exception No { get { return new NotSupportedException("Not part of the stand-in."); } }

    internal static object Find<T>(List<T> list, object index, Func<T, string> name)
    {
      if (index is int)
        return list[(int)index - 1];
      T found = list.FirstOrDefault(item => string.Equals(name(item), index as string, StringComparison.OrdinalIgnoreCase));
      if (found == null)
        throw new ArgumentException("Item not found: " + index);
      return found;
    }
  }

  public class StandInDte : DteObject, _DTE
  {
    public StandInDte(string solutionFile) { Solution = new StandInSolution(this, solutionFile); }

    public Solution Solution { get; private set; }
    public DTE DTE => this;
    public DTE Application => this;
    public string Name => "Stand-in IDE";
    public void Quit() => throw No;
    public object GetObject(string Name) => throw No;
    public Window OpenFile(string ViewKind, string FileName) => throw No;
    public void ExecuteCommand(string CommandName, string CommandArgs) => throw No;
    public wizardResult LaunchWizard(string VSZFile, ref object[] ContextParams) => throw No;
    public string SatelliteDllPath(string Path, string Name) => throw No;
    public string FileName => throw No;
    public string Version => throw No;
    public object CommandBars => throw No;
    public Windows Windows => throw No;
    public Events Events => throw No;
    public AddIns AddIns => throw No;
    public Window MainWindow => throw No;
    public Window ActiveWindow => throw No;
    public vsDisplay DisplayMode { get => throw No; set => throw No; }
    public Commands Commands => throw No;
    public Properties get_Properties(string Category, string Page) => throw No;
    public SelectedItems SelectedItems => throw No;
    public string CommandLineArguments => throw No;
    public bool get_IsOpenFile(string ViewKind, string FileName) => throw No;
    public int LocaleID => throw No;
    public WindowConfigurations WindowConfigurations => throw No;
    public Documents Documents => throw No;
    public Document ActiveDocument => throw No;
    public Globals Globals => throw No;
    public StatusBar StatusBar => throw No;
    public string FullName => throw No;
    public bool UserControl { get => throw No; set => throw No; }
    public ObjectExtenders ObjectExtenders => throw No;
    public Find Find => throw No;
    public vsIDEMode Mode => throw No;
    public ItemOperations ItemOperations => throw No;
    public UndoContext UndoContext => throw No;
    public Macros Macros => throw No;
    public object ActiveSolutionProjects => throw No;
    public DTE MacrosIDE => throw No;
    public string RegistryRoot => throw No;
    public ContextAttributes ContextAttributes => throw No;
    public SourceControl SourceControl => throw No;
    public bool SuppressUI { get => throw No; set => throw No; }
    public EnvDTE.Debugger Debugger => throw No;
    public string Edition => throw No;
  }

  public class StandInSolution : DteObject, Solution, Projects, SolutionBuild
  {
    private readonly List<Project> projects = new List<Project>();

    public StandInSolution(StandInDte dte, string solutionFile)
    {
      DTE = dte;
      FullName = Path.GetFullPath(solutionFile);
      // Only entries that point at a .csproj file become projects, so other project kinds and
      // solution folders are left out, although Visual Studio's Projects also lists them.
      foreach (Match match in Regex.Matches(File.ReadAllText(FullName), "Project\\(\"[^\"]*\"\\) = \"[^\"]*\", \"([^\"]*\\.csproj)\""))
        projects.Add(new StandInProject(this, Path.Combine(Path.GetDirectoryName(FullName), match.Groups[1].Value.Replace('\\', Path.DirectorySeparatorChar))));
    }

    public DTE DTE { get; private set; }
    public string FullName { get; private set; }
    public string FileName => FullName;
    public Projects Projects => this;
    public SolutionBuild SolutionBuild => this;
    public int Count => projects.Count;
    public Project Item(object index) => (Project)Find(projects, index, project => project.Name);
    public IEnumerator GetEnumerator() => projects.GetEnumerator();
    public int LastBuildInfo { get; private set; }

    // Builds the solution with the .NET SDK; LastBuildInfo is the number of failed builds (0 or 1).
    public void Build(bool WaitForBuildToFinish)
    {
      // WaitForBuildToFinish is ignored and the call always waits for dotnet to exit, where Visual
      // Studio returns at once when it is false.
      var info = new ProcessStartInfo("dotnet", "build \"" + FullName + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
      using (var process = System.Diagnostics.Process.Start(info))
      {
        process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        // Visual Studio counts each project that failed, so three failing projects give 3 there
        // but 1 here.
        LastBuildInfo = process.ExitCode == 0 ? 0 : 1;
      }
    }

    DTE _Solution.Parent => DTE;
    DTE Projects.Parent => DTE;
    Solution SolutionBuild.Parent => this;
    public void SaveAs(string FileName) => throw No;
    public Project AddFromTemplate(string FileName, string Destination, string ProjectName, bool Exclusive) => throw No;
    public Project AddFromFile(string FileName, bool Exclusive) => throw No;
    public void Open(string FileName) => throw No;
    public void Close(bool SaveFirst) => throw No;
    public void Remove(Project proj) => throw No;
    public void Create(string Destination, string Name) => throw No;
    public ProjectItem FindProjectItem(string FileName) => throw No;
    public string ProjectItemsTemplatePath(string ProjectKind) => throw No;
    public Properties Properties => throw No;
    public bool IsDirty { get => throw No; set => throw No; }
    public string get_TemplatePath(string ProjectType) => throw No;
    public bool Saved { get => throw No; set => throw No; }
    public Globals Globals => throw No;
    public AddIns AddIns => throw No;
    public object get_Extender(string ExtenderName) => throw No;
    public object ExtenderNames => throw No;
    public string ExtenderCATID => throw No;
    public bool IsOpen => true;
    public string Kind => throw No;
    public void Debug() => throw No;
    public void Deploy(bool WaitForDeployToFinish) => throw No;
    public void Clean(bool WaitForCleanToFinish) => throw No;
    public void Run() => throw No;
    public void BuildProject(string SolutionConfiguration, string ProjectUniqueName, bool WaitForBuildToFinish) => throw No;
    public SolutionConfiguration ActiveConfiguration => throw No;
    public BuildDependencies BuildDependencies => throw No;
    public vsBuildState BuildState => throw No;
    public object StartupProjects { get => throw No; set => throw No; }
    public SolutionConfigurations SolutionConfigurations => throw No;
  }

  public class StandInProject : DteObject, Project, VSProject
  {
    private readonly StandInSolution solution;
    private readonly XDocument document;
    private StandInProperties properties;

    public StandInProject(StandInSolution solution, string projectFile)
    {
      this.solution = solution;
      FullName = projectFile;
      document = XDocument.Load(projectFile);
      string outputType = Value("OutputType");
      AssemblyName = Value("AssemblyName") ?? Path.GetFileNameWithoutExtension(projectFile);
      int type = outputType == "WinExe" ? 0 : outputType == "Exe" ? 1 : 2;
      Folder = Path.GetDirectoryName(projectFile) + Path.DirectorySeparatorChar;
      properties = new StandInProperties(DTE, this)
        .Add("FullPath", () => Folder)
        .Add("OutputType", () => type)
        .Add("AssemblyName", () => AssemblyName)
        .Add("OutputFileName", () => AssemblyName + (type == 2 ? ".dll" : ".exe"));
      ProjectItems = new StandInProjectItems(this, this, Folder);
    }

    public string FullName { get; private set; }
    public string FileName => FullName;
    public string Folder { get; private set; }
    public string AssemblyName { get; private set; }
    public string Name { get => Path.GetFileNameWithoutExtension(FullName); set => throw No; }
    public DTE DTE => solution.DTE;
    public ProjectItems ProjectItems { get; private set; }
    public Properties Properties => properties;
    public object Object => this;
    public Project Project => this;
    public Projects Collection => solution;
    /// <summary>
    /// A full path, where Visual Studio gives the project file's path relative to the solution
    /// folder.
    /// </summary>
    public string UniqueName => FullName;
    public string Kind => PrjKind.prjKindCSharpProject;

    /// <summary>
    /// Rebuilt from the ProjectReference and Reference items at each read, so package and framework
    /// references are missing, although Visual Studio lists them for an SDK-style project.
    /// </summary>
    public References References
    {
      get
      {
        var references = new StandInReferences(this);
        foreach (XElement element in document.Descendants("ProjectReference"))
        {
          string path = Path.GetFullPath(Path.Combine(Folder, element.Attribute("Include").Value.Replace('\\', Path.DirectorySeparatorChar)));
          var project = solution.Projects.Cast<StandInProject>().FirstOrDefault(item => item.FullName == path);
          references.Include(project != null ? project.AssemblyName : Path.GetFileNameWithoutExtension(path));
        }
        foreach (XElement element in document.Descendants("Reference"))
          references.Include(element.Attribute("Include").Value.Split(',')[0]);
        return references;
      }
    }

    /// <summary>
    /// Takes the first element of that name anywhere in the file, whatever its condition, and
    /// nothing from imported files; Visual Studio reports the value MSBuild evaluates for the
    /// active configuration.
    /// </summary>
    private string Value(string name)
    {
      XElement element = document.Descendants(name).FirstOrDefault();
      return element == null ? null : element.Value;
    }

    internal bool IsEmbedded(string path)
    {
      string include = RelativeInclude(path);
      return document.Descendants("EmbeddedResource").Any(element => (string)element.Attribute("Include") == include);
    }

    // A build action is kept in the project file: an EmbeddedResource item, or none for the default.
    internal void SetBuildAction(string path, prjBuildAction action)
    {
      string include = RelativeInclude(path);
      document.Descendants("EmbeddedResource").Where(element => (string)element.Attribute("Include") == include).Remove();
      // Any action but EmbeddedResource leaves no item, so Content set on a .txt file reads back
      // as None, and None set on a .cs file reads back as Compile; Visual Studio keeps the action
      // that was set.
      if (action == prjBuildAction.prjBuildActionEmbeddedResource)
        document.Root.Add(new XElement("ItemGroup", new XElement("EmbeddedResource", new XAttribute("Include", include))));
      document.Save(FullName);
    }

    private string RelativeInclude(string path)
    {
      return path.Substring(Folder.Length).Replace(Path.DirectorySeparatorChar, '\\');
    }

    public void SaveAs(string NewFileName) => throw No;
    public void Save(string FileName) => throw No;
    public void Delete() => throw No;
    public bool IsDirty { get => throw No; set => throw No; }
    public object get_Extender(string ExtenderName) => throw No;
    public object ExtenderNames => throw No;
    public string ExtenderCATID => throw No;
    public bool Saved { get => throw No; set => throw No; }
    public ConfigurationManager ConfigurationManager => throw No;
    public Globals Globals => throw No;
    public ProjectItem ParentProjectItem => null;
    public CodeModel CodeModel => throw No;
    public ProjectItem CreateWebReferencesFolder() => throw No;
    public ProjectItem AddWebReference(string bstrUrl) => throw No;
    public void Refresh() => throw No;
    public void CopyProject(string bstrDestFolder, string bstrDestUNCPath, prjCopyProjectOption copyProjectOption, string bstrUsername, string bstrPassword) => throw No;
    public void Exec(prjExecCommand command, int bSuppressUI, object varIn, out object pVarOut) => throw No;
    public void GenerateKeyPairFiles(string strPublicPrivateFile, string strPublicOnlyFile) => throw No;
    public string GetUniqueFilename(object pDispatch, string bstrRoot, string bstrDesiredExt) => throw No;
    public BuildManager BuildManager => throw No;
    public ProjectItem WebReferencesFolder => throw No;
    public string TemplatePath => throw No;
    public bool WorkOffline { get => throw No; set => throw No; }
    public Imports Imports => throw No;
    public VSProjectEvents Events => throw No;
  }

  public class StandInProjectItems : DteObject, ProjectItems
  {
    private readonly List<ProjectItem> items = new List<ProjectItem>();
    private readonly StandInProject project;

    public StandInProjectItems(StandInProject project, object parent, string folder)
    {
      this.project = project;
      Parent = parent;
      // Every file and folder on disk is an item, except the project file and folders named bin or
      // obj at any depth, so a .sln or .user file shows up; Visual Studio lists only what the
      // project file and its default globs include.
      foreach (string path in Directory.GetFileSystemEntries(folder).OrderBy(path => path, StringComparer.Ordinal))
        if (Directory.Exists(path) ? !new[] { "bin", "obj" }.Contains(Path.GetFileName(path)) : path != project.FullName)
          items.Add(new StandInProjectItem(project, this, path));
    }

    public object Parent { get; private set; }
    public int Count => items.Count;
    public DTE DTE => project.DTE;
    public Project ContainingProject => project;
    public ProjectItem Item(object index) => (ProjectItem)Find(items, index, item => item.Name);
    public IEnumerator GetEnumerator() => items.GetEnumerator();

    /// <summary>
    /// The item joins only this list and the project file stays as it was, unlike Visual Studio,
    /// which adds it to the project.
    /// </summary>
    public ProjectItem AddFromFile(string FileName)
    {
      string path = Path.GetFullPath(FileName);
      ProjectItem item = items.FirstOrDefault(existing => ((StandInProjectItem)existing).Path == path);
      if (item == null)
        items.Add(item = new StandInProjectItem(project, this, path));
      return item;
    }

    public ProjectItem AddFromTemplate(string FileName, string Name) => throw No;
    public ProjectItem AddFromDirectory(string Directory) => throw No;
    public ProjectItem AddFolder(string Name, string Kind) => throw No;
    public ProjectItem AddFromFileCopy(string FilePath) => throw No;
    public string Kind => throw No;
  }

  public class StandInProjectItem : DteObject, ProjectItem
  {
    private readonly StandInProject project;
    private readonly StandInProperties properties;

    public StandInProjectItem(StandInProject project, StandInProjectItems collection, string path)
    {
      this.project = project;
      Collection = collection;
      Path = path;
      bool folder = Directory.Exists(path);
      properties = new StandInProperties(DTE, this).Add("FullPath", () => folder ? path + System.IO.Path.DirectorySeparatorChar : path);
      if (folder)
        ProjectItems = new StandInProjectItems(project, this, path);
      else
        properties.Add("BuildAction", () => project.IsEmbedded(path) ? prjBuildAction.prjBuildActionEmbeddedResource
          : path.EndsWith(".cs") ? prjBuildAction.prjBuildActionCompile : prjBuildAction.prjBuildActionNone,
          value => project.SetBuildAction(path, (prjBuildAction)value));
    }

    public string Path { get; private set; }
    public string Name { get => System.IO.Path.GetFileName(Path); set => throw No; }
    public ProjectItems Collection { get; private set; }
    public ProjectItems ProjectItems { get; private set; }
    public Properties Properties => properties;
    public DTE DTE => project.DTE;
    public Project ContainingProject => project;
    public short FileCount => 1;
    public string get_FileNames(short index) => Path;
    public bool SaveAs(string NewFileName) => throw No;
    public Window Open(string ViewKind) => throw No;
    public void Remove() => throw No;
    public void ExpandView() => throw No;
    public void Save(string FileName) => throw No;
    public void Delete() => throw No;
    public bool IsDirty { get => throw No; set => throw No; }
    public string Kind => throw No;
    public bool get_IsOpen(string ViewKind) => throw No;
    public object Object => throw No;
    public object get_Extender(string ExtenderName) => throw No;
    public object ExtenderNames => throw No;
    public string ExtenderCATID => throw No;
    public bool Saved { get => throw No; set => throw No; }
    public ConfigurationManager ConfigurationManager => throw No;
    public FileCodeModel FileCodeModel => throw No;
    public Document Document => throw No;
    public Project SubProject => null;
  }

  public class StandInProperties : DteObject, Properties
  {
    private readonly List<Property> items = new List<Property>();

    public StandInProperties(DTE dte, object parent)
    {
      DTE = dte;
      Parent = parent;
    }

    public StandInProperties Add(string name, Func<object> get, Action<object> set = null)
    {
      items.Add(new StandInProperty(this, name, get, set));
      return this;
    }

    public DTE DTE { get; private set; }
    public object Parent { get; private set; }
    public object Application => DTE;
    public int Count => items.Count;
    public Property Item(object index) => (Property)Find(items, index, property => property.Name);
    public IEnumerator GetEnumerator() => items.GetEnumerator();
  }

  public class StandInProperty : DteObject, Property
  {
    private readonly Func<object> get;
    private readonly Action<object> set;

    public StandInProperty(StandInProperties parent, string name, Func<object> get, Action<object> set)
    {
      Parent = parent;
      Name = name;
      this.get = get;
      this.set = set;
    }

    public string Name { get; private set; }
    public Properties Parent { get; private set; }
    public Properties Collection => Parent;
    public DTE DTE => Parent.DTE;
    public object Application => DTE;

    public object Value
    {
      get { return get(); }
      set
      {
        if (set == null)
          throw new InvalidOperationException("Property " + Name + " is read-only.");
        set(value);
      }
    }

    public object get_IndexedValue(object Index1, object Index2, object Index3, object Index4) => throw No;
    public void set_IndexedValue(object Index1, object Index2, object Index3, object Index4, object Val) => throw No;
    public void let_Value(object lppvReturn) => Value = lppvReturn;
    public short NumIndices => 0;
    public object Object { get => throw No; set => throw No; }
  }

  public class StandInReferences : DteObject, References
  {
    private readonly List<Reference> items = new List<Reference>();

    public StandInReferences(StandInProject project) { ContainingProject = project; }

    internal void Include(string identity) { items.Add(new StandInReference(this, identity)); }

    public Project ContainingProject { get; private set; }
    public DTE DTE => ContainingProject.DTE;
    public object Parent => ContainingProject;
    public int Count => items.Count;
    public Reference Item(object index) => (Reference)Find(items, index, reference => reference.Identity);
    public IEnumerator GetEnumerator() => items.GetEnumerator();
    public Reference Find(string bstrIdentity) => items.FirstOrDefault(reference => reference.Identity == bstrIdentity);
    public Reference Add(string bstrPath) => throw No;
    public Reference AddActiveX(string bstrTypeLibGuid, int lMajorVer, int lMinorVer, int lLocaleId, string bstrWrapperTool) => throw No;
    public Reference AddProject(Project pProject) => throw No;
  }

  public class StandInReference : DteObject, Reference
  {
    public StandInReference(StandInReferences collection, string identity)
    {
      Collection = collection;
      Identity = identity;
    }

    public References Collection { get; private set; }
    public string Identity { get; private set; }
    public string Name => Identity;
    public DTE DTE => Collection.DTE;
    public Project ContainingProject => Collection.ContainingProject;
    public void Remove() => throw No;
    public prjReferenceType Type => prjReferenceType.prjReferenceTypeAssembly;
    public string Path => throw No;
    public string Description => throw No;
    public string Culture => throw No;
    public int MajorVersion => throw No;
    public int MinorVersion => throw No;
    public int RevisionNumber => throw No;
    public int BuildNumber => throw No;
    public bool StrongName => throw No;
    public Project SourceProject => throw No;
    public bool CopyLocal { get => throw No; set => throw No; }
    public object get_Extender(string ExtenderName) => throw No;
    public object ExtenderNames => throw No;
    public string ExtenderCATID => throw No;
    public string PublicKeyToken => throw No;
    public string Version => throw No;
  }
}
