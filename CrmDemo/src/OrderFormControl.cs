/*
 * Lays out an editor for one Orders row. Two text boxes bind OrderID and OrderDate. Two drop-down
 * lists take company names and contact last names from their own links, and each list's
 * SelectedValue writes CompanyID or ContactID into the row.
 */
using System.Drawing;
using System.Windows.Forms;
using Devart.Common;
using Devart.Data;

namespace CrmDemo {
  /// <summary>
  /// Editor for one Orders row; company and contact are picked by name from their tables. Every field
  /// binds through dataLink, so edits land in whichever row the link currently points at.
  /// </summary>
  public class OrderFormControl : BaseControl {
    #region Designer Generated Code
    private TextBox orderIDTextBox;
    private Label orderIDLabel;
    private TextBox orderDateTextBox;
    private Label orderDateLabel;
    /// <summary>
    /// Supplies only the company list; dataLink, not this link, holds the edited Orders row.
    /// </summary>
    private DataLink companyLink;
    private ComboBox companyIDComboBox;
    private Label companyIDLabel;
    private DataLink contactLink;
    private ComboBox contactIDComboBox;
    private Label contactIDLabel;
    private System.ComponentModel.IContainer components = null;
    #endregion

    public OrderFormControl() {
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
      this.orderIDTextBox = new TextBox();
      this.orderIDLabel = new Label();
      this.orderDateTextBox = new TextBox();
      this.orderDateLabel = new Label();
      this.companyLink = new DataLink();
      this.companyIDComboBox = new ComboBox();
      this.companyIDLabel = new Label();
      this.contactLink = new DataLink();
      this.contactIDComboBox = new ComboBox();
      this.contactIDLabel = new Label();
      ((System.ComponentModel.ISupportInitialize)(this.dataLink)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.companyLink)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.contactLink)).BeginInit();
      this.SuspendLayout();
      this.dataLink.DataSource = GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.Orders");
      this.dataLink.Owner = this;
      this.orderIDTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.orderIDTextBox.DataBindings.Add(new Binding("Text", this.dataLink, "OrderID", true));
      this.orderIDTextBox.Location = new Point(86, 12);
      this.orderIDTextBox.Name = "orderIDTextBox";
      this.orderIDTextBox.Size = new Size(155, 20);
      this.orderIDTextBox.TabIndex = 0;
      this.orderIDLabel.AutoSize = true;
      this.orderIDLabel.Location = new Point(6, 15);
      this.orderIDLabel.Name = "orderIDLabel";
      this.orderIDLabel.TabIndex = 1;
      this.orderIDLabel.Text = "Order ID:";
      this.orderDateTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.orderDateTextBox.DataBindings.Add(new Binding("Text", this.dataLink, "OrderDate", true));
      this.orderDateTextBox.Location = new Point(86, 37);
      this.orderDateTextBox.Name = "orderDateTextBox";
      this.orderDateTextBox.Size = new Size(155, 20);
      this.orderDateTextBox.TabIndex = 2;
      this.orderDateLabel.AutoSize = true;
      this.orderDateLabel.Location = new Point(6, 40);
      this.orderDateLabel.Name = "orderDateLabel";
      this.orderDateLabel.TabIndex = 3;
      this.orderDateLabel.Text = "Order Date:";
      this.companyLink.Name = "companyLink";
      this.companyLink.Synchronized = false;
      this.companyLink.DataSource = GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.Company");
      this.companyLink.Owner = this;
      this.companyIDComboBox.DataBindings.Add(new Binding("SelectedValue", this.dataLink, "CompanyID", true));
      this.companyIDComboBox.DataSource = this.companyLink;
      this.companyIDComboBox.DisplayMember = "CompanyName";
      this.companyIDComboBox.FormattingEnabled = true;
      this.companyIDComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
      this.companyIDComboBox.Location = new Point(327, 12);
      this.companyIDComboBox.Name = "companyIDComboBox";
      this.companyIDComboBox.Size = new Size(155, 21);
      this.companyIDComboBox.TabIndex = 4;
      this.companyIDComboBox.ValueMember = "CompanyID";
      this.companyIDLabel.AutoSize = true;
      this.companyIDLabel.Location = new Point(247, 15);
      this.companyIDLabel.Name = "companyIDLabel";
      this.companyIDLabel.TabIndex = 5;
      this.companyIDLabel.Text = "Company:";
      this.contactLink.Name = "contactLink";
      this.contactLink.Synchronized = false;
      this.contactLink.DataSource = GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.PersonContact");
      this.contactLink.Owner = this;
      this.contactIDComboBox.DataBindings.Add(new Binding("SelectedValue", this.dataLink, "ContactID", true));
      this.contactIDComboBox.DataSource = this.contactLink;
      this.contactIDComboBox.DisplayMember = "LastName";
      this.contactIDComboBox.FormattingEnabled = true;
      this.contactIDComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
      this.contactIDComboBox.Location = new Point(327, 37);
      this.contactIDComboBox.Name = "contactIDComboBox";
      this.contactIDComboBox.Size = new Size(155, 21);
      this.contactIDComboBox.TabIndex = 6;
      this.contactIDComboBox.ValueMember = "ContactID";
      this.contactIDLabel.AutoSize = true;
      this.contactIDLabel.Location = new Point(247, 40);
      this.contactIDLabel.Name = "contactIDLabel";
      this.contactIDLabel.TabIndex = 7;
      this.contactIDLabel.Text = "Contact:";
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.Controls.Add(this.companyIDLabel);
      this.Controls.Add(this.companyIDComboBox);
      this.Controls.Add(this.contactIDLabel);
      this.Controls.Add(this.contactIDComboBox);
      this.Controls.Add(this.orderIDLabel);
      this.Controls.Add(this.orderIDTextBox);
      this.Controls.Add(this.orderDateLabel);
      this.Controls.Add(this.orderDateTextBox);
      this.Name = "OrderFormControl";
      this.Size = new Size(494, 70);
      ((System.ComponentModel.ISupportInitialize)(this.dataLink)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.companyLink)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.contactLink)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion
  }
}
