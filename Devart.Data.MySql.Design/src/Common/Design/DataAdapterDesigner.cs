using System;
using System.Data;
using System.Windows.Forms;

namespace Devart.Common.Design
{
	internal static class DataAdapterDesigner
	{
		/// <summary>
		/// A command goes to the database tools only with a connection to run on.
		/// </summary>
		public static bool CheckConnection(IDbCommand command, IServiceProvider serviceProvider)
		{
			if (command.Connection != null && !Utils.IsEmpty(command.Connection.ConnectionString))
				return true;
			MessageBox.Show("The command has no connection.", "Database Tools", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return false;
		}
	}
}
