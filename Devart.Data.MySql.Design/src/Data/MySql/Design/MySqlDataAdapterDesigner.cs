/*
 * Designer for MySqlDataAdapter that gives its base class the MySQL pieces: an editor form that
 * derives parameters, a command builder, a new command, a helper service type name and a provider
 * helper. Initialize watches the adapter's four command properties and switches the common design
 * mode flag on.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Windows.Forms;
using Devart.Common.Design;
using Devart.Data.MySql.Design;

namespace Devart.Data.MySql.Design {
  class MySqlDataAdapterDesigner : DataAdapterDesignerBase {
    ComponentEventMonitor dataAdapterChangeMonitor;

    public MySqlDataAdapterDesigner()
      : base() {
    }

    protected override Form CreateDataAdapterEditorForm() {
      // The editor derives command parameters through MySqlCommandBuilder, which needs the command
      // cast to MySqlCommand.
      return new DataAdapterEditorForm { DeriveParameters = command => MySqlCommandBuilder.DeriveParameters((MySqlCommand)command) };
    }

    protected override Object CreateCommandBuilder(object AdapterObject) {
      // OverwriteChanges builds update and delete commands that do not compare the original column
      // values, so concurrent changes are overwritten.
      return new MySqlCommandBuilder((MySqlDataAdapter)AdapterObject) {
        ConflictOption = System.Data.ConflictOption.OverwriteChanges
      };
    }

    protected override IDbCommand CreateCommand() {
      return new MySqlCommand();
    }

    protected override string GetDswHelperServiceName() {
      // The type name is qualified with the name of this designer's assembly.
      return "Devart.Data.MySql.Design.MySqlDswHelperService, " + this.GetType().Assembly.FullName;
    }

    public override void Initialize(IComponent component) {
      base.Initialize(component);
      // Watches the Select, Insert, Update and Delete command properties declared on
      // MySqlDataAdapter itself, through the component change service.
      dataAdapterChangeMonitor = ComponentEventMonitor.RegisterEvent(this.ccs, typeof(MySqlDataAdapter), false,
        typeof(MySqlDataAdapter).GetProperty("SelectCommand", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly),
        typeof(MySqlDataAdapter).GetProperty("InsertCommand", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly),
        typeof(MySqlDataAdapter).GetProperty("UpdateCommand", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly),
        typeof(MySqlDataAdapter).GetProperty("DeleteCommand", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly));
      Devart.Common.Utils.DesignMode = true;
    }

    protected override DbToolsProviderHelper DbToolsProviderHelper {
      get { return MySqlDbToolsProviderHelper.Instance; }
    }
  }

}
