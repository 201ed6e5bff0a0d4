/*
 * Serves data-source selects and, when Paging is Auto, also fills in the total row count from a
 * separate count command. ExecuteSelect stores the select arguments, then runs the base select.
 * During that select a subclass (for example from OnSelecting) reads the row window through
 * SelectArguments and registers a count command with SetRecordCountCommand. GetRecordCount then
 * runs that command once.
 */
namespace Devart.Common.Web
{
	using System;
  using System.Data;
  using System.Data.Common;
  using System.Web.UI.WebControls;
  using System.Web;
  using System.Collections;
  using System.Web.UI;

	public class DbSqlDataSourceView : SqlDataSourceView
	{
    public DataPagingMode Paging;
    private DbCommand recordCountCommand;
    private DataSourceSelectArguments selectArguments;

    protected DbSqlDataSourceView(DbSqlDataSource owner, string name, HttpContext context)
      : base(owner, name, context)
    {
    }

    protected override IEnumerable ExecuteSelect(DataSourceSelectArguments arguments)
    {
      // Mono's SqlDataSourceView refuses a row window whatever CanPage says, so for Auto paging it
      // gets the sort only and the window is read from SelectArguments.
      selectArguments = arguments;
      IEnumerable result = base.ExecuteSelect(Paging == DataPagingMode.Auto ? new DataSourceSelectArguments(arguments.SortExpression) : arguments);
      // The count is read only after the base select, because the count command is registered
      // during that select.
      if (Paging == DataPagingMode.Auto)
        arguments.TotalRowCount = GetRecordCount();
      return result;
    }

    private int GetRecordCount()
    {
      if (recordCountCommand == null)
        throw new InvalidOperationException("Record count command was not prepared.");
      // The connection is opened only if it was closed, and only then closed again, so a
      // connection the caller opened stays open.
      bool closeConnection = recordCountCommand.Connection.State == ConnectionState.Closed;
      if (closeConnection)
        recordCountCommand.Connection.Open();
      try
      {
        using (IDataReader reader = recordCountCommand.ExecuteReader())
        {
          if (reader.Read())
            return reader.GetInt32(0);
          else
            throw new InvalidOperationException("Record count command does not return a result set.");
        }
      }
      finally
      {
        if (closeConnection)
          recordCountCommand.Connection.Close();
        // The command is used once, so another select without a new command throws at the null
        // check.
        recordCountCommand = null;
      }
    }

    protected DataSourceSelectArguments SelectArguments
    {
      get { return selectArguments; }
    }

    protected void SetRecordCountCommand(DbCommand commmand)
    {
      this.recordCountCommand = commmand;
    }

    public override bool CanRetrieveTotalRowCount
    {
      get
      {
        // Any non-default Paging reports support even when the base view would not.
        if (Paging != default(DataPagingMode))
          return true;
        return base.CanRetrieveTotalRowCount;
      }
    }

    public override bool CanPage
    {
      get
      {
        if (Paging != default(DataPagingMode))
          return true;
        return base.CanPage; }
    }

    public override bool CanSort
    {
      get
      {
        if (Paging != default(DataPagingMode))
          return true;
        else
          return base.CanSort;
      }
    }

  }
}
