/*
 * Stores health-monitoring events as rows through a connection the derived class creates.
 * Initialize reads the connection string, the details cap and the command timeout before the base
 * class sees the configuration. Each flush opens one connection and builds one insert with fifteen
 * typed parameters, which the derived class may adjust. It then refills the values for each event,
 * matching them to parameters by position.
 */
namespace Devart.Common.Web.Providers
{
  using System;
  using System.Collections.Specialized;
  using System.Configuration.Provider;
  using System.Data;
  using System.Data.Common;
  using System.Globalization;
  using System.Web.Management;

  /// <summary>
  /// Writes health-monitoring events to the table aspnet_webevent_events through an ADO.NET
  /// provider, one parameterized insert per event. The base class buffers the events when the
  /// configuration asks for it.
  /// </summary>
  public abstract class DbWebEventProvider : BufferedWebEventProvider
  {
    /// <summary>
    /// These are parallel arrays: entry i of ParameterTypes is the type of parameter i, and both
    /// follow the column order of the insert and of GetValues. EventSequence and EventOccurrence
    /// are longs stored as Decimal.
    /// </summary>
    private static readonly string[] ParameterNames = { "EventId", "EventTimeUtc", "EventTime", "EventType", "EventSequence", "EventOccurrence",
      "EventCode", "EventDetailCode", "Message", "ApplicationPath", "ApplicationVirtualPath", "MachineName", "RequestUrl", "ExceptionType", "Details" };
    private static readonly DbType[] ParameterTypes = { DbType.String, DbType.DateTime, DbType.DateTime, DbType.String, DbType.Decimal, DbType.Decimal,
      DbType.Int32, DbType.Int32, DbType.String, DbType.String, DbType.String, DbType.String, DbType.String, DbType.String, DbType.String };

    private string connectionString;
    private int maxEventDetailsLength;
    private int commandTimeout = 30;

    protected abstract DbConnection CreateConnection();

    /// <summary>
    /// Sets provider-specific types of the insert's parameters, which are named after the
    /// columns (EventId … Details).
    /// </summary>
    protected abstract void InitializeParams(DbCommand command);

    /// <summary>
    /// The longest event details the Details column takes.
    /// </summary>
    protected abstract int MaxDetailsLength { get; }

    public override void Initialize(string name, NameValueCollection config)
    {
      if (config == null)
        throw new ArgumentNullException("config");
      connectionString = DbSiteMapProviderHelper.GetConnectionString(config);
      maxEventDetailsLength = MaxDetailsLength;
      string value = config["maxEventDetailsLength"];
      config.Remove("maxEventDetailsLength");
      // A missing attribute or Infinite keeps the derived class's maximum, and a configured value
      // is capped by it. For example, 5000 against a maximum of 4000 gives 4000.
      if (value != null && value != "Infinite")
        maxEventDetailsLength = Math.Min(ReadPositive(name, "maxEventDetailsLength", value), MaxDetailsLength);
      value = config["commandTimeout"];
      config.Remove("commandTimeout");
      if (value != null)
        commandTimeout = ReadPositive(name, "commandTimeout", value);
      // This provider's attributes are removed before base.Initialize, and ValidateExtraAttributes
      // runs last to reject whatever is left.
      base.Initialize(name, config);
      DbSiteMapProviderHelper.ValidateExtraAttributes(config);
    }

    private static int ReadPositive(string name, string attribute, string value)
    {
      int result;
      // NumberStyles.None accepts digits only, so -5, +5, 5.0 and text with spaces all fail, as do
      // 0 and values beyond int.MaxValue.
      if (!int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out result) || result <= 0)
        throw new ProviderException("The attribute '" + attribute + "' of the provider '" + name + "' must be a positive integer.");
      return result;
    }

    public override void ProcessEventFlush(WebEventBufferFlushInfo flushInfo)
    {
      using (DbConnection connection = CreateConnection())
      {
        connection.ConnectionString = connectionString;
        connection.Open();
        DbCommand command = connection.CreateCommand();
        command.CommandTimeout = commandTimeout;
        // string.Join puts a colon before each name, giving values (:EventId, :EventTimeUtc, …
        // :Details).
        command.CommandText = "insert into aspnet_webevent_events (eventid, eventtimeutc, eventtime, eventtype, eventsequence, eventoccurrence, eventcode," +
          " eventdetailcode, message, applicationpath, applicationvirtualpath, machinename, requesturl, exceptiontype, details) values (:" +
          string.Join(", :", ParameterNames) + ")";
        for (int i = 0; i < ParameterNames.Length; i++)
        {
          DbParameter parameter = command.CreateParameter();
          parameter.ParameterName = ParameterNames[i];
          parameter.DbType = ParameterTypes[i];
          command.Parameters.Add(parameter);
        }
        // This runs after the parameters exist and before any value is set, so the derived class
        // can change their types.
        InitializeParams(command);
        foreach (WebBaseEvent raised in flushInfo.Events)
        {
          object[] values = GetValues(raised);
          for (int i = 0; i < values.Length; i++)
            command.Parameters[i].Value = values[i] ?? DBNull.Value;
          command.ExecuteNonQuery();
        }
      }
    }

    private object[] GetValues(WebBaseEvent raised)
    {
      // Request information comes from the four event kinds that carry it; other events get a null
      // URL.
      WebRequestInformation request = raised is WebRequestEvent ? ((WebRequestEvent)raised).RequestInformation
        : raised is WebRequestErrorEvent ? ((WebRequestErrorEvent)raised).RequestInformation
        : raised is WebErrorEvent ? ((WebErrorEvent)raised).RequestInformation
        : raised is WebAuditEvent ? ((WebAuditEvent)raised).RequestInformation : null;
      Exception exception = raised is WebBaseErrorEvent ? ((WebBaseErrorEvent)raised).ErrorException : null;
      string details = raised.ToString();
      // Details longer than the cap are cut to its length; for example, 6000 characters with a cap
      // of 4000 keep the first 4000.
      if (details.Length > maxEventDetailsLength)
        details = details.Substring(0, maxEventDetailsLength);
      WebApplicationInformation application = WebBaseEvent.ApplicationInformation;
      // The N format writes the event id as 32 hex digits without hyphens.
      return new object[] { raised.EventID.ToString("N"), raised.EventTimeUtc, raised.EventTime, raised.GetType().ToString(), raised.EventSequence,
        raised.EventOccurrence, raised.EventCode, raised.EventDetailCode, raised.Message, application.ApplicationPath, application.ApplicationVirtualPath,
        application.MachineName, request == null ? null : request.RequestUrl, exception == null ? null : exception.GetType().ToString(), details };
    }
  }
}
