<%@ Page Language="C#" MasterPageFile="~/Site.master" Title="Cached summary" %>
<%@ Import Namespace="System.Configuration" %>
<%@ Import Namespace="Devart.Data.MySql" %>
<%@ Import Namespace="Devart.Data.MySql.Web" %>
<script runat="server">
  protected void Page_Load(object sender, EventArgs e)
  {
    string summary = (string)Cache["products-summary"];
    if (summary == null)
    {
      string connectionString = ConfigurationManager.ConnectionStrings["WebSite"].ConnectionString;
      var command = new MySqlCommand("SELECT id, name, price FROM products", new MySqlConnection(connectionString));
      using (command.Connection)
      {
        command.Connection.Open();
        var count = new MySqlCommand("SELECT COUNT(*), SUM(price) FROM products", command.Connection);
        using (var reader = count.ExecuteReader())
        {
          reader.Read();
          summary = reader.GetInt64(0) + " products worth " + reader.GetDecimal(1) + ", read at " + DateTime.Now.ToString("HH:mm:ss.fff");
        }
      }
      Cache.Insert("products-summary", summary, new MySqlCacheDependency(command, connectionString, 600));
    }
    Summary.Text = summary;
  }
</script>
<asp:Content ContentPlaceHolderID="Main" runat="server">
  <p>Summary (cached until the products table changes): <asp:Label ID="Summary" runat="server" /></p>
</asp:Content>
