using Devart.Common;
using Microsoft.ReportingServices.DataExtensions;
using Microsoft.ReportingServices.DataProcessing;
using Microsoft.ReportingServices.Diagnostics;

namespace Devart.Data.MySql.ReportingServices
{
	// Summary:
	//     Represents a connection to a data store.
	[ExtensionLocalizedName(typeof(MySqlConnectionWrapper), "MySqlProviderLocalizedName")]
	public class MySqlConnectionWrapper : ConnectionWrapper, IDbConnectionExtension
	{
		// Summary:
		//     Initializes a new instance of the Devart.Data.MySql.ReportingServices.MySqlConnectionWrapper
		//     over a new MySQL connection.
		public MySqlConnectionWrapper()
			: base(new MySqlConnection())
		{
			// The instance is created and discarded; only its constructor runs.
			new ProviderVersionInformation();
		}

		/// <summary>
		/// Localized name of a MySql provider. Specific for this provider type property.
		/// </summary>
		public static string MySqlProviderLocalizedName
		{
			get { return "Devart.Data.MySql"; }
		}

		// Summary:
		//     Gets the provider specific localized name for the connection.
		public override string LocalizedName
		{
			get
			{
				// Same string as the attribute key, so both names stay identical.
				return MySqlProviderLocalizedName;
			}
		}

		/// <summary>
		/// Impersonation setting for the connection; ignored.
		/// </summary>
		public string Impersonate { 
			// Any value is discarded; impersonation has no effect on the connection.
			set {}
		}
		
		// Summary:
		//     Integrated security is not supported; always false.
		public bool IntegratedSecurity { 
			// Always false, so the server must supply a user name and password.
			get { return false; }
			set { }
		}

		// Summary:
		//     Sets the password to its value.
		public string Password { 
			set { ((MySqlConnection)UnderlyingConnection).Password = value; }
		}

		// Summary:
		//     Sets User to its value.
		public string UserName { 
			set { ((MySqlConnection)UnderlyingConnection).UserId = value; }
		}
	}
}
