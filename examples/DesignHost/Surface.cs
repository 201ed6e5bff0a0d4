// Visual Studio's designer part: a design surface on a form holding a connection, a data set with
// tables and a script. The components are listed, their properties shown in a property grid with
// the editors their attributes name, their designers' verbs and smart-tag items run from buttons;
// Serialize writes InitializeComponent as the Windows Forms designer does, Load back reads it into a
// new surface through each component's own serializer.
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Devart.Data.MySql;
using Microsoft.CSharp;

public class SurfaceLoader : CodeDomDesignerLoader, ITypeResolutionService
{
  /// <summary>
  /// Parse returns this unit on every call. PerformLoad and PerformFlush read its first namespace
  /// and that namespace's first type, so both must exist.
  /// </summary>
  private readonly CodeCompileUnit unit;

  public SurfaceLoader(CodeCompileUnit unit)
  {
    this.unit = unit;
  }

  public CodeCompileUnit Written { get; private set; }

  // Mono's loader keeps no error of a failed load; the first one is kept here.
  public Exception LoadError { get; private set; }

  public string Code { get; private set; }

  /// <summary>
  /// Builds namespace Sample with class Form1 : Form and an empty InitializeComponent. PerformLoad
  /// needs exactly one method of that name.
  /// </summary>
  public static CodeCompileUnit EmptyForm()
  {
    var type = new CodeTypeDeclaration("Form1");
    type.BaseTypes.Add(typeof(Form));
    type.Members.Add(new CodeMemberMethod { Name = "InitializeComponent" });
    var unit = new CodeCompileUnit();
    unit.Namespaces.Add(new CodeNamespace("Sample"));
    unit.Namespaces[0].Types.Add(type);
    return unit;
  }

  // Writes InitializeComponent whether or not the host saw a change.
  public void Save()
  {
    // Setting Modified makes Flush call PerformFlush even when no change was recorded, so Written
    // and Code are set before ShowCode reads them.
    Modified = true;
    Flush();
  }

  protected override void ReportFlushErrors(ICollection errors)
  {
    // Only the first flush error is passed on, as the inner exception; the cast needs that error
    // to be an Exception.
    throw new InvalidOperationException("The designer could not be written.", (Exception)errors.Cast<object>().First());
  }

  protected override CodeDomProvider CodeDomProvider { get { return new CSharpCodeProvider(); } }

  protected override ITypeResolutionService TypeResolutionService { get { return this; } }

  /// <summary>
  /// Returns the stored unit itself; no text is parsed.
  /// </summary>
  protected override CodeCompileUnit Parse()
  {
    return unit;
  }

  // Each component's statements go to its own serializer, as the framework's type serializer does;
  // a component named before its statements are read is read on demand. The components that
  // initialize in steps end last, in the written order (Mono's reader calls no cast member).
  protected override void PerformLoad(IDesignerSerializationManager manager)
  {
    var type = Parse().Namespaces[0].Types[0];
    // The root is created as a plain Form under the declared type's name. The RootContext lets
    // serializers resolve references to this as that root.
    var root = manager.CreateInstance(typeof(Form), null, type.Name, true);
    manager.Context.Push(new RootContext(new CodeThisReferenceExpression(), root));
    // groups maps each field name to its statements in written order. Statements that target no
    // field, such as those on this, fall under the empty name.
    var groups = new Dictionary<string, CodeStatementCollection>();
    var initialized = new List<string>();
    foreach (CodeStatement statement in type.Members.OfType<CodeMemberMethod>().Single(method => method.Name == "InitializeComponent").Statements)
    {
      // For this.table1.Columns.Add(...) the name is table1. For
      // ((ISupportInitialize)(this.dataSet1)).BeginInit() the cast is peeled off as well, giving
      // dataSet1.
      string name = TargetName(statement);
      // typeof is rewritten before grouping, so serializers see resolved types. For an expression
      // statement only the arguments change, because Readable replaces list items in place.
      if (statement is CodeAssignStatement)
        ((CodeAssignStatement)statement).Right = Readable(((CodeAssignStatement)statement).Right);
      else if (statement is CodeExpressionStatement)
        Readable(((CodeExpressionStatement)statement).Expression);
      var invoke = statement is CodeExpressionStatement ? ((CodeExpressionStatement)statement).Expression as CodeMethodInvokeExpression : null;
      // EndInit statements are left out of the groups and only remembered by name; they are called
      // directly once every component is read.
      if (invoke != null && invoke.Method.TargetObject is CodeCastExpression && invoke.Method.MethodName == "EndInit")
      {
        initialized.Add(name);
        continue;
      }
      // BeginInit keeps its statement but loses the cast, so the serializer calls it on the
      // component itself.
      if (invoke != null && invoke.Method.TargetObject is CodeCastExpression && invoke.Method.MethodName == "BeginInit")
        invoke.Method.TargetObject = ((CodeCastExpression)invoke.Method.TargetObject).Expression;
      if (!groups.ContainsKey(name))
        groups[name] = new CodeStatementCollection();
      groups[name].Add(statement);
    }
    var read = new Dictionary<string, object>();
    Func<string, object> deserialize = null;
    // Reads each name once. The null stored before reading marks the name as in progress, so a
    // component referring back to one being read gets null instead of recursing.
    deserialize = name =>
    {
      object value;
      if (read.TryGetValue(name, out value))
        return value;
      read[name] = null;
      var statements = groups[name];
      // A field's type comes from the object creation in its first statement, so each field group
      // must start with this.x = new T(...). The empty name goes to the Form serializer.
      var componentType = name == "" ? typeof(Form) : GetType(((CodeObjectCreateExpression)((CodeAssignStatement)statements[0]).Right).CreateType.BaseType);
      var serializer = (CodeDomSerializer)manager.GetSerializer(componentType, typeof(CodeDomSerializer));
      try
      {
        // The result is stored and returned, so later references to the name reuse the same
        // instance.
        return read[name] = serializer.Deserialize(manager, statements);
      }
      catch (Exception e)
      {
        // An error rethrown through nested reads is recorded once, and an earlier error is not
        // overwritten.
        LoadError = LoadError ?? e;
        throw;
      }
    };
    // A reference to a field whose group is not read yet is read on demand. The empty name is
    // skipped, because it belongs to the root rather than a field.
    ResolveNameEventHandler resolve = (sender, e) =>
    {
      if (e.Name != "" && groups.ContainsKey(e.Name))
        e.Value = deserialize(e.Name);
    };
    manager.ResolveName += resolve;
    // The keys are copied; each name is read once, whether it is reached here or first through
    // ResolveName.
    foreach (string name in groups.Keys.ToList())
      deserialize(name);
    manager.ResolveName -= resolve;
    try
    {
      // EndInit runs after all groups are read, in the order the EndInit statements were written.
      foreach (string name in initialized)
        ((ISupportInitialize)read[name]).EndInit();
    }
    catch (Exception e)
    {
      LoadError = LoadError ?? e;
      throw;
    }
  }

  // Types and arrays are written as the Windows Forms designer writes them, which Mono's
  // serializers cannot do (a column's DataType, a constraint's columns).
  static SurfaceLoader()
  {
    foreach (var type in new[] { typeof(Type).GetType(), typeof(Array) })
      TypeDescriptor.AddAttributes(type, new DesignerSerializerAttribute(typeof(ValueSerializer), typeof(CodeDomSerializer)));
  }

  // As Mono's loader writes it, through its root serializer.
  protected override void PerformFlush(IDesignerSerializationManager manager)
  {
    // The root serializer type is looked up by its full name in the assembly that holds
    // CodeDomSerializer. Its result becomes the only type of a unit named after the loaded
    // namespace, and Write finishes that unit.
    var root = LoaderHost.RootComponent;
    var serializer = (CodeDomSerializer)manager.GetSerializer(root.GetType(), typeof(CodeDomSerializer).Assembly.GetType("System.ComponentModel.Design.Serialization.RootCodeDomSerializer"));
    var written = new CodeCompileUnit();
    written.Namespaces.Add(new CodeNamespace(Parse().Namespaces[0].Name));
    written.Namespaces[0].Types.Add((CodeTypeDeclaration)serializer.Serialize(manager, root));
    Write(written);
  }

  // Mono's deserializer reads no typeof: the type is resolved here.
  private CodeExpression Readable(CodeExpression expression)
  {
    var type = expression as CodeTypeOfExpression;
    if (type != null)
      return new CodePrimitiveExpression(GetType(type.Type.BaseType, true));
    foreach (var list in new[] { (expression as CodeMethodInvokeExpression)?.Parameters, (expression as CodeObjectCreateExpression)?.Parameters, (expression as CodeArrayCreateExpression)?.Initializers })
      for (int i = 0; list != null && i < list.Count; i++)
        list[i] = Readable(list[i]);
    return expression;
  }

  /// <summary>
  /// Strips calls, property accesses and casts until a field reference remains, and returns its
  /// name. Anything else, such as this or an unsupported statement kind, yields the empty string.
  /// </summary>
  private static string TargetName(CodeStatement statement)
  {
    CodeExpression target = statement is CodeAssignStatement ? ((CodeAssignStatement)statement).Left
      : statement is CodeExpressionStatement ? ((CodeExpressionStatement)statement).Expression
      : statement is CodeAttachEventStatement ? ((CodeAttachEventStatement)statement).Event.TargetObject : null;
    while (true)
    {
      if (target is CodeMethodInvokeExpression)
        target = ((CodeMethodInvokeExpression)target).Method.TargetObject;
      else if (target is CodePropertyReferenceExpression)
        target = ((CodePropertyReferenceExpression)target).TargetObject;
      else if (target is CodeCastExpression)
        target = ((CodeCastExpression)target).Expression;
      else
        return target is CodeFieldReferenceExpression ? ((CodeFieldReferenceExpression)target).FieldName : "";
    }
  }

  // As the Windows Forms designer writes it, every component that initializes in steps is begun
  // after the components are created and ended last, in the same order.
  protected override void Write(CodeCompileUnit unit)
  {
    var host = (IDesignerHost)LoaderHost;
    var method = unit.Namespaces[0].Types[0].Members.OfType<CodeMemberMethod>().Single(item => item.Name == "InitializeComponent");
    // created counts the leading this.x = new T() statements. With three creations and two
    // ISupportInitialize components, their BeginInits go to positions 3 and 4, and their EndInits
    // are appended at the end in the same container order.
    int created = method.Statements.OfType<CodeStatement>().TakeWhile(statement => statement is CodeAssignStatement && ((CodeAssignStatement)statement).Right is CodeObjectCreateExpression).Count();
    foreach (var component in host.Container.Components.OfType<IComponent>().Where(item => item is ISupportInitialize && item != host.RootComponent))
    {
      var field = new CodeCastExpression(typeof(ISupportInitialize), new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), component.Site.Name));
      method.Statements.Insert(created++, new CodeExpressionStatement(new CodeMethodInvokeExpression(field, "BeginInit")));
      method.Statements.Add(new CodeExpressionStatement(new CodeMethodInvokeExpression(field, "EndInit")));
    }
    // Runs after the EndInits are appended. Those statements are not property Adds, so each one
    // ends any pending AddRange run.
    JoinAdds(host, method.Statements);
    var writer = new StringWriter();
    CodeDomProvider.GenerateCodeFromCompileUnit(unit, writer, new CodeGeneratorOptions());
    // Written keeps the finished unit, including BeginInit, EndInit and AddRange, which
    // PerformLoad reads back.
    Written = unit;
    Code = writer.ToString();
  }

  // Items of a collection that adds a range are written as one AddRange, as the Windows Forms
  // designer writes them; a table's constraints must be added so while the table initializes.
  private static void JoinAdds(IDesignerHost host, CodeStatementCollection statements)
  {
    CodeMethodInvokeExpression range = null;
    for (int i = 0; i < statements.Count; i++)
    {
      var invoke = statements[i] is CodeExpressionStatement ? ((CodeExpressionStatement)statements[i]).Expression as CodeMethodInvokeExpression : null;
      var property = invoke == null || invoke.Method.MethodName != "Add" || invoke.Parameters.Count != 1 ? null : invoke.Method.TargetObject as CodePropertyReferenceExpression;
      // The component is found by the field name under the property. A name missing from the
      // container gives null, which ends the run.
      var component = property == null ? null : host.Container.Components[TargetName(statements[i])];
      var collection = component == null ? null : TypeDescriptor.GetProperties(component)[property.PropertyName]?.GetValue(component);
      var addRange = collection == null ? null : collection.GetType().GetMethods().FirstOrDefault(item => item.Name == "AddRange" && item.GetParameters().Length == 1 && item.GetParameters()[0].ParameterType.IsArray);
      if (addRange == null)
      {
        range = null;
        continue;
      }
      // Targets are compared as generated C# text, since CodeDom expressions have no value
      // equality.
      if (range == null || Text(range.Method.TargetObject) != Text(property))
      {
        range = new CodeMethodInvokeExpression(property, "AddRange", new CodeArrayCreateExpression(addRange.GetParameters()[0].ParameterType.GetElementType()));
        statements[i] = new CodeExpressionStatement(range);
      }
      else
        statements.RemoveAt(i--);
      ((CodeArrayCreateExpression)range.Parameters[0]).Initializers.Add(invoke.Parameters[0]);
    }
  }

  private static string Text(CodeExpression expression)
  {
    var writer = new StringWriter();
    new CSharpCodeProvider().GenerateCodeFromExpression(expression, writer, new CodeGeneratorOptions());
    return writer.ToString();
  }

  /// <summary>
  /// Assemblies load by name, no assembly path is known, and ReferenceAssembly records nothing.
  /// </summary>
  public Assembly GetAssembly(AssemblyName name) { return GetAssembly(name, false); }

  public Assembly GetAssembly(AssemblyName name, bool throwOnError) { return Assembly.Load(name); }

  public string GetPathOfAssembly(AssemblyName name) { return null; }

  public Type GetType(string name) { return GetType(name, false, false); }

  public Type GetType(string name, bool throwOnError) { return GetType(name, throwOnError, false); }

  /// <summary>
  /// Type.GetType finds assembly-qualified names and types of the calling assembly or mscorlib.
  /// After that, the assemblies of Form, DataSet, Component and MySqlConnection, then every loaded
  /// assembly, are searched for the full name, so Devart.Data.MySql.MySqlConnection resolves
  /// through the fourth.
  /// </summary>
  public Type GetType(string name, bool throwOnError, bool ignoreCase)
  {
    var type = Type.GetType(name, false, ignoreCase) ?? new[] { typeof(Form), typeof(System.Data.DataSet), typeof(Component), typeof(MySqlConnection) }
      .Select(item => item.Assembly).Concat(AppDomain.CurrentDomain.GetAssemblies())
      .Select(assembly => assembly.GetType(name, false, ignoreCase)).FirstOrDefault(item => item != null);
    if (type == null && throwOnError)
      throw new TypeLoadException(name);
    return type;
  }

  public void ReferenceAssembly(AssemblyName name) { }
}

/// <summary>
/// A Type becomes typeof(T), which Readable turns back into a Type on load. Any other value is
/// taken as an array and becomes new T[] { ... }, with each item serialized through the manager.
/// </summary>
public class ValueSerializer : CodeDomSerializer
{
  public override object Serialize(IDesignerSerializationManager manager, object value)
  {
    if (value is Type)
      return new CodeTypeOfExpression((Type)value);
    return new CodeArrayCreateExpression(value.GetType().GetElementType(), ((Array)value).Cast<object>().Select(item => SerializeToExpression(manager, item)).ToArray());
  }
}

/// <summary>
/// Builds the surface over the given unit with ide as the parent services, and throws if the loader
/// or the surface recorded a load error. The list, the property grid and the buttons then work on
/// Host.
/// </summary>
public class SurfaceForm : Form
{
  private readonly ListBox components = new ListBox { Dock = DockStyle.Left, Width = 260 };
  private readonly PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill };
  private readonly IServiceProvider ide;

  public SurfaceForm(IServiceProvider ide, CodeCompileUnit unit)
  {
    this.ide = ide;
    Text = "Design surface";
    Size = new Size(820, 560);
    Surface = new DesignSurface(ide);
    // Mono's smart-tag service has no panel; the table's items ask for it to refresh theirs.
    ((IServiceContainer)Surface.GetService(typeof(IServiceContainer))).AddService(typeof(DesignerActionUIService), Activator.CreateInstance(typeof(DesignerActionUIService), true));
    Loader = new SurfaceLoader(unit);
    Surface.BeginLoad(Loader);
    // The loader's kept error is used as the inner exception when present; otherwise the surface's
    // first load error is used.
    if (Loader.LoadError != null || Surface.LoadErrors.Count > 0)
      throw new InvalidOperationException("The designer could not be read.", Loader.LoadError ?? (Exception)Surface.LoadErrors.Cast<object>().First());
    Host = (IDesignerHost)Surface.GetService(typeof(IDesignerHost));
    var changes = (IComponentChangeService)Host.GetService(typeof(IComponentChangeService));
    // Any add, remove or rename rebuilds the list, so Delete and component-adding verbs show at
    // once.
    changes.ComponentAdded += (sender, e) => ListComponents();
    changes.ComponentRemoved += (sender, e) => ListComponents();
    changes.ComponentRename += (sender, e) => ListComponents();
    components.SelectedIndexChanged += (sender, e) => grid.SelectedObject = Selected;
    var buttons = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
    foreach (var button in new[] { Tuple.Create("Verbs", (Action<Control>)ShowVerbs), Tuple.Create("Smart tag", (Action<Control>)ShowSmartTag),
      Tuple.Create("Delete", (Action<Control>)(control => Host.DestroyComponent(Selected))), Tuple.Create("Serialize", (Action<Control>)(control => ShowCode())) })
    {
      var control = new Button { Text = button.Item1, AutoSize = true };
      // Every action runs through Program.Run, so a failure shows a message box. The button is
      // passed along so menus can open under it.
      control.Click += (sender, e) => Program.Run(() => button.Item2(control));
      buttons.Controls.Add(control);
    }
    Controls.AddRange(new Control[] { grid, new Splitter { Dock = DockStyle.Left }, components, buttons });
    ListComponents();
  }

  public DesignSurface Surface { get; private set; }

  public SurfaceLoader Loader { get; private set; }

  public IDesignerHost Host { get; private set; }

  /// <summary>
  /// Items read "name (Type)", so the getter takes the text before the first space. The setter
  /// searches for the name plus a space, so table1 does not match table10.
  /// </summary>
  public IComponent Selected
  {
    get { return components.SelectedIndex < 0 ? null : Host.Container.Components[((string)components.SelectedItem).Split(' ')[0]]; }
    set { components.SelectedIndex = components.FindString(value.Site.Name + " "); }
  }

  private void ListComponents()
  {
    // The list is rebuilt and the old item text selected again; a renamed or removed component
    // leaves nothing selected.
    var selected = components.SelectedItem;
    components.Items.Clear();
    foreach (IComponent component in Host.Container.Components)
      if (component != Host.RootComponent)
      {
        // Uses the component's DesignTimeVisible property when it has one; otherwise a
        // DesignTimeVisible(false) attribute marks it hidden.
        var visible = TypeDescriptor.GetProperties(component)["DesignTimeVisible"];
        bool hidden = visible != null ? !(bool)visible.GetValue(component) : TypeDescriptor.GetAttributes(component).Contains(DesignTimeVisibleAttribute.No);
        components.Items.Add(component.Site.Name + " (" + component.GetType().Name + (hidden ? ", hidden)" : ")"));
      }
    components.SelectedItem = selected;
  }

  private void ShowVerbs(Control button)
  {
    var menu = new ContextMenuStrip();
    // Only visible verbs of the selected component's designer are offered, each run through
    // Program.Run.
    foreach (DesignerVerb verb in Host.GetDesigner(Selected).Verbs)
      if (verb.Visible)
      {
        var item = verb;
        menu.Items.Add(verb.Text, null, (sender, e) => Program.Run(() => item.Invoke()));
      }
    menu.Show(button, 0, button.Height);
  }

  // The smart-tag panel: a button per method item, the property items in a grid on the list.
  private void ShowSmartTag(Control button)
  {
    var panel = new Form { Text = Selected.Site.Name + " Tasks", Size = new Size(320, 360), StartPosition = FormStartPosition.CenterParent };
    var items = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
    foreach (DesignerActionList list in ((ComponentDesigner)Host.GetDesigner(Selected)).ActionLists)
    {
      // Each action list's properties are edited in a grid bound directly to the list object.
      items.Controls.Add(new PropertyGrid { SelectedObject = list, ToolbarVisible = false, HelpVisible = false, Width = 290, Height = 130 });
      foreach (var item in list.GetSortedActionItems().OfType<DesignerActionMethodItem>())
      {
        var control = new Button { Text = item.DisplayName, Width = 290 };
        // What DesignerActionMethodItem.Invoke does; Mono's does not.
        var action = list;
        // The method is found by MemberName on the list's runtime type and called with no
        // arguments, so it must be public and take no parameters.
        control.Click += (sender, e) => Program.Run(() => action.GetType().GetMethod(item.MemberName).Invoke(action, null));
        items.Controls.Add(control);
      }
    }
    var close = new Button { Text = "Close", Width = 290, DialogResult = DialogResult.Cancel };
    items.Controls.Add(close);
    // CancelButton lets Escape close the panel through the Close button.
    panel.CancelButton = close;
    panel.Controls.Add(items);
    panel.ShowDialog(this);
  }

  private void ShowCode()
  {
    // Save fills Written and Code first. Load back opens a new SurfaceForm over Written with the
    // same IDE services, so a round trip can be compared beside the original.
    Loader.Save();
    var view = new Form { Text = "InitializeComponent", Size = new Size(700, 600), StartPosition = FormStartPosition.CenterParent };
    var load = new Button { Text = "Load back", Dock = DockStyle.Bottom };
    load.Click += (sender, e) => Program.Run(() => new SurfaceForm(ide, Loader.Written).Show());
    view.Controls.Add(new TextBox { Text = Loader.Code.Replace("\n", Environment.NewLine), Multiline = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9), ReadOnly = true, WordWrap = false });
    view.Controls.Add(load);
    view.Show(this);
  }

  protected override void Dispose(bool disposing)
  {
    // Mono's unload does not pass over the components the designers removed with others.
    if (disposing)
    {
      // ToList copies the components because removing them changes the container; components whose
      // Site is already gone are skipped.
      foreach (var component in Host.Container.Components.Cast<IComponent>().Where(item => item != Host.RootComponent).ToList())
        if (component.Site != null)
          Host.Container.Remove(component);
      Surface.Dispose();
    }
    base.Dispose(disposing);
  }
}
