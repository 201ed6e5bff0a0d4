/*
 * Shows a DbDataTable in a grid at design time, where the user can open, close and update it and
 * page through its rows. StartRecord sets the first row of a page and MaxRecords sets the page
 * size. The constructor opens the table and the tables it references with constraints switched
 * off, and enables the buttons only if that works. Every paging handler changes table.StartRecord,
 * copies it into tbStartRecord and ends in SetupControls. SetupControls enables navigation from
 * StartRecord, MaxRecords and the cached recordCount. recordCount is filled either when a short
 * page shows where the data ends, or by GetRecordCount counting what SelectCommand returns.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace Devart.Common.Design {

  internal class DataTableEditorForm : ComponentEditorForm {
    private System.Windows.Forms.Button btOpen;
    private System.Windows.Forms.Button btClose;
    private System.Windows.Forms.Button btUpdate;
    private System.Windows.Forms.Button btFirst;
    private System.Windows.Forms.Button btLast;
    private System.Windows.Forms.Button btNextPage;
    private System.Windows.Forms.Button btPriorPage;
    private System.Windows.Forms.DataGridView dataGrid;
    private System.Windows.Forms.TextBox tbStartRecord;

    private DbDataTable table;
    /// <summary>
    /// Total rows the select returns, or zero while unknown. Once it is set, the form never resets
    /// it, so later paging relies on the first count.
    /// </summary>
    private int recordCount;
    private System.Windows.Forms.ToolTip toolTip;
    private System.ComponentModel.IContainer components;
    private object helpTopic;

    public DataTableEditorForm(DbDataTable table, object helpTopic) {
      this.helpTopic = helpTopic;
      InitializeComponent();

      toolTip.SetToolTip(btFirst, "First record");
      toolTip.SetToolTip(btLast, "Last record");
      toolTip.SetToolTip(btPriorPage, "Prior page");
      toolTip.SetToolTip(btNextPage, "Next page");

      this.table = table;
      try {
        // A null table throws ArgumentNullException, which is caught without a message and leaves
        // the buttons disabled. Any other failure is shown in a message box.
        GetDependentTables(table, null);

        btOpen.Enabled = true;
        btClose.Enabled = true;
        btUpdate.Enabled = true;
        tbStartRecord.Enabled = true;
      } catch (ArgumentNullException) {
      } catch (Exception E) {
        System.Windows.Forms.MessageBox.Show(E.Message, this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
      }
      // The grid is bound even when opening the table failed.
      dataGrid.DataSource = table;
      SetupControls();
    }


    /// <summary>
    /// Activates the table and, depth first, every table it references through a foreign key in
    /// which it is the child, so parent tables open first. For example, if A refers to B and B
    /// refers to C, the order is C, B, A. Only the outermost call, where list is null, creates the
    /// visited list and switches off EnforceConstraints.
    /// </summary>
    private static void GetDependentTables(DbDataTable table, System.Collections.IList list) {
      if (table == null)
        throw (new ArgumentNullException("table"));

      bool deleteList = list == null;
      bool constraint = false;
      if (deleteList) {
        list = new System.Collections.ArrayList();
        if (table.DataSet != null) {
          constraint = table.DataSet.EnforceConstraints;
          table.DataSet.EnforceConstraints = false;
        }
      }

      // The visited list ends the recursion when tables refer to each other in a cycle.
      if (list.IndexOf(table) == -1)
        list.Add(table);
      else
        return;

      try {
        foreach (Constraint constr in table.Constraints) {
          if (constr is ForeignKeyConstraint) {
            ForeignKeyConstraint keyConstr = (ForeignKeyConstraint)constr;
            if (keyConstr.Table == table &&
              keyConstr.RelatedTable is DbDataTable && keyConstr.RelatedTable != table &&
              list.IndexOf((DbDataTable)keyConstr.RelatedTable) == -1
            )
              GetDependentTables((DbDataTable)keyConstr.RelatedTable, list);
          }
        }

        table.Active = true;
      } finally {
        // Only the outermost call restores the saved EnforceConstraints, even when activation
        // throws.
        if (deleteList && table.DataSet != null)
          table.DataSet.EnforceConstraints = constraint;
      }
    }

    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.btOpen = new System.Windows.Forms.Button();
      this.btClose = new System.Windows.Forms.Button();
      this.btUpdate = new System.Windows.Forms.Button();
      this.tbStartRecord = new System.Windows.Forms.TextBox();
      this.btFirst = new System.Windows.Forms.Button();
      this.btPriorPage = new System.Windows.Forms.Button();
      this.btLast = new System.Windows.Forms.Button();
      this.btNextPage = new System.Windows.Forms.Button();
      this.dataGrid = new System.Windows.Forms.DataGridView();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
      this.SuspendLayout();
      // 
      // btCancel
      // 
      this.btCancel.Location = new System.Drawing.Point(408, 360);
      // 
      // btOK
      // 
      this.btOK.Location = new System.Drawing.Point(328, 360);
      // 
      // btOpen
      // 
      this.btOpen.Location = new System.Drawing.Point(8, 8);
      this.btOpen.Enabled = false;
      this.btOpen.Name = "btOpen";
      this.btOpen.Size = new System.Drawing.Size(65, 23);
      this.btOpen.TabIndex = 0;
      this.btOpen.Text = "Open";
      this.btOpen.Click += new System.EventHandler(this.btOpen_Click);
      // 
      // btClose
      // 
      this.btClose.Location = new System.Drawing.Point(80, 8);
      this.btClose.Enabled = false;
      this.btClose.Name = "btClose";
      this.btClose.Size = new System.Drawing.Size(65, 23);
      this.btClose.TabIndex = 1;
      this.btClose.Text = "Close";
      this.btClose.Click += new System.EventHandler(this.btClose_Click);
      // 
      // btUpdate
      // 
      this.btUpdate.Location = new System.Drawing.Point(152, 8);
      this.btUpdate.Name = "btUpdate";
      this.btUpdate.Enabled = false;
      this.btUpdate.Size = new System.Drawing.Size(65, 23);
      this.btUpdate.TabIndex = 2;
      this.btUpdate.Text = "Update";
      this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
      // 
      // tbStartRecord
      // 
      this.tbStartRecord.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
      this.tbStartRecord.Enabled = false;
      this.tbStartRecord.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.tbStartRecord.Enabled = false;
      this.tbStartRecord.Location = new System.Drawing.Point(365, 9);
      this.tbStartRecord.Name = "tbStartRecord";
      this.tbStartRecord.Size = new System.Drawing.Size(70, 21);
      this.tbStartRecord.TabIndex = 3;
      this.tbStartRecord.Text = "0";
      this.tbStartRecord.TextChanged += new System.EventHandler(this.tbStartRecord_TextChanged);
      // 
      // btFirst
      // 
      this.btFirst.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
      this.btFirst.Enabled = false;
      this.btFirst.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      this.btFirst.Font = new System.Drawing.Font("Symbol", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(2)));
      this.btFirst.Location = new System.Drawing.Point(313, 9);
      this.btFirst.Name = "btFirst";
      this.btFirst.Size = new System.Drawing.Size(27, 21);
      this.btFirst.TabIndex = 4;
      this.btFirst.Text = "<<";
      this.btFirst.Click += new System.EventHandler(this.btFirst_Click);
      // 
      // btPriorPage
      // 
      this.btPriorPage.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
      this.btPriorPage.Enabled = false;
      this.btPriorPage.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      this.btPriorPage.Font = new System.Drawing.Font("Symbol", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(2)));
      this.btPriorPage.Location = new System.Drawing.Point(339, 9);
      this.btPriorPage.Name = "btPriorPage";
      this.btPriorPage.Size = new System.Drawing.Size(27, 21);
      this.btPriorPage.TabIndex = 5;
      this.btPriorPage.Text = "<";
      this.btPriorPage.Click += new System.EventHandler(this.btPriorPage_Click);
      // 
      // btLast
      // 
      this.btLast.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
      this.btLast.Enabled = false;
      this.btLast.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      this.btLast.Font = new System.Drawing.Font("Symbol", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(2)));
      this.btLast.Location = new System.Drawing.Point(460, 9);
      this.btLast.Name = "btLast";
      this.btLast.Size = new System.Drawing.Size(27, 21);
      this.btLast.TabIndex = 7;
      this.btLast.Text = ">>";
      this.btLast.Click += new System.EventHandler(this.btLast_Click);
      // 
      // btNextPage
      // 
      this.btNextPage.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
      this.btNextPage.Enabled = false;
      this.btNextPage.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
      this.btNextPage.Font = new System.Drawing.Font("Symbol", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(2)));
      this.btNextPage.Location = new System.Drawing.Point(434, 9);
      this.btNextPage.Name = "btNextPage";
      this.btNextPage.Size = new System.Drawing.Size(27, 21);
      this.btNextPage.TabIndex = 6;
      this.btNextPage.Text = ">";
      this.btNextPage.Click += new System.EventHandler(this.btNextPage_Click);
      // 
      // dataGrid
      // 
      this.dataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
      this.dataGrid.DataMember = "";
      this.dataGrid.Location = new System.Drawing.Point(8, 40);
      this.dataGrid.Name = "dataGrid";
      this.dataGrid.Size = new System.Drawing.Size(480, 312);
      this.dataGrid.TabIndex = 10;
      this.dataGrid.DataError += new DataGridViewDataErrorEventHandler(this.dataGrid_DataError);
      // 
      // DataTableEditorForm
      // 
      this.ClientSize = new System.Drawing.Size(496, 397);
      this.Controls.Add(this.dataGrid);
      this.Controls.Add(this.btLast);
      this.Controls.Add(this.btNextPage);
      this.Controls.Add(this.btPriorPage);
      this.Controls.Add(this.btFirst);
      this.Controls.Add(this.tbStartRecord);
      this.Controls.Add(this.btUpdate);
      this.Controls.Add(this.btClose);
      this.Controls.Add(this.btOpen);
      this.Name = "DbDataTablePreviewForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Preview Data";
      this.Controls.SetChildIndex(this.btOpen, 0);
      this.Controls.SetChildIndex(this.btClose, 0);
      this.Controls.SetChildIndex(this.btUpdate, 0);
      this.Controls.SetChildIndex(this.tbStartRecord, 0);
      this.Controls.SetChildIndex(this.btFirst, 0);
      this.Controls.SetChildIndex(this.btPriorPage, 0);
      this.Controls.SetChildIndex(this.btNextPage, 0);
      this.Controls.SetChildIndex(this.btLast, 0);
      this.Controls.SetChildIndex(this.dataGrid, 0);
      this.Controls.SetChildIndex(this.btOK, 0);
      this.Controls.SetChildIndex(this.btCancel, 0);
      ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// Stops the grid from raising its own exception dialog for bad cell data.
    /// </summary>
    void dataGrid_DataError(object sender, DataGridViewDataErrorEventArgs e) {
      e.ThrowException = false;
    }

    private void btOpen_Click(object sender, System.EventArgs e) {
      try {
        table.Active = true;
      } catch (Exception E) {
        System.Windows.Forms.MessageBox.Show(E.Message, this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
      }
    }

    private void btClose_Click(object sender, System.EventArgs e) {
      try {
        table.Active = false;
      } catch (Exception E) {
        System.Windows.Forms.MessageBox.Show(E.Message, this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
      }
    }

    private void btUpdate_Click(object sender, System.EventArgs e) {
      try {
        table.Update();
      } catch (Exception E) {
        System.Windows.Forms.MessageBox.Show(E.Message, this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
      }
    }

    private void btFirst_Click(object sender, System.EventArgs e) {
      table.StartRecord = 0;
      tbStartRecord.Text = "0";
      SetupControls();
    }

    private void btPriorPage_Click(object sender, System.EventArgs e) {
      // Moves back one page, never below zero. With StartRecord 250 and MaxRecords 100 it becomes
      // 150; with StartRecord 80 or 100 it becomes 0.
      if (table.StartRecord > table.MaxRecords)
        table.StartRecord -= table.MaxRecords;
      else
        table.StartRecord = 0;
      tbStartRecord.Text = table.StartRecord.ToString();
      SetupControls();
    }

    private void tbStartRecord_TextChanged(object sender, System.EventArgs e) {
      int startRecord;
      // Text that is not a number is ignored, and StartRecord keeps its value.
      if (!int.TryParse(tbStartRecord.Text, out startRecord))
        return;
      table.StartRecord = startRecord;
      SetupControls();
    }

    /// <summary>
    /// Counts the rows only once, by running SelectCommand and reading every row. If the connection
    /// was closed, it is opened here, and CloseConnection closes it again with the reader.
    /// StartRecord then points at the last page: 250 rows with MaxRecords 100 gives 150, and fewer
    /// rows than a page give 0.
    /// </summary>
    private void GetRecordCount() {
      if (recordCount == 0) {
        System.Data.IDbCommand cmd = table.SelectCommand;
        CommandBehavior behavior = CommandBehavior.Default;
        if (cmd.Connection != null) {
          if (cmd.Connection.State == System.Data.ConnectionState.Closed) {
            cmd.Connection.Open();
            behavior = CommandBehavior.CloseConnection;
          }
        }
        System.Data.IDataReader reader = cmd.ExecuteReader(behavior);
        try {
          while (reader.Read())
            recordCount++;
        } finally {
          reader.Close();
        }
      }
      int start = recordCount - table.MaxRecords;
      if (start < 0)
        start = 0;
      this.table.StartRecord = start;
    }

    private void btNextPage_Click(object sender, System.EventArgs e) {
      // While the count is unknown or StartRecord is still below it, this moves forward one page;
      // otherwise it goes to the last page.
      if (recordCount == 0 || table.StartRecord < recordCount)
        table.StartRecord += table.MaxRecords;
      else {
        GetRecordCount();
      }
      tbStartRecord.Text = table.StartRecord.ToString();
      SetupControls();
    }

    private void btLast_Click(object sender, System.EventArgs e) {
      try {
        GetRecordCount();
      } catch (Exception E) {
        System.Windows.Forms.MessageBox.Show(E.Message, this.Text, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Stop);
      }
      // Setting the text raises TextChanged, which applies StartRecord again and calls
      // SetupControls.
      tbStartRecord.Text = table.StartRecord.ToString();
    }

    private void SetupControls() {
      // No table, or MaxRecords of zero (no paging), leaves the navigation controls as they are.
      if (table != null && table.MaxRecords != 0) {
        tbStartRecord.Enabled = true;
        btFirst.Enabled = (table.StartRecord > 0);
        btPriorPage.Enabled = (table.StartRecord > 0);
        // A page shorter than MaxRecords shows where the data ends. For example, StartRecord 200
        // with 37 rows gives recordCount 237, and Next is then disabled because 300 is not below
        // 237.
        if (recordCount == 0 && (this.table.Rows.Count < this.table.MaxRecords))
          recordCount = table.StartRecord + this.table.Rows.Count;
        btNextPage.Enabled = (recordCount == 0 || (table.StartRecord + table.MaxRecords < recordCount));
        btLast.Enabled = btNextPage.Enabled;
      }
    }

    /// <summary>
    /// Returns the help topic given to the constructor.
    /// </summary>
    protected override object Component {
      get {
        return helpTopic;
      }
    }

  }
}
