/*
 * Holds the MySQL values for the database tools helper, a provider GUID and a key name, behind one
 * shared instance.
 */
using Devart.Common.Design;

namespace Devart.Data.MySql.Design
{
	internal class MySqlDbToolsProviderHelper : DbToolsProviderHelper
	{
		public static readonly MySqlDbToolsProviderHelper Instance = new MySqlDbToolsProviderHelper();

		public override string DbToolsProviderGuid
		{
			get { return "{01efbc1c-afc6-4D22-8845-40916919f6c4}"; }
		}

		public override string DbToolsDontShowKey
		{
			get { return "MySqlDbToolsDontShow"; }
		}
	}
}
