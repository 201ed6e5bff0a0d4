/*
 * Routes design-time database actions to an external database tools service found through an IDE
 * object or a service provider. These actions include running or editing commands, scripts, dumps
 * and stored procedures, loading connections, creating SQL editors, and locating objects in an
 * explorer. Each static entry point first calls EnsureHelper, which keeps one static DbToolsHelper
 * for the most recently requested provider GUID and rebuilds it when a different GUID arrives. The
 * helper wraps the IDbToolsService and does nothing, or returns null, when no service was found;
 * most of its operations reject null arguments and then swallow any failure from the service.
 * Edited items are wrapped in DesignSqlSource subclasses, which listen to designer change events
 * and forward changes, renames and removals to the notifier the service hands back from EditSql.
 */
using System;
using System.Collections;
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using Devart.Common;
using Devart.Data.MySql;
using Devart.DbForge;
using EnvDTE;
using VSLangProj;
using IServiceProvider = System.IServiceProvider;

namespace Devart.Common.Design
{
	public partial class DatabaseTools
	{
		/// <summary>
		/// The single cached helper shared by every static method. It serves one provider GUID at a
		/// time, so alternating calls for two GUIDs rebuild it on each switch.
		/// </summary>
		static DbToolsHelper toolsHelper;

		public static bool IsToolsAvailable()
		{
			// The result is false only when the reported IDE version equals ToolsState.Unknown;
			// any other value counts as available.
			if (DesignHelpers.GetIdeVersion() == ToolsState.Unknown)
				return false;
			return true;
		}

		/// <summary>
		/// Creates or reuses the helper for this GUID through the IDE object, then reports whether
		/// a tools service was actually obtained.
		/// </summary>
		public static bool IsIdeToolsReady(IIde ide, string providerGuid)
		{
			EnsureHelper(ide, providerGuid);
			return toolsHelper.IsAvailable();
		}

		internal static bool IsProviderToolsReady(IServiceProvider serviceProvider, string providerGuid)
		{
			EnsureHelper(serviceProvider, providerGuid);
			return toolsHelper.IsAvailable();
		}

		/// <summary>
		/// Gives the same answer as IsProviderToolsReady, using the GUID that the provider helper
		/// carries.
		/// </summary>
		internal static bool HasProviderTools(DbToolsProviderHelper providerHelper, IServiceProvider serviceProvider)
		{
			if (IsProviderToolsReady(serviceProvider, providerHelper.DbToolsProviderGuid))
				return true;
			return false;
		}

		public static void LoadProviderConnections(IServiceProvider serviceProvider, string providerGuid, IList connections)
		{
			EnsureHelper(serviceProvider, providerGuid);
			toolsHelper.LoadConnections(connections);
		}
		
		public static void LoadProjectConnections(IIdeProject project, string providerGuid, IList connections)
		{
			// The project is cast to IServiceProvider to reach the IIde service, so a project
			// object that does not implement it fails here with an InvalidCastException before any
			// helper is built.
			EnsureHelper((IIde)((IServiceProvider)project).GetService(typeof(IIde)), providerGuid);
			toolsHelper.LoadConnections(connections);
		}

		internal static void ExecuteCommand(IDbCommand command, DbToolsDesignerHelper designerHelper)
		{
			EnsureHelper(designerHelper.GetServiceProvider(), designerHelper.GetProviderHelper().DbToolsProviderGuid);
			toolsHelper.ExecuteCommand(command, designerHelper);
		}
		
		internal static void ExecuteScript(DbScript script, DbToolsDesignerHelper designerHelper)
		{
			EnsureHelper(designerHelper.GetServiceProvider(), designerHelper.GetProviderHelper().DbToolsProviderGuid);
			toolsHelper.ExecuteScript(script, designerHelper);
		}

		internal static void ExecuteDump(Component dump, DbToolsDesignerHelper designerHelper)
		{
			EnsureHelper(designerHelper.GetServiceProvider(), designerHelper.GetProviderHelper().DbToolsProviderGuid);
			toolsHelper.ExecuteDump(dump, designerHelper);
		}

		internal static void ExecuteStoredProcedure(IDbCommand command, DbToolsDesignerHelper designerHelper, bool addDebugInfo)
		{
			EnsureHelper(designerHelper.GetServiceProvider(), designerHelper.GetProviderHelper().DbToolsProviderGuid);
			toolsHelper.ExecuteStoredProcedure(command, designerHelper, addDebugInfo);
		}

		internal static void RefreshAndExecuteQuery(IDbCommand command, DbToolsDesignerHelper designerHelper)
		{
			// Window activation comes first and any failure is ignored, so the query still runs
			// when the tool window cannot be found or activated.
			TryActivateToolWindow(designerHelper.GetServiceProvider());
			EnsureHelper(designerHelper.GetServiceProvider(), designerHelper.GetProviderHelper().DbToolsProviderGuid);
			toolsHelper.ExecuteQuery(command, designerHelper);
		}

		internal static void TryActivateToolWindow(IServiceProvider serviceProvider)
		{
			try
			{
				ActivateToolWindow(serviceProvider);
			}
			catch
			{
			}
		}

		internal static Control CreateEditorControl(IDbConnection connection, IServiceProvider serviceProvider, string providerGuid)
		{
			EnsureHelper(serviceProvider, providerGuid);
			return toolsHelper.GetEditorControl(connection);
		}

		internal static void FindConnectionInExplorer(IComponent connection, IServiceProvider serviceProvider, string providerGuid)
		{
			EnsureHelper(serviceProvider, providerGuid);
			toolsHelper.FindConnectionInExplorer(connection);
		}

		internal static void FindInDatabaseExplorer(IComponent connection, IServiceProvider serviceProvider, string providerGuid, string objectType, string objectName)
		{
			EnsureHelper(serviceProvider, providerGuid);
			toolsHelper.FindInDatabaseExplorer(connection, objectType, objectName);
		}

		internal static void OpenDatabaseObject(IDbCommand command, DbToolsDesignerHelper designerHelper)
		{
			EnsureHelper(designerHelper.GetServiceProvider(), designerHelper.GetProviderHelper().DbToolsProviderGuid);
			toolsHelper.OpenDatabaseObject(command, designerHelper);
		}

		internal static void EditCommandSql(IDbCommand command, DbToolsDesignerHelper designerHelper)
		{
			EnsureHelper(designerHelper.GetServiceProvider(), designerHelper.GetProviderHelper().DbToolsProviderGuid);
			toolsHelper.EditCommandSql(command, designerHelper);
		}

		internal static void EditScript(DbScript script, DbToolsDesignerHelper designerHelper)
		{
			EnsureHelper(designerHelper.GetServiceProvider(), designerHelper.GetProviderHelper().DbToolsProviderGuid);
			toolsHelper.EditScript(script, designerHelper);
		}

		internal static void EditDump(Component dump, DbToolsDesignerHelper designerHelper)
		{
			EnsureHelper(designerHelper.GetServiceProvider(), designerHelper.GetProviderHelper().DbToolsProviderGuid);
			toolsHelper.EditDump(dump, designerHelper);
		}

		internal static void EditCommand(IDbCommand command, DbToolsDesignerHelper designerHelper)
		{
			EnsureHelper(designerHelper.GetServiceProvider(), designerHelper.GetProviderHelper().DbToolsProviderGuid);
			toolsHelper.EditCommand(command, designerHelper);
		}

		internal static void NotifyDesignerClosing(string designerName, IServiceProvider serviceProvider, string providerGuid)
		{
			EnsureHelper(serviceProvider, providerGuid);
			toolsHelper.NotifyDesignerClosing(designerName);
		}

		static void EnsureHelper(IServiceProvider serviceProvider, string providerGuid)
		{
			// The cached helper is kept when its provider id matches ignoring case under the
			// invariant culture, so "ABC" and "abc" reuse one helper. The unavailable sentinel has
			// a null id, so any non-null GUID triggers another creation attempt.
			if ((toolsHelper == null) || (String.Compare(toolsHelper.ProviderId(), providerGuid, true, System.Globalization.CultureInfo.InvariantCulture) != 0))
				toolsHelper = DbToolsHelper.TryCreateHelperFromProvider(serviceProvider, providerGuid);
		}

		static void EnsureHelper(IIde ide, string providerGuid)
		{
			if ((toolsHelper == null) || (String.Compare(toolsHelper.ProviderId(), providerGuid, true, System.Globalization.CultureInfo.InvariantCulture) != 0))
				toolsHelper = DbToolsHelper.TryCreateHelperFromIde(ide, providerGuid);
		}

		static void ActivateToolWindow(IServiceProvider serviceProvider)
		{
			// A null result from FindToolWindow is tolerated silently; only a found window is
			// activated.
			IToolWindow toolWindow = Devart.DbForge.ServiceManager.Windows.FindToolWindow(new System.Guid("6B4050CF-886B-47b7-8980-890EA0061F4B"));
			if (toolWindow != null)
				((IWindow)toolWindow).Activate();
		}

		public static Hashtable sessionTable = new Hashtable();

		partial class DbToolsHelper
		{
			readonly object service;
			readonly string providerId;

			/// <summary>
			/// The service is stored as object and cast to IDbToolsService at each use. A null
			/// service marks the helper as unavailable.
			/// </summary>
			DbToolsHelper(object service, string providerId)
			{
				this.service = service;
				this.providerId = providerId;
			}

			/// <summary>
			/// A null service provider throws instead of yielding the sentinel. A GUID already in
			/// failedProviders returns unavailable without another attempt. Only an exception
			/// records the GUID, so a lookup that merely finds no service is retried on later
			/// calls.
			/// </summary>
			public static DbToolsHelper TryCreateHelperFromProvider(IServiceProvider serviceProvider, string providerGuid)
			{
				if (serviceProvider == null)
					throw new ArgumentNullException("serviceProvider");
				if (failedProviders.Contains(providerGuid))
					return unavailable;
				try
				{
					return CreateFromProvider(serviceProvider, providerGuid);
				}
				catch
				{
					failedProviders.Add(providerGuid);
					return unavailable;
				}
			}

			/// <summary>
			/// Behaves like TryCreateHelperFromProvider but resolves the service by GUID string
			/// through the IDE object.
			/// </summary>
			public static DbToolsHelper TryCreateHelperFromIde(IIde ide, string providerGuid)
			{
				if (ide == null)
					throw new ArgumentNullException("ideInstancer");
				if (failedProviders.Contains(providerGuid))
					return unavailable;
				try
				{
					return CreateFromIde(ide, providerGuid);
				}
				catch
				{
					failedProviders.Add(providerGuid);
					return unavailable;
				}
			}

			/// <summary>
			/// Returns null both when no service exists and when creating the editor throws, so
			/// callers must handle a null control.
			/// </summary>
			public Control GetEditorControl(IDbConnection connection)
			{
				try
				{
					return service == null ? null : CreateEditorControl(connection);
				}
				catch
				{
					return null;
				}
			}

			public void LoadConnections(IList connections)
			{
				try
				{
					if (service != null)
						AddConnections(connections);
				}
				catch
				{
				}
			}

			public void ExecuteCommand(IDbCommand command, DbToolsDesignerHelper designerHelper)
			{
				if (command == null)
					throw new ArgumentNullException("command");
				try
				{
					// Stored procedures are wrapped by StoredProcedureSqlSource with false as the
					// third argument, and everything else by CommandSqlSource. Both paths go
					// through ExecuteSource, which passes true to ExecuteSql.
					if (service != null)
						ExecuteSource(command.CommandType == CommandType.StoredProcedure
							? StoredProcedureSqlSource.Create(command, designerHelper, false)
							: CommandSqlSource.Get(command, designerHelper));
				}
				catch
				{
				}
			}

			public void ExecuteScript(DbScript script, DbToolsDesignerHelper designerHelper)
			{
				if (script == null)
					throw new ArgumentNullException("script");
				try
				{
					if (service != null)
						ExecuteSource(ScriptSqlSource.Get(script, designerHelper));
				}
				catch
				{
				}
			}

			public void ExecuteDump(Component dump, DbToolsDesignerHelper designerHelper)
			{
				if (dump == null)
					throw new ArgumentNullException("dump");
				try
				{
					if (service != null)
						ExecuteSource(DumpSqlSource.Get(dump, designerHelper));
				}
				catch
				{
				}
			}

			/// <summary>
			/// Unlike ExecuteCommand, this rejects anything that is not a stored procedure before
			/// touching the service. addDebugInfo is passed straight to ExecuteSql in place of the
			/// fixed true.
			/// </summary>
			public void ExecuteStoredProcedure(IDbCommand command, DbToolsDesignerHelper designerHelper, bool addDebugInfo)
			{
				if (command == null)
					throw new ArgumentNullException("command");
				// This check sits outside the try block, so the InvalidOperationException reaches
				// the caller, unlike service failures, which are swallowed.
				if (command.CommandType != CommandType.StoredProcedure)
					throw new InvalidOperationException("This action is valid only for stored procedure call.");
				try
				{
					if (service != null)
						this.ExecuteSource(StoredProcedureSqlSource.Create(command, designerHelper, true), addDebugInfo);
				}
				catch
				{
				}
			}

			public void ExecuteQuery(IDbCommand command, DbToolsDesignerHelper designerHelper)
			{
				if (command == null)
					throw new ArgumentNullException("command");
				try
				{
					// Text commands reuse CommandSqlSource, while every other command type goes
					// through ObjectQuerySqlSource. QuerySource passes false to ExecuteSql, where
					// the execute paths pass true.
					if (service != null)
						this.QuerySource(command.CommandType == CommandType.Text
							? CommandSqlSource.Get(command, designerHelper)
							: ObjectQuerySqlSource.Create(command, designerHelper));
				}
				catch
				{
				}
			}

			public void NotifyDesignerClosing(string designerName)
			{
				try
				{
					if (service != null)
						this.SendDesignerClosing(designerName);
				}
				catch
				{
				}
			}

			public void FindConnectionInExplorer(IComponent connection)
			{
				if (connection == null)
					throw new ArgumentNullException("connection");
				try
				{
					// Null object type and name mean the explorer is asked only for the connection
					// itself.
					if (service != null)
						this.FindInExplorer(connection, null, null);
				}
				catch
				{
				}
			}

			public void FindInDatabaseExplorer(IComponent connection, string objectType, string objectName)
			{
				if (connection == null)
					throw new ArgumentNullException("connection");
				try
				{
					if (service != null)
						this.FindInExplorer(connection, objectType, objectName);
				}
				catch
				{
				}
			}

			public void EditCommandSql(IDbCommand command, DbToolsDesignerHelper designerHelper)
			{
				if (command == null)
					throw new ArgumentNullException("command");
				try
				{
					if (service != null)
						this.EditSource(CommandSqlSource.Get(command, designerHelper));
				}
				catch
				{
				}
			}

			public void EditScript(DbScript script, DbToolsDesignerHelper designerHelper)
			{
				if (script == null)
					throw new ArgumentNullException("script");
				try
				{
					if (service != null)
						this.EditSource(ScriptSqlSource.Get(script, designerHelper));
				}
				catch
				{
				}
			}

			public void EditDump(Component dump, DbToolsDesignerHelper designerHelper)
			{
				if (dump == null)
					throw new ArgumentNullException("dump");
				try
				{
					if (service != null)
						this.EditSource(DumpSqlSource.Get(dump, designerHelper));
				}
				catch
				{
				}
			}

			public void EditCommand(IDbCommand command, DbToolsDesignerHelper designerHelper)
			{
				if (command == null)
					throw new ArgumentNullException("command");
				try
				{
					if (service != null)
						EditCommandSource(command, designerHelper);
				}
				catch
				{
				}
			}

			public void OpenDatabaseObject(IDbCommand command, DbToolsDesignerHelper designerHelper)
			{
				if (command == null)
					throw new ArgumentNullException("command");
				try
				{
					if (service != null)
						EditDatabaseObject(command, designerHelper);
				}
				catch
				{
				}
			}

			static DbToolsHelper CreateFromProvider(IServiceProvider serviceProvider, string providerGuid)
			{
				if ((serviceProvider != null) && (!Utils.IsEmpty(providerGuid)))
				{
					// A malformed GUID string makes the Guid constructor throw. The caller catches
					// that and adds the GUID to failedProviders.
					var type = Type.GetTypeFromCLSID(new Guid(providerGuid));
					// The cast fails with an exception if the returned service does not implement
					// IDbToolsService; that also counts as a recorded failure.
					IDbToolsService toolsService = (IDbToolsService)serviceProvider.GetService(type);
					if (toolsService != null)
						return new DbToolsHelper(toolsService, providerGuid);
					// A missing service yields the shared sentinel without an exception, so this
					// GUID is not recorded as failed.
					return unavailable;
				}
				return unavailable;
			}

			static DbToolsHelper CreateFromIde(IIde ide, string providerGuid)
			{
				if ((ide != null) && (!Utils.IsEmpty(providerGuid)))
				{
					// Here the GUID string itself is the lookup key, with no conversion to a Type.
					IDbToolsService toolsService = (IDbToolsService)ide.GetService(providerGuid);
					if (toolsService != null)
						return new DbToolsHelper(toolsService, providerGuid);
					return unavailable;
				}
				return unavailable;
			}

			Control CreateEditorControl(IDbConnection connection)
			{
				ISqlEditor editor;
				((IDbToolsService)service).CreateSqlEditor(out editor);
				// A null connection passes a null connection string, leaving the editor without a
				// connection.
				editor.SetConnection(connection == null ? null : connection.ConnectionString);
				// Control.FromHandle returns null when the handle belongs to no Windows Forms
				// control, so the result can be null even without an exception.
				return Control.FromHandle(editor.Handle);
			}

			void AddConnections(IList connections)
			{
				if (connections != null)
				{
					// Each connection known to the service becomes one DesignConnection appended
					// to the caller's list. For a connection named "Local", the display text is
					// "Local (Database Tools)".
					ConnectionInfo[] infos = ((IDbToolsService)service).GetConnections();
					foreach (ConnectionInfo info in infos)
					{
						DesignConnection connection = new DesignConnection(info.ConnectionString, 
							info.Name, info.Name + " (Database Tools)", 
							SourceType.Custom, null, null);
						connections.Add(connection);
					}
				}
			}

			void ExecuteSource(ISqlSource source)
			{
				((IDbToolsService)service).ExecuteSql(source, true);
			}

			void ExecuteSource(ISqlSource source, bool flag)
			{
				((IDbToolsService)service).ExecuteSql(source, flag);
			}
			
			void QuerySource(ISqlSource source)
			{
				((IDbToolsService)service).ExecuteSql(source, false);
			}

			void SendDesignerClosing(string designerName)
			{
				((IDbToolsService)service).DesignerClosing(designerName);
			}

			void FindInExplorer(IComponent connection, string objectType, string objectName)
			{
				((IDbToolsService)service).FindInDatabaseExplorer(((IDbConnection)connection).ConnectionString, objectType, objectName);
			}

			void EditSource(DesignSqlSource source)
			{
				ISqlSourceNotifier notifier;
				((IDbToolsService)service).EditSql(source, false, out notifier);
				// The notifier returned by the service is stored on the source, so later designer
				// change, rename and removal events reach the open editor.
				source.SetNotifier(notifier);
			}

			void EditCommandSource(IDbCommand command, DbToolsDesignerHelper designerHelper)
			{
				ISqlSourceNotifier notifier;
				DesignSqlSource source = CommandSqlSource.Get(command, designerHelper);
				((IDbToolsService)service).EditSql(source, true, out notifier);
				source.SetNotifier(notifier);
			}

			void EditDatabaseObject(IDbCommand command, DbToolsDesignerHelper designerHelper)
			{
				if (command.Connection == null)
					throw new InvalidOperationException("Connection not specified.");
				// The connection must be open before ExecuteReader can be called with SchemaOnly; the
				// reader, or a failing command, closes it again.
				command.Connection.Open();
				// Non-procedure commands are resolved to a table or view through schema metadata;
				// procedures are resolved by name.
				if (command.CommandType != CommandType.StoredProcedure)
				{
					string tableName = null;
					string schemaName = null;
					IDataReader reader = null;
					try 
					{ 
						reader = command.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.CloseConnection); 
					} 
					catch (Exception ex)
					{
						MessageBox.Show(ex.Message, "Devart", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
					}
					try
					{
						// The first row fixes the table and schema. Any later row naming a
						// different table or schema clears both and stops, so a result drawn from
						// two tables, such as a join of orders and customers, opens nothing.
						foreach (DataRow row in reader.GetSchemaTable().Rows)
						{
							if (tableName == null)
							{
								tableName = row[SchemaTableColumn.BaseTableName].ToString();
								schemaName = row[SchemaTableColumn.BaseSchemaName].ToString();
							}
							else if ((!Utils.Compare(tableName, row[SchemaTableColumn.BaseTableName].ToString())) ||
									(!Utils.Compare(schemaName, row[SchemaTableColumn.BaseSchemaName].ToString())))
							{
								tableName = null;
								schemaName = null;
								break;
							}
						}
					}
					finally
					{
						// Closing the reader also closes the connection, because of
						// CommandBehavior.CloseConnection.
						reader.Close();
					}
					// A non-empty schema becomes a prefix: schema "shop" and table "orders" give
					// "shop.orders", while an empty schema leaves just "orders".
					if (!Utils.IsEmpty(schemaName))
						schemaName = schemaName + ".";
					if (!Utils.IsEmpty(tableName))
						((IDbToolsService)service).EditDatabaseObject(command.Connection.ConnectionString, "Table,View", schemaName + tableName);
				}
				else
				{
					// The procedure path only needs the connection string and the routine name, so
					// the connection opened above is closed at once.
					command.Connection.Close();
					// The provider helper extracts the routine name from the command text, and
					// that name is what the service looks up.
					String procedureName = designerHelper.GetProviderHelper().GetRoutineName(command.CommandText);
					((IDbToolsService)service).EditDatabaseObject(command.Connection.ConnectionString, "Function,Procedure", procedureName);
				}
			}

			public string ProviderId()
			{
				return providerId;
			}

			/// <summary>
			/// False for the shared sentinel and for any helper built without a service; every
			/// operation checks the service before calling it.
			/// </summary>
			public bool IsAvailable()
			{
				return service != null;
			}

			/// <summary>
			/// Shared sentinel with a null service and a null provider id, returned for every
			/// failed or empty creation.
			/// </summary>
			static DbToolsHelper unavailable = new DbToolsHelper(null, null);

			/// <summary>
			/// GUIDs whose helper creation threw; both creation methods consult it before trying
			/// again.
			/// </summary>
			static ArrayList failedProviders = new ArrayList();

			/// <summary>
			/// Adapts one design-time component to ISqlSource so the tools service can read and
			/// write its SQL and parameters. Subclasses supply the SQL, the connection string and
			/// the parameter access.
			/// </summary>
			abstract class DesignSqlSource : ISqlSource
			{
				protected readonly IComponent designComponent;
				protected readonly DbToolsDesignerHelper designerHelper;
				private readonly string designerName;
				ISqlSourceNotifier notifier;

				protected DesignSqlSource(IComponent component, DbToolsDesignerHelper helper)
				{
					if (component == null)
						throw new ArgumentNullException("component");
					if (helper == null)
						throw new ArgumentNullException("designerHelper");
					designComponent = component;
					designerHelper = helper;
					// The designer name is the site name of the host's root component, or null
					// when the component is unsited or the host has no sited root.
					IDesignerHost host = component.Site == null ? null : (IDesignerHost)component.Site.GetService(typeof(IDesignerHost));
					designerName = (host != null) && (host.RootComponent != null) && (host.RootComponent.Site != null) ? host.RootComponent.Site.Name : null;
					IComponentChangeService changeService = component.Site == null ? null : (IComponentChangeService)component.Site.GetService(typeof(IComponentChangeService));
					if (changeService != null)
					{
						changeService.ComponentRename += this.OnComponentRename;
						changeService.ComponentRemoved += this.OnComponentRemoved;
						changeService.ComponentChanged += this.OnComponentChanged;
					}
					// trackedHosts lets only the first source created for a host subscribe to
					// DesignerDisposed. Later sources for the same host add no handler, so a
					// closing designer is reported once.
					if ((host != null) && (!trackedHosts.Contains(host)))
					{
						IDesignerEventService eventService;
						eventService = (component.Site == null ? null : (IDesignerEventService)component.Site.GetService(typeof(IDesignerEventService)));
						if (eventService != null)
						{
							eventService.DesignerDisposed += this.OnDesignerDisposed;
							trackedHosts.Add(host);
						}
					}
				}

				/// <summary>
				/// Scans the registry for an entry whose weak reference targets this exact
				/// component instance. Entries whose target has been collected are gathered during
				/// the scan and removed afterwards, because a Hashtable cannot change while it is
				/// being enumerated. Returns null when nothing matches.
				/// </summary>
				protected static DesignSqlSource FindSource(object component)
				{
					if (component == null)
						throw new ArgumentNullException("component");
					ArrayList deadReferences = null;
					DesignSqlSource result = null;
					foreach (WeakReference reference in sources.Keys)
					{
						if (!reference.IsAlive)
						{
							if (deadReferences == null)
								deadReferences = new ArrayList();
							deadReferences.Add(reference);
						}
						else if (reference.Target == component)
						{
							result = (DesignSqlSource)sources[reference];
							break;
						}
					}
					if (deadReferences != null)
						foreach (object reference in deadReferences)
							sources.Remove(reference);
					return result;
				}

				protected static void RegisterSource(object component, ISqlSource source)
				{
					// Each call adds a new entry even for a component already present, because
					// WeakReference keys compare by reference.
					sources.Add(new WeakReference(component), source);
				}

				/// <summary>
				/// Detaches this source: it drops the notifier, removes its registry entry and
				/// unsubscribes every designer event it added. The loop breaks right after Remove
				/// because the enumerator is invalid once the table changes.
				/// </summary>
				public void Close()
				{
					notifier = null;
					foreach (DictionaryEntry entry in sources)
					{
						if (entry.Value == this)
						{
							sources.Remove(entry.Key);
							break;
						}
					}
					IComponentChangeService changeService = designComponent.Site == null ? null : (IComponentChangeService)designComponent.Site.GetService(typeof(IComponentChangeService));
					if (changeService != null)
					{
						changeService.ComponentRename -= this.OnComponentRename;
						changeService.ComponentRemoved -= this.OnComponentRemoved;
						changeService.ComponentChanged -= this.OnComponentChanged;
					}
					IDesignerEventService eventService = designComponent.Site == null ? null : (IDesignerEventService)designComponent.Site.GetService(typeof(IDesignerEventService));
					if (eventService != null)
						eventService.DesignerDisposed -= this.OnDesignerDisposed;
				}

				public void SetNotifier(ISqlSourceNotifier sourceNotifier)
				{
					notifier = sourceNotifier;
				}

				void OnDesignerDisposed(object sender, DesignerEventArgs e)
				{
					// The handler fires for any disposed designer, so only hosts still in
					// trackedHosts are reported. Removing the host lets a later source for a new
					// designer subscribe again.
					if ((e.Designer != null) && (trackedHosts.Contains(e.Designer)))
					{
						DatabaseTools.NotifyDesignerClosing(designerName, designerHelper.GetServiceProvider(), designerHelper.GetProviderHelper().DbToolsProviderGuid);
						trackedHosts.Remove(e.Designer);
					}
				}

				void OnComponentChanged(object sender, ComponentChangedEventArgs e)
				{
					try
					{
						// Changes count when they hit this component directly, or a DbDataTable or
						// DbDataAdapter whose SelectCommand is this component. A change to the
						// Name member is skipped, while a null member counts as a change.
						if (notifier != null)
							if (e.Component == designComponent || 
								(e.Component is DbDataTable && ((DbDataTable)e.Component).SelectCommand == designComponent) || 
								(e.Component is Devart.Common.DbDataAdapter && ((System.Data.Common.DbDataAdapter)e.Component).SelectCommand == designComponent))
								if (((e.Member != null) && (e.Member.Name != "Name")) ||
									e.Member == null)
									notifier.OnSqlSourceChanged();
					}
					catch
					{
						// Any exception from the notifier drops it, so no further events are
						// forwarded to that editor.
						notifier = null;
					}
				}
				
				void OnComponentRemoved(object sender, ComponentEventArgs e)
				{
					try
					{
						if ((notifier != null) && (e.Component == designComponent))
							notifier.OnSqlSourceDeleted();
					}
					catch
					{
						notifier = null;
					}
				}
				
				void OnComponentRename(object sender, ComponentRenameEventArgs e)
				{
					try
					{
						if ((notifier != null) && (e.Component == designComponent))
							notifier.OnSqlSourceRenamed(e.OldName);
					}
					catch
					{
						notifier = null;
					}
				}

				public abstract void GetParameter(int index, out CommandParameterInfo info);

				public abstract void SetParameter(int index, CommandParameterInfo info);
				
				string ISqlSource.DesignerName
				{
					get
					{
						return designerName;
					}
				}

				string ISqlSource.Name
				{
					get
					{
						// An unsited component has no name, so the service receives null.
						if (designComponent.Site != null)
							return designComponent.Site.Name;
						return null;
					}
				}

				public abstract string ConnectionString { get; }

				public abstract int ParameterCount { get; set; }

				public abstract string Sql { get; set; }

				/// <summary>
				/// Maps a weak reference to each component onto its source, so an entry does not
				/// keep a designer component alive; FindSource prunes dead entries.
				/// </summary>
				static Hashtable sources = new Hashtable();

				/// <summary>
				/// Designer hosts that already have a DesignerDisposed subscription from one of the
				/// sources.
				/// </summary>
				static ArrayList trackedHosts = new ArrayList();
			}
		}

		class ComInterop
		{
			/// <summary>
			/// Declares a COM interface derived from IUnknown with a single QueryService method,
			/// which takes service and interface GUIDs by reference and returns the result
			/// marshalled as IUnknown.
			/// </summary>
			[System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
			[System.Runtime.InteropServices.Guid("6D5140C1-7436-11CE-8034-00AA006009FA")]
			public interface IComServiceProvider
			{
				[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)]
				object QueryService(ref System.Guid serviceGuid, ref System.Guid interfaceGuid);
			}
		}
	}
}
