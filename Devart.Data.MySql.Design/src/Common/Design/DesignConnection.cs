using System.Data.Common;

namespace Devart.Common.Design
{
	public enum SourceType
	{
		Custom,
		InlineConnection,
		ConfigurationFile
	}

	/// <summary>
	/// A connection known at design time: written inline, stored in a configuration file (then
	/// PropertyReference names the file and StoredConnectionStringName the entry), or supplied by
	/// the database tools.
	/// </summary>
	public class DesignConnection
	{
		public DesignConnection(string connectionString, string name, string caption, SourceType sourceType, object propertyReference, string storedConnectionStringName)
		{
			ConnectionString = connectionString ?? "";
			Name = name;
			Caption = caption;
			SourceType = sourceType;
			PropertyReference = propertyReference;
			StoredConnectionStringName = storedConnectionStringName;
		}

		public string ConnectionString { get; set; }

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
