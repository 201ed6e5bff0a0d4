namespace Devart.Data.MySql.Web
{
	using System.Web;
	using System.Web.Caching;

  /// <summary>
  /// MySqlDependency implementation for MySqlDataSource.
  /// </summary>
	public class MySqlCacheDependency : CacheDependency
	{
    private string _connectionString;

    /// <summary>
    /// Initializes a new instance of the MySqlCacheDependency class.
    /// </summary>
    /// <param name="command">An MySqlCommand object target of a MySqlCommand object to create the caching dependency on.</param>
    /// <param name="connectionString">The connection string used to start and stop change tracking.</param>
    /// <param name="timeout">The timeout of the underlying MySqlDependency.</param>
    public MySqlCacheDependency(MySqlCommand command, string connectionString, int timeout)
    {
      _connectionString = connectionString;
      // The dependency is not stored. Its OnChange handler ties it to this object.
      MySqlDependency dependency = new MySqlDependency(command, timeout);
      dependency.OnChange += new OnChangeEventHandler(DependencyOnChange);
      // Change tracking is started per connection string and stopped with the same string in
      // DependencyDispose.
      MySqlDependency.Start(connectionString);
    }

    /// <summary>
    /// Releases the <see cref="CacheDependency"/> object.
    /// </summary>
    protected override void DependencyDispose()
    {
      MySqlDependency.Stop(_connectionString);
    }

    private void DependencyOnChange(object sender, MySqlTableChangeEventArgs e)
    {
      // Tells the ASP.NET cache that the tracked tables changed, so dependent cache entries are
      // removed.
      NotifyDependencyChanged(sender, e);
    }
	}
}
