// Stand-ins for the Reporting Services host APIs (Microsoft.ReportingServices.Interfaces,
// .DataExtensions, .Diagnostics and the report designer's .QueryDesigners), which no registry
// serves: the members the parts and the example call. ConnectionWrapper runs everything on the
// wrapped System.Data connection.
using System;
using System.Reflection;
using Microsoft.ReportingServices.DataProcessing;
using Data = System.Data;

namespace Microsoft.ReportingServices.Interfaces
{
  public interface IExtension
  {
    string LocalizedName { get; }

    void SetConfiguration(string configuration);
  }
}

namespace Microsoft.ReportingServices.Diagnostics
{
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class ExtensionLocalizedNameAttribute : Attribute
  {
    public ExtensionLocalizedNameAttribute(Type type, string propertyName)
    {
      LocalizedName = (string)type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Static).GetValue(null, null);
    }

    public string LocalizedName { get; private set; }
  }
}

namespace Microsoft.ReportingServices.DataProcessing
{
  public enum CommandType { Text = 1, StoredProcedure = 4, TableDirect = 512 }

  [Flags]
  public enum CommandBehavior { SingleResult = 1, SchemaOnly = 2 }

  public interface IDbConnection : IDisposable, Interfaces.IExtension
  {
    string ConnectionString { get; set; }

    void Open();

    void Close();

    IDbCommand CreateCommand();
  }

  public interface IDbConnectionExtension : IDbConnection
  {
    string Impersonate { set; }

    string UserName { set; }

    string Password { set; }

    bool IntegratedSecurity { get; set; }
  }

  public interface IDbCommand : IDisposable
  {
    string CommandText { get; set; }

    CommandType CommandType { get; set; }

    IDataParameterCollection Parameters { get; }

    IDataParameter CreateParameter();

    IDataReader ExecuteReader(CommandBehavior behavior);
  }

  public interface IDataParameter
  {
    string ParameterName { get; set; }

    object Value { get; set; }
  }

  public interface IDataParameterCollection
  {
    int Add(IDataParameter parameter);
  }

  public interface IDataReader : IDisposable
  {
    int FieldCount { get; }

    string GetName(int fieldIndex);

    Type GetFieldType(int fieldIndex);

    object GetValue(int fieldIndex);

    bool Read();
  }
}

namespace Microsoft.ReportingServices.DataExtensions
{
  public abstract class ConnectionWrapper : IDbConnection
  {
    protected ConnectionWrapper(Data.IDbConnection connection)
    {
      UnderlyingConnection = connection;
    }

    public Data.IDbConnection UnderlyingConnection { get; private set; }

    public abstract string LocalizedName { get; }

    public virtual void SetConfiguration(string configuration)
    {
    }

    public string ConnectionString
    {
      get { return UnderlyingConnection.ConnectionString; }
      set { UnderlyingConnection.ConnectionString = value; }
    }

    public void Open() { UnderlyingConnection.Open(); }

    public void Close() { UnderlyingConnection.Close(); }

    public void Dispose() { UnderlyingConnection.Dispose(); }

    public IDbCommand CreateCommand() { return new CommandWrapper(UnderlyingConnection.CreateCommand()); }

    private sealed class CommandWrapper : IDbCommand, IDataParameterCollection
    {
      private readonly Data.IDbCommand command;

      public CommandWrapper(Data.IDbCommand command) { this.command = command; }

      public string CommandText
      {
        get { return command.CommandText; }
        set { command.CommandText = value; }
      }

      public CommandType CommandType
      {
        get { return (CommandType)command.CommandType; }
        set { command.CommandType = (Data.CommandType)value; }
      }

      public IDataParameterCollection Parameters { get { return this; } }

      public IDataParameter CreateParameter() { return new ParameterWrapper(command.CreateParameter()); }

      public int Add(IDataParameter parameter) { return command.Parameters.Add(((ParameterWrapper)parameter).Parameter); }

      public IDataReader ExecuteReader(CommandBehavior behavior) { return new ReaderWrapper(command.ExecuteReader((Data.CommandBehavior)behavior)); }

      public void Dispose() { command.Dispose(); }
    }

    private sealed class ParameterWrapper : IDataParameter
    {
      public ParameterWrapper(Data.IDataParameter parameter) { Parameter = parameter; }

      public Data.IDataParameter Parameter { get; private set; }

      public string ParameterName
      {
        get { return Parameter.ParameterName; }
        set { Parameter.ParameterName = value; }
      }

      public object Value
      {
        get { return Parameter.Value; }
        set { Parameter.Value = value; }
      }
    }

    private sealed class ReaderWrapper : IDataReader
    {
      private readonly Data.IDataReader reader;

      public ReaderWrapper(Data.IDataReader reader) { this.reader = reader; }

      public int FieldCount { get { return reader.FieldCount; } }

      public string GetName(int fieldIndex) { return reader.GetName(fieldIndex); }

      public Type GetFieldType(int fieldIndex) { return reader.GetFieldType(fieldIndex); }

      public object GetValue(int fieldIndex) { return reader.GetValue(fieldIndex); }

      public bool Read() { return reader.Read(); }

      public void Dispose() { reader.Dispose(); }
    }
  }
}

namespace Microsoft.ReportingServices.QueryDesigners
{
  // The report designer's query designer; its designer windows are not rebuilt here: each
  // Init* method records which designer it would have opened.
  public class VDTQueryDesigner
  {
    protected IDbCommand m_command;

    public IDbCommand Command
    {
      get { return m_command; }
      set { m_command = value; }
    }

    public string OpenedDesigner { get; private set; }

    public virtual bool InitializeQueryDesigner()
    {
      return InitQueryDesigner();
    }

    public bool InitializeStoredProcQueryDesigner()
    {
      OpenedDesigner = "stored procedure";
      return true;
    }

    public bool InitQueryDesigner()
    {
      OpenedDesigner = "graphical";
      return true;
    }
  }
}
