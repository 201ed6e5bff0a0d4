// Stand-in for the database tools' interop (Devart.DbForge): the shapes the design-time code calls.
// The tools are not installed here: no tool window is found and no host serves the service.
using System;
using System.Data;

namespace Devart.DbForge
{
  public static class ServiceManager
  {
    public static ToolWindows Windows { get; } = new ToolWindows();
  }

  public class ToolWindows
  {
    public IToolWindow FindToolWindow(Guid id)
    {
      return null;
    }
  }

  public interface IToolWindow
  {
  }

  public interface IWindow
  {
    void Activate();
  }

  public interface IDbToolsService
  {
    void CreateSqlEditor(out ISqlEditor editor);

    ConnectionInfo[] GetConnections();

    void ExecuteSql(ISqlSource source, bool execute);

    void DesignerClosing(string designerName);

    void FindInDatabaseExplorer(string connectionString, string objectType, string objectName);

    void EditSql(ISqlSource source, bool builder, out ISqlSourceNotifier notifier);

    void EditDatabaseObject(string connectionString, string objectTypes, string objectName);
  }

  public interface ISqlEditor
  {
    void SetConnection(string connectionString);

    IntPtr Handle { get; }
  }

  public interface ISqlSource
  {
    string DesignerName { get; }

    string Name { get; }

    string ConnectionString { get; }

    int ParameterCount { get; set; }

    string Sql { get; set; }

    void GetParameter(int index, out CommandParameterInfo info);

    void SetParameter(int index, CommandParameterInfo info);

    void Close();
  }

  public interface ISqlSourceNotifier
  {
    void OnSqlSourceChanged();

    void OnSqlSourceDeleted();

    void OnSqlSourceRenamed(string oldName);
  }

  public class ConnectionInfo
  {
    public string Name;
    public string ConnectionString;
  }

  public struct CommandParameterInfo
  {
    public string Name;
    public DbType DbType;
    public ParameterDirection Direction;
    public object Value;
  }
}
