using System;
using System.Collections;
using System.Data.Common;

namespace Devart.Common.Design
{
	/// <summary>
	/// A provider's connection services for the design-time editors.
	/// </summary>
	public abstract partial class ConnectionHelperService
	{
		protected IServiceProvider serviceProvider;
		protected IIdeProject project;

		protected ConnectionHelperService(IServiceProvider serviceProvider, IIdeProject project)
		{
			this.serviceProvider = serviceProvider;
			this.project = project;
		}

		public abstract DbConnection CreateConnection();

		public abstract void AddAppConfigConnections(ArrayList result);

		public abstract Guid DbToolsProviderGuid { get; }

		public abstract bool IsDesignTimeSupported { get; }

		public abstract string ProviderAssemblyName { get; }

		public abstract string GetConnectionName(DbConnection connection);
	}

	public enum SourceType
	{
		Custom,
		InlineConnection
	}

	/// <summary>
	/// A connection an editor offers: its connection string with a name and caption, where it comes
	/// from, and the connection component or stored connection string it stands for.
	/// </summary>
	public class DesignConnection
	{
		private string connectionString;

		public DesignConnection(string connectionString, string name, string caption, SourceType sourceType, object propertyReference, DbConnection connectionComponent)
		{
			ConnectionString = connectionString;
			Name = name;
			Caption = caption;
			SourceType = sourceType;
			PropertyReference = propertyReference;
			ConnectionComponent = connectionComponent;
		}

		public string ConnectionString
		{
			get { return connectionString; }
			set { connectionString = value ?? string.Empty; }
		}

		public string Name { get; set; }

		public string Caption { get; set; }

		public SourceType SourceType { get; set; }

		public object PropertyReference { get; set; }

		public string StoredConnectionStringName { get; set; }

		public DbConnection ConnectionComponent { get; set; }

		public override string ToString()
		{
			return Caption ?? Name ?? ConnectionString;
		}
	}
}
