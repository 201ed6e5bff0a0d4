/*
 * Reads and removes provider configuration attributes, so that once each provider has taken its
 * own, ValidateExtraAttributes can reject anything left over.
 */
namespace Devart.Common.Web.Providers
{
  using System.Collections.Specialized;
  using System.Configuration;
  using System.Configuration.Provider;
  using System.Web.Hosting;

  internal static class DbSiteMapProviderHelper
  {
    public static string GetApplicationName(NameValueCollection config)
    {
      string applicationName = config["applicationName"];
      // The attribute is removed even when empty, so it never counts as an extra attribute.
      config.Remove("applicationName");
      if (string.IsNullOrEmpty(applicationName))
        applicationName = HostingEnvironment.ApplicationVirtualPath ?? "/";
      return applicationName;
    }

    // Returns the connection string that the "connectionStringName" attribute names.
    public static string GetConnectionString(NameValueCollection config)
    {
      string name = config["connectionStringName"];
      config.Remove("connectionStringName");
      // A missing or empty name throws before the configuration's connection strings are
      // consulted.
      if (string.IsNullOrEmpty(name))
        throw new ProviderException("The attribute 'connectionStringName' is missing or empty.");
      ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[name];
      if (settings == null || string.IsNullOrEmpty(settings.ConnectionString))
        throw new ProviderException("The connection string '" + name + "' was not found in the applications configuration or the connection string is empty.");
      return settings.ConnectionString;
    }

    // SiteMapProvider reads securityTrimmingEnabled; Mono's leaves it in config, .NET's removes it.
    public static void ValidateExtraAttributes(NameValueCollection config)
    {
      config.Remove("securityTrimmingEnabled");
      if (config.Count > 0)
        throw new ProviderException("Unrecognized attribute: " + config.GetKey(0));
    }
  }
}
