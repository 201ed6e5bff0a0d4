/*
 * Provides design-time support for a SqlDataSource-derived component; subclasses supply the
 * provider's connection, command, parameter, adapter and editors through abstract factory members.
 * Initialize picks one DesignConnection for the component. That is either the named application
 * connection matching a ConnectionStrings expression or an inline connection built from the
 * connection string, and later ConnectionString changes keep it and its caption current. Configure
 * and InferParameterNames derive parameters by running the provider's derivation against a live
 * connection. Static helpers convert command types and parameter types between the web and ADO.NET
 * models, and the action list reaches this designer through GetDesigner.
 */
using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Data;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using System.Globalization;
using System.Reflection;
using Devart.Common.Web;
namespace Devart.Common.Design
{
	internal abstract class DbSqlDataSourceDesigner : System.Web.UI.Design.WebControls.SqlDataSourceDesigner
	{
		/// <summary>
		/// This is the connection shown and edited for the component. It is set once in Initialize
		/// and is non-null from then on, so EnsureConnectionComponent, CurrentConnection and
		/// OnComponentChanged depend on Initialize having run.
		/// </summary>
		private DesignConnection inlineConnection;

		internal abstract DbConnection CreateConnection();
		internal abstract DbCommand CreateCommand();
		internal abstract DbParameter CreateParameter();
		internal abstract DbDataAdapter CreateDataAdapter();
		internal abstract CommandEditorForm CreateCommandEditor();
		internal abstract DataAdapterEditorForm CreateDataAdapterEditor(System.ComponentModel.IContainer container, string sDataSource);
		public abstract ConnectionHelperService ConnectionHelper { get; }

		public override void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
		{
			base.OnComponentChanged(sender, ce);

			// Acts only on a non-null new value of the component's ConnectionString. The stored
			// string is copied only when the connection has no PropertyReference, and the caption
			// is refreshed in both cases.
			if(ce.Component is DbSqlDataSource && ce.Member != null && ce.Member.Name == "ConnectionString" && ce.NewValue != null)
			{
				if(CurrentConnection.PropertyReference == null)
					CurrentConnection.ConnectionString = ((SqlDataSource)ce.Component).ConnectionString;

				UpdateCaption(CurrentConnection);
			}
		}

		public override void InitializeNewComponent(System.Collections.IDictionary defaultValues)
		{
			((SqlDataSource)Component).OldValuesParameterFormatString = "Original_{0}";
			base.InitializeNewComponent(defaultValues);
		}

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);

			IExpressionsAccessor expressionsAccessor = (IExpressionsAccessor)component;
			ExpressionBinding connectionBinding = expressionsAccessor.Expressions["ConnectionString"];
			// Only a binding with the ConnectionStrings prefix is matched, by exact name, against
			// the connections the helper loads. With no match, or with any other binding, the
			// inline connection below is used.
			if(connectionBinding != null && connectionBinding.ExpressionPrefix == "ConnectionStrings")
			{
				ArrayList result = new ArrayList();
				ConnectionHelper.AddAppConfigConnections(result);

				foreach(DesignConnection cn in result)
				{
					if(cn.Name == connectionBinding.Expression)
					{
						inlineConnection = cn;
						break;
					}
				}
			}

			if(inlineConnection == null)
			{
				inlineConnection = new DesignConnection(((SqlDataSource)component).ConnectionString, null, null, SourceType.InlineConnection, null, null);
				// The name and caption are the connection string cut to 20 characters plus an
				// ellipsis. A 25-character string shows its first 20 characters followed by ...,
				// and a 12-character one shows whole. One of exactly 20 characters keeps all 20
				// with ... added.
				inlineConnection.Name = inlineConnection.Caption = inlineConnection.ConnectionString.Length < 20 ? inlineConnection.ConnectionString
					: inlineConnection.ConnectionString.Substring(0, 20) + "...";
			}

			// The connection component must exist and be sited before UpdateCaption, which writes
			// to its Site.Name.
			EnsureConnectionComponent();
			UpdateCaption(inlineConnection);
		}

		public override void Configure()
		{
			//
			// disable exception during command executing from sqldatasource.SelectParameters etc.
			//
			FieldInfo fi = typeof(DbCommandBuilder).GetField("throwOnInvalidQuote", BindingFlags.Static | BindingFlags.NonPublic);
			if(fi != null)
				fi.SetValue(null, false);

			try
			{
				// The base configuration dialog runs first, so parameters are inferred from the
				// commands as they stand after it closes.
				base.Configure();

				SqlDataSource sqlDataSource = (SqlDataSource)Component;
				// Without a provider name, no connection is opened and the parameter collections
				// stay as the base configuration left them. Inference needs a registered provider
				// and a reachable server, because the connection is opened first.
				if(!string.IsNullOrEmpty(sqlDataSource.ProviderName))
				{
					DbProviderFactory factory = DbProviderFactories.GetFactory(sqlDataSource.ProviderName);

					PropertyDescriptorCollection coll = TypeDescriptor.GetProperties(Component);

					DbConnection conn = factory.CreateConnection();
					conn.ConnectionString = sqlDataSource.ConnectionString;
					conn.Open();
					try
					{
						InferSqlParameters("SelectParameters", sqlDataSource.SelectParameters, sqlDataSource.SelectCommand, sqlDataSource.SelectCommandType, sqlDataSource, factory, coll, conn);
						InferSqlParameters("InsertParameters", sqlDataSource.InsertParameters, sqlDataSource.InsertCommand, sqlDataSource.InsertCommandType, sqlDataSource, factory, coll, conn);
						InferSqlParameters("UpdateParameters", sqlDataSource.UpdateParameters, sqlDataSource.UpdateCommand, sqlDataSource.UpdateCommandType, sqlDataSource, factory, coll, conn);
						InferSqlParameters("DeleteParameters", sqlDataSource.DeleteParameters, sqlDataSource.DeleteCommand, sqlDataSource.DeleteCommandType, sqlDataSource, factory, coll, conn);
					}
					finally
					{
						// Closes the connection even if inference for any of the four commands
						// throws.
						conn.Close();
					}
				}
			}
			finally
			{
				// Sets the flag back to true whether configuration succeeded or threw.
				if(fi != null)
					fi.SetValue(null, true);
			}
		}

		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);

			// The query properties are dropped, and the command text properties are shown in their
			// place under the dropped names, all marked browsable. Each of the eight keys must
			// exist in the dictionary, because FixUpPropertyForDisplay dereferences the
			// descriptor.
			properties.Remove("SelectQuery");
			properties.Remove("InsertQuery");
			properties.Remove("UpdateQuery");
			properties.Remove("DeleteQuery");

			properties["SelectCommand"] = FixUpPropertyForDisplay(
				properties["SelectCommand"], "SelectQuery");
			properties["InsertCommand"] = FixUpPropertyForDisplay(
				properties["InsertCommand"], "InsertQuery");
			properties["UpdateCommand"] = FixUpPropertyForDisplay(
				properties["UpdateCommand"], "UpdateQuery");
			properties["DeleteCommand"] = FixUpPropertyForDisplay(
				properties["DeleteCommand"], "DeleteQuery");

			properties["SelectParameters"] = FixUpPropertyForDisplay(
				properties["SelectParameters"], "SelectParameters");
			properties["InsertParameters"] = FixUpPropertyForDisplay(
				properties["InsertParameters"], "InsertParameters");
			properties["UpdateParameters"] = FixUpPropertyForDisplay(
				properties["UpdateParameters"], "UpdateParameters");
			properties["DeleteParameters"] = FixUpPropertyForDisplay(
				properties["DeleteParameters"], "DeleteParameters");
		}

		private static PropertyDescriptor FixUpPropertyForDisplay(object oProp, string name)
		{
			// Wraps the existing descriptor, so reads and writes still go to the original
			// property; only browsability and the display name change.
			PropertyDescriptor pd = (PropertyDescriptor)oProp;
			Type componentType = pd.ComponentType;
			return TypeDescriptor.CreateProperty(componentType, pd, BrowsableAttribute.Yes, new DisplayNameAttribute(name));
		}

		/// <summary>
		/// Rebuilds one parameter collection from the parameters the provider derives for a
		/// command. It then raises a change for the named property only if the collection was
		/// altered.
		/// </summary>
		private void InferSqlParameters(string name, ParameterCollection paramCollection, string command, SqlDataSourceCommandType commandType, SqlDataSource sqlDataSource,
			DbProviderFactory factory, PropertyDescriptorCollection coll, DbConnection conn)
		{
			//
			// get new parameters
			//
			Parameter[] newParameters;
			if(!string.IsNullOrEmpty(command))
			{
				DbCommand cmd = factory.CreateCommand();
				cmd.CommandText = command;
				cmd.CommandType = commandType == SqlDataSourceCommandType.Text ? CommandType.Text : CommandType.StoredProcedure;
				cmd.Connection = conn;
				// Parameters are read from cmd.Parameters after DeriveParameters, and their order
				// gives the positions compared below.
				DeriveParameters(sqlDataSource.ProviderName, cmd);

				newParameters = new Parameter[cmd.Parameters.Count];
				int i = 0;
				foreach(IDataParameter param in cmd.Parameters)
				{
					Parameter p = new Parameter(param.ParameterName, GetTypeCode(param.DbType));
					// A parameter bound to original values is renamed by the format string with
					// its source column, replacing the derived name.
					if(param.SourceVersion == DataRowVersion.Original && !string.IsNullOrEmpty(sqlDataSource.OldValuesParameterFormatString))
						p.Name = string.Format(CultureInfo.InvariantCulture, sqlDataSource.OldValuesParameterFormatString, param.SourceColumn);

					p.Direction = param.Direction;
					newParameters[i++] = p;
				}
			}
			else
			{
				newParameters = new Parameter[0];
			}

			//
			// refresh parameters
			//
			bool changed = false;

			// A count mismatch replaces the whole collection with the derived parameters. An empty
			// command yields zero parameters, so it clears a non-empty collection. With equal
			// counts, names and directions are kept and only types still set to Object take the
			// derived type, matched by position; for example, two Object parameters derived as
			// Int32 and String become Int32 and String.
			if(paramCollection.Count != newParameters.Length)
			{
				paramCollection.Clear();
				foreach(Parameter param in newParameters)
				{
					paramCollection.Add(param);
				}
				changed = true;
			}
			else
			{
				for(int i = 0; i < newParameters.Length; ++i)
				{
					if(paramCollection[i].Type == TypeCode.Object)
					{
						// set the type, but don't erase if explicitly set already. in the other
						// cases, the guess is taken over the explicit setting, so the cardinality of
						// the parameters will be correct, but the types will be up to date.
						paramCollection[i].Type = newParameters[i].Type;
						changed = true;
					}
				}
			}

			if(changed)
			{
				// The change is reported for the property named by name, with the collection
				// itself as the new value.
				OnComponentChanged(this, new ComponentChangedEventArgs(sqlDataSource, coll.Find(name, false), null, paramCollection));
			}
		}

		protected override Parameter[] InferParameterNames(DesignerDataConnection dtc, string command, SqlDataSourceCommandType commandType)
		{
			// Unlike InferSqlParameters, this path takes its connection from the IDataEnvironment
			// service for the given DesignerDataConnection and throws when none is available. It
			// also does not rename original-value parameters.
			if(string.IsNullOrEmpty(command))
				throw new ArgumentException("Empty command text.");

			DbConnection factoryConnection = null;
			if(Component.Site != null)
			{
				IDataEnvironment dataEnvironment = (IDataEnvironment)Component.Site.GetService(typeof(IDataEnvironment));
				if(dataEnvironment != null)
					factoryConnection = dataEnvironment.GetDesignTimeConnection(dtc);
			}

			if(factoryConnection == null)
				throw new InvalidOperationException("Could not create connection. Please check your connection string or other related settings.");

			DbProviderFactory factory = DbProviderFactories.GetFactory(dtc.ProviderName);
			if(factory != null)
			{
				DbCommand dbCommand = factory.CreateCommand();
				dbCommand.CommandText = command;
				dbCommand.Connection = factoryConnection;
				dbCommand.CommandType = commandType == SqlDataSourceCommandType.Text ? CommandType.Text : CommandType.StoredProcedure;
				DeriveParameters(dtc.ProviderName, dbCommand);

				Parameter[] parameters = new Parameter[dbCommand.Parameters.Count];

				for(int i = 0; i < dbCommand.Parameters.Count; i++)
				{
					IDataParameter param = dbCommand.Parameters[i];
					// A null entry leaves a null slot, so the returned array has one slot per
					// derived parameter.
					if(param != null)
					{
						parameters[i] = new Parameter(param.ParameterName, GetTypeCode(param.DbType));
						parameters[i].Direction = param.Direction;
					}
				}
				return parameters;
			}
			else
			{
				return new Parameter[0];
			}
		}

		/// <summary>
		/// With no PropertyReference, the caption comes from the connection string: (none) when it
		/// is empty, otherwise cut as in Initialize. With a PropertyReference, the caption is the
		/// stored connection string name followed by (Settings). The caption also becomes the
		/// connection component's site name, so ConnectionComponent and its Site must both be
		/// non-null.
		/// </summary>
		public static void UpdateCaption(DesignConnection cn)
		{
			if(cn.PropertyReference == null)
			{
				if(string.IsNullOrEmpty(cn.ConnectionString))
					cn.Caption = "(none)";
				else
					cn.Caption = cn.ConnectionString.Length < 20 ? cn.ConnectionString : cn.ConnectionString.Substring(0, 20) + "...";
			}
			else
			{
				cn.Caption = cn.StoredConnectionStringName + " (Settings)";
			}

			cn.ConnectionComponent.Site.Name = cn.Caption;
		}

		public void EnsureConnectionComponent()
		{
			// Works on the connection Initialize chose, so calling it before Initialize fails on a
			// null field.
			DesignConnection cn = this.inlineConnection;

			if(cn.ConnectionComponent == null)
			{
				string connectionString = cn.ConnectionString;
				cn.ConnectionComponent = CreateConnection();
				cn.ConnectionComponent.ConnectionString = connectionString;
			}

			// A fresh container sites the component under the name connection, which gives
			// UpdateCaption a Site to rename.
			if(cn.ConnectionComponent.Site == null)
			{
				Container container = new Container();
				container.Add(cn.ConnectionComponent, "connection");
			}
		}

		public static void BindConnectionExpressions(DbSqlDataSource ds, string connectionStringName)
		{
			// A non-empty name resets both properties and binds them to the ConnectionStrings
			// expressions name.ProviderName and name; for a name Main, these are Main.ProviderName
			// and Main. A null or empty name removes both bindings instead.
			ExpressionBindingCollection ebc = ((IExpressionsAccessor)ds).Expressions;

			if(!string.IsNullOrEmpty(connectionStringName))
			{
				PropertyDescriptor propDesc = TypeDescriptor.GetProperties(ds)["ProviderName"];
				propDesc.ResetValue(ds);
				ebc.Add(new ExpressionBinding(propDesc.Name, propDesc.PropertyType, "ConnectionStrings", connectionStringName + ".ProviderName"));

				propDesc = TypeDescriptor.GetProperties(ds)["ConnectionString"];
				propDesc.ResetValue(ds);
				ebc.Add(new ExpressionBinding(propDesc.Name, propDesc.PropertyType, "ConnectionStrings", connectionStringName));
			}
			else
			{
				ebc.Remove("ProviderName");
				ebc.Remove("ConnectionString");
			}
		}

		public static void NotifyConnectionChanged(DbSqlDataSource ds)
		{
			PropertyDescriptorCollection props = TypeDescriptor.GetProperties(ds);
			PropertyDescriptor pc = props.Find("ConnectionString", false);

			// When ConnectionString is an expression, the change is raised with no member and no
			// new value. Otherwise it names the property and carries the current string. The
			// component must be sited.
			bool isExpression = ((IExpressionsAccessor)ds).Expressions.Contains("ConnectionString");
			if(pc != null)
			{
				IComponentChangeService svc = (IComponentChangeService)ds.Site.GetService(typeof(IComponentChangeService));
				if(svc != null)
					svc.OnComponentChanged(ds, isExpression ? null : pc, null, isExpression ? null : ds.ConnectionString);
			}
		}

		public static SqlDataSourceCommandType ToSqlDataSourceCommandType(CommandType commandType)
		{
			// Only Text and StoredProcedure are accepted; TableDirect throws
			// NotSupportedException.
			switch(commandType)
			{
				case CommandType.Text:
					return SqlDataSourceCommandType.Text;
				case CommandType.StoredProcedure:
					return SqlDataSourceCommandType.StoredProcedure;
				default:
					throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Command type {0} is not supported.", commandType));
			}
		}

		public static CommandType ToCommandType(SqlDataSourceCommandType commandType)
		{
			// Every value other than StoredProcedure maps to CommandType.Text.
			return commandType == SqlDataSourceCommandType.StoredProcedure ? CommandType.StoredProcedure : CommandType.Text;
		}

		public static DbSqlDataSourceDesigner GetDesigner(IComponent component)
		{
			// The component must be a sited DbSqlDataSource whose designer host returns a designer
			// of this type. A missing host or designer throws InvalidOperationException.
			if(!(component is DbSqlDataSource))
				throw new ArgumentException("Component must be DbSqlDataSource.", "component");

			IDesignerHost host = (IDesignerHost)component.Site.GetService(typeof(IDesignerHost));
			DbSqlDataSourceDesigner designer = host == null ? null : (DbSqlDataSourceDesigner)host.GetDesigner(component);
			if(designer == null)
				throw new InvalidOperationException("Component designer is not available.");

			return designer;
		}

		private static TypeCode GetTypeCode(DbType dbType)
		{
			// Several database types collapse onto one type code, and anything unlisted, such as
			// Guid or Binary, becomes Object. InferSqlParameters treats Object as an unset type.
			switch(dbType)
			{
				case DbType.AnsiString:
				case DbType.String:
				case DbType.AnsiStringFixedLength:
				case DbType.StringFixedLength:
					return TypeCode.String;

				case DbType.Byte:
					return TypeCode.Byte;

				case DbType.Boolean:
					return TypeCode.Boolean;

				case DbType.Currency:
				case DbType.Decimal:
				case DbType.VarNumeric:
					return TypeCode.Decimal;

				case DbType.Date:
				case DbType.DateTime:
				case DbType.Time:
					return TypeCode.DateTime;

				case DbType.Double:
					return TypeCode.Double;

				case DbType.Int16:
					return TypeCode.Int16;

				case DbType.Int32:
					return TypeCode.Int32;

				case DbType.Int64:
					return TypeCode.Int64;

				case DbType.SByte:
					return TypeCode.SByte;

				case DbType.Single:
					return TypeCode.Single;

				case DbType.UInt16:
					return TypeCode.UInt16;

				case DbType.UInt32:
					return TypeCode.UInt32;

				case DbType.UInt64:
					return TypeCode.UInt64;

				default:
					return TypeCode.Object;
			}
		}

		private static DbType GetDbType(TypeCode typeCode)
		{
			// This is not the inverse of GetTypeCode. A parameter read as AnsiString comes back as
			// String, and Date or Time comes back as DateTime, so a round trip through
			// CopyFromDbParameters and CopyToDbParameters loses those distinctions.
			switch(typeCode)
			{
				case TypeCode.Empty:
				case TypeCode.DBNull:
					return DbType.Object;

				case TypeCode.Boolean:
					return DbType.Boolean;

				case TypeCode.Char:
					return DbType.StringFixedLength;

				case TypeCode.SByte:
					return DbType.SByte;

				case TypeCode.Byte:
					return DbType.Byte;

				case TypeCode.Int16:
					return DbType.Int16;

				case TypeCode.UInt16:
					return DbType.UInt16;

				case TypeCode.Int32:
					return DbType.Int32;

				case TypeCode.UInt32:
					return DbType.UInt32;

				case TypeCode.Int64:
					return DbType.Int64;

				case TypeCode.UInt64:
					return DbType.UInt64;

				case TypeCode.Single:
					return DbType.Single;

				case TypeCode.Double:
					return DbType.Double;

				case TypeCode.Decimal:
					return DbType.Decimal;

				case TypeCode.DateTime:
					return DbType.DateTime;

				case TypeCode.String:
					return DbType.String;

				default:
					return DbType.Object;
			}
		}

		internal void CopyToDbParameters(ParameterCollection from, IDataParameterCollection to)
		{
			// Both copy helpers clear the target first, so the result holds exactly the source
			// parameters in order. Here each default value becomes the provider parameter's value.
			to.Clear();
			foreach(Parameter p in from)
			{
				DbParameter parameter = CreateParameter();
				parameter.ParameterName = p.Name;
				parameter.Direction = p.Direction;
				parameter.Value = p.DefaultValue;
				parameter.DbType = GetDbType(p.Type);
				parameter.Size = p.Size;
				to.Add(parameter);
			}
		}

		internal void CopyFromDbParameters(IDataParameterCollection from, ParameterCollection to)
		{
			to.Clear();
			foreach(DbParameter p in from)
			{
				Parameter parameter = new Parameter();
				parameter.Name = p.ParameterName;
				parameter.Direction = p.Direction;
				parameter.Type = GetTypeCode(p.DbType);
				// A DBNull value becomes an empty string through ToString, while a null value
				// stays null.
				parameter.DefaultValue = p.Value == null ? null : p.Value.ToString();
				parameter.Size = p.Size;
				to.Add(parameter);
			}
		}

		public override System.ComponentModel.Design.DesignerActionListCollection ActionLists
		{
			get
			{
				// Each call returns a new collection holding only this designer's action list;
				// lists from the base designer are not included.
				System.ComponentModel.Design.DesignerActionListCollection actions = new System.ComponentModel.Design.DesignerActionListCollection();
				actions.Add(new DbSqlDataSourceActionList(this.Component));
				return actions;
			}
		}

		public DesignConnection CurrentConnection
		{
			// Returns whichever DesignConnection Initialize chose, either the
			// application-configured one or the inline one.
			get { return inlineConnection; }
		}
	}
}
