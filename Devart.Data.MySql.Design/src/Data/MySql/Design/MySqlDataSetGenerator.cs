/*
 * Supplies the MySQL dataset and data table type names to DataSetGenerator, which uses them for
 * the classes it generates.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using EnvDTE;
using VSLangProj;
using Devart.Common.Design;
using Devart.Data.MySql;

namespace Devart.Data.MySql.Design
{
	/// <summary>
	/// The fixed Guid gives the generator a stable COM class identity.
	/// </summary>
	[Guid("16A4DAD3-0825-4419-B5D7-2DC7522B2AD2")]
	public sealed class MySqlDataSetGenerator: DataSetGenerator
	{
		#region Custom code generator methods

		protected override string GetDataSetType()
		{
			return "Devart.Data.MySql.MySqlDataSet";
		}

		protected override string GetDataTableType()
		{
			return "Devart.Data.MySql.MySqlDataTable";
		}
		#endregion

	}
}
