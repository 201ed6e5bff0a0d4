// Stand-in for the MySQL data provider runtime's data-bound table as the design-time code uses it:
// paging by StartRecord/MaxRecords, Update of cached changes, columns read from the select
// command's schema, a Clone that keeps its commands, Active deferred to EndInit, and the
// attributes that join the table to its designer, editors and serializer.
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;

namespace Devart.Common
{
  public partial class DbDataTable
  {
    private int startRecord;
    private bool initializing;
    private bool activeAtEndInit;

    [Browsable(false), DefaultValue(true)]
    public bool DesignTimeVisible { get; set; } = true;

    // Moving the window of an open table reads that page.
    [DefaultValue(0)]
    public int StartRecord
    {
      get { return startRecord; }
      set
      {
        startRecord = value;
        if (Active)
        {
          Clear();
          Open();
        }
      }
    }

    [DefaultValue(0)]
    public int MaxRecords { get; set; }

    [Editor("Devart.Data.MySql.Design.MySqlDataTableKeyFieldsEditor, Devart.Data.MySql.Design", typeof(UITypeEditor))]
    [DefaultValue(null)]
    public string UpdatingKeyFields { get; set; }

    [Editor("Devart.Data.MySql.Design.MySqlDataTableUpdatingFieldsEditor, Devart.Data.MySql.Design", typeof(UITypeEditor))]
    [DefaultValue(null)]
    public string UpdatingFields { get; set; }

    [Editor("Devart.Data.MySql.Design.MySqlDataTableReturningFieldsEditor, Devart.Data.MySql.Design", typeof(UITypeEditor))]
    [DefaultValue(null)]
    public string RefreshingFields { get; set; }

    public override void BeginInit()
    {
      base.BeginInit();
      initializing = true;
    }

    public override void EndInit()
    {
      base.EndInit();
      initializing = false;
      if (activeAtEndInit)
      {
        activeAtEndInit = false;
        Open();
      }
    }

    // Writes the rows added, changed or deleted since they were read.
    public int Update()
    {
      var adapter = new DbDataAdapter { InsertCommand = Prepare(InsertCommand), UpdateCommand = Prepare(UpdateCommand), DeleteCommand = Prepare(DeleteCommand) };
      adapter.TableMappings.Add(Mapping());
      return adapter.Update(this);
    }

    protected void CreateColumns()
    {
      var adapter = new DbDataAdapter { SelectCommand = Prepare(SelectCommand) };
      adapter.TableMappings.Add(Mapping());
      adapter.FillSchema(this, SchemaType.Mapped);
    }

    protected bool ShouldSerializeColumns()
    {
      return Columns.Count > 0;
    }

    public override DataTable Clone()
    {
      var clone = (DbDataTable)base.Clone();
      clone.Connection = Connection;
      clone.SelectCommand = CloneCommand(SelectCommand);
      clone.InsertCommand = CloneCommand(InsertCommand);
      clone.UpdateCommand = CloneCommand(UpdateCommand);
      clone.DeleteCommand = CloneCommand(DeleteCommand);
      clone.CachedUpdates = CachedUpdates;
      clone.MaxRecords = MaxRecords;
      clone.startRecord = startRecord;
      clone.UpdatingKeyFields = UpdatingKeyFields;
      clone.UpdatingFields = UpdatingFields;
      clone.RefreshingFields = RefreshingFields;
      var mapping = Mapping();
      clone.tableMapping.SourceTable = mapping.SourceTable;
      clone.tableMapping.DataSetTable = mapping.DataSetTable;
      foreach (DataColumnMapping column in mapping.ColumnMappings)
        clone.tableMapping.ColumnMappings.Add(column.SourceColumn, column.DataSetColumn);
      return clone;
    }

    private DbCommand CloneCommand(DbCommand command)
    {
      var copy = command as ICloneable;
      return copy == null ? command : (DbCommand)copy.Clone();
    }

    private DataTableMapping Mapping()
    {
      var mapping = (DataTableMapping)((ICloneable)TableMapping).Clone();
      mapping.SourceTable = string.IsNullOrEmpty(mapping.SourceTable) ? "Table" : mapping.SourceTable;
      mapping.DataSetTable = TableName;
      return mapping;
    }
  }
}

namespace Devart.Data.MySql
{
  [Designer("Devart.Data.MySql.Design.MySqlDataTableDesigner, Devart.Data.MySql.Design")]
  [DesignerSerializer("Devart.Data.MySql.Design.MySqlDataTableSerializer, Devart.Data.MySql.Design", Devart.Common.GlobalComponentsCache.CodeDomSerializer)]
  [DesignTimeVisible(true), ToolboxItem(true)]
  public partial class MySqlDataTable
  {
  }
}
