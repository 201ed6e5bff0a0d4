namespace Devart.Common.Design
{
	/// <summary>
	/// What the database tools service needs to know of a provider.
	/// </summary>
	public abstract class DbToolsProviderHelper
	{
		/// <summary>
		/// The CLSID under which the provider's tools service is registered.
		/// </summary>
		public abstract string DbToolsProviderGuid { get; }

		/// <summary>
		/// The registry value of the provider's "do not show again" box for the tools' commands.
		/// </summary>
		public abstract string DbToolsDontShowKey { get; }

		/// <summary>
		/// The routine a stored procedure command calls: "CALL db.proc(1, 2)" gives "db.proc".
		/// </summary>
		internal virtual string GetRoutineName(string commandText)
		{
			string text = commandText.Trim();
			if (text.StartsWith("CALL ", System.StringComparison.OrdinalIgnoreCase))
				text = text.Substring(5).Trim();
			int end = text.IndexOfAny(new char[] { '(', ' ', ';' });
			return end < 0 ? text : text.Substring(0, end);
		}
	}
}
