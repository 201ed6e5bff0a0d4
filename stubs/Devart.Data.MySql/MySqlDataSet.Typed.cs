// Stand-in for the MySQL data provider runtime: what a typed DataSet generated on MySqlDataSet and
// MySqlDataTable (001's MySqlDataSetGenerator) calls of them.
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Devart.Common
{
  public partial class DbDataSet
  {
    public DbDataSet()
    {
    }

    protected DbDataSet(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
  }

  public partial class DbDataTableCollection
  {
    public event CollectionChangeEventHandler CollectionChanged
    {
      add { tables.CollectionChanged += value; }
      remove { tables.CollectionChanged -= value; }
    }
  }

  public partial class DbDataTable
  {
    public DbDataTable()
    {
    }

    public DbDataTable(string tableName) : base(tableName)
    {
    }

    protected DbDataTable(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
  }
}

namespace Devart.Data.MySql
{
  public partial class MySqlDataSet
  {
    public MySqlDataSet()
    {
    }

    protected MySqlDataSet(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
  }

  public partial class MySqlDataTable
  {
    public MySqlDataTable()
    {
    }

    public MySqlDataTable(string tableName) : base(tableName)
    {
    }

    protected MySqlDataTable(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }
  }
}
