/*
 * About dialog showing a title, the application version and a short description. OK is both the
 * accept and cancel button, so Enter and Escape close it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CrmDemo.Samples
{
  public class AboutForm : Form
  {
    private Label lbTitle;
    private Label lbText;
    private Button btOK;

    public AboutForm()
    {
      InitializeComponent();
      lbText.Text = "Version " + Application.ProductVersion + "\n\nContacts, companies, orders and products kept in a MySQL " +
        "database; every change is written to the server at once.";
    }

    private void InitializeComponent()
    {
      this.lbTitle = new Label();
      this.lbText = new Label();
      this.btOK = new Button();
      this.SuspendLayout();
      this.lbTitle.AutoSize = true;
      this.lbTitle.Font = new Font("Verdana", 14F, FontStyle.Bold);
      this.lbTitle.Location = new Point(12, 12);
      this.lbTitle.Name = "lbTitle";
      this.lbTitle.Text = "CRM Demo";
      this.lbText.Location = new Point(12, 48);
      this.lbText.Name = "lbText";
      this.lbText.Size = new Size(320, 80);
      this.btOK.DialogResult = DialogResult.OK;
      this.btOK.Location = new Point(257, 134);
      this.btOK.Name = "btOK";
      this.btOK.Size = new Size(75, 23);
      this.btOK.Text = "OK";
      this.AcceptButton = this.btOK;
      this.CancelButton = this.btOK;
      this.ClientSize = new Size(344, 169);
      this.Controls.Add(this.lbTitle);
      this.Controls.Add(this.lbText);
      this.Controls.Add(this.btOK);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AboutForm";
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "About";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
