/*
 * List page over the PersonContact table; its edit control is a new ContactFormControl.
 */
using System.Windows.Forms;

namespace CrmDemo {
  public class ContactListControl : TableListControl {
    public ContactListControl() : base("PersonContact") {
    }

    protected override Control CreateEditControl() {
      return new ContactFormControl();
    }
  }
}
