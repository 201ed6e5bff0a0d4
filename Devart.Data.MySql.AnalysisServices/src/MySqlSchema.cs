using System;
using System.Data;
using System.Data.Common;
using Microsoft.DataWarehouse.Design;
#if !MONO
using Microsoft.VisualStudio.OLE.Interop;
#endif

namespace Devart.Data.MySql.AnalysisServices
{
    public class MySqlSchema : IDbSchema
    {
        private DbConnection dbConnection;

        [System.Security.Permissions.StrongNameIdentityPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, PublicKey = "0024000004800000940000000602000000240000525341310004000001000100272736AD6E5F9586BAC2D531EABC3ACC666C2F8EC879FA94F8F7B0327D2FF2ED523448F83C3D5C5DD2DFC7BC99C5286B2C125117BF5CBE242B9D41750732B2BDFFE649C6EFB8E5526D526FDD130095ECDB7BF210809C6CDAD8824FAA9AC0310AC3CBA2AA0523567B2DFA7FE250B30FACBD62D4EC99B94AC47C7D3B28F1F6E4C8")]
        public void Dispose()
        {
            this.dbConnection = null;
        }

        [System.Security.Permissions.StrongNameIdentityPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, PublicKey = "0024000004800000940000000602000000240000525341310004000001000100272736AD6E5F9586BAC2D531EABC3ACC666C2F8EC879FA94F8F7B0327D2FF2ED523448F83C3D5C5DD2DFC7BC99C5286B2C125117BF5CBE242B9D41750732B2BDFFE649C6EFB8E5526D526FDD130095ECDB7BF210809C6CDAD8824FAA9AC0310AC3CBA2AA0523567B2DFA7FE250B30FACBD62D4EC99B94AC47C7D3B28F1F6E4C8")]
        public DataTable GetSchema()
        {
            if (this.dbConnection == null)
                throw new InvalidOperationException("The DbConnection is not initialized.");

            return this.dbConnection.GetSchema();
        }

        [System.Security.Permissions.StrongNameIdentityPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, PublicKey = "0024000004800000940000000602000000240000525341310004000001000100272736AD6E5F9586BAC2D531EABC3ACC666C2F8EC879FA94F8F7B0327D2FF2ED523448F83C3D5C5DD2DFC7BC99C5286B2C125117BF5CBE242B9D41750732B2BDFFE649C6EFB8E5526D526FDD130095ECDB7BF210809C6CDAD8824FAA9AC0310AC3CBA2AA0523567B2DFA7FE250B30FACBD62D4EC99B94AC47C7D3B28F1F6E4C8")]
        public DataTable GetSchema(string collectionName)
        {
            return GetSchema(collectionName, null);
        }

        [System.Security.Permissions.StrongNameIdentityPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, PublicKey = "0024000004800000940000000602000000240000525341310004000001000100272736AD6E5F9586BAC2D531EABC3ACC666C2F8EC879FA94F8F7B0327D2FF2ED523448F83C3D5C5DD2DFC7BC99C5286B2C125117BF5CBE242B9D41750732B2BDFFE649C6EFB8E5526D526FDD130095ECDB7BF210809C6CDAD8824FAA9AC0310AC3CBA2AA0523567B2DFA7FE250B30FACBD62D4EC99B94AC47C7D3B28F1F6E4C8")]
        public DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            if (this.dbConnection == null)
                throw new InvalidOperationException("The DbConnection is not initialized.");

            DataTable retval = null;
            restrictionValues = ConvertRestrictions(collectionName, restrictionValues);
            if (collectionName == "Tables")
            {
                retval = dbConnection.GetSchema(collectionName, restrictionValues == null ? new string[] { null, this.dbConnection.Database } : restrictionValues);
                retval.Columns["Database"].ColumnName = "SchemaName";
                retval.Columns["Name"].ColumnName = "TableName";
                retval.Columns.Add("TableType", typeof(string));
                foreach (DataRow row in retval.Rows)
                    row["TableType"] = "TABLE";

                return retval;
            }

            if (collectionName == "Columns")
            {
                retval = dbConnection.GetSchema(collectionName, restrictionValues);
                retval.Columns["Database"].ColumnName = "SchemaName";
                retval.Columns["Table"].ColumnName = "TableName";
                retval.Columns["Name"].ColumnName = "ColumnName";
                retval.Columns["DataType"].ColumnName = "NativeDataType";
                retval.Columns["Position"].ColumnName = "Ordinal";
                retval.Columns["Length"].ColumnName = "DataSize";
                return retval;
            }

            if (collectionName == "UniqueKeys" || collectionName == "UniqueKeyColumns")
            {
                string newCollectionName = collectionName == "UniqueKeys" ? "Indexes" : "IndexColumns";
                retval = dbConnection.GetSchema(newCollectionName, restrictionValues);
                retval.Columns["Database"].ColumnName = "SchemaName";
                retval.Columns["Table"].ColumnName = "TableName";
                retval.Columns["Name"].ColumnName = "ColumnName";
                return retval;
            }

            if (collectionName == "ForeignKeys")
            {
                retval = dbConnection.GetSchema(collectionName, restrictionValues);
                retval.Columns["Name"].ColumnName = "ForeignKeyName";
                retval.Columns["Database"].ColumnName = "SchemaName";
                retval.Columns["Table"].ColumnName = "TableName";
                retval.Columns["ReferencedTable"].ColumnName = "ReferencedTableName";
                retval.Columns["ReferencedKey"].ColumnName = "ReferencedColumnName";
                return retval;
            }

            if (collectionName == "ForeignKeyColumns")
                return null;

            return dbConnection.GetSchema(collectionName, restrictionValues);
        }

        public DbConnection DbConnection
        {
            get { return dbConnection; }
            set { dbConnection = value; }
        }

        private static string[] ConvertRestrictions(string collectionName, string[] restrictionValues)
        {
            if (restrictionValues == null || restrictionValues.Length == 0)
                return null;
            try
            {
                if (collectionName == "Tables")
                    return new string[] { null, restrictionValues[0], restrictionValues[1], null };
                if (collectionName == "Views")
                    return new string[] { null, restrictionValues[0], restrictionValues[1] };
                if (collectionName == "Columns")
                    return new string[] { null, restrictionValues[0], restrictionValues[1], restrictionValues[2] };
                if (collectionName == "UniqueKeys")
                    return new string[] { null, restrictionValues[0], restrictionValues[2], null, restrictionValues[1] };
                if (collectionName == "UniqueKeyColumns")
                    return new string[] { null, restrictionValues[0], restrictionValues[2], null, restrictionValues[1] };
                if (collectionName == "ForeignKeys" || collectionName == "ForeignKeyColumns")
                    return restrictionValues;
            }
            catch (Exception)
            {
                throw new Exception("The number of restrictions is not valid.");
            }

            return null;
        }
    }
}
