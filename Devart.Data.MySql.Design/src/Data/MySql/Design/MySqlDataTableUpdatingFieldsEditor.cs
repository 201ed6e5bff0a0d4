using System.Data.Common;
using System.Drawing.Design;

using Devart.Data.Design;
using Devart.Common;
using Devart.Common.Design;

namespace Devart.Data.MySql.Design
{
	/// <summary>
	/// Pre-checks the fields taken from UpdatingFields after passing them through FieldList.GetNames.
	/// </summary>
	public class MySqlDataTableUpdatingFieldsEditor : DbDataTableFieldsEditor
	{
		protected override string[] GetCheckedItems(object instance)
		{
			DbDataTable dataTable = (DbDataTable)instance;
			return FieldList.GetNames(dataTable.UpdatingFields);
		}
	}
}
