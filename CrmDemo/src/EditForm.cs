using System.Drawing;
using System.Windows.Forms;

namespace CrmDemo
{
  /// <summary>
  /// Modal dialog around one editor control. OK validates every field first, so the typed values
  /// reach the row before the dialog closes.
  /// </summary>
  public class EditForm : Form
  {
    private Panel pnButtons;
    private Button btOK;
    private Button btCancel;

    public EditForm()
    {
      InitializeComponent();
    }

    public void SetEditControl(Control control)
    {
      this.ClientSize = new Size(control.Width, control.Height + pnButtons.Height);
      control.Dock = DockStyle.Fill;
      this.Controls.Add(control);
      control.BringToFront();
    }

    // Mono's combo box drops a value that its binding pushes before the box's own list is bound,
    // so once the fields exist they read the row again.
    protected override void OnLoad(System.EventArgs e)
    {
      base.OnLoad(e);
      foreach (Control control in this.Controls)
        foreach (Control field in control.Controls)
          foreach (Binding binding in field.DataBindings)
            binding.ReadValue();
    }

    private void btOK_Click(object sender, System.EventArgs e)
    {
      this.ValidateChildren();
    }

    private void InitializeComponent()
    {
      this.pnButtons = new Panel();
      this.btOK = new Button();
      this.btCancel = new Button();
      this.pnButtons.SuspendLayout();
      this.SuspendLayout();
      this.pnButtons.Controls.Add(this.btOK);
      this.pnButtons.Controls.Add(this.btCancel);
      this.pnButtons.Dock = DockStyle.Bottom;
      this.pnButtons.Name = "pnButtons";
      this.pnButtons.Size = new Size(494, 40);
      this.btOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.btOK.DialogResult = DialogResult.OK;
      this.btOK.Location = new Point(326, 8);
      this.btOK.Name = "btOK";
      this.btOK.Size = new Size(75, 23);
      this.btOK.Text = "OK";
      this.btOK.Click += new System.EventHandler(this.btOK_Click);
      this.btCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.btCancel.DialogResult = DialogResult.Cancel;
      this.btCancel.Location = new Point(407, 8);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new Size(75, 23);
      this.btCancel.Text = "Cancel";
      this.AcceptButton = this.btOK;
      this.CancelButton = this.btCancel;
      this.ClientSize = new Size(494, 260);
      this.Controls.Add(this.pnButtons);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "EditForm";
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = "Edit";
      this.pnButtons.ResumeLayout(false);
      this.ResumeLayout(false);
    }
  }
}
