/*
 * Ties the data set serializer to MySQL by naming MySqlDataSet as the serialized type and
 * MySqlDataTable as the table type.
 */
using System;
using System.CodeDom;
using System.ComponentModel.Design.Serialization;

using Devart.Common.Design;

namespace Devart.Data.MySql.Design {

public class MySqlDataSetSerializer : DbDataSetSerializer {
    protected override Type GetSerializedType() {
      return typeof(MySqlDataSet);
    }

    protected override Type GetTableType() {
      return typeof(MySqlDataTable);
    }
  }

}
