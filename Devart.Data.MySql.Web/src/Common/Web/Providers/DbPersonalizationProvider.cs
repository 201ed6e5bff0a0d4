/*
 * Serves Web Parts personalization requests by passing them to a helper that the derived class
 * creates on first use; the derived class also supplies connections and the blob parameter type.
 * Initialize reads the application name and connection string from the provider configuration.
 * Setting ApplicationName drops the helper, so the next call builds one with the new name. A null
 * user name selects the shared blob and a non-null one the user's blob.
 */
namespace Devart.Common.Web.Providers
{
  using System;
  using System.Collections.Specialized;
  using System.Data.Common;
  using System.Web.UI.WebControls.WebParts;

  /// <summary>
  /// Stores Web Parts personalization blobs through an ADO.NET provider; the SQL runs in the helper
  /// that the derived class creates.
  /// </summary>
  public abstract class DbPersonalizationProvider : PersonalizationProvider
  {
    private string applicationName;
    private string connectionString;
    private PersonalizationProviderHelper helper;

    protected abstract DbConnection CreateConnection();

    protected abstract void SetBlobType(DbParameter parameter);

    internal abstract PersonalizationProviderHelper CreateHelper();

    public override string ApplicationName
    {
      get { return applicationName; }
      // The helper keeps the name it was made with, so a new name needs a new helper.
      set { applicationName = value; helper = null; }
    }

    private PersonalizationProviderHelper Helper
    {
      get { return helper ?? (helper = CreateHelper()); }
    }

    /// <summary>
    /// base.Initialize runs before the attributes are read, and ValidateExtraAttributes runs last,
    /// so it rejects any attribute that neither consumed.
    /// </summary>
    public override void Initialize(string name, NameValueCollection config)
    {
      if (config == null)
        throw new ArgumentNullException("config");
      base.Initialize(name, config);
      ApplicationName = DbSiteMapProviderHelper.GetApplicationName(config);
      connectionString = DbSiteMapProviderHelper.GetConnectionString(config);
      DbSiteMapProviderHelper.ValidateExtraAttributes(config);
    }

    internal DbConnection OpenConnection()
    {
      // The caller owns the open connection and must dispose it.
      DbConnection connection = CreateConnection();
      connection.ConnectionString = connectionString;
      connection.Open();
      return connection;
    }

    internal void SetBlobParameterType(DbParameter parameter)
    {
      SetBlobType(parameter);
    }

    protected override void LoadPersonalizationBlobs(WebPartManager webPartManager, string path, string userName, ref byte[] sharedDataBlob, ref byte[] userDataBlob)
    {
      sharedDataBlob = Helper.LoadBlob(path, null);
      // The shared blob is always loaded; the user blob is loaded only for a named user.
      userDataBlob = userName == null ? null : Helper.LoadBlob(path, userName);
    }

    protected override void SavePersonalizationBlob(WebPartManager webPartManager, string path, string userName, byte[] dataBlob)
    {
      Helper.SaveBlob(path, userName, dataBlob);
    }

    protected override void ResetPersonalizationBlob(WebPartManager webPartManager, string path, string userName)
    {
      // DateTime.MaxValue as the cutoff lets the inactivity test pass for every user row.
      Helper.Delete(userName == null ? PersonalizationScope.Shared : PersonalizationScope.User, path, userName, DateTime.MaxValue);
    }

    public override PersonalizationStateInfoCollection FindState(PersonalizationScope scope, PersonalizationStateQuery query, int pageIndex, int pageSize, out int totalRecords)
    {
      // The count and the page run as separate queries, each on its own connection.
      totalRecords = Helper.GetCountOfState(scope, query);
      return Helper.FindState(scope, query, pageIndex, pageSize);
    }

    public override int GetCountOfState(PersonalizationScope scope, PersonalizationStateQuery query)
    {
      return Helper.GetCountOfState(scope, query);
    }

    public override int ResetState(PersonalizationScope scope, string[] paths, string[] usernames)
    {
      int count = 0;
      // A null array becomes a single null entry, which the helper's delete treats as matching
      // every path or user, and user names count only in User scope. For example, two paths and
      // two users in User scope run four deletes and sum their counts.
      foreach (string path in paths ?? new string[] { null })
        foreach (string userName in scope == PersonalizationScope.User && usernames != null ? usernames : new string[] { null })
          count += Helper.Delete(scope, path, userName, DateTime.MaxValue);
      return count;
    }

    public override int ResetUserState(string path, DateTime userInactiveSinceDate)
    {
      return Helper.Delete(PersonalizationScope.User, path, null, userInactiveSinceDate);
    }
  }
}
