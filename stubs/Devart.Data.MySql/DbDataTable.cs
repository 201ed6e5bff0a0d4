// Stand-in for the MySQL data provider runtime's data-bound table: Open fills it through
// SelectCommand on the table's Connection; with CachedUpdates off every row added, changed or
// deleted is written at once through Insert/Update/DeleteCommand, and a failed write undoes it.
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  public partial class DbDataTable : DataTable, INamedComponent
  {
    private readonly DataTableMapping tableMapping = new DataTableMapping();
    private object owner;
    private bool active;
    private bool filling;
    private bool written;

    public DbConnection Connection { get; set; }

    public DbCommand SelectCommand { get; set; }

    public DbCommand InsertCommand { get; set; }

    public DbCommand UpdateCommand { get; set; }

    public DbCommand DeleteCommand { get; set; }

    public bool CachedUpdates { get; set; } = true;

    [Editor("Devart.Common.Design.DbDataTableMappingEditor, Devart.Data.MySql.Design", typeof(System.Drawing.Design.UITypeEditor))]
    public DataTableMapping TableMapping { get { return tableMapping; } }

    public object Owner
    {
      get { return owner; }
      set
      {
        owner = value;
        GlobalComponentsCache.Register(this);
      }
    }

    string INamedComponent.Name
    {
      get { return DataSet is DbDataSet ? ((DbDataSet)DataSet).Name + "." + TableName : TableName; }
    }

    public bool Active
    {
      get { return active; }
      set
      {
        if (value == active)
          return;
        if (value && initializing)
          activeAtEndInit = true;
        else if (value)
          Open();
        else
          Close();
      }
    }

    public void Open()
    {
      var adapter = new DbDataAdapter { SelectCommand = Prepare(SelectCommand) };
      adapter.TableMappings.Add(Mapping());
      filling = true;
      try
      {
        adapter.Fill(StartRecord, MaxRecords, this);
      }
      finally
      {
        filling = false;
      }
      active = true;
    }

    public void Close()
    {
      Clear();
      active = false;
    }

    protected override void OnRowChanging(DataRowChangeEventArgs e)
    {
      base.OnRowChanging(e);
      if (e.Action == DataRowAction.Add)
        Write(InsertCommand, e.Row);
      else if (e.Action == DataRowAction.Change)
        Write(UpdateCommand, e.Row);
    }

    protected override void OnRowDeleting(DataRowChangeEventArgs e)
    {
      base.OnRowDeleting(e);
      if (e.Row.RowState != DataRowState.Added)
        Write(DeleteCommand, e.Row);
    }

    protected override void OnRowChanged(DataRowChangeEventArgs e)
    {
      base.OnRowChanged(e);
      Accept(e.Row);
    }

    protected override void OnRowDeleted(DataRowChangeEventArgs e)
    {
      base.OnRowDeleted(e);
      Accept(e.Row);
    }

    private void Accept(DataRow row)
    {
      if (!written)
        return;
      written = false;
      row.AcceptChanges();
    }

    // Runs while the row still holds the change as its proposed values, so a failure leaves the
    // row as it was and the exception comes out of EndEdit, Rows.Add or Delete.
    private void Write(DbCommand command, DataRow row)
    {
      if (CachedUpdates || filling || command == null)
        return;
      foreach (DbParameter parameter in Prepare(command).Parameters)
      {
        if (string.IsNullOrEmpty(parameter.SourceColumn))
          continue;
        var version = parameter.SourceVersion;
        if (version == DataRowVersion.Current && row.HasVersion(DataRowVersion.Proposed))
          version = DataRowVersion.Proposed;
        var mapping = TableMapping.ColumnMappings.Contains(parameter.SourceColumn) ? TableMapping.ColumnMappings[parameter.SourceColumn] : null;
        var value = row[mapping != null ? mapping.DataSetColumn : parameter.SourceColumn, version];
        parameter.Value = parameter.SourceColumnNullMapping ? (object)(Convert.IsDBNull(value) ? 1 : 0) : value;
      }
      var connection = command.Connection;
      bool open = connection.State != ConnectionState.Open;
      if (open)
        connection.Open();
      try
      {
        if (command.ExecuteNonQuery() == 0)
          throw new DBConcurrencyException("Concurrency violation: the command affected 0 of the expected 1 records.", null, new[] { row });
      }
      finally
      {
        if (open)
          connection.Close();
      }
      written = true;
    }

    private DbCommand Prepare(DbCommand command)
    {
      if (command != null)
        command.Connection = Connection ?? command.Connection ?? (DataSet is DbDataSet ? ((DbDataSet)DataSet).Connection : null);
      return command;
    }
  }
}

namespace Devart.Data.MySql
{
  public partial class MySqlDataTable : Devart.Common.DbDataTable
  {
    public new MySqlConnection Connection
    {
      get { return (MySqlConnection)base.Connection; }
      set { base.Connection = value; }
    }
  }
}
