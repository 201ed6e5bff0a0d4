using System.Data.Common;
using System.Drawing.Design;

using Devart.Data.Design;
using Devart.Common;
using Devart.Common.Design;

namespace Devart.Data.MySql.Design
{
	/// <summary>
	/// Pre-checks the fields taken from RefreshingFields after passing them through FieldList.GetNames.
	/// </summary>
	public class MySqlDataTableReturningFieldsEditor : DbDataTableRefreshFieldsEditor
	{
		protected override string[] GetCheckedItems(object instance)
		{
			DbDataTable dataTable = (DbDataTable)instance;
			return FieldList.GetNames(dataTable.RefreshingFields);
		}
	}
}
