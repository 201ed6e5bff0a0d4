/*
 * Saves and restores window and rectangle geometry in registry subkeys, and gives design-time
 * helpers for reading embedded resources, telling which host process is running, building names
 * that don't clash, and finding a designer's root component. The save and restore methods share
 * one set of registry value names, so a subkey written by SaveFormState or SaveRectangleState can
 * be read back by RestoreFormState or RestoreRectangleState. Two static fields cache what the
 * first successful lookup finds: the host process kind and the REG_KEY string.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using ComE = System.ComponentModel.Design;
using System.CodeDom.Compiler;
using Devart.Common;

namespace Devart.Common.Design
{
  internal class DesignHelpers
	{
    /// <summary>
    /// Registry value names shared by the save and restore methods; renaming one breaks reading
    /// back values that were saved earlier.
    /// </summary>
    private const string LEFT_NAME = "Left";
    private const string TOP_NAME = "Top";
    private const string WIDTH_NAME = "Width";
    private const string HEIGTH_NAME = "Height";
    private const string STATE_NAME = "State";

    /// <summary>
    /// Flags that RestoreFormState tests one at a time, so Position | Size restores both.
    /// </summary>
    [Flags]
    public enum FormPersistOptions
    {
      Position = 0x01,
      Size = 0x02
    }

    /// <summary>
    /// Matches the lower-cased executable name against a fixed list and caches the result in
    /// environment; an unrecognized name leaves it Unknown, so the process is checked again on
    /// every call.
    /// </summary>
    public static IdeKind GetIdeKind()
    {
      if (environment == IdeKind.Unknown)
      {
        string fileName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName).ToLower(CultureInfo.InvariantCulture);
        switch (fileName)
        {
          case "devenv.exe":
          case "vcsexpress.exe":
          case "vcppexpress.exe":
          case "vbexpress.exe":
          case "vwdexpress.exe":
            environment = IdeKind.Studio;
            break;
          case "bds.exe":
            environment = IdeKind.Borland;
            break;
        }
      }
      return environment;
    }

    /// <summary>
    /// Looks up REG_KEY in this assembly's embedded Strings.resources and caches it in regKey;
    /// while no value has been found the field stays empty and the resources are read again on the
    /// next call.
    /// </summary>
    public static string ReadRegistryKeyPath()
    {
      if (regKey == null || regKey == string.Empty)
      {
        Stream stream = OpenResourceStream("Strings.resources");
        ResourceReader r = new ResourceReader(stream);
        IDictionaryEnumerator en = r.GetEnumerator();
        while (en.MoveNext())
          if ((string)en.Key == "REG_KEY")
          {
            regKey = (string)en.Value;
            break;
          }
        r.Close();
      }
      return regKey;
    }

    /// <summary>
    /// Unlike ReadRegistryKeyPath, this reads from the caller's own assembly, caches nothing and
    /// returns string.Empty when REG_KEY is absent.
    /// </summary>
    public static string ReadRegistryKeyFromCaller(object caller)
    {
      if (caller == null)
        throw new ArgumentNullException("caller");
      string regKey = string.Empty;
      Stream stream = OpenAssemblyResourceStream(caller.GetType().Assembly, "Strings.resources");
      ResourceReader r = new ResourceReader(stream);
      try
      {
        foreach (DictionaryEntry en in r)
          if ((string)en.Key == "REG_KEY")
          {
            regKey = (string)en.Value;
            break;
          }
      }
      finally
      {
        r.Close();
      }
      return regKey;
    }

    /// <summary>
    /// Builds the manifest name from the text before the first comma of the full assembly name,
    /// e.g. "Asm, Version=..." plus "Strings.resources" gives "Asm.Strings.resources"; the assembly
    /// is the one whose method called this one.
    /// </summary>
    public static Stream OpenResourceStream(string path)
    {
      Assembly assembly = Assembly.GetCallingAssembly();
      string assenblyName = assembly.FullName;
      assenblyName = assenblyName.Substring(0, assenblyName.IndexOf(","));
      return assembly.GetManifestResourceStream(assenblyName + "." + path);
    }

    public static Stream OpenAssemblyResourceStream(Assembly assembly, string path)
    {
      string assemblyName = assembly.FullName;
      assemblyName = assemblyName.Substring(0, assemblyName.IndexOf(","));
      return assembly.GetManifestResourceStream(assemblyName + "." + path);
    }

    public static void SaveFormState(RegistryKey registry, string keyName, Form form)
    {
      RegistryKey registryKey = registry.CreateSubKey(keyName);

      // A maximized or minimized form reports its current bounds, so GetWindowPlacement is used to
      // read the restore bounds; for example a normal rectangle 100..700 gives Left 100 and Width
      // 600.
      if (form.WindowState != FormWindowState.Normal)
      {
        NativeMethods.WINDOWPLACEMENT placement = new
          NativeMethods.WINDOWPLACEMENT();
        // The length field must hold the structure size before the native call fills the rest.
        placement.length = Marshal.SizeOf(typeof(NativeMethods.WINDOWPLACEMENT));
        placement.flags = 0;
        placement.showCmd = 0;
        placement.ptMinPosition_x = 0;
        placement.ptMinPosition_y = 0;
        placement.ptMaxPosition_x = 0;
        placement.ptMaxPosition_y = 0;
        placement.rcNormalPosition_left = 0;
        placement.rcNormalPosition_top = 0;
        placement.rcNormalPosition_right = 0;
        placement.rcNormalPosition_bottom = 0;
        UnsafeNativeMethods.GetWindowPlacement(form.Handle, ref placement);
        registryKey.SetValue(LEFT_NAME, placement.rcNormalPosition_left);
        registryKey.SetValue(TOP_NAME, placement.rcNormalPosition_top);
        registryKey.SetValue(WIDTH_NAME, placement.rcNormalPosition_right - placement.rcNormalPosition_left);
        registryKey.SetValue(HEIGTH_NAME, placement.rcNormalPosition_bottom - placement.rcNormalPosition_top);
      }
      else
      {
        // In the normal state the form's own bounds are already the ones to keep.
        registryKey.SetValue(LEFT_NAME, form.Left);
        registryKey.SetValue(TOP_NAME, form.Top);
        registryKey.SetValue(WIDTH_NAME, form.Width);
        registryKey.SetValue(HEIGTH_NAME, form.Height);
      }
      // Only Maximized is persisted; a minimized form is saved as Normal so it reopens visible.
      if (form.WindowState == FormWindowState.Maximized)
        registryKey.SetValue(STATE_NAME, (int)FormWindowState.Maximized);
      else
        registryKey.SetValue(STATE_NAME, (int)FormWindowState.Normal);
      registryKey.Close();
    }

    public static void SaveRectangleState(RegistryKey registry, string keyName, Rectangle rectangle)
    {
      RegistryKey registryKey = registry.CreateSubKey(keyName);
      registryKey.SetValue(LEFT_NAME, rectangle.Left);
      registryKey.SetValue(TOP_NAME, rectangle.Top);
      registryKey.SetValue(WIDTH_NAME, rectangle.Width);
      registryKey.SetValue(HEIGTH_NAME, rectangle.Height);
      registryKey.Close();
    }

    public static void RestoreFormState(RegistryKey registry, string keyName, Form form,
      FormPersistOptions whatChange)
    {
      // If the subkey is missing, only the Position flag changes anything: the form is centred on
      // its parent.
      RegistryKey registryKey = registry.OpenSubKey(keyName);

      if (registryKey != null)
      {
        // A saved size without saved Left or Top still centres the form, and in that case no saved
        // position is applied.
        if (registryKey.GetValue(LEFT_NAME) == null || registryKey.GetValue(TOP_NAME) == null)
          form.StartPosition = FormStartPosition.CenterParent;
        else if ((whatChange & FormPersistOptions.Position) != 0)
        {
          form.Left = (int)registryKey.GetValue(LEFT_NAME, form.Left);
          form.Top = (int)registryKey.GetValue(TOP_NAME, form.Top);
        }
        // Size and window state are applied only to resizable or borderless forms, so a fixed
        // dialog keeps its designed size.
        if ((whatChange & FormPersistOptions.Size) != 0)
          if (form.FormBorderStyle == FormBorderStyle.None || form.FormBorderStyle == FormBorderStyle.Sizable ||
            form.FormBorderStyle == FormBorderStyle.SizableToolWindow)
          {
            // Values are cast straight to int because they were written as int by SaveFormState.
            form.WindowState = (FormWindowState)registryKey.GetValue(STATE_NAME, form.WindowState);
            form.Width = (int)registryKey.GetValue(WIDTH_NAME, form.Width);
            form.Height = (int)registryKey.GetValue(HEIGTH_NAME, form.Height);
          }
        // Only the non-client strip above the client area (form height minus client height) is
        // tested, so the title bar must stay reachable on the primary screen.
        Rectangle aux = new Rectangle(form.Left, form.Top, form.Width, form.Height - form.ClientSize.Height);
        aux.Intersect(Screen.PrimaryScreen.Bounds);
        // Intersect leaves an empty rectangle when there is no overlap; for example, a form with
        // Left 3000 on a 1920-pixel-wide screen ends up with width 0 and is moved to the origin.
        if (aux.Width < 10 || aux.Height == 0)
          form.Location = new Point(0, 0);
        registryKey.Close();
      }
      else
        if ((whatChange & FormPersistOptions.Position) != 0)
          form.StartPosition = FormStartPosition.CenterParent;
    }

    public static void RestoreForm(RegistryKey registry, string keyName, Form form)
    {
      // Restores both position and size.
      RestoreFormState(registry, keyName, form, FormPersistOptions.Position | FormPersistOptions.Size);
    }

    /// <summary>
    /// The rectangle is changed in place through ref, and each field keeps its current value when
    /// the subkey has no value for it.
    /// </summary>
    public static void RestoreRectangleState(RegistryKey registry, string keyName, ref Rectangle rectangle)
    {
      RegistryKey registryKey = registry.OpenSubKey(keyName);

      if (registryKey != null)
      {
        rectangle.X = (int)registryKey.GetValue(LEFT_NAME, rectangle.Left);
        rectangle.Y = (int)registryKey.GetValue(TOP_NAME, rectangle.Top);
        rectangle.Width = (int)registryKey.GetValue(WIDTH_NAME, rectangle.Width);
        rectangle.Height = (int)registryKey.GetValue(HEIGTH_NAME, rectangle.Height);
        // The whole rectangle is tested for visibility on the primary screen.
        Rectangle aux = new Rectangle(rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
        aux.Intersect(Screen.PrimaryScreen.Bounds);
        if (aux.Width < 10 || aux.Height == 0)
          rectangle.Location = new Point(0, 0);
        registryKey.Close();
      }
    }

    /// <summary>
    /// Removes everything from "Command" on and lower-cases the first letter, e.g.
    /// "CopyTableCommand" gives "copyTable"; the type name must contain "Command" and have at least
    /// one character before it.
    /// </summary>
    public static string GetCommandName(object cmd)
    {
      string name = cmd.GetType().Name;
      name = name.Substring(0, name.IndexOf("Command"));
      name = Char.ToLower(name[0], CultureInfo.InvariantCulture) + name.Substring(1);
      return name;
    }

    /// <summary>
    /// Finds the property by name through TypeDescriptor and does nothing when the object is null
    /// or has no DesignTimeVisible property.
    /// </summary>
    public static void SetDesignTimeVisible(object obj, bool visible)
    {
      if (obj != null)
      {
        PropertyDescriptor prop = TypeDescriptor.GetProperties(obj.GetType()).Find("DesignTimeVisible", false);
        if (prop != null)
          prop.SetValue(obj, visible);
      }
    }

    /// <summary>
    /// Numbering starts at 1, so the bare name is never returned: "table" gives "table1", or
    /// "table2" if "table1" is already in the container.
    /// </summary>
    public static string GenerateUniqueName(string name, IDesignerHost designerHost)
    {
      string reserved;
      ComponentCollection list = designerHost.Container.Components;

      int count = 1;
      reserved = name + count;
      while (list[reserved] != null)
      {
        count++;
        reserved = name + count;
      }
      return reserved;
    }

    /// <summary>
    /// Uses the bitmap of the registered toolbox item when there is one; otherwise it falls back to
    /// a None.bmp resource in the calling assembly with white made transparent, or null when that
    /// is missing too.
    /// </summary>
    public static Bitmap GetToolboxBitmap(Type type)
    {
      ToolboxItem titem = null;
      if (type != null)
        titem = ToolboxService.GetToolboxItem(type);
      if (titem != null)
        return titem.Bitmap;
      Assembly assembly = Assembly.GetCallingAssembly();
      string assenblyName = assembly.FullName.Substring(0, assembly.FullName.IndexOf(","));
      Stream stream = assembly.GetManifestResourceStream(assenblyName + ".None.bmp");
      if (stream != null)
      {
        Bitmap bmp = new Bitmap(stream);
        bmp.MakeTransparent(Color.White);
        return bmp;
      }
      return null;
    }

    /// <summary>
    /// Climbs nested containers to their owners, swaps an unsited DataTable for its DataSet, and
    /// then asks the designer host for its root component.
    /// </summary>
    public static IComponent GetRootComponent(IComponent component)
    {
      for (; component != null && component.Site != null && component.Site.Container is INestedContainer; )
        component = (component.Site.Container as INestedContainer).Owner;
      if (component != null && component.Site == null)
      {
        DataTable table = component as DataTable;
        if (table != null && table.DataSet != null)
          component = table.DataSet;
      }
      if (component != null && component.Site != null)
      {
        ComE.IDesignerHost host = component.Site.GetService(typeof(ComE.IDesignerHost)) as ComE.IDesignerHost;
        if (host == null || host.RootComponent == null)
        {
          // Without a host root, the first component in the container is taken as the root only if
          // it is a ContainerControl or has the web page type name.
          if (component.Site.Container.Components.Count == 0)
            return null;
          IComponent owner = component.Site.Container.Components[0];
          if (owner is ContainerControl || owner.GetType().FullName == "System.Web.UI.Page")
            return owner;
        }
        else
          return host.RootComponent;
      }
      return null;
    }

    /// <summary>
    /// After each clash the counter goes up and the scan restarts from the first mapping, so every
    /// mapping is checked against the new name; with "Col" and "Col1" already present, "Col" gives
    /// "Col2". The comparison is ordinal and case-sensitive.
    /// </summary>
    public static string GetUniqueSourceColumnName(ITableMapping tableMapping, string name, bool source)
    {
      string reserved = name;
      int count = 0;
      for (int i = 0; i < tableMapping.ColumnMappings.Count; i++)
      {
        IColumnMapping mapping = (IColumnMapping)((IList)tableMapping.ColumnMappings)[i];
        string colName = source ? mapping.SourceColumn : mapping.DataSetColumn;
        if (colName == reserved)
        {
          reserved = name + (++count);
          i = -1;
        }
      }
      return reserved;
    }

    /// <summary>
    /// Same restart scan as GetUniqueSourceColumnName, but over the table's column names.
    /// </summary>
    public static string MakeUniqueColumnName(DataTable dataTable, string name)
    {
      int count = 0;
      string reserved = name;
      for (int i = 0; i < dataTable.Columns.Count; i++)
      {
        if (reserved == dataTable.Columns[i].ColumnName)
        {
          reserved = name + (++count);
          i = -1;
        }
      }
      return reserved;
    }

    /// <summary>
    /// With start true the bare name is tried first; with false numbering starts at 1. The scan
    /// restarts after each clash and reads Site.Name, so every component in the container must be
    /// sited.
    /// </summary>
    public static string GetUniqueComponentName(IDesignerHost designerHost, string name, bool start)
    {
      if (designerHost == null)
        throw new ArgumentNullException("designerHost");
      int count = start ? 0 : 1;
      for (int i = 0; i < designerHost.Container.Components.Count; i++)
        if ((name + (count == 0 ? string.Empty : count.ToString())) == designerHost.Container.Components[i].Site.Name)
        {
          count++;
          i = -1;
        }
      return name + (count == 0 ? string.Empty : count.ToString());
    }

    /// <summary>
    /// Clears the table's own constraints, then removes relations where it is the parent and
    /// foreign keys in any table that point to it.
    /// </summary>
    public static void RemoveTableRelations(DataTable dataTable)
    {
      dataTable.Constraints.Clear();
      if (dataTable.DataSet == null)
        return;
      DataSet ds = dataTable.DataSet;
      for (int i = 0; i < ds.Relations.Count; i++)
        if (ds.Relations[i].ParentTable == dataTable)
        {
          ds.Relations.RemoveAt(i);
          // Steps back after RemoveAt so the relation that moved into slot i is still checked.
          i--;
        }
      for (int i = 0; i < ds.Tables.Count; i++)
        for (int j = 0; j < ds.Tables[i].Constraints.Count; j++)
          if (ds.Tables[i].Constraints[j] is ForeignKeyConstraint &&
            ((ForeignKeyConstraint)ds.Tables[i].Constraints[j]).RelatedTable == dataTable)
            ds.Tables[i].Constraints.RemoveAt(j--);
    }

    /// <summary>
    /// Unlike GetIdeKind, the executable name match here is exact and case-sensitive, and the
    /// version comes from prefixes of the product version string.
    /// </summary>
    public static ToolsState GetIdeVersion()
    {
      string filename = Process.GetCurrentProcess().MainModule.FileName;
      filename = Path.GetFileName(filename);
      if (filename != "devenv.exe")
        return ToolsState.Unknown;

      FileVersionInfo info = Process.GetCurrentProcess().MainModule.FileVersionInfo;
      if (info.ProductVersion.StartsWith("9.0"))
        return ToolsState.VS2008;
      else if (info.ProductVersion.StartsWith("8.0"))
        return ToolsState.VS2005;
      else if (info.ProductVersion.StartsWith("7.10"))
        return ToolsState.VS2003;
      else if (info.ProductVersion.StartsWith("7.00"))
        return ToolsState.VS2002;
      return ToolsState.Unknown;
    }

    /// <summary>
    /// Loads the named assembly at run time and reads the bitmap from it with white made
    /// transparent; returns null when the resource is absent.
    /// </summary>
    public static Bitmap LoadDesignBitmap(string name)
    {
      Assembly assembly = Assembly.Load("Devart.Data.MySql.Design");
      string assenblyName = assembly.FullName.Substring(0, assembly.FullName.IndexOf(","));
      Stream stream = assembly.GetManifestResourceStream(assenblyName + "." + name);
      if (stream != null)
      {
        Bitmap bmp = new Bitmap(stream);
        bmp.MakeTransparent(Color.White);
        return bmp;
      }
      return null;
    }

    /// <summary>
    /// Same as LoadDesignBitmap but for an assembly the caller has already loaded.
    /// </summary>
    public static Bitmap LoadAssemblyBitmap(Assembly assembly, string name)
    {
      string assenblyName = assembly.FullName.Substring(0, assembly.FullName.IndexOf(","));
      Stream stream = assembly.GetManifestResourceStream(assenblyName + "." + name);
      if (stream != null)
      {
        Bitmap bmp = new Bitmap(stream);
        bmp.MakeTransparent(Color.White);
        return bmp;
      }
      return null;
    }

    /// <summary>
    /// Inherited attributes are ignored, so only an attribute declared on the component's own type
    /// counts.
    /// </summary>
    public static bool IsGeneratedCode(IComponent comp)
    {
      object[] attributes = comp.GetType().GetCustomAttributes(
          typeof(GeneratedCodeAttribute), false);

      return (attributes != null) && (attributes.Length > 0);
    }

    /// <summary>
    /// Each character not allowed at its position is replaced rather than removed, so the length
    /// stays the same: "1a-b" gives "_a_b". The first character must be a letter and later ones a
    /// letter or digit.
    /// </summary>
    public static string SanitizeIdentifier(string dirtyIdentifier)
    {
      char[] chars = dirtyIdentifier.ToCharArray();

      for (int i = 0; i < chars.Length; i++)
      {
        if (((i == 0 && !Char.IsLetter(chars[i])) || (i != 0 && !(Char.IsLetterOrDigit(chars[i]))))) chars[i] = '_';
      }

      return new string(chars);
    }

    /// <summary>
    /// Compares object references with ==, so an equal but separate instance is not a match.
    /// </summary>
    public static bool ContainsReference(IEnumerable items, object item)
    {
      foreach (object it in items)
        if (it == item)
          return true;
      return false;
    }

    /// <summary>
    /// Cache for ReadRegistryKeyPath; an empty value means the resource still has to be read.
    /// </summary>
    private static string regKey = string.Empty;
    /// <summary>
    /// Cache for GetIdeKind; Unknown means the process has not been recognized yet.
    /// </summary>
    private static IdeKind environment = IdeKind.Unknown;
  }
}
