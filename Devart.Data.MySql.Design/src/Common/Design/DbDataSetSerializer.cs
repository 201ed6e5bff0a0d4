/*
 * Deserializes DbDataSet designs from CodeDOM statements for a derived class that names the data
 * set type and the table type. BeforeDeserialize takes two kinds of assignment out of the
 * statements before the base class sees them. The first kind is assignments to properties of
 * embedded tables whose value is a cast GetObjectByName call, grouped by table property name. The
 * second kind is "table.Active = true", recorded by table name. AfterDeserialize, after the base
 * call, passes each group through the table type's serializer. It then activates the recorded
 * tables with EnforceConstraints off, and finally registers every DbDataTable in the global
 * component cache.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.CodeDom;
using System.Reflection;

namespace Devart.Common.Design {

  public abstract class DbDataSetSerializer : ReferenceSerializer {

    /// <summary>
    /// Names of table properties that were assigned Active = true. They are filled in
    /// BeforeDeserialize, used by AfterDeserialize and then set to null.
    /// </summary>
    private ArrayList fillableTableNames;
    private ArrayList embeddedTableNames;
    ArrayList embeddedTableStatements;

    /// <summary>
    /// The parent is reached through Owner, and the child through the Connection property declared
    /// on the serialized type itself.
    /// </summary>
    protected override void AddSerializers() {
      serializers.Add(new ParentSerializer(GetSerializedType().GetProperty("Owner")));
      serializers.Add(new ChildSerializer(
        GetSerializedType().GetProperty("Connection", BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
      ));
    }

    public override void BeforeDeserialize(ref CodeStatementCollection statements) {
      embeddedTableStatements = new ArrayList();
      embeddedTableNames = new ArrayList();
      // The loop runs backwards, so removing the current statement does not shift statements still
      // to be visited. Each group therefore holds its statements in reverse source order.
      for (int i = statements.Count - 1; i >= 0; i--) {
        CodeAssignStatement statement = statements[i] as CodeAssignStatement;
        if (statement == null)
          continue;
        CodePropertyReferenceExpression leftExpr = statement.Left as CodePropertyReferenceExpression;
        if (leftExpr == null)
          continue;
        CodeCastExpression rightExpr = statement.Right as CodeCastExpression;
        if (rightExpr == null)
          continue;
        CodeMethodInvokeExpression invokeExpr = rightExpr.Expression as CodeMethodInvokeExpression;
        if (invokeExpr == null)
          continue;
        CodeMethodReferenceExpression refInExpr = (invokeExpr).Method;
        // Only a cast call to GetObjectByName with exactly one argument matches, as in
        // "x.Table.Prop = (T)y.GetObjectByName(...)".
        if ((refInExpr == null) || ((refInExpr).MethodName != "GetObjectByName") || (invokeExpr.Parameters.Count != 1))
          continue;

        CodePropertyReferenceExpression leftTargetExpr = leftExpr.TargetObject as CodePropertyReferenceExpression;
        if (leftTargetExpr == null)
          continue;
        string tableName = leftTargetExpr.PropertyName;
        CodeStatementCollection assignStatements;
        // The group at the same index in embeddedTableStatements holds that table's statements, so
        // the two lists must stay parallel.
        int tableIndex = this.embeddedTableNames.IndexOf(tableName);
        if (tableIndex < 0) {
          this.embeddedTableNames.Add(tableName);
          assignStatements = new CodeStatementCollection();
          this.embeddedTableStatements.Add(assignStatements);
        } else
          assignStatements = (CodeStatementCollection)this.embeddedTableStatements[tableIndex];
        assignStatements.Add(statement);
        statements.Remove(statement);
      }

      base.BeforeDeserialize(ref statements);

      // Only a literal bool true matches. Active = false, or a value that is not a literal, stays
      // in the statements.
      for (int i = statements.Count - 1; i >= 0; i--) {
        CodeAssignStatement statement = statements[i] as CodeAssignStatement;
        if (statement == null)
          continue;
        CodePropertyReferenceExpression leftExpr = statement.Left as CodePropertyReferenceExpression;
        if (leftExpr == null)
          continue;
        if (leftExpr.PropertyName != "Active")
          continue;
        CodePrimitiveExpression rightExpr = statement.Right as CodePrimitiveExpression;
        if (rightExpr == null)
          continue;
        if (rightExpr.Value == null)
          continue;
        if (rightExpr.Value.GetType() != typeof(bool))
          continue;
        if ((bool)rightExpr.Value != true)
          continue;

        CodePropertyReferenceExpression leftTargetExpr = leftExpr.TargetObject as CodePropertyReferenceExpression;
        if (leftTargetExpr == null)
          continue;
        if (fillableTableNames == null)
          fillableTableNames = new ArrayList();
        // Because of the backward loop, the names are recorded in reverse source order, and the
        // tables are activated in that order.
        fillableTableNames.Add(leftTargetExpr.PropertyName);
        statements.RemoveAt(i);
      }
    }

    public override void AfterDeserialize(ref object value, CodeStatementCollection statements) {
      base.AfterDeserialize(ref value, statements);

      DbDataSet dataSet = value as DbDataSet;

      // Each embedded table is looked up by the public instance property declared on the concrete
      // data set type. A missing property, a null value or a value of the wrong type skips that
      // group.
      if (embeddedTableNames.Count > 0) {

        ReferenceSerializer tableSerializer = (ReferenceSerializer)serializationManager.GetSerializer(GetTableType(), typeof(CodeDomSerializer));
        for (int i = 0; i < embeddedTableStatements.Count; i++) {
          PropertyInfo propertyInfo = dataSet.GetType().GetProperty((string)embeddedTableNames[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
          if (propertyInfo == null)
            continue;

          object table = propertyInfo.GetValue(dataSet, null);
          if (table == null)
            continue;
          if (!GetTableType().IsAssignableFrom(table.GetType()))
            continue;

          CodeStatementCollection innerStatements = (CodeStatementCollection)embeddedTableStatements[i];
          tableSerializer.BeforeDeserialize(ref innerStatements);
          // AfterDeserialize gets the collection stored in the list, not whatever
          // BeforeDeserialize assigned to the ref variable.
          innerStatements = (CodeStatementCollection)embeddedTableStatements[i];
          tableSerializer.AfterDeserialize(ref table, innerStatements);
        }
      }
      if (fillableTableNames != null && dataSet != null) {
        // EnforceConstraints is off while tables open in any order, and the outer finally
        // restores the saved value whatever happens.
        bool constraint = dataSet.EnforceConstraints;
        dataSet.EnforceConstraints = false;
        try {

          // Names that no longer lead to a DbDataTable are removed first, so the three loops below
          // can use every remaining table without a null check.
          for (int i = fillableTableNames.Count - 1; i >= 0; i--) {
            PropertyInfo propertyInfo = dataSet.GetType().GetProperty((string)fillableTableNames[i]);
            if (propertyInfo == null || !(propertyInfo.GetValue(dataSet, null) is DbDataTable))
              fillableTableNames.RemoveAt(i);
          }

          // Every table enters initialization before any is activated. The finally below calls
          // EndInit on all of them, even if activating one throws.
          for (int i = 0; i < fillableTableNames.Count; i++) {
            PropertyInfo propertyInfo = dataSet.GetType().GetProperty((string)fillableTableNames[i]);
            DbDataTable table = propertyInfo.GetValue(dataSet, null) as DbDataTable;
            ((System.ComponentModel.ISupportInitialize)table).BeginInit();
          }
          try {
            for (int i = 0; i < fillableTableNames.Count; i++) {
              PropertyInfo propertyInfo = dataSet.GetType().GetProperty((string)fillableTableNames[i]);
              DbDataTable table = propertyInfo.GetValue(dataSet, null) as DbDataTable;
              table.Active = true;
            }
          } finally {
            for (int i = 0; i < fillableTableNames.Count; i++) {
              PropertyInfo propertyInfo = dataSet.GetType().GetProperty((string)fillableTableNames[i]);
              DbDataTable table = propertyInfo.GetValue(dataSet, null) as DbDataTable;
              try {
                ((System.ComponentModel.ISupportInitialize)table).EndInit();
              } catch (Exception e) {
                // An EndInit failure does not stop the other tables. The warning is skipped when
                // the table's designer reports a connection source priority of zero.
                bool show = true;

                IDesignerHost host = (IDesignerHost)dataSet.Site.GetService(typeof(IDesignerHost));
                DbDataTableDesigner tableDesigner = host.GetDesigner(table) as DbDataTableDesigner;
                if (tableDesigner != null)
                  show = tableDesigner.GetConnectionSourcePriority(table) != 0;

                if (show)
                  System.Windows.Forms.MessageBox.Show(
                    string.Format("{0} occurred in component '{1}': {2}.", e.GetType().ToString(), GlobalComponentsCache.GetKeyString((IComponent)value), "\n" + e.Message),
                    "Warning",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning
                    );

                if (tableDesigner != null)
                  tableDesigner.SubscribeComponentAdded(table);
              }
            }
          }
        } finally {
          dataSet.EnforceConstraints = constraint;
          // Cleared so that the next deserialization starts with no names.
          fillableTableNames = null;
        }
      }

      // Each table is added to the global list under the project name, and a strong link is made
      // only when the add returns true.
      for (int i = 0; i < dataSet.Tables.Count; i++) {
        DbDataTable table = dataSet.Tables[i] as DbDataTable;
        if (table != null) {
          IDesignerHost host = (IDesignerHost)dataSet.Site.GetService(typeof(IDesignerHost));
          IIdeProject project = (host == null ? null : IdeFactory.CreateProject(host));
          if (project != null && GlobalComponentsCache.AddToGlobalList(table, project.Name))
            ComponentReferences.SingletonInstance.MakeStrongLink(GlobalComponentsCache.GetKeyString(table), table);
        }
      }
    }

    /// <summary>
    /// Table type whose serializer replays embedded table statements and which embedded table
    /// values must match.
    /// </summary>
    protected abstract Type GetTableType();

  }

}
