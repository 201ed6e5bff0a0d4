namespace Devart.Common.Web.Providers
{
  using System;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.Configuration.Provider;
  using System.Data;
  using System.Data.Common;
  using System.Globalization;
  using System.Web;

  /// <summary>
  /// Represents generic dynamic navigation provider for any ADO.NET data source. 
  /// </summary>
	public abstract class DbSiteMapProvider : StaticSiteMapProvider
  {

    private SiteMapNode rootNode;
    private DbConnection connection;
    private bool initialized;
    private string applicationName;

    /// <summary>
    /// Creates a connection object for a current ADO.NET data provider.
    /// </summary>
    /// <returns>A connection object for with its ConnectionString property not assigned.</returns>
    protected abstract DbConnection CreateConnection();

    /// <override cref="SiteMapProvider.Initialize"/>
    public override void Initialize(string name, NameValueCollection config)
    {
      // A second call returns here, so the name and config of the first call stay in force.
      if (IsInitialized)
        return;
      if (config == null)
        throw new ArgumentNullException("config");
      base.Initialize(name, config);
      applicationName = DbSiteMapProviderHelper.GetApplicationName(config);
      string connString = DbSiteMapProviderHelper.GetConnectionString(config);
      connection = CreateConnection();
      // The helper's result is assigned as the connection string exactly as returned.
      connection.ConnectionString = connString;
      DbSiteMapProviderHelper.ValidateExtraAttributes(config);
      this.initialized = true;
    }

    /// <override cref="SiteMapProvider.BuildSiteMap"/>
    public override SiteMapNode BuildSiteMap()
    {
      // Builds are serialized on this instance. Clear locks the same object, and since the lock is
      // reentrant, calling it from here does not block.
      lock (this)
      {
        if (!IsInitialized)
          throw new ProviderException("Provider was not initialized.");
        // The tree is built once and cached. It is rebuilt only after Clear sets rootNode back to
        // null.
        if (rootNode == null)
        {
          // Empties the base provider's node tables first, so AddNode does not meet nodes left
          // from an earlier build.
          Clear();
          if (connection.State == ConnectionState.Closed)
            connection.Open();

          DbCommand command = connection.CreateCommand();
          // The root is the row with no parent. Only the first such row is read.
          command.CommandText = string.Format(CultureInfo.InvariantCulture, 
            "select nodeid, url, name from aspnet_sitemap where lower(applicationname) = {0}appname and parentnodeid is null", ParameterSqlPrefix);
          command.Connection = connection;
          DbParameter applicationNameParameter = command.CreateParameter();
          applicationNameParameter.DbType = DbType.String;
          applicationNameParameter.Size = 0xff;
          applicationNameParameter.ParameterName = ParameterNamePrefix + "appname";
          // Both sides are lowercased, so the application name matches regardless of case.
          applicationNameParameter.Value = applicationName.ToLower(CultureInfo.CurrentCulture);
          command.Parameters.Add(applicationNameParameter);
          using (IDataReader dataReader = command.ExecuteReader())
          {
            if (dataReader.Read())
            {
              rootNode = new SiteMapNode(this, dataReader.GetInt32(0).ToString(CultureInfo.InvariantCulture),
                dataReader.GetString(1), dataReader.GetString(2));
              AddNode(rootNode);
            }
            else
            {
              dataReader.Close();
              connection.Close();
              return null;
            }
          }

          // This list works as a breadth-first queue. The loop below reads it by index while
          // appending children, so each level is visited after its parent. A row never joins the
          // queue unless its parent chain leads back to the root.
          List<SiteMapNode> parentNodes = new List<SiteMapNode>();
          parentNodes.Add(rootNode);

          DbCommand childCommand = connection.CreateCommand();
          childCommand.CommandText = string.Format(CultureInfo.InvariantCulture, "select nodeid, url, name, description, roles from aspnet_sitemap where lower(applicationname) = {0}appname and parentnodeid = {0}parentid", ParameterSqlPrefix);
          childCommand.Connection = connection;
          DbParameter parameter = childCommand.CreateParameter();
          parameter.ParameterName = ParameterNamePrefix + "parentid";
          parameter.DbType = DbType.Int32;
          childCommand.Parameters.Add(parameter);
          applicationNameParameter = childCommand.CreateParameter();
          applicationNameParameter.DbType = DbType.String;
          applicationNameParameter.Size = 0xff;
          applicationNameParameter.ParameterName = ParameterNamePrefix + "appname";
          applicationNameParameter.Value = applicationName.ToLower(CultureInfo.CurrentCulture);
          childCommand.Parameters.Add(applicationNameParameter);          
          // Prepared once. Only the parentid value changes per iteration.
          childCommand.Prepare();
          for (int i = 0; i < parentNodes.Count; i++)
          {
            // Node keys are nodeid rendered with the invariant culture, so this converts the key
            // back to the id exactly.
            parameter.Value = Convert.ToInt32(parentNodes[i].Key, CultureInfo.InvariantCulture);
            using (IDataReader childReader = childCommand.ExecuteReader())
            {
              while (childReader.Read())
              {
                string[] roles = null;
                string roleString = GetNullableString(childReader, 4);
                if (!string.IsNullOrEmpty(roleString))
                {
                  // Roles split on ',' or ';' into at most 512 entries, and the last entry keeps
                  // any remainder. Entries are neither trimmed nor stripped of empties, so "a, b"
                  // gives "a" and " b".
                  roles = roleString.Split(new char[] { ',', ';' }, 0x200);
                }
                // Url, title and description are trimmed, or null when the column is NULL.
                SiteMapNode childNode = new SiteMapNode(this,
                  childReader.GetInt32(0).ToString(CultureInfo.InvariantCulture),
                  GetNullableString(childReader, 1),
                  GetNullableString(childReader, 2),
                  GetNullableString(childReader, 3),
                  roles, 
                  null,
                  null,
                  null);
                AddNode(childNode, parentNodes[i]);
                parentNodes.Add(childNode);
              }
            }
          }
          childCommand.Dispose();
          connection.Close();
        }
        return rootNode;
      }
    }

    /// <overrid cref="StaticSiteMapProvider.Clear"/>
    protected override void Clear()
    {
      lock (this)
      {
        rootNode = null;
        base.Clear();
      }
    }

    /// <override cref="SiteMapProvider.GetRootNodeCore"/> 
    protected override SiteMapNode GetRootNodeCore()
    {
      // Goes through RootNode, so asking for the root triggers the build on demand.
      return RootNode;
    }

    /// <summary>
    /// Gets an unique equivalent for a null value.
    /// </summary>
    /// <param name="reader">The server cursor.</param>
    /// <param name="fieldIndex">Index of the field with a nullable value.</param>
    /// <returns>Field value as a string, or null if value is null.</returns>
    /// <remarks>The method trims the returned value if it is not null.</remarks>
    private static string GetNullableString(IDataRecord reader, int fieldIndex)
    {
      if (reader.IsDBNull(fieldIndex))
        return null;
      return reader.GetString(fieldIndex).Trim();
    }

    /// <summary>
    /// Gets the string that the class used as a prefix for SQL query parameters.
    /// </summary>
    /// <remarks>
    /// Depending on the DBMS, this property can be overriden to return the appropriate value.
    /// For example, SqlServer uses '@' as a prefix for parameters, so for an SqlSiteMapProvider 
    /// this property should return '@'.
    /// </remarks>
    protected virtual string ParameterSqlPrefix
    {
      // The default suits providers that bind ":name" parameters. Subclasses override it for other
      // syntaxes.
      get { return ":"; }
    }

    /// <summary>
    /// Gets a substring that should be added to the first portion of the parameter name (that is,
    /// the parameter name without the database-specific prefix).
    /// </summary>
    /// <remarks>
    /// Depending on the dataprovider, this property can be overriden to return the appropriate
    /// value. Commonly, the provider name is added to a completely new parameter name. For example,
    /// the SqlSiteMapProvider overrides this property to return "Sql" as the prefix, so the full
    /// parameter name of "ApplicationName" will be "@SqlApplicationName".
    /// </remarks>
    protected virtual string ParameterNamePrefix
    {
      get { return ""; }
    }

    /// <summary>
    /// Gets a value indicating whether the provider is initialized.
    /// </summary>
    public virtual bool IsInitialized
    {
      get { return this.initialized; }
    }

    /// <override cref="SiteMapProvider.RootNode"/>
    public override SiteMapNode RootNode
    {
      get
      {
        // Null when the table has no root row for this application.
        if (rootNode == null)
          return BuildSiteMap();
        return rootNode;
      }
    }

  }
}
