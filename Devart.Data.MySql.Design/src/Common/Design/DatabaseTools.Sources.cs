/*
 * Adapts design-time components to the DesignSqlSource shape the database tools read and write:
 * SQL text, connection string and a parameter list. Each kind has a static Get or Create that
 * wraps a component. Get first asks FindSource for a wrapper kept for that component and builds
 * and registers one only when none comes back, while Create registers a new wrapper each time.
 * Command sources read the IDbCommand directly but write the text through its property descriptor;
 * script and dump sources use descriptors both ways. Subclasses change only how Sql reads.
 */
using System;
using System.ComponentModel;
using System.Data;
using Devart.DbForge;

namespace Devart.Common.Design
{
	public partial class DatabaseTools
	{
		partial class DbToolsHelper
		{
			/// <summary>
			/// A command as the tools' SQL source: its text and parameters. Edits from the tools go
			/// through the property descriptors, so the designer records them.
			/// </summary>
			class CommandSqlSource : DesignSqlSource
			{
				/// <summary>
				/// The command the source reads; the constructor also passes it to the base as an
				/// IComponent, so it must be a component or that cast throws.
				/// </summary>
				protected readonly IDbCommand command;

				protected CommandSqlSource(IDbCommand command, DbToolsDesignerHelper helper)
					: base((IComponent)command, helper)
				{
					this.command = command;
				}

				public static DesignSqlSource Get(IDbCommand command, DbToolsDesignerHelper helper)
				{
					// Reuses the source FindSource returns for this command; only when it returns
					// null is a new CommandSqlSource built and registered.
					return FindSource(command) ?? Register(command, new CommandSqlSource(command, helper));
				}

				public static DesignSqlSource Register(object component, DesignSqlSource source)
				{
					// Returns the source it stores so callers can write FindSource(x) ??
					// Register(x, ...) as one expression; script and dump sources use it too,
					// though they are not commands.
					RegisterSource(component, source);
					return source;
				}

				protected void SetValue(string property, object value)
				{
					// Sets the value through the component's property descriptor rather than the
					// property itself; the collection indexer returns null for an unknown name, so
					// a wrong name throws NullReferenceException here.
					TypeDescriptor.GetProperties(designComponent)[property].SetValue(designComponent, value);
				}

				public override string ConnectionString
				{
					// Null, not an empty string, when no connection is attached.
					get { return command.Connection == null ? null : command.Connection.ConnectionString; }
				}

				public override string Sql
				{
					get { return command.CommandText; }
					set { SetValue("CommandText", value); }
				}

				public override int ParameterCount
				{
					get { return command.Parameters.Count; }
					set
					{
						// Resizes the list to exactly value entries: extras go from the end, so
						// lower indexes keep their settings, and new entries are blank
						// CreateParameter results. Example: 5 parameters and value 3 remove
						// indexes 4 then 3; 1 parameter and value 3 add two.
						while (command.Parameters.Count > value)
							command.Parameters.RemoveAt(command.Parameters.Count - 1);
						while (command.Parameters.Count < value)
							command.Parameters.Add(command.CreateParameter());
					}
				}

				public override void GetParameter(int index, out CommandParameterInfo info)
				{
					// Copies four fields into a fresh info; other settings such as Size or
					// SourceColumn are not carried.
					IDbDataParameter parameter = (IDbDataParameter)command.Parameters[index];
					info = new CommandParameterInfo();
					info.Name = parameter.ParameterName;
					info.DbType = parameter.DbType;
					info.Direction = parameter.Direction;
					info.Value = parameter.Value;
				}

				public override void SetParameter(int index, CommandParameterInfo info)
				{
					IDbDataParameter parameter = (IDbDataParameter)command.Parameters[index];
					// Overwrites the same four fields GetParameter reads and leaves the rest of
					// the parameter as it was.
					parameter.ParameterName = info.Name;
					parameter.DbType = info.DbType;
					parameter.Direction = info.Direction;
					parameter.Value = info.Value;
				}
			}

			/// <summary>
			/// A stored procedure call; with routine set the source is the routine itself, named by
			/// the provider from the call text.
			/// </summary>
			class StoredProcedureSqlSource : CommandSqlSource
			{
				/// <summary>
				/// When true, Sql reads as the routine name parsed from the call text instead of
				/// the text itself; writes are unaffected.
				/// </summary>
				private readonly bool routine;

				private StoredProcedureSqlSource(IDbCommand command, DbToolsDesignerHelper helper, bool routine)
					: base(command, helper)
				{
					this.routine = routine;
				}

				public static DesignSqlSource Create(IDbCommand command, DbToolsDesignerHelper helper, bool routine)
				{
					// Registers a new wrapper without asking FindSource first, unlike the Get
					// methods.
					return Register(command, new StoredProcedureSqlSource(command, helper, routine));
				}

				public override string Sql
				{
					// With routine set, reading goes through the provider helper; under the base
					// GetRoutineName a CommandText of "CALL db.proc(1, 2)" reads as "db.proc".
					// Setting still stores the given value as the whole CommandText.
					get { return routine ? designerHelper.GetProviderHelper().GetRoutineName(command.CommandText) : base.Sql; }
					set { base.Sql = value; }
				}
			}

			/// <summary>
			/// A query that is not text: a table or a procedure, run as the statement that reads it.
			/// </summary>
			class ObjectQuerySqlSource : CommandSqlSource
			{
				private ObjectQuerySqlSource(IDbCommand command, DbToolsDesignerHelper helper)
					: base(command, helper)
				{
				}

				public static DesignSqlSource Create(IDbCommand command, DbToolsDesignerHelper helper)
				{
					return Register(command, new ObjectQuerySqlSource(command, helper));
				}

				public override string Sql
				{
					// TableDirect with CommandText "emp" reads as "SELECT * FROM emp"; any other
					// command type, e.g. StoredProcedure "p", reads as "CALL p".
					get { return (command.CommandType == CommandType.TableDirect ? "SELECT * FROM " : "CALL ") + command.CommandText; }
					set { base.Sql = value; }
				}
			}

			/// <summary>
			/// A script, or with textProperty "DumpText" a dump component: its text, no parameters.
			/// </summary>
			class ScriptSqlSource : DesignSqlSource
			{
				/// <summary>
				/// Name of the component's text property: "ScriptText" for scripts, "DumpText" for
				/// dumps.
				/// </summary>
				private readonly string textProperty;

				protected ScriptSqlSource(IComponent component, DbToolsDesignerHelper helper, string textProperty)
					: base(component, helper)
				{
					this.textProperty = textProperty;
				}

				public static DesignSqlSource Get(DbScript script, DbToolsDesignerHelper helper)
				{
					// Stored through CommandSqlSource.Register, which only registers the pair, so
					// a script needs no command.
					return FindSource(script) ?? CommandSqlSource.Register(script, new ScriptSqlSource(script, helper, "ScriptText"));
				}

				private PropertyDescriptorCollection Properties
				{
					get { return TypeDescriptor.GetProperties(designComponent); }
				}

				public override string ConnectionString
				{
					get
					{
						// Read by descriptor since the component is only known as IComponent; the
						// value must be an IDbConnection or null, or the cast throws.
						IDbConnection connection = (IDbConnection)Properties["Connection"].GetValue(designComponent);
						return connection == null ? null : connection.ConnectionString;
					}
				}

				public override string Sql
				{
					// Both directions use the descriptor named by textProperty, so the component
					// must expose it as a string property.
					get { return (string)Properties[textProperty].GetValue(designComponent); }
					set { Properties[textProperty].SetValue(designComponent, value); }
				}

				public override int ParameterCount
				{
					// The count stays 0 and setting it does nothing, so every index given to
					// GetParameter or SetParameter is out of range and throws.
					get { return 0; }
					set { }
				}

				public override void GetParameter(int index, out CommandParameterInfo info)
				{
					throw new ArgumentOutOfRangeException("index");
				}

				public override void SetParameter(int index, CommandParameterInfo info)
				{
					throw new ArgumentOutOfRangeException("index");
				}
			}

			/// <summary>
			/// Script source over a dump component, reading and writing its DumpText property.
			/// </summary>
			class DumpSqlSource : ScriptSqlSource
			{
				private DumpSqlSource(Component dump, DbToolsDesignerHelper helper)
					: base(dump, helper, "DumpText")
				{
				}

				public static DesignSqlSource Get(Component dump, DbToolsDesignerHelper helper)
				{
					// Same find-then-register path as ScriptSqlSource.Get.
					return FindSource(dump) ?? CommandSqlSource.Register(dump, new DumpSqlSource(dump, helper));
				}
			}
		}
	}
}
