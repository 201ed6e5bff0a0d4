using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Devart.Common;
using Devart.Data;

namespace CrmDemo {
  /// <summary>
  /// List page over one table of the main form's data set: a grid bound through dataLink, and
  /// optional look-up combo boxes whose chosen keys filter the rows through SetFilter.
  /// </summary>
  public class TableListControl : BaseListControl {
    private DataGridView grid;
    private FlowLayoutPanel filterPanel;
    private readonly Dictionary<ComboBox, string> filterColumns = new Dictionary<ComboBox, string>();
    private readonly Dictionary<ComboBox, object> filterValues = new Dictionary<ComboBox, object>();

    public TableListControl(string tableName) {
      this.grid = new DataGridView();
      ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
      this.SuspendLayout();
      this.dataLink.DataSource = GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet." + tableName);
      this.grid.AllowUserToAddRows = false;
      this.grid.BackgroundColor = SystemColors.Window;
      this.grid.DataSource = this.dataLink;
      this.grid.Dock = DockStyle.Fill;
      this.grid.MultiSelect = false;
      this.grid.Name = "grid";
      this.grid.ReadOnly = true;
      this.grid.RowHeadersVisible = false;
      this.grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
      this.Controls.Add(this.grid);
      this.grid.BringToFront();
      ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
      this.ResumeLayout(false);
      ListView = grid;
    }

    /// <summary>
    /// Adds a combo box listing displayMember of the table; picking an entry shows only the rows
    /// whose column holds the entry's key (the same column name in the look-up table).
    /// </summary>
    protected ComboBox AddFilter(string text, string tableName, string displayMember, string column) {
      if (filterPanel == null) {
        filterPanel = new FlowLayoutPanel();
        filterPanel.AutoSize = true;
        filterPanel.Dock = DockStyle.Top;
        filterPanel.Name = "filterPanel";
        this.Controls.Add(filterPanel);
        this.Controls.SetChildIndex(filterPanel, 1);
      }
      Label label = new Label();
      label.AutoSize = true;
      label.Margin = new Padding(3, 7, 0, 0);
      label.Text = text;
      ComboBox comboBox = new ComboBox();
      comboBox.DataSource = new DataLink { DataSource = GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet." + tableName) };
      comboBox.DisplayMember = displayMember;
      comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
      comboBox.Name = column + "Filter";
      comboBox.ValueMember = column;
      comboBox.SelectionChangeCommitted += new EventHandler(filter_SelectionChangeCommitted);
      filterPanel.Controls.Add(label);
      filterPanel.Controls.Add(comboBox);
      filterColumns.Add(comboBox, column);
      return comboBox;
    }

    protected void FilterClear(ComboBox comboBox) {
      filterValues.Remove(comboBox);
      comboBox.SelectedIndex = -1;
      ApplyFilters();
    }

    private void ApplyFilters() {
      List<string> conditions = new List<string>();
      foreach (KeyValuePair<ComboBox, object> filter in filterValues)
        conditions.Add(filterColumns[filter.Key] + " = " + Convert.ToString(filter.Value, CultureInfo.InvariantCulture));
      SetFilter(string.Join(" AND ", conditions.ToArray()));
    }

    private void filter_SelectionChangeCommitted(object sender, EventArgs e) {
      ComboBox comboBox = (ComboBox)sender;
      if (comboBox.SelectedValue == null)
        filterValues.Remove(comboBox);
      else
        filterValues[comboBox] = comboBox.SelectedValue;
      ApplyFilters();
    }

    /// <summary>
    /// A page starts unfiltered: the combo boxes show no entry and an earlier page's filter on the
    /// same table is dropped.
    /// </summary>
    protected override void OnLoad(EventArgs e) {
      base.OnLoad(e);
      filterValues.Clear();
      foreach (ComboBox comboBox in filterColumns.Keys)
        comboBox.SelectedIndex = -1;
      if (filterColumns.Count > 0)
        ApplyFilters();
    }
  }
}
