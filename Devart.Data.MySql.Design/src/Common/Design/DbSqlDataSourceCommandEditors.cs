using System.Data.Common;

namespace Devart.Common.Design
{
  /// <summary>
  /// Edits the text of a DbSqlDataSource command (SelectQuery and the others): the dialog's type,
  /// parameters and text go back to the data source, and the text is the value.
  /// </summary>
  class DbSqlDataSourceCommandTextEditor : DbSqlDataSourceCommandEditor
  {
    protected override object GetValue()
    {
      DbCommand command = (DbCommand)((CommandEditorForm)this.form).Component;
      SetCommandType(DbSqlDataSourceDesigner.ToSqlDataSourceCommandType(command.CommandType));
      DbSqlDataSourceDesigner.GetDesigner(this.DataSource).CopyFromDbParameters(command.Parameters, GetParameters());
      // Last, so that a new select command refreshes the schema with its parameters in place.
      SetCommandText(command.CommandText);
      return command.CommandText;
    }
  }

  /// <summary>
  /// Edits the parameters of a DbSqlDataSource command in the same dialog; the value is the
  /// data source's parameter collection.
  /// </summary>
  class DbSqlDataSourceCommandParametersEditor : DbSqlDataSourceCommandTextEditor
  {
    protected override object GetValue()
    {
      base.GetValue();
      return GetParameters();
    }
  }
}
