/*
 * Products list page with one category filter, which FilterClear drops before refiltering.
 */
using System.Windows.Forms;

namespace CrmDemo {
  /// <summary>
  /// Products, filtered by category.
  /// </summary>
  public class ProductListControl : TableListControl {
    private ComboBox categoryFilter;

    public ProductListControl() : base("Products") {
      categoryFilter = AddFilter("Category:", "ProductCategories", "CategoryName", "CategoryID");
    }

    /// <summary>
    /// With only this filter present, the refilter passes SetFilter an empty condition.
    /// </summary>
    public void FilterClear() {
      FilterClear(categoryFilter);
    }

    protected override Control CreateEditControl() {
      return new ProductFormControl();
    }
  }
}
