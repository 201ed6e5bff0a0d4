/*
 * Provides a user control that holds a synchronized DataLink and reaches the shared data set
 * through a name lookup in a global cache; BaseListControl builds on it.
 */
using System.Windows.Forms;
using Devart.Data;
using Devart.Common;

namespace CrmDemo {
  public class BaseControl : UserControl {
    #region Designer Generated Code
    public DataLink dataLink;
    private System.ComponentModel.IContainer components = null;
    #endregion

    public BaseControl() {
      InitializeComponent();
    }

    /// <summary>
    /// Looked up on every read rather than stored; if the cached object is not a CrmDemoDataSet,
    /// the cast throws.
    /// </summary>
    public CrmDemoDataSet MainDataSet {
      get {
        return (CrmDemoDataSet)GlobalComponentsCache.GetObjectByName("MainForm.crmDemoDataSet");
      }
    }

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }

    #region Designer generated code
    private void InitializeComponent() {
      this.dataLink = new DataLink();
      ((System.ComponentModel.ISupportInitialize)(this.dataLink)).BeginInit();
      this.SuspendLayout();
      this.dataLink.Synchronized = true;
      // 
      // BaseControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "BaseControl";
      this.Size = new System.Drawing.Size(278, 234);
      ((System.ComponentModel.ISupportInitialize)(this.dataLink)).EndInit();
      this.ResumeLayout(false);
    }
    #endregion
  }
}
