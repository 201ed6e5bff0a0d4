/*
 * Provides two design-time editors for a DbSqlDataSource's connection, both built on the
 * designer's CurrentConnection. The modal editor shows a connection editor form for that object.
 * In GetValue it makes sure the connection component exists, refreshes the caption and expression
 * bindings, and copies the connection string back to the data source. The action-list editor lists
 * the available connections and handles three picks: "(none)", "New..." and an existing
 * DesignConnection. Each of these picks ends by updating the caption, rebinding expressions and
 * raising a connection-changed notification. Each editor keeps the data source in _dataSource, and
 * later calls depend on it having been set first.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections;
using Devart.Common.Web;

namespace Devart.Common.Design
{
  class DbSqlDataSourceConnectionStringEditor : ModalEditor
  {
    private DbSqlDataSource _dataSource;

    /// <summary>
    /// _dataSource is captured here for GetValue. The Site is used without a check, so the data
    /// source must be sited. The form receives the designer's CurrentConnection object, and
    /// GetValue later reads the result from that same object.
    /// </summary>
    protected override Form CreateForm(object instance)
    {
      this._dataSource = (DbSqlDataSource)instance;

      IDesignerHost host = (IDesignerHost)this._dataSource.Site.GetService(typeof(IDesignerHost));
      DbSqlDataSourceDesigner dataSourceHelper = DbSqlDataSourceDesigner.GetDesigner(this._dataSource);
      ConnectionEditorForm form = dataSourceHelper.ConnectionHelper.
        CreateConnectionEditorForm(host);
      form.DesignConnection = dataSourceHelper.CurrentConnection;

      return form;
    }

    /// <summary>
    /// The order is: ensure the connection component, update the caption, bind expressions to the
    /// stored name, copy the string, then notify. The connection string is copied only when no
    /// PropertyReference is set. Otherwise the data source keeps its current string, and that
    /// unchanged string is what gets returned.
    /// </summary>
    protected override object GetValue()
    {
      ConnectionEditorForm connectionForm = (ConnectionEditorForm)this.form;
      DbSqlDataSourceDesigner info = DbSqlDataSourceDesigner.GetDesigner(this._dataSource);

      info.EnsureConnectionComponent();
      DbSqlDataSourceDesigner.UpdateCaption(info.CurrentConnection);
      DbSqlDataSourceDesigner.BindConnectionExpressions(this._dataSource, info.CurrentConnection.StoredConnectionStringName);

      if (info.CurrentConnection.PropertyReference == null)
        this._dataSource.ConnectionString = info.CurrentConnection.ConnectionString;

      DbSqlDataSourceDesigner.NotifyConnectionChanged(this._dataSource);

      return this._dataSource.ConnectionString;
    }


  }

  class DbSqlDataSourceConnectionActionListEditor : DbConnectionEditor
  {
    private DbSqlDataSource _dataSource;

    /// <summary>
    /// Adds the current connection to the base list only when it has its own non-empty string and
    /// no PropertyReference. For example, a typed-in string is listed, but a connection bound
    /// through a property reference is not.
    /// </summary>
    protected override ArrayList GetValues(object instance)
    {
      this._dataSource = (DbSqlDataSource)instance;
      DbSqlDataSourceDesigner dataSourceHelper = DbSqlDataSourceDesigner.GetDesigner(this._dataSource);

      ArrayList list = base.GetValues(instance);

      if (dataSourceHelper.CurrentConnection.PropertyReference == null &&
        !String.IsNullOrEmpty(dataSourceHelper.CurrentConnection.ConnectionString))
        list.Add(dataSourceHelper.CurrentConnection);

      return list;
    }

    /// <summary>
    /// Switches parentComponentType to DbSqlDataSource, which EditValue had set to the provider's
    /// connection type. It then treats the pick as a special string, a DesignConnection or anything
    /// else.
    /// </summary>
    protected override void SetValue(ITypeDescriptorContext context, object listItem, ref object value)
    {
      this.parentComponentType = typeof(DbSqlDataSource);
      DbSqlDataSourceDesigner dataSourceHelper = DbSqlDataSourceDesigner.GetDesigner(this._dataSource);

      DesignConnection designConnection = dataSourceHelper.CurrentConnection;

      // "(none)" clears the data source string and every identifying field of the current
      // connection. It also unbinds expressions by passing a null stored name.
      if ((listItem is string) && (string)listItem == "(none)")
      {
        this._dataSource.ConnectionString = "";

        dataSourceHelper.EnsureConnectionComponent();
        designConnection.ConnectionString = "";
        designConnection.PropertyReference = null;
        designConnection.Name = "";
        designConnection.StoredConnectionStringName = null;

        DbSqlDataSourceDesigner.UpdateCaption(designConnection);
        DbSqlDataSourceDesigner.BindConnectionExpressions((DbSqlDataSource)dataSourceHelper.Component, null);
        DbSqlDataSourceDesigner.NotifyConnectionChanged(this._dataSource);
      }
      else if ((listItem is string) && (string)listItem == "New...")
      {
        // "New..." edits the current DesignConnection in a fresh form. Only an OK result copies
        // the string to the data source and rebinds. The form is disposed whichever button closed
        // it.
        ConnectionEditorForm form = this.ConnectionHelperService.CreateConnectionEditorForm(this.serviceProvider);
        form.SetConnectionHelper(this.ConnectionHelperService);
        form.DesignConnection = designConnection;

        if (form.ShowDialog() == DialogResult.OK)
        {
          this._dataSource.ConnectionString = designConnection.ConnectionString;
          DbSqlDataSourceDesigner.BindConnectionExpressions((DbSqlDataSource)dataSourceHelper.Component, designConnection.StoredConnectionStringName);
          DbSqlDataSourceDesigner.UpdateCaption(designConnection);
          DbSqlDataSourceDesigner.NotifyConnectionChanged(this._dataSource);
        }
        form.Dispose();
      }
      else if (listItem is DesignConnection)
      {
        // Copies the picked item's fields onto the existing CurrentConnection instead of replacing
        // it, so the designer keeps one connection object. The component is assigned before
        // EnsureConnectionComponent runs.
        DesignConnection newItem = listItem as DesignConnection;
        designConnection.ConnectionComponent = newItem.ConnectionComponent;

        dataSourceHelper.EnsureConnectionComponent();
        designConnection.ConnectionString = newItem.ConnectionString;
        designConnection.PropertyReference = newItem.PropertyReference;
        designConnection.SourceType = newItem.SourceType;
        designConnection.Name = newItem.Name;
        designConnection.StoredConnectionStringName = newItem.StoredConnectionStringName;

        DbSqlDataSourceDesigner.UpdateCaption(designConnection);
        DbSqlDataSourceDesigner.BindConnectionExpressions((DbSqlDataSource)dataSourceHelper.Component, designConnection.StoredConnectionStringName);

        if (designConnection.PropertyReference == null)
          this._dataSource.ConnectionString = designConnection.ConnectionString;

        DbSqlDataSourceDesigner.NotifyConnectionChanged(this._dataSource);

        // The edited value becomes the connection component, not the DesignConnection wrapper.
        value = designConnection.ConnectionComponent;
      }
      else
        base.SetValue(context, listItem, ref value);

    }

    /// <summary>
    /// Uses reference equality, so only the designer's own CurrentConnection object shows its
    /// ToString text.
    /// </summary>
    protected override string GetDisplayText(object value)
    {
      DbSqlDataSourceDesigner designInfo = DbSqlDataSourceDesigner.GetDesigner(this._dataSource);

      if (value == designInfo.CurrentConnection)
        return designInfo.CurrentConnection.ToString();

      return base.GetDisplayText(value);
    }

    /// <summary>
    /// _dataSource is set before parentComponentType, because ConnectionHelperService returns null
    /// until _dataSource exists. CurrentConnection is passed as the starting value, and a
    /// DesignConnection result is unwrapped to its component.
    /// </summary>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      try
      {
        if (context == null)
          throw new ArgumentNullException("context");

        this._dataSource = (DbSqlDataSource)((DbSqlDataSourceActionList)context.Instance).Component;

        this.parentComponentType = this.ConnectionHelperService.CreateConnection().GetType();

        DesignConnection designConnection = DbSqlDataSourceDesigner.GetDesigner(((DbSqlDataSourceActionList)context.Instance).Component).CurrentConnection;

        value = base.EditValue(context, provider, designConnection);

        if (value is DesignConnection)
          return ((DesignConnection)value).ConnectionComponent;
        return value;
      }
      catch (Exception e)
      {
        // Any failure, including a null context or an instance that is not a
        // DbSqlDataSourceActionList, is shown in a message box and yields null.
        MessageBox.Show(e.ToString(), "Devart", MessageBoxButtons.OK, MessageBoxIcon.Error);
        return null;
      }
    }

    /// <summary>
    /// Returns null until GetValues or EditValue has stored _dataSource; after that it returns the
    /// data source designer's ConnectionHelper.
    /// </summary>
    public override ConnectionHelperService ConnectionHelperService
    {
      get
      {
        if (this._dataSource == null)
          return null;
        DbSqlDataSourceDesigner info = DbSqlDataSourceDesigner.GetDesigner(this._dataSource);
        return info.ConnectionHelper;
      }
    }


  }
}
