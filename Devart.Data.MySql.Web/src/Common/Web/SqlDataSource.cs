/*
 * Extends the ASP.NET SqlDataSource so that every constructor names original-value parameters with
 * an "Original_" prefix, and adds a server-side paging mode setting. The paging setting lives on
 * the default data source view, not on this control.
 */
using System;
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls;
using Devart.Common;

namespace Devart.Common.Web
{
    public class DbSqlDataSource : SqlDataSource
    {
        public DbSqlDataSource()
        {
            // Parameters that carry a row's old values are named from this format, so a field "Id"
            // becomes "Original_Id".
            this.OldValuesParameterFormatString = "Original_{0}";
        }

        public DbSqlDataSource(string connectionString, string selectCommand)
			: base (connectionString, selectCommand)
        {
            this.OldValuesParameterFormatString = "Original_{0}";
        }

        public DbSqlDataSource(string providerName, string connectionString, string selectCommand)
            : base(providerName, connectionString, selectCommand)
        {
            this.OldValuesParameterFormatString = "Original_{0}";
        }

        [
        Category("Data"),
        PersistenceMode(PersistenceMode.Attribute),
        DefaultValue(DataPagingMode.Disabled),
        Bindable(false),
        Browsable(true),
        Description("Determines how query data is paged on the database server."),
        ]
        public DataPagingMode DataPagingMode
        {
            // Reads the view's Paging value, so the cast fails unless the default view is a
            // DbSqlDataSourceView.
            get { return ((DbSqlDataSourceView)GetView(String.Empty)).Paging; }
            set { ((DbSqlDataSourceView)GetView(String.Empty)).Paging = value; }
        }
    }

    /// <summary>
    /// Disabled is the declared default for DataPagingMode.
    /// </summary>
    public enum DataPagingMode
    {
        Disabled,
        Auto,
        Manual
    }
}
