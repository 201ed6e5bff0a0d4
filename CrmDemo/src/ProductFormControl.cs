/*
 * Lays out an editor for one Products row. Text boxes bind ProductID, ProductName and Price. A
 * drop-down list takes category names from categoryLink, and its SelectedValue writes CategoryID
 * into the row.
 */
using System.Drawing;
using System.Windows.Forms;
using Devart.Common;
using Devart.Data;

namespace CrmDemo {
  /// <summary>
  /// Editor for one Products row; the category is picked by name from ProductCategories. Every field
  /// binds through dataLink, so edits land in whichever row the link currently points at.
  /// </summary>
  public class ProductFormControl : BaseControl {
    #region Designer Generated Code
    private TextBox productIDTextBox;
    private Label productIDLabel;
    private TextBox productNameTextBox;
    private Label productNameLabel;
    /// <summary>
    /// Supplies only the category list; dataLink, not this link, holds the edited Products row.
    /// </summary>
    private DataLink categoryLink;
    private ComboBox categoryIDComboBox;
    private Label categoryIDLabel;
    private TextBox priceTextBox;
    private Label priceLabel;
    private System.ComponentModel.IContainer components = null;
    #endregion

    public ProductFormControl() {
      InitializeComponent();
    }

    #region Dispose
    /// <summary>
    /// Disposes the components container when present, then the base class.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }
    #endregion

    #region Designer Generated Code
    private void InitializeComponent() {
      this.productIDTextBox = new TextBox();
      this.productIDLabel = new Label();
      this.productNameTextBox = new TextBox();
      this.productNameLabel = new Label();
      this.categoryLink = new DataLink();
      this.categoryIDComboBox = new ComboBox();
      this.categoryIDLabel = new Label();
      this.priceTextBox = new TextBox();
      this.priceLabel = new Label();
      ((System.ComponentModel.ISupportInitialize)(this.dataLink)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.categoryLink)).BeginInit();
      this.SuspendLayout();
      this.dataLink.DataSource = GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.Products");
      this.dataLink.Owner = this;
      this.productIDTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.productIDTextBox.DataBindings.Add(new Binding("Text", this.dataLink, "ProductID", true));
      this.productIDTextBox.Location = new Point(86, 12);
      this.productIDTextBox.Name = "productIDTextBox";
      this.productIDTextBox.Size = new Size(155, 20);
      this.productIDTextBox.TabIndex = 0;
      this.productIDLabel.AutoSize = true;
      this.productIDLabel.Location = new Point(6, 15);
      this.productIDLabel.Name = "productIDLabel";
      this.productIDLabel.TabIndex = 1;
      this.productIDLabel.Text = "Product ID:";
      this.productNameTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.productNameTextBox.DataBindings.Add(new Binding("Text", this.dataLink, "ProductName", true));
      this.productNameTextBox.Location = new Point(86, 37);
      this.productNameTextBox.Name = "productNameTextBox";
      this.productNameTextBox.Size = new Size(155, 20);
      this.productNameTextBox.TabIndex = 2;
      this.productNameLabel.AutoSize = true;
      this.productNameLabel.Location = new Point(6, 40);
      this.productNameLabel.Name = "productNameLabel";
      this.productNameLabel.TabIndex = 3;
      this.productNameLabel.Text = "Name:";
      this.categoryLink.Name = "categoryLink";
      this.categoryLink.Synchronized = true;
      this.categoryLink.DataSource = GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.ProductCategories");
      this.categoryLink.Owner = this;
      this.categoryIDComboBox.DataBindings.Add(new Binding("SelectedValue", this.dataLink, "CategoryID", true));
      this.categoryIDComboBox.DataSource = this.categoryLink;
      this.categoryIDComboBox.DisplayMember = "CategoryName";
      this.categoryIDComboBox.FormattingEnabled = true;
      this.categoryIDComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
      this.categoryIDComboBox.Location = new Point(327, 12);
      this.categoryIDComboBox.Name = "categoryIDComboBox";
      this.categoryIDComboBox.Size = new Size(155, 21);
      this.categoryIDComboBox.TabIndex = 4;
      this.categoryIDComboBox.ValueMember = "CategoryID";
      this.categoryIDLabel.AutoSize = true;
      this.categoryIDLabel.Location = new Point(247, 15);
      this.categoryIDLabel.Name = "categoryIDLabel";
      this.categoryIDLabel.TabIndex = 5;
      this.categoryIDLabel.Text = "Category:";
      this.priceTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.priceTextBox.DataBindings.Add(new Binding("Text", this.dataLink, "Price", true));
      this.priceTextBox.Location = new Point(327, 37);
      this.priceTextBox.Name = "priceTextBox";
      this.priceTextBox.Size = new Size(155, 20);
      this.priceTextBox.TabIndex = 6;
      this.priceLabel.AutoSize = true;
      this.priceLabel.Location = new Point(247, 40);
      this.priceLabel.Name = "priceLabel";
      this.priceLabel.TabIndex = 7;
      this.priceLabel.Text = "Price:";
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.Controls.Add(this.categoryIDLabel);
      this.Controls.Add(this.categoryIDComboBox);
      this.Controls.Add(this.productIDLabel);
      this.Controls.Add(this.productIDTextBox);
      this.Controls.Add(this.productNameLabel);
      this.Controls.Add(this.productNameTextBox);
      this.Controls.Add(this.priceLabel);
      this.Controls.Add(this.priceTextBox);
      this.Name = "ProductFormControl";
      this.Size = new Size(494, 70);
      ((System.ComponentModel.ISupportInitialize)(this.dataLink)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.categoryLink)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion
  }
}
