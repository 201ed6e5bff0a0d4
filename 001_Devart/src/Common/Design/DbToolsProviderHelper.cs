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
	}
}
