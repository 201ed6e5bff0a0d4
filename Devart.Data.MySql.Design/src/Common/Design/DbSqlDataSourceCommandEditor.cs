/*
 * Serves as the base modal editor for the select, insert, update and delete commands of a
 * DbSqlDataSource. EditValue reads which statement is being edited from the property's display
 * name and stores it in _commandType. The protected helpers route every get and set to the
 * matching command text, command type or parameter collection on DataSource. CreateForm builds a
 * DbCommand from those values and hands it to the provider's command editor form. _commandType and
 * DataSource must both be set before any helper is used.
 */
using System;
using System.Globalization;
using System.Data;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;

using Devart.Common.Web;
using System.Web.UI.WebControls;
using System.Data.Common;

namespace Devart.Common.Design
{
  abstract class DbSqlDataSourceCommandEditor : ModalEditor
  {
    /// <summary>
    /// Format string for the NotSupportedException that the helpers raise when _commandType is not
    /// one of the four handled statements.
    /// </summary>
    private const string statementTypeNotSupported = "Statement type {0} not supported.";
    /// <summary>
    /// Holds the statement kind chosen in EditValue; until then it has the enum default, Select.
    /// </summary>
    private StatementType _commandType;

    /// <summary>
    /// Assigned in CreateForm and read by every helper, so the helpers can run only after
    /// CreateForm has stored the instance.
    /// </summary>
    protected DbSqlDataSource DataSource;

    /// <summary>
    /// DataSource is assigned first because GetCommandText, GetParameters and GetCommandType all
    /// read it. The command gets a new connection that carries the data source's connection string,
    /// then the current text and a copy of the parameters. Its command type is converted from the
    /// SqlDataSourceCommandType by ToCommandType.
    /// </summary>
    protected override Form CreateForm(object instance)
    {
      DataSource = (DbSqlDataSource)instance;
      DbSqlDataSourceDesigner dataSourceHelper = DbSqlDataSourceDesigner.GetDesigner(this.DataSource);
      DbConnection conn = dataSourceHelper.CreateConnection();
      conn.ConnectionString = this.DataSource.ConnectionString;
      DbCommand cmd = dataSourceHelper.CreateCommand();
      cmd.CommandText = GetCommandText();
      cmd.Connection = conn;
      dataSourceHelper.CopyToDbParameters(this.GetParameters(), cmd.Parameters);
      cmd.CommandType = DbSqlDataSourceDesigner.ToCommandType(GetCommandType());

      // Gives the command the data source's design-time site before the form receives it.
      cmd.Site = DataSource.Site;
      CommandEditorForm form = dataSourceHelper.CreateCommandEditor();
      form.InitializeForWebEnvironment();
      form.Component = cmd;

      return form;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      if (context == null)
      {
        throw new ArgumentNullException("context");
      }
      // Get command type from context.
      switch (context.PropertyDescriptor.DisplayName)
      {
        case "SelectParameters":
        case "SelectQuery":
          this._commandType = StatementType.Select;
          break;
        case "InsertParameters":
        case "InsertQuery":
          this._commandType = StatementType.Insert;
          break;
        case "UpdateParameters":
        case "UpdateQuery":
          this._commandType = StatementType.Update;
          break;
        case "DeleteParameters":
        case "DeleteQuery":
          this._commandType = StatementType.Delete;
          break;
        default:
          throw new InvalidOperationException("Invalid property name.");
      }

      // The base editor runs only after _commandType is set, because the helpers it may reach
      // dispatch on that field.
      return base.EditValue(context, provider, value);
    }

    #region Helper methods

    /// <summary>
    /// Returns the text of the command chosen by _commandType. Any value outside the four cases,
    /// such as StatementType.Batch, throws NotSupportedException.
    /// </summary>
    protected string GetCommandText()
    {
      switch (this._commandType)
      {
        case StatementType.Select:
          return this.DataSource.SelectCommand;
        case StatementType.Insert:
          return this.DataSource.InsertCommand;
        case StatementType.Update:
          return this.DataSource.UpdateCommand;
        case StatementType.Delete:
          return this.DataSource.DeleteCommand;
        default:
          throw new NotSupportedException(string.Format(
            CultureInfo.InvariantCulture, statementTypeNotSupported, this._commandType));
      }
    }

    /// <summary>
    /// Only a change to the select text asks the designer to refresh its schema. Insert, update and
    /// delete text is stored with no refresh.
    /// </summary>
    protected void SetCommandText(string command)
    {
      switch (this._commandType)
      {
        case StatementType.Select:
          this.DataSource.SelectCommand = command;
          DbSqlDataSourceDesigner.GetDesigner(this.DataSource).RefreshSchema(true);
          break;
        case StatementType.Insert:
          this.DataSource.InsertCommand = command;
          break;
        case StatementType.Update:
          this.DataSource.UpdateCommand = command;
          break;
        case StatementType.Delete:
          this.DataSource.DeleteCommand = command;
          break;
        default:
          throw new NotSupportedException(string.Format(
            CultureInfo.InvariantCulture, statementTypeNotSupported, this._commandType));
      }
    }

    /// <summary>
    /// The value returned here goes through DbSqlDataSourceDesigner.ToCommandType in CreateForm to
    /// become the DbCommand's CommandType.
    /// </summary>
    protected SqlDataSourceCommandType GetCommandType()
    {
      switch (this._commandType)
      {
        case StatementType.Select:
          return this.DataSource.SelectCommandType;
        case StatementType.Insert:
          return this.DataSource.InsertCommandType;
        case StatementType.Update:
          return this.DataSource.UpdateCommandType;
        case StatementType.Delete:
          return this.DataSource.DeleteCommandType;
        default:
          throw new NotSupportedException(string.Format(
            CultureInfo.InvariantCulture, statementTypeNotSupported, this._commandType));
      }
    }

    /// <summary>
    /// Writes the command type back to the property that matches _commandType. It uses the same
    /// mapping and the same exception as the other helpers.
    /// </summary>
    protected void SetCommandType(SqlDataSourceCommandType newCommandType)
    {
      switch (this._commandType)
      {
        case StatementType.Select:
          this.DataSource.SelectCommandType = newCommandType;
          break;
        case StatementType.Insert:
          this.DataSource.InsertCommandType = newCommandType;
          break;
        case StatementType.Update:
          this.DataSource.UpdateCommandType = newCommandType;
          break;
        case StatementType.Delete:
          this.DataSource.DeleteCommandType = newCommandType;
          break;
        default:
          throw new NotSupportedException(string.Format(
            CultureInfo.InvariantCulture, statementTypeNotSupported, this._commandType));
      }
    }

    /// <summary>
    /// CreateForm copies these parameters into the DbCommand through CopyToDbParameters. The case
    /// order differs from the other helpers, but each statement still maps to its own collection.
    /// </summary>
    protected ParameterCollection GetParameters()
    {
      switch (this._commandType)
      {
        case StatementType.Select:
          return this.DataSource.SelectParameters;
        case StatementType.Update:
          return this.DataSource.UpdateParameters;
        case StatementType.Insert:
          return this.DataSource.InsertParameters;
        case StatementType.Delete:
          return this.DataSource.DeleteParameters;
        default:
          throw new NotSupportedException(string.Format(
            CultureInfo.InvariantCulture, statementTypeNotSupported, this._commandType));
      }
    }

    #endregion
  }
}
