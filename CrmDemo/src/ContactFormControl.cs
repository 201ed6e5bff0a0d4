/*
 * Lays out a two-column form that edits a contact record, with each text box binding its Text to
 * one PersonContact column through the inherited dataLink. The company is picked from a combo that
 * lists the Company table through a second link, while its selected value is bound back to the
 * contact.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Common;
using Devart.Data;

namespace CrmDemo {
  /// <summary>
  /// Editor for one PersonContact row. Every field binds through dataLink, so edits land in
  /// whichever row the link currently points at.
  /// </summary>
  public class ContactFormControl : BaseControl {
    #region Designer Generated Code
    private TextBox contactIDTextBox;
    private Label contactIDLabel;
    private TextBox titleTextBox;
    private Label titleLabel;
    private TextBox firstNameTextBox;
    private Label firstNameLabel;
    private TextBox middleNameTextBox;
    private Label middleNameLabel;
    private TextBox lastNameTextBox;
    private Label lastNameLabel;
    private Label companyLabel;
    private TextBox homePhoneTextBox;
    private Label homePhoneLabel;
    private TextBox mobilePhoneTextBox;
    private Label mobilePhoneLabel;
    private TextBox addressTitleTextBox;
    private Label addressTitleLabel;
    private TextBox addressTextBox;
    private Label addressLabel;
    private TextBox cityTextBox;
    private Label cityLabel;
    private TextBox regionTextBox;
    private Label regionLabel;
    private TextBox postalCodeTextBox;
    private Label postalCodeLabel;
    private TextBox countryTextBox;
    private Label countryLabel;
    private TextBox phoneTextBox;
    private Label phoneLabel;
    private TextBox faxTextBox;
    private Label faxLabel;
    /// <summary>
    /// Feeds only the company combo's list, while the contact's own values stay on dataLink.
    /// </summary>
    private DataLink companyLink;
    /// <summary>
    /// Lists CompanyName from the Company table but writes the picked CompanyID into the contact's
    /// CompanyID column.
    /// </summary>
    private ComboBox companyNameComboBox;
    private System.ComponentModel.IContainer components = null;
    #endregion

    public ContactFormControl() {
      InitializeComponent();
      // Must run after InitializeComponent, which adds the ID binding as this text box's only
      // binding, at index 0.
      contactIDTextBox.DataBindings[0].FormattingEnabled = false;
    }

    #region Dispose
    protected override void Dispose(bool disposing) {
      if (disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }
    #endregion

    #region Designer Generated Code
    /// <summary>
    /// Both links take their tables by name from GlobalComponentsCache. Each link's BeginInit comes
    /// before its source is set, and its EndInit only after every binding is added.
    /// </summary>
    private void InitializeComponent() {
      this.contactIDTextBox = new TextBox();
      this.contactIDLabel = new Label();
      this.titleTextBox = new TextBox();
      this.titleLabel = new Label();
      this.firstNameTextBox = new TextBox();
      this.firstNameLabel = new Label();
      this.middleNameTextBox = new TextBox();
      this.middleNameLabel = new Label();
      this.lastNameTextBox = new TextBox();
      this.lastNameLabel = new Label();
      this.companyLabel = new Label();
      this.homePhoneTextBox = new TextBox();
      this.homePhoneLabel = new Label();
      this.mobilePhoneTextBox = new TextBox();
      this.mobilePhoneLabel = new Label();
      this.addressTitleTextBox = new TextBox();
      this.addressTitleLabel = new Label();
      this.addressTextBox = new TextBox();
      this.addressLabel = new Label();
      this.cityTextBox = new TextBox();
      this.cityLabel = new Label();
      this.regionTextBox = new TextBox();
      this.regionLabel = new Label();
      this.postalCodeTextBox = new TextBox();
      this.postalCodeLabel = new Label();
      this.countryTextBox = new TextBox();
      this.countryLabel = new Label();
      this.phoneTextBox = new TextBox();
      this.phoneLabel = new Label();
      this.faxTextBox = new TextBox();
      this.faxLabel = new Label();
      this.companyLink = new DataLink();
      this.companyNameComboBox = new ComboBox();
      ((System.ComponentModel.ISupportInitialize)(this.dataLink)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.companyLink)).BeginInit();
      this.SuspendLayout();
      // 
      // dataLink
      // 
      this.dataLink.DataSource = GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.PersonContact");
      this.dataLink.Owner = this;
      // 
      // contactIDTextBox
      // 
      this.contactIDTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.contactIDTextBox.DataBindings.Add(new Binding("Text", this.dataLink, "ContactID", true));
      this.contactIDTextBox.Location = new Point(86, 12);
      this.contactIDTextBox.Name = "contactIDTextBox";
      this.contactIDTextBox.Size = new Size(155, 20);
      this.contactIDTextBox.TabIndex = 0;
      // 
      // contactIDLabel
      // 
      this.contactIDLabel.AutoSize = true;
      this.contactIDLabel.Location = new Point(6, 15);
      this.contactIDLabel.Name = "contactIDLabel";
      this.contactIDLabel.Size = new Size(61, 13);
      this.contactIDLabel.TabIndex = 1;
      this.contactIDLabel.Text = "Contact ID:";
      // 
      // titleTextBox
      // 
      this.titleTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.titleTextBox.DataBindings.Add(new Binding("Text", this.dataLink, "Title", true));
      this.titleTextBox.Location = new Point(86, 37);
      this.titleTextBox.Name = "titleTextBox";
      this.titleTextBox.Size = new Size(155, 20);
      this.titleTextBox.TabIndex = 2;
      // 
      // titleLabel
      // 
      this.titleLabel.AutoSize = true;
      this.titleLabel.Location = new Point(6, 40);
      this.titleLabel.Name = "titleLabel";
      this.titleLabel.Size = new Size(30, 13);
      this.titleLabel.TabIndex = 3;
      this.titleLabel.Text = "Title:";
      // 
      // firstNameTextBox
      // 
      this.firstNameTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.firstNameTextBox.DataBindings.Add(new Binding("Text", this.dataLink, "FirstName", true));
      this.firstNameTextBox.Location = new Point(86, 62);
      this.firstNameTextBox.Name = "firstNameTextBox";
      this.firstNameTextBox.Size = new Size(155, 20);
      this.firstNameTextBox.TabIndex = 4;
      // 
      // firstNameLabel
      // 
      this.firstNameLabel.AutoSize = true;
      this.firstNameLabel.Location = new Point(6, 65);
      this.firstNameLabel.Name = "firstNameLabel";
      this.firstNameLabel.Size = new Size(60, 13);
      this.firstNameLabel.TabIndex = 5;
      this.firstNameLabel.Text = "First Name:";
      // 
      // middleNameTextBox
      // 
      this.middleNameTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.middleNameTextBox.DataBindings.Add(new Binding("Text", this.dataLink, "MiddleName", true));
      this.middleNameTextBox.Location = new Point(86, 87);
      this.middleNameTextBox.Name = "middleNameTextBox";
      this.middleNameTextBox.Size = new Size(155, 20);
      this.middleNameTextBox.TabIndex = 6;
      // 
      // middleNameLabel
      // 
      this.middleNameLabel.AutoSize = true;
      this.middleNameLabel.Location = new Point(6, 90);
      this.middleNameLabel.Name = "middleNameLabel";
      this.middleNameLabel.Size = new Size(72, 13);
      this.middleNameLabel.TabIndex = 7;
      this.middleNameLabel.Text = "Middle Name:";
      // 
      // lastNameTextBox
      // 
      this.lastNameTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.lastNameTextBox.DataBindings.Add(new Binding("Text", this.dataLink, "LastName", true));
      this.lastNameTextBox.Location = new Point(86, 112);
      this.lastNameTextBox.Name = "lastNameTextBox";
      this.lastNameTextBox.Size = new Size(155, 20);
      this.lastNameTextBox.TabIndex = 8;
      // 
      // lastNameLabel
      // 
      this.lastNameLabel.AutoSize = true;
      this.lastNameLabel.Location = new Point(6, 115);
      this.lastNameLabel.Name = "lastNameLabel";
      this.lastNameLabel.Size = new Size(61, 13);
      this.lastNameLabel.TabIndex = 9;
      this.lastNameLabel.Text = "Last Name:";
      // 
      // companyLabel
      // 
      this.companyLabel.AutoSize = true;
      this.companyLabel.Location = new Point(6, 140);
      this.companyLabel.Name = "companyLabel";
      this.companyLabel.Size = new Size(54, 13);
      this.companyLabel.TabIndex = 11;
      this.companyLabel.Text = "Company:";
      // 
      // homePhoneTextBox
      // 
      this.homePhoneTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.homePhoneTextBox.DataBindings.Add(new Binding("Text", this.dataLink, "HomePhone", true));
      this.homePhoneTextBox.Location = new Point(86, 162);
      this.homePhoneTextBox.Name = "homePhoneTextBox";
      this.homePhoneTextBox.Size = new Size(155, 20);
      this.homePhoneTextBox.TabIndex = 12;
      // 
      // homePhoneLabel
      // 
      this.homePhoneLabel.AutoSize = true;
      this.homePhoneLabel.Location = new Point(6, 165);
      this.homePhoneLabel.Name = "homePhoneLabel";
      this.homePhoneLabel.Size = new Size(72, 13);
      this.homePhoneLabel.TabIndex = 13;
      this.homePhoneLabel.Text = "Home Phone:";
      // 
      // mobilePhoneTextBox
      // 
      this.mobilePhoneTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.mobilePhoneTextBox.DataBindings.Add(new Binding("Text", this.dataLink, "MobilePhone", true));
      this.mobilePhoneTextBox.Location = new Point(86, 187);
      this.mobilePhoneTextBox.Name = "mobilePhoneTextBox";
      this.mobilePhoneTextBox.Size = new Size(155, 20);
      this.mobilePhoneTextBox.TabIndex = 14;
      // 
      // mobilePhoneLabel
      // 
      this.mobilePhoneLabel.AutoSize = true;
      this.mobilePhoneLabel.Location = new Point(6, 190);
      this.mobilePhoneLabel.Name = "mobilePhoneLabel";
      this.mobilePhoneLabel.Size = new Size(75, 13);
      this.mobilePhoneLabel.TabIndex = 15;
      this.mobilePhoneLabel.Text = "Mobile Phone:";
      // 
      // addressTitleTextBox
      // 
      this.addressTitleTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.addressTitleTextBox.DataBindings.Add(new Binding("Text", this.dataLink, "AddressTitle", true));
      this.addressTitleTextBox.Location = new Point(327, 12);
      this.addressTitleTextBox.Name = "addressTitleTextBox";
      this.addressTitleTextBox.Size = new Size(155, 20);
      this.addressTitleTextBox.TabIndex = 16;
      // 
      // addressTitleLabel
      // 
      this.addressTitleLabel.AutoSize = true;
      this.addressTitleLabel.Location = new Point(247, 15);
      this.addressTitleLabel.Name = "addressTitleLabel";
      this.addressTitleLabel.Size = new Size(71, 13);
      this.addressTitleLabel.TabIndex = 17;
      this.addressTitleLabel.Text = "Address Title:";
      // 
      // addressTextBox
      // 
      this.addressTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.addressTextBox.DataBindings.Add(new Binding("Text", this.dataLink, "Address", true));
      this.addressTextBox.Location = new Point(327, 37);
      this.addressTextBox.Name = "addressTextBox";
      this.addressTextBox.Size = new Size(155, 20);
      this.addressTextBox.TabIndex = 18;
      // 
      // addressLabel
      // 
      this.addressLabel.AutoSize = true;
      this.addressLabel.Location = new Point(247, 40);
      this.addressLabel.Name = "addressLabel";
      this.addressLabel.Size = new Size(48, 13);
      this.addressLabel.TabIndex = 19;
      this.addressLabel.Text = "Address:";
      // 
      // cityTextBox
      // 
      this.cityTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.cityTextBox.DataBindings.Add(new Binding("Text", this.dataLink, "City", true));
      this.cityTextBox.Location = new Point(327, 62);
      this.cityTextBox.Name = "cityTextBox";
      this.cityTextBox.Size = new Size(155, 20);
      this.cityTextBox.TabIndex = 20;
      // 
      // cityLabel
      // 
      this.cityLabel.AutoSize = true;
      this.cityLabel.Location = new Point(247, 65);
      this.cityLabel.Name = "cityLabel";
      this.cityLabel.Size = new Size(27, 13);
      this.cityLabel.TabIndex = 21;
      this.cityLabel.Text = "City:";
      // 
      // regionTextBox
      // 
      this.regionTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.regionTextBox.DataBindings.Add(new Binding("Text", this.dataLink, "Region", true));
      this.regionTextBox.Location = new Point(327, 87);
      this.regionTextBox.Name = "regionTextBox";
      this.regionTextBox.Size = new Size(155, 20);
      this.regionTextBox.TabIndex = 22;
      // 
      // regionLabel
      // 
      this.regionLabel.AutoSize = true;
      this.regionLabel.Location = new Point(247, 90);
      this.regionLabel.Name = "regionLabel";
      this.regionLabel.Size = new Size(44, 13);
      this.regionLabel.TabIndex = 23;
      this.regionLabel.Text = "Region:";
      // 
      // postalCodeTextBox
      // 
      this.postalCodeTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.postalCodeTextBox.DataBindings.Add(new Binding("Text", this.dataLink, "PostalCode", true));
      this.postalCodeTextBox.Location = new Point(327, 112);
      this.postalCodeTextBox.Name = "postalCodeTextBox";
      this.postalCodeTextBox.Size = new Size(155, 20);
      this.postalCodeTextBox.TabIndex = 24;
      // 
      // postalCodeLabel
      // 
      this.postalCodeLabel.AutoSize = true;
      this.postalCodeLabel.Location = new Point(247, 115);
      this.postalCodeLabel.Name = "postalCodeLabel";
      this.postalCodeLabel.Size = new Size(67, 13);
      this.postalCodeLabel.TabIndex = 25;
      this.postalCodeLabel.Text = "Postal Code:";
      // 
      // countryTextBox
      // 
      this.countryTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.countryTextBox.DataBindings.Add(new Binding("Text", this.dataLink, "Country", true));
      this.countryTextBox.Location = new Point(327, 137);
      this.countryTextBox.Name = "countryTextBox";
      this.countryTextBox.Size = new Size(155, 20);
      this.countryTextBox.TabIndex = 26;
      // 
      // countryLabel
      // 
      this.countryLabel.AutoSize = true;
      this.countryLabel.Location = new Point(247, 140);
      this.countryLabel.Name = "countryLabel";
      this.countryLabel.Size = new Size(46, 13);
      this.countryLabel.TabIndex = 27;
      this.countryLabel.Text = "Country:";
      // 
      // phoneTextBox
      // 
      this.phoneTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.phoneTextBox.DataBindings.Add(new Binding("Text", this.dataLink, "Phone", true));
      this.phoneTextBox.Location = new Point(327, 162);
      this.phoneTextBox.Name = "phoneTextBox";
      this.phoneTextBox.Size = new Size(155, 20);
      this.phoneTextBox.TabIndex = 28;
      // 
      // phoneLabel
      // 
      this.phoneLabel.AutoSize = true;
      this.phoneLabel.Location = new Point(247, 165);
      this.phoneLabel.Name = "phoneLabel";
      this.phoneLabel.Size = new Size(41, 13);
      this.phoneLabel.TabIndex = 29;
      this.phoneLabel.Text = "Phone:";
      // 
      // faxTextBox
      // 
      this.faxTextBox.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
      this.faxTextBox.DataBindings.Add(new Binding("Text", this.dataLink, "Fax", true));
      this.faxTextBox.Location = new Point(327, 187);
      this.faxTextBox.Name = "faxTextBox";
      this.faxTextBox.Size = new Size(155, 20);
      this.faxTextBox.TabIndex = 30;
      // 
      // faxLabel
      // 
      this.faxLabel.AutoSize = true;
      this.faxLabel.Location = new Point(247, 190);
      this.faxLabel.Name = "faxLabel";
      this.faxLabel.Size = new Size(27, 13);
      this.faxLabel.TabIndex = 31;
      this.faxLabel.Text = "Fax:";
      // 
      // companyLink
      // 
      this.companyLink.Name = "companyLink";
      this.companyLink.Synchronized = false;
      this.companyLink.DataSource = GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet.Company");
      this.companyLink.Owner = this;
      // 
      // companyNameComboBox
      // 
      this.companyNameComboBox.DataBindings.Add(new Binding("SelectedValue", this.dataLink, "CompanyID", true));
      this.companyNameComboBox.DataSource = this.companyLink;
      this.companyNameComboBox.DisplayMember = "CompanyName";
      this.companyNameComboBox.FormattingEnabled = true;
      this.companyNameComboBox.Location = new Point(86, 137);
      this.companyNameComboBox.Name = "companyNameComboBox";
      this.companyNameComboBox.Size = new Size(155, 21);
      this.companyNameComboBox.TabIndex = 10;
      this.companyNameComboBox.ValueMember = "CompanyID";
      // 
      // ContactFormControl
      // 
      this.AutoScaleDimensions = new SizeF(6F, 13F);
      this.Controls.Add(this.companyNameComboBox);
      this.Controls.Add(this.faxLabel);
      this.Controls.Add(this.faxTextBox);
      this.Controls.Add(this.phoneLabel);
      this.Controls.Add(this.phoneTextBox);
      this.Controls.Add(this.countryLabel);
      this.Controls.Add(this.countryTextBox);
      this.Controls.Add(this.postalCodeLabel);
      this.Controls.Add(this.postalCodeTextBox);
      this.Controls.Add(this.regionLabel);
      this.Controls.Add(this.regionTextBox);
      this.Controls.Add(this.cityLabel);
      this.Controls.Add(this.cityTextBox);
      this.Controls.Add(this.addressLabel);
      this.Controls.Add(this.addressTextBox);
      this.Controls.Add(this.addressTitleLabel);
      this.Controls.Add(this.addressTitleTextBox);
      this.Controls.Add(this.mobilePhoneLabel);
      this.Controls.Add(this.mobilePhoneTextBox);
      this.Controls.Add(this.homePhoneLabel);
      this.Controls.Add(this.homePhoneTextBox);
      this.Controls.Add(this.companyLabel);
      this.Controls.Add(this.lastNameLabel);
      this.Controls.Add(this.lastNameTextBox);
      this.Controls.Add(this.middleNameLabel);
      this.Controls.Add(this.middleNameTextBox);
      this.Controls.Add(this.firstNameLabel);
      this.Controls.Add(this.firstNameTextBox);
      this.Controls.Add(this.titleLabel);
      this.Controls.Add(this.titleTextBox);
      this.Controls.Add(this.contactIDLabel);
      this.Controls.Add(this.contactIDTextBox);
      this.Name = "ContactFormControl";
      this.Size = new Size(494, 221);
      ((System.ComponentModel.ISupportInitialize)(this.dataLink)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.companyLink)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }
}
