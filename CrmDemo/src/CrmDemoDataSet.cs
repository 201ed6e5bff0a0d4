/*
 * Sets up the Company table of a MySQL-backed data set in a single method, InitClass. It defines
 * thirteen typed columns with CompanyID as the primary key, then builds select, insert, update and
 * delete commands on the table's Connection, and finally maps result columns back to data columns
 * by name. Insert and update write each column's current value, while the update filter and the
 * delete command compare original values, so a change is written only if the stored row still
 * matches what was read. Eleven columns also get a 0/1 null flag so those filters can match stored
 * NULLs. Warning 1591, for missing XML documentation, is switched off from here to the matching
 * restore.
 */
#pragma warning disable 1591

namespace CrmDemo {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class CrmDemoDataSet : global::Devart.Data.MySql.MySqlDataSet {
        
        public partial class CompanyDataTable : global::Devart.Data.MySql.MySqlDataTable, global::System.Collections.IEnumerable {
            /// <summary>
            /// Builds the table's schema and all of its data access setup in one pass. Columns come
            /// first because the constraint, the parameters' SourceColumn values and the column
            /// mappings all refer to them by name. Each command receives whatever this.Connection
            /// holds at the moment this runs, since the reference is passed when the command is
            /// constructed. Running it a second time on the same table would try to add columns
            /// whose names already exist, which DataColumnCollection refuses with a duplicate-name
            /// exception. The attribute makes the debugger step over this method.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                // CompanyID holds int values. MappingType.Element means the value is written as a
                // child element, not an attribute, when the table is saved as XML. The null third
                // argument gives the column no expression, so its values are stored rather than
                // computed.
                this.columnCompanyID = new global::System.Data.DataColumn("CompanyID", typeof(int), null, global::System.Data.MappingType.Element);
                // Columns are added in the same order as the insert statement lists them. Column
                // indexes follow this order, so CompanyID is index 0 and Fax is index 12.
                base.Columns.Add(this.columnCompanyID);
                // CompanyName is a string column. Together with CompanyID, it is compared in the
                // update and delete filters by plain equality, with no IsNull_ flag partner.
                this.columnCompanyName = new global::System.Data.DataColumn("CompanyName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCompanyName);
                // PrimaryContact is typed int like CompanyID but is not made non-null, so a row
                // may leave it empty. The update and delete filters cover that case with the
                // IsNull_PrimaryContact flag.
                this.columnPrimaryContact = new global::System.Data.DataColumn("PrimaryContact", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPrimaryContact);
                // Web and every later column are strings. Each of them, like PrimaryContact, has
                // its own IsNull_ flag in the filters further down.
                this.columnWeb = new global::System.Data.DataColumn("Web", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnWeb);
                this.columnEmail = new global::System.Data.DataColumn("Email", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEmail);
                this.columnAddressTitle = new global::System.Data.DataColumn("AddressTitle", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAddressTitle);
                this.columnAddress = new global::System.Data.DataColumn("Address", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAddress);
                this.columnCity = new global::System.Data.DataColumn("City", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCity);
                this.columnRegion = new global::System.Data.DataColumn("Region", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRegion);
                // PostalCode is held as a string, so values such as those with leading zeros or
                // letters are kept exactly as given.
                this.columnPostalCode = new global::System.Data.DataColumn("PostalCode", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPostalCode);
                this.columnCountry = new global::System.Data.DataColumn("Country", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCountry);
                this.columnPhone = new global::System.Data.DataColumn("Phone", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPhone);
                // Fax is the thirteenth and last column. Every column created here has one insert
                // placeholder, one SET parameter and one column mapping below.
                this.columnFax = new global::System.Data.DataColumn("Fax", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFax);
                // The final true argument makes this unique constraint the table's primary key.
                // Rows.Find can then locate a row by CompanyID, and while constraints are
                // enforced, adding a second row with an existing CompanyID throws a
                // ConstraintException.
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {
                                this.columnCompanyID}, true));
                // With AllowDBNull false, a row that has no CompanyID value is refused when it is
                // added to or edited in the table.
                this.columnCompanyID.AllowDBNull = false;
                // Unique already reports true after the single-column key constraint above; this
                // line states the same rule on the column itself.
                this.columnCompanyID.Unique = true;
                // One variable is reused for every parameter. Each block below creates a new
                // MySqlParameter, fills it in and adds it to one command, so no parameter object
                // ends up in two commands.
                global::Devart.Data.MySql.MySqlParameter param;
                // The star select returns whatever columns the database table has at run time.
                // Those columns reach the typed columns above by name, through the TableMapping
                // built at the end of this method.
                this.SelectCommand = new global::Devart.Data.MySql.MySqlCommand("select * from company", this.Connection);
                // CommandType.Text makes the string be sent as SQL text rather than treated as a
                // stored procedure name.
                this.SelectCommand.CommandType = global::System.Data.CommandType.Text;

                // 
                // InsertCommand
                // 
                this.InsertCommand = new global::Devart.Data.MySql.MySqlCommand("INSERT INTO `company` (`CompanyID`, `CompanyName`, `PrimaryContact`, `Web`, `Email`" +
                        ", `AddressTitle`, `Address`, `City`, `Region`, `PostalCode`, `Country`, `Phone`" +
                        ", `Fax`) VALUES (:p1, :p2, :p3, :p4, :p5, :p6, :p7, :p8, :p9, :p10, :p11, :p12, :" +
                        "p13)", this.Connection);
                // The insert writes all thirteen columns, CompanyID included, so the key is taken
                // from the row and not produced by the database. Each :pN placeholder in the SQL
                // is filled from the parameter with the same name, p1 through p13, in column
                // order.
                this.InsertCommand.CommandType = global::System.Data.CommandType.Text;
                // Every parameter block sets the same fields: the DbType that fixes how the value
                // is sent, Input direction, the SourceColumn to read from the row, the
                // null-mapping switch and the SourceVersion that picks which of the row's values
                // is used.
                param = new global::Devart.Data.MySql.MySqlParameter();
                // Int32 matches the int type of the CompanyID data column.
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                // IsNullable is false on every parameter in this method, including those of
                // columns that may hold null.
                param.IsNullable = false;
                param.ParameterName = "p1";
                // Size 0 sets no fixed length, so the length is taken from the value being sent.
                param.Size = 0;
                // SourceColumn must match the name of a data column added above; it is where this
                // parameter's value is read for each row being saved.
                param.SourceColumn = "CompanyID";
                // With SourceColumnNullMapping false, the parameter carries the column's actual
                // value rather than a null flag.
                param.SourceColumnNullMapping = false;
                // Current selects the row's present value, not the value it had when it was
                // loaded.
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.InsertCommand.Parameters.Add(param);
                // p2 carries CompanyName. String columns use AnsiString, which sends them as
                // non-Unicode text, while p1 and p3 are Int32 to match the two int data columns.
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "p2";
                param.Size = 0;
                param.SourceColumn = "CompanyName";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.InsertCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                // PrimaryContact is sent as Int32 because its data column is int; every insert
                // parameter after this one is a string.
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "p3";
                param.Size = 0;
                param.SourceColumn = "PrimaryContact";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.InsertCommand.Parameters.Add(param);
                // p4 through p13 are all string columns and differ only in name and SourceColumn.
                // A new column would need a new block here, a new placeholder in the SQL and a
                // matching data column.
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "p4";
                param.Size = 0;
                param.SourceColumn = "Web";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.InsertCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "p5";
                param.Size = 0;
                param.SourceColumn = "Email";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.InsertCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "p6";
                param.Size = 0;
                param.SourceColumn = "AddressTitle";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.InsertCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "p7";
                param.Size = 0;
                param.SourceColumn = "Address";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.InsertCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "p8";
                param.Size = 0;
                param.SourceColumn = "City";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.InsertCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "p9";
                param.Size = 0;
                param.SourceColumn = "Region";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.InsertCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                // The placeholder names run in step with the column order: p10 is the tenth
                // column, PostalCode.
                param.ParameterName = "p10";
                param.Size = 0;
                param.SourceColumn = "PostalCode";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.InsertCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "p11";
                param.Size = 0;
                param.SourceColumn = "Country";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.InsertCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "p12";
                param.Size = 0;
                param.SourceColumn = "Phone";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.InsertCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "p13";
                param.Size = 0;
                param.SourceColumn = "Fax";
                param.SourceColumnNullMapping = false;
                // Current is used for every insert parameter because a newly added row holds only
                // a Current version and has no Original one.
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.InsertCommand.Parameters.Add(param);

                // 
                // UpdateCommand
                // 
                this.UpdateCommand = new global::Devart.Data.MySql.MySqlCommand("UPDATE `company` SET `CompanyID` = :CompanyID, `CompanyName` = :CompanyName," +
                        " `PrimaryContact` = :PrimaryContact, `Web` = :Web, `Email` = :Email, `AddressTit" +
                        "le` = :AddressTitle, `Address` = :Address, `City` = :City, `Region` = :Region, `" +
                        "PostalCode` = :PostalCode, `Country` = :Country, `Phone` = :Phone, `Fax` = :Fax" +
                        " WHERE ((`CompanyID` = :Original_CompanyID) AND (`CompanyName` = :Original_Compa" +
                        "nyName) AND ((:IsNull_PrimaryContact = 1 AND `PrimaryContact` IS NULL) OR (`Prim" +
                        "aryContact` = :Original_PrimaryContact)) AND ((:IsNull_Web = 1 AND `Web` IS NULL" +
                        ") OR (`Web` = :Original_Web)) AND ((:IsNull_Email = 1 AND `Email` IS NULL) OR (`" +
                        "Email` = :Original_Email)) AND ((:IsNull_AddressTitle = 1 AND `AddressTitle` IS " +
                        "NULL) OR (`AddressTitle` = :Original_AddressTitle)) AND ((:IsNull_Address = 1 AND" +
                        " `Address` IS NULL) OR (`Address` = :Original_Address)) AND ((:IsNull_City = 1 AN" +
                        "D `City` IS NULL) OR (`City` = :Original_City)) AND ((:IsNull_Region = 1 AND `Reg" +
                        "ion` IS NULL) OR (`Region` = :Original_Region)) AND ((:IsNull_PostalCode = 1 AND " +
                        "`PostalCode` IS NULL) OR (`PostalCode` = :Original_PostalCode)) AND ((:IsNull_Cou" +
                        "ntry = 1 AND `Country` IS NULL) OR (`Country` = :Original_Country)) AND ((:IsNull_" +
                        "Phone = 1 AND `Phone` IS NULL) OR (`Phone` = :Original_Phone)) AND ((:IsNull_Fax =" +
                        " 1 AND `Fax` IS NULL) OR (`Fax` = :Original_Fax)))", this.Connection);
                // The SET list writes every column from current values, CompanyID included, while
                // the WHERE clause locates the row by original values. For example, changing
                // CompanyID from 5 to 7 runs SET CompanyID = 7 … WHERE CompanyID = 5, so the key
                // itself can be edited through this command.
                this.UpdateCommand.CommandType = global::System.Data.CommandType.Text;
                // The first thirteen update parameters fill the SET list, one per column in column
                // order, each read from the row's Current version.
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                // Unlike the insert, the update names its parameters after the columns, and the
                // SQL refers to them as :CompanyID, :CompanyName and so on.
                param.ParameterName = "CompanyID";
                param.Size = 0;
                param.SourceColumn = "CompanyID";
                param.SourceColumnNullMapping = false;
                // For a column that was not edited, Current equals Original, so SET rewrites that
                // column with the value it already holds.
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "CompanyName";
                param.Size = 0;
                param.SourceColumn = "CompanyName";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                // PrimaryContact is sent as Int32 here as well, matching its int data column.
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "PrimaryContact";
                param.Size = 0;
                param.SourceColumn = "PrimaryContact";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Web";
                param.Size = 0;
                param.SourceColumn = "Web";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Email";
                param.Size = 0;
                param.SourceColumn = "Email";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "AddressTitle";
                param.Size = 0;
                param.SourceColumn = "AddressTitle";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Address";
                param.Size = 0;
                param.SourceColumn = "Address";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "City";
                param.Size = 0;
                param.SourceColumn = "City";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                // Region, like every other string, is set from its current value even when
                // untouched; the SET list always covers all thirteen columns.
                param.ParameterName = "Region";
                param.Size = 0;
                param.SourceColumn = "Region";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "PostalCode";
                param.Size = 0;
                param.SourceColumn = "PostalCode";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Country";
                param.Size = 0;
                param.SourceColumn = "Country";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Phone";
                param.Size = 0;
                param.SourceColumn = "Phone";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Fax";
                param.Size = 0;
                param.SourceColumn = "Fax";
                param.SourceColumnNullMapping = false;
                // Fax is the last SET parameter. After it come the twenty-four filter parameters,
                // giving thirty-seven parameters in all.
                param.SourceVersion = global::System.Data.DataRowVersion.Current;
                this.UpdateCommand.Parameters.Add(param);
                // From here on, every parameter reads the Original version and feeds the WHERE
                // clause. If another writer has changed any compared column since the row was
                // read, no stored row matches, so the update affects zero rows instead of
                // overwriting that change.
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                // Original_CompanyID and Original_CompanyName are the two filter values compared
                // by plain equality, with no IsNull_ flag partner.
                param.ParameterName = "Original_CompanyID";
                param.Size = 0;
                param.SourceColumn = "CompanyID";
                param.SourceColumnNullMapping = false;
                // Original is the value the row was loaded with, or held at its last accepted
                // change, so edits made since then do not alter the filter.
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_CompanyName";
                param.Size = 0;
                param.SourceColumn = "CompanyName";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                // IsNull_PrimaryContact is the first flag parameter. With SourceColumnNullMapping
                // true, it is sent as 1 when the original value is null and 0 otherwise; that is
                // why it is Int32 regardless of the column's type.
                param.ParameterName = "IsNull_PrimaryContact";
                param.Size = 0;
                param.SourceColumn = "PrimaryContact";
                // Trace for a row read with PrimaryContact null: the flag is 1 and
                // Original_PrimaryContact is null, so (1 = 1 AND PrimaryContact IS NULL) matches a
                // stored NULL. For an original value of 42, the flag is 0, that branch is false,
                // and only PrimaryContact = 42 can match.
                param.SourceColumnNullMapping = true;
                // The flag reads the Original version so that it describes the same value its
                // paired Original_ parameter carries.
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                // Each flag is followed by the Original_ value for the same column. The pair must
                // stay in step with the ((:IsNull_X = 1 AND X IS NULL) OR (X = :Original_X)) group
                // for that column in the SQL.
                param.ParameterName = "Original_PrimaryContact";
                param.Size = 0;
                param.SourceColumn = "PrimaryContact";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                // The Web flag is Int32 even though Web is a string, because it carries 0 or 1 and
                // is compared with the literal 1.
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_Web";
                param.Size = 0;
                param.SourceColumn = "Web";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                // Original_Web is AnsiString like the Current Web parameter, so both the SET value
                // and the filter value are sent the same way.
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_Web";
                param.Size = 0;
                param.SourceColumn = "Web";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_Email";
                param.Size = 0;
                param.SourceColumn = "Email";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_Email";
                param.Size = 0;
                param.SourceColumn = "Email";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_AddressTitle";
                param.Size = 0;
                param.SourceColumn = "AddressTitle";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_AddressTitle";
                param.Size = 0;
                param.SourceColumn = "AddressTitle";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_Address";
                param.Size = 0;
                param.SourceColumn = "Address";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_Address";
                param.Size = 0;
                param.SourceColumn = "Address";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                // City, and each column after it, follows the same flag-then-value pattern; only
                // the names and SourceColumn change.
                param.ParameterName = "IsNull_City";
                param.Size = 0;
                param.SourceColumn = "City";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_City";
                param.Size = 0;
                param.SourceColumn = "City";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_Region";
                param.Size = 0;
                param.SourceColumn = "Region";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_Region";
                param.Size = 0;
                param.SourceColumn = "Region";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_PostalCode";
                param.Size = 0;
                param.SourceColumn = "PostalCode";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_PostalCode";
                param.Size = 0;
                param.SourceColumn = "PostalCode";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                // Country's flag and value work as traced for PrimaryContact: a null original
                // matches only a stored NULL, and a non-null original matches only an equal stored
                // value.
                param.ParameterName = "IsNull_Country";
                param.Size = 0;
                param.SourceColumn = "Country";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_Country";
                param.Size = 0;
                param.SourceColumn = "Country";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_Phone";
                param.Size = 0;
                param.SourceColumn = "Phone";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_Phone";
                param.Size = 0;
                param.SourceColumn = "Phone";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                // IsNull_Fax and Original_Fax close the WHERE clause: two plain originals followed
                // by eleven flag-and-value pairs, in column order.
                param.ParameterName = "IsNull_Fax";
                param.Size = 0;
                param.SourceColumn = "Fax";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_Fax";
                param.Size = 0;
                param.SourceColumn = "Fax";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.UpdateCommand.Parameters.Add(param);

                // 
                // DeleteCommand
                // 
                this.DeleteCommand = new global::Devart.Data.MySql.MySqlCommand("DELETE FROM `company` WHERE ((`CompanyID` = :Original_CompanyID) AND (`Compan" +
                        "yName` = :Original_CompanyName) AND ((:IsNull_PrimaryContact = 1 AND `PrimaryCon" +
                        "tact` IS NULL) OR (`PrimaryContact` = :Original_PrimaryContact)) AND ((:IsNull_We" +
                        "b = 1 AND `Web` IS NULL) OR (`Web` = :Original_Web)) AND ((:IsNull_Email = 1 AND " +
                        "`Email` IS NULL) OR (`Email` = :Original_Email)) AND ((:IsNull_AddressTitle = 1 A" +
                        "ND `AddressTitle` IS NULL) OR (`AddressTitle` = :Original_AddressTitle)) AND ((:I" +
                        "sNull_Address = 1 AND `Address` IS NULL) OR (`Address` = :Original_Address)) AND " +
                        "((:IsNull_City = 1 AND `City` IS NULL) OR (`City` = :Original_City)) AND ((:IsNul" +
                        "l_Region = 1 AND `Region` IS NULL) OR (`Region` = :Original_Region)) AND ((:IsNul" +
                        "l_PostalCode = 1 AND `PostalCode` IS NULL) OR (`PostalCode` = :Original_PostalCod" +
                        "e)) AND ((:IsNull_Country = 1 AND `Country` IS NULL) OR (`Country` = :Original_Co" +
                        "untry)) AND ((:IsNull_Phone = 1 AND `Phone` IS NULL) OR (`Phone` = :Original_Phon" +
                        "e)) AND ((:IsNull_Fax = 1 AND `Fax` IS NULL) OR (`Fax` = :Original_Fax)))", this.Connection);
                // The delete filter is identical to the update's WHERE clause, so a row is removed
                // only if every compared column still holds the value it was read with. Otherwise
                // zero rows are affected and the stored row stays.
                this.DeleteCommand.CommandType = global::System.Data.CommandType.Text;
                // Only Original values are used here, because a row marked deleted no longer has a
                // Current version to read from.
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_CompanyID";
                param.Size = 0;
                param.SourceColumn = "CompanyID";
                param.SourceColumnNullMapping = false;
                // These parameters repeat the update's filter parameters one for one. Any change
                // to the filter must be made in both commands so that both match rows the same
                // way.
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_CompanyName";
                param.Size = 0;
                param.SourceColumn = "CompanyName";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                // The delete has twenty-four parameters: the two plain originals, then eleven
                // flag-and-value pairs, with each flag sent as 1 for a null original value and 0
                // otherwise.
                param.ParameterName = "IsNull_PrimaryContact";
                param.Size = 0;
                param.SourceColumn = "PrimaryContact";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_PrimaryContact";
                param.Size = 0;
                param.SourceColumn = "PrimaryContact";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_Web";
                param.Size = 0;
                param.SourceColumn = "Web";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_Web";
                param.Size = 0;
                param.SourceColumn = "Web";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_Email";
                param.Size = 0;
                param.SourceColumn = "Email";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_Email";
                param.Size = 0;
                param.SourceColumn = "Email";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_AddressTitle";
                param.Size = 0;
                param.SourceColumn = "AddressTitle";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_AddressTitle";
                param.Size = 0;
                param.SourceColumn = "AddressTitle";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_Address";
                param.Size = 0;
                param.SourceColumn = "Address";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_Address";
                param.Size = 0;
                param.SourceColumn = "Address";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_City";
                param.Size = 0;
                param.SourceColumn = "City";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_City";
                param.Size = 0;
                param.SourceColumn = "City";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_Region";
                param.Size = 0;
                param.SourceColumn = "Region";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_Region";
                param.Size = 0;
                param.SourceColumn = "Region";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_PostalCode";
                param.Size = 0;
                param.SourceColumn = "PostalCode";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_PostalCode";
                param.Size = 0;
                param.SourceColumn = "PostalCode";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_Country";
                param.Size = 0;
                param.SourceColumn = "Country";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_Country";
                param.Size = 0;
                param.SourceColumn = "Country";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_Phone";
                param.Size = 0;
                param.SourceColumn = "Phone";
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_Phone";
                param.Size = 0;
                param.SourceColumn = "Phone";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.Int32;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "IsNull_Fax";
                param.Size = 0;
                param.SourceColumn = "Fax";
                // A true null mapping on the Fax flag means a row read with no Fax matches only a
                // stored NULL Fax.
                param.SourceColumnNullMapping = true;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                this.DeleteCommand.Parameters.Add(param);
                param = new global::Devart.Data.MySql.MySqlParameter();
                param.DbType = global::System.Data.DbType.AnsiString;
                param.Direction = global::System.Data.ParameterDirection.Input;
                param.IsNullable = false;
                param.ParameterName = "Original_Fax";
                param.Size = 0;
                param.SourceColumn = "Fax";
                param.SourceColumnNullMapping = false;
                param.SourceVersion = global::System.Data.DataRowVersion.Original;
                // Original_Fax is the last delete parameter, paired with IsNull_Fax just above it.
                this.DeleteCommand.Parameters.Add(param);
                // DataSetTable names the target data table Company, and SourceTable names the
                // incoming result SourceTable1. The column mappings below belong to this pairing.
                this.TableMapping.DataSetTable = "Company";
                this.TableMapping.SourceTable = "SourceTable1";
                // Each mapping pairs a result column name with the data column of the same name.
                // Because the names are identical, a renamed database column would need its
                // mapping changed here to keep landing in its typed column.
                this.TableMapping.ColumnMappings.Add("CompanyID", "CompanyID");
                this.TableMapping.ColumnMappings.Add("CompanyName", "CompanyName");
                this.TableMapping.ColumnMappings.Add("PrimaryContact", "PrimaryContact");
                this.TableMapping.ColumnMappings.Add("Web", "Web");
                this.TableMapping.ColumnMappings.Add("Email", "Email");
                this.TableMapping.ColumnMappings.Add("AddressTitle", "AddressTitle");
                this.TableMapping.ColumnMappings.Add("Address", "Address");
                this.TableMapping.ColumnMappings.Add("City", "City");
                this.TableMapping.ColumnMappings.Add("Region", "Region");
                this.TableMapping.ColumnMappings.Add("PostalCode", "PostalCode");
                this.TableMapping.ColumnMappings.Add("Country", "Country");
                this.TableMapping.ColumnMappings.Add("Phone", "Phone");
                // Fax is the last of thirteen mappings, one for each column created at the top of
                // the method.
                this.TableMapping.ColumnMappings.Add("Fax", "Fax");
            }
        }
    }
}

#pragma warning restore 1591
