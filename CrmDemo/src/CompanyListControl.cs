/*
 * List page over the Company table; its edit control is a new CompanyFormControl.
 */
using System.Windows.Forms;

namespace CrmDemo {
  public class CompanyListControl : TableListControl {
    public CompanyListControl() : base("Company") {
    }

    protected override Control CreateEditControl() {
      return new CompanyFormControl();
    }
  }
}
