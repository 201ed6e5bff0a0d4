// Stand-in for the MySQL data provider runtime's data set: a DataSet with a Name and an Owner,
// whose Tables hands out the data-bound tables.
using System.Collections;
using System.ComponentModel;
using System.Data;

namespace Devart.Common
{
  public partial class DbDataSet : DataSet, INamedComponent
  {
    private DbDataTableCollection tables;
    private object owner;

    public string Name { get; set; }

    public object Owner
    {
      get { return owner; }
      set
      {
        owner = value;
        GlobalComponentsCache.Register(this);
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Editor("Devart.Common.Design.DbDataSetTablesEditor, Devart.Data.MySql.Design", typeof(System.Drawing.Design.UITypeEditor))]
    public new DbDataTableCollection Tables
    {
      get { return tables ?? (tables = new DbDataTableCollection(base.Tables)); }
    }
  }

  public partial class DbDataTableCollection : IEnumerable
  {
    private readonly DataTableCollection tables;

    internal DbDataTableCollection(DataTableCollection tables)
    {
      this.tables = tables;
    }

    public int Count { get { return tables.Count; } }

    public DbDataTable this[int index] { get { return tables[index] as DbDataTable; } }

    public DbDataTable this[string name] { get { return tables[name] as DbDataTable; } }

    public void Add(DataTable table)
    {
      tables.Add(table);
    }

    public IEnumerator GetEnumerator()
    {
      return tables.GetEnumerator();
    }
  }
}

namespace Devart.Data.MySql
{
  public partial class MySqlDataSet : Devart.Common.DbDataSet
  {
  }
}
