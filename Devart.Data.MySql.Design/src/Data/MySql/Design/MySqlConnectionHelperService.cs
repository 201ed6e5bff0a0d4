/*
 * Supplies the MySQL-specific pieces that the shared design-time code asks its connection helper
 * for: new connections, the connection editor form, connection string builders, connection names
 * and the list of configured connections.
 */
using System;
using System.Data.Common;
using System.Collections;

using Devart.Common;
using Devart.Common.Design;


namespace Devart.Data.MySql.Design
{
	internal class MySqlConnectionHelperService : ConnectionHelperService
	{
		public MySqlConnectionHelperService(IServiceProvider serviceProvider, IIdeProject project) : base(serviceProvider, project)
		{
		}

		public static string ProviderGuidText = "{01efbc1c-afc6-4D22-8845-40916919f6c4}";

		public override DbConnection CreateConnection()
		{
			return new MySqlConnection();
		}

		public override ConnectionEditorForm CreateConnectionEditorForm(object serviceProvider)
		{
			return new MySqlConnectionEditor(serviceProvider);
		}

		public override void AddAppConfigConnections(ArrayList result)
		{
			// A null list is left alone. With a service provider, connections come from the
			// provider's database tools; otherwise they come from the project. Each source is used
			// only when its tools report ready for the MySQL tools GUID.
			if(result == null)
				return;

			if(serviceProvider != null)
			{
				if(DatabaseTools.IsProviderToolsReady(serviceProvider, MySqlDbToolsProviderHelper.Instance.DbToolsProviderGuid))
				{
					DatabaseTools.LoadProviderConnections(serviceProvider, MySqlDbToolsProviderHelper.Instance.DbToolsProviderGuid, result);
				}
			}
			else if(DatabaseTools.IsIdeToolsReady((IIde)((IServiceProvider)project).GetService(typeof(IIde)), MySqlDbToolsProviderHelper.Instance.DbToolsProviderGuid))
			{
				DatabaseTools.LoadProjectConnections(project, MySqlDbToolsProviderHelper.Instance.DbToolsProviderGuid, result);
			}
		}

		public override Guid DbToolsProviderGuid
		{
			// Parses ProviderGuidText anew on every read.
			get	{ return new Guid(ProviderGuidText); }
		}

		public override bool IsDesignTimeSupported
		{
			get { return true; }
		}

		public override string ProviderAssemblyName
		{
			get { return "Devart.Data.MySql"; }
		}

		public override string GetConnectionName(DbConnection sqlConnection)
		{
			// Only MySqlConnection instances are accepted; any other connection type fails the
			// cast.
			return ((MySqlConnection)sqlConnection).Name;
		}

		public override Devart.Common.DbConnectionStringBuilder CreateConnectionStringBuilder()
		{
			return new MySqlConnectionStringBuilder();
		}
	}
}
