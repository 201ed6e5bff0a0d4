// Stand-in for the MySQL data provider runtime's data set as the design-time code uses it: a
// Connection its tables fall back on, a tables collection the designer serializer writes, and the
// attributes that join the data set to its designer, Tables editor and serializer.
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;

namespace Devart.Common
{
  public partial class DbDataSet
  {
    [DefaultValue(null)]
    public DbConnection Connection { get; set; }
  }

  public partial class DbDataTableCollection : ICollection
  {
    bool ICollection.IsSynchronized { get { return false; } }

    object ICollection.SyncRoot { get { return tables; } }

    void ICollection.CopyTo(Array array, int index)
    {
      ((ICollection)tables).CopyTo(array, index);
    }
  }
}

namespace Devart.Data.MySql
{
  [Designer("Devart.Data.MySql.Design.MySqlDataSetDesigner, Devart.Data.MySql.Design")]
  [DesignerSerializer("Devart.Data.MySql.Design.MySqlDataSetSerializer, Devart.Data.MySql.Design", Devart.Common.GlobalComponentsCache.CodeDomSerializer)]
  [ToolboxItem(true)]
  public partial class MySqlDataSet
  {
    [DefaultValue(null)]
    public new MySqlConnection Connection
    {
      get { return (MySqlConnection)base.Connection; }
      set { base.Connection = value; }
    }
  }
}
