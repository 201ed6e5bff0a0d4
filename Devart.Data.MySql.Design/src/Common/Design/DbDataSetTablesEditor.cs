/*
 * Opens the table-adding flow of a DbDataSet's designer when a property on a sited DbDataSet is
 * edited at design time. The editor finds the data set's designer through the designer host. The
 * property value is returned unchanged, because the work happens as a side effect in the designer.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;

using Devart.Common;


namespace Devart.Common.Design
{
  public class DbDataSetTablesEditor : UITypeEditor
  {
    public DbDataSetTablesEditor()
      : base()
    {
    }

    /// <summary>
    /// Asks for a modal dialog only when there is an instance to act on; without one it defers to
    /// the base UITypeEditor, which reports no edit style.
    /// </summary>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      if (context != null && context.Instance != null)
      {
        return UITypeEditorEditStyle.Modal;
      }

      return base.GetEditStyle(context);
    }

    public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
    {
      // Validate context.
      if (context != null && context.Instance != null && provider != null)
      {
        if (context.Instance is DbDataSet)
        {
          DbDataSetDesigner designer;
          DbDataSet dataSet = (DbDataSet)context.Instance;
          // A data set that has no Site has no designer host, so editing does nothing.
          IDesignerHost srv = dataSet.Site == null ? null : (IDesignerHost)dataSet.Site.GetService(typeof(IDesignerHost));
          if (srv != null)
          {
            // The 'as' cast skips the call when the designer is of any other type.
            designer = srv.GetDesigner(dataSet) as DbDataSetDesigner;
            if (designer != null)
              designer.AddDataTables(this, null);
          }
        }
      }

      // The incoming value is handed back as is, so the property itself never changes here.
      return value;
    }
  }
}
