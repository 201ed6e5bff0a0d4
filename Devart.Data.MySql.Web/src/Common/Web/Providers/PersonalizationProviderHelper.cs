namespace Devart.Common.Web.Providers
{
  using System;
  using System.Data;
  using System.Data.Common;
  using System.Globalization;
  using System.Web.UI.WebControls.WebParts;

  /// <summary>
  /// Runs the personalization SQL for a DbPersonalizationProvider: commands and parameters come
  /// from the factory, connections and the blob type from the provider, and the derived class
  /// supplies the server's dialect. Dates are stored in UTC.
  /// </summary>
  internal abstract class PersonalizationProviderHelper
  {
    private readonly DbPersonalizationProvider provider;
    private readonly DbProviderFactory factory;
    private readonly string applicationName;

    protected PersonalizationProviderHelper(DbPersonalizationProvider provider, DbProviderFactory factory, string applicationName)
    {
      this.provider = provider;
      this.factory = factory;
      this.applicationName = applicationName;
    }

    /// <summary>
    /// The prefix that marks a parameter in SQL, put in place of {0}.
    /// </summary>
    protected abstract string ParameterSqlPrefix { get; }

    /// <summary>
    /// An insert of the row that replaces pagesettings and lastupdateddate ({0}blob, {0}now) of
    /// the row with the same key instead.
    /// </summary>
    protected abstract string InsertOrUpdate(string table, string columns, string values);

    /// <summary>
    /// The clause that keeps count rows from start on, appended to an ordered select.
    /// </summary>
    protected abstract string Limit(long start, int count);

    public byte[] LoadBlob(string path, string userName)
    {
      string sql = "select pagesettings from " + Table(userName) + " where applicationname = {0}app and path = {0}path" +
        (userName == null ? "" : " and username = {0}username");
      return Execute(sql, command => command.ExecuteScalar(), path, userName, null, DateTime.MaxValue) as byte[];
    }

    public void SaveBlob(string path, string userName, byte[] blob)
    {
      string sql = InsertOrUpdate(Table(userName), "applicationname, path" + (userName == null ? "" : ", username") + ", pagesettings, lastupdateddate",
        "{0}app, {0}path" + (userName == null ? "" : ", {0}username") + ", {0}blob, {0}now");
      Execute(sql, command => command.ExecuteNonQuery(), path, userName, blob, DateTime.MaxValue);
    }

    // A null path or user name matches every path or user.
    public int Delete(PersonalizationScope scope, string path, string userName, DateTime userInactiveSinceDate)
    {
      string sql = "delete from " + Table(scope) + " where applicationname = {0}app and ({0}path is null or path = {0}path)" +
        (scope == PersonalizationScope.Shared ? "" : " and ({0}username is null or username = {0}username) and lastupdateddate <= {0}inactive");
      return Execute(sql, command => command.ExecuteNonQuery(), path, userName, null, userInactiveSinceDate);
    }

    public int GetCountOfState(PersonalizationScope scope, PersonalizationStateQuery query)
    {
      return Convert.ToInt32(Execute("select count(*) from " + Table(scope) + " s where " + Where(scope),
        command => command.ExecuteScalar(), query.PathToMatch, query.UsernameToMatch, null, query.UserInactiveSinceDate));
    }

    public PersonalizationStateInfoCollection FindState(PersonalizationScope scope, PersonalizationStateQuery query, int pageIndex, int pageSize)
    {
      string sql = scope == PersonalizationScope.Shared
        ? "select s.path, s.lastupdateddate, length(s.pagesettings), (select coalesce(sum(length(u.pagesettings)), 0) from aspnet_personalization_user u" +
          " where u.applicationname = s.applicationname and u.path = s.path), (select count(*) from aspnet_personalization_user u" +
          " where u.applicationname = s.applicationname and u.path = s.path) from aspnet_personalization_shared s where " + Where(scope) + " order by s.path"
        : "select s.path, s.lastupdateddate, length(s.pagesettings), s.username from aspnet_personalization_user s where " + Where(scope) + " order by s.path, s.username";
      return Execute(sql + Limit((long)pageIndex * pageSize, pageSize), command =>
      {
        PersonalizationStateInfoCollection states = new PersonalizationStateInfoCollection();
        using (IDataReader reader = command.ExecuteReader())
          while (reader.Read())
          {
            DateTime lastUpdated = DateTime.SpecifyKind(reader.GetDateTime(1), DateTimeKind.Utc).ToLocalTime();
            if (scope == PersonalizationScope.Shared)
              states.Add(new SharedPersonalizationStateInfo(reader.GetString(0), lastUpdated, Convert.ToInt32(reader.GetValue(2)),
                Convert.ToInt32(reader.GetValue(3)), Convert.ToInt32(reader.GetValue(4))));
            else
              states.Add(new UserPersonalizationStateInfo(reader.GetString(0), lastUpdated, Convert.ToInt32(reader.GetValue(2)),
                reader.GetString(3), lastUpdated));
          }
        return states;
      }, query.PathToMatch, query.UsernameToMatch, null, query.UserInactiveSinceDate);
    }

    private static string Table(string userName)
    {
      return Table(userName == null ? PersonalizationScope.Shared : PersonalizationScope.User);
    }

    private static string Table(PersonalizationScope scope)
    {
      return scope == PersonalizationScope.Shared ? "aspnet_personalization_shared" : "aspnet_personalization_user";
    }

    // PathToMatch and UsernameToMatch are LIKE patterns; the last activity of a user is the last
    // update of the user's blob.
    private static string Where(PersonalizationScope scope)
    {
      return "s.applicationname = {0}app and ({0}path is null or s.path like {0}path)" + (scope == PersonalizationScope.Shared ? ""
        : " and ({0}username is null or s.username like {0}username) and s.lastupdateddate <= {0}inactive");
    }

    // Every command gets the parameters app, path, username, now and inactive (the UTC form of
    // userInactiveSinceDate), and blob when one is given.
    private T Execute<T>(string sql, Func<DbCommand, T> action, string path, string userName, byte[] blob, DateTime userInactiveSinceDate)
    {
      using (DbConnection connection = provider.OpenConnection())
      {
        DbCommand command = factory.CreateCommand();
        command.Connection = connection;
        command.CommandText = string.Format(CultureInfo.InvariantCulture, sql, ParameterSqlPrefix);
        AddParameter(command, "app", DbType.String, applicationName);
        AddParameter(command, "path", DbType.String, path);
        AddParameter(command, "username", DbType.String, userName);
        if (blob != null)
          provider.SetBlobParameterType(AddParameter(command, "blob", DbType.Binary, blob));
        AddParameter(command, "now", DbType.DateTime, DateTime.UtcNow);
        AddParameter(command, "inactive", DbType.DateTime, userInactiveSinceDate.ToUniversalTime());
        return action(command);
      }
    }

    private DbParameter AddParameter(DbCommand command, string name, DbType type, object value)
    {
      DbParameter parameter = factory.CreateParameter();
      parameter.ParameterName = name;
      parameter.DbType = type;
      parameter.Value = value ?? DBNull.Value;
      command.Parameters.Add(parameter);
      return parameter;
    }
  }
}
