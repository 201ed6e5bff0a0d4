/*
 * Reads a server's version string from a DbConnection, opening it only when it is not open
 * already; instances return a version and its text from protected fields that only subclasses can
 * set.
 */
using System;
using System.Data.Common;

namespace Devart.Common.Entity
{
	internal class ServerVersionInfo
	{
		protected Version ProviderVersion;

		protected string ProviderVersionText;

		internal static string GetServerVersion(DbConnection connection)
		{
			string serverVersion = "";
			bool opened = false;
			try
			{
				if (connection.State != System.Data.ConnectionState.Open)
				{
					connection.Open();
					opened = true;
				}
				serverVersion = connection.ServerVersion;
			}
			finally
			{
				// Only a connection this method opened gets closed, even when Open or
				// ServerVersion throws, so a caller's open connection stays open.
				if (opened)
				{
					connection.Close();
				}
			}
			return serverVersion;
		}

		public Version GetVersion()
		{
			return this.ProviderVersion;
		}

		public string GetVersionText()
		{
			return this.ProviderVersionText;
		}

		public ServerVersionInfo()
		{
		}
	}
}
