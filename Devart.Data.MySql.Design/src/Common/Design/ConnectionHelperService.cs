using System;
using System.Collections;
using System.Data.Common;

namespace Devart.Common.Design
{
	/// <summary>
	/// A provider's connection services for the design-time editors.
	/// </summary>
	public abstract class ConnectionHelperService
	{
		protected IServiceProvider serviceProvider;
		protected IIdeProject project;

		protected ConnectionHelperService(IServiceProvider serviceProvider, IIdeProject project)
		{
			this.serviceProvider = serviceProvider;
			this.project = project;
		}

		public abstract DbConnection CreateConnection();

		/// <summary>
		/// The argument is the designer host or service provider the editor works for.
		/// </summary>
		public abstract ConnectionEditorForm CreateConnectionEditorForm(object serviceProvider);

		public abstract void AddAppConfigConnections(ArrayList result);

		public abstract Guid DbToolsProviderGuid { get; }

		public abstract bool IsDesignTimeSupported { get; }

		public abstract string ProviderAssemblyName { get; }

		public abstract string GetConnectionName(DbConnection connection);

		public abstract Devart.Common.DbConnectionStringBuilder CreateConnectionStringBuilder();
	}
}
