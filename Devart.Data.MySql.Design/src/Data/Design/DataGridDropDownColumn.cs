using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Data.Design
{
	/// <summary>
	/// A text column whose editor drops down the values the other rows of the column hold.
	/// </summary>
	public class DataGridDropDownColumn : DataGridTextBoxColumn
	{
		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string displayText, bool cellIsVisible)
		{
			AutoCompleteStringCollection values = new AutoCompleteStringCollection();
			for (int i = 0; i < source.Count; i++)
			{
				object value = GetColumnValueAtRow(source, i);
				if (i != rowNum && value is string && !values.Contains((string)value))
					values.Add((string)value);
			}
			TextBox.AutoCompleteCustomSource = values;
			TextBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
			TextBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			base.Edit(source, rowNum, bounds, readOnly, displayText, cellIsVisible);
		}
	}
}
