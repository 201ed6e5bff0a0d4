/*
 * Shows rows of a data link in a grid and lets the user create, edit or delete them from toolbar
 * buttons, keys or double-click. Create and edit open a modal EditForm that holds the control from
 * CreateEditControl. After the dialog closes, the data link's pending row is committed with
 * EndEdit or rolled back with CancelEdit. Derived controls hand their grid over through ListView
 * and can override the virtual hooks for editing, deleting and the edit control.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace CrmDemo {
  public class BaseListControl : BaseControl {
    #region Designer Generated Code
    public ToolStrip toolStrip;
    private ToolStripButton btCreate;
    private ToolStripSeparator tsSeparator;
    private ToolStripButton btEdit;
    private ToolStripButton btDelete;
    private DataGridView listView;
    
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }
    
    /// <summary>
    /// Runs after BaseControl's constructor, so dataLink already exists when BeginInit is called on
    /// it; the grid itself is not created here.
    /// </summary>
    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseListControl));
      this.toolStrip = new ToolStrip();
      this.btCreate = new ToolStripButton();
      this.tsSeparator = new ToolStripSeparator();
      this.btEdit = new ToolStripButton();
      this.btDelete = new ToolStripButton();
      ((System.ComponentModel.ISupportInitialize)(this.dataLink)).BeginInit();
      this.toolStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // toolStrip
      // 
      this.toolStrip.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
      this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
      this.toolStrip.Items.AddRange(new ToolStripItem[] {
            this.btCreate,
            this.tsSeparator,
            this.btEdit,
            this.btDelete});
      this.toolStrip.Location = new Point(0, 0);
      this.toolStrip.Name = "toolStrip";
      this.toolStrip.RenderMode = ToolStripRenderMode.System;
      this.toolStrip.Size = new Size(341, 25);
      this.toolStrip.TabIndex = 0;
      this.toolStrip.Text = "toolStrip";
      // 
      // btCreate
      // 
      this.btCreate.Image = (Image)(resources.GetObject("btCreate.Image"));
      this.btCreate.ImageTransparentColor = Color.Magenta;
      this.btCreate.Name = "btCreate";
      this.btCreate.Size = new Size(58, 22);
      this.btCreate.Text = "Create";
      this.btCreate.ToolTipText = "Create (Ins)";
      this.btCreate.Click += new EventHandler(this.btCreate_Click);
      // 
      // tsSeparator
      // 
      this.tsSeparator.Name = "tsSeparator";
      this.tsSeparator.Size = new Size(6, 25);
      // 
      // btEdit
      // 
      this.btEdit.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.btEdit.Image = (Image)(resources.GetObject("btEdit.Image"));
      this.btEdit.ImageTransparentColor = Color.Magenta;
      this.btEdit.Name = "btEdit";
      this.btEdit.Size = new Size(23, 22);
      this.btEdit.Text = "Edit";
      this.btEdit.ToolTipText = "Edit (Ctrl+Enter)";
      this.btEdit.Click += new EventHandler(this.btEdit_Click);
      // 
      // btDelete
      // 
      this.btDelete.DisplayStyle = ToolStripItemDisplayStyle.Image;
      this.btDelete.Image = (Image)(resources.GetObject("btDelete.Image"));
      this.btDelete.ImageTransparentColor = Color.Magenta;
      this.btDelete.Name = "btDelete";
      this.btDelete.Size = new Size(23, 22);
      this.btDelete.Text = "Delete";
      this.btDelete.ToolTipText = "Delete (Del)";
      this.btDelete.Click += new EventHandler(this.btDelete_Click);
      // 
      // BaseListControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.Controls.Add(this.toolStrip);
      this.Name = "BaseListControl";
      this.Size = new Size(341, 294);
      ((System.ComponentModel.ISupportInitialize)(this.dataLink)).EndInit();
      this.toolStrip.ResumeLayout(false);
      this.toolStrip.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    private System.ComponentModel.IContainer components = null;

    public BaseListControl() {
      InitializeComponent();
    }

    /// <summary>
    /// The using block disposes the form once ShowDialog returns; only the dialog result is passed
    /// back.
    /// </summary>
    protected virtual DialogResult ShowEditForm(bool newRow) {
      using (EditForm editForm = new EditForm()) {
        editForm.SetEditControl(CreateEditControl());
        return editForm.ShowDialog();
      }
    }

    /// <summary>
    /// AddNew makes the new row current before the dialog opens, so the editor binds to it.
    /// Cancelling the dialog discards the row; so does a failed save, after its message is shown.
    /// </summary>
    protected virtual bool NewRow() {
      dataLink.AddNew();
      if (ShowEditForm(true) == DialogResult.OK) {
        try {
          dataLink.EndEdit();
          return true;
        }
        catch (Exception e) {
          MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
      dataLink.CancelEdit();
      return false;
    }

    /// <summary>
    /// Edits the current row in place; any outcome other than a successful EndEdit calls
    /// CancelEdit, which reverts the row, and returns false.
    /// </summary>
    protected virtual bool EditRow() {
      if (ShowEditForm(false) == DialogResult.OK) {
        try {
          dataLink.EndEdit();
          return true;
        }
        catch (Exception e) {
          MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }

      dataLink.CancelEdit();
      return false;
    }

    protected virtual void DeleteRow() {
      dataLink.RemoveCurrent();
    }

    /// <summary>
    /// The link's DataSource must be a DataTable or the cast throws; the filter uses DataView
    /// RowFilter expression syntax.
    /// </summary>
    protected void SetFilter(string filter) {
      ((DataTable)dataLink.DataSource).DefaultView.RowFilter = filter;
    }

    protected virtual Control CreateEditControl() {
      return new BaseControl();
    }

    /// <summary>
    /// Write-only: each grid assigned here gets the double-click and key handlers that open the
    /// editor.
    /// </summary>
    protected DataGridView ListView {
      set {
        listView = value;
        listView.CellDoubleClick += new DataGridViewCellEventHandler(listView_CellDoubleClick);
        listView.KeyUp += new KeyEventHandler(listView_KeyUp);
      }
    }

    private void listView_CellDoubleClick(object sender, DataGridViewCellEventArgs e) {
      // Row index -1 is the column header, so double-clicking the header does not open the editor.
      if (e.RowIndex != -1)
        EditRow();
    }

    private void listView_KeyUp(object sender, KeyEventArgs e) {
      // Insert creates a row and Ctrl+Enter edits the current one, matching the button tooltips.
      if (e.KeyCode == Keys.Insert)
        NewRow();
      else if (e.Control && e.KeyCode == Keys.Return)
        EditRow();
    }

    private void btCreate_Click(object sender, EventArgs e) {
      NewRow();
    }

    private void btEdit_Click(object sender, EventArgs e) {
      EditRow();
    }

    private void btDelete_Click(object sender, EventArgs e) {
      // Removes the current row at once through the data link, with no prompt.
      DeleteRow();
    }

  }
}
