namespace Devart.Data.MySql.Web
{
	using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Drawing.Design;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
  using Devart.Common;
  using Devart.Common.Web;

  /// <summary>
  /// Represents a MySQL data source control for data-bound controls.
  /// </summary>
  [Designer("Devart.Data.MySql.Design.MySqlDataSourceDesigner, Devart.Data.MySql.Design")]
  [Description("Connect to MySQL database")]
  [ToolboxBitmap(typeof(MySqlDataSource))]
  public class MySqlDataSource : DbSqlDataSource
  {

    /// <summary>
    /// Represents a mysql data source view implementation.
    /// </summary>
    private class MySqlDataSourceView : DbSqlDataSourceView
    {
      public MySqlDataSourceView(DbSqlDataSource owner, string name, HttpContext context) :
        base(owner, name, context)
      {
      }

      /// <summary>
      /// For Auto paging, this rewrites the select so that the server applies sorting and the row
      /// window before the base class runs the command.
      /// </summary>
      protected override void OnSelecting(SqlDataSourceSelectingEventArgs e)
      {
        if (Paging == DataPagingMode.Auto)
        {
          if (SelectCommandType == SqlDataSourceCommandType.Text)
          {
            // FOUND_ROWS() reports on the previous SQL_CALC_FOUND_ROWS select on the same
            // connection. For that reason it is bound to the select's own connection and run right
            // after it.
            SetRecordCountCommand(new MySqlCommand("select found_rows()", (MySqlConnection)e.Command.Connection));

            // The user's text is parsed so that ORDER BY, LIMIT and select options can be replaced
            // structurally rather than by string concatenation.
            MySqlSelectStatement statement = MySqlSelectStatement.Parse(e.Command.CommandText,
              ParserBehavior.DoForceQuery | ParserBehavior.CalculateOutput);

            // A sort request replaces any ORDER BY in the original text. With no sort expression,
            // the original order is kept.
            if (!string.IsNullOrEmpty(e.Arguments.SortExpression))
            {
              statement.OrderBy.Clear();
              // Every name in the sort expression is quoted, so the client-supplied string reaches
              // the SQL only as identifiers.
              statement.OrderBy.Add(QuoteSortExpression(e.Arguments.SortExpression), false);
            }

            // LIMIT start, count taken from the requested page. For example, page 3 with 10 rows
            // per page gives start 20, count 10. A select without a page reads all rows.
            if (SelectArguments.MaximumRows > 0)
              statement.Limit = new MySqlSelectLimit(SelectArguments.StartRowIndex, SelectArguments.MaximumRows);
            // Makes the server count all matching rows despite LIMIT, for FOUND_ROWS() to return.
            statement.SelectOptions |= MySqlSelectOption.SqlCalcFoundRows;
            e.Command.CommandText = statement.ToString();
            MySqlDataAdapter.RetrieveAutoIncrementSeed = false;
          }
          else
            throw new NotSupportedException("Automatic server-side paging and sorting supported only for SqlDataSourceCommandType.Text.");
        }
        base.OnSelecting(e);
      }

      /// <summary>
      /// Quotes each column of a comma-separated sort list and keeps an ASC/DESC suffix. For
      /// example, "Name desc, t.Id" becomes "`Name` DESC, `t`.`Id`". An empty item, as in a
      /// trailing comma, throws.
      /// </summary>
      private static string QuoteSortExpression(string sortExpression)
      {
        string[] items = sortExpression.Split(',');
        for (int i = 0; i < items.Length; i++)
        {
          string item = items[i].Trim();
          string direction = string.Empty;
          if (item.EndsWith(" DESC", StringComparison.OrdinalIgnoreCase))
          {
            direction = " DESC";
            // 5 is the length of " DESC". The leading space keeps a column that merely ends in
            // "desc" from being cut.
            item = item.Substring(0, item.Length - 5).Trim();
          }
          else if (item.EndsWith(" ASC", StringComparison.OrdinalIgnoreCase))
          {
            direction = " ASC";
            item = item.Substring(0, item.Length - 4).Trim();
          }
          if (item.Length == 0)
            throw new ArgumentException("Invalid sort expression.");
          // Each dotted part (table, column) is quoted separately.
          string[] parts = item.Split('.');
          for (int j = 0; j < parts.Length; j++)
            parts[j] = QuoteIdentifier(parts[j].Trim());
          items[i] = string.Join(".", parts) + direction;
        }
        return string.Join(", ", items);
      }

      private static string QuoteIdentifier(string name)
      {
        // Accepts bare, [bracketed] or `backticked` names and re-quotes them in backticks.
        // Doubling inner backticks keeps the name from closing the quote: "`a``b`" is unescaped to
        // a`b and re-escaped to "`a``b`".
        if (name.Length >= 2 && name[0] == '[' && name[name.Length - 1] == ']')
          name = name.Substring(1, name.Length - 2);
        else if (name.Length >= 2 && name[0] == '`' && name[name.Length - 1] == '`')
          name = name.Substring(1, name.Length - 2).Replace("``", "`");
        return "`" + name.Replace("`", "``") + "`";
      }
    }

    /// <summary>
    /// Initializes a new instance of the MySqlDataSource class.
    /// </summary>
    public MySqlDataSource()
    {
      // Matches the DefaultValue on ProviderName, so the designer does not persist it.
      this.ProviderName = "Devart.Data.MySql";
    }

    /// <summary>
    /// Initializes a new instance of the MySqlDataSource class.
    /// </summary>
    /// <param name="connectionString">The connection string that the System.Web.UI.WebControls.SqlDataSource uses to connect to the underlying data.</param>
    /// <param name="selectCommand">The SQL string that the System.Web.UI.WebControls.SqlDataSource uses to retrieve data from the underlying database.</param>
    public MySqlDataSource(string connectionString, string selectCommand) :
      base(connectionString, selectCommand)
    {
      this.ProviderName = "Devart.Data.MySql";
    }

    /// <summary>
    /// Initializes a new instance of the MySqlDataSource class.
    /// </summary>
    /// <param name="providerName">The name of the provider that the System.Web.UI.WebControls.SqlDataSource uses to connect to the underlying data.</param>
    /// <param name="connectionString">The connection string that the System.Web.UI.WebControls.SqlDataSource uses to connect to the underlying data.</param>
    /// <param name="selectCommand">The SQL string that the System.Web.UI.WebControls.SqlDataSource uses to retrieve data from the underlying database.</param>
    public MySqlDataSource(string providerName, string connectionString, string selectCommand) :
      base(providerName, connectionString, selectCommand)
    {
    }

    [Bindable(false), Browsable(true), Category("Data"), PersistenceMode(PersistenceMode.Attribute), DefaultValue("Devart.Data.MySql")]
    public override string ProviderName
    {
      get { return base.ProviderName; }
      set { base.ProviderName = value; }
    }

    #region Commands

    /// <summary>
    /// Gets or sets the string that lists the tables the cache dependency of the DbSqlDataSource control is built on.
    /// </summary>
    [DefaultValue(""), Editor("Devart.Data.MySql.Design.MySqlDataSourceSqlCacheDependencyEditor, Devart.Data.MySql.Design", typeof(UITypeEditor))]
    public override string SqlCacheDependency
    {
      get { return base.SqlCacheDependency; }
      set { base.SqlCacheDependency = value; }
    }


    /// <summary>
    /// Gets or sets the SQL string that the DbSqlDataSource control uses to retrieve data from the underlying database.
    /// </summary>
    /// <returns>
    /// The SQL string that the <see cref="SqlDataSource"/> control uses to retrieve data from the underlying database. The default is an empty string.
    /// </returns>
    [DefaultValue(""), Editor("Devart.Common.Design.DbSqlDataSourceCommandTextEditor, Devart.Data.MySql.Design", typeof(UITypeEditor))]
    public string SelectCommand
    {
      get { return base.SelectCommand; }
      set { base.SelectCommand = value; }
    }

    /// <summary>
    /// Gets or sets the SQL string that the DbSqlDataSource control uses to update existing rows in the underlying database.
    /// </summary>
    /// <returns>
    /// The SQL string that the <see cref="SqlDataSource"/> control uses to update rows in the underlying database. The default is an empty string.
    /// </returns>
    [DefaultValue(""), Editor("Devart.Common.Design.DbSqlDataSourceCommandTextEditor, Devart.Data.MySql.Design", typeof(UITypeEditor))]
    public string UpdateCommand
    {
      get { return base.UpdateCommand; }
      set { base.UpdateCommand = value; }
    }

    /// <summary>
    /// Gets or sets the SQL string that the DbSqlDataSource control uses to insert new data records into the underlying database.
    /// </summary>
    /// <returns>
    /// The SQL string that the <see cref="SqlDataSource"/> control uses to insert rows in the underlying database. The default is an empty string.
    /// </returns>
    [DefaultValue(""), Editor("Devart.Common.Design.DbSqlDataSourceCommandTextEditor, Devart.Data.MySql.Design", typeof(UITypeEditor))]
    public string InsertCommand
    {
      get { return base.InsertCommand; }
      set { base.InsertCommand = value; }
    }

    /// <summary>
    /// Gets or sets the SQL string that the DbSqlDataSource control uses to delete data in the underlying database.
    /// </summary>
    /// <returns>
    /// The SQL string that the <see cref="SqlDataSource"/> control uses to delete rows from the underlying database. The default is an empty string.
    /// </returns>
    [DefaultValue(""), Editor("Devart.Common.Design.DbSqlDataSourceCommandTextEditor, Devart.Data.MySql.Design", typeof(UITypeEditor))]
    public string DeleteCommand
    {
      get { return base.DeleteCommand; }
      set { base.DeleteCommand = value; }
    }

    #endregion

    #region Parameters

    /// <summary>
    /// Get the collection that contains the command parameters for the DbSqlDataSource control's Select method.
    /// </summary>
    /// <returns>
    /// A <see cref="ParameterCollection"/> containing the parameters in use by the <see cref="SqlDataSource"/> when executing its Select method through the <see cref="SqlDataSourceView"/> class.
    /// </returns>
    [MergableProperty(false), Editor("Devart.Common.Design.DbSqlDataSourceCommandParametersEditor, Devart.Data.MySql.Design", typeof(UITypeEditor)), PersistenceMode(PersistenceMode.InnerProperty)]
    public ParameterCollection SelectParameters
    {
      get { return base.SelectParameters; }
    }

    /// <summary>
    /// Determines whether select parameters should be serialized.
    /// </summary>
    /// <returns>true if the collection is not empty; otherwise false.</returns>
    private bool ShouldSerializeSelectParameters()
    {
      // Found by name through the ShouldSerialize convention. An empty collection is left out of
      // the page markup.
      return this.SelectParameters.Count > 0;
    }

    [MergableProperty(false), Editor("Devart.Common.Design.DbSqlDataSourceCommandParametersEditor, Devart.Data.MySql.Design", typeof(UITypeEditor)), PersistenceMode(PersistenceMode.InnerProperty)]
    public ParameterCollection UpdateParameters
    {
      get { return base.UpdateParameters; }
    }

    /// <summary>
    /// Determines whether update parameters should be serialized.
    /// </summary>
    /// <returns>true if the collection is not empty; otherwise false.</returns>
    /// <see cref="ShouldSerializeSelectParameters"/>
    private bool ShouldSerializeUpdateParameters()
    {
      return this.UpdateParameters.Count > 0;
    }

    [MergableProperty(false), Editor("Devart.Common.Design.DbSqlDataSourceCommandParametersEditor, Devart.Data.MySql.Design", typeof(UITypeEditor)), PersistenceMode(PersistenceMode.InnerProperty)]
    public ParameterCollection InsertParameters
    {
      get { return base.InsertParameters; }
    }

    /// <summary>
    /// Determines whether insert parameters should be serialized.
    /// </summary>
    /// <returns>true if the collection is not empty; otherwise false.</returns>
    /// <see cref="ShouldSerializeSelectParameters"/>
    private bool ShouldSerializeInsertParameters()
    {
      return this.InsertParameters.Count > 0;
    }

    [MergableProperty(false), Editor("Devart.Common.Design.DbSqlDataSourceCommandParametersEditor, Devart.Data.MySql.Design", typeof(UITypeEditor)), PersistenceMode(PersistenceMode.InnerProperty)]
    public ParameterCollection DeleteParameters
    {
      get { return base.DeleteParameters; }
    }

    /// <summary>
    /// Determines whether delete parameters should be serialized.
    /// </summary>
    /// <returns>true if the collection is not empty; otherwise false.</returns>
    /// <see cref="ShouldSerializeSelectParameters"/>
    private bool ShouldSerializeDeleteParameters()
    {
      return this.DeleteParameters.Count > 0;
    }

    #endregion

    /// <summary>
    /// Gets the connection string that the DbSqlDataSource control uses to connect to the underlying data.
    /// </summary>
    [Editor("Devart.Common.Design.DbSqlDataSourceConnectionStringEditor, Devart.Data.MySql.Design", typeof(UITypeEditor)), DefaultValue("")]
    public override string ConnectionString
    {
      get { return base.ConnectionString; }
      set { base.ConnectionString = value; }
    }

    /// <override cref="DbSqlDataSource.CreateDataSourceView"/> 
    protected override SqlDataSourceView CreateDataSourceView(string viewName)
    {
      // Every view is the MySQL subclass, so the Auto paging rewrite applies to all views.
      return new MySqlDataSourceView(this, viewName, this.Context);
    }

  }
}
