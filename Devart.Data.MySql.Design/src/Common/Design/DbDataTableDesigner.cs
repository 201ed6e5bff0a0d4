/*
 * Provides design-time support for a database-bound data table: verbs and a smart-tag panel to
 * configure it, preview data, regenerate columns and run external database tools on its select
 * command, with derived designers supplying the configuration form, the select-command factory and
 * the tools provider. Sited columns and hidden commands are reported as associated components, and
 * hidden commands are destroyed when the table is removed. When the table's connection or select
 * command is still unset, SubscribeComponentAdded listens to GlobalComponentsCache.
 * OnComponentAdded matches each new component against stored references and, once both sources
 * resolve, reactivates the table and unsubscribes. SetVisible recomputes verb visibility after
 * each tool action and whenever the select command's CommandType changes.
 */
namespace Devart.Common.Design
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Data;
	using System.Data.Common;
	using System.Drawing.Design;
	using System.Reflection;
	using System.Windows.Forms;

	internal abstract partial class DbDataTableDesigner: CRComponentDesigner
	{
		/// <summary>
		/// Built once in Initialize and used both for subscribing in SubscribeComponentAdded and
		/// for unsubscribing in OnComponentAdded and Dispose.
		/// </summary>
		private ComponentAddedEventHandler componentAddedHandler;

		/// <summary>
		/// Supplies the modal dialog that OnConfigure shows. A DialogResult.OK result makes the
		/// designer report a change and refresh verb visibility.
		/// </summary>
		protected abstract Form CreateConfigForm(Devart.Common.DbDataTable table, IDesignerHost host);

		/// <summary>
		/// Called by CheckSelectCommand when the table has no select command. The new command gets
		/// the table's connection and is added to the container only if the connection check
		/// passes.
		/// </summary>
		protected abstract IDbCommand CreateSelectCommand();

		/// <summary>
		/// Supplies the provider GUID used for tools readiness checks and the key of the "don't
		/// show" download setting consulted when deciding verb visibility.
		/// </summary>
		protected abstract DbToolsProviderHelper GetDbToolsProvider();

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			componentAddedHandler = new ComponentAddedEventHandler(OnComponentAdded);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);
			// Unsubscribes whether or not SubscribeComponentAdded ever subscribed, so a disposed
			// designer stops receiving additions.
			GlobalComponentsCache.ComponentAdded -= componentAddedHandler;
		}

		/// <summary>
		/// Adds to saveList each column of the table that is a component in the table's container,
		/// then, for a table of the derived type, each of the four commands that is a
		/// DbCommandBase, is not design-time visible and sits in the same container. Visible
		/// commands are left out because they stand as separate components in the designer.
		/// </summary>
		public static void CollectOwnedComponents(ArrayList saveList, DataTable table)
		{
			IContainer container = table.Container;
			foreach(DataColumn element in table.Columns)
			{
				if(DesignHelpers.ContainsReference(container.Components, element))
					saveList.Add(element);
			}
			Devart.Common.DbDataTable dbTable = table as Devart.Common.DbDataTable;
			if(dbTable != null)
			{
				DbCommandBase element;
				if( (element = dbTable.SelectCommand as DbCommandBase) != null &&
					!(element).DesignTimeVisible && DesignHelpers.ContainsReference(container.Components, element))
					saveList.Add(element);
				if( (element = dbTable.InsertCommand as DbCommandBase) != null &&
					!(element).DesignTimeVisible && DesignHelpers.ContainsReference(container.Components, element))
					saveList.Add(element);
				if( (element = dbTable.UpdateCommand as DbCommandBase) != null &&
					!(element).DesignTimeVisible && DesignHelpers.ContainsReference(container.Components, element))
					saveList.Add(element);
				if( (element = dbTable.DeleteCommand as DbCommandBase) != null &&
					!(element).DesignTimeVisible && DesignHelpers.ContainsReference(container.Components, element))
					saveList.Add(element);
			}
		}

		/// <summary>
		/// Returns the owned columns and hidden commands when there are any. Otherwise it falls
		/// back to the base list, so an empty result never replaces the base behavior.
		/// </summary>
		public override ICollection AssociatedComponents
		{
			get
			{
				Devart.Common.DbDataTable table = Component as Devart.Common.DbDataTable;
				if(table != null)
				{
					ArrayList saveList = new ArrayList();
					CollectOwnedComponents(saveList, table);
					if(saveList.Count > 0)
						return saveList;
				}
				return base.AssociatedComponents;
			}
		}

		/// <summary>
		/// Answers whether the named property would be serialized, i.e. whether it holds a
		/// non-default value. It is used here to tell a reference that is set but not yet resolved
		/// (0) from one that is absent (-1).
		/// </summary>
		private bool IsVisible(IComponent component, string propertyName)
		{
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(component);
			PropertyDescriptor property = properties[propertyName];

			return property.ShouldSerializeValue(component);
		}

		/// <summary>
		/// Scores each source as 1 when the object is set, 0 when it is unset but its property
		/// would still serialize, and -1 otherwise, and returns the lower of the connection and
		/// command scores. The connection is looked for on the table, then on the select command,
		/// then on a parent DbDataSet. For example, with the connection set (1) and SelectCommand
		/// null but serializable (0), the result is 0. Only 1 means both are ready.
		/// </summary>
		public int GetConnectionSourcePriority(Devart.Common.DbDataTable table)
		{
			int connectionLevel = -1;
			int commandLevel = -1;

			if (connectionLevel == -1)
			{
				if (table.Connection != null)
					connectionLevel = 1;
				else
					if (IsVisible(table, "Connection"))
						connectionLevel = 0;
			}
			if (commandLevel == -1)
			{
				if (table.SelectCommand != null)
					commandLevel = 1;
				else
					if (IsVisible(table, "SelectCommand"))
						commandLevel = 0;
			}
			if (connectionLevel == -1 && table.SelectCommand != null)
			{
				if (table.SelectCommand.Connection != null)
					connectionLevel = 1;
				else
					if (IsVisible(table.SelectCommand, "Connection"))
						connectionLevel = 0;
			}
			if (connectionLevel == -1 && table.DataSet is Devart.Common.DbDataSet)
			{
				if ((table.DataSet as Devart.Common.DbDataSet).Connection != null)
					connectionLevel = 1;
				else
					if (IsVisible(table.DataSet, "Connection"))
						connectionLevel = 0;
			}

			// This is the minimum of the two levels; for example, 1 and -1 give -1.
			return connectionLevel >= commandLevel ? commandLevel : connectionLevel;
		}

		/// <summary>
		/// Each flag starts true and is cleared only when its reference is null and
		/// ComponentReferences holds no stored link for it. The handler is attached if either the
		/// connection or the select command may still arrive as a later-added component.
		/// </summary>
		public void SubscribeComponentAdded(Devart.Common.DbDataTable table)
		{
			bool bCheckConnection = true;
			bool bCheckCommand = true;

			if (bCheckConnection && table.Connection == null)
				bCheckConnection = ComponentReferences.SingletonInstance.GetLink(table, table.GetType().GetProperty("Connection", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public)) != null;
			if (bCheckCommand && table.SelectCommand == null)
				bCheckCommand = ComponentReferences.SingletonInstance.GetLink(table, table.GetType().GetProperty("SelectCommand", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public)) != null;
			if (bCheckConnection && table.SelectCommand != null && table.SelectCommand.Connection == null)
				bCheckConnection = ComponentReferences.SingletonInstance.GetLink(table.SelectCommand, table.GetType().GetProperty("Connection", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public)) != null;
			if (bCheckConnection && table.DataSet is Devart.Common.DbDataSet && (table.DataSet as Devart.Common.DbDataSet).Connection == null)
				bCheckConnection = ComponentReferences.SingletonInstance.GetLink(table.DataSet, table.GetType().GetProperty("Connection", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public)) != null;

			if (bCheckConnection || bCheckCommand)
				GlobalComponentsCache.ComponentAdded += componentAddedHandler;
		}

		/// <summary>
		/// Compares the added component's key with the ParentKey of the stored links, in a fixed
		/// order: the table's connection, its select command, the select command's connection, then
		/// the parent DbDataSet's connection. Only the first match is assigned per call. If that
		/// assignment makes both sources resolve, the table is reactivated.
		/// </summary>
		private void OnComponentAdded(IComponent component)
		{
			Devart.Common.DbDataTable dbDataTable = (Devart.Common.DbDataTable)Component;
			string key = GlobalComponentsCache.GetKeyString(component);
			bool bSet = false;

			Link link = ComponentReferences.SingletonInstance.GetLink(dbDataTable, dbDataTable.GetType().GetProperty("Connection", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public));
			if (link != null && link.ParentKey == key)
			{
				dbDataTable.Connection = component as DbConnection;
				bSet = true;
			}
			if (!bSet)
			{
				link = ComponentReferences.SingletonInstance.GetLink(dbDataTable, dbDataTable.GetType().GetProperty("SelectCommand", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public));
				if (link != null && link.ParentKey == key)
				{
					dbDataTable.SelectCommand = component as DbCommand;
					bSet = true;
				}
			}
			if (!bSet && dbDataTable.SelectCommand != null)
			{
				link = ComponentReferences.SingletonInstance.GetLink(dbDataTable.SelectCommand, dbDataTable.GetType().GetProperty("Connection", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public));
				if (link != null && link.ParentKey == key)
				{
					dbDataTable.SelectCommand.Connection = component as DbConnection;
					bSet = true;
				}
			}
			if (!bSet && dbDataTable.DataSet is Devart.Common.DbDataSet)
			{
				link = ComponentReferences.SingletonInstance.GetLink(dbDataTable.DataSet, dbDataTable.GetType().GetProperty("Connection", BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public));
				if (link != null && link.ParentKey == key)
				{
					(dbDataTable.DataSet as Devart.Common.DbDataSet).Connection = component as DbConnection;
					bSet = true;
				}
			}

			// The table is switched off and back on inside a BeginInit/EndInit pair. The handler
			// is removed only when EndInit succeeds, so after a failure shown in the warning box
			// the designer keeps listening for further additions.
			if (bSet && GetConnectionSourcePriority(dbDataTable) == 1)
			{
				dbDataTable.Active = false;
				dbDataTable.BeginInit();
				dbDataTable.Active = true;
				try
				{
					dbDataTable.EndInit();
					GlobalComponentsCache.ComponentAdded -= componentAddedHandler;
				}
				catch (Exception e)
				{
					MessageBox.Show(string.Format("{0} occurred in component '{1}': {2}.", e.GetType().ToString(), GlobalComponentsCache.GetKeyString(dbDataTable), "\n" + e.Message), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		/// <summary>
		/// Stay null unless CreateVerbs added the tools verbs, and SetVisible relies on that null
		/// to skip them.
		/// </summary>
		private DesignerVerb sqlEditorVerb;
		private DesignerVerb builderVerb;
		private DesignerVerb objectEditorVerb;
		private DesignerVerb debugVerb;
		private DesignerVerb debugAddVerb;
		private DesignerVerb debugRemoveVerb;

		/// <summary>
		/// Adds no verbs when the table is not design-time visible. The tools verbs are added when
		/// the tools are available and either the provider tools are ready or the user has not
		/// ticked the "don't show" option of the download dialog.
		/// </summary>
		protected override void CreateVerbs(DesignerVerbCollection verbs)
		{
			if (((DbDataTable)Component).DesignTimeVisible)
			{
				verbs.Add(new DesignerVerb(CONFIGURE_NAME, new EventHandler(this.OnConfigure)));
				verbs.Add(new DesignerVerb(PREVIEW_NAME, new EventHandler(this.OnPreviewData)));
				verbs.Add(new DesignerVerb("Create columns", new EventHandler(this.OnCreateColumns)));
				if (DatabaseTools.IsToolsAvailable()
						&& (DatabaseTools.IsProviderToolsReady(this, GetDbToolsProvider().DbToolsProviderGuid)
								|| !DatabaseTools.IsProviderToolsReady(this, GetDbToolsProvider().DbToolsProviderGuid)
								&& !DownloadDialog.CheckBoxValue(GetDbToolsProvider().DbToolsDontShowKey)))
				{
					verbs.Add(sqlEditorVerb = new DesignerVerb(SQL_EDITOR_NAME, new EventHandler(this.ShowSqlEditor)));
					verbs.Add(builderVerb = new DesignerVerb(QUERY_BUILDER_NAME, new EventHandler(this.OnBuilderClick)));
					verbs.Add(objectEditorVerb = new DesignerVerb(OBJECT_EDITOR_NAME, new EventHandler(this.OnObjectEditorClick)));
					verbs.Add(debugVerb = new DesignerVerb(DEBUG_NAME, new EventHandler(this.OnDebugClick)));
					verbs.Add(debugAddVerb = new DesignerVerb(DEBUG_ADD_NAME, new EventHandler(this.ShowAddDebugInfo)));
					verbs.Add(debugRemoveVerb = new DesignerVerb(DEBUG_REMOVE_NAME, new EventHandler(this.ShowRemoveDebugInfo)));
					SetVisible();
				}
			}
		}

		private void OnConfigure(object sender, EventArgs e)
		{
			// The form is disposed after the dialog closes. Only OK counts as a change and
			// refreshes verb visibility.
			using (Form form = CreateConfigForm((DbDataTable)Component, (IDesignerHost)GetService(typeof(IDesignerHost))))
				if (form.ShowDialog() == DialogResult.OK)
				{
					ComponentChanged();
					SetVisible();
				}
		}

		private void OnPreviewData(object sender, EventArgs e)
		{
			// With provider tools ready, the select command is run through them. Otherwise the
			// editor form works on the object returned by Clone, and that object is disposed
			// together with the form.
			if (DatabaseTools.IsProviderToolsReady(this, GetDbToolsProvider().DbToolsProviderGuid))
			{
				DatabaseTools.RefreshAndExecuteQuery(((DbDataTable)Component).SelectCommand, new SelectCommandCallback(this));
				return;
			}
			using (DbDataTable table = (DbDataTable)((DbDataTable)Component).Clone())
			using (DataTableEditorForm form = new DataTableEditorForm(table, this))
				if (form.ShowDialog() == DialogResult.OK)
				{
					ComponentChanged();
				}
		}

		/// <summary>
		/// Reacts only to removal of this designer's own table. Each of the four commands is passed
		/// to DestroyInvisibleComponent, so commands created hidden for the table do not stay in
		/// the container.
		/// </summary>
		protected override void OnComponentRemoving(object sender, ComponentEventArgs e)
		{
			if (e.Component == Component)
			{
				DbDataTable table = (DbDataTable)Component;
				DestroyInvisibleComponent(table.SelectCommand);
				DestroyInvisibleComponent(table.InsertCommand);
				DestroyInvisibleComponent(table.UpdateCommand);
				DestroyInvisibleComponent(table.DeleteCommand);
			}
		}

		/// <summary>
		/// Tries the bare name first and then appends 1, 2, … until the container has no component
		/// of that name. For example, with "Orders_Id" and "Orders_Id1" taken, the result is
		/// "Orders_Id2".
		/// </summary>
		private static string GetUniqueName(ComponentCollection components, string baseName)
		{
			int index = 0;
			string name = baseName;
			while (components[name] != null)
			{
				index++;
				name = baseName + index;
			}
			return name;
		}

		/// <summary>
		/// Does nothing for an unsited table. Columns that already have a site are skipped, so
		/// repeated calls only add new columns, each named TableName_ColumnName with a numeric
		/// suffix when needed.
		/// </summary>
		private void SiteColumns()
		{
			DbDataTable table = Component as DbDataTable;
			if (table.Site != null)
			{
				IContainer container = table.Site.Container;
				string name;
				foreach (DataColumn column in table.Columns)
				{
					if (column.Site == null)
					{
						name = table.TableName + "_" + column.ColumnName;
						container.Add(column, GetUniqueName(container.Components, name));
					}
				}
			}
		}

		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			DbDataTable table = Component as DbDataTable;
			// Fires for a change to the table's Columns member or for a change to any column whose
			// table has the same TableName. EndInit runs before SiteColumns so the table finishes
			// initialization before its columns are sited.
			if (e.Component == Component && e.Member != null && e.Member.Name == "Columns"
				|| e.Component is DataColumn && ((DataColumn)e.Component).Table != null && ((DataColumn)e.Component).Table.TableName == table.TableName)
			{
				table.EndInit();
				SiteColumns();
			}
			// Switching the select command between text, stored procedure and table-direct changes
			// which tool verbs apply.
			if (table.SelectCommand != null && e.Component == table.SelectCommand && e.Member != null && e.Member.Name == "CommandType")
			{
				SetVisible();
			}
		}

		/// <summary>
		/// Smart-tag panel for the table. Its method items invoke these public methods by name, so
		/// renaming a method breaks the matching item.
		/// </summary>
		private class TableActionList: DbDesignerActionList, IServiceProvider
		{
			internal TableActionList(DbDataTableDesigner designer)
				: base(designer)
			{
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection items = new DesignerActionItemCollection();
				items.Add(new DesignerActionPropertyItem("Connection", "Connection", "Behavior", "Connection used by the table"));
				items.Add(new DesignerActionPropertyItem("Active", "Active", "Live Data", "Design time live data"));
				items.Add(new DesignerActionMethodItem(this, "OnConfigure", CONFIGURE_NAME, "", "Configure DataTable", false));
				items.Add(new DesignerActionMethodItem(this, "OnPreviewData", PREVIEW_NAME, "", "Preview data", false));
				items.Add(new DesignerActionMethodItem(this, "OnCreateColumns", "Create columns", "", "Configure DataTable", false));
				IdeFactory.CreateIde(this);
				if (DatabaseTools.IsProviderToolsReady(this, ((DbDataTableDesigner)designer).GetDbToolsProvider().DbToolsProviderGuid)
						|| !DatabaseTools.IsProviderToolsReady(this, ((DbDataTableDesigner)designer).GetDbToolsProvider().DbToolsProviderGuid)
						&& !DownloadDialog.CheckBoxValue(((DbDataTableDesigner)designer).GetDbToolsProvider().DbToolsDontShowKey))
				{
					items.Add(new DesignerActionMethodItem(this, "OnSqlEditor", SQL_EDITOR_NAME, "DbTools", "Invoke SQL Editor", false));
					// A missing or text select command is edited with the query builder; any other
					// command type gets the object editor instead.
					if (((DbDataTable)designer.Component).SelectCommand == null
							|| ((DbDataTable)designer.Component).SelectCommand.CommandType == CommandType.Text)
						items.Add(new DesignerActionMethodItem(this, "OnBuilder", QUERY_BUILDER_NAME, "DbTools", "Invoke Query Builder", false));
					else
						items.Add(new DesignerActionMethodItem(this, "OnObjectEditor", OBJECT_EDITOR_NAME, "DbTools", "Invoke object editor", false));
					items.Add(new DesignerActionMethodItem(this, "OnDebug", DEBUG_NAME, "DbTools Debug", "Invoke Debugger", false));
					// The debug-info add and remove actions apply only to stored procedures.
					if (((DbDataTable)base.Component).SelectCommand != null && ((DbDataTable)base.Component).SelectCommand.CommandType == CommandType.StoredProcedure)
					{
						items.Add(new DesignerActionMethodItem(this, "OnAddDebugInfo", DEBUG_ADD_NAME, "DbTools Debug", "Add debug info to routine", false));
						items.Add(new DesignerActionMethodItem(this, "OnRemoveDebugInfo", DEBUG_REMOVE_NAME, "DbTools Debug", "Remove debug info from routine", false));
					}
				}
				return items;
			}

			/// <summary>
			/// Each action wrapper calls the designer's handler, then refreshes the smart-tag panel
			/// so its items reflect the changed command. Any exception is shown in a message box
			/// captioned with the component's type name rather than propagated.
			/// </summary>
			public void OnConfigure()
			{
				try
				{
					((DbDataTableDesigner)designer).OnConfigure(null, null);

					DesignerActionUIService designerService = (DesignerActionUIService)GetService(typeof(DesignerActionUIService));
					designerService.Refresh(Component);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message,
						Component == null ? string.Empty : Component.GetType().Name,
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			public void OnBuilder()
			{
				try
				{
					((DbDataTableDesigner)designer).OnBuilderClick(this, EventArgs.Empty);
					DesignerActionUIService designerService = (DesignerActionUIService)GetService(typeof(DesignerActionUIService));
					designerService.Refresh(Component);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message,
						Component == null ? string.Empty : Component.GetType().Name,
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			public void OnSqlEditor()
			{
				try
				{
					((DbDataTableDesigner)designer).ShowSqlEditor(this, EventArgs.Empty);
					DesignerActionUIService designerService = (DesignerActionUIService)GetService(typeof(DesignerActionUIService));
					designerService.Refresh(Component);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message,
						Component == null ? string.Empty : Component.GetType().Name,
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			public void OnDebug()
			{
				try
				{
					((DbDataTableDesigner)designer).OnDebugClick(this, EventArgs.Empty);
					DesignerActionUIService designerService = (DesignerActionUIService)GetService(typeof(DesignerActionUIService));
					designerService.Refresh(Component);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message,
						Component == null ? string.Empty : Component.GetType().Name,
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			public void OnAddDebugInfo()
			{
				try
				{
					((DbDataTableDesigner)designer).ShowAddDebugInfo(this, EventArgs.Empty);
					DesignerActionUIService designerService = (DesignerActionUIService)GetService(typeof(DesignerActionUIService));
					designerService.Refresh(Component);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message,
						Component == null ? string.Empty : Component.GetType().Name,
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			public void OnRemoveDebugInfo()
			{
				try
				{
					((DbDataTableDesigner)designer).ShowRemoveDebugInfo(this, EventArgs.Empty);
					DesignerActionUIService designerService = (DesignerActionUIService)GetService(typeof(DesignerActionUIService));
					designerService.Refresh(Component);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message,
						Component == null ? string.Empty : Component.GetType().Name,
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			public void OnObjectEditor()
			{
				try
				{
					((DbDataTableDesigner)designer).OnObjectEditorClick(this, EventArgs.Empty);
					DesignerActionUIService designerService = (DesignerActionUIService)GetService(typeof(DesignerActionUIService));
					designerService.Refresh(Component);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message,
						Component == null ? string.Empty : Component.GetType().Name,
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			/// <summary>
			/// Unlike the other wrappers, this one and OnCreateColumns do not refresh the panel.
			/// </summary>
			public void OnPreviewData()
			{
				try
				{
					((DbDataTableDesigner)designer).OnPreviewData(null, null);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message,
						Component == null ? string.Empty : Component.GetType().Name,
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			public void OnCreateColumns()
			{
				try
				{
					((DbDataTableDesigner)designer).OnCreateColumns(null, null);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message,
						Component == null ? string.Empty : Component.GetType().Name,
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			/// <summary>
			/// The setter goes through the property descriptor rather than assigning directly, so
			/// the change is made the same way as from the property grid. Errors are reported
			/// instead of thrown.
			/// </summary>
			[Editor("Devart.Common.Design.DbConnectionActionListEditor, Devart.Data.MySql.Design", typeof(UITypeEditor))]
			public IDbConnection Connection
			{
				get
				{
					return ((DbDataTable)Component).Connection;
				}
				set
				{
					try
					{
						TypeDescriptor.GetProperties(Component)["Connection"].SetValue(Component, value);
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message,
							Component == null ? string.Empty : Component.GetType().Name,
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}

			/// <summary>
			/// If activating or deactivating throws, the setter tries to put the opposite value
			/// back before reporting the error.
			/// </summary>
			public bool Active
			{
				get
				{
					return ((DbDataTable)Component).Active;
				}
				set
				{
					try
					{
						TypeDescriptor.GetProperties(Component)["Active"].SetValue(Component, value);
					}
					catch (Exception ex)
					{
						TypeDescriptor.GetProperties(Component)["Active"].SetValue(Component, !value);
						MessageBox.Show(ex.Message,
							Component == null ? string.Empty : Component.GetType().Name,
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}

			/// <summary>
			/// Forwards to the base lookup so this list can itself be passed where an
			/// IServiceProvider is required, as in IdeFactory.CreateIde(this).
			/// </summary>
			object IServiceProvider.GetService(Type serviceType)
			{
				return base.GetService(serviceType);
			}
		}

		/// <summary>
		/// Callback handed to the tools operations on the select command, carrying this designer
		/// and its tools provider.
		/// </summary>
		private class SelectCommandCallback: DbToolsCommandSource
		{
			public SelectCommandCallback(DbDataTableDesigner designer)
				: base(designer, designer.GetDbToolsProvider())
			{}
		}

		/// <summary>
		/// Captions shared by the verbs and the smart-tag items, so both menus show the same text.
		/// </summary>
		const string SQL_EDITOR_NAME = "SQL Editor...";
		const string QUERY_BUILDER_NAME = "Query Builder...";
		const string OBJECT_EDITOR_NAME = "Database Object Editor...";
		const string DEBUG_NAME = "Debug...";
		const string DEBUG_ADD_NAME = "Add debug info to routine";
		const string DEBUG_REMOVE_NAME = "Remove debug info from routine";
		const string CONFIGURE_NAME = "Configure Data Table...";
		const string PREVIEW_NAME = "Preview Data...";

		public override DesignerActionListCollection ActionLists
		{
			get
			{
				// The Count check adds the list only once; invisible tables get no smart-tag
				// panel.
				if (((DbDataTable)Component).DesignTimeVisible && base.ActionLists.Count == 0)
					base.ActionLists.Add(new TableActionList(this));
				return base.ActionLists;
			}
		}

		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);

			// For components in generated code, the Modifiers and GenerateMember entries are
			// dropped, and the design-time Name property is replaced by a hidden, non-browsable
			// copy.
			if (DesignHelpers.IsGeneratedCode(Component))
			{
				properties.Remove("Modifiers");
				properties.Remove("GenerateMember");

				PropertyDescriptor property;
				foreach(DictionaryEntry item in properties)
				{
					property = (PropertyDescriptor)item.Value;
					if (property.Name.Equals("Name") && property.DesignTimeOnly)
					{
						properties[item.Key] = TypeDescriptor.CreateProperty(property.ComponentType, property, BrowsableAttribute.No,
							DesignerSerializationVisibilityAttribute.Hidden);
						// Assigning into the dictionary during enumeration generally invalidates
						// the enumerator, so the loop stops right after the single replacement.
						break;
					}
				}
			}
		}

		protected override void PreFilterAttributes(IDictionary attributes)
		{
			base.PreFilterAttributes(attributes);

			// Mirrors the component's current DesignTimeVisible value into the attribute set,
			// replacing any existing attribute with the same TypeId.
			PropertyDescriptor property = TypeDescriptor.GetProperties(Component.GetType()).Find("DesignTimeVisible", false);

			if (property != null)
			{
				DesignTimeVisibleAttribute attribute = new DesignTimeVisibleAttribute((bool)property.GetValue(Component));
				attributes[attribute.TypeId] = attribute;
			}
		}

		/// <summary>
		/// Asks for confirmation only when columns already exist. Existing columns are removed from
		/// the designer container before TryCreateColumns rebuilds them, and a successful rebuild
		/// is reported through the change service with the Columns descriptor so the designer
		/// records the new columns.
		/// </summary>
		internal static void RecreateColumns(IDesignerHost host, DbDataTable dataTable)
		{
			if (dataTable == null)
				return;
			try
			{
				if (dataTable.Columns.Count > 0 &&
					MessageBox.Show("Press Yes to delete existing columns and create new ones.", dataTable.GetType().Name + " Editor",
					MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
					return;
				foreach (DataColumn column in dataTable.Columns)
				{
					host.Container.Remove(column);
				}
				bool filled = TryCreateColumns(host, dataTable);
				if (filled)
				{
					IComponentChangeService changeService = (dataTable.Site == null) ? null : dataTable.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
					if (changeService != null)
					{
						PropertyDescriptor columnsCollection = TypeDescriptor.GetProperties(dataTable).Find("Columns", false);
						changeService.OnComponentChanged(dataTable, columnsCollection, null, dataTable.Columns);
					}
				}
				else
				{
					MessageBox.Show("Cannot create columns: table is not configured.", dataTable.GetType().Name + " Editor",
						MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			catch (Exception e)
			{
				// CreateColumns is called through reflection, which wraps its exceptions, so the
				// inner exception's message is the one shown.
				TargetInvocationException invocationException = e as TargetInvocationException;
				if (invocationException != null)
					e = invocationException.InnerException;
				MessageBox.Show(e.Message, dataTable.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}

		private void OnCreateColumns(object sender, EventArgs e)
		{
			RecreateColumns((IDesignerHost)GetService(typeof(IDesignerHost)), Component as DbDataTable);
		}

		/// <summary>
		/// The tools verbs are created together, so a null builderVerb means none exist. Text or
		/// missing select commands show the SQL editor and builder. Every type except TableDirect
		/// shows debug. Non-text commands show the object editor, and only stored procedures show
		/// the debug-info verbs.
		/// </summary>
		private void SetVisible()
		{
			if (builderVerb != null)
			{
				sqlEditorVerb.Visible = builderVerb.Visible =
					((DbDataTable)Component).SelectCommand == null || ((DbDataTable)Component).SelectCommand.CommandType == CommandType.Text;
			}
			if (debugVerb != null)
			{
				debugVerb.Visible =
					((DbDataTable)Component).SelectCommand == null || !(((DbDataTable)Component).SelectCommand.CommandType == CommandType.TableDirect);
			}
			if (objectEditorVerb != null && debugAddVerb != null)
			{
				if (((DbDataTable)Component).SelectCommand != null)
				{
					objectEditorVerb.Visible =
						!(((DbDataTable)Component).SelectCommand.CommandType == CommandType.Text);
					debugAddVerb.Visible = debugRemoveVerb.Visible =
						((DbDataTable)Component).SelectCommand.CommandType == CommandType.StoredProcedure;
				}
				else
				{
					objectEditorVerb.Visible = debugAddVerb.Visible = debugRemoveVerb.Visible = false;
				}
			}
			// When provider tools are not ready, each verb stays visible only if it already was
			// and the "don't show" option is unticked.
			if (builderVerb != null && !DatabaseTools.IsProviderToolsReady(this, GetDbToolsProvider().DbToolsProviderGuid))
			{
				sqlEditorVerb.Visible = sqlEditorVerb.Visible & !DownloadDialog.CheckBoxValue(GetDbToolsProvider().DbToolsDontShowKey);
				builderVerb.Visible = builderVerb.Visible & !DownloadDialog.CheckBoxValue(GetDbToolsProvider().DbToolsDontShowKey);
				objectEditorVerb.Visible = objectEditorVerb.Visible & !DownloadDialog.CheckBoxValue(GetDbToolsProvider().DbToolsDontShowKey);
				debugVerb.Visible = debugVerb.Visible & !DownloadDialog.CheckBoxValue(GetDbToolsProvider().DbToolsDontShowKey);
				debugAddVerb.Visible = debugAddVerb.Visible & !DownloadDialog.CheckBoxValue(GetDbToolsProvider().DbToolsDontShowKey);
				debugRemoveVerb.Visible = debugRemoveVerb.Visible & !DownloadDialog.CheckBoxValue(GetDbToolsProvider().DbToolsDontShowKey);
			}
		}

		/// <summary>
		/// Each tool handler follows the same pattern: report missing provider tools, otherwise
		/// make sure a select command exists and its connection checks out, then run the tool.
		/// Visibility is refreshed in every case because the tool may have changed the command.
		/// </summary>
		internal void ShowSqlEditor(object sender, EventArgs e)
		{
			if (!DatabaseTools.HasProviderTools(GetDbToolsProvider(), this))
			{
				UnsupportedCMDToolsMessage();
			}
			else if (CheckSelectCommand())
			{
				DatabaseTools.EditCommandSql(((DbDataTable)Component).SelectCommand, new SelectCommandCallback(this));
			}
			SetVisible();
		}

		private void OnBuilderClick(object sender, EventArgs e)
		{
			if (!DatabaseTools.HasProviderTools(GetDbToolsProvider(), this))
			{
				UnsupportedCMDToolsMessage();
			}
			else if (CheckSelectCommand())
			{
				DatabaseTools.EditCommand(((DbDataTable)Component).SelectCommand, new SelectCommandCallback(this));
			}
			SetVisible();
		}

		private void OnObjectEditorClick(object sender, EventArgs e)
		{
			if (!DatabaseTools.HasProviderTools(GetDbToolsProvider(), this))
			{
				UnsupportedCMDToolsMessage();
			}
			else if (CheckSelectCommand())
			{
				DatabaseTools.OpenDatabaseObject(((DbDataTable)Component).SelectCommand, new SelectCommandCallback(this));
			}
			SetVisible();
		}

		private void OnDebugClick(object sender, EventArgs e)
		{
			if (!DatabaseTools.HasProviderTools(GetDbToolsProvider(), this))
			{
				UnsupportedCMDToolsMessage();
			}
			else if (CheckSelectCommand())
			{
				DatabaseTools.ExecuteCommand(((DbDataTable)Component).SelectCommand, new SelectCommandCallback(this));
			}
			SetVisible();
		}

		internal void ShowAddDebugInfo(object sender, EventArgs e)
		{
			if (!DatabaseTools.HasProviderTools(GetDbToolsProvider(), this))
			{
				UnsupportedCMDToolsMessage();
			}
			else if (CheckSelectCommand())
			{
				DatabaseTools.ExecuteStoredProcedure(((DbDataTable)Component).SelectCommand, new SelectCommandCallback(this), true);
			}
			SetVisible();
		}

		internal void ShowRemoveDebugInfo(object sender, EventArgs e)
		{
			if (!DatabaseTools.HasProviderTools(GetDbToolsProvider(), this))
			{
				UnsupportedCMDToolsMessage();
			}
			else if (CheckSelectCommand())
			{
				DatabaseTools.ExecuteStoredProcedure(((DbDataTable)Component).SelectCommand, new SelectCommandCallback(this), false);
			}
			SetVisible();
		}

		/// <summary>
		/// A table without a select command gets a new one from CreateSelectCommand using the
		/// table's connection. The command is hidden, named uniquely from its name plus
		/// "SelectCommand", added to the container and assigned only after
		/// DataAdapterDesigner.CheckConnection succeeds, so a failed check adds nothing.
		/// </summary>
		private bool CheckSelectCommand()
		{
			Devart.Common.DbDataTable table = (Devart.Common.DbDataTable)Component;
			IDbCommand cmd = table.SelectCommand;
			if (cmd == null)
			{
				cmd = CreateSelectCommand();
				cmd.Connection = table.Connection;
			}

			if (!DataAdapterDesigner.CheckConnection(cmd, this))
				return false;

			if (table.SelectCommand == null)
			{
				DesignHelpers.SetDesignTimeVisible(cmd, false);

				IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
				string name = DesignHelpers.GetCommandName(cmd);
				string newName = DesignHelpers.GenerateUniqueName(name + "SelectCommand", host);
				host.Container.Add((IComponent)cmd, newName);
				table.SelectCommand = (DbCommand)cmd;
			}
			return true;
		}

		/// <summary>
		/// Sets the mapping's source and DataSet table names to TableName, then removes column
		/// mappings whose DataSet column no longer exists. Walking backwards keeps RemoveAt from
		/// shifting entries not yet visited. Always returns true.
		/// </summary>
		private static bool FixTableMapping(Devart.Common.DbDataTable dataTable)
		{
			if (dataTable.TableMapping.SourceTable != dataTable.TableName)
			{
				dataTable.TableMapping.SourceTable = dataTable.TableMapping.DataSetTable = dataTable.TableName;
			}
			DataColumnMappingCollection columnMappings = dataTable.TableMapping.ColumnMappings;
			for (int i = columnMappings.Count - 1; i >= 0; i--)
			{
				DataColumnMapping columnMapping = columnMappings[i];
				if (dataTable.Columns.IndexOf(columnMapping.DataSetColumn) < 0)
				{
					columnMappings.RemoveAt(i);
				}
			}
			return true;
		}

		/// <summary>
		/// Returns false for a null table, for a table without a select command, or when no
		/// connection is found on the table or its select command. Otherwise the table is
		/// deactivated during the rebuild and reactivated afterwards if it was active before. The
		/// method returns true even when the type has no CreateColumns method.
		/// </summary>
		public static bool TryCreateColumns(IDesignerHost host, Devart.Common.DbDataTable dataTable)
		{
			if (dataTable == null)
				return false;

			DbConnection conn = GetConnection(dataTable);
			if (conn == null || dataTable.SelectCommand == null)
				return false;

			bool isActive = dataTable.Active;
			dataTable.Active = false;

			// Existing keys, constraints and columns are cleared except when the type's
			// grandparent is exactly DbDataTable.
			if (dataTable.GetType().BaseType.BaseType != typeof(Devart.Common.DbDataTable))
			{
				dataTable.PrimaryKey = null;
				dataTable.Constraints.Clear();
				dataTable.Columns.Clear();
			}

			MethodInfo mi = dataTable.GetType().GetMethod("CreateColumns", BindingFlags.NonPublic | BindingFlags.Instance);
			if (mi != null)
				mi.Invoke(dataTable, null);

			if (host != null)
			{
				foreach (DataColumn column in dataTable.Columns)
				{
					// Column names come from the table's site name plus the column name, sanitized
					// into an identifier and made unique in the host, so this step requires a
					// sited table whenever a host is passed.
					host.Container.Add(column, DesignHelpers.GetUniqueComponentName(host, DesignHelpers.SanitizeIdentifier(dataTable.Site.Name + "_" + column.ColumnName), true));
				}
			}
			FixTableMapping(dataTable);

			if (isActive)
				dataTable.Active = true;
			return true;
		}

		/// <summary>
		/// Prefers the table's own connection and falls back to the select command's. The result is
		/// null when neither is set.
		/// </summary>
		private static DbConnection GetConnection(Devart.Common.DbDataTable dataTable)
		{
			DbConnection conn = dataTable.Connection;
			if (conn == null && dataTable.SelectCommand != null)
			{
				conn = dataTable.SelectCommand.Connection;
			}
			return conn;
		}
	}
}
