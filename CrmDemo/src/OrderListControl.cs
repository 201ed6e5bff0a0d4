/*
 * Orders list page with two filter combo boxes, one for a company and one for a contact. Clearing
 * either filter by name removes its condition and refilters the grid.
 */
using System;
using System.Windows.Forms;

namespace CrmDemo {
  /// <summary>
  /// Orders, filtered by company and by contact.
  /// </summary>
  public class OrderListControl : TableListControl {
    private ComboBox companyFilter;
    private ComboBox contactFilter;

    public OrderListControl() : base("Orders") {
      // Each filter lists a look-up table and filters Orders on the key column of the same name.
      companyFilter = AddFilter("Company:", "Company", "CompanyName", "CompanyID");
      contactFilter = AddFilter("Contact:", "PersonContact", "LastName", "ContactID");
    }

    /// <summary>
    /// what is "Company" or "Contact".
    /// </summary>
    public void FilterClear(string what) {
      // Only "Company" and "Contact" are accepted; any other value, null included, throws
      // ArgumentException.
      if (what == "Company")
        FilterClear(companyFilter);
      else if (what == "Contact")
        FilterClear(contactFilter);
      else
        throw new ArgumentException("Unknown filter: " + what, "what");
    }

    protected override Control CreateEditControl() {
      return new OrderFormControl();
    }
  }
}
