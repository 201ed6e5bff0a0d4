using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Common.Design
{
	/// <summary>
	/// Shows the rows of the adapter's select command, read into a table called name. The input
	/// parameters' values can be changed before Preview runs the command again; with fill set the
	/// rows are read when the form opens. The owner (a component or its smart-tag list) names the
	/// form.
	/// </summary>
	public class DataPreviewer : Form
	{
		IDbDataAdapter adapter;
		bool fill;
		internal DataGridView dgParameters = new DataGridView();
		internal DataGridView dgData = new DataGridView();
		internal Button btPreview = new Button();
		internal Label lbStatus = new Label();

		public DataPreviewer(IDbDataAdapter adapter, string name, object owner, bool fill)
		{
			this.adapter = adapter;
			this.fill = fill;
			adapter.TableMappings.Add("Table", name);
			dgParameters.Dock = DockStyle.Top;
			dgParameters.Height = 90;
			dgParameters.AllowUserToAddRows = false;
			dgParameters.Columns.Add("Parameter", "Parameter");
			dgParameters.Columns.Add("Value", "Value");
			dgParameters.Columns[0].ReadOnly = true;
			foreach (IDataParameter parameter in adapter.SelectCommand.Parameters)
				if (parameter.Direction == ParameterDirection.Input || parameter.Direction == ParameterDirection.InputOutput)
					dgParameters.Rows[dgParameters.Rows.Add(parameter.ParameterName, Convert.ToString(parameter.Value))].Tag = parameter;
			dgParameters.Visible = dgParameters.Rows.Count > 0;
			dgData.Dock = DockStyle.Fill;
			dgData.ReadOnly = true;
			dgData.AllowUserToAddRows = false;
			Panel pnButtons = new Panel();
			pnButtons.Dock = DockStyle.Bottom;
			pnButtons.Size = new Size(632, 40);
			btPreview.Text = "Preview";
			btPreview.Location = new Point(8, 8);
			btPreview.Click += delegate { Preview(); };
			lbStatus.SetBounds(90, 12, 420, 20);
			lbStatus.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
			Button btClose = new Button();
			btClose.Text = "Close";
			btClose.DialogResult = DialogResult.Cancel;
			btClose.Location = new Point(548, 8);
			btClose.Anchor = AnchorStyles.Right | AnchorStyles.Top;
			pnButtons.Controls.AddRange(new Control[] { btPreview, lbStatus, btClose });
			Controls.AddRange(new Control[] { dgData, dgParameters, pnButtons });
			CancelButton = btClose;
			ClientSize = new Size(632, 420);
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			DesignerActionList actionList = owner as DesignerActionList;
			IComponent component = actionList != null ? actionList.Component : owner as IComponent;
			Text = "Preview Data" + (component != null && component.Site != null ? " - " + component.Site.Name : "");
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (fill)
				Preview();
		}

		/// <summary>
		/// An empty value cell gives the parameter a null value; an error is shown in the status
		/// line.
		/// </summary>
		void Preview()
		{
			dgParameters.EndEdit();
			foreach (DataGridViewRow row in dgParameters.Rows) {
				string text = Convert.ToString(row.Cells[1].Value);
				((IDataParameter)row.Tag).Value = text == "" ? (object)DBNull.Value : text;
			}
			DataSet data = new DataSet();
			try {
				adapter.Fill(data);
				dgData.DataSource = data.Tables[0];
				lbStatus.ForeColor = SystemColors.ControlText;
				lbStatus.Text = data.Tables[0].Rows.Count + " rows";
			} catch (Exception exception) {
				dgData.DataSource = null;
				lbStatus.ForeColor = Color.Red;
				lbStatus.Text = exception.Message;
			}
		}
	}
}
